using System;
using System.Reflection;
using Xunit;

namespace cleanup.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void Main_WithoutATaskScheduler_EndsCleanly()
        {
            MethodInfo main = Type.GetType("cleanup.Program, cleanup", true)
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);

            main.Invoke(null, new object[] { new string[0] });
            // A half-built scheduler object would fail later in its finalizer and end the process.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Assert.False(ScheduleTasks.ScheduleTask.StaticJobIsScheduled("AntiLogger"));
        }
    }
}
