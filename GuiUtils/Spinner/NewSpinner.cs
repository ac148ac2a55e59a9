using System;
using System.Windows;
using System.Windows.Media;

namespace GuiUtils.Spinner
{
    /// <summary>
    /// A ring whose segment shows a percentage.
    /// </summary>
    public class NewSpinner : FrameworkElement
    {
        public static readonly DependencyProperty PercentageProperty = DependencyProperty.Register(nameof(Percentage), typeof(double),
            typeof(NewSpinner), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SegmentColorProperty = DependencyProperty.Register(nameof(SegmentColor), typeof(Brush),
            typeof(NewSpinner), new FrameworkPropertyMetadata(Brushes.Green, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(nameof(Radius), typeof(int),
            typeof(NewSpinner), new FrameworkPropertyMetadata(25, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof(int),
            typeof(NewSpinner), new FrameworkPropertyMetadata(4, FrameworkPropertyMetadataOptions.AffectsRender));

        public double Percentage
        {
            get => (double)GetValue(PercentageProperty);
            set => SetValue(PercentageProperty, value);
        }

        public Brush SegmentColor
        {
            get => (Brush)GetValue(SegmentColorProperty);
            set => SetValue(SegmentColorProperty, value);
        }

        public int Radius
        {
            get => (int)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        public int StrokeThickness
        {
            get => (int)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize) => new Size(2 * Radius, 2 * Radius);

        protected override void OnRender(DrawingContext drawingContext)
        {
            double radius = Radius - StrokeThickness / 2.0;
            var center = new Point(Radius, Radius);
            var pen = new Pen(SegmentColor, StrokeThickness);
            double percentage = Math.Max(0, Math.Min(100, Percentage));
            if (percentage >= 100)
            {
                drawingContext.DrawEllipse(null, pen, center, radius, radius);
                return;
            }
            double angle = 2 * Math.PI * percentage / 100;
            var start = new Point(center.X, center.Y - radius);
            var end = new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle));
            var figure = new PathFigure { StartPoint = start };
            figure.Segments.Add(new ArcSegment(end, new Size(radius, radius), 0, percentage > 50, SweepDirection.Clockwise, true));
            drawingContext.DrawGeometry(null, pen, new PathGeometry(new[] { figure }));
        }
    }
}
