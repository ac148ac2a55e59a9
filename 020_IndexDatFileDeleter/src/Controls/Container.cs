/*
 * Wraps whatever content is placed in the control into a titled panel: a full-size background
 * rectangle, a 31-unit header strip across the top, a title text block on that strip, and a
 * presenter below it that holds the original content. The constructor creates the child elements
 * early, so the Title and RectBackground change callbacks can write into them even before
 * OnInitialized builds the layout. OnInitialized then moves the existing Content into the
 * presenter and replaces Content with the new grid. Content must therefore already be assigned
 * when initialization ends.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IndexDatFileDeleter.Controls
{
    public class Container : UserControl
    {
        public Image Image;
        public TextBlock TitleTextBlock;
        public Rectangle BlackRect, BackgroundRectangle;

        public Container()
        {
            Image               = new Image();
            TitleTextBlock      = new TextBlock();
            BlackRect           = new Rectangle();
            BackgroundRectangle = new Rectangle();

            // The fill follows the AbsContainerBackground resource until RectBackground is set;
            // that property's callback then assigns Fill locally, which replaces this resource
            // reference.
            BackgroundRectangle.SetResourceReference(Shape.FillProperty, "AbsContainerBackground");
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            var rootGrid = new Grid
            {
                Name = "rootGrid", VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            // Children are added back to front, so the background goes first and the header strip,
            // title and content draw over it.
            rootGrid.Children.Add(BackgroundRectangle);

            var rootBorder = new Rectangle
            {
                Height = 31, VerticalAlignment = VerticalAlignment.Top
            };

            rootBorder.SetResourceReference(Shape.FillProperty, "AbsGreen");

            rootGrid.Children.Add(rootBorder);

            //Title TextBlock
            TitleTextBlock.Name                = "title";
            TitleTextBlock.FontSize            = 15;
            TitleTextBlock.Foreground          = Brushes.White;
            TitleTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            TitleTextBlock.VerticalAlignment   = VerticalAlignment.Top;
            TitleTextBlock.FontWeight          = FontWeights.SemiBold;
            TitleTextBlock.Margin              = new Thickness(14, 8, 0, 0);
            rootGrid.Children.Add(TitleTextBlock);

            // The top margin of 41 is the 31-unit header height plus a 10-unit gap, matching the
            // 10-unit side and bottom margins.
            var contentPresenter = new ContentPresenter
            {
                Margin = new Thickness(10, 41, 10, 10)
            };
            // The old Content must be read here, before it is overwritten with rootGrid below;
            // reversing the two steps would lose the original content.
            contentPresenter.Content = this.Content;
            rootGrid.Children.Add(contentPresenter);
            this.Content             = rootGrid;
        }

        /// <summary>
        /// Copies the new Title value straight into the text block, which is the only place the
        /// title is shown.
        /// </summary>
        private static void TitleCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Container) d).TitleTextBlock.Text = (string) e.NewValue;
        }

        [Browsable(true)]
        [Category("Common")]
        public string Title
        {
            get { return (string) GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(Container),
                                        new PropertyMetadata(TitleCallback));

        private static void RectBackgroundCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Container) d).BackgroundRectangle.Fill = (Brush) e.NewValue;
        }

        [Browsable(true)]
        [Category("Common")]
        public Brush RectBackground
        {
            get { return (Brush) GetValue(RectBackgroundProperty); }
            set { SetValue(RectBackgroundProperty, value); }
        }

        public static DependencyProperty RectBackgroundProperty =
            DependencyProperty.Register("RectBackground", typeof(Brush), typeof(Container),
                                        new PropertyMetadata(RectBackgroundCallback));
    }
}
