/*
 * A dialog for editing a daily or weekly schedule, returned to the caller through
 * CreatedContainer. The constructor loads the controls from an existing container, or leaves the
 * XAML defaults when it is null. The OK and Cancel buttons only set DialogResult. The Closed
 * handler then builds a new container from the controls when the result is true, and sets null
 * otherwise. Callers should read CreatedContainer after ShowDialog returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;


namespace WashAndGo.Dialog.Schedule
{
    /// <summary>
    /// Interaction-Logik für Interval.xaml
    /// </summary>
    public partial class Interval : Window
    {
        /// <summary>
        /// Filled only by Window_Closed: null for cancel, for a window closed without OK, or when
        /// neither schedule type is selected.
        /// </summary>
        public Container CreatedContainer { get; set; }
        public Interval(Container cont)
        {
            InitializeComponent();
            if (cont != null)
            {
                // A Daily container fills the daily controls. Any other type is cast to
                // WeeklyContainer.
                if (cont.Type == ETypeOfContainer.Daily)
                {
                    DailyContainer d = cont as DailyContainer;
                    m_radioButtonDaily.IsChecked = true;
                    m_dailyHours.Value = d.Hour;
                    m_dailyMin.Value = d.Minute;
                    // The workday mode shows an interval of 1. The workday radio is checked after
                    // the value is set, so the daily-interval change handler, which checks the
                    // every-N-days radio, cannot override it if it fires.
                    if (d.EveryWorkday)
                    {
                        m_dailyInterval.Value = 1;
                        m_radioButtonDailyEveryWorkday.IsChecked = true;
                    }
                    else
                    {
                        m_dailyInterval.Value = d.Interval;
                        m_radioButtonDailyAll.IsChecked = true;
                    }
                }
                else
                {
                    WeeklyContainer w = cont as WeeklyContainer;
                    m_radioButtonWeekly.IsChecked = true;
                    m_weeklyHour.Value = w.Hour;
                    m_weeklyMin.Value = w.Minute;
                    m_weeklyInterval.Value = w.Interval;
                    // Each weekday box is checked only if Days contains that day. Boxes for absent
                    // days keep their XAML state.
                    if (w.Days.Contains(DayOfWeek.Monday))
                        m_monday.IsChecked = true;
                    if (w.Days.Contains(DayOfWeek.Tuesday))
                        m_tuesday.IsChecked = true;
                    if (w.Days.Contains(DayOfWeek.Wednesday))
                        m_wednesday.IsChecked = true;
                    if (w.Days.Contains(DayOfWeek.Thursday))
                        m_thursday.IsChecked = true;
                    if (w.Days.Contains(DayOfWeek.Friday))
                        m_friday.IsChecked = true;
                    if (w.Days.Contains(DayOfWeek.Saturday))
                        m_saturday.IsChecked = true;
                    if (w.Days.Contains(DayOfWeek.Sunday))
                        m_sunday.IsChecked = true;

                }
            }
            // The lambda calls setLang on every language change for as long as the window exists.
            App.Settings.LanguageChanged += (object e, EventArgs o) => { setLang(); };
            setLang();
        }

        private void setLang()
        {
            // An exception in any lookup stops the remaining assignments silently, leaving later
            // labels in their previous language.
            try
            {
                m_dailyTitle.Text = App.Settings.GetTranslatedString("dlg.interval.daily.title");
                m_weeklyTitle.Text = App.Settings.GetTranslatedString("dlg.interval.weekly.title");
                m_weeklyAllText.Text = App.Settings.GetTranslatedString("dlg.interval.all.text");
                m_weeklyWeeksAt.Text = App.Settings.GetTranslatedString("dlg.interval.weeks.at");
                m_mondayText.Text = App.Settings.GetTranslatedString("dlg.interval.mo");
                m_tuesdayText.Text = App.Settings.GetTranslatedString("dlg.interval.di");
                m_wednesdayText.Text = App.Settings.GetTranslatedString("dlg.interval.mi");
                m_thursdayText.Text = App.Settings.GetTranslatedString("dlg.interval.do");
                m_fridayText.Text = App.Settings.GetTranslatedString("dlg.interval.fr");
                m_saturdayText.Text = App.Settings.GetTranslatedString("dlg.interval.sa");
                m_sundayText.Text = App.Settings.GetTranslatedString("dlg.interval.so");
                m_saveText.Text = App.Settings.GetTranslatedString("dlg.interval.save");
                m_cancelText.Text = App.Settings.GetTranslatedString("dlg.interval.cancel");
                m_workdayText.Text = App.Settings.GetTranslatedString("dlg.interval.workday");
                m_dailyAllText.Text = App.Settings.GetTranslatedString("dlg.interval.daily.all");
                m_dailyTime.Text = App.Settings.GetTranslatedString("dlg.interval.time");
                // The daily and weekly time labels use the same translation key.
                m_weeklytimeText.Text = App.Settings.GetTranslatedString("dlg.interval.time");
                m_dailyDaysText.Text = App.Settings.GetTranslatedString("dlg.interval.days");
            }
            catch { }
        }

        /// <summary>
        /// Any change to the day count selects the every-N-days option, so editing the number
        /// switches the mode away from the workday choice.
        /// </summary>
        private void m_dailyInterval_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                m_radioButtonDailyAll.IsChecked = true;
            }
            catch 
            { }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // DialogResult is true only after OK. Cancel or closing the window any other way
            // yields null.
            if (DialogResult != true)
            {
                CreatedContainer = null;
                return;
            }
            if (m_radioButtonDaily.IsChecked == true)
            {
                DailyContainer d = new DailyContainer();
                // The workday choice is stored as Interval -1 instead of the day count, so that
                // count is ignored in this mode.
                if (m_radioButtonDailyEveryWorkday.IsChecked == true)
                    d.Interval = -1;
                else
                    d.Interval = m_dailyInterval.Value;

                d.Hour = m_dailyHours.Value;
                d.Minute = m_dailyMin.Value;
                CreatedContainer = d;
            }
            else if (m_radioButtonWeekly.IsChecked == true)
            {
                WeeklyContainer d = new WeeklyContainer();
                d.Interval = m_weeklyInterval.Value;
                // Days are added in Monday-to-Sunday order, one per checked box, to the new
                // container's list. With no box checked, a weekly container with an empty Days
                // list is still returned.
                if (m_monday.IsChecked == true)
                    d.Days.Add(DayOfWeek.Monday);
                if (m_tuesday.IsChecked == true)
                    d.Days.Add(DayOfWeek.Tuesday);
                if (m_wednesday.IsChecked == true)
                    d.Days.Add(DayOfWeek.Wednesday);
                if (m_thursday.IsChecked == true)
                    d.Days.Add(DayOfWeek.Thursday);
                if (m_friday.IsChecked == true)
                    d.Days.Add(DayOfWeek.Friday);
                if (m_saturday.IsChecked == true)
                    d.Days.Add(DayOfWeek.Saturday);
                if (m_sunday.IsChecked == true)
                    d.Days.Add(DayOfWeek.Sunday);

                d.Hour = m_weeklyHour.Value;
                d.Minute = m_weeklyMin.Value;
                CreatedContainer = d;
            }
            else
                CreatedContainer = null;
        }

        private void m_okay_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a window shown with ShowDialog closes it, which
            // raises Closed and builds CreatedContainer.
            this.DialogResult = true;
        }

        private void m_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {

        }
    }
}
