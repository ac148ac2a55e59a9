/*
 * Base automation entry: two texts, an enabled flag and the AutoClean mode it stands for.
 */
namespace WashAndGo.Model.ValueObject.Settings
{
    public class AutomatisationValueObject
    {
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
        public Model.Settings.AutoClean AutoCleanId { get;  set; }
    }
}
