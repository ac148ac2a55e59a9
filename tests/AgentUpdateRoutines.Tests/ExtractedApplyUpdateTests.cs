using System;
using System.IO;
using AbLauncher.UpdateRoutines;
using Agent.UpdateRoutines;
using Xunit;

public class ExtractedApplyUpdateTests
{
    [Fact]
    public void AnExtractedUpdateIsCheckedAppliedAndReverted()
    {
        string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        string program = Path.Combine(root, "Program"), download = Path.Combine(root, "Download");
        Directory.CreateDirectory(program);
        Directory.CreateDirectory(download);
        File.WriteAllText(Path.Combine(program, "AgentX1.exe"), "old");
        try
        {
            var update = new ExtractedApplyUpdate
            {
                Configuration = new ApplyUpdateConfiguration
                {
                    ExecutablePath = Path.Combine(program, "AgentX1.exe"),
                    ProgramFolder = program,
                    DownloadFolder = download,
                    LaunchingExecutable = "AgentX1.exe"
                }
            };
            Assert.False(update.CanApplyUpdate());
            File.WriteAllText(Path.Combine(download, "AgentX1.exe"), "new");
            Assert.True(update.CanApplyUpdate());

            update.ApplyUpdate();
            Assert.Equal("new", File.ReadAllText(Path.Combine(program, "AgentX1.exe")));
            Assert.Empty(Directory.GetFileSystemEntries(download));

            update.RevertUpdate();
            Assert.Equal("old", File.ReadAllText(Path.Combine(program, "AgentX1.exe")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(download, "AgentX1.exe")));
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }
}
