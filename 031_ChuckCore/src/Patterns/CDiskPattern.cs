using System.Collections.Generic;
using System.Xml.Serialization;
using ChuckCore.CModel.Enums;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Enums;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Patterns
{
    /// <summary>
    /// The drives a directory pattern is searched on. DiskNames holds drive letters ("C") and the
    /// DiskNameType names SYSTEM_DRIVE and ALL_DISKS.
    /// </summary>
    public class CDiskPattern : CPattern
    {
        private CCategoryPattern _category;

        public CDiskPattern(string patternName, List<string> diskNames, CCategoryPattern category)
            : base(patternName, PatternType.DISK)
        {
            DiskNames = diskNames;
            Category = category;
        }

        public CDiskPattern() : base(PatternType.DISK)
        {
        }

        public List<string> DiskNames { get; set; } = new List<string>();

        public List<DiskDeviceType> DeviceTypes { get; set; } = new List<DiskDeviceType>();

        public ThreeStateBoolean Writable { get; set; } = ThreeStateBoolean.UNDEFINED;

        [XmlIgnore]
        public CCategoryPattern Category
        {
            get { return _category; }
            set
            {
                _category = value;
                CategoryId = value == null ? long.MinValue : value.Id;
            }
        }

        public long CategoryId { get; set; }

        public override void RemoveReferences(CPattern patternToBeRemoved)
        {
            if (patternToBeRemoved != null && patternToBeRemoved == _category)
                _category = null;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A device type a disk pattern accepts.</summary>
    public class DiskDeviceType
    {
        public DeviceTypes Device { get; set; }
    }
}
