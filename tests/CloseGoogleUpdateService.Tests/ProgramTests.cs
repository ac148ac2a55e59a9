using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

// Runs the built program with one argument, as its users do, against keys the test creates.
public class ProgramTests : IDisposable
{
    private const string Native = @"SOFTWARE\Google\Google Updater";
    private const string Wow = @"SOFTWARE\Wow6432Node\Google\Google Updater";
    private const string On1 = "08 00 10 01 18 01 20 00 28 01 f4 2c 60 91";

    public void Dispose()
    {
        foreach (var path in new[] { Native, Wow })
            Registry.LocalMachine.DeleteSubKeyTree(path, false);
        foreach (var path in new[] { @"SOFTWARE\Google", @"SOFTWARE\Wow6432Node\Google", @"SOFTWARE\Wow6432Node" })
            using (var key = Registry.LocalMachine.OpenSubKey(path))
                if (key != null && key.SubKeyCount == 0 && key.ValueCount == 0)
                    Registry.LocalMachine.DeleteSubKey(path, false);
    }

    private static string Run(string argument)
    {
        var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CloseGoogleUpdateService.exe");
        var mono = Type.GetType("Mono.Runtime") != null;
        var start = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + argument)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (var process = Process.Start(start))
        {
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }
    }

    private static void Write(string path, string name, object value, RegistryValueKind kind)
    {
        using (var key = Registry.LocalMachine.CreateSubKey(path))
            key.SetValue(name, value, kind);
    }

    private static byte[] Bytes(string hex) => hex.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray();

    private static RegistryKey Open(string path = Native) => Registry.LocalMachine.OpenSubKey(path);

    [Theory]
    [InlineData("setchromeid", Native, "00000000-0000-0000-0000-000000000001")]
    [InlineData("removechromeid", Native, "00000000-0000-0000-0000-000000000000")]
    [InlineData("setgoogleupdateid", Wow, "00000000-0000-0000-0000-000000000001")]
    [InlineData("removegoogleupdateid", Native, "00000000-0000-0000-0000-000000000000")]
    public void IdJobsWriteTheUserId(string argument, string path, string id)
    {
        Write(path, "userid", "old", RegistryValueKind.String);

        Run(argument);

        using (var key = Open(path))
            Assert.Equal(id, key.GetValue("userid"));
    }

    [Theory]
    [InlineData("turnoffreports", On1, "08 00 10 00 18 01 20 00 28 01 5c 55 00 fa", 0)]
    [InlineData("turnonreports", "08 00 10 00 18 00 20 01 28 01 1f ef c6 87", "08 00 10 01 18 00 20 01 28 01 b7 96 a6 ec", 1)]
    [InlineData("turnonreports", "01 02", "08 00 10 01 18 01 20 01 28 01 46 63 bd 72", 1)]
    [InlineData("turnonreports", "08 00 10 01 18 00 20 00 28 01 05 d9 7b 0f", "08 00 10 01 18 00 20 00 28 01 05 d9 7b 0f", 1)]
    [InlineData("turnoffreports", "08 00 10 00 18 00 20 00 28 01 ad a0 1b 64", "08 00 10 00 18 00 20 00 28 01 ad a0 1b 64", 0)]
    [InlineData("turnonautoupdate", On1, "08 00 10 00 18 01 20 01 28 01 ee 1a dd 19", null)]
    [InlineData("turnoffautoupdate", On1, "08 00 10 00 18 00 20 00 28 01 ad a0 1b 64", null)]
    public void PreferenceJobsRewriteMachinePrefs(string argument, string before, string after, int? sendAnonymousData)
    {
        Write(Native, "machine_prefs", Bytes(before), RegistryValueKind.Binary);

        Run(argument);

        using (var key = Open())
        {
            Assert.Equal(Bytes(after), key.GetValue("machine_prefs"));
            Assert.Equal(sendAnonymousData, (int?)key.GetValue("SendAnonymousData"));
        }
    }

    [Fact]
    public void ReportsKeepTheKindOfSendAnonymousData()
    {
        Write(Native, "machine_prefs", Bytes(On1), RegistryValueKind.Binary);
        Write(Native, "SendAnonymousData", "1", RegistryValueKind.String);

        Run("turnoffreports");

        using (var key = Open())
            Assert.Equal("0", key.GetValue("SendAnonymousData"));
    }

    [Fact]
    public void WithoutTheUpdaterKeyNothingIsWritten()
    {
        Run("setchromeid");

        Assert.Null(Open());
        Assert.Null(Open(Wow));
    }

    [Theory]
    [InlineData("disable")]
    [InlineData("enable")]
    public void TaskJobsLogThatSchtasksIsMissingAndEnd(string argument)
    {
        Assert.Contains("schtasks", Run(argument));
    }
}
