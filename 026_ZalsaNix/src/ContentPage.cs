/*
 * Lays out a page of text lines. Each AddLine call wraps the text to the space between the
 * margins, minus any icon, and reserves the rows' height by moving YOffset down. The line is
 * stored only if it still ends above the bottom margin, and a false return tells the caller to
 * start another page. OnDraw later wraps every stored line again and draws it row by row after the
 * background and logo that the base classes draw.
 */
using PdfSharp.Drawing;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ZalsaNix
{
    public class ContentPage : LogoPage
    {
        /// <summary>
        /// Next free vertical position; each accepted line moves it down by its rows.
        /// </summary>
        public double YOffset { get; set; }

        /// <summary>
        /// Gap in points after every wrapped row, used both when measuring and when drawing.
        /// </summary>
        public double LineSpace { get; set; }

        /// <summary>
        /// Accepted lines in the order they were added; only AddLine(Line) fills it and only OnDraw
        /// reads it.
        /// </summary>
        List<Line> m_lines = new List<Line>();

        public ContentPage(File file) : base(file)
        {
            // The logo is set after construction, so this is just the top margin; AddLine adds
            // LogoHeight when it measures.
            this.YOffset = Margin.Top + LogoHeight;
            this.LineSpace = 5;
        }

        /// <summary>
        /// The four string overloads fill a Line from the page's font settings, replace only the
        /// values given, and share the fit test of AddLine(Line).
        /// </summary>
        public bool AddLine(string text, float fontSize, XFontStyleEx style)
        {
            return AddLine(new Line { Text = text, Color = FontColor, Style = style, FontSize = fontSize, FontName = FontName });
        }

        public bool AddLine(string text, XFontStyleEx style)
        {
            return AddLine(new Line { Text = text, Color = FontColor, Style = style, FontSize = FontSize, FontName = FontName });
        }

        public bool AddLine(string text, float fontSize)
        {
            return AddLine(new Line { Text = text, Color = FontColor, Style = FontStyle, FontSize = fontSize, FontName = this.FontName });
        }

        public bool AddLine(string text)
        {
            return AddLine(new Line { Text = text, Color = FontColor, Style = this.FontStyle, FontSize = this.FontSize, FontName = this.FontName });
        }

        public bool AddLine(Line line)
        {
            bool added = false;
            XSize size = line.GetTextSize(this.Graphics);
            XFont xFont = new XFont(line.FontName, line.FontSize, line.Style);
            double xOffset = this.Margin.Left + (line.Icon != null ? line.Icon.PointWidth + 3 : 0);
            // The wrapping width leaves out the icon and its 3-point gap. At least one row is
            // counted, so empty text still takes a row.
            int rows = Math.Max(Helper.GetMeasureString(line.Text, this.Width - xOffset - Margin.Right, xFont, this.Graphics).Length, 1);
            // A line fits when its rows and the gaps between them, without a trailing gap, end
            // above the bottom margin. For 2 rows of 14 points with LineSpace 5, that is 2*19-5 =
            // 33 points.
            if (YOffset + LogoHeight + rows * (size.Height + this.LineSpace) - this.LineSpace < Height - Margin.Bottom)
            {
                // The space reserved here covers every wrapped row, matching how OnDraw advances
                // once per wrapped row.
                YOffset += rows * (size.Height + this.LineSpace);
                m_lines.Add(line);
                added = true;
            }
            return added;
        }

        protected override void OnDraw(XGraphics handle)
        {
            // Fills the background and draws the logo first, so the text goes on top of them.
            base.OnDraw(handle);

            // This restarts from the top instead of using YOffset, below the logo, as AddLine
            // measured.
            double yOffset = Margin.Top + this.LogoHeight;
            foreach (Line line in m_lines)
            {
                double xOffset = this.Margin.Left;

                XFont xFont = new XFont(line.FontName, line.FontSize, line.Style);
                XSize xSize = line.GetTextSize(handle);
                if (line.Icon != null)
                {
                    // The icon is centred on the text height, moved 2.5 points down, and drawn
                    // once; every row of the line then starts right of it.
                    handle.DrawImage(line.Icon, xOffset, yOffset + 2.5 + (xSize.Height / 2 - line.Icon.PointHeight / 2));
                    xOffset += line.Icon.PointWidth + 3;
                }
                if (line.RightAdditions.Count > 0)
                {
                    // Right additions go right to left from the right margin with 15 points
                    // between them, so the first entry is rightmost. All of them share the first
                    // row's vertical position.
                    double rightOffset = this.Width - Margin.Right;
                    foreach (LineBase ra in line.RightAdditions)
                    {
                        XFont font = new XFont(ra.FontName, ra.FontSize, ra.Style);
                        XSize size = ra.GetTextSize(handle);
                        rightOffset -= size.Width;
                        handle.DrawString(ra.Text, font, ra.Color, rightOffset, yOffset + xSize.Height);
                        rightOffset -= 15;
                    }
                }
                // The text is wrapped again with the drawing graphics. Each row is drawn at its
                // top plus the text height, then y moves down by one row height plus LineSpace.
                foreach (string s in Helper.GetMeasureString(line.Text, this.Width - xOffset - Margin.Right, xFont, handle))
                {
                    handle.DrawString(s, xFont, line.Color, xOffset, yOffset + xSize.Height);
                    yOffset += xSize.Height + this.LineSpace;
                }
            }
        }
    }
}
