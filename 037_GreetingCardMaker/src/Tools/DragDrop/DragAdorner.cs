using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GreetingCardMaker.Tools.DragDrop
{
    /// <summary>
    /// A picture of the dragged element (painted with the given brush) that follows the offsets set while dragging.
    /// </summary>
    public class DragAdorner : Adorner
    {
        private readonly Rectangle _child;
        private double _offsetLeft;
        private double _offsetTop;

        public DragAdorner(UIElement owner, Size size, Brush brush) : base(owner)
        {
            _child = new Rectangle { Width = size.Width, Height = size.Height, Fill = brush, IsHitTestVisible = false };
            AddVisualChild(_child);
            IsHitTestVisible = false;
        }

        public double OffsetLeft
        {
            get => _offsetLeft;
            set { _offsetLeft = value; UpdatePosition(); }
        }

        public double OffsetTop
        {
            get => _offsetTop;
            set { _offsetTop = value; UpdatePosition(); }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _child;

        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(_offsetLeft, _offsetTop));
            return result;
        }

        private void UpdatePosition()
        {
            (Parent as AdornerLayer)?.Update(AdornedElement);
        }
    }
}
