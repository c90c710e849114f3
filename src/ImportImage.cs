using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace AlneRel
{
    /// <summary>
    /// Lets the user pick a picture, previews it and saves it as Logo.bmp in the folder that
    /// CreatePdf reads the PDF page header logo from.
    /// </summary>
    public class ImportImage : Form
    {
        private readonly PictureBox preview = new PictureBox();
        private readonly OpenFileDialog openImage = new OpenFileDialog();

        public ImportImage()
        {
            Text = "Import PDF logo";
            ClientSize = new Size(620, 220);
            preview.Bounds = new Rectangle(10, 10, 600, 80);
            preview.SizeMode = PictureBoxSizeMode.StretchImage;
            preview.BorderStyle = BorderStyle.FixedSingle;
            openImage.Filter = "Images (*.bmp;*.jpg;*.jpeg;*.png;*.gif)|*.bmp;*.jpg;*.jpeg;*.png;*.gif";
            Button browse = new Button { Text = "Choose image...", Bounds = new Rectangle(10, 110, 140, 28) };
            Button save = new Button { Text = "Save as logo", Bounds = new Rectangle(160, 110, 140, 28) };
            browse.Click += (s, e) =>
            {
                if (openImage.ShowDialog() == DialogResult.OK)
                    LoadImage(openImage.FileName);
            };
            save.Click += (s, e) => SaveLogo();
            Controls.AddRange(new Control[] { preview, browse, save });
        }

        public void LoadImage(string file)
        {
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                preview.Image = new Bitmap(Image.FromStream(fs));
        }

        /// <summary>Returns the path written, or "" when there is no image or no folder.</summary>
        public string SaveLogo()
        {
            string path;
            if (preview.Image == null || !new CreatePdf(null, true).CheckBrimeToFolder(out path))
                return "";
            path = Path.Combine(path, "Logo.bmp");
            using (FileStream fs = new FileStream(path, FileMode.Create))
                preview.Image.Save(fs, ImageFormat.Bmp);
            return path;
        }
    }
}
