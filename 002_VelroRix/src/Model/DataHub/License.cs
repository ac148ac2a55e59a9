/*
 * Maps one owned license: product id and name, buy date, the date its update period ends, and
 * download details for that product.
 */
namespace VelroRix.Model.DataHub {
    using RestSharp.Deserializers;
    using System;

    public class License {

        [DeserializeAs(Name = "productId")] public int ProductId { get; set; }

        [DeserializeAs(Name = "productName")] public string ProductName { get; set; }

        [DeserializeAs(Name = "updatePeriodUntil")] public DateTime UpdatePeriodUntil { get; set; }

        [DeserializeAs(Name = "buyDate")] public DateTime BuyDate { get; set; }

        [DeserializeAs(Name = "customerDownloadInfo")] public CustomerDownloadInfo CustomerDownloadInfo { get; set; }

        /// <summary>
        /// Builds a label from name and id; for example, ProductName "Tool" and ProductId 42 give
        /// "Tool (42)".
        /// </summary>
        public override string ToString() {
            return ProductName + " (" + ProductId + ")";
        }
    }
}
