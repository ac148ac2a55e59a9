using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using OWL;
using Xunit;

// One class, so that no two tests scan or clean the registry at once.
public class OpenWithListTests : IDisposable
{
    private readonly string _id = Guid.NewGuid().ToString("N").Substring(0, 8);
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "owl" + Guid.NewGuid().ToString("N"));
    private string Ext => ".owl" + _id;
    private string Good => "owlgood" + _id + ".exe";
    private string Gone => "owlgone" + _id + ".exe";
    private string DocId => "OwlTest" + _id + ".Doc";
    private string CapId => "OwlTest" + _id + ".Cap";
    private string UserKey => @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + Ext;
    private string CapKey => @"SOFTWARE\OwlTest" + _id;

    public OpenWithListTests()
    {
        Directory.CreateDirectory(_dir);
        Register(@"Applications\" + Good, "good.exe");
        Register(DocId, "doc.exe");
        Register(CapId, "cap.exe");
        using (var ext = Registry.ClassesRoot.CreateSubKey(Ext))
        {
            ext.SetValue("", DocId);
            ext.CreateSubKey(@"OpenWithList\" + Good).Close();
            ext.CreateSubKey(@"OpenWithList\" + Gone + @"\shell").Close();
        }
        using (var list = Registry.CurrentUser.CreateSubKey(UserKey + @"\OpenWithList"))
        {
            list.SetValue("a", Good);
            list.SetValue("b", "owlold" + _id + ".exe");
            list.SetValue("MRUList", "ab");
        }
        using (var cap = Registry.LocalMachine.CreateSubKey(CapKey + @"\Capabilities\FileAssociations"))
            cap.SetValue(Ext, CapId);
    }

    public void Dispose()
    {
        foreach (var key in new[] { Ext, @"Applications\" + Good, DocId, CapId })
            Registry.ClassesRoot.DeleteSubKeyTree(key, false);
        Registry.CurrentUser.DeleteSubKeyTree(UserKey, false);
        Registry.LocalMachine.DeleteSubKeyTree(CapKey, false);
        Directory.Delete(_dir, true);
    }

    private string Exe(string file) => Path.Combine(_dir, file);

    private void Register(string classesKey, string file)
    {
        File.WriteAllText(Exe(file), "");
        using (var command = Registry.ClassesRoot.CreateSubKey(classesKey + @"\shell\open\command"))
            command.SetValue("", "\"" + Exe(file) + "\" \"%1\"");
    }

    private static void Wait(Action<EventHandler> subscribe, Action start)
    {
        using (var done = new ManualResetEvent(false))
        {
            subscribe((s, e) => done.Set());
            start();
            Assert.True(done.WaitOne(TimeSpan.FromMinutes(1)));
        }
    }

    private OpenWithListLogic Scan()
    {
        var logic = new OpenWithListLogic();
        Wait(h => logic.Finished += h, logic.Start);
        return logic;
    }

    private static string[] Apps(FileExtensionEntry entry, bool visible) =>
        entry.UniqueApplicationEntries.Where(a => a.Visible == visible).Select(a => a.Name).OrderBy(n => n).ToArray();

    [Fact]
    public void TheScanListsTheExtensionWithTheAppsThatDeclareIt()
    {
        var entry = Scan().Entries.Single(e => e.Name == Ext);

        var capability = entry.UniqueApplicationEntries.Single(a => a.Type == EntryType.ApplicationFileAssociation);
        Assert.Equal(Exe("cap.exe"), capability.Path);
        Assert.True(capability.Visible);
    }

    [Fact]
    public void AnExtensionListsItsAppsOnceAndHidesTheUnregisteredOnes()
    {
        var entry = new FileExtensionEntry(Ext);

        Assert.Equal(EntryType.StandardApplicationRoot, entry.StandardApplication.Type);
        Assert.Equal(Exe("doc.exe"), entry.StandardApplication.Path);
        // The registered app is listed by the user's list and the machine's; it is shown once.
        Assert.Equal(5, entry.NumberOfApps);
        Assert.Equal(new[] { "doc", Good }, Apps(entry, true));
        Assert.Equal(new[] { Gone, "owlold" + _id + ".exe" }, Apps(entry, false));
    }

    [Fact]
    public void DeletingRemovesTheUserValueWithItsMruLetterAndTheMachineKeyTree()
    {
        var entry = new FileExtensionEntry(Ext);
        var hidden = entry.UniqueApplicationEntries.Where(a => !a.Visible).ToList();
        Assert.Equal(new[] { EntryType.CurrentUser, EntryType.AllUserRoot }, hidden.Select(a => a.Type).OrderBy(t => t).ToArray());

        hidden.ForEach(a => a.Delete(true));
        Assert.Equal(2, Apps(entry, false).Length);

        hidden.ForEach(a => a.Delete(false));
        Assert.Empty(Apps(entry, false));
        using (var list = Registry.CurrentUser.OpenSubKey(UserKey + @"\OpenWithList"))
            Assert.Equal("a", list.GetValue("MRUList"));
        using (var list = Registry.ClassesRoot.OpenSubKey(Ext + @"\OpenWithList"))
            Assert.Equal(new[] { Good.ToLowerInvariant() }, list.GetSubKeyNames().Select(n => n.ToLowerInvariant()));
    }

    [Fact]
    public void CleaningRemovesTheHiddenEntriesOnly()
    {
        var logic = Scan();
        // Only the test's extension is cleaned, so other entries on the machine stay as they are.
        logic.Entries.RemoveAll(e => e.Name != Ext);
        Wait(h => logic.FinishedCleaning += h, logic.Clean);

        var entry = new FileExtensionEntry(Ext);
        Assert.Empty(Apps(entry, false));
        Assert.Equal(new[] { "doc", Good }, Apps(entry, true));
    }

    [Fact]
    public void AnAppThatListsTheExtensionInCapitalsKeepsThePerceivedType()
    {
        var type = "owltype" + _id;
        using (var ext = Registry.ClassesRoot.OpenSubKey(Ext, true))
            ext.SetValue("PerceivedType", type);
        Registry.ClassesRoot.CreateSubKey(@"SystemFileAssociations\" + type + @"\OpenWithList\" + Good).Close();
        using (var types = Registry.ClassesRoot.CreateSubKey(@"Applications\" + Good + @"\SupportedTypes"))
            types.SetValue(Ext.ToUpperInvariant(), "");
        try
        {
            new FileExtensionEntry(Ext).CleanInvisible(false);

            using (var ext = Registry.ClassesRoot.OpenSubKey(Ext))
                Assert.Equal(type, ext.GetValue("PerceivedType"));
        }
        finally
        {
            Registry.ClassesRoot.DeleteSubKeyTree(@"SystemFileAssociations\" + type, false);
        }
    }

    [Theory]
    [InlineData("\"C:\\Apps\\edit.exe\" /p %1", "C:\\Apps\\edit.exe", "/p %1")]
    [InlineData("C:\\Apps\\edit.exe", "C:\\Apps\\edit.exe", "")]
    [InlineData("C:\\Windows\\rundll32.exe \"C:\\Lib\\shimgvw.dll\",ImageView_Fullscreen %1", "C:\\Lib\\shimgvw.dll", ",ImageView_Fullscreen %1")]
    public void ACommandLineSplitsIntoProgramAndArguments(string command, string path, string arguments)
    {
        PathHelper.GetPathAndArguments(command, out var newPath, out var newArguments);

        Assert.Equal(path, newPath);
        Assert.Equal(arguments, newArguments);
    }
}
