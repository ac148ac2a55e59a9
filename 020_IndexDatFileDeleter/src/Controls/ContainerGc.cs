/*
 * Builds the same kind of titled panel as Container, with a 33-unit header strip filled from the
 * GC_Yellow resource. It adds a 33-unit square icon area at the left end of the header, made of
 * BlackRect with the Image drawn on top of it. The constructor creates all four elements, so the
 * callbacks for Title, Icon, RectBackground and NoIcon can write into them at any time.
 * OnInitialized assembles the grid and moves the existing Content into a presenter beneath the
 * header. NoIcon switches the title between an offset that clears the icon square and one that
 * starts near the left edge.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IndexDatFileDeleter.Controls
{
    public class ContainerGc : UserControl
    {
        public Image Image;
        public TextBlock TitleTextBlock;
        public Rectangle BlackRect, BackgroundRectangle;

        public ContainerGc()
        {
            Image = new Image();
            TitleTextBlock = new TextBlock();
            BlackRect = new Rectangle();
            BackgroundRectangle = new Rectangle();

            // Until RectBackground is set, the background follows the GC_BackgroundGradient
            // resource; the RectBackground callback assigns Fill locally, which replaces this
            // reference.
            BackgroundRectangle.SetResourceReference(Shape.FillProperty, "GC_BackgroundGradient");
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            var rootGrid = new Grid
                           {
                               Name                = "rootGrid",
                               VerticalAlignment   = VerticalAlignment.Stretch,
                               HorizontalAlignment = HorizontalAlignment.Stretch
                           };

            // The order of adding sets the drawing order: background, header strip, BlackRect, the
            // Image over BlackRect, the title, and then the content.
            rootGrid.Children.Add(BackgroundRectangle);

            var rootBorder = new Rectangle
                             {
                                 Height            = 33,
                                 VerticalAlignment = VerticalAlignment.Top,
                                 Margin            = new Thickness(0)
                             };
            rootBorder.SetResourceReference(Shape.FillProperty, "GC_Yellow");
            rootGrid.Children.Add(rootBorder);

            BlackRect.Name                = "BlackRect";
            BlackRect.VerticalAlignment   = VerticalAlignment.Top;
            BlackRect.HorizontalAlignment = HorizontalAlignment.Left;
            BlackRect.Width = 33;
            BlackRect.Height = 33;
            // BlackRect takes no part in touch manipulation, while the Image placed over the same
            // 33 by 33 square does.
            BlackRect.IsManipulationEnabled = false;
            BlackRect.SetResourceReference(Shape.FillProperty, "GC_Black");
            rootGrid.Children.Add(BlackRect);

            Image.Name                = "image";
            Image.VerticalAlignment   = VerticalAlignment.Top;
            Image.HorizontalAlignment = HorizontalAlignment.Left;
            Image.Width = 33;
            Image.Height = 33;
            Image.IsManipulationEnabled = true;
            // The Image gets its look from the GC_Icon style resource, and its Source is filled in
            // by the Icon property's callback.
            Image.SetResourceReference(StyleProperty, "GC_Icon");
            rootGrid.Children.Add(Image);

            //Title TextBlock
            TitleTextBlock.Name = "title";
            TitleTextBlock.SetResourceReference(StyleProperty, "GC_Topic");
            TitleTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            TitleTextBlock.VerticalAlignment = VerticalAlignment.Top;
            // A left margin of 40 is the 33-unit icon square plus 7 units of space; NoIconCallback
            // uses the same 40 when the icon is shown again.
            TitleTextBlock.Margin = new Thickness(40, 5, 0, 0);
            rootGrid.Children.Add(TitleTextBlock);

            // The top margin of 43 is the 33-unit header height plus a 10-unit gap.
            var contentPresenter = new ContentPresenter
                                   {
                                       Margin  = new Thickness(10, 43, 10, 10)
                                   };
            // The original Content must be read before this.Content is replaced by rootGrid;
            // otherwise it would be lost.
            contentPresenter.Content = this.Content;
            rootGrid.Children.Add(contentPresenter);
            this.Content             = rootGrid;
        }

        /// <summary>
        /// The default is false, which matches the margin-40 layout that OnInitialized builds, and
        /// the callback fires only when the value changes.
        /// </summary>
        public static DependencyProperty NoIconProperty =
            DependencyProperty.Register("NoIcon", typeof(bool), typeof(ContainerGc), new UIPropertyMetadata(NoIconCallback));

        /// <summary>
        /// When NoIcon becomes true, the title moves to a left margin of 15 and BlackRect is
        /// collapsed; when it becomes false, the margin returns to 40 and BlackRect is shown again.
        /// Only these two settings change here.
        /// </summary>
        private static void NoIconCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool) e.NewValue)
            {
                ((ContainerGc) d).TitleTextBlock.Margin = new Thickness(15, 5, 0, 0);
                ((ContainerGc) d).BlackRect.Visibility = Visibility.Collapsed;
            }
            else
            {
                ((ContainerGc) d).TitleTextBlock.Margin = new Thickness(40, 5, 0, 0);
                ((ContainerGc) d).BlackRect.Visibility = Visibility.Visible;
            }
        }

        [Browsable(true)]
        [Category("Common")]
        public bool NoIcon
        {
            get { return (bool) GetValue(NoIconProperty); }
            set { SetValue(NoIconProperty, value); }
        }

        public static DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ContainerGc),
                                        new PropertyMetadata(TitleCallback));

        private static void TitleCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ContainerGc) d).TitleTextBlock.Text = (string) e.NewValue;
        }

        [Browsable(true)]
        [Category("Common")]
        public string Title
        {
            get { return (string) GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ContainerGc),
                                        new PropertyMetadata(IconCallback));

        /// <summary>
        /// Passes the new ImageSource to the Image; clearing the property gives null, which leaves
        /// the Image with no picture.
        /// </summary>
        private static void IconCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ContainerGc) d).Image.Source = (ImageSource) e.NewValue;
        }

        [Browsable(true)]
        [Category("Common")]
        public ImageSource Icon
        {
            get { return (ImageSource) GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static DependencyProperty RectBackgroundProperty =
            DependencyProperty.Register("RectBackground", typeof(Brush), typeof(ContainerGc),
                                        new PropertyMetadata(RectBackgroundCallback));

        private static void RectBackgroundCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ContainerGc) d).BackgroundRectangle.Fill = (Brush) e.NewValue;
        }

        [Browsable(true)]
        [Category("Common")]
        public Brush RectBackground
        {
            get { return (Brush) GetValue(RectBackgroundProperty); }
            set { SetValue(RectBackgroundProperty, value); }
        }
    }
}
