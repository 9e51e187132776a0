/*
 * Hosts a WebBrowser that loads the URL given to Show(url) each time the form is activated,
 * optionally sending a basic Authorization header built from operator and company credentials.
 * After each page loads, scrolling is turned off and images are stretched along their longer side.
 * Close hides the form, and window placement is saved on resize and restored when shown.
 * DisplayURL builds an image address for a stock code, trying Post.COMQMM first and then an
 * ImageURL template, with settings read once into static fields shared by all instances.
 */
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace SelbeNo
{
	internal class gfrmWebAddress : Form
	{
		/// <summary>
		/// An ImageURL of "None" means no template is configured.
		/// </summary>
		private static string ImageURL = null;
		private static string ImageMM = null;
		/// <summary>
		/// Position of "&lt;stockcode&gt;" in ImageURL and the index just past its 11 characters;
		/// End becomes -1 when that would run past the string.
		/// </summary>
		private static int URLTokenStart = -1;
		private static int URLTokenEnd = -1;

		private string Url;
		private bool useCredentials;

		private Button btnClose = new Button
		{
			TabIndex = 0,
			Text = GlobalInfo.Translation.Translate("Close"),
			DialogResult = DialogResult.OK,
			UseVisualStyleBackColor = false
		};
		private WebBrowser webBrowser = new WebBrowser();
		LinearLayoutPanel llMain = new LinearLayoutPanel(Orientation.Vertical);

		public gfrmWebAddress()
		{
			Initialize();
			this.Activated += new EventHandler(webBrowser_Activate);
			// Hiding rather than closing keeps the instance so Show can display it again.
			btnClose.Click += (s, e) => { Hide(); };
			// Placement is saved only in the normal state, so minimized or maximized sizes are not
			// stored; errors are ignored.
			Resize += (s, e) =>
			{
				try
				{
					if (WindowState == FormWindowState.Normal)
						Window.Save(this);
				}
				catch { }
			};
			VisibleChanged += (s, e) =>
			{
				if (Visible)
				{
					Window.Restore(this);
				}
			};
		}

		private void Initialize()
		{
			Name = "gfrmWebAddress";
			Text = GlobalInfo.gblSystemName;
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScroll = true;
			BackColor = SystemColors.Window;
			ClientSize = Scaling.Scaled(new Size(265, 303));
			btnClose.BackColor = SystemColors.ButtonFace;
			btnClose.Font = Scaling.Scaled(btnClose.Font);
			Size szBtnClose = Scaling.Scaled(new Size(100, 24));
			llMain.Dock = DockStyle.Fill;
			webBrowser.AllowNavigation = false;
			webBrowser.ScriptErrorsSuppressed = true;
			webBrowser.DocumentCompleted += webBrowser_DocumentCompleted;
			btnClose.Anchor = AnchorStyles.Right;
			llMain.AddControl(webBrowser, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.FillEvenly, 0);
			llMain.AddControl(btnClose, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, szBtnClose.Height);
			Controls.Add(llMain);
		}

		/// <summary>
		/// Navigation happens on every activation, so returning to the form reloads Url. On failure
		/// the error text is shown as the page and Url is cleared so later activations do not
		/// retry.
		/// </summary>
		private void webBrowser_Activate(object sender, EventArgs e)
		{
			try
			{
				if (!string.IsNullOrEmpty(Url))
				{
					if (useCredentials)
					{
						// Operator and company values are joined with "}" and sent as basic
						// authentication, not in the URL.
						string Credentials = GlobalInfo.SYSPRO.OperatorCode + "}" + GlobalInfo.SYSPRO.CompanyID + ":" + GlobalInfo.SYSPRO.OperatorPassword + "}" + GlobalInfo.SYSPRO.CompanyPassword;
						// The extra-headers string carries "Basic " plus the base64 of the UTF-8
						// credential bytes, ending in CRLF.
						webBrowser.Navigate(new System.Uri(Url), null, null, "Authorization: Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Credentials)) + "\r\n");
					}
					else
					{
						webBrowser.Url = new System.Uri(Url);
					}
				}
			}
			catch (Exception exc)
			{
				webBrowser.Clear();
				webBrowser.DocumentText = exc.Message;
				Url = string.Empty;
			}
			webBrowser.Show();
		}


		/// <summary>
		/// Images wider than tall get "Width: 100%", others "Height: 100%"; e.g. a 300x200 image is
		/// scaled to full width.
		/// </summary>
		private void webBrowser_DocumentCompleted(
		 object sender,
		 WebBrowserDocumentCompletedEventArgs e)
		{
			// disable scroll bar.
			webBrowser.Document.Body.SetAttribute("scroll", "no");
			HtmlElementCollection elements = webBrowser.Document.GetElementsByTagName("img");
			for (int i = 0; i < elements.Count; i++)
			{
				HtmlElement element = elements[i];
				int width = element.ClientRectangle.Width;
				int height = element.ClientRectangle.Height;
				element.Style = string.Format("{0}: 100%", width > height ? "Width" : "Height");
			}
		}

		public bool UseCredential
		{
			set
			{
				useCredentials = value;
			}
		}

		/// <summary>
		/// Only stores the URL; navigation happens in webBrowser_Activate when the form is
		/// activated.
		/// </summary>
		public void Show(string url)
		{
			Url = url;
			Window.Restore(this);
			base.Show();
		}

		/// <summary>
		/// Settings are loaded while ImageURL is null or empty. The COMQMM route is tried first,
		/// then the template; when both give an empty string an error box is shown and the empty
		/// string returned.
		/// </summary>
		public string DisplayURL(string StockCode)
		{
			string functionReturnValue = null;
			if (string.IsNullOrEmpty(ImageURL))
			{
				ImageURL = GlobalInfo.Info.FindIfExists("ImageURL", gclsInfo.eProgram.eUnknown, "None");
				ImageMM = GlobalInfo.Info.FindIfExists("ImageMM", gclsInfo.eProgram.eUnknown, string.Empty);
			}
			functionReturnValue = DisplayMM(StockCode);
			if (functionReturnValue.Length == 0)
				functionReturnValue = ParseDisplayURL(StockCode);
			if (functionReturnValue.Length == 0)
				Window.mBoxError("No image available for stock code");
			return functionReturnValue;
		}

		private string DisplayMM(string StockCode)
		{
			if (ImageMM.Length == 0)
				return string.Empty;
			return Post.COMQMM(StockCode, ImageMM);
		}

		/// <summary>
		/// Example: template "img/&lt;stockcode&gt;.jpg" and code "A1" give start 4 and end 15, so
		/// "img/" + "A1" + ".jpg" = "img/A1.jpg". The token is found case-insensitively, and its
		/// positions are computed once.
		/// </summary>
		private string ParseDisplayURL(string StockCode)
		{
			string functionReturnValue = null;
			if (ImageURL == "None")
				return string.Empty;
			if (URLTokenStart == -1)
			{
				URLTokenStart = ImageURL.ToLower().IndexOf("<stockcode>");
				URLTokenEnd = URLTokenStart + 11;
				if (URLTokenEnd > ImageURL.Length)
					URLTokenEnd = -1;
			}

			functionReturnValue = ImageURL.Substring(0, URLTokenStart) + StockCode;
			if (URLTokenEnd >= 0)
				functionReturnValue += ImageURL.Substring(URLTokenStart + 11);
			return functionReturnValue;
		}
	}
}
