/*
 * Abstract base that gives peripheral models a caption and a manufacturer; Monitor derives from
 * it, and both setters store values unchanged, null included.
 */
namespace TelriTec.Models.Periphery
{
    public abstract class Periphery
    {
        private string _caption;
        private string _manufacturer;

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public string Manufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; }
        }
    }
}
