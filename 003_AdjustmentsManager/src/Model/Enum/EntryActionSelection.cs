/*
 * Lists the three actions on an entry: change, delete, add.
 */
namespace AdjustmentsManager.Model.Enum
{
    public enum EntryActionSelection
    {
        Change, Delete, Add
    };
}
