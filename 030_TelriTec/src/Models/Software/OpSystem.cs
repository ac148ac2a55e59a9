/*
 * Holds operating system details: name, architecture, version and build, manufacturer, memory and
 * paging figures, key directories, current user, time zone and locale. Every string setter stores
 * null as an empty string, so string getters return null only before the first assignment. The
 * memory figures are 64-bit unsigned values stored exactly as given. They get no unit conversion
 * and no check that free amounts stay below totals. Sequential layout fixes field order for
 * marshalling.
 */
using System;
using System.Runtime.InteropServices;

namespace TelriTec.Models.Software
{
    [StructLayout(LayoutKind.Sequential)]
    public class OpSystem
    {
        private string _caption;
        private string _architecture;
        private string _version;
        private string _buildNumber;
        private string _manufacturer;
        private UInt64 _freememory;
        private UInt64 _freeSpaceInPagingFiles;
        /// <summary>
        /// Size of unmapped virtual memory, in kilobytes. 
        /// This value depends on the number of processes, 
        /// device drivers, or memory-mapped files currently running or loaded.
        /// </summary>
        private UInt64 _freeVirtualMemory;
        /// <summary>
        /// System drive
        /// </summary>
        private string _windowsDirectory;
        /// <summary>
        /// System32/SysWOW64 directory
        /// </summary>
        private string _systemDirectory;
        private string _currentUser;
        private string _timeZone;
        private string _locale;
        /// <summary>
        /// Backs TotalVisibleMemorySize; like the other memory values it is stored unchanged, so
        /// its unit is whatever the assigning code supplies.
        /// </summary>
        private UInt64 totalVisibleMemorySize;

        public string Caption
        {
            get { return _caption; }
            set
            {
                // Null becomes an empty string; the remaining string setters in this class repeat
                // this rule.
                if (value != null)
                {
                    _caption = value;
                }
                else
                {
                    _caption = "";
                }
            }
        }

        public string Architecture
        {
            get { return _architecture; }
            set
            {
                if (value != null)
                {
                    _architecture = value;
                }
                else
                {
                    _architecture = "";
                }
            }
        }

        // Windows NT => NT kernel version
        public string Version
        {
            // Stored verbatim as text, with no parsing into a Version object, so any comparison on
            // it is a string comparison.
            get { return _version; }
            set
            {
                if (value != null)
                {
                    _version = value;
                }
                else
                {
                    _version = "";
                }
            }
        }

        public string BuildNumber
        {
            // Kept as text, so an ordinal sort puts "9" after "10"; compare build numbers
            // numerically only after parsing them.
            get { return _buildNumber; }
            set
            {
                if (value != null)
                {
                    _buildNumber = value;
                }
                else
                {
                    _buildNumber = "";
                }
            }
        }

        // microsoft
        public string Manufacturer
        {
            get { return _manufacturer; }
            set
            {
                if (value != null)
                {
                    _manufacturer = value;
                }
                else
                {
                    _manufacturer = "";
                }
            }
        }

        /// <summary>
        /// Total amount of physical memory available in kilobytes, that can be used by Windows directly.
        /// </summary>
        public UInt64 FreeMemory
        {
            get { return _freememory; }
            set { _freememory = value; }
        }

        /// <summary>
        /// Number of kilobytes that can be mapped into the memory 
        /// space of a process before the paging file becomes full.
        /// </summary>
        public UInt64 FreeSpaceInPagingFiles
        {
            get { return _freeSpaceInPagingFiles; }
            set { _freeSpaceInPagingFiles = value; }
        }

        /// <summary>
        /// Stored unchanged like the other paging and memory figures; nothing here relates it to
        /// FreeSpaceInPagingFiles.
        /// </summary>
        public UInt64 FreeVirtualMemory
        {
            get { return _freeVirtualMemory; }
            set { _freeVirtualMemory = value; }
        }

        public string WindowsDirectory
        {
            get { return _windowsDirectory; }
            set
            {
                if (value != null)
                {
                    _windowsDirectory = value;
                }
                else
                {
                    _windowsDirectory = "";
                }
            }
        }

        public string SystemDirectory
        {
            get { return _systemDirectory; }
            set
            {
                if (value != null)
                {
                    _systemDirectory = value;
                }
                else
                {
                    _systemDirectory = "";
                }
            }
        }
        
        // SystemName\Username
        public string CurrentUser
        {
            get { return _currentUser; }
            set
            {
                if (value != null)
                {
                    _currentUser = value;
                }
                else
                {
                    _currentUser = "";
                }
            }
        }

        public string TimeZone
        {
            get { return _timeZone; }
            set
            {
                if (value != null)
                {
                    _timeZone = value;
                }
                else
                {
                    _timeZone = "";
                }
            }
        }

        public string Locale
        {
            get { return _locale; }
            set
            {
                if (value != null)
                {
                    _locale = value;
                }
                else
                {
                    _locale = "";
                }
            }
        }

        /// <summary>
        /// Declared as ulong, the same type as the UInt64 fields, so values move between them
        /// without casts.
        /// </summary>
        public ulong TotalVisibleMemorySize
        {
            get { return totalVisibleMemorySize; }
            set { totalVisibleMemorySize = value; }
        }
    }
}
