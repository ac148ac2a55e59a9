/*
 * Lets the user choose how often a backup runs, and maps an interval to display text and a time
 * span. Six selectable buttons act as one radio group: SetSelelectedButton clears them all and
 * selects one, whether a click or the Result setter calls it. The Result getter reads the buttons
 * back into an IntervalTypes value. Ready and NaviBack only signal the host, with null arguments.
 */
using System;
using Backup.View.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Backup.View.Views
{
    public enum IntervalTypes
    {
        None = 0,
        Hourly = 1,
        Daily = 2,
        Weekly = 3,
        Detection = 4,
        Monthly = 5
    }

    public partial class IntervalSelection : UserControl
    {
        /// <summary>
        /// Returns the label from whichever language is current at call time.
        /// </summary>
        public static string IntervalTypeToString(IntervalTypes value)
        {
            switch (value)
            {
                case IntervalTypes.None: 
                    return App.CurrentLanguage.IntervalSelection_TypeNone;
                case IntervalTypes.Hourly: 
                    return App.CurrentLanguage.IntervalSelection_TypeHourly;
                case IntervalTypes.Daily: 
                    return App.CurrentLanguage.IntervalSelection_TypeDaily;
                case IntervalTypes.Weekly: 
                    return App.CurrentLanguage.IntervalSelection_TypeWeekly;
                case IntervalTypes.Monthly:
                    return App.CurrentLanguage.IntervalSelection_TypeMonthly;
                // Detection and any value outside the enum both fall through to the on-detection
                // text.
                default: 
                    return App.CurrentLanguage.IntervalSelection_OnDetection;
            }
        }

        public static TimeSpan IntervalTypeToTimeSpan(IntervalTypes value)
        {
            // None, Detection and any other value without a case below return a zero span.
            TimeSpan result = new TimeSpan();

            switch (value)
            {
                case IntervalTypes.Hourly:
                    result = TimeSpan.FromHours(1);
                    break;
                case IntervalTypes.Daily:
                    result = TimeSpan.FromDays(1);
                    break;
                case IntervalTypes.Weekly:
                    result = TimeSpan.FromDays(7);
                    break;
                // A month is approximated as a fixed 30 days.
                case IntervalTypes.Monthly:
                    result = TimeSpan.FromDays(30);
                    break;
            }

            return result;
        }

        public IntervalTypes Result
        {
            get
            {
                // Buttons are checked in this order and the first selected one wins. When no
                // button is selected, or only the no-interval button is, None is returned.
                if (m_diskRadio.IsSelected)
                    return IntervalTypes.Detection;
                if (m_hourlyRadio.IsSelected)
                    return IntervalTypes.Hourly;
                if (m_dailyRadio.IsSelected)
                    return IntervalTypes.Daily;
                if (m_weeklyRadio.IsSelected)
                    return IntervalTypes.Weekly;
                if (m_monthlyRadio.IsSelected)
                    return IntervalTypes.Monthly;
                return IntervalTypes.None;

            }
            // Selects the matching button and clears the others; Detection and any
            // unknown value select the disk button.
            set
            {
                if (value == IntervalTypes.None)
                {
                    SetSelelectedButton(m_noIntervalRadio);
                    return;
                }
                if (value == IntervalTypes.Hourly)
                {
                    SetSelelectedButton(m_hourlyRadio);
                    return;
                }
                if (value == IntervalTypes.Daily)
                {
                    SetSelelectedButton(m_dailyRadio);
                    return;
                }
                if (value == IntervalTypes.Weekly)
                {
                    SetSelelectedButton(m_weeklyRadio);
                    return;
                }
                if (value == IntervalTypes.Monthly)
                {
                    SetSelelectedButton(m_monthlyRadio);
                    return;
                }

                SetSelelectedButton(m_diskRadio);
            }
        }

        public event EventHandler NaviBack;
        public event EventHandler Ready;


        public IntervalSelection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing all six buttons before selecting one leaves exactly one selected.
        /// </summary>
        private void SetSelelectedButton(CheckboxButton button)
        {
            m_diskRadio.IsSelected = false;
            m_hourlyRadio.IsSelected = false;
            m_dailyRadio.IsSelected = false;
            m_weeklyRadio.IsSelected = false;
            m_monthlyRadio.IsSelected = false;
            m_noIntervalRadio.IsSelected = false;
            button.IsSelected = true;
        }

        private void BackArrow_Back(object sender, MouseButtonEventArgs e)
        {
            if(NaviBack != null)
                NaviBack(this, null);
        }

        /// <summary>
        /// Carries no data; the chosen interval is read from Result.
        /// </summary>
        private void m_ready_Click(object sender, MouseButtonEventArgs e)
        {
            if (Ready != null) 
                Ready(this, null);
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked element is taken from the routed event's source; anything that is not a
            // CheckboxButton throws rather than being ignored.
            CheckboxButton check = e.Source as CheckboxButton;
            if (check == null)
                throw new Exception(string.Concat(e.Source, " is not a CheckboxButton"));
            SetSelelectedButton(check);
        }

        private void IntervalSelection_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The container is made visible only once the control has loaded.
            Container.Visibility = Visibility.Visible;
        }
    }
}
