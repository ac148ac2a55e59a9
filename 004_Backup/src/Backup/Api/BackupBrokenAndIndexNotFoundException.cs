using System;

namespace Backup.Api
{
    public class BackupBrokenAndIndexNotFoundException : Exception
    {
        public BackupBrokenAndIndexNotFoundException(string filename) : base(filename)
        {
        }
    }
}
