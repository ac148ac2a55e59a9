/*
 * A command-line tool that takes one word argument and either stops running Google Update
 * processes and their scheduled tasks, re-enables those tasks, or edits values under the Google
 * Updater key in HKLM. Main picks one action from the argument and returns, so only one action
 * runs per call. The actions share no state except the log4net Logger, which InitLogging must set
 * before anything else runs. Registry actions go through GetGoogleUpdaterKey, which tries the
 * native path and then the Wow6432Node path, and do nothing when neither key exists. Task actions
 * run schtasks /QUERY, scan its CSV output with ExtractTasks for task names starting with Google,
 * and then run schtasks /CHANGE or /DELETE once for each matching task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;
using log4net;
using log4net.Config;


namespace CloseGoogleUpdateService
{
    internal static class Program
    {

        /// <summary>
        /// Four On/Off pairs, each a string of 14 space-separated hex byte tokens that
        /// GetBytesFromString parses. TurnOnReports and TurnOffReports compare the stored
        /// machine_prefs value against all eight and replace a match with the partner that has the
        /// same number.
        /// </summary>
        const String On1 = "08 00 10 01 18 01 20 00 28 01 f4 2c 60 91";
        const String Off1 = "08 00 10 00 18 01 20 00 28 01 5c 55 00 fa";

        const String On2 = "08 00 10 01 18 00 20 00 28 01 05 d9 7b 0f";
        const String Off2 = "08 00 10 00 18 00 20 00 28 01 ad a0 1b 64";

        const String On3 = "08 00 10 01 18 01 20 01 28 01 46 63 bd 72";
        const String Off3 = "08 00 10 00 18 01 20 01 28 01 ee 1a dd 19"; // "Off" default

        const String On4 = "08 00 10 01 18 00 20 01 28 01 b7 96 a6 ec";
        const String Off4 = "08 00 10 00 18 00 20 01 28 01 1f ef c6 87";


        /// <summary>
        /// Null until InitLogging assigns it; the catch blocks that log go through it, so
        /// InitLogging has to run first.
        /// </summary>
        public static ILog Logger { get; private set; }

        internal static void InitLogging(Type type)
        {
            // Reads the log4net settings from the application's config file; the appenders and
            // levels defined there decide where the Info messages below end up.
            XmlConfigurator.Configure();
            Logger = LogManager.GetLogger(type);
            Logger.Info("Logger Initialized");
        }



        [STAThread]
        static void Main(string[] args)
        {
            InitLogging(typeof(String));
            Logger.Info("Starting CloseGoogleUpdateService");

            // Only exactly one argument is acted on; with none or several, the method logs its
            // start and exits. Equals compares ordinally and case-sensitively, so "Disable"
            // matches nothing and also ends the run silently.
            if(args.Length == 1) {
                if(args[0].Equals("disable")) {
                    // Running GoogleUpdate processes are stopped first and the matching tasks are
                    // changed afterwards, whereas "enable" only touches tasks and starts no
                    // process.
                    CloseProcesses();
                    RemoveScheduledTasks();
                    return;
                }
                if (args[0].Equals("enable"))
                {
                    EnableScheduledTasks();
                    return;
                }
                // "setchromeid" and "setgoogleupdateid" call methods that write the same userid
                // value to the same key, and the two remove commands likewise share one value.
                if(args[0].Equals("setchromeid")) {
                    SetChromeId();
                    return;
                }
                if (args[0].Equals("removechromeid"))
                {
                    RemoveChromeId();
                    return;
                }
                if (args[0].Equals("turnoffreports"))
                {
                    TurnOffReports();
                    return;
                }
                if (args[0].Equals("turnonreports"))
                {                    
                    TurnOnReports();
                    return;
                }
                if (args[0].Equals("setgoogleupdateid"))
                {
                    SetGoogleUpdateId();
                    return;
                }
                if (args[0].Equals("removegoogleupdateid"))
                {
                    RemoveGoogleUpdateId();
                    return;
                }
                if(args[0].Equals("turnoffautoupdate")) 
                {
                    TurnOffAutoupdate();
                    return;
                }
                if (args[0].Equals("turnonautoupdate"))
                {
                    TurnOnAutoupdate();
                    return;
                }                    
            }
        }


        /// <summary>
        /// Builds a fixed 14-byte value and overwrites machine_prefs with it, whatever was stored
        /// before. Unlike TurnOnReports, it neither reads the old value nor touches
        /// SendAnonymousData.
        /// </summary>
        private static void TurnOnAutoupdate()
        {
            try
            {
                var key = GetGoogleUpdaterKey();
                if (key == null) return;
                var bytes = new Byte[14];
                bytes[0] = Convert.ToByte("08", 16);
                bytes[1] = Convert.ToByte("00", 16);
                bytes[2] = Convert.ToByte("10", 16);
                bytes[3] = Convert.ToByte("00", 16);
                bytes[4] = Convert.ToByte("18", 16);
                bytes[5] = Convert.ToByte("01", 16);
                bytes[6] = Convert.ToByte("20", 16);
                bytes[7] = Convert.ToByte("01", 16);
                bytes[8] = Convert.ToByte("28", 16);
                bytes[9] = Convert.ToByte("01", 16);
                bytes[10] = Convert.ToByte("ee", 16);
                bytes[11] = Convert.ToByte("1a", 16);
                bytes[12] = Convert.ToByte("dd", 16);
                bytes[13] = Convert.ToByte("19", 16);
                key.SetValue("machine_prefs", bytes, RegistryValueKind.Binary);
            }
            catch (Exception ex) { Logger.Info(ex); }            
        }


        /// <summary>
        /// Same shape as TurnOnAutoupdate with a different fixed byte sequence. A missing key
        /// returns silently, and a failed write is logged, not thrown.
        /// </summary>
        private static void TurnOffAutoupdate()
        {
            try
            {
                var key = GetGoogleUpdaterKey();
                if (key == null) return;
                var bytes = new Byte[14];
                bytes[0] = Convert.ToByte("08", 16);
                bytes[1] = Convert.ToByte("00", 16);
                bytes[2] = Convert.ToByte("10", 16);
                bytes[3] = Convert.ToByte("00", 16);
                bytes[4] = Convert.ToByte("18", 16);
                bytes[5] = Convert.ToByte("00", 16);
                bytes[6] = Convert.ToByte("20", 16);
                bytes[7] = Convert.ToByte("00", 16);
                bytes[8] = Convert.ToByte("28", 16);
                bytes[9] = Convert.ToByte("01", 16);
                bytes[10] = Convert.ToByte("ad", 16);
                bytes[11] = Convert.ToByte("a0", 16);
                bytes[12] = Convert.ToByte("1b", 16);
                bytes[13] = Convert.ToByte("64", 16);
                key.SetValue("machine_prefs", bytes, RegistryValueKind.Binary);
            }
            catch (Exception ex) { Logger.Info(ex); }                        
        }


        /// <summary>
        /// Overwrites the userid string instead of deleting it, so the value name stays present
        /// under the key afterwards.
        /// </summary>
        private static void RemoveGoogleUpdateId()
        {
            try
            {
                var key = GetGoogleUpdaterKey();
                if (key == null) return;
                key.SetValue("userid", "00000000-0000-0000-0000-000000000000", RegistryValueKind.String);
            }
            catch (Exception ex) { Logger.Info(ex); }            
        }


        private static void SetGoogleUpdateId()
        {
            try
            {
                var key = GetGoogleUpdaterKey();
                if (key == null) return;
                key.SetValue("userid", "00000000-0000-0000-0000-000000000001", RegistryValueKind.String);
            }
            catch (Exception ex) { Logger.Info(ex); }            
        }

        /// <summary>
        /// When the key or the machine_prefs value is missing, the method returns before
        /// SetSendAnonymousData, so SendAnonymousData is left as it was.
        /// </summary>
        private static void TurnOnReports()
        {
            var key = GetGoogleUpdaterKey();
            if (key == null) return;

            var data = key.GetValue("machine_prefs");
            if (data == null) return;

            // Worked case: a stored value equal to Off2 takes the second branch, and
            // SavePreference(On2) rewrites it. A stored value of 13 bytes fails the length check
            // in every SettingEquals call and reaches the final branch.
            var bytes = (Byte[])data;
            // Each Off pattern maps to the On pattern with the same index. A value already On is
            // kept, and a value matching none of the eight patterns is replaced by On3.
            if (SettingEquals(bytes, Off1))
            {
                SavePreference(On1);
            }
            else if (SettingEquals(bytes, Off2))
            {
                SavePreference(On2);
            }
            else if (SettingEquals(bytes, Off3))
            {
                SavePreference(On3);
            }
            else if (SettingEquals(bytes, Off4))
            {
                SavePreference(On4);
            }
            else if (SettingEquals(bytes, On1) || SettingEquals(bytes, On2) ||
                     SettingEquals(bytes, On3) || SettingEquals(bytes, On4))
            {
                // Already on; the stored value is kept.
            }
            else
            {
                SavePreference(On3);
            }

            // Runs for every value that got past the null check, including values that were
            // already On.
            SetSendAnonymousData(1);
        }

        /// <summary>
        /// As in TurnOnReports, a missing key or machine_prefs value returns early, leaving
        /// SendAnonymousData unchanged.
        /// </summary>
        private static void TurnOffReports()
        {
            var key = GetGoogleUpdaterKey();
            if (key == null) return;

            var data = key.GetValue("machine_prefs");
            if (data == null) return;

            var bytes = (Byte[])data;
            // This mirrors TurnOnReports: each On pattern maps to its Off partner, a value
            // already Off is kept, and an unrecognised value becomes Off3.
            if (SettingEquals(bytes, On1))
            {
                SavePreference(Off1);
            }
            else if (SettingEquals(bytes, On2))
            {
                SavePreference(Off2);
            }
            else if (SettingEquals(bytes, On3))
            {
                SavePreference(Off3);
            }
            else if (SettingEquals(bytes, On4))
            {
                SavePreference(Off4);
            }
            else if (SettingEquals(bytes, Off1) || SettingEquals(bytes, Off2) ||
                     SettingEquals(bytes, Off3) || SettingEquals(bytes, Off4))
            {
                // Already off; the stored value is kept.
            }
            else
            {
                SavePreference(Off3);
            }

            SetSendAnonymousData(0);
        }

        
        private static string GetSendAnonymousData()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Google\Google Updater") ??
            Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Google\Google Updater");
            if (key == null) return "1";

            var data = key.GetValue("SendAnonymousData");
            return data != null ? data.ToString() : "1";
        }


        /// <summary>
        /// Opens the key writable in the same native-then-Wow6432Node order as GetGoogleUpdaterKey
        /// and keeps the value's existing registry kind. GetValueKind throws when the value does
        /// not exist yet; that case, like a kind reported as Unknown, falls back to DWord.
        /// </summary>
        private static void SetSendAnonymousData(int value)
        {            
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Google\Google Updater", true) ??
                              Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Google\Google Updater", true);
            if (key == null) return;

            RegistryValueKind kind;
            try
            {
                kind = key.GetValueKind("SendAnonymousData");
                if (kind == RegistryValueKind.Unknown) kind = RegistryValueKind.DWord;
            }
            catch (Exception)
            {
                kind = RegistryValueKind.DWord;
            }
            
            // The int is written as invariant-culture text, so 0 becomes "0" whatever the
            // machine's locale.
            key.SetValue("SendAnonymousData", value.ToString(CultureInfo.InvariantCulture), kind);
        }

        
        /// <summary>
        /// Accepts any On or Off pattern despite the parameter name. It parses the pattern into
        /// bytes and replaces machine_prefs as a binary value, reopening the key itself instead of
        /// reusing the caller's handle.
        /// </summary>
        private static void SavePreference(string offString)
        {
            try
            {
                var key = GetGoogleUpdaterKey();
                if (key == null) return;
                var bytes = GetBytesFromString(offString);
                key.SetValue("machine_prefs", bytes, RegistryValueKind.Binary);
            }
            catch (Exception ex) { Logger.Info(ex); }
        }

        
        /// <summary>
        /// Splits on single spaces and parses each token as base 16, so a token such as "ff"
        /// becomes 255 and a 14-token pattern yields a 14-byte array. A token that is not hex in
        /// the range 00 to ff makes Convert.ToByte throw.
        /// </summary>
        private static byte[] GetBytesFromString(string str)
        {
            var parts = str.Split(new char[] {' '});
            var bytes = new Byte[parts.Length];
            for(var i = 0; i < parts.Length; i++) {
                var part = parts[i];
                bytes[i] = Convert.ToByte(part, 16);
            }

            return bytes;
        }

        
        /// <summary>
        /// The pattern string is parsed again on every call. Arrays of different length never
        /// match; otherwise the first differing byte returns false, and only a full run of equal
        /// bytes returns true.
        /// </summary>
        private static bool SettingEquals(byte[] setting, string str)
        {
            var cmpSetting = GetBytesFromString(str);
            if (setting.Length != cmpSetting.Length) return false;
            for(var i = 0; i < cmpSetting.Length; i++) {
                if (setting[i] != cmpSetting[i]) return false;
            }

            return true;
        }

        
        /// <summary>
        /// Writes the same userid value as SetGoogleUpdateId, with the same silent return on a
        /// missing key and logging on failure.
        /// </summary>
        private static void SetChromeId()
        {
            try
            {
                var key = GetGoogleUpdaterKey();
                if (key == null) return;
                key.SetValue("userid", "00000000-0000-0000-0000-000000000001", RegistryValueKind.String);
            }
            catch (Exception ex) { Logger.Info(ex); }
        }

        
        /// <summary>
        /// Tries the native HKLM path first and the Wow6432Node path second, which is where 32-bit
        /// software's keys sit on 64-bit Windows. Both are opened for writing, which needs write
        /// access to HKLM, and the method returns null when neither key exists.
        /// </summary>
        private static RegistryKey GetGoogleUpdaterKey()
        {
            return Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Google\Google Updater", true) ??
                  Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Google\Google Updater", true);            
        }

        
        /// <summary>
        /// Writes the same userid value as RemoveGoogleUpdateId.
        /// </summary>
        private static void RemoveChromeId()
        {
            try
            {
                var key = GetGoogleUpdaterKey();
                if (key == null) return;
                key.SetValue("userid", "00000000-0000-0000-0000-000000000000", RegistryValueKind.String);
            }
            catch (Exception ex) { Logger.Info(ex); }
        }

        
        /// <summary>
        /// Lists every scheduled task as CSV, extracts the Google task names and enables those that
        /// pass the filters in ActivateTasks. ReadToEnd blocks until schtasks closes its output, so
        /// the whole listing is read before it is parsed.
        /// </summary>
        private static void EnableScheduledTasks()
        {
            Process process = new Process();
            process.StartInfo.FileName = "schtasks";
            process.StartInfo.UseShellExecute = false;
            process.EnableRaisingEvents = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.Arguments = "/QUERY /FO CSV";
            process.StartInfo.CreateNoWindow = true;

            try
            {
                process.Start();
                var output = process.StandardOutput.ReadToEnd();
                var tasks = ExtractTasks(output);
                ActivateTasks(tasks);                
            }
            catch (Exception ex) { Logger.Info(ex); }
        }

        
        /// <summary>
        /// Matching is case-insensitive through ToLower. A name such as GoogleUpdateTaskMachineCore
        /// contains googleupdatetask and is enabled, while other Google task names found by
        /// ExtractTasks are skipped.
        /// </summary>
        private static void ActivateTasks(IEnumerable<string> tasks)
        {
            foreach(var task in tasks)
            {
                if(task.ToLower().Contains("googleupdatetask")) {
                    EnableScheduledTask(task);                    
                }
                else if(task.ToLower().Contains("google software updater"))
                {
                    EnableScheduledTask(task);
                }
            }
        }

        
        /// <summary>
        /// Quotes are stripped from the name so that it stays inside the single quoted /TN
        /// argument. The output is read only so that schtasks can finish, and the 200 ms pause runs
        /// even when the process fails to start.
        /// </summary>
        private static void EnableScheduledTask(string name)
        {
            Logger.Info("Enable scheduled task: " + name);
            var safeName = (name ?? "").Replace("\"", "");
            Process process = new Process();
            process.StartInfo.FileName = "schtasks";            
            process.EnableRaisingEvents = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.Arguments = "/CHANGE /TN \"" + safeName + "\" /ENABLE";
            process.StartInfo.CreateNoWindow = true;
            try
            {
                process.Start();
                var output = process.StandardOutput.ReadToEnd();
            }
            catch (Exception ex) { Logger.Info(ex); }
            Thread.Sleep(200);
        }

        
        /// <summary>
        /// Uses the same listing and parsing as EnableScheduledTasks; DeactivateTasks then applies
        /// the same two name filters before disabling each task.
        /// </summary>
        private static void RemoveScheduledTasks()
        {            
            Logger.Info("Disable scheduled tasks");
            
            Process process = new Process();
            process.StartInfo.FileName = "schtasks";
            process.StartInfo.UseShellExecute = false;
            process.EnableRaisingEvents = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.Arguments = "/QUERY /FO CSV";
            process.StartInfo.CreateNoWindow = true;

            try
            {
                process.Start();
                var output = process.StandardOutput.ReadToEnd();
                var tasks = ExtractTasks(output);
                DeactivateTasks(tasks);                
            }
            catch (Exception ex) { Logger.Info(ex); }
        }


        private static void DeactivateTasks(IEnumerable<string> tasks)
        {
            foreach(var task in tasks)
            {
                if(task.ToLower().Contains("googleupdatetask")) {
                    DisableScheduledTask(task);                    
                }
                else if (task.ToLower().Contains("google software updater"))
                {
                    DisableScheduledTask(task);
                }
            }
        }

        /// <summary>
        /// Builds the /DISABLE command first and replaces it only on Windows NT major version 5,
        /// where the task is deleted with /F so that schtasks does not ask for confirmation. Major
        /// version 6 sets the same /DISABLE arguments again, and every other version or platform
        /// keeps the default.
        /// </summary>
        private static void DisableScheduledTask(string name)
        {
            var safeName = (name ?? "").Replace("\"", "");
            Process process = new Process();
            process.StartInfo.FileName = "schtasks";            
            process.EnableRaisingEvents = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.Arguments = "/CHANGE /TN \"" + safeName + "\" /DISABLE";
            process.StartInfo.CreateNoWindow = true;
            PlatformID platform = Environment.OSVersion.Platform;
            if (platform == PlatformID.Win32NT)
            {
                if(Environment.OSVersion.Version.Major == 5) // XP
                {
                    process.StartInfo.Arguments = "/DELETE /TN \"" + safeName + "\" /F";
                }
                else if(Environment.OSVersion.Version.Major == 6) // vista? see: http://en.wikipedia.org/wiki/Windows_NT#Releases
                {
                    process.StartInfo.Arguments = "/CHANGE /TN \"" + safeName + "\" /DISABLE";
                }
            }
            try
            {
                process.Start();
                var output = process.StandardOutput.ReadToEnd();
            }
            catch (Exception ex) { Logger.Info(ex); }
            Thread.Sleep(200);
        }

        
        /// <summary>
        /// Walks the CSV text from a moving cursor, taking each line whose first field starts with
        /// a quoted Google name, and returns the names in the order found; repeated names are not
        /// removed.
        /// </summary>
        private static IEnumerable<string> ExtractTasks(string output)
        {
            var list = new List<String>();
            var tryAgain = false;
            var cursorStartPos = 0;
            do
            {
                // Any exception is logged and leaves tryAgain false, so parsing stops and the
                // names found so far are returned.
                try
                {
                    tryAgain = false;
                    // Names in the backslash form are all taken before the plain form is tried,
                    // since the fallback search runs only when the first search finds nothing past
                    // the cursor. Both searches are ordinal, so a line starting with lowercase
                    // "google" is never found.
                    var startPos = output.IndexOf("\r\n\"\\Google", cursorStartPos, StringComparison.Ordinal);
                    if(startPos < 0)
                    {
                        startPos = output.IndexOf("\r\n\"Google", cursorStartPos, StringComparison.Ordinal);
                    }
                    if(startPos >= 0)
                    {                        
                        // The search for the closing quote starts five characters in, past the
                        // line break and the opening quote. Worked case: for CRLF followed by
                        // "\GoogleUpdateTaskMachineUA", the substring runs from the CR up to, but
                        // not including, the closing quote, and the replacements below leave
                        // GoogleUpdateTaskMachineUA.
                        var endPos = output.IndexOf("\"", startPos + 5, StringComparison.Ordinal);
                        if (endPos > startPos)
                        {
                            // Moving the cursor to the closing quote makes sure the next search
                            // cannot find the same line again, so the loop always advances and
                            // ends.
                            cursorStartPos = endPos;
                            var name = output.Substring(startPos, endPos - startPos);
                            name = name.Replace("\"", "");
                            // Every backslash is removed, not just the leading one, so a nested
                            // path such as \Google\X becomes GoogleX.
                            name = name.Replace("\\", "");
                            name = name.Replace("\r\n", "");                            
                            list.Add(name);
                            tryAgain = true;
                        }
                    }
                }
                catch (Exception ex) { Logger.Info(ex); }
            } while(tryAgain);

            return list;
        }


        /// <summary>
        /// Makes three passes over a fresh process list, 200 ms apart, each matching names that
        /// start with googleupdate case-insensitively. Close releases the Process object's
        /// resources, CloseMainWindow asks a process with a window to close, and Kill ends whatever
        /// still matches. An error on one process, such as access denied or a process that has
        /// already exited, is logged and that pass continues with the next process.
        /// </summary>
        private static void CloseProcesses()
        {
            Logger.Info("Close GU process");
            foreach (Process proc in Process.GetProcesses())
            {
                try
                {
                    if (proc.ProcessName.ToLower().StartsWith("googleupdate"))
                    {
                        proc.Close();
                    }
                }
                catch (Exception ex) { Logger.Info(ex); }
            }
            Thread.Sleep(200);
            foreach (Process proc in Process.GetProcesses())
            {
                try
                {
                    if (proc.ProcessName.ToLower().StartsWith("googleupdate"))
                    {
                        proc.CloseMainWindow();
                    }
                }
                catch (Exception ex) { Logger.Info(ex); }
            }
            Thread.Sleep(200);
            foreach (Process proc in Process.GetProcesses())
            {
                try
                {
                    if (proc.ProcessName.ToLower().StartsWith("googleupdate"))
                    {
                        proc.Kill();
                    }
                }
                catch (Exception ex) { Logger.Info(ex); }
            }            
        }

       
    }
}
