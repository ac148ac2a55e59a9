/*
 * Adds a recommended flag to the shared automation entry fields.
 */
namespace WashAndGo.Model.ValueObject.Settings
{
    public class AutomatisationWithDescriptionValueObject : AutomatisationValueObject
    {
        public bool IsRecommend { get; set; }
    }
}
