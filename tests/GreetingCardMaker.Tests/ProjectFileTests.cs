using System.Web.Script.Serialization;
using GreetingCardMaker.Model;
using Xunit;

namespace GreetingCardMaker.Tests
{
    // Under Mono only the classes without WPF members load: the editor's hub C and the undo record OperatingProcess hold
    // WPF elements, and Settings reads AbstractApplication (an Application) in Load, Instance and Save, so the undo
    // stacks and the settings are compiled and joined, not run here.
    public class ProjectFileTests
    {
        [Fact]
        public void SavedProjectFileOpensIntoTheCardModel()
        {
            // A .hcard file as the editor writes it: the JavaScriptSerializer form of CanvasControl.
            const string hcard = "{\"Orientation\":\"Landscape\",\"CustomColor\":true,\"BackgroundColor\":\"Light\"," +
                "\"Background\":{\"BackgroundName\":\"ColorBackground\",\"Width\":560,\"Height\":400,\"Color\":\"#FFFFFFFF\"}," +
                "\"Shapes\":[{\"Name\":\"arrow1\",\"Width\":120,\"Height\":100,\"CanvasLeft\":50,\"CanvasTop\":60,\"Zindex\":2,\"Rotation\":45,\"Color\":\"#FF000000\"}]," +
                "\"TextFields\":[{\"Text\":\"Happy\\r\\nBirthday\",\"FontFamily\":\"Arial\",\"ForegroundColor\":\"#FF000000\",\"FontSize\":16,\"CanvasLeft\":10,\"CanvasTop\":20," +
                "\"TextAlignment\":\"Center\",\"FontWeight\":\"Bold\",\"TextDecoration\":\"Underline\",\"FontStyle\":\"Italic\",\"Zindex\":3}]," +
                "\"Images\":[{\"ImageBuffer\":\"iVBORw0KGgo=\",\"Width\":120,\"Height\":100,\"CanvasLeft\":5,\"CanvasTop\":6,\"Zindex\":1,\"Rotation\":0}]}";

            var card = new JavaScriptSerializer { MaxJsonLength = 500000000 }.Deserialize<CanvasControl>(hcard);

            Assert.Equal("Landscape", card.Orientation);
            Assert.True(card.CustomColor);
            Assert.Equal("Light", card.BackgroundColor);
            Assert.Equal(("ColorBackground", 560d, 400d, "#FFFFFFFF"), (card.Background.BackgroundName, card.Background.Width, card.Background.Height, card.Background.Color));
            Shape shape = Assert.Single(card.Shapes);
            Assert.Equal(("arrow1", 120d, 100d, 50d, 60d, 2, 45d, "#FF000000"), (shape.Name, shape.Width, shape.Height, shape.CanvasLeft, shape.CanvasTop, shape.Zindex, shape.Rotation, shape.Color));
            TextField text = Assert.Single(card.TextFields);
            Assert.Equal(("Happy\r\nBirthday", "Arial", "#FF000000", 16d, 10d, 20d, "Center", "Bold", "Underline", "Italic", 3),
                (text.Text, text.FontFamily, text.ForegroundColor, text.FontSize, text.CanvasLeft, text.CanvasTop, text.TextAlignment, text.FontWeight, text.TextDecoration, text.FontStyle, text.Zindex));
            Image image = Assert.Single(card.Images);
            Assert.Equal(("iVBORw0KGgo=", 120d, 100d, 5d, 6d, 1, 0d), (image.ImageBuffer, image.Width, image.Height, image.CanvasLeft, image.CanvasTop, image.Zindex, image.Rotation));
        }
    }
}
