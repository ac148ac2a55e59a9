/*
 * Plain data holder for one decoded SMART attribute, filled field by field by SmartDataHelper from
 * the WMI byte records. All setters store values unchanged; only RawValue is computed.
 */
namespace TelriTec.Models.Hardware.SMART
{
    public class SmartAttribute
    {
        private byte id;
        private string hexId;
        private string name;
        private byte value;
        private byte rawValue1;
        private byte rawValue2;
        private byte threshold;
        private byte worst;
        private byte status;

        public byte Id
        {
            get { return id; }
            set { id = value; }
        }

        public string HexId
        {
            get { return hexId; }
            set { hexId = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public byte Value
        {
            get { return value; }
            // The field is named value, the same as the setter's implicit parameter, so this.value
            // is needed to assign the field.
            set { this.value = value; }
        }

        public byte RawValue1
        {
            get { return rawValue1; }
            set { rawValue1 = value; }
        }

        public byte RawValue2
        {
            get { return rawValue2; }
            set { rawValue2 = value; }
        }

        /// <summary>
        /// Joins the two raw bytes as decimal text with a space between them, so 12 and 0 give "12
        /// 0"; the property is read-only and is recomputed on each get.
        /// </summary>
        public string RawValue
        {
            get
            {
                string pos1 = RawValue1.ToString();
                string pos2 = RawValue2.ToString();
                return (pos1 + " " + pos2);
            }
        }

        public byte Threshold
        {
            get { return threshold; }
            set { threshold = value; }
        }

        public byte Worst
        {
            get { return worst; }
            set { worst = value; }
        }

        public byte Status
        {
            get { return status; }
            set { status = value; }
        }
    }
}
