/*
 * Adds a DailyContainer schedule to the shared automation entry fields.
 */
using WashAndGo.Dialog.Schedule;

namespace WashAndGo.Model.ValueObject.Settings
{
    public class AutomatisationDailyValueObject : AutomatisationValueObject
    {
        public DailyContainer Schedule { get; set; }
    }
}
