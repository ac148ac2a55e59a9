/*
 * Shows scan progress: most setters write straight into named text blocks, but the checked-file
 * count is animated. Setting CheckedCount stores the target and writes it raw. A timer firing on a
 * pool thread then moves a displayed value toward that target in steps and writes it back, with
 * group separators, through the dispatcher. The timer polls every 200 ms while the display has
 * caught up and every 20 ms while it is behind. Labels are translated at construction and again on
 * each language change.
 */
using System;
using System.Globalization;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Timer = System.Timers.Timer;

namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaction logic for SearchStatus.xaml
    /// </summary>
    public partial class SearchStatus : UserControl
    {
        public string CurrentApplication
        {
            get { return m_currentApplication.Text; }
            set { m_currentApplication.Text = value; }
        }

        /// <summary>
        /// _displayedCount is the value the timer last wrote; _checkedCount is the target set
        /// through CheckedCount. Both are read on the timer thread.
        /// </summary>
        long _displayedCount;
        long _checkedCount;
        public long CheckedCount
        {
            get
            {
                try
                {
                    // The plain parse works on the raw value the setter writes. Once the timer has
                    // written the grouped N0 format, this parse throws, and the
                    // NumberStyles.Number parse, which accepts group separators, is used instead.
                    return long.Parse(m_checkedCount.Text);
                }
                catch 
                {
                    return long.Parse(m_checkedCount.Text, NumberStyles.Number);
                }
            }
            set 
            { 
                _checkedCount = value;
                m_checkedCount.Text = value.ToString(); 
            }
        }

        public string Files
        {
            get { return m_files.Text; }
            set
            {
                m_files.Text = value;
                // Reparses the count shown now and rewrites it in the grouped format.
                ShowDisplayedText(CheckedCount);
            }
        }

        public string RegistryEntries
        {
            get { return m_registryEntries.Text; }
            set
            {
                m_registryEntries.Text = value;
            }
        }

        public string Traces
        {
            get { return m_traces.Text; }
            set { m_traces.Text = value; }
        }

        public string Size
        {
            get { return m_size.Text; }
            set { m_size.Text = value; }
        }

        private readonly Timer _timer;
        public bool IsRunning
        {
            get { return m_running.Visibility == Visibility.Visible; }
            set { m_running.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private const double LONG_INTERVAL = 200.0;
        private const double SHORT_INTERVAL = 20.0;

        public SearchStatus()
        {
            InitializeComponent();
            App.Settings.LanguageChanged += (e, o) => setLang();
            setLang();
            _timer = new Timer(LONG_INTERVAL);
            _timer.Elapsed += UpdateCount;
            _timer.Start();
        }

        ~SearchStatus()
        {
            _timer.Stop();
            _timer.Elapsed -= UpdateCount;
        }

        void UpdateCount(object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on a pool thread, so the visibility check is marshalled to the UI
            // thread. While the running indicator is visible, the tick does nothing.
            if (Dispatcher.Invoke(() => IsRunning))
                return;
            if (_checkedCount == _displayedCount)
            {
                if (_timer.Interval < LONG_INTERVAL)
                    _timer.Interval = LONG_INTERVAL;
                return;
            }
            if (_timer.Interval >= LONG_INTERVAL)
                _timer.Interval = SHORT_INTERVAL;
           // The step is one fiftieth of the gap. A gap of 10,000 gives a count of 200, so the
           // display advances 200 per tick. A gap of 4,000 gives 80, which is inside ±100, so the
           // display snaps to the target. Gaps over 300,000 also snap.
           var count = (_checkedCount - _displayedCount) / 50;
            if (count > -100 && count < 100) 
                _displayedCount = _checkedCount;
            else if(Math.Max(_checkedCount - _displayedCount, _displayedCount - _checkedCount) > 300000)
                _displayedCount = _checkedCount;
            else
                _displayedCount += count;
            ShowDisplayedText(_displayedCount);
        }

        void ShowDisplayedText(long displayedCount)
        {
            Dispatcher.Invoke((System.Threading.ThreadStart) ( () => m_checkedCount.Text = String.Format("{0:N0}", displayedCount)));
        }

        void setLang()
        {
            // An exception in any lookup is swallowed, and the label it was meant for and every
            // label after it keep their old text.
            try
            {
                m_scanningText.Text = App.Settings.GetTranslatedString("searchstatus.scanning.text");
                m_filesChecked.Text = App.Settings.GetTranslatedString("searchstatus.files.checked");
                m_tracesText.Text = App.Settings.GetTranslatedString("searchstatus.traces.text");
                m_filesText.Text = App.Settings.GetTranslatedString("searchstatus.files.text.2");
                m_registryEntriesText.Text = App.Settings.GetTranslatedString("searchstatus.registryEntries.text");
            }
            catch
            {
            }
        }
    }
}
