using System.Windows;
using System.Windows.Controls;

namespace PCFresh.View.Controls.Menu
{
    /// <summary>
    /// Ein ItemsControl mit vorgegebener Größe.
    /// </summary>
    public class ImageSizeItemsControl : ItemsControl
    {
        #region Properties
        /// <summary>
        /// Die Fixe Größe.
        /// </summary>
        public static DependencyProperty ImageSizeProperty = DependencyProperty.Register("ImageSize", typeof(int), typeof(ImageSizeItemsControl));
        #endregion

        #region Methods
        /// <summary>
        /// Getter und Setter
        /// </summary>
        public int ImageSize
        {
            get
            {
                return (int)GetValue(ImageSizeProperty);
            }
            set
            {
                SetValue(ImageSizeProperty, value);
            }
        }
        #endregion
    }
}
