/*
 * Describes one line of text with its font, colour and optional icon. Line adds texts that are
 * drawn right-aligned on the same row.
 */
using PdfSharp.Drawing;
using System.Collections.Generic;

namespace ZalsaNix
{
    public class Line : LineBase
    {
        public List<LineBase> RightAdditions { get; set; }

        public Line()
        {
            this.RightAdditions = new List<LineBase>();
        }
    }

    public class LineBase
    {
        public XImage Icon { get; set; }
        public string Text { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public XFontStyleEx Style { get; set; }
        public XBrush Color { get; set; }

        public LineBase()
        {
            this.FontName = "Arial";
            this.FontSize = 12;
            this.Style = XFontStyleEx.Regular;
            this.Color = XBrushes.Black;
        }

        /// <summary>
        /// Measures the whole text as one unwrapped row. ContentPage uses this height for every
        /// wrapped row.
        /// </summary>
        public XSize GetTextSize(XGraphics handle)
        {
            return handle.MeasureString(Text, new XFont(this.FontName, this.FontSize, this.Style));
        }
    }
}
