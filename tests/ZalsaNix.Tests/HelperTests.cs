using System;
using System.IO;
using System.Threading.Tasks;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using Xunit;
using ZalsaNix;

// ZalsaNix.File holds a WPF Thickness and can't load under Mono, so the report itself is built on Windows only;
// the text wrapping its pages rest on runs here, with DejaVu Sans (fonts-dejavu-core) standing in for every font.
public class HelperTests
{
    private class DejaVuResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) =>
            new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");

        public byte[] GetFont(string faceName) => System.IO.File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/" + faceName + ".ttf");
    }

    [Fact]
    public void LongTextIsWrappedIntoRowsThatFitTheWidth()
    {
        if (GlobalFontSettings.FontResolver == null)
        {
            GlobalFontSettings.FontResolver = new DejaVuResolver();
        }
        XGraphics measure = XGraphics.CreateMeasureContext(new XSize(595, 842), XGraphicsUnit.Point, XPageDirection.Downwards);
        var font = new XFont("Arial", 12);
        string text = "The quick brown fox jumps over the lazy dog, again and again, until the row is full and wraps.";

        string[] rows = Helper.GetMeasureString(text, 150, font, measure);

        Assert.True(rows.Length > 2);
        Assert.Equal(text, string.Concat(rows));
        Assert.All(rows, r => Assert.True(measure.MeasureString(r, font).Width <= 150));
        Assert.True(measure.MeasureString(rows[0] + rows[1][0], font).Width > 150);
    }

    [Fact]
    public void TextOnARowNarrowerThanOneCharacterIsSplitIntoSingleCharacters()
    {
        if (GlobalFontSettings.FontResolver == null)
        {
            GlobalFontSettings.FontResolver = new DejaVuResolver();
        }
        XGraphics measure = XGraphics.CreateMeasureContext(new XSize(595, 842), XGraphicsUnit.Point, XPageDirection.Downwards);
        var font = new XFont("Arial", 12);

        var rows = Task.Run(() => Helper.GetMeasureString("Wide", 1, font, measure));

        Assert.True(rows.Wait(TimeSpan.FromSeconds(10)));
        Assert.Equal(new[] { "W", "i", "d", "e" }, rows.Result);
    }
}
