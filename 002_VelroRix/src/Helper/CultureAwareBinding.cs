/*
 * A WPF Binding that converts values with the current culture captured at construction.
 */
using System.Globalization;
using System.Windows.Data;

namespace VelroRix.Helper
{
    public class CultureAwareBinding : Binding
    {
        public CultureAwareBinding()
        {
            ConverterCulture = CultureInfo.CurrentCulture;
        }
    }
}
