/*
 * Plain data classes that describe a whole card: a CanvasControl holds the orientation, background
 * settings and three lists of placed items (shapes, text fields and images). Each item records its
 * size or font, its left and top offsets on the canvas and a Zindex for stacking order. Colors,
 * orientation and font settings are kept as strings rather than WPF types. Thumbnail stands apart
 * and holds only a list of URI strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GreetingCardMaker.Model
{
    public class Background
    {
        [DataMember]
        public string BackgroundName { get; set; }


        [DataMember]
        public double Width { get; set; }

        [DataMember]
        public double Height { get; set; }

        [DataMember]
        public string Color { get; set; }
    }

    public class CanvasControl
    {
        [DataMember]
        public string Orientation { get; set; }

        /// <summary>
        /// Stored independently of BackgroundColor and Background.Color; this class enforces no
        /// link between them.
        /// </summary>
        [DataMember]
        public bool CustomColor { get; set; }

        [DataMember]
        public string BackgroundColor { get; set; }

        [DataMember]
        public Background Background { get; set; }

        /// <summary>
        /// The item lists are not created by a constructor, so they stay null until assigned.
        /// </summary>
        [DataMember]
        public List<Shape> Shapes { get; set; }

        [DataMember]
        public List<TextField> TextFields { get; set; }

        [DataMember]
        public List<Image> Images { get; set; }
    }

    public class Image
    {
        /// <summary>
        /// Image content is carried as one string rather than a byte array.
        /// </summary>
        [DataMember]
        public string ImageBuffer { get; set; }

        [DataMember]
        public double Width { get; set; }

        [DataMember]
        public double Height { get; set; }


        [DataMember]
        public double CanvasLeft { get; set; }

        [DataMember]
        public double CanvasTop { get; set; }

        /// <summary>
        /// Zindex appears on all three item kinds, so items from different lists can be ordered
        /// against one another.
        /// </summary>
        [DataMember]
        public int Zindex { get; set; }

        [DataMember]
        public double Rotation { get; set; }

    }

    public class Shape
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public double Width { get; set; }

        [DataMember]
        public double Height { get; set; }


        [DataMember]
        public double CanvasLeft { get; set; }

        [DataMember]
        public double CanvasTop { get; set; }

        [DataMember]
        public int Zindex { get; set; }

        [DataMember]
        public double Rotation { get; set; }


        [DataMember]
        public string Color { get; set; }
    }


    public class TextField
    {
        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public string FontFamily { get; set; }

        [DataMember]
        public string ForegroundColor { get; set; }


        [DataMember]
        public double FontSize { get; set; }

        [DataMember]
        public double CanvasLeft { get; set; }

        [DataMember]
        public double CanvasTop { get; set; }

        [DataMember]
        public string TextAlignment { get; set; }

        [DataMember]
        public string FontWeight { get; set; }

        [DataMember]
        public string TextDecoration { get; set; }

        [DataMember]
        public string FontStyle { get; set; }

        [DataMember]
        public int Zindex { get; set; }
    }

    public class Thumbnail
    {
        public List<string> ThumbnailsUri { get; set; }
    }
}
