/*
 * Lists the exception log files and backup XML files found in the data directory, and lets the
 * user upload them in one zip over FTP or delete them. Load wires the handlers once and then runs
 * the Activated handler. That handler reloads the list each time the form becomes active after a
 * deactivation. Send rebuilds the full paths, zips the files with QuickZip and uploads the zip
 * with ftpUpload. On success it triggers the delete button, which asks for confirmation, removes
 * the files, reloads the list and closes the form once nothing is left. The bActive flag gates
 * reloading and the resize handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Web;
using System.Diagnostics;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using LayoutModes = System.Windows.Forms.LinearLayoutPanel.LayoutModes;
using System.IO.Compression;

namespace SelbeNo
{
    public class gfrmSendLogs : FormBase
    {
        internal Button btnSend;
        internal Button btnDelete;
        internal Button btnExit;
        internal PictureBox imgSignal;
        internal Panel PanelBtns;
        internal Panel PanelEntry;
        internal Label lblInfo;
        internal ListBox lstFiles;

        private gcntlMsg msg;
        private ControlChain cChain;
        /// <summary>
        /// Set on activation and cleared on deactivation; while false, resize handling is skipped,
        /// and an activation reloads the list only when this flag was false.
        /// </summary>
        private bool bActive;
        private bool bMaximized;
        private int sinceDays = -7;
        private int OrgBtnWidth;
        /// <summary>
        /// Guards frm_Load so the control setup and the event wiring happen only once, even if Load
        /// is raised again.
        /// </summary>
        private bool bBtnsCreated;
        private System.ComponentModel.IContainer components;

        private string WriteLogToFile()
        {
            return null;

        }
        /// <summary>
        /// With a single argument, Path.Combine returns DataDir unchanged; both file searches and
        /// all deletes resolve list entries against this folder.
        /// </summary>
        private string Folder = System.IO.Path.Combine(gmdlMain.DataDir);
        /// <summary>
        /// Used as a search pattern after ".txt" becomes "*.txt", so "Exception*.txt" matches
        /// Exception.txt and variants such as Exception_1.txt.
        /// </summary>
        private string logFileName = "Exception.txt";
        /// <summary>
        /// Rebuilds the list from two top-level searches and stores bare file names, so every later
        /// step must rejoin them with Folder. Send and Remove are shown only when at least one file
        /// is listed.
        /// </summary>
        private void LoadFileList()
        {
            if (lstFiles.Items.Count > 0)
            {
                lstFiles.Items.Clear();
            }
            try
            {
                lstFiles.Items.AddRange(System.IO.Directory.GetFiles(Folder, logFileName.Replace(".txt", "*.txt"), System.IO.SearchOption.TopDirectoryOnly).Select(delegate (string s)
                {
                    return System.IO.Path.GetFileName(s);
                }).ToArray());
                lstFiles.Items.AddRange(System.IO.Directory.GetFiles(Folder, "*_Backup.xml", System.IO.SearchOption.TopDirectoryOnly).Select(delegate (string s)
                {
                    return System.IO.Path.GetFileName(s);
                }).ToArray());
            }
            catch (Exception x)
            {
                Window.mBoxError(x.Message);
            }
            // Example: two Exception*.txt files and one *_Backup.xml file give a count of 3 in the
            // message.
            if (lstFiles.Items.Count > 0)
            {
                btnSend.Visible = true;
                btnDelete.Visible = true;
                lblInfo.Text = string.Format(GlobalInfo.Translation.Translate("There are {0} file(s), would you like to remove or send to support?"), lstFiles.Items.Count);
            }
            else
            {
                btnSend.Visible = false;
                btnDelete.Visible = false;
                lblInfo.Text = GlobalInfo.Translation.Translate("There are no files available to send.");
            }
        }
        /// <summary>
        /// Reloads the file list and puts focus on it; called on each activation.
        /// </summary>
        private void Clear()
        {
            LoadFileList();
            lstFiles.Focus();

        }
        /// <summary>
        /// Re-enables the buttons and points the shared NetworkStatus indicator at this form's
        /// signal image, then lets it resize.
        /// </summary>
        private void ResizeForm()
        {
            if (!bActive)
            {
                return;
            }
            Buttons(true);
            NetworkStatus.Image = imgSignal;
            NetworkStatus.Resize();
        }
        private void Save(string BO, string HTML, string Extension)
        {
        }
        /// <summary>
        /// The exit button is made visible whatever the argument, so the form can always be closed.
        /// </summary>
        private void Buttons(bool Enabled)
        {
            btnSend.Enabled = Enabled;
            btnDelete.Enabled = Enabled;
            btnExit.Enabled = Enabled;
            btnExit.Visible = true;
        }

        /// <summary>
        /// Returns an empty string on success, otherwise the FTP status name or the exception text;
        /// the caller treats any non-empty result as an error. The waiting indicator is cleared in
        /// finally on every path.
        /// </summary>
        private static string ftpUpload(string fileName, string UploadDirectory)
        {
            Window.Waiting(true);
            try
            {
                // This sets the process-wide default protocol, not just one for this connection.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var fi = new FileInfo(fileName);
                string UploadFileName = fi.Name;
                // Only the prefix is cleaned, so the extension survives. Example: company "7",
                // name "North Co.", user "dev 1" give the prefix "7_North_Co_dev_1_" before the
                // zip name.
                UploadFileName = (GlobalInfo.Info.Company + "_" + GlobalInfo.Info.CompanyName + "_" + SelbeNo.gmdlUtility.DeviceUserName + "_").Replace(",", "").Replace(" ", "_").Replace(".", "") + UploadFileName;
                string UploadFileNameWithPath = string.Format("{0}/{1}", UploadDirectory, UploadFileName);
                using (var client = GlobalInfo.Info.ftpClient())
                {
                    // The server certificate is accepted only when the SSL check reported no
                    // policy errors.
                    client.ValidateCertificate += new FluentFTP.FtpSslValidation((FluentFTP.Client.BaseClient.BaseFtpClient s, FluentFTP.FtpSslValidationEventArgs e) =>
                    {
                        e.Accept = e.PolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    });
                    client.Connect();
                    // An existing remote file of the same name is overwritten, and no post-upload
                    // verification is requested.
                    var status = client.UploadFile(fileName, UploadFileNameWithPath, FluentFTP.FtpRemoteExists.Overwrite, false, FluentFTP.FtpVerify.None, null);
                    client.Disconnect();
                    if (status == FluentFTP.FtpStatus.Success)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return status.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                Window.Waiting(false);
            }
        }

        /// <summary>
        /// The numbered WriteLog markers show in the log how far a send got before failing.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                gmdlUtility.WriteLog("Send: A");
                // The timestamp runs to hundredths of a second, so repeated sends produce distinct
                // zip names in DataDir.
                string FilePath = System.DateTime.Now.ToString("yyyyMMddHHmmssff_") + "LogFiles.zip";
                FilePath = System.IO.Path.Combine(gmdlMain.DataDir, FilePath);
                string UploadDirectory = "Handhelds";
                gmdlUtility.WriteLog("Send: B");
                var fileNames = new List<string>();
                // List entries are bare names, so each is rejoined with Folder to get a path the
                // zip step can read.
                foreach (string FN in lstFiles.Items)
                {
                    fileNames.Add(System.IO.Path.Combine(Folder, FN));
                }
                gmdlUtility.WriteLog("Send: C");
                // When zipping fails, QuickZip has already shown the error, and nothing is
                // uploaded or deleted.
                if (QuickZip(fileNames.ToArray(), FilePath) == true)
                {
                    gmdlUtility.WriteLog("Send: D");
                    string Msg = ftpUpload(FilePath, UploadDirectory);
                    if (!string.IsNullOrEmpty(Msg))
                    {
                        Window.mBoxError(Msg);
                    }
                    else
                    {

                        Window.mBox("Log/backup files successfully sent");
                        // PerformClick runs btnDelete_Click, so after a successful upload the user
                        // is asked whether to remove the originals.
                        btnDelete.PerformClick();
                    }
                    // The local zip is removed whether or not the upload succeeded; a failure here
                    // is ignored.
                    try
                    {
                        if (System.IO.File.Exists(FilePath))
                        {
                            System.IO.File.Delete(FilePath);
                        }
                    }
                    catch
                    {
                    }
                }
                gmdlUtility.WriteLog("Send: G");
            }
            catch (Exception Ex)
            {
                Window.mBox("Send Error: " + Ex.Message);
            }
        }

        /// <summary>
        /// Writes each file as a flat entry named by its file name and returns whether the zip
        /// exists afterwards. Any error is shown to the user and yields false.
        /// </summary>
        private bool QuickZip(string[] filesToZip, string destinationZipFullPath)
        {
            try
            {
                // ZipFile.Open in Create mode creates a new file and fails if one already exists,
                // so a leftover zip is removed first.
                if (System.IO.File.Exists(destinationZipFullPath))
                {
                    System.IO.File.Delete(destinationZipFullPath);
                }

                using (ZipArchive archive = ZipFile.Open(destinationZipFullPath, ZipArchiveMode.Create))
                {
                    foreach (string fileName in filesToZip)
                    {
                        archive.CreateEntryFromFile(fileName, System.IO.Path.GetFileName(fileName), System.IO.Compression.CompressionLevel.Optimal);
                    }
                }
                return System.IO.File.Exists(destinationZipFullPath);
            }
            catch (Exception ex)
            {
                Window.mBoxError("Compression Error: " + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// DeleteLogFiles is not called here; it is handed to the asynchronous confirmation box as
        /// its callback.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            MessageBoxAsync.Show("Remove the log/backup files?", "Please Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, DeleteLogFiles);
        }

        /// <summary>
        /// Deletes the listed files from Folder and then reloads the list; if nothing remains, the
        /// form closes through the exit button.
        /// </summary>
        internal void DeleteLogFiles()
        {
            foreach (string FN in lstFiles.Items)
            {
                string FP = System.IO.Path.Combine(Folder, FN);
                try
                {
                    if (System.IO.File.Exists(FP))
                    {
                        System.IO.File.Delete(FP);
                    }
                }
                catch (Exception Ex)
                {
                    Window.mBoxError("Could not remove " + FP + ": " + Ex.Message, "File Remove Error");
                    // Stops at the first failure, so later files in the list are left in place and
                    // stay listed after the reload.
                    break;
                }
            }
            LoadFileList();
            if (lstFiles.Items.Count == 0)
            {
                btnExit.PerformClick();
            }
        }
        /// <summary>
        /// Clears the list before closing; the button's DialogResult is OK, as set in frm_Load.
        /// </summary>
        private void btnExit_Click(object sender, System.EventArgs e)
        {
            lstFiles.Items.Clear();
            this.Close();
        }
        /// <summary>
        /// Runs at most once per activation because of bActive. It routes global messages to this
        /// form's message control, then resizes and reloads the list.
        /// </summary>
        private void frm_Activated(object sender, EventArgs e)

        {
            if (bActive)
            {
                return;
            }
            GlobalInfo.gblMessage.Msg = msg;
            bActive = true;
            ResizeForm();
            Clear();
        }
        /// <summary>
        /// Detaches the signal image from the shared indicator and clears bActive, so the next
        /// activation reloads the list.
        /// </summary>
        private void frm_Deactivate(object sender, EventArgs e)
        {
            bActive = false;
            NetworkStatus.Image = null;
        }
        /// <summary>
        /// The message control is created and set up before frm_Activated installs it as the global
        /// target. Activated is subscribed here and then invoked directly, because the form may
        /// already be active by the time Load runs.
        /// </summary>
        private void frm_Load(object sender, EventArgs e)
        {
            WriteLogToFile();
            if (bBtnsCreated)
            {
                return;
            }
            bBtnsCreated = true;
            Window.GlobalFormSetup(this);
            msg = new gcntlMsg();
            msg.Visible = false;
            Controls.Add(msg);
            msg.Setup();

            cChain = new ControlChain(this);
            LogSystemInfo();
            btnExit.DialogResult = DialogResult.OK;
            OrgBtnWidth = btnExit.Width;
            btnSend.Click += btnSend_Click;
            btnDelete.Click += btnDelete_Click;
            btnExit.Click += btnExit_Click;
            gmdlMenus.AddContextMenu(this);
            // Restore returns the maximized state, which is kept for the later Window.Save calls.
            bMaximized = Window.Restore(this);
            Activated += frm_Activated;
            frm_Activated(sender, e);
        }
        /// <summary>
        /// Writes one log line per system-info row in the form "column0: column1".
        /// </summary>
        private void LogSystemInfo()
        {
            foreach (DataRow dr in GlobalInfo.GetSystemInfoDT().Rows)
            {
                gmdlUtility.WriteLog(dr[0].ToString() + ": " + dr[1].ToString());
            }
        }
        private void HandleFocus(object sender, EventArgs e)
        {
            cChain.Find(sender);
        }
        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Saves the window state, passing bMaximized by reference, before laying out the buttons
        /// and the signal image again.
        /// </summary>
        private void frm_Resize(object sender, EventArgs e)
        {
            if (!bActive)
            {
                return;
            }
            Window.Save(this, ref bMaximized);
            ResizeForm();
        }
        private void frm_ResizeEnd(object sender, EventArgs e)
        {
            if (!bActive)
            {
                return;
            }
            Window.Save(this);
        }
        private void frm_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                bMaximized = Window.Restore(this);
            }
        }
        /// <summary>
        /// Vertical root panel: the two-row info label, then the file list filling the remaining
        /// height, then the command row.
        /// </summary>
        internal LinearLayoutPanel llMain = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
        internal LinearLayoutPanel llCommands = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
        internal LinearLayoutPanel llSignal = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };

        /// <summary>
        /// The handlers are attached before InitializeComponent; the rest of the setup waits for
        /// Load.
        /// </summary>
        public gfrmSendLogs() : base(gclsInfo.eProgram.eUnknown)
        {

            this.VisibleChanged += frm_VisibleChanged;
            ResizeEnd += frm_ResizeEnd;
            this.Resize += frm_Resize;
            Load += frm_Load;
            Deactivate += frm_Deactivate;
            InitializeComponent();

            //Add any initialization after the InitializeComponent() call

        }
        /// <summary>
        /// sizeCellHeight, a scaled 20 px height, drives the layout. At scale 1 the label is 40
        /// high, and the command row is 20 plus a vertical margin of 20. The three buttons share
        /// the row evenly, with a fixed cell for the signal image.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSend = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.imgSignal = new System.Windows.Forms.PictureBox();
            this.PanelBtns = new System.Windows.Forms.Panel();
            this.PanelEntry = new System.Windows.Forms.Panel();
            this.lblInfo = new System.Windows.Forms.Label();
            this.lstFiles = new System.Windows.Forms.ListBox();
            ((System.ComponentModel.ISupportInitialize)(this.imgSignal)).BeginInit();
            PanelEntry.SuspendLayout();
            this.SuspendLayout();
            Size sizeCellHeight = System.Drawing.Scaling.Scaled(new Size(129, 20));
            // 
            // btnSend
            // 
            this.btnSend.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnSend.Location = new System.Drawing.Point(151, 157);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = System.Drawing.Scaling.Scaled(new Size(66, 23));
            this.btnSend.Font = System.Drawing.Scaling.Scaled(new Font("Tahoma", 9F, System.Drawing.FontStyle.Regular));
            this.btnSend.TabIndex = 5;
            this.btnSend.Text = GlobalInfo.Translation.Translate("Send");
            this.btnSend.UseVisualStyleBackColor = false;
            // 
            // btnDelete
            // 
            this.btnDelete.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnDelete.Location = new System.Drawing.Point(151, 157);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = System.Drawing.Scaling.Scaled(new Size(66, 23));
            this.btnDelete.Font = System.Drawing.Scaling.Scaled(new Font("Tahoma", 9F, System.Drawing.FontStyle.Regular));
            this.btnDelete.TabIndex = 5;
            this.btnDelete.Text = GlobalInfo.Translation.Translate(R.gcRemove);
            this.btnDelete.UseVisualStyleBackColor = false;
            // 
            // btnExit
            // 
            this.btnExit.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnExit.Location = new System.Drawing.Point(151, 157);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = System.Drawing.Scaling.Scaled(new Size(66, 23));
            this.btnExit.Font = System.Drawing.Scaling.Scaled(new Font("Tahoma", 9F, System.Drawing.FontStyle.Regular));
            this.btnExit.TabIndex = 5;
            this.btnExit.Text = GlobalInfo.Translation.Translate(R.gcCancel);
            this.btnExit.UseVisualStyleBackColor = false;
            // 
            // imgSignal
            // 
            this.imgSignal.Location = new System.Drawing.Point(219, 245);
            this.imgSignal.Name = "imgSignal";
            this.imgSignal.Size = System.Drawing.Scaling.Scaled(new Size(16, 18));
            this.imgSignal.TabIndex = 1;
            this.imgSignal.TabStop = false;
            // 
            // lstFiles
            // 
            this.lstFiles.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(3, 24));
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.Size = System.Drawing.Scaling.Scaled(new Size(230, 150));
            this.lstFiles.Font = System.Drawing.Scaling.Scaled(new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular));
            this.lstFiles.TabIndex = 55;
            this.lstFiles.ItemHeight = (int)(13 * GlobalInfo.gblDisplayFactor.Height);
            // 
            // lblInfo
            // 
            this.lblInfo.Location = System.Drawing.Scaling.Scaled(new System.Drawing.Point(3, 4));
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = System.Drawing.Scaling.Scaled(new Size(230, 20));
            this.lblInfo.Font = System.Drawing.Scaling.Scaled(new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular));
            this.lblInfo.TabIndex = 54;
            this.lblInfo.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lblInfo.BackColor = System.Drawing.Color.Transparent;
            llMain.Dock = DockStyle.Fill;
            llMain.LayoutMargin = System.Drawing.Scaling.Scaled(new Padding(10, 0, 10, 0));
            llMain.AddControl(lblInfo, LayoutModes.FillEvenly, 0, LayoutModes.Fixed, sizeCellHeight.Height * 2);
            llMain.AddControl(lstFiles, LayoutModes.Percent, 100, LayoutModes.FillEvenly, 0);
            llCommands.Dock = DockStyle.Bottom;
            llCommands.LayoutMargin = new Padding(sizeCellHeight.Height / 2, 10, sizeCellHeight.Height / 4, sizeCellHeight.Height / 2);
            llCommands.AddControl(btnSend, LayoutModes.FillEvenly, 0, LayoutModes.Fixed, sizeCellHeight.Height);
            llCommands.AddControl(btnDelete, LayoutModes.FillEvenly, 0, LayoutModes.Fixed, sizeCellHeight.Height);
            llCommands.AddControl(btnExit, LayoutModes.FillEvenly, 0, LayoutModes.Fixed, sizeCellHeight.Height);
            llSignal.LayoutMargin = new Padding(0, 0, 0, 0);
            llSignal.AddControl(imgSignal, LayoutModes.Fixed, imgSignal.Width + GlobalInfo.HeightBorder, LayoutModes.Fixed, imgSignal.Height + GlobalInfo.HeightBorder);
            llCommands.AddControl(llSignal, LayoutModes.Fixed, imgSignal.Width + GlobalInfo.HeightBorder, LayoutModes.Fixed, imgSignal.Height + GlobalInfo.HeightBorder);
            llMain.AddControl(llCommands,LayoutModes.Percent,100,LayoutModes.Fixed,llCommands.LayoutMargin.Vertical + sizeCellHeight.Height);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96.0F, 96.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.llMain);
            this.Name = "gfrmSendLogs";
            this.Text = GlobalInfo.Translation.Translate(R.gcSupportLogs);
            ((System.ComponentModel.ISupportInitialize)(this.imgSignal)).EndInit();
            PanelEntry.ResumeLayout(false);
            this.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
