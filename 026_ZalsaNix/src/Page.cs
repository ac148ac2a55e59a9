/*
 * Base page bound to a File. Construction registers it in the file's page list, adds a PDF page to
 * the document and opens graphics on it. Font settings are copied from the file at that moment,
 * while Margin is read from the file on every access. File.Create calls Draw, which runs the
 * virtual OnDraw chain that subclasses extend after calling the base.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Windows;

namespace ZalsaNix
{
    public class Page
    {
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public XFontStyleEx FontStyle { get; set; }
        public XBrush FontColor { get; set; }
        public Thickness Margin
        {
            get
            {
                return BaseFile.Margin;
            }
        }
        public double Width
        {
            get
            {
                return BasePage.Width.Value;
            }
        }
        public double Height
        {
            get
            {
                return BasePage.Height.Value;
            }
        }

        public File BaseFile { get; private set; }
        protected XGraphics Graphics { get; set; }
        internal PdfPage BasePage { get; set; }

        public XColor Color { get; set; }

        public Page(File file)
        {
            this.Color = XColors.White;
            this.BaseFile = file;
            this.BaseFile.Pages.Add(this);
            this.BasePage = this.BaseFile.Document.AddPage();
            this.Graphics = XGraphics.FromPdfPage(this.BasePage);
            this.FontColor = file.FontColor;
            this.FontName = file.FontName;
            this.FontSize = file.FontSize;
            this.FontStyle = file.FontStyle;
        }

        public void Draw()
        {
            OnDraw(this.Graphics);
        }

        protected virtual void OnDraw(XGraphics handle)
        {
            // Paints the whole page in Color, white unless changed, beneath anything subclasses
            // draw.
            this.Graphics.DrawRectangle(new XSolidBrush(this.Color), 0, 0, this.Width, this.Height);
        }

    }
}
