/*
 * Automation entry with a flat schedule: a weekly flag, start hour and minute, a repetition count
 * and one flag per weekday. ShortDescription hides the base class property, so code typed as the
 * base sees a separate value.
 */
namespace WashAndGo.Model.ValueObject.Settings
{
    public class AutomatisationScheduleValueObject : AutomatisationValueObject
    {
        public string ShortDescription { get; set; }
        public bool Weekly { get; set; }
        public int StartTimeHours { get; set; }
        public int StartTimeMinutes { get; set; }
        public int Repetition { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public bool Sunday { get; set; }
    }
}
