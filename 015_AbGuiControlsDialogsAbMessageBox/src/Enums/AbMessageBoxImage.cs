namespace AbGui.Controls.Dialogs.AbMessageBox.Enums
{
    /// <summary>
    /// The image shown beside the text of a message box.
    /// </summary>
    public enum AbMessageBoxImage
    {
        None,
        Info
    }
}
