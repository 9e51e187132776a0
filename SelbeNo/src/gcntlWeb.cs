/*
 * Displays an XML report in an embedded browser, first turning it into HTML where it can. On
 * Windows CE or in query mode, the whole file is posted to the EDITSF service with a stylesheet
 * name taken from its second line, and the returned HTML is written beside it. Otherwise a
 * stylesheet path on that second line is applied locally with XslCompiledTransform, and the
 * browser opens the result, or the raw XML if the transform fails. Setup builds the browser and
 * Return button, Configure sizes them once, and Return hides the panel and deletes the generated
 * file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeNo
{
    public class gcntlWeb : System.Windows.Forms.UserControl
    {


        /// <summary>
        /// Created in Setup rather than InitializeComponent, so Setup must run before Display or
        /// Configure.
        /// </summary>
        internal System.Windows.Forms.WebBrowser wb;

        private System.ComponentModel.IContainer components;

        public gcntlWeb()
        {
            InitializeComponent();
        }

        public void Display(string xmlFile)
        {
            string finalFile = xmlFile;

            // A null or empty name shows an error and leaves the panel hidden.
            if (string.IsNullOrEmpty(xmlFile))
            {
                Window.mBoxError("Invalid file passed to web display procedure");
                return;
            }

            Configure();

            if (gmdlUtility.Platform() == gmdlUtility.ePlatform.WindowsCE || GlobalInfo.Info.Query)
            {
                string xslPath = string.Empty;
                using (System.IO.StreamReader srXML = new System.IO.StreamReader(xmlFile, true))
                {
                    // The first line is skipped; the six characters from index 45 of the second
                    // line are sent as the stylesheet name, so the file must keep that fixed
                    // layout.
                    srXML.ReadLine();
                    xslPath = srXML.ReadLine().Substring(45, 6);
                    srXML.Close();
                }

                string html = string.Empty;
                using (System.IO.StreamReader sr = new System.IO.StreamReader(xmlFile, true))
                {
                    html = GlobalInfo.SYSPRO.Post("EDITSF", "<Parameters><XSL>" + xslPath + "</XSL></Parameters>", sr.ReadToEnd());
                    sr.Close();
                }

                // The HTML is saved next to the source with the same base name, e.g.
                // "\Temp\order.xml" gives "\Temp\order.html", overwriting any existing file.
                finalFile = System.IO.Path.GetDirectoryName(xmlFile) + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileNameWithoutExtension(xmlFile) + ".html";

                using (System.IO.StreamWriter wr = new System.IO.StreamWriter(finalFile, false))
                {
                    wr.Write(html);
                    wr.Close();
                }

            }
            else
            {
                string xslRelativeFile = string.Empty;
                using (System.IO.StreamReader srXML = new System.IO.StreamReader(xmlFile, true))
                {
                    srXML.ReadLine();
                    // Sixteen characters from index 39 of the second line form a stylesheet path
                    // relative to the XML file's folder; backslashes become forward slashes before
                    // combining.
                    xslRelativeFile = srXML.ReadLine().Substring(39, 16).Replace('\\', '/');
                    srXML.Close();
                }

                string xslFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(xmlFile), xslRelativeFile);
                // If the stylesheet file is absent, the raw XML is shown unchanged.
                if (System.IO.File.Exists(xslFile))
                {
                    try
                    {
                        System.Xml.XPath.XPathDocument xPathDoc;
                        // DTDs are parsed, but with no resolver external resources are not fetched
                        // while loading.
                        using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(xmlFile, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Parse, XmlResolver = null }))
                            xPathDoc = new System.Xml.XPath.XPathDocument(xmlReader);
                        System.Xml.Xsl.XslCompiledTransform xslDoc = new System.Xml.Xsl.XslCompiledTransform();
                        xslDoc.Load(xslFile);

                        // transform the xml with the xsl and write the result to an html file
                        finalFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(xmlFile), System.IO.Path.GetFileNameWithoutExtension(xmlFile) + ".html");
                        using (System.Xml.XmlTextWriter htmlTextWriter = new System.Xml.XmlTextWriter(finalFile, null))
                        {
                            xslDoc.Transform(xPathDoc, null, htmlTextWriter);
                        }
                        // Only the locally transformed file is recorded for deletion on Return.
                        fileToDeleteOnExit = finalFile;
                    }
                    catch
                    {
                        // Any failure while loading or transforming falls back to showing the
                        // original XML.
                        finalFile = xmlFile;
                    }
                }
            }

            wb.Url = new System.Uri("file://" + finalFile);
            wb.Show();
            Visible = true;
            BringToFront();
        }

        private string fileToDeleteOnExit = string.Empty;

        internal System.Windows.Forms.Button btnReturn;


        private void btnReturn_Click(object sender, System.EventArgs e)
        {
            // Deletes the recorded file and forgets it, so a second Return leaves the disk
            // untouched.
            if (System.IO.File.Exists(fileToDeleteOnExit))
                System.IO.File.Delete(fileToDeleteOnExit);
            fileToDeleteOnExit = string.Empty;
            wb.Visible = false;
            Visible = false;
        }


        // This is an absolute nightmare - MS makes it really hard to get a correct size for the webbrowser control
        private bool bConfigured;

        public void Configure()
        {
            // Sizing runs only on the first call; later calls keep the first layout.
            if (bConfigured)
                return;

            Height = Parent.ClientRectangle.Height;
            Width = Parent.ClientRectangle.Width;

            Window.Bottom(btnReturn);
            Window.Center(btnReturn);

            wb.Top = 0;
            wb.Left = 0;
            wb.Width = ClientRectangle.Width;
            // The browser fills the width and stops above the Return button.
            wb.Height = Window.Above(btnReturn);

            bConfigured = true;
        }

        public void Setup()
        {
            wb = new System.Windows.Forms.WebBrowser();
            btnReturn = new System.Windows.Forms.Button();
            btnReturn.Click += btnReturn_Click;

            SuspendLayout();

            //
            //wb
            //
            wb.Location = new System.Drawing.Point(3, 5);
            wb.Name = "wb";
            wb.Size = new System.Drawing.Size(234, 260);
            wb.TabIndex = 0;
            //
            //btnReturn
            //
            btnReturn.Location = new System.Drawing.Point(180, 242);
            btnReturn.Name = "btnReturn";
            // Scales the 57 by 23 base size by the global display factor, e.g. a factor of 2 gives
            // 114 by 46.
            btnReturn.Size = new System.Drawing.Size((int)(57f * GlobalInfo.gblDisplayFactor.Width), (int)(23f * GlobalInfo.gblDisplayFactor.Height));
            btnReturn.TabIndex = 1;
            btnReturn.Text = GlobalInfo.Translation.Translate(R.gcReturn);
            btnReturn.BackColor = System.Drawing.SystemColors.ButtonFace;
            btnReturn.UseVisualStyleBackColor = false;
            //
            //gcntlWeb
            //
            this.BackColor = GlobalInfo.gblBackColor;
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            Controls.Add(btnReturn);
            Controls.Add(wb);
            Name = "gcntlWeb";
            // Reads Parent, so the control must already be added to a parent before Setup.
            Height = Parent.ClientRectangle.Height;
            Width = Parent.ClientRectangle.Width;
            ResumeLayout(false);

            Window.Bottom(btnReturn);
            Window.Center(btnReturn);

            wb.Top = 0;
            wb.Left = 0;
            wb.Width = ClientRectangle.Width;
            wb.Height = Window.Above(btnReturn);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                    components.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            SuspendLayout();
            //
            //gcntlWeb
            //
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.SystemColors.Window;
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            Name = "gcntlWeb";
            Size = new System.Drawing.Size(238, 266);
            Window.ScaleControl(this);
            ResumeLayout(false);
        }
    }
}
