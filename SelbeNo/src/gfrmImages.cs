/*
 * Lists, shows and adds pictures for the current document. The folder path is worked out once in
 * the constructor from the data folder and the document ID. While the form is open it listens to
 * Imaging.PictureTaken; each picture taken is copied into the folder and the list is reloaded.
 * Reloading selects the last file listed, and that selection shows it through ShowImage.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SelbeNo
{
    /// <summary>
    /// Pictures of the current document, kept in its own folder under the data folder. Add takes a
    /// picture (Imaging.GetPhotoImage) and copies it into the folder; choosing a file in the list
    /// shows it.
    /// </summary>
    public class gfrmImages : FormBase
    {
        /// <summary>
        /// The folder may not exist yet: LoadImages treats a missing folder as empty, and
        /// Imaging_PictureTaken creates it.
        /// </summary>
        private string Folder;

        private LinearLayoutPanel llMain;
        private LinearLayoutPanel llCommands;
        private Label lblHeader;
        private ListBox lbImages;
        private PictureBox pbImage;
        private Button btnAdd;
        private Button btnExit;

        public gfrmImages(gclsInfo.eProgram Program) : base(Program)
        {
            // A split document ID holds a slash, which is no part of a folder name.
            Folder = Path.Combine(Path.Combine(gmdlMain.DataDir, "Images"), GlobalInfo.Status.ID.Replace('/', '-'));

            Load += gfrmImages_Load;
            FormClosed += gfrmImages_FormClosed;
            // Removed again in FormClosed, so a closed form no longer receives pictures.
            Imaging.PictureTaken += Imaging_PictureTaken;

            InitializeComponent();
        }

        private void gfrmImages_Load(object sender, EventArgs e)
        {
            Window.GlobalFormSetup(this);
            LoadImages();
            llMain.RefreshLayout();
        }

        private void gfrmImages_FormClosed(object sender, FormClosedEventArgs e)
        {
            Imaging.PictureTaken -= Imaging_PictureTaken;
            // Passing null disposes the picture being shown and shows nothing.
            ShowImage(null);
        }

        private void LoadImages()
        {
            lbImages.Items.Clear();
            if (Directory.Exists(Folder))
            {
                foreach (string FilePath in Directory.GetFiles(Folder))
                    lbImages.Items.Add(Path.GetFileName(FilePath));
            }
            // Setting the index raises SelectedIndexChanged, which shows that file; with three
            // files, index 2 is selected.
            if (lbImages.Items.Count > 0)
                lbImages.SelectedIndex = lbImages.Items.Count - 1;
        }

        /// <summary>
        /// The picture is read into memory, so the file is not held open while it is shown.
        /// </summary>
        private void ShowImage(string FileName)
        {
            Image Old = pbImage.Image;
            // The image is detached from the box before it is disposed, so the box never draws a
            // disposed image.
            pbImage.Image = null;
            if (Old != null)
                Old.Dispose();
            if (string.IsNullOrEmpty(FileName))
                return;
            try
            {
                pbImage.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(Path.Combine(Folder, FileName))));
            }
            catch (Exception ex)
            {
                // A file that cannot be read or is not a picture leaves the box empty.
                Window.mBoxError(ex.Message, GlobalInfo.Translation.Translate("Images"));
            }
        }

        /// <summary>
        /// Each picture is stored under the time it was taken, keeping its extension.
        /// </summary>
        private void Imaging_PictureTaken(Imaging.PictureTakenEventArgs e)
        {
            // Only the file at e.Path is kept; the image object in the event is disposed at once.
            e.Image.Dispose();
            Directory.CreateDirectory(Folder);
            // The fourteen-digit timestamp makes names sort by time. Overwrite is true, so a
            // second picture taken within the same second replaces the first.
            File.Copy(e.Path, Path.Combine(Folder, DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(e.Path)), true);
            LoadImages();
        }

        private void lbImages_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowImage(lbImages.SelectedItem as string);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // The new picture arrives later through Imaging_PictureTaken.
            Imaging.GetPhotoImage(Folder);
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            llMain = new LinearLayoutPanel(Orientation.Vertical) { BackColor = GlobalInfo.gblBackColor };
            llCommands = new LinearLayoutPanel(Orientation.Horizontal) { BackColor = GlobalInfo.gblBackColor };
            lblHeader = new Label();
            lbImages = new ListBox();
            pbImage = new PictureBox();
            btnAdd = new Button();
            btnExit = new Button();
            Size btnSize = System.Drawing.Scaling.Scaled(new Size(75, 23));
            int ht = btnSize.Height;

            SuspendLayout();

            lblHeader.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            lblHeader.Name = "lblHeader";
            lblHeader.Text = GlobalInfo.Translation.Translate("Images") + " " + GlobalInfo.Status.ID;
            lblHeader.TextAlign = ContentAlignment.TopCenter;

            lbImages.Name = "lbImages";
            lbImages.Font = System.Drawing.Scaling.Scaled(lbImages.Font);
            lbImages.SelectedIndexChanged += lbImages_SelectedIndexChanged;

            pbImage.Name = "pbImage";
            pbImage.SizeMode = PictureBoxSizeMode.Zoom;

            btnAdd.BackColor = SystemColors.ButtonFace;
            btnAdd.Name = "btnAdd";
            btnAdd.Size = btnSize;
            btnAdd.Font = System.Drawing.Scaling.Scaled(btnAdd.Font);
            btnAdd.Text = GlobalInfo.Translation.Translate(R.gcAdd);
            btnAdd.Click += btnAdd_Click;

            btnExit.BackColor = SystemColors.ButtonFace;
            btnExit.Name = "btnExit";
            btnExit.Size = btnSize;
            btnExit.Font = System.Drawing.Scaling.Scaled(btnExit.Font);
            btnExit.Text = GlobalInfo.Translation.Translate(R.gcExit);
            btnExit.Click += btnExit_Click;

            llCommands.LayoutMargin = new Padding(ht / 4);
            llCommands.AddControl(btnAdd, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llCommands.AddControl(btnExit, LinearLayoutPanel.LayoutModes.FillEvenly, 0, LinearLayoutPanel.LayoutModes.Fixed, ht);

            llMain.Dock = DockStyle.Fill;
            llMain.LayoutMargin = new Padding(ht / 4, ht / 4, ht / 4, 0);
            llMain.AddControl(lblHeader, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht);
            llMain.AddControl(lbImages, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, ht * 3);
            llMain.AddControl(pbImage, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.FillEvenly, 0);
            llMain.AddControl(llCommands, LinearLayoutPanel.LayoutModes.Percent, 100, LinearLayoutPanel.LayoutModes.Fixed, (int)(ht * 1.5));

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = SystemColors.Window;
            ClientSize = System.Drawing.Scaling.Scaled(new Size(240, 268));
            ControlBox = false;
            Controls.Add(llMain);
            Name = "gfrmImages";
            Text = GlobalInfo.gblSystemName;
            ResumeLayout(false);
        }
    }
}
