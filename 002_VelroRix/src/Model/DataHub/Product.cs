/*
 * Maps a catalog entry from JSON: names and links per language code, box and screen images, base
 * and discounted prices, category, available program versions and a physical-product flag. Several
 * nested lists carry a LangCode, so one product can hold an entry for each language.
 */
namespace VelroRix.Model.DataHub {
    using RestSharp.Deserializers;
    using System.Collections.Generic;

    public class Product {

        [DeserializeAs(Name = "productId")] public int ProductId { get; set; }

        [DeserializeAs(Name = "productNames")] public List<ProductName> ProductNames { get; set; }

        [DeserializeAs(Name = "boxShots")] public List<BoxShot> BoxShots { get; set; }

        [DeserializeAs(Name = "screenShots")] public List<ScreenShot> ScreenShots { get; set; }

        [DeserializeAs(Name = "standardPromoTag")] public string StandardPromoTag { get; set; }

        [DeserializeAs(Name = "buyLinks")] public List<Link> BuyLinks { get; set; }

        [DeserializeAs(Name = "priceInfo")] public PriceInfo PriceInfo { get; set; }

        [DeserializeAs(Name = "physicalProduct")] public bool PhysicalProduct { get; set; }

        [DeserializeAs(Name = "programVersions")] public List<ProgramVersion> ProgramVersions { get; set; }

        [DeserializeAs(Name = "categoryInfo")] public CategoryInfo CategoryInfo { get; set; }

        [DeserializeAs(Name = "discountPriceInfo")] public DiscountPriceInfo DiscountPriceInfo { get; set; }

        [DeserializeAs(Name = "productDetailLinks")] public List<Link> ProductDetailLinks { get; set; }

        /// <summary>
        /// Uses the first ProductNames entry whatever its language, so it needs a non-empty list;
        /// for example, name "Tool" and id 7 give "Tool (7)".
        /// </summary>
        public override string ToString() {
            return ProductNames[0].Name + " (" + ProductId + ")";
        }
    }
}
