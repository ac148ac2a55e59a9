/*
 * Holds one PDF document with its pages and the default margins and font that each new Page copies
 * or reads. Pages add themselves in their constructors, and Create then draws them in that order
 * and returns the document.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Collections.Generic;
using System.Windows;

namespace ZalsaNix
{
    public class File
    {
        public Thickness Margin { get; set; }

        internal PdfDocument Document { get; private set; }
        public List<Page> Pages { get; private set; }

        public string FontName { get; set; }
        public float FontSize { get; set; }
        public XFontStyleEx FontStyle { get; set; }
        public XBrush FontColor { get; set; }

        public File()
        {
            this.Document = new PdfDocument();
            this.Pages = new List<Page>();
            // Thickness takes left, top, right and bottom, so the bottom margin is twice the
            // others.
            this.Margin = new Thickness(40, 40, 40, 80);
            this.FontName = "Arial";
            this.FontSize = 12;
            this.FontStyle = XFontStyleEx.Regular;
            this.FontColor = XBrushes.Black;
        }

        public virtual PdfDocument Create()
        {
            foreach (Page page in Pages)
            {
                page.Draw();
            }

            return this.Document;
        }
    }
}
