/*
 * Internal class with no members, so it carries no data or behavior.
 */
namespace WashAndGo.Model.ValueObject.Settings
{
    class AutomatisationPcStart
    {
    }
}
