/*
 * Builds tracking URLs for an item's detail page and buy action by filling query-string templates
 * with a promo tag. The promo tag comes from the installed version, falling back to the item's
 * StandardPromoTag. A null view model yields null. Any exception while building a link is logged,
 * and the untracked link is returned instead.
 */
using System;
using AbDefault;
using VelroRix.ViewModel.ViewModels;

namespace VelroRix.Helper
{
    internal class TrackableLinksHelper
    {
        /// <summary>
        /// Every {0} is the promo tag. The string starts with '?', so it is appended directly after
        /// DetailsLink.
        /// </summary>
        private const string DetailLinkTrackingParams = "?orderTags=in-app-ad-buy-aua-productsite&utm_source=update-agent&utm_medium=in-app-ad-{0}&utm_campaign=buy-ad-{0}&utm_content=buy-aua-productsite-{0}";

        /// <summary>
        /// {0} is the AppId and {1} is the promo tag, repeated across the utm parameters.
        /// </summary>
        private const string UpdateLink = "https://www.obrotia.example/?page=checkout&addOnce={0}&orderTags=in-app-ad-buy-aua-update&utm_source=update-agent&utm_medium=in-app-ad-{1}&utm_campaign=buy-ad-{1}&utm_content=buy-aua-update-nodiscount-{1}";
        private const string UpdateLinkWithDiscount = "https://www.obrotia.example/?page=offer&id={0}";
        /// <summary>
        /// Starts with '&amp;' because it is appended to DiscountBuyLink, which therefore carries
        /// its own query string.
        /// </summary>
        private const string UpdateLinkWithDiscountTrackingParams = "&orderTags=in-app-ad-buy-aua-update-discount&utm_source=update-agent&utm_medium=in-app-ad-{0}&utm_campaign=buy-ad-{0}&utm_content=buy-aua-update-discount-{0}";

        private const string CrossLink = "https://www.obrotia.example/?page=checkout&addOnce={0}&orderTags=in-app-ad-buy-aua-crosselling&utm_source=update-agent&utm_medium=in-app-ad-{1}&utm_campaign=buy-ad-{1}&utm_content=buy-aua-crosselling-nodiscount-{1}";
        private const string CrossLinkWithDiscount = "https://www.obrotia.example/?page=offer&id={0}";
        private const string CrossLinkWithDiscountTrackingParams = "&orderTags=in-app-ad-buy-aua-crosselling-discount&utm_source=update-agent&utm_medium=in-app-ad-{0}&utm_campaign=buy-ad-{0}&utm_content=buy-aua-crosselling-discount-{0}";
        public static string GetTrackableDetailLink(BaseItemViewModel baseItemViewModel)
        {
            if (baseItemViewModel == null)
                return null;

            try
            {
                var promoTag = GetPromoTag(baseItemViewModel);
                return baseItemViewModel.DetailsLink + string.Format(DetailLinkTrackingParams, promoTag);

            }
            catch (Exception e)
            {
                AbstractApplication.Log.Error("Could not generate trackable detail link", e);
                return baseItemViewModel.DetailsLink;
            }


        }

        public static string GetTrackableBuyLink(BaseItemViewModel baseItemViewModel)
        {
            if (baseItemViewModel == null)
                return null;

            try
            {
                var promoTag = GetPromoTag(baseItemViewModel);

                // The checks run in order and the first match wins. For example, an item with a
                // Coupon and a visible update icon still gets the cross-selling checkout link.
                if (baseItemViewModel.Coupon != null)
                {
                    return string.Format(CrossLink, baseItemViewModel.AppId, promoTag);
                }

                // The discount link needs both the visible discount icon and the BuyUpdates view.
                // Otherwise the item falls through to the plain update link if its update icon is
                // visible.
                if (baseItemViewModel.ShowDiscountIcon == System.Windows.Visibility.Visible && baseItemViewModel.ProgramView == Model.Items.ProgramView.BuyUpdates)
                {
                    return baseItemViewModel.DiscountBuyLink + string.Format(UpdateLinkWithDiscountTrackingParams, promoTag);
                }

                if (baseItemViewModel.ShowUpdateIcon == System.Windows.Visibility.Visible)
                {
                    return string.Format(UpdateLink, baseItemViewModel.AppId, promoTag);
                }

                // When no condition matches, the stored BuyLink is returned without tracking
                // parameters.
                return baseItemViewModel.BuyLink;
            }
            catch (Exception e)
            {
                AbstractApplication.Log.Error("Could not generate trackable buy link", e);
                // Returning the untracked link keeps the buy button usable when formatting or a
                // property getter throws.
                return baseItemViewModel.BuyLink;
            }


        }

        private static string GetPromoTag(BaseItemViewModel baseItemViewModel)
        {
            // Any missing link in the Program to InstalledVersionInfo chain yields null. A null,
            // empty or whitespace tag such as "  " then falls back to StandardPromoTag.
            var promoTag = baseItemViewModel.Program?.InstalledVersionInfo?.PromoTag;
            if (string.IsNullOrWhiteSpace(promoTag))
                promoTag = baseItemViewModel.StandardPromoTag;
            return promoTag;
        }
    }
}
