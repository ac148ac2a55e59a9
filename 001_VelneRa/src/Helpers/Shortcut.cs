using System;
using System.IO;
using System.Text;

namespace VelneRa.Helpers
{
    /// <summary>
    /// Reads and writes Windows shortcut (.lnk) files in the Shell Link binary format: the target as
    /// a local path (LinkInfo), and the working directory and arguments (StringData).
    /// </summary>
    public class Shortcut
    {
        private const int HeaderSize = 0x4C;
        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        private const uint HasLinkTargetIdList = 0x01;
        private const uint HasLinkInfo = 0x02;
        private const uint HasName = 0x04;
        private const uint HasRelativePath = 0x08;
        private const uint HasWorkingDir = 0x10;
        private const uint HasArguments = 0x20;
        private const uint HasIconLocation = 0x40;
        private const uint IsUnicode = 0x80;

        private const uint VolumeIdAndLocalBasePath = 0x01;
        private const int LinkInfoHeaderSize = 0x24;
        private const int VolumeIdSize = 0x11;
        private const uint DriveFixed = 3;
        private const uint FileAttributeNormal = 0x80;
        private const uint ShowNormal = 1;

        public Shortcut()
        {
        }

        public Shortcut(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The target program.
        /// </summary>
        public string Path { get; set; }

        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }

        public void Load(string lnkPath)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(lnkPath)))
            {
                if (reader.ReadUInt32() != HeaderSize || new Guid(reader.ReadBytes(16)) != LinkClsid)
                {
                    throw new InvalidDataException(lnkPath + " is no shortcut");
                }
                uint flags = reader.ReadUInt32();
                reader.BaseStream.Position = HeaderSize;
                if ((flags & HasLinkTargetIdList) != 0)
                {
                    reader.BaseStream.Position += reader.ReadUInt16();
                }
                string relativePath = null;
                Path = null;
                if ((flags & HasLinkInfo) != 0)
                {
                    Path = ReadLinkInfo(reader);
                }
                bool unicode = (flags & IsUnicode) != 0;
                if ((flags & HasName) != 0) ReadString(reader, unicode);
                if ((flags & HasRelativePath) != 0) relativePath = ReadString(reader, unicode);
                WorkingDirectory = (flags & HasWorkingDir) != 0 ? ReadString(reader, unicode) : null;
                Arguments = (flags & HasArguments) != 0 ? ReadString(reader, unicode) : "";
                if (string.IsNullOrEmpty(Path) && relativePath != null)
                {
                    Path = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(lnkPath), relativePath));
                }
            }
        }

        public void Save(string lnkPath)
        {
            uint flags = HasLinkInfo | IsUnicode;
            if (!string.IsNullOrEmpty(WorkingDirectory)) flags |= HasWorkingDir;
            if (!string.IsNullOrEmpty(Arguments)) flags |= HasArguments;

            using (BinaryWriter writer = new BinaryWriter(File.Create(lnkPath)))
            {
                writer.Write((uint)HeaderSize);
                writer.Write(LinkClsid.ToByteArray());
                writer.Write(flags);
                writer.Write(FileAttributeNormal);
                writer.Write(new byte[24]); // creation, access and write times
                writer.Write(0u); // file size
                writer.Write(0); // icon index
                writer.Write(ShowNormal);
                writer.Write(new byte[12]); // hot key and reserved fields

                WriteLinkInfo(writer, Path ?? string.Empty);
                if ((flags & HasWorkingDir) != 0) WriteString(writer, WorkingDirectory);
                if ((flags & HasArguments) != 0) WriteString(writer, Arguments);
                writer.Write(0u); // terminal block
            }
        }

        /// <summary>
        /// The target's local path (LocalBasePath followed by CommonPathSuffix), preferring the
        /// Unicode forms when the LinkInfo has them.
        /// </summary>
        private static string ReadLinkInfo(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;
            uint size = reader.ReadUInt32();
            uint headerSize = reader.ReadUInt32();
            uint linkInfoFlags = reader.ReadUInt32();
            reader.ReadUInt32(); // VolumeID offset
            uint basePathOffset = reader.ReadUInt32();
            reader.ReadUInt32(); // CommonNetworkRelativeLink offset
            uint suffixOffset = reader.ReadUInt32();
            string path = null;
            if ((linkInfoFlags & VolumeIdAndLocalBasePath) != 0)
            {
                if (headerSize >= LinkInfoHeaderSize)
                {
                    uint basePathOffsetUnicode = reader.ReadUInt32();
                    uint suffixOffsetUnicode = reader.ReadUInt32();
                    path = ReadZeroTerminated(reader, start + basePathOffsetUnicode, true)
                        + ReadZeroTerminated(reader, start + suffixOffsetUnicode, true);
                }
                else
                {
                    path = ReadZeroTerminated(reader, start + basePathOffset, false)
                        + ReadZeroTerminated(reader, start + suffixOffset, false);
                }
            }
            reader.BaseStream.Position = start + size;
            return path;
        }

        private static void WriteLinkInfo(BinaryWriter writer, string path)
        {
            byte[] ansiPath = Encoding.Default.GetBytes(path + "\0");
            byte[] unicodePath = Encoding.Unicode.GetBytes(path + "\0");
            int volumeIdOffset = LinkInfoHeaderSize;
            int basePathOffset = volumeIdOffset + VolumeIdSize;
            int suffixOffset = basePathOffset + ansiPath.Length;
            int basePathOffsetUnicode = suffixOffset + 1;
            int suffixOffsetUnicode = basePathOffsetUnicode + unicodePath.Length;
            int size = suffixOffsetUnicode + 2;

            writer.Write(size);
            writer.Write(LinkInfoHeaderSize);
            writer.Write(VolumeIdAndLocalBasePath);
            writer.Write(volumeIdOffset);
            writer.Write(basePathOffset);
            writer.Write(0); // no network link
            writer.Write(suffixOffset);
            writer.Write(basePathOffsetUnicode);
            writer.Write(suffixOffsetUnicode);
            // VolumeID: size, drive type, serial number, label offset, empty label
            writer.Write(VolumeIdSize);
            writer.Write(DriveFixed);
            writer.Write(0u);
            writer.Write(0x10u);
            writer.Write((byte)0);
            writer.Write(ansiPath);
            writer.Write((byte)0); // empty ANSI suffix
            writer.Write(unicodePath);
            writer.Write((short)0); // empty Unicode suffix
        }

        private static string ReadZeroTerminated(BinaryReader reader, long position, bool unicode)
        {
            reader.BaseStream.Position = position;
            StringBuilder text = new StringBuilder();
            if (unicode)
            {
                for (char c = (char)reader.ReadUInt16(); c != '\0'; c = (char)reader.ReadUInt16()) text.Append(c);
                return text.ToString();
            }
            MemoryStream bytes = new MemoryStream();
            for (byte b = reader.ReadByte(); b != 0; b = reader.ReadByte()) bytes.WriteByte(b);
            return Encoding.Default.GetString(bytes.ToArray());
        }

        private static string ReadString(BinaryReader reader, bool unicode)
        {
            int count = reader.ReadUInt16();
            return unicode ? Encoding.Unicode.GetString(reader.ReadBytes(count * 2)) : Encoding.Default.GetString(reader.ReadBytes(count));
        }

        private static void WriteString(BinaryWriter writer, string text)
        {
            writer.Write((ushort)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }
    }
}
