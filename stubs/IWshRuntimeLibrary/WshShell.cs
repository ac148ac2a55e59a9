// Stand-in for the Windows Script Host object model (COM, wshom.ocx): opens a shortcut (.lnk) file and reads or rewrites its command-line arguments, in managed code.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string Arguments { get; set; }

        void Save();
    }

    public class WshShell
    {
        /// <summary>
        /// The shortcut at the path; one that doesn't exist yet has no arguments.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    /// <summary>
    /// A shell link file (header of 76 bytes with the link flags at 20, the optional item id list and link info,
    /// then the counted strings name, relative path, working directory, arguments, icon location).
    /// </summary>
    internal class WshShortcut : IWshShortcut
    {
        private const int FlagsOffset = 20;
        private const int HasArguments = 0x20;
        private const int IsUnicode = 0x80;
        private readonly byte[] _data;
        private readonly int _argumentsAt;
        private readonly int _argumentsLength;

        public WshShortcut(string fullName)
        {
            FullName = fullName;
            Arguments = string.Empty;
            if (!File.Exists(fullName))
            {
                return;
            }
            _data = File.ReadAllBytes(fullName);
            int flags = BitConverter.ToInt32(_data, FlagsOffset);
            int position = BitConverter.ToInt32(_data, 0);
            if ((flags & 0x1) != 0)
            {
                position += 2 + BitConverter.ToUInt16(_data, position);
            }
            if ((flags & 0x2) != 0)
            {
                position += BitConverter.ToInt32(_data, position);
            }
            foreach (int flag in new[] { 0x4, 0x8, 0x10 })
            {
                if ((flags & flag) != 0)
                {
                    position += 2 + BitConverter.ToUInt16(_data, position) * CharSize(flags);
                }
            }
            _argumentsAt = position;
            if ((flags & HasArguments) != 0)
            {
                _argumentsLength = 2 + BitConverter.ToUInt16(_data, position) * CharSize(flags);
                Arguments = Encoding(flags).GetString(_data, position + 2, _argumentsLength - 2);
            }
        }

        public string FullName { get; }

        public string Arguments { get; set; }

        /// <summary>
        /// Writes the shortcut back with the arguments as they are now.
        /// </summary>
        public void Save()
        {
            int flags = BitConverter.ToInt32(_data, FlagsOffset);
            byte[] text = Encoding(flags).GetBytes(Arguments ?? string.Empty);
            flags = text.Length > 0 ? flags | HasArguments : flags & ~HasArguments;
            using (var stream = new MemoryStream())
            {
                stream.Write(_data, 0, _argumentsAt);
                if (text.Length > 0)
                {
                    stream.Write(BitConverter.GetBytes((ushort)(text.Length / CharSize(flags))), 0, 2);
                    stream.Write(text, 0, text.Length);
                }
                stream.Write(_data, _argumentsAt + _argumentsLength, _data.Length - _argumentsAt - _argumentsLength);
                byte[] result = stream.ToArray();
                BitConverter.GetBytes(flags).CopyTo(result, FlagsOffset);
                File.WriteAllBytes(FullName, result);
            }
        }

        private static int CharSize(int flags) => (flags & IsUnicode) != 0 ? 2 : 1;

        private static Encoding Encoding(int flags) => (flags & IsUnicode) != 0 ? System.Text.Encoding.Unicode : System.Text.Encoding.Default;
    }
}
