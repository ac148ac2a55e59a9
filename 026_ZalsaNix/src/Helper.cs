/*
 * Splits text into rows that each fit a given width for a font. Each row is the longest fitting
 * prefix, found by bisection.
 */
using PdfSharp.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace ZalsaNix
{
    class Helper
    {
        /// <summary>
        /// Always returns at least one row, and empty text gives a single empty row. Splitting is
        /// by characters, not words.
        /// </summary>
        public static string[] GetMeasureString(string text, double width, XFont font, XGraphics handle)
        {
            List<string> lines = new List<string>();
            do
            {
                bool changed;
                string res = GetMeasureString(text, string.Empty, width, font, handle, out changed);
                if (res.Length == 0 && text.Length > 0)
                {
                    res = text.Substring(0, 1);
                }

                lines.Add(res);
                // If not even one character fits, one character is taken anyway so that text
                // always gets shorter and this loop ends.
                text = text.Substring(res.Length);
            } while (text.Length > 0);

            return lines.ToArray();
        }

        /// <summary>
        /// Returns the text unchanged if it fits. Otherwise a tracks the longest fitting length and
        /// b the shortest too-long length, and the loop ends once index stops moving and fits. For
        /// ten 10-point characters and width 35, it tries 10, 5, 3 (fits), 4, then 3 again, and
        /// returns three characters plus end.
        /// </summary>
        public static string GetMeasureString(string text, string end, double width, XFont font, XGraphics handle, out bool changed)
        {
            changed = false;
            XSize size = new XSize();
            size = handle.MeasureString(text, font);
            if (size.Width > width)
            {
                changed = true;
                size.Width = width + 1;
                int index = text.Length;
                int b = 0;
                int a = 0;
                int lastIndex = -1;
                while (lastIndex != index || size.Width > width)
                {
                    size = handle.MeasureString(text.Substring(0, index) + end, font);
                    lastIndex = index;
                    if (size.Width > width)
                    {
                        b = index;
                        index -= (b - a) / 2;
                    }
                    else
                    {
                        a = index;
                        index += (b - a) / 2;
                    }
                    // When bisection stalls on a length that is too wide, stepping down one
                    // character keeps it moving. Reaching zero means nothing fits.
                    if (index == lastIndex && size.Width > width)
                    {
                        if (index == 0)
                        {
                            return string.Empty;
                        }
                        index--;
                    }
                }

                text = text.Substring(0, index) + end;
            }
            return text;
        }
    }
}
