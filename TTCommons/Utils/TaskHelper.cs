using System.Linq;
using Microsoft.Win32.TaskScheduler;

namespace TTCommons.Utils
{
    public static class TaskHelper
    {
        /// <summary>
        /// Deletes every task in the Task Scheduler's root folder whose name starts with the given text.
        /// </summary>
        public static void DeleteTaskStartingWith(string name)
        {
            using (var service = new TaskService())
            {
                foreach (string taskName in service.RootFolder.Tasks.Select(t => t.Name).Where(n => n.StartsWith(name)).ToList())
                {
                    service.RootFolder.DeleteTask(taskName, false);
                }
            }
        }
    }
}
