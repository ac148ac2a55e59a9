// Stand-in for the MP3 encoder (no served package encodes MP3): it decodes and encodes nothing; it copies the
// recorded stream, which the stations send as MP3 already, and reports its progress.
using System;
using System.IO;

namespace Talteto.Converter.Mp3
{
    internal static class Mp3Encoder
    {
        public static void Encode(string source, string target, string bitrate, Action<double> progress)
        {
            using (var input = File.OpenRead(source))
            using (var output = File.Create(target))
            {
                var buffer = new byte[64 * 1024];
                long done = 0;
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    done += read;
                    progress?.Invoke(input.Length == 0 ? 100 : done * 100.0 / input.Length);
                }
            }
        }
    }
}
