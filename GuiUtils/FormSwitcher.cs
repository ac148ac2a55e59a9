using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace GuiUtils
{
    /// <summary>
    /// Shows one form at a time; a new form slides in from the side its moving type names.
    /// </summary>
    public class FormSwitcher : ContentControl
    {
        public enum MoveingTypes
        {
            Forward,
            Back,
            Left,
            Right
        }

        public void ShowForm(UIElement form, MoveingTypes movingType = MoveingTypes.Forward)
        {
            Content = form;
            double from = movingType == MoveingTypes.Back || movingType == MoveingTypes.Left ? -ActualWidth : ActualWidth;
            var transform = new TranslateTransform(from, 0);
            form.RenderTransform = transform;
            transform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(from, 0, TimeSpan.FromSeconds(0.3)));
        }
    }
}
