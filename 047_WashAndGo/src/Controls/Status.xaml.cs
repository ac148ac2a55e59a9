/*
 * Displays a title, a two-ring progress spinner and a stack of status elements that fade in. From
 * construction, a background thread posts a one-point Progress increase to the dispatcher every 15
 * ms. When Progress passes 100, the ring colours swap and it restarts at 0, which gives a
 * continuous cycle. Setting CurrentStatus picks the normal or the wait title. Moving to Ready
 * stops that thread, fixes the colours and fills the ring. Adding a status element clears and
 * hides the title.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaction logic for Status.xaml
    /// </summary>
    public partial class Status
    {
        public enum StatusTypes { None, Loading, Ready}

        public StatusTypes CurrentStatus
        {
            get { return m_status; }
            set
            {
                // The title is refreshed on every set, even when the status is unchanged; only a
                // real change reaches the block below.
                switch (value)
                {
                    case StatusTypes.Ready:
                        Title = TitleNormal;
                        break;
                    case StatusTypes.None:
                        Title = TitleNormal;
                        break;
                    case StatusTypes.Loading:
                        Title = TitleWait;
                        break;
                    default:
                        Title = TitleNormal;
                        break;
                }
                
                if (m_status != value)
                {
                    m_status = value;
                    if (value == StatusTypes.Ready)
                    {
                        // The thread is stopped first so that a queued increment cannot change
                        // Progress after it is set to 100. The colours match InverseSpinner being
                        // true, but that flag is left as it was.
                        StopSpinner();
                        ForegroundSpinner.SegmentColor = new SolidColorBrush(Color.FromRgb(13, 183, 112));
                        BackgroundSpinner.SegmentColor = new SolidColorBrush(Color.FromRgb(191, 196, 200));
                        Progress = 100;
                    }
                }
            }
        }
        private StatusTypes m_status;

        public string TitleWait
        {
            // An empty wait text falls back to the normal title.
            get { return !String.IsNullOrEmpty(_statusWaitString) ? _statusWaitString : TitleNormal; }
            set { _statusWaitString = value; }
        }

        public string TitleNormal
        {
            get { return _statusString; }
            set {
                _statusString = value;
                Title = value;
            }
        }

        public string Title
        {
            // Returns the stored normal title, not the text block, so it does not show a wait
            // title that CurrentStatus has displayed.
            get { return _statusString; }
            private set { m_title.Text = value; }
        }

        public bool ShowSpinners
        {
            get
            {
                return BackgroundSpinner.Visibility == Visibility.Visible &&
                       ForegroundSpinner.Visibility == Visibility.Visible &&
                       FirstSpinner.Visibility == Visibility.Visible &&
                       LastSpinner.Visibility == Visibility.Visible;
            }
            set
            {
                BackgroundSpinner.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                ForegroundSpinner.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                FirstSpinner.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                LastSpinner.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public ImageSource Image
        {
            get { return m_LoadingImage.Source; }
            set { m_LoadingImage.Source = value; }
        }

        public bool SmallStatus
        {
            set
            {
                // False only sets the grid height and leaves m_smallStatus as it was.
                if (!value) {mainGrid.Height = 180;return;}

                m_smallStatus = value;
                foreach (var fslChild in SpinnerContainer.Children.OfType<GuiUtils.Spinner.NewSpinner>())
                {
                    // Each true set halves the sizes again, rounding down: radius 50 becomes 25
                    // and then 12, and stroke 5 becomes 2.
                    fslChild.Radius = (int)Math.Floor(fslChild.Radius / 2.0);
                    fslChild.StrokeThickness = (int) Math.Floor(fslChild.StrokeThickness/2.0);
                }
                foreach (var fiChild in SpinnerContainer.Children.OfType<System.Windows.Controls.Image>())
                {
                    fiChild.Width = 24;
                }
                StackPanelContent.Margin = new Thickness(-16,StackPanelContent.Margin.Top,
                    StackPanelContent.Margin.Right, StackPanelContent.Margin.Bottom);
            }
        }
        private bool m_smallStatus;

        Timer timer;
        public void AddStatus(UIElement status)
        {
            m_stackPanel.Children.Add(status);
            // Fades the new element from transparent to opaque over two seconds, quickly at first
            // and slowing toward the end.
            var dbAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(2)));
            var sineEase = new QuinticEase();
            sineEase.EasingMode = EasingMode.EaseOut;
            dbAnimation.EasingFunction = sineEase;
            status.BeginAnimation(OpacityProperty, dbAnimation);

            // Both titles are cleared, so later CurrentStatus sets show empty text, and the title
            // block is hidden as well.
            TitleNormal = string.Empty;
            TitleWait = string.Empty;
            m_title.Visibility = Visibility.Collapsed;

            if (m_smallStatus)
            {
                // Reapplies the narrow left margin that SmallStatus sets.
                StackPanelContent.Margin = new Thickness(-16, StackPanelContent.Margin.Top,
                    StackPanelContent.Margin.Right, StackPanelContent.Margin.Bottom);
            }
        }

        public void RemoveStatus(UIElement status)
        {
            if (status != null)
            m_stackPanel.Children.Remove(status);
        }

        public void Clear()
        {
            m_stackPanel.Children.Clear();
        }

        string _statusString = "";
        string _statusWaitString = "";

        public Status()
        {
            InitializeComponent();
            // m_status already starts as None, so this only sets the title and skips the Ready
            // branch.
            CurrentStatus = StatusTypes.None;
            StartSpinner();
        }

        private void userControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs the FadeIn storyboard from resources each time the control itself becomes
            // visible.
            if (sender == this && (bool)e.NewValue)
            {
                (FindResource("FadeIn") as Storyboard).Begin(this);
            }
        }

        private bool InverseSpinner
        {
            get { return _inverseSpinner; }
            set
            {
                // True gives the foreground ring the colour the Ready state uses and gives the
                // background ring the other colour; false swaps them.
                if (value)
                {
                    ForegroundSpinner.SegmentColor = new SolidColorBrush(Color.FromRgb(13, 183, 112));
                    BackgroundSpinner.SegmentColor = new SolidColorBrush(Color.FromRgb(191, 196, 200));
                }
                else
                {
                    BackgroundSpinner.SegmentColor = new SolidColorBrush(Color.FromRgb(13, 183, 112));
                    ForegroundSpinner.SegmentColor = new SolidColorBrush(Color.FromRgb(191, 196, 200));
                }
                _inverseSpinner = value;
            }
        }

        private bool _inverseSpinner;

        public double Progress
        {
            get { return ForegroundSpinner.Percentage; }
            set
            {
                // The thread adds 1 per tick, so 100 goes to 101, which flips the colours and
                // restarts at 0 through the recursive set. One full cycle takes about 101 ticks of
                // 15 ms, plus dispatch delay.
                if (value > 100)
                {
                    InverseSpinner = !InverseSpinner;
                    Progress = 0;
                }
                else
                    ForegroundSpinner.Percentage = value;
            }
        }


        Thread spinnerThread;

        void StartSpinner()
        {
            spinerRunning = true;
            SpinnerContainer.Visibility = Visibility.Visible;
            spinnerThread = new Thread(() =>
            {
                while (spinerRunning)
                {
                    try
                    {
                        // Background priority lets input and rendering run first. The flag is
                        // checked again when the queued item runs, so increments queued before a
                        // stop do nothing.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { if (spinerRunning) Progress += 1; }));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    Thread.Sleep(15);
                }
                spinerRunning = false;
            });
            spinnerThread.IsBackground = true;
            spinnerThread.Start();
        }

        /// <summary>
        /// Blocks the calling thread, usually the UI thread, until the loop sees the flag. Work
        /// queued earlier no longer raises Progress once the flag is cleared.
        /// </summary>
        void StopSpinner()
        {
            // Returns at once if no thread was ever started. Otherwise it keeps clearing the flag
            // and waits 10 ms at a time until the loop has ended.
            while (spinnerThread != null && spinnerThread.IsAlive)
            {
                spinerRunning = false;
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Written on the UI thread and read by the spinner thread and by queued dispatcher items.
        /// </summary>
        bool spinerRunning;
    }
}
