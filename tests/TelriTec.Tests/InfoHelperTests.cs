using System;
using System.Globalization;
using System.Threading;
using TelriTec.Helper;
using Xunit;

// WMI (System.Management) doesn't run under Mono: only the pure conversions the models use are tested here.
public class InfoHelperTests
{
    [Fact]
    public void InchesAndWmiDatesAreConverted()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            Assert.Equal(38.1, InfoHelper.convertInchToCm(15), 6);
            Assert.Equal("01/31/2024", InfoHelper.convertWMIDateTimeFormat("20240131235959.000000+060"));
            Assert.Throws<FormatException>(() => InfoHelper.convertWMIDateTimeFormat("20240131235959.000000+0x0"));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
