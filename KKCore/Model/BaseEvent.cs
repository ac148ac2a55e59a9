namespace KKCore.Model
{
    /// <summary>
    /// What moves a program through its states.
    /// </summary>
    public enum BaseEvent
    {
        /// <summary>The language is ready: the program initialises itself.</summary>
        StartApp,
        /// <summary>The program is initialised and its main window is shown.</summary>
        AppInitialised,
        /// <summary>The program ends.</summary>
        ExitApp
    }

    public enum BaseState
    {
        Created,
        Initialising,
        Running,
        Finalising
    }
}
