/*
 * Acts as a button that either paints an image or, when no image is set, hosts an ordinary Button
 * created on first paint. In image mode a mouse press draws a sunken look: a light grey
 * background, the image shifted one pixel and a black frame. Releasing the mouse repaints it flat.
 * The image is painted with its top-left pixel colour made transparent, through a reused offscreen
 * bitmap. Releasing the mouse in image mode, or clicking the hosted button, copies DialogResult
 * onto the top-level form. The hosted button's click also raises this control's Click.
 */
using System.Windows;

namespace SelbeNo {
	internal class gcntlImageButton: System.Windows.Forms.Control
	{

		private System.Drawing.Image image;
		private System.Windows.Forms.DialogResult dialogResult;
		private bool bPushed;

		private System.Drawing.Bitmap m_bmpOffscreen;
		private System.Windows.Forms.Button withEventsField_btnReturn;
		internal System.Windows.Forms.Button btnReturn {
			get { return withEventsField_btnReturn; }
			set {
				if (withEventsField_btnReturn != null) {
					withEventsField_btnReturn.Click -= btnReturn_Click;
				}
				withEventsField_btnReturn = value;
				if (withEventsField_btnReturn != null) {
					withEventsField_btnReturn.Click += btnReturn_Click;
				}
			}
		}

		public gcntlImageButton()
		{
			bPushed = false;

			Size = new System.Drawing.Size(21, 21);
		}

		public System.Drawing.Image Image
		{
			get { return image; }
			set { image = value; }
		}

		public virtual System.Windows.Forms.DialogResult DialogResult
		{
			get { return dialogResult; }
			set { dialogResult = value; }
		}

		protected override void OnPaint (System.Windows.Forms.PaintEventArgs e)
		{
			// The fallback button is created once, at the size and with the text the control has
			// on that first paint.
			if (image == null) {
				if (this.btnReturn == null) {
					this.btnReturn = new System.Windows.Forms.Button();
					this.btnReturn.Location = new System.Drawing.Point(0, 0);
					this.btnReturn.Size = new System.Drawing.Size(this.Width, this.Height);
					this.btnReturn.Text = this.Text;
					this.btnReturn.Name = this.Name;

					this.Controls.Add(this.btnReturn);

          Window.AddHoverHighlight(this.btnReturn);

          this.btnReturn.Visible = true;
				}
				return;
      }

			//
			// Create offscreen bitmap
			//

			if (m_bmpOffscreen == null) {
				m_bmpOffscreen = new System.Drawing.Bitmap(this.ClientSize.Width, this.ClientSize.Height);
			}

			System.Drawing.Graphics gcOffscreen = System.Drawing.Graphics.FromImage(m_bmpOffscreen);
			gcOffscreen.Clear(this.BackColor);

			System.Drawing.Rectangle rcTransparent;
			// The background matches the parent when released and turns light grey while pushed.
			using (System.Drawing.Brush withPartialExpr = !bPushed ? new System.Drawing.SolidBrush(Parent.BackColor) : new System.Drawing.SolidBrush(System.Drawing.Color.LightGray))
			{
					gcOffscreen.FillRectangle(withPartialExpr, ClientRectangle);
			}

			// Centring uses integer division: a 21 px control and a 16 px image give an offset of
			// 2.
			int iX = (this.Width - this.image.Width) / 2;
			int iY = (this.Height - this.image.Height) / 2;
			if (!bPushed) {
				rcTransparent = new System.Drawing.Rectangle(iX, iY, this.image.Width, this.image.Height);
			} else {
				// While pushed, the image moves one pixel right and down.
				rcTransparent = new System.Drawing.Rectangle(iX + 1, iY + 1, this.image.Width, this.image.Height);
			}

			System.Drawing.Imaging.ImageAttributes imageAttribute = new System.Drawing.Imaging.ImageAttributes();
			// The image's top-left pixel colour is used as both bounds of the colour key, so that
			// exact colour is drawn transparent.
			imageAttribute.SetColorKey(this.BackgroundImageColor(image), this.BackgroundImageColor(image));
			gcOffscreen.DrawImage(this.image, rcTransparent, 0, 0, this.image.Width, this.image.Height, System.Drawing.GraphicsUnit.Pixel, imageAttribute);

			if (bPushed) {
				System.Drawing.Rectangle rcRectangle = this.ClientRectangle;
				// DrawRectangle covers width + 1 pixels, so shrinking by one keeps the frame
				// inside the client area.
				rcRectangle.Width--;
				rcRectangle.Height--;
				gcOffscreen.DrawRectangle(new System.Drawing.Pen(System.Drawing.Color.Black), rcRectangle);
			}

			gcOffscreen.Dispose();
			e.Graphics.DrawImage(m_bmpOffscreen, 0, 0);

			base.OnPaint(e);
		}
		/// <summary>
		/// Left empty because OnPaint covers the whole client area from the offscreen bitmap.
		/// </summary>
		protected override void OnPaintBackground (System.Windows.Forms.PaintEventArgs e)
		{
		}

		/// <summary>
		/// Copies the image into a Bitmap so GetPixel can read it, then returns the colour at (0,
		/// 0).
		/// </summary>
		private System.Drawing.Color BackgroundImageColor(System.Drawing.Image image)
		{
			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(image);
			System.Drawing.Color col = bitmap.GetPixel(0, 0);
			bitmap.Dispose();
			return col;
		}

		protected override void OnMouseDown (System.Windows.Forms.MouseEventArgs e)
		{
			bPushed = true;
			this.Invalidate();
		}

		protected override void OnMouseUp (System.Windows.Forms.MouseEventArgs e)
		{
			bPushed = false;
			this.Invalidate();

			// The top-level control is cast to Form; with no top-level control, nothing is set.
			System.Windows.Forms.Form frmThis = (System.Windows.Forms.Form) this.TopLevelControl;
			if (frmThis != null) {
				frmThis.DialogResult = this.dialogResult;
			}
		}

		/// <summary>
		/// Handles clicks on the fallback button, so the DialogResult and Click behaviour match
		/// image mode.
		/// </summary>
		private void btnReturn_Click (object sender, System.EventArgs e)
		{
			System.Windows.Forms.Form frmThis = (System.Windows.Forms.Form) this.TopLevelControl;
			if (frmThis != null) {
				frmThis.DialogResult = this.dialogResult;
			}

			this.OnClick(e);
		}

		private static System.Drawing.Bitmap resizeBitmap (System.Drawing.Bitmap original, int newX, int newY)
		{
			System.Drawing.Rectangle srcRect = new System.Drawing.Rectangle(0, 0, original.Width, original.Height);

			System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, newX, newY);

			System.Drawing.Bitmap resizedImage = new System.Drawing.Bitmap(newX, newY);
			System.Drawing.Graphics.FromImage(resizedImage).DrawImage(original, destRect, srcRect, System.Drawing.GraphicsUnit.Pixel);
			return resizedImage;
		}
	}
}
