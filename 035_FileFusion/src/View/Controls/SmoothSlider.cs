/*
 * Extends the WPF Slider so that while the user drags the thumb or holds a mouse button on it,
 * value changes stop raising ValueChanged. Each switch of that blocked state is reported through
 * the SmoothSliderHelper created in the constructor. During a drag, the auto tooltip of the base
 * Slider is rewritten from a fraction into minutes and seconds of TotalMediaLength. The tooltip is
 * read from the base class's private field by reflection and cached until the drag completes.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Reflection;
using System.Windows.Controls.Primitives;

namespace FileFusion.View.Controls {
    class SmoothSlider : Slider {
        
        #region Constructor

        public SmoothSlider()
        {
            this.sliderHelper = new FileFusion.Helper.SmoothSliderHelper();
        }

        #endregion

        #region DependencyProperty

        public static readonly DependencyProperty TotalMediaLengthProperty =
            DependencyProperty.Register("TotalMediaLength", typeof(TimeSpan), typeof(SmoothSlider), new PropertyMetadata(default(TimeSpan)));

        public TimeSpan TotalMediaLength
        {
            get { return (TimeSpan)GetValue(TotalMediaLengthProperty); }
            set { SetValue(TotalMediaLengthProperty, value); }
        }
        #endregion

        #region Private & Protected Methods
        /// <summary>
        /// Public and created in the constructor; the IsUpdatePositionBlocked setter calls into it,
        /// so it must be set whenever the block state changes.
        /// </summary>
        public FileFusion.Helper.SmoothSliderHelper sliderHelper;
        private ToolTip _autoToolTip;

        private string _autoToolTipFormat;

        public string AutoToolTipFormat
        {
            get { return _autoToolTipFormat; }
            set { _autoToolTipFormat = value; }
        }


        private bool _isUpdatePositionBlocked;

        public bool IsUpdatePositionBlocked
        {
            get { return _isUpdatePositionBlocked; }
            // Assigns the field first, because the value handed to the helper is read back through
            // the getter.
            protected set 
            { 
                _isUpdatePositionBlocked = value;                
                sliderHelper.OnRaiseUpdateEvent(IsUpdatePositionBlocked);
            }
        }

        protected override void OnThumbDragCompleted(System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            IsUpdatePositionBlocked = false;
            base.OnThumbDragCompleted(e);
            // Clearing the cache makes the next drag fetch the tooltip through reflection again.
            _autoToolTip = null;
        }

        protected override void OnThumbDragStarted(System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            IsUpdatePositionBlocked = true;
            base.OnThumbDragStarted(e);
            // Runs after the base call so it reformats the content the base handler has just
            // placed in the tooltip.
            FormatAutoToolTipContent();
        }

        protected override void OnThumbDragDelta(System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);
            FormatAutoToolTipContent();
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            // While blocked the base is skipped, so no ValueChanged event is raised for moves the
            // user is making.
            if (!IsUpdatePositionBlocked)
            {
                base.OnValueChanged(oldValue, newValue);
            }
        }

        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            IsUpdatePositionBlocked = true;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            IsUpdatePositionBlocked = false;
            base.OnMouseUp(e);
        }


        private void FormatAutoToolTipContent()
        {
            // Acts only when a format string is set and TotalMediaLength has a local value.
            // Example: content "0.25" with a length of 4 minutes gives 0.25 × 240 = 60 seconds,
            // shown as "01:00".
            if (!string.IsNullOrEmpty(AutoToolTipFormat) && ReadLocalValue(TotalMediaLengthProperty) != DependencyProperty.UnsetValue)
            {
                double currentPercentage = double.Parse(AutoToolTip.Content.ToString());
                var currentTime = currentPercentage * TotalMediaLength.TotalSeconds;

                AutoToolTip.Content = TimeSpan.FromSeconds(currentTime).ToString(@"mm\:ss");

            }
        }

        public ToolTip AutoToolTip
        {
            get
            {
                if (_autoToolTip == null)
                {
                    // Slider keeps its tooltip in a non-public instance field; a value that is not
                    // a ToolTip yields null from the cast.
                    var fi = typeof(Slider).GetField(@"_autoToolTip", BindingFlags.NonPublic | BindingFlags.Instance);
                    _autoToolTip = fi.GetValue(this) as ToolTip;
                }

                return _autoToolTip;
            }

            set { _autoToolTip = value; }
        }

        #endregion
    }
}
