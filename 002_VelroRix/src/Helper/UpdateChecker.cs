/*
 * Builds form fields describing an installed program and posts them to a per-program update
 * endpoint, returning the response text. The constructor fills Data and ApiUrl from the Program,
 * and CallForXml sends them.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using AbApi.Helper;
using AbApi.Models;
using AbDefault;
using VelroRix.Model.Items;

namespace VelroRix.Helper
{
    class UpdateChecker
    {
        private const String AbApiUrl = "https://api.updates.example/api/";

        public String ApiUrl { get; set; }

        public Boolean ProxyOff { get; set; }

        public String Response { get; set; }

        public NewMajorVersionDefinedBy UpdateVersionDefinedBy = NewMajorVersionDefinedBy.Latestversion;
        public NameValueCollection Data = new NameValueCollection();

        public UpdateChecker(Program program)
        {
            // The endpoint path uses the program's internal name in lower case.
            ApiUrl = AbApiUrl + program.InternalName.ToLower() + "/api.php";
            Data.Add("appname", program.InternalName);
            Data.Add("appversion", program.InstalledVersionInfo.Version.ToString(CultureInfo.InvariantCulture));
            Data.Add("licensetype", program.InstalledVersionInfo.License.ToString().ToUpper());
            if (program.InstallDate != null)
            {
                DateTime v = program.InstallDate.Value;
                TimeSpan span = DateTime.Now - v;
                // The "%d" format gives whole elapsed days only, so 3 days and 20 hours becomes
                // "3".
                Data.Add("installtimespan", span.ToString("%d"));
            }
            else
            {
                Data.Add("installtimespan", "0");
            }

            // The affiliate field is sent only when a promo tag is present.
            if (!String.IsNullOrEmpty(program.InstalledVersionInfo.PromoTag))
            {
                Data.Add("affiliate", program.InstalledVersionInfo.PromoTag);
            }
        }

        public async Task<String> CallForXml()
        {
            try
            {
                using (WebClientGzip wb = new WebClientGzip())
                {
                    // A null proxy makes the request bypass any configured proxy.
                    if (ProxyOff)
                        wb.Proxy = null;

                    // The response is decoded as ASCII. A WebException gives null with a warning;
                    // other exceptions propagate.
                    byte[] responseArray = await wb.UploadValuesTaskAsync(new Uri(ApiUrl), "POST", Data);

                    return Encoding.ASCII.GetString(responseArray);
                }
            }
            catch (WebException)
            {
                AbstractApplication.Log.Warn("Could not reach " + ApiUrl + " for program " + Data["appname"]);
                return null;
            }
        }
    }
}
