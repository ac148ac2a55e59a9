/*
 * Holds a folder location as a Uri together with a flag marking it to be skipped.
 */
using System;

namespace Backup
{
    public class Folders
    {
        public bool Skip { get; set; }
        public Uri Path { get; set; }
    }
}
