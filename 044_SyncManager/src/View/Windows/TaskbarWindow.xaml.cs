namespace SyncManager.View.Windows
{
    /// <summary>
    /// The window the running program keeps beside its main window, on the same view model.
    /// </summary>
    public partial class TaskbarWindow
    {
        public TaskbarWindow()
        {
            InitializeComponent();
        }
    }
}
