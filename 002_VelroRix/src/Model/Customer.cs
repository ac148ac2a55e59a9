/*
 * Maps an XML document rooted at "root" to a customer record with a combined name and a text form.
 */
using System.Xml.Serialization;

// ReSharper disable InconsistentNaming

namespace VelroRix.Model {
    [XmlRoot("root")]
    public class Customer {
        [XmlElement("token")] public string UserToken { get; set; }

        [XmlElement("cid")] public string CustomerId { get; set; }

        [XmlElement("fn")] public string FirstName { get; set; }

        [XmlElement("ln")] public string LastName { get; set; }

        /// <summary>
        /// A missing part leaves the space in place: FirstName "Ann" with a null LastName gives
        /// "Ann ".
        /// </summary>
        public string FullName => this.FirstName + " " + this.LastName;

        public override string ToString() {
            return "Customer - FullName: " + this.FullName + ", CustomerId: " +
                   this.CustomerId;
        }
    }
}
