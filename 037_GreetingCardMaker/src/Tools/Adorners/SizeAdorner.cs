using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace GreetingCardMaker.Tools.Adorners
{
    /// <summary>
    /// Shown while an item is resized: its width and height, written below it.
    /// </summary>
    public class SizeAdorner : Adorner
    {
        private readonly ContentControl _designerItem;

        public SizeAdorner(ContentControl designerItem) : base(designerItem)
        {
            _designerItem = designerItem;
            IsHitTestVisible = false;
            // Redrawn on each size change of the item during the drag.
            designerItem.SizeChanged += (sender, e) => InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var text = new FormattedText($"{_designerItem.ActualWidth:0} x {_designerItem.ActualHeight:0}", CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, new Typeface("Segoe UI"), 11, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            var origin = new Point((_designerItem.ActualWidth - text.Width) / 2, _designerItem.ActualHeight + 4);
            drawingContext.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), new Rect(origin, new Size(text.Width, text.Height)));
            drawingContext.DrawText(text, origin);
        }
    }
}
