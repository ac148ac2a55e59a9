using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace EmailCleaner.Tests
{
    public class EmailCleanerWrapperTests : IDisposable
    {
        private readonly string _home = Path.Combine(Path.GetTempPath(), "EmailCleanerTests_" + Guid.NewGuid().ToString("N"));
        private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public EmailCleanerWrapperTests()
        {
            // Mono takes the application data folder from XDG_CONFIG_HOME.
            Directory.CreateDirectory(_home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _home);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
            Directory.Delete(_home, true);
        }

        private static string Mails(int count)
        {
            string text = "";
            for (int i = 0; i < count; i++)
                text += "From - Mon Jan 01 00:00:00 2024\nMessage-ID: <" + i + "@example.com>\nSubject: " + i + "\n\nbody\n\n";
            return text;
        }

        [Fact]
        public void ThunderbirdBoxes_AreCountedSizedAndEmptied()
        {
            string thunderbird = Path.Combine(_home, "Thunderbird");
            string mail = Path.Combine(thunderbird, "Profiles", "abc.default", "Mail");
            Directory.CreateDirectory(Path.Combine(mail, "pop.example.com"));
            Directory.CreateDirectory(Path.Combine(mail, "Local Folders"));
            File.WriteAllText(Path.Combine(thunderbird, "Profiles.ini"),
                "[General]\nStartWithLastProfile=1\n\n[Profile0]\nName=default\nIsRelative=1\nPath=Profiles/abc.default\nDefault=1\n");
            string sent = Path.Combine(mail, "pop.example.com", "Sent");
            File.WriteAllText(sent, Mails(2));
            File.WriteAllText(sent + ".msf", "summary");
            File.WriteAllText(Path.Combine(mail, "pop.example.com", "Junk"), Mails(1));
            File.WriteAllText(Path.Combine(mail, "Local Folders", "Trash"), Mails(3));
            var wrapper = EmailCleanerWrapper.Instance;

            Assert.Equal(2, wrapper.GetCleanableEntriesCount(EmailClients.THUNDERBIRD, PostBoxTypes.SENT_BOX, null));
            Assert.Equal(1, wrapper.GetCleanableEntriesCount(EmailClients.THUNDERBIRD, PostBoxTypes.JUNK_BOX, null));
            Assert.Equal(3, wrapper.GetCleanableEntriesCount(EmailClients.THUNDERBIRD, PostBoxTypes.TRASH_BOX, null));
            Assert.Equal(new FileInfo(sent).Length, wrapper.GetCleanableEntriesSize(EmailClients.THUNDERBIRD, PostBoxTypes.SENT_BOX, null));

            wrapper.CleanEntries(EmailClients.THUNDERBIRD, PostBoxTypes.SENT_BOX, null);

            Assert.Equal(0, new FileInfo(sent).Length);
            Assert.False(File.Exists(sent + ".msf"));
            Assert.Equal(0, wrapper.GetCleanableEntriesCount(EmailClients.THUNDERBIRD, PostBoxTypes.SENT_BOX, null));
            Assert.Equal(3, wrapper.GetCleanableEntriesCount(EmailClients.THUNDERBIRD, PostBoxTypes.TRASH_BOX, null));
        }

        [Fact]
        public void WindowsMail_IsClosedAfterItWasIdleFor10Seconds()
        {
            // A program of the mail client's process name.
            string winMail = Path.Combine(_home, "WinMail");
            File.Copy("/bin/sleep", winMail);
            Process.Start("chmod", "+x \"" + winMail + "\"").WaitForExit();
            Process process = Process.Start(winMail, "60");

            Assert.Equal(0, EmailCleanerWrapper.Instance.GetCleanableEntriesSize(EmailClients.WINDOWS_MAIL, PostBoxTypes.TRASH_BOX, null));

            Assert.False(process.WaitForExit(5000));
            Assert.True(process.WaitForExit(15000));
        }
    }
}
