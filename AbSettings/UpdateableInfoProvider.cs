using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace AbSettings
{
    /// <summary>
    /// The version of the program's updateable information, read from the info.plist beside the program
    /// (&lt;key&gt;InfoVersion&lt;/key&gt;&lt;integer&gt;n&lt;/integer&gt;); -1 when there is none.
    /// </summary>
    public class UpdateableInfoProvider
    {
        public UpdateableInfoProvider(string file)
        {
            InfoVersion = -1;
            if (!File.Exists(file))
            {
                return;
            }
            XElement key = XDocument.Load(file).Descendants("key").FirstOrDefault(k => k.Value == "InfoVersion");
            int version;
            if (key?.ElementsAfterSelf().FirstOrDefault() is XElement value && int.TryParse(value.Value, out version))
            {
                InfoVersion = version;
            }
        }

        public int InfoVersion { get; }
    }
}
