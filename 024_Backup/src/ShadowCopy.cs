// Stand-in for a volume shadow copy (a Windows service): no snapshot is taken, files are read from the volume itself.
using System;

namespace Backup
{
    /// <summary>
    /// A snapshot of one volume, from which files that are in use can be read; GetPath gives a file's path in it.
    /// </summary>
    internal class ShadowCopy : IDisposable
    {
        public ShadowCopy(string volume)
        {
            Volume = volume;
        }

        public string Volume { get; private set; }

        public string GetPath(string file)
        {
            return file;
        }

        public void Dispose()
        {
        }
    }
}
