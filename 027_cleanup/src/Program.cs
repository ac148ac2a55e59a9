using ScheduleTasks;

namespace cleanup
{
    class Program
    {
        static void Main(string[] args)
        {
            // Remove only when registered; otherwise exit without touching the scheduler.
            if (ScheduleTask.StaticJobIsScheduled("AntiLogger"))
            {
                ScheduleTask.RemoveJobFromScheduler("AntiLogger");
            }
        }
    }
}
