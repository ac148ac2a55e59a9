using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GreetingCardMaker.Utils
{
    /// <summary>
    /// The editor's shared state: the undo and redo stacks and their running numbers, the editor's canvas, popups
    /// and selection, the mass export's fields, and the templates, backgrounds and shapes found by their names.
    /// </summary>
    public static class C
    {
        /// <summary>Number of the next entry pushed on OperatingProcessesStack (undo); ProcessID2 of the next on UndoneProcessesStack (redo).</summary>
        public static int ProcessID;
        public static int ProcessID2;
        public static Stack OperatingProcessesStack = new Stack();
        public static Stack UndoneProcessesStack = new Stack();

        public static DockPanel MainDockPanel;
        public static Canvas DrawingCanvas;
        public static Border TemplateShadowBorder;
        public static Popup TextPopup;
        public static Popup FigurePopup;
        public static Popup FigurePopupWithColorPicker;
        public static TextBox SelectedText;
        public static Control SelectedShape;
        public static DependencyObject SelectedElement;
        public static Control SelectedEditableForm;
        public static CardOrientation SelectedOrientation;
        public static ListView BirthdayList;

        /// <summary>The text on the card that takes each name of the mass export, the box the names are typed into and their list.</summary>
        public static TextBox NameField;
        public static TextBox NameTextBox;
        public static ListView NamesList;
        public static bool MassExportInProgress;

        public static string ProgramDefaultDirectory;

        /// <summary>Images restored from project files so far.</summary>
        public static int i;

        public static Type FindTemplateType(string name) => FindType("GreetingCardMaker.View.Templates", name);

        public static Type FindBackgroundType(string name) => FindType("GreetingCardMaker.Resources.TemplateResources.Backgrounds", name);

        /// <summary>
        /// The name is a shape's class name, or a thumbnail path that ends in it ("\Resources\...\Shapes\arrow1").
        /// </summary>
        public static Type FindFormType(string name) => FindType("GreetingCardMaker.Resources.TemplateResources.Forms", name?.Substring(name.LastIndexOf('\\') + 1));

        /// <summary>Forms whose colour can be changed expose it as a brush property named Acolor.</summary>
        public static bool IsEditableForm(Type type) => type.GetProperty("Acolor") != null;

        /// <summary>
        /// Whether the template (by its full type name) has a white background: its element named BackgoundTemplate is white.
        /// </summary>
        public static bool HasWhiteBackground(string templateTypeName)
        {
            Type template = Type.GetType(templateTypeName);
            var background = template == null ? null : ((FrameworkElement)Activator.CreateInstance(template)).FindName("BackgoundTemplate") as Control;
            return background?.Background is SolidColorBrush brush && brush.Color == Colors.White;
        }

        /// <summary>The start screen's help shows on the program's first start.</summary>
        public static bool ShowHelpPopups() => Model.Settings.Instance.StartupsCount <= 1;

        /// <summary>The image's picture as base64 PNG, the form project files keep images in.</summary>
        public static string imgToByteConverter(Image image)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)image.Source));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>The picture of a project file's image (base64); the stream stays open for the image's life.</summary>
        public static System.Drawing.Image StringToImage(string imageBuffer)
        {
            return System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String(imageBuffer)));
        }

        private static Type FindType(string nameSpace, string name)
        {
            return typeof(C).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && t.Namespace != null && t.Namespace.StartsWith(nameSpace));
        }
    }
}
