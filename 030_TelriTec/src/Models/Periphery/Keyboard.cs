/*
 * Plain holder for one keyboard's description and caption. Its setters store values unchanged,
 * null included, and sequential layout fixes field order for marshalling.
 */
using System.Runtime.InteropServices;

namespace TelriTec.Models.Periphery
{
    [StructLayout(LayoutKind.Sequential)]
    public class Keyboard
    {
        private string _description;
        private string _caption;

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }
    }
}
