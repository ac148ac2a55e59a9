/*
 * Turns a BrowserState into localized display text through G.Language for one-way bindings.
 * Converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using AbSettings;
using AntiBrowserSpyLibrary.BrowserMask;

namespace BrowserMask.Converters
{
	[ValueConversion (typeof(BrowserState), typeof(string))]
	public class BrowserStateToStringConverter : IValueConverter
	{
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null input, or a state outside the three handled cases, yields the empty string.
			string result = "";

			if (value == null) {
				return result;
			}

			switch ((BrowserState)value) {
			case BrowserState.BrowserActive:
				// Each language entry key matches the enum member name, and the looked-up text is
				// returned unchanged.
				result = G.Language.GetEntry ("BrowserActive");
				break;
			case BrowserState.BrowserNotActive:
				result = G.Language.GetEntry ("BrowserNotActive");
				break;
			case BrowserState.BrowserNotInstalled:
				result = G.Language.GetEntry ("BrowserNotInstalled");
				break;
			}

			return result;
		}

		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException ();
		}
	}
}
