using System.Windows;
using System.Windows.Media;

namespace GreetingCardMaker.Tools
{
    /// <summary>
    /// One entry of the undo and redo stacks: the kind of edit, the element it changed, and the state to go back to
    /// (position, angle, size, stacking order and the stacking partner, font, colours, text size, text styles, alignment).
    /// </summary>
    public class OperatingProcess
    {
        /// <summary>
        /// Callers give the values up to the last one that matters; the rest keep their defaults. The second style flag
        /// carries the entry's own style: italic for TextItalic, underline for TextUnderline.
        /// </summary>
        public OperatingProcess(int id, ProcessType description, FrameworkElement processedForm, double canvasLeft = 0, double canvasTop = 0,
            double angle = 0, double height = 0, double width = 0, int zindex = 0, FrameworkElement indexChangedItem = null,
            FontFamily fontFamily = null, string color = null, double sizeUp = 0, double sizeDown = 0, bool bold = false,
            bool italic = false, bool underline = false, int allignmentIndex = 0, string formColor = null, string backgroundColor = null)
        {
            ID = id;
            Description = description;
            ProcessedForm = processedForm;
            CanvasLeft = canvasLeft;
            CanvasTop = canvasTop;
            Angle = angle;
            Height = height;
            Width = width;
            Zindex = zindex;
            IndexChangedItem = indexChangedItem;
            _FontFamily = fontFamily;
            Color = color;
            SizeUp = sizeUp;
            SizeDown = sizeDown;
            Bold = bold;
            Italic = italic;
            Underline = italic || underline;
            AllignmentIndex = allignmentIndex;
            FormColor = formColor;
            BackgroundColor = backgroundColor;
        }

        public int ID { get; }
        public ProcessType Description { get; }
        public FrameworkElement ProcessedForm { get; }
        public double CanvasLeft { get; }
        public double CanvasTop { get; }
        public double Angle { get; }
        public double Height { get; }
        public double Width { get; }
        public int Zindex { get; }
        public FrameworkElement IndexChangedItem { get; }
        public FontFamily _FontFamily { get; }
        public string Color { get; }
        /// <summary>The font size to go back to.</summary>
        public double SizeUp { get; }
        public double SizeDown { get; }
        public bool Bold { get; }
        public bool Italic { get; }
        public bool Underline { get; }
        /// <summary>1 left, 2 centre, 3 right.</summary>
        public int AllignmentIndex { get; }
        public string FormColor { get; }
        public string BackgroundColor { get; }
    }
}
