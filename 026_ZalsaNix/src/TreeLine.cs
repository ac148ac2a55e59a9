/*
 * Lays out a tree of lines over as many content pages as needed. AddToFile takes one page from the
 * callback. addSubTrees then wraps each level, adds each row, indents children by depth and asks
 * for another page whenever a row no longer fits. The current page is passed by ref, so a page
 * change deep in the tree carries back to the levels above.
 */
using PdfSharp.Drawing;
using System.Collections.Generic;

namespace ZalsaNix
{
    public class TreeLine : Line
    {
        public List<TreeLine> SubLines { get; set; }

        public TreeLine()
        {
            this.SubLines = new List<TreeLine>();
        }

        public static void AddToFile(List<TreeLine> content, CreateNewPageEvent newPage)
        {
            ContentPage currentPage = newPage();
            addSubTrees(content, ref currentPage, newPage, 0);
        }

        private static List<TreeLine> LineMeasure(List<TreeLine> treelines, double width, XGraphics handle)
        {
            List<TreeLine> list = new List<TreeLine>();

            foreach (TreeLine tl in treelines)
            {
                // Blank or whitespace text gives one empty row, so a node without text still takes
                // a row and keeps its children.
                string[] lines = string.IsNullOrWhiteSpace(tl.Text) ? new string[] { string.Empty } : Helper.GetMeasureString(tl.Text, width, new XFont(tl.FontName, tl.FontSize), handle);
                for (int i = 0; i < lines.Length; i++)
                {
                    list.Add(new TreeLine { Text = lines[i], FontName = tl.FontName, Color = tl.Color, FontSize = tl.FontSize, Style = tl.Style });
                    // Only the first row keeps the icon and right additions, so they appear once
                    // per node.
                    if (i == 0)
                    {
                        list[list.Count - 1].Icon = tl.Icon;
                        list[list.Count - 1].RightAdditions = tl.RightAdditions;
                    }
                }
                // Children attach to the last row, so they follow all the wrapped rows of their
                // parent.
                list[list.Count-1].SubLines = LineMeasure(tl.SubLines, width, handle);
            }

            return list;
        }

        private static void addSubTrees(List<TreeLine> lines, ref ContentPage currentPage, CreateNewPageEvent newPage, int tab)
        {
            lines = LineMeasure(lines, currentPage.Width - currentPage.Margin.Right - currentPage.Margin.Left, XGraphics.CreateMeasureContext(new XSize(currentPage.Width, currentPage.Height), XGraphicsUnit.Point, XPageDirection.Downwards));
            for (int i = 0; i < lines.Count; i++)
            {
                // The indent prefix is added after wrapping, so AddLine may wrap a row again. A
                // row that does not fit goes on a new page from the callback.
                if (!currentPage.AddLine(new Line { Text = string.Format("{0}{1}", getTabs(tab), lines[i].Text), Color = lines[i].Color, FontName = lines[i].FontName, FontSize = lines[i].FontSize, Style = lines[i].Style, Icon = lines[i].Icon, RightAdditions = lines[i].RightAdditions }))
                {
                    currentPage = newPage();
                    currentPage.AddLine(new Line { Text = string.Format("{0}{1}", getTabs(tab), lines[i].Text), Color = lines[i].Color, FontName = lines[i].FontName, FontSize = lines[i].FontSize, Style = lines[i].Style, Icon = lines[i].Icon, RightAdditions = lines[i].RightAdditions });
                }
                // The tab value is passed down and used as a text prefix, so each depth is
                // drawn further to the right.
                addSubTrees(lines[i].SubLines, ref currentPage, newPage, tab + 1);
            }
        }

        private static string getTabs(int count)
        {
            // Five spaces per level, so depth 2 gives ten spaces before the text.
            string tab = "     ";
            string res = string.Empty;
            for (int i = 0; i < count; i++)
            {
                res += tab;
            }
            return res;
        }
    }

}
