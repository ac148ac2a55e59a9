/*
 * Draws an optional image and a line of text centred together on the page, over the background and
 * logo from the base classes. The text defaults to 20-point bold.
 */
using PdfSharp.Drawing;
using System;
using System.Windows.Media.Imaging;

namespace ZalsaNix
{
    public class WrapperPage : LogoPage
    {
        public Uri Image { get; set; }
        public string Text { get; set; }

        public WrapperPage(File file) : base(file)
        {
            this.Text = string.Empty;
            this.FontSize = 20;
            this.FontStyle = XFontStyleEx.Bold;
        }

        protected override void OnDraw(XGraphics handle)
        {
            base.OnDraw(handle);

            double height = 0;
            BitmapImage img = null;
            if (this.Image != null)
            {
                img = new BitmapImage(this.Image);
                height = img.Height;
            }

            XFont font = new XFont(this.FontName, this.FontSize, this.FontStyle);
            XSize size = handle.MeasureString(this.Text, font);
            // The image and text count as one block. For an image 100 units tall and text 24 tall,
            // height is 124, so the image top is 62 above the centre and the text is placed 62
            // below it.
            height += size.Height;

            if (img != null)
            {
                handle.DrawImage(XImage.FromFile(this.Image.LocalPath), this.Width / 2 - img.Width / 2, this.Height / 2 - height / 2);
            }

            handle.DrawString(this.Text, font, this.FontColor, this.Width / 2 - size.Width / 2, this.Height / 2 + height / 2);
        }
    }
}
