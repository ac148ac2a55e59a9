/*
 * Code-behind for the automation panel. The list shows AutomatisationValueObject items for the
 * auto-cleaning modes. Clicking a daily or weekly item opens an interval dialog to edit its
 * schedule. When the panel becomes hidden, the schedules and the selected mode are written into
 * App.SettingsVM and saved. A buy button opens a translated purchase link.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static WashAndGo.Model.Settings;
using WashAndGo.Model.ValueObject.Settings;

using System.Diagnostics;


namespace WashAndGo.View.UserControls
{
    public partial class Automation
    {
        /// <summary>
        /// The default value is one schedule object held in the metadata. WPF shares that single
        /// instance as the default of every Automation control.
        /// </summary>
        public static readonly DependencyProperty SelectedAutomatisationProperty =
           DependencyProperty.Register("SelectedAutomatisation", typeof(AutomatisationValueObject), typeof(Automation),
               new FrameworkPropertyMetadata((new AutomatisationScheduleValueObject() { ShortDescription = "sgfn" })));

        /// <summary>
        /// XAML bindings call GetValue and SetValue directly, so logic added to this wrapper would
        /// be bypassed.
        /// </summary>
        public AutomatisationValueObject SelectedAutomatisation
        {
            get { return (AutomatisationValueObject)GetValue(SelectedAutomatisationProperty); }
            set
            {
                SetValue(SelectedAutomatisationProperty, value);
            }
        }

        /// <summary>
        /// The clicked way of cleaning is selected through its radio button's binding; an own schedule
        /// opens its times to be set.
        /// </summary>
        private void AutomatisationChangedEventHandler(object sender, RoutedEventArgs e)
        {
            // The clicked item comes from the sender's DataContext. Items that are neither daily
            // nor weekly need no times, so the handler returns.
            var item = (sender as FrameworkElement)?.DataContext as AutomatisationValueObject;
            var daily = item as AutomatisationDailyValueObject;
            var weekly = item as AutomatisationWeeklyValueObject;
            if (daily == null && weekly == null)
                return;
            // The dialog starts from the item's current schedule. The cast gives both branches of
            // the conditional a common type.
            var interval = new Dialog.Schedule.Interval(daily != null ? (Dialog.Schedule.Container)daily.Schedule : weekly.Schedule);
            // A false or null dialog result leaves the schedule unchanged.
            if (interval.ShowDialog() != true)
                return;
            // A schedule is assigned only when the created container matches the item's kind.
            if (daily != null && interval.CreatedContainer is Dialog.Schedule.DailyContainer dailyContainer)
                daily.Schedule = dailyContainer;
            if (weekly != null && interval.CreatedContainer is Dialog.Schedule.WeeklyContainer weeklyContainer)
                weekly.Schedule = weeklyContainer;
        }

        /// <summary>
        /// Acts only when the new value is false, that is, when the panel is hidden.
        /// </summary>
        private void VisibilityChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                // The first item with the DailySchedule id is cast to the daily type. Without such
                // an item, a null schedule is stored.
                AutomatisationDailyValueObject daily = (AutomatisationDailyValueObject)
                    automatisationListbox.Items.Cast<AutomatisationValueObject>().
                    FirstOrDefault(p => p.AutoCleanId == AutoClean.DailySchedule);
                App.SettingsVM.DailyAutomatisation = daily == null ? null : daily.Schedule;
                AutomatisationWeeklyValueObject weekly = (AutomatisationWeeklyValueObject)
                    automatisationListbox.Items.Cast<AutomatisationValueObject>().
                    FirstOrDefault(p => p.AutoCleanId == AutoClean.WeeklySchedule);
                App.SettingsVM.WeeklyAutomatisation = weekly == null ? null : weekly.Schedule;
               // Keeps the current setting if nothing is selected in the list, since SelectedItem is then null.
               if (automatisationListbox.SelectedItem != null)
                   App.SettingsVM.AutoCleaning =  ((AutomatisationValueObject)automatisationListbox.SelectedItem).AutoCleanId;
               
           
                     // Saved on each hide, so leaving the panel keeps the edits.
                     App.SettingsVM.Save();
            }
        }

        public Automation()
        {
            InitializeComponent();
        }

        private void buy_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
                var buyLink = App.Settings.GetTranslatedString("dlg.buy.link");
                // The coupon parameter is appended with &, so the translated link must already
                // hold a query: ...?a=1 becomes ...?a=1&coupon=upgradeoffer. Any exception is
                // shown in a message box.
                Process.Start(string.Format("{0}&coupon=upgradeoffer",  buyLink));
            }
            catch (Exception f)
            {
                MessageBox.Show(f.Message);
            }
        }
    }
}
