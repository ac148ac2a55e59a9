/// <summary>
/// Dialog outcomes, button sets and languages; Button1 to Button3 equal Ok, Cancel and Yes.
/// </summary>
public enum EnumDialogResults
{
    None,
    Ok,
    Cancel,
    Yes,
    No,
    Save,
    DontSave,
    Button1 = Ok,
    Button2 = Cancel,
    Button3= Yes

}

public enum EnumPredefinedButtons
{
    Ok,
    OkCancel,
    YesNo,
    YesNoCancel,
    SaveDontSaveCancel
}


public enum EnumLanguages
{
        English,
        French
}
