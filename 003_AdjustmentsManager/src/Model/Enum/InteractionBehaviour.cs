/*
 * Names the four kinds of control an entry can use.
 */
namespace AdjustmentsManager.Model.Enum
{
    public enum InteractionBehaviour
    {
        ClickButton,
        Checkmark,
        Textfield,
        ComboBox
    };
}
