/*
 * Adds a WeeklyContainer schedule to the shared automation entry fields.
 */
using WashAndGo.Dialog.Schedule;

namespace WashAndGo.Model.ValueObject.Settings
{
    public class AutomatisationWeeklyValueObject : AutomatisationValueObject
    {
        public WeeklyContainer Schedule { get; set; }
    }
}
