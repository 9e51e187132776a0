/*
 * Lets the user browse program installers on an FTP update server, grouped as current, previous
 * and evaluation releases. On first activation FtpUpdateAsync scans the home folder on a worker
 * thread, puts the items each group offers into that radio button's Tag, caches the dated folder's
 * file listing and then checks the current option. Checking an option fills the folder combo from
 * its Tag, and choosing a folder starts ProcessFolder, whose thread waits in GetFilesIn until no
 * fetch is pending before reading the shared folderCache. Pending fetches are counted in
 * ftpUpdateCount, and worker threads change controls only through Invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using FluentFTP;

namespace SelbeNo
{
	public class gfrmUpdateProgram : Form
	{
		/// <summary>
		/// Load and Deactivate are hooked here, but Activated is hooked only in frm_Load. All five
		/// selection controls share UpdateView, which tells them apart by the sender's type.
		/// </summary>
		public gfrmUpdateProgram()
		{
			Load += new EventHandler(frm_Load);
			Deactivate += new EventHandler(frm_Deactivate);
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			folderCache = new Dictionary<string, FtpListItem[]>();
			optCurrent.CheckedChanged += new System.EventHandler(UpdateView);
			optPrevious.CheckedChanged += new System.EventHandler(UpdateView);
			optEvaluation.CheckedChanged += new System.EventHandler(UpdateView);
			cmbDateFolders.SelectedIndexChanged += new System.EventHandler(UpdateView);
			cbMatchInstalled.CheckedChanged += new System.EventHandler(UpdateView);
		}

		internal System.Windows.Forms.LinearLayoutPanel llMain = new System.Windows.Forms.LinearLayoutPanel(System.Windows.Forms.Orientation.Vertical)
		{
			BackColor = GlobalInfo.gblBackColor
		};
		internal System.Windows.Forms.LinearLayoutPanel llUpdates = new System.Windows.Forms.LinearLayoutPanel(System.Windows.Forms.Orientation.Vertical)
		{
			BackColor = GlobalInfo.gblBackColor
		};
		internal System.Windows.Forms.LinearLayoutPanel llCommands = new System.Windows.Forms.LinearLayoutPanel(System.Windows.Forms.Orientation.Horizontal)
		{
			BackColor = GlobalInfo.gblBackColor
		};
		internal System.Windows.Forms.LinearLayoutPanel llSignal = new System.Windows.Forms.LinearLayoutPanel(System.Windows.Forms.Orientation.Horizontal)
		{
			BackColor = GlobalInfo.gblBackColor
		};
		internal System.Windows.Forms.LinearLayoutPanel llOptions = new System.Windows.Forms.LinearLayoutPanel(System.Windows.Forms.Orientation.Horizontal)
		{
			BackColor = GlobalInfo.gblBackColor
		};
		/// <summary>
		/// Default path for FtpUpdateAsync, which compares the path with it to choose between a
		/// full scan and a single-folder fetch.
		/// </summary>
		private const string HomeDir = "/HandheldClients";
		private gcntlMsg msg;

		private bool frmLoaded = false;
		private bool oneSelected = false;
		/// <summary>
		/// Fetches started and not yet finished; raised on the calling thread and lowered in the
		/// worker's finally, so it returns to zero even when a fetch fails or is refused.
		/// </summary>
		private int ftpUpdateCount = 0;
		/// <summary>
		/// Folder listings keyed by full FTP path, written by fetch threads and read by
		/// ProcessFolder threads, so every access is under a lock.
		/// </summary>
		private Dictionary<string, FtpListItem[]> folderCache;
		/// <summary>
		/// Folder whose files were last listed; ProcessFolder skips a folder equal to it by
		/// reference.
		/// </summary>
		private FtpListItem currentFolder;
		/// <summary>
		/// Set after the first full activation pass so the home folder is scanned once per form
		/// instance.
		/// </summary>
		private bool ftpInitialized = false;

		// Form overrides dispose to clean up the component list.
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		// NOTE: The following procedure is required by the Windows Form Designer
		// It can be modified using the Windows Form Designer.  
		// Do not modify it using the code editor.
		private System.ComponentModel.IContainer components;
		internal System.Windows.Forms.Button btnExit;
		internal System.Windows.Forms.Label lblHeader;
		internal System.Windows.Forms.Button btnUpdate;
		internal System.Windows.Forms.Label lblInfo;
		internal System.Windows.Forms.CheckBox cbMatchInstalled;

		/// <summary>
		/// Heights derive from lblHeader.Height: each option button gets 1.5 times it, the file
		/// list fills whatever height is left, and the command row holds the hidden update button,
		/// exit button and signal image.
		/// </summary>
		private void InitializeComponent()
		{
			btnExit = new Button();
			lblHeader = new Label();
			btnUpdate = new Button();
			lblInfo = new Label();
			cbMatchInstalled = new CheckBox();
			cmbDateFolders = new ComboBox();
			lstFiles = new ListBox();
			optCurrent = new RadioButton();
			optEvaluation = new RadioButton();
			optPrevious = new RadioButton();
			SuspendLayout();
			btnExit.BackColor = SystemColors.ButtonFace;
			btnExit.DialogResult = DialogResult.OK;
			btnExit.Location = new Point(139, 242);
			btnExit.Name = "btnExit";
			btnExit.Size = Scaling.Scaled(new Size(68, 23));
			btnExit.Font = Scaling.Scaled(btnExit.Font);
			btnExit.TabIndex = 14;
			btnExit.Text = GlobalInfo.Translation.Translate(R.gcExit);
			btnExit.UseVisualStyleBackColor = false;
			lblHeader.Location = new Point(13, 3);
			lblHeader.Name = "lblHeader";
			lblHeader.Size = Scaling.Scaled(new Size(152, 18));
			lblHeader.Font = Scaling.Scaled(lblHeader.Font);
			lblHeader.TabIndex = 31;
			lblHeader.Padding = new Padding(lblHeader.Height / 2, 0, 0, 0);
			btnUpdate.BackColor = System.Drawing.SystemColors.ButtonFace;
			btnUpdate.Location = new Point(39, 242);
			btnUpdate.Name = "btnUpdate";
			btnUpdate.Size = Scaling.Scaled(new Size(68, 23));
			btnUpdate.Font = Scaling.Scaled(btnUpdate.Font);
			btnUpdate.TabIndex = 30;
			btnUpdate.Text = GlobalInfo.Translation.Translate("Update");
			btnUpdate.Click += new System.EventHandler(btnUpdate_Click);
			btnUpdate.Visible = false;
			btnUpdate.UseVisualStyleBackColor = false;
			lblInfo.Name = "lblInfo";
			lblInfo.Size = Scaling.Scaled(new Size(149, 16));
			lblInfo.Font = Scaling.Scaled(lblInfo.Font);
			lblInfo.TabIndex = 33;
			imgSignal = NetworkStatus.CreateImage();
			cmbDateFolders.Name = "cmbDateFolders";
			cmbDateFolders.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbDateFolders.Size = Scaling.Scaled(new Size(149, 16));
			cmbDateFolders.Font = Scaling.Scaled(cbMatchInstalled.Font);
			lstFiles.Name = "lstFiles";
			lstFiles.Size = Scaling.Scaled(new Size(149, 16));
			lstFiles.Font = Scaling.Scaled(lstFiles.Font);
			optCurrent.Name = "optCurrent";
			optCurrent.Size = Scaling.Scaled(new Size(149, 16));
			optCurrent.Font = Scaling.Scaled(optCurrent.Font);
			optCurrent.AutoSize = true;
			optCurrent.Text = "Current";
			optPrevious.Name = "optPrevious";
			optPrevious.Size = Scaling.Scaled(new Size(149, 16));
			optPrevious.Font = Scaling.Scaled(optPrevious.Font);
			optPrevious.AutoSize = true;
			optPrevious.Text = "Previous";
			optEvaluation.Name = "optEvaluation";
			optEvaluation.Size = Scaling.Scaled(new Size(149, 16));
			optEvaluation.Font = Scaling.Scaled(optEvaluation.Font);
			optEvaluation.AutoSize = true;
			optEvaluation.Text = "Evaluation";
			cbMatchInstalled.Name = "cbMatchInstalled";
			cbMatchInstalled.Size = Scaling.Scaled(new Size(149, 16));
			cbMatchInstalled.Font = Scaling.Scaled(cbMatchInstalled.Font);
			cbMatchInstalled.AutoSize = true;
			cbMatchInstalled.Text = "Only Show Versions Matching This";
			cbMatchInstalled.Checked = true;
			imgSignal = NetworkStatus.CreateImage();
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScroll = true;
			BackColor = SystemColors.Window;
			ClientSize = new Size(265, 303);
			llUpdates.LayoutMargin = new Padding(lblHeader.Height, 0, lblHeader.Height, 0);
			llMain.Name = "llMain";
			int lOption = (int)(lblHeader.Height * 1.5);
			llOptions.AddControl(optCurrent, LinearLayoutPanel.LayoutModes.Percent, 33, LinearLayoutPanel.LayoutModes.Fixed, lOption);
			llOptions.AddControl(optPrevious, LinearLayoutPanel.LayoutModes.Percent, 33, LinearLayoutPanel.LayoutModes.Fixed, lOption);
			llOptions.AddControl(optEvaluation, LinearLayoutPanel.LayoutModes.Percent, 34, LinearLayoutPanel.LayoutModes.Fixed, lOption);
			llSignal.LayoutMargin = new Padding(0, 0, 0, 0);
			llSignal.AddControl(imgSignal, LinearLayoutPanel.LayoutModes.Fixed, imgSignal.Width + GlobalInfo.HeightBorder, LinearLayoutPanel.LayoutModes.Fixed, imgSignal.Height + GlobalInfo.HeightBorder);
			llCommands.LayoutMargin = new Padding(lblHeader.Height / 2, 0, lblHeader.Height / 2, lblHeader.Height / 2);
			llCommands.Dock = DockStyle.Bottom;
			llCommands.AddControl(btnUpdate, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, btnExit.Height);
			llCommands.AddControl(btnExit, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, btnExit.Height);
			llCommands.AddControl(llSignal, LinearLayoutPanel.LayoutModes.Fixed, imgSignal.Width + GlobalInfo.HeightBorder, LinearLayoutPanel.LayoutModes.Fixed, imgSignal.Height + GlobalInfo.HeightBorder);
			llCommands.Height = btnExit.Height;
			llUpdates.AutoScroll = true;
			llUpdates.AddControl(lstFiles, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Percent, 100);
			llMain.Dock = DockStyle.Fill;
			llMain.AddControl(lblHeader, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, lblHeader.Height);
			llMain.AddControl(cbMatchInstalled, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, lblHeader.Height);
			llMain.AddControl(llOptions, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, lblHeader.Height);
			llMain.AddControl(cmbDateFolders, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, lblHeader.Height);
			llMain.AddControl(llUpdates, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.FillEvenly, 0);
			llMain.AddControl(lblInfo, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, lblInfo.Height);
			llMain.AddControl(llCommands, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, btnExit.Height + lblHeader.Height);
			Controls.Add(llMain);
			Name = "gfrmUpdateProgram";
			Text = GlobalInfo.gblSystemName;
			ResumeLayout(false);
			PerformLayout();
		}


		/// <summary>
		/// The date is the text of gblVersion before its first "(", parsed with the invariant
		/// culture; Convert.ToDateTime throws if that text is not a date.
		/// </summary>
		private void Setup()
		{
			SuspendLayout();
			Window.CheckPosition(this);
			lblHeader.Text = "You last updated: " + Convert.ToDateTime(GlobalInfo.gblVersion.Split('(')[0], System.Globalization.CultureInfo.InvariantCulture).ToString("MM/dd/yyyy");
			ResumeLayout(true);
		}

		/// <summary>
		/// Runs on a ProcessFolder thread, so the list is rebuilt inside Invoke. With the match box
		/// ticked only names ending in ".MSI" in any case are kept, otherwise every name is listed.
		/// A null array leaves the list and info label unchanged.
		/// </summary>
		private void UpdateFileList(FtpListItem[] installs)
		{
			if (installs != null)
			{
				lstFiles.Invoke(new Action(() =>
				{
					ArrayList files = new ArrayList();
					foreach (var install in installs)
					{
						if (cbMatchInstalled.Checked)
						{
							if (install.Name.ToUpper().EndsWith(".MSI"))
							{
								files.Add(install.Name);
							}
						}
						else
						{
							files.Add(install.Name);
						}
					}
					lstFiles.Items.Clear();
					if (files.Count > 0)
					{
						lblInfo.Text = GlobalInfo.Translation.Translate("Select to install");
					}
					else
					{
						lblInfo.Text = GlobalInfo.Translation.Translate("No updates available");
					}
					lstFiles.Items.AddRange(files.ToArray());
				}));
			}
		}

		/// <summary>
		/// The combo holds the FtpListItem objects themselves, shown by Name. Clearing sets the
		/// index to -1, so selecting index 0 raises SelectedIndexChanged and UpdateView loads that
		/// folder's files; with null or no folders the combo stays empty and the file list keeps
		/// its old contents.
		/// </summary>
		private void UpdateFolders(FtpListItem[] folders)
		{
			cmbDateFolders.Invoke(new Action(() =>
			{
				cmbDateFolders.Items.Clear();
				if (folders != null)
				{
					cmbDateFolders.DisplayMember = "Name";
					cmbDateFolders.ValueMember = "FullName";
					cmbDateFolders.Items.AddRange(folders);
				}
				if (cmbDateFolders.Items.Count > 0)
				{
					cmbDateFolders.SelectedIndex = 0;
				}
			}));
		}

		/// <summary>
		/// Radio buttons act only on becoming checked, since the button being unchecked raises the
		/// same event.
		/// </summary>
		void UpdateView(object sender, EventArgs e)
		{
			if (sender is RadioButton)
			{
				RadioButton option = (RadioButton)sender;
				if (option.Checked)
				{
					cmbDateFolders.Tag = option;
					UpdateFolders((FtpListItem[])option.Tag);
				}
			}
			else if (sender is ComboBox)
			{
				ProcessFolder((FtpListItem)((ComboBox)sender).SelectedItem);
			}
			else
			{
				// Clearing the last folder lets ProcessFolder list the same folder again with the
				// new filter instead of skipping it.
				currentFolder = null;
				ProcessFolder((FtpListItem)cmbDateFolders.SelectedItem);
			}
		}

		/// <summary>
		/// A new thread is used because GetFilesIn can block until every fetch ends.
		/// </summary>
		private void ProcessFolder(FtpListItem folder)
		{
			new Thread(() =>
		   {
			   if (currentFolder != folder)
			   {
				   currentFolder = folder;
				   if (folder != null)
				   {
					   UpdateFileList(GetFilesIn(folder));
				   }
			   }
		   }).Start();
		}

		/// <summary>
		/// A fetch starts only for an uncached path, then the thread sleeps in 50 ms steps until
		/// ftpUpdateCount is zero, which waits on every pending fetch, not just this one. If the
		/// fetch failed or was refused the path stays uncached and null is returned, which
		/// UpdateFileList ignores.
		/// </summary>
		private FtpListItem[] GetFilesIn(FtpListItem folder)
		{
			bool cached;
			lock (folderCache)
			{
				cached = folderCache.ContainsKey(folder.FullName);
			}
			if (!cached)
			{
				FtpUpdateAsync(folder.FullName);
			}
			while (Thread.VolatileRead(ref ftpUpdateCount) > 0)
			{
				Thread.Sleep(50);
			}
			FtpListItem[] files;
			lock (folderCache)
			{
				folderCache.TryGetValue(folder.FullName, out files);
			}
			return files;
		}

		/// <summary>
		/// The signal image and message control are restored on every activation; the rest runs
		/// only when another form was current, and the home scan starts only on the first such
		/// pass.
		/// </summary>
		private void frm_Activated(System.Object sender, System.EventArgs e)
		{
			if (gmdlMain.Exiting)
				return;
			NetworkStatus.Image = imgSignal;
			llCommands.RefreshLayout();
			GlobalInfo.gblMessage.Msg = msg;
			if (gmdlMain.CurrentForm == this.Name)
				return;
			GlobalInfo.gblMessage.HideMessage();
			gmdlMain.CurrentForm = this.Name;
			gmdlMain.ReturnForm = this;
			if (!ftpInitialized)
			{
				FtpUpdateAsync();
			}
			ftpInitialized = true;
		}

		/// <summary>
		/// Clears the shared status image so it no longer points at this form's picture box while
		/// another form is active.
		/// </summary>
		private void frm_Deactivate(System.Object sender, System.EventArgs e)
		{
			if (gmdlMain.Exiting)
				return;
			NetworkStatus.Image = null;
		}

		/// <summary>
		/// Guarded by frmLoaded so setup runs once; Activated is hooked here and also called
		/// directly so the first pass runs immediately.
		/// </summary>
		private void frm_Load(System.Object sender, System.EventArgs e)
		{
			if (frmLoaded)
				return;
			frmLoaded = true;
			Window.GlobalFormSetup(this);
			msg = new gcntlMsg();
			msg.Visible = false;
			this.Controls.Add(msg);
			msg.Setup();
			gmdlMenus.AddServices(this, false);
			gmdlMenus.AddHelp(this);
			this.Activated += new System.EventHandler(frm_Activated);
			frm_Activated(sender, e);
			this.Setup();
		}

		/// <summary>
		/// With the default path the home folder is scanned: a directory whose name parses as a
		/// date becomes the current folder and its files are cached, and the "Evaluation" and
		/// "Previous" listings go into their option Tags. Any other path fetches just that folder
		/// into folderCache. A refused password check, like any exception, ends the thread early,
		/// but the finally still hides the message and lowers the count.
		/// </summary>
		void FtpUpdateAsync(string path = HomeDir)
		{
			// Counted before the thread starts so that a GetFilesIn already waiting cannot see zero
			// before the fetch begins.
			Interlocked.Increment(ref ftpUpdateCount);
			GlobalInfo.gblMessage.ShowMessage("Contacting Update Server");
			new Thread(() =>
			{
				try
				{
					if (!GlobalInfo.Info.CheckPassword("PRG-UPD", "Program Update Restricted", false))
					{
						return;
					}
					ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
					using (FtpClient ftpClient = GlobalInfo.Info.ftpClient())
					{
						ftpClient.ValidateCertificate += delegate (FluentFTP.Client.BaseClient.BaseFtpClient s, FtpSslValidationEventArgs e)
						{
							// Server certificates are accepted only when SSL validation reports no
							// policy errors.
							e.Accept = e.PolicyErrors == SslPolicyErrors.None;
						};
						ftpClient.Connect();
						if (path == HomeDir)
						{
							GlobalInfo.gblMessage.ShowMessage("Checking for Updates");
							foreach (FtpListItem listItem in ftpClient.GetListing(path))
							{
								if (listItem.Type == FtpObjectType.Directory)
								{
									DateTime date;
									if (DateTime.TryParse(listItem.Name, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date))
									{
										GlobalInfo.gblMessage.ShowMessage("Getting Current Updates");
										FtpListItem[] listing = ftpClient.GetListing(listItem.FullName);
										lock (folderCache)
										{
											folderCache[listItem.FullName] = listing;
										}
										// Each dated folder overwrites this Tag, so the last one
										// listed is offered as current, while every dated listing
										// stays cached.
										optCurrent.Tag = new FtpListItem[] { listItem };
									}
									else if (listItem.Name == "Evaluation")
									{
										GlobalInfo.gblMessage.ShowMessage("Getting Evaluation Updates");
										optEvaluation.Tag = ftpClient.GetListing(listItem.FullName);
									}
									else if (listItem.Name == "Previous")
									{
										GlobalInfo.gblMessage.ShowMessage("Getting Previous Updates");
										optPrevious.Tag = ftpClient.GetListing(listItem.FullName);
									}
								}
							}
							// Checking the option on the UI thread raises CheckedChanged, which
							// fills the folder combo through UpdateView.
							optCurrent.Invoke(new Action(() =>
							{
								optCurrent.Checked = true;
							}));
						}
						else
						{
							string folder = path;
							try
							{
								// Uses the last path segment for the message, e.g.
								// "/HandheldClients/Previous/x" gives "x".
								folder = path.Split('/').Last();
							}
							catch { }
							GlobalInfo.gblMessage.ShowMessage("Getting Availabe Updates for " + folder);
							FtpListItem[] listing = ftpClient.GetListing(path);
							lock (folderCache)
							{
								folderCache[path] = listing;
							}
						}
						ftpClient.Disconnect();
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					GlobalInfo.gblMessage.HideMessage();
					Interlocked.Decrement(ref ftpUpdateCount);
				}
			}).Start();
		}

		private void btnUpdate_Click(object sender, EventArgs e)
		{
		}
		internal System.Windows.Forms.PictureBox imgSignal;
		internal System.Windows.Forms.ComboBox cmbDateFolders;
		internal System.Windows.Forms.ListBox lstFiles;
		internal System.Windows.Forms.RadioButton optCurrent;
		internal System.Windows.Forms.RadioButton optPrevious;
		internal System.Windows.Forms.RadioButton optEvaluation;
	}
}
