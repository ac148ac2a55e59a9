using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using AbCommons.Helper;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace WashAndGo.Api
{
    /// <summary>
    /// What one cleaning did, kept in the backup folder beside its archive: BasePath + ".protocol.xml"
    /// holds these values, BasePath + ".txt.zip" and ".pdf.zip" the protocol as the user reads it.
    /// </summary>
    public class CleanProtocol
    {
        private const string InfoExtension = ".protocol.xml";

        public DateTime Time { get; set; }

        public long TracesCount { get; set; }

        public double FileGarbageMegaBytes { get; set; }

        /// <summary>The archive with the saved files; null without one.</summary>
        public string BackupFile { get; set; }

        public string BasePath { get; set; }

        /// <summary>The zipped protocol that is opened for the user (the PDF, else the text).</summary>
        public string PdfFile { get; set; }

        public bool HasUserDefinedPassword { get; set; }

        public ProtocolsType ProtocolsType { get; set; }

        public bool German { get; set; }

        /// <summary>The traces cleaned; those that stayed begin with "! ".</summary>
        public List<string> Lines { get; set; } = new List<string>();

        [XmlIgnore]
        public bool HasBackup => !string.IsNullOrEmpty(BackupFile) && File.Exists(BackupFile);

        /// <summary>
        /// The protocols of the cleanings kept in a folder, the newest first.
        /// </summary>
        public static List<CleanProtocol> LoadAll(string folder)
        {
            if (!Directory.Exists(folder))
                return new List<CleanProtocol>();
            return Directory.GetFiles(folder, "*" + InfoExtension)
                .Select(SerializationHelper.XmlDeserializeFromFile<CleanProtocol>)
                .OrderByDescending(protocol => protocol.Time).ToList();
        }

        public void Save()
        {
            if (ProtocolsType == ProtocolsType.PDF || ProtocolsType == ProtocolsType.Both)
                PdfFile = Zip(BasePath + ".pdf", WritePdf);
            if (ProtocolsType == ProtocolsType.TXT || ProtocolsType == ProtocolsType.Both)
            {
                string text = Zip(BasePath + ".txt", path => File.WriteAllLines(path, Text()));
                PdfFile = PdfFile ?? text;
            }
            WriteInfo();
        }

        public void DeleteBackup()
        {
            if (HasBackup)
                File.Delete(BackupFile);
            BackupFile = null;
            HasUserDefinedPassword = false;
            WriteInfo();
        }

        public Restore Restore()
        {
            return new Restore(this);
        }

        public void OpenZippedProtocol()
        {
            OpenZippedProtocol(PdfFile);
        }

        /// <summary>
        /// Unpacks a zipped protocol into a temporary folder and opens it with its program.
        /// </summary>
        public static void OpenZippedProtocol(string zipFile)
        {
            string folder = Path.Combine(Path.GetTempPath(), "WashAndGo_" + Guid.NewGuid().ToString("N"));
            ZipFile.ExtractToDirectory(zipFile, folder);
            foreach (string file in Directory.GetFiles(folder))
                Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
        }

        private void WriteInfo()
        {
            File.WriteAllText(BasePath + InfoExtension, SerializationHelper.Serialize(this), System.Text.Encoding.Default);
        }

        private List<string> Text()
        {
            var text = new List<string>
            {
                German ? "WashAndGo - Reinigungsprotokoll" : "WashAndGo - cleaning protocol",
                Time.ToString("G"),
                string.Format(German ? "{0:N0} Spuren, {1:N2} MB" : "{0:N0} traces, {1:N2} MB", TracesCount, FileGarbageMegaBytes),
                string.Empty
            };
            text.AddRange(Lines);
            return text;
        }

        private void WritePdf(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            using (var document = new PdfDocument())
            {
                var font = new XFont("Arial", 10);
                XGraphics graphics = null;
                double y = 0;
                foreach (string line in Text())
                {
                    if (graphics == null || y > document.Pages[document.PageCount - 1].Height.Point - 40)
                    {
                        graphics?.Dispose();
                        graphics = XGraphics.FromPdfPage(document.AddPage());
                        y = 40;
                    }
                    graphics.DrawString(line, font, XBrushes.Black, 40, y);
                    y += 14;
                }
                graphics?.Dispose();
                document.Save(path);
            }
        }

        /// <summary>Writes the file, zips it beside itself and returns the zip; null when it can't.</summary>
        private static string Zip(string path, Action<string> write)
        {
            string zip = path + ".zip";
            try
            {
                write(path);
                if (File.Exists(zip))
                    File.Delete(zip);
                using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                    archive.CreateEntryFromFile(path, Path.GetFileName(path));
                return zip;
            }
            catch (Exception ex)
            {
                AbLog.Log.Error("Protocol not written: " + path, ex);
                return null;
            }
            finally
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
        }
    }
}
