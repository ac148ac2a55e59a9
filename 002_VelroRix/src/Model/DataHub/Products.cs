/*
 * Defines the nested JSON shapes that a Product holds, each bound by key name through
 * DeserializeAs. Images come in layers: a BoxShot or ScreenShot holds several ImageSize entries,
 * each with a URL and a FileInfo giving content type, size and pixel dimensions. DiscountPriceInfo
 * repeats the price and link shapes for a discounted offer.
 */
namespace VelroRix.Model.DataHub {
    using RestSharp.Deserializers;
    public class FileInfo {

        [DeserializeAs(Name = "contentType")] public string ContentType { get; set; }

        [DeserializeAs(Name = "size")] public int Size { get; set; }

        [DeserializeAs(Name = "width")] public int Width { get; set; }

        [DeserializeAs(Name = "height")] public int Height { get; set; }

    }

    /// <summary>
    /// One rendition of an image; SizeType names the rendition, and Url and FileInfo describe that
    /// one file.
    /// </summary>
    public class ImageSize {

        [DeserializeAs(Name = "sizeType")] public string SizeType { get; set; }

        [DeserializeAs(Name = "url")] public string Url { get; set; }

        [DeserializeAs(Name = "fileInfo")] public FileInfo FileInfo { get; set; }

    }

    /// <summary>
    /// Same fields as ScreenShot, including the publishData key as spelled; Product keeps the two
    /// in separate lists.
    /// </summary>
    public class BoxShot {

        [DeserializeAs(Name = "hash")] public string Hash { get; set; }

        [DeserializeAs(Name = "langCode")] public string LangCode { get; set; }

        [DeserializeAs(Name = "publishData")] public System.DateTime PublishData { get; set; }

        [DeserializeAs(Name = "imageSizes")] public System.Collections.Generic.List<ImageSize> ImageSizes { get; set; }

    }

    public class ScreenShot {

        [DeserializeAs(Name = "hash")] public string Hash { get; set; }

        [DeserializeAs(Name = "langCode")] public string LangCode { get; set; }

        [DeserializeAs(Name = "publishData")] public System.DateTime PublishData { get; set; }

        [DeserializeAs(Name = "imageSizes")] public System.Collections.Generic.List<ImageSize> ImageSizes { get; set; }

    }

    public class Link {

        [DeserializeAs(Name = "langCode")] public string LangCode { get; set; }

        [DeserializeAs(Name = "url")] public string Url { get; set; }

    }

    /// <summary>
    /// Amounts per currency under the keys EUR, USD and CHF, shared by Product and
    /// DiscountPriceInfo.
    /// </summary>
    public class PriceInfo {

        [DeserializeAs(Name = "EUR")] public double EUR { get; set; }

        [DeserializeAs(Name = "USD")] public double USD { get; set; }

        [DeserializeAs(Name = "CHF")] public double CHF { get; set; }

    }

    /// <summary>
    /// Same version fields as CustomerDownloadInfo; Product lists one of these for each program
    /// version it offers.
    /// </summary>
    public class ProgramVersion {

        [DeserializeAs(Name = "major")] public string Major { get; set; }

        [DeserializeAs(Name = "version")] public string Version { get; set; }

        [DeserializeAs(Name = "publishDate")] public System.DateTime PublishDate { get; set; }

        /// <summary>
        /// Derived on each read from Major and Version through the same helper that
        /// CustomerDownloadInfo uses.
        /// </summary>
        public string DisplayVersion => VersionInfo.GetDisplayVersion(Major, Version);
    }

    public class CategoryName {

        [DeserializeAs(Name = "langCode")] public string LangCode { get; set; }

        [DeserializeAs(Name = "name")] public string Name { get; set; }

    }

    /// <summary>
    /// Type holds the category kind, and Names gives its label per language code.
    /// </summary>
    public class CategoryInfo {

        [DeserializeAs(Name = "type")] public string Type { get; set; }

        [DeserializeAs(Name = "names")] public System.Collections.Generic.List<CategoryName> Names { get; set; }

    }

    /// <summary>
    /// A discounted offer: months on market, buy type and the discount as a whole percent, with its
    /// own prices and buy links kept apart from the Product's base PriceInfo and BuyLinks.
    /// </summary>
    public class DiscountPriceInfo {

        [DeserializeAs(Name = "monthsOnMarket")] public int MonthsOnMarket { get; set; }

        [DeserializeAs(Name = "buyType")] public string BuyType { get; set; }

        [DeserializeAs(Name = "discountInPercentage")] public int DiscountInPercentage { get; set; }

        [DeserializeAs(Name = "priceInfo")] public PriceInfo PriceInfo { get; set; }

        [DeserializeAs(Name = "buyLinks")] public System.Collections.Generic.List<Link> BuyLinks { get; set; }

    }
}
