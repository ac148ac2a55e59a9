using Microsoft.Win32.TaskScheduler;

namespace AbAutostartManager.Model
{
    public static class TaskScheduler
    {
        /// <summary>
        /// Deletes the task from the folder when it is there.
        /// </summary>
        public static void DeleteTask(string taskName, string folder)
        {
            using (var service = new TaskService())
            {
                if (service.GetTask(GetPath(taskName, folder)) != null)
                {
                    service.RootFolder.DeleteTask(GetPath(taskName, folder), false);
                }
            }
        }

        internal static string GetPath(string taskName, string folder)
        {
            return string.IsNullOrEmpty(folder) ? taskName : folder + "\\" + taskName;
        }
    }
}
