/*
 * A pie-chart progress control: it draws a filled slice for a fraction between 0 and 1 and shows
 * the rounded percentage as a label. Percent is exposed as a dependency property for bindings, and
 * its change callback copies the value into the CLR Percent property. That property clamps the
 * value, updates PercentLabel and rebuilds the SomeData geometry from GetPiePath. SizeChanged
 * rebuilds the geometry too, because the radius comes from ActualHeight. ArrangeOverride
 * recomputes InnerMargin and PercentMargin after each layout pass. Path coordinates are formatted
 * with en-GB culture so the decimal separator is a dot, as path markup parsing requires.
 */
namespace Backup.View.Controls
{
    #region

    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Media;
    using Backup.Annotations;

    #endregion

    /// <summary>
    /// Interaction logic for PercentBar.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "It is a progressbar, not a stream.")]

    public partial class ProgressBar : INotifyPropertyChanged
    {
        #region Static Fields

        /// <summary>
        /// Registered in the static constructor with a default of 0.0. The change callback forwards
        /// each new value to the CLR Percent property.
        /// </summary>
        public static readonly DependencyProperty PercentProperty;

        #endregion Static Fields

        #region Fields

        private Thickness _innerMargin;

        private Geometry _someData;

        private double _percent;

        private string _percentLabel;

        private Thickness _percentMargin;

        #endregion Fields

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Constructors

        static ProgressBar()
        {
            var metadata = new FrameworkPropertyMetadata(
                0.0,
                OnPercentPropertyChanged);
            PercentProperty = DependencyProperty.Register("Percent",
                typeof(double), typeof(ProgressBar), metadata);
        }

        private static void OnPercentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Notifications for objects that are not this control type are ignored.
            var o = d as ProgressBar;
            if (o == null) return;
            o.Percent = (double)e.NewValue;
        }

        public ProgressBar()
        {
            InitializeComponent();
            RegisterName("Self", this);
            // The slice's radius is half of ActualHeight, so the geometry is rebuilt from the
            // clamped _percent whenever the size changes.
            SizeChanged += (sender, args) => SomeData = Geometry.Parse(GetPiePath(360 * _percent));
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            // 0.001 is the smallest value the Percent setter keeps, so outside the designer the
            // control starts with an almost empty slice and a "0" label.
            Percent = 0.001;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Bringt den String für den Pie dar
        /// </summary>
        /// <param name="degree">dies sind die Grad</param>
        private string GetPiePath(double degree)
        {
            // The pie is centred at (r, r), and every slice starts at the top point (r, 0).
            var r = ActualHeight / 2;

            // A full circle is drawn as two half-circle arcs from top to bottom, because a single
            // arc whose start and end points coincide draws nothing.
            if (degree >= 360)
            {
                var radius = ToGbString(r);
                var diameter = ToGbString(2 * r);
                return "M" + radius + "," + radius +
                       " L" + radius + ",0" +
                       " A" + radius + "," + radius + " 0 0 1 " + radius + "," + diameter + " z" +
                       " M" + radius + "," + radius +
                       " L" + radius + ",0" +
                       " A" + radius + "," + radius + " 0 1 0 " + radius + "," + diameter + " z";
            }

            // Arcs over 180 degrees need the large-arc flag, or the shorter arc would be drawn.
            var bigarc = degree > 180;
            degree = -degree;
            // The negated angle shifted by 180 places the end point clockwise from the top. For
            // 90, d is −270°, sin d = 1 and cos d = 0, so the end is (2r, r), the right edge. For
            // 180 the end is (r, 2r), the bottom.
            var d = (degree - 180) * Math.PI / 180;

            var centre = new Point(r, r);
            var start = new Point(r, 0);
            var end = new Point(r * Math.Sin(d) + r, r * Math.Cos(d) + r);

            // Sweep flag 1 draws the arc clockwise from the top point to the end point, and z
            // closes the slice back to the centre.
            return "M" + PointToString(centre) +
                   " L" + PointToString(start) +
                   " A" + PointToString(centre) + " 0 " + (bigarc ? "1" : "0") + " 1 " + PointToString(end) +
                   " z";
        }

        private string PointToString(Point point)
        {
            return ToGbString(point.X) + "," + ToGbString(point.Y);
        }

        private string ToGbString(double value)
        {
            return value.ToString(CultureInfo.GetCultureInfo("en-GB"));
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var result = base.ArrangeOverride(finalSize);
            // For example, a height of 40 gives an inner margin of 4 on every side.
            InnerMargin = new Thickness(ActualHeight / 10);
            // Offsets the label area by the percentage text's current width. Both margins raise
            // PropertyChanged only when they change, so repeated arrange passes do not flood
            // bindings.
            PercentMargin = new Thickness(PercentTextBlock.ActualWidth, 0, 0, 0);
            return result;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Methods

        public Thickness PercentMargin
        {
            get
            {
                return _percentMargin;
            }
            set
            {
                if (value.Equals(_percentMargin))
                {
                    return;
                }
                _percentMargin = value;
                OnPropertyChanged();
            }
        }

        public Thickness InnerMargin
        {
            get
            {
                return _innerMargin;
            }
            internal set
            {
                if (value.Equals(_innerMargin))
                {
                    return;
                }
                _innerMargin = value;
                OnPropertyChanged();
            }
        }

        public double Percent
        {
            get
            {
                return _percent;
            }
            set
            {
                if (value.Equals(_percent))
                {
                    return;
                }
                // Clamped to the range 0.001–1. For example, 1.5 becomes 1 with label "100", and
                // −0.2 becomes 0.001 with label "0".
                _percent = Math.Max(0.001, Math.Min(value, 1));
                // Rounded to a whole percentage: 0.456 gives "46". Invariant culture keeps the
                // digits unlocalized.
                PercentLabel = ((int)Math.Round(_percent * 100)).ToString(CultureInfo.InvariantCulture);
                OnPropertyChanged();
                SomeData = Geometry.Parse(GetPiePath(360 * value));
            }
        }

        public string PercentLabel
        {
            get
            {
                return _percentLabel;
            }
            set
            {
                if (value == _percentLabel)
                {
                    return;
                }
                _percentLabel = value;
                OnPropertyChanged();
            }
        }

        public Geometry SomeData
        {
            get
            {
                return _someData;
            }
            set
            {
                // Compared with object.Equals, so assigning the same Geometry instance raises no
                // notification.
                if (Equals(value, _someData))
                {
                    return;
                }
                _someData = value;
                OnPropertyChanged();
            }
        }
    }
}
