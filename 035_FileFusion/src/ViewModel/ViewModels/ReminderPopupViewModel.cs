/*
 * Builds the reminder popup's text from the saved history. When history savings are positive, the
 * byte count is formatted into a resource template; otherwise a fixed resource text is used.
 */
using System.Globalization;
using System.Windows;
using AbCommons.ViewModels;
using FileFusion.Helper;
using FileFusion.ViewModel.Converter;

namespace FileFusion.ViewModel.ViewModels
{
    public class ReminderPopupViewModel : BaseViewModel
    {
        private string _infoText;
        public string InfoText
        {
            get => _infoText;
            set => SetProperty(ref _infoText, value);
        }

        private long _historySavings;
        public long HistorySavings
        {
            get => _historySavings;
            set => SetProperty(ref _historySavings, value);
        }

        public ReminderPopupViewModel()
        {
            var savingsHelper = new HistoryHelper();
            HistorySavings = savingsHelper.LoadHistorySavings();


            // Zero and negative savings both fall through to the general message.
            if (HistorySavings > 0)
            {
                var infoTextTemplate = Application.Current.TryFindResource("FileFusion.Reminder.SaveHistorySpace") as string;
                var converter = new ByteConverter();
                // The converter turns the raw byte count into display text with no parameter, and
                // string.Format puts that text at the template's first placeholder.
                var convertedSize = (string)converter.Convert(HistorySavings, typeof(string), null, CultureInfo.CurrentCulture);
                InfoText = string.Format(infoTextTemplate, convertedSize);
            }
            else
            {
                InfoText = Application.Current.Resources["FileFusion.Reminder.SaveSpace"] as string;
            }
        }
    }
}
