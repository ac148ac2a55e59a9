/*
 * Kinds of card edits, grouped as text changes, item transforms and removal, z-order and adding,
 * text formatting, and color changes.
 */
namespace GreetingCardMaker.Tools
{
    public enum ProcessType
    {
        AddText,
        RemoveText,
        EditText,


        MoveItem,
        RotateItem,
        ResizeItem,
        Removeitem,

        ZindexUp,
        ZindexDown,
        AddItem,

        FontChanged,
        ColorChanged,
        TextSizeChanged,
        TextBold,
        TextUnderline,
        TextItalic,
        TextAllignment,

        FormColorChanged,
        BackgroundColorchanged

    }






}
