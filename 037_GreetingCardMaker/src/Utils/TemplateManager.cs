/*
 * Builds card elements on a Canvas: a background UserControl or colour rectangle, text boxes,
 * images and shapes. Text, image and shape items are wrapped in ContentControls that use the
 * editor window's designer-item template or style, then given Canvas Left/Top and a ZIndex before
 * being added as children. Resources and the IsWhiteBackground flag go through
 * EditorWindow.Handle, which must exist. AddBackground and AddShape log construction failures,
 * while the other methods let bad colour strings throw to the caller.
 */
using GreetingCardMaker.View.Windows;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using AbDefault;

namespace GreetingCardMaker.Utils
{
    public static class TemplateManager
    {
        /// <summary>
        /// Add background template shape to canvas
        /// </summary>
        /// <param name="TemplateName"></param>
        /// <param name="height"></param>
        /// <param name="width"></param>
        /// <param name="bgcolor"></param>
        /// <param name="canvas"></param>
        public static void AddBackground(string TemplateName, double height, double width, string bgcolor, Canvas canvas)
        {
            // The lookup sits outside the try, so its exceptions reach the caller. A null type
            // adds nothing and leaves IsWhiteBackground unchanged.
            Type TemplateType = C.FindBackgroundType(TemplateName);
            try
            {
                if (TemplateType != null)
                {
                    // The type needs a public parameterless constructor and must derive from
                    // UserControl; otherwise the failure is logged by the catch below.
                    UserControl form = (UserControl)Activator.CreateInstance(TemplateType);

                    form.Width = width;
                    form.Height = height;

                    // No Left, Top or ZIndex is set, so the background sits at the canvas origin
                    // with ZIndex 0.
                    canvas.Children.Add(form);

                    // This is an exact, case-sensitive match: only "Light" sets the
                    // white-background flag, and any other value clears it.
                    if (bgcolor.Equals("Light"))
                    {
                        EditorWindow.Handle.IsWhiteBackground = true;
                    }
                    else
                    {
                        EditorWindow.Handle.IsWhiteBackground = false;
                    }
                }
            }
            catch (Exception exc)
            {
                AbstractApplication.Log.Error($"Template Manager, Error while adding background {exc.Message}");
            }
        }

        /// <summary>
        /// Add color background
        /// </summary>
        /// <param name="height"></param>
        /// <param name="width"></param>
        /// <param name="color"></param>
        /// <param name="orient"></param>
        /// <param name="BGcolor"></param>
        /// <param name="canvas"></param>
        public static void AddColorBackground(double height, double width, String color, string orient,string BGcolor, Canvas canvas)
        {
            System.Windows.Shapes.Rectangle backgroundcolor = new System.Windows.Shapes.Rectangle();
            backgroundcolor.Width = width;
            backgroundcolor.Height = height;
            backgroundcolor.Name = "ColorBackground";
            // BrushConverter accepts named colours or hex strings such as "#FF336699". An
            // unparsable string throws, and nothing here catches it.
            backgroundcolor.Fill = new System.Windows.Media.BrushConverter().ConvertFromString(color) as SolidColorBrush;

            if (BGcolor.Equals("Light"))
            {
                EditorWindow.Handle.IsWhiteBackground = true;
            }
            else
            {
                EditorWindow.Handle.IsWhiteBackground = false;
            }

            ContentControl content = new ContentControl();

            content.Content = backgroundcolor;
            // ZIndex 0 keeps the colour layer beneath items given a higher z.
            System.Windows.Controls.Panel.SetZIndex(content, 0);

            // The wrapper gets no template or position, so it sits at the canvas origin.
            canvas.Children.Add(content);
        }

        /// <summary>
        /// Add text to canvas
        /// </summary>
        /// <param name="text"></param>
        /// <param name="color"></param>
        /// <param name="font"></param>
        /// <param name="size"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="z"></param>
        /// <param name="weight"></param>
        /// <param name="allignment"></param>
        /// <param name="fontstyle"></param>
        /// <param name="textdecoration"></param>
        /// <param name="canvas"></param>
        public static void AddText(string text, String color, string font, double size, double left, double top, int z, string weight, string allignment, string fontstyle, string textdecoration, Canvas canvas)
        {

            string fontkey = string.Empty;

            TextBox textbox = new TextBox();
            textbox.Text = text;

            ContentControl control;

            // Adding Font
            if (font.Contains("#"))
            {
                // A font containing '#' is treated as a Style resource key made of the text after
                // the last '#', so "Fonts/#Script" looks up "Script". If no such resource is
                // found, Style becomes null and the default look applies.
                fontkey = font.Substring(font.LastIndexOf('#') + 1);
                textbox.Style = EditorWindow.Handle.TryFindResource(fontkey) as System.Windows.Style;
            }
            else
            {
                System.Windows.Media.FontFamily fontfamily = new System.Windows.Media.FontFamily(font);
                textbox.FontFamily = fontfamily;
            }

            // Fonr Style Italic
            switch (fontstyle)
            {
                // A value not listed matches no case and leaves the TextBox default; the same
                // holds for the decoration, weight and alignment switches.
                case "Normal":
                    textbox.FontStyle = System.Windows.FontStyles.Normal;
                    break;
                case "Italic":
                    textbox.FontStyle = System.Windows.FontStyles.Italic;
                    break;
            }

            // Font Style Underline
            switch (textdecoration)
            {
                case "Normal":
                    textbox.TextDecorations = null;
                    break;
                case "Underline":
                    textbox.TextDecorations = System.Windows.TextDecorations.Underline;
                    break;
            }

            // Font Style Bold
            switch (weight)
            {
                case "Normal":
                    textbox.FontWeight = System.Windows.FontWeights.Normal;
                    break;
                case "Bold":
                    textbox.FontWeight = System.Windows.FontWeights.Bold;
                    break;
            }

            // Font Allignment
            switch (allignment)
            {
                case "Center":
                    textbox.TextAlignment = System.Windows.TextAlignment.Center;
                    break;
                case "Left":
                    textbox.TextAlignment = System.Windows.TextAlignment.Left;
                    break;
                case "Right":
                    textbox.TextAlignment = System.Windows.TextAlignment.Right;
                    break;
            }

            textbox.Margin = new System.Windows.Thickness(10);
            textbox.Background = System.Windows.Media.Brushes.Transparent;
            textbox.BorderBrush = System.Windows.Media.Brushes.Transparent;
            textbox.BorderThickness = new System.Windows.Thickness(0);
            // Lets Enter insert line breaks, so the card text can span several lines.
            textbox.AcceptsReturn = true;

            textbox.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString(color) as SolidColorBrush;
            textbox.FontSize = size;

            control = new System.Windows.Controls.ContentControl();
            // These 50-pixel minimums are the floor that ResizeThumb's Min caps hold to when the
            // item is shrunk.
            control.MinHeight = 50;
            control.MinWidth = 50;

            // Text items use a ControlTemplate, while images and shapes use the DesignerItemStyle
            // style. A missing resource leaves the property null.
            control.Template = EditorWindow.Handle.TryFindResource("DesignerItemTemplate") as ControlTemplate;
            control.Content = textbox;

            System.Windows.Controls.Canvas.SetLeft(control, left);
            System.Windows.Controls.Canvas.SetTop(control, top);
            System.Windows.Controls.Panel.SetZIndex(control, z);

            canvas.Children.Add(control);
        }

        /// <summary>
        /// Add image control
        /// </summary>
        /// <param name="image"></param>
        /// <param name="height"></param>
        /// <param name="width"></param>
        /// <param name="z"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="rotation"></param>
        /// <param name="canvas"></param>
        public static void AddImage(Image image, double height, double width, int z, double left, double top, double rotation, Canvas canvas)
        {
            Image copyImg = new Image();
            copyImg = image;

            // Turning off hit testing sends mouse input to the wrapping control rather than to the
            // image.
            copyImg.IsHitTestVisible = false;
            ContentControl control = new ContentControl();
            ContentControl contentIMG = new ContentControl();

            control.MinHeight = 50;
            control.MinWidth = 50;

            control.Height = height;
            control.Width = width;

            // Rotation is given in degrees and stored as a RotateTransform, the type MoveThumb and
            // ResizeThumb read back from RenderTransform.
            control.RenderTransform = new System.Windows.Media.RotateTransform(rotation);
            control.Style = EditorWindow.Handle.TryFindResource("DesignerItemStyle") as System.Windows.Style;
            contentIMG.Content = copyImg;
            control.Content = contentIMG;


            System.Windows.Controls.Canvas.SetLeft(control, left);
            System.Windows.Controls.Canvas.SetTop(control, top);
            System.Windows.Controls.Panel.SetZIndex(control, z);

            canvas.Children.Add(control);
        }

        /// <summary>
        /// Sets the position and stacking order, then appends the content to the canvas; AddShape
        /// ends with this step.
        /// </summary>
        public static void AddtoCanvas(ContentControl content, int z, double left, double top, Canvas canvas)
        {
            System.Windows.Controls.Canvas.SetLeft(content, left);
            System.Windows.Controls.Canvas.SetTop(content, top);
            System.Windows.Controls.Panel.SetZIndex(content, z);

            canvas.Children.Add(content);
        }

        public static void AddShape(string ShapeName, double height, double width, int z, double left, double top, double rotation, Canvas canvas,string color)
        {
            ContentControl control = new ContentControl();
            // Shapes under 50 in either dimension get a 10-pixel minimum on both axes, because a
            // minimum of 50 would override the saved size. A 30 by 80 shape would otherwise lay
            // out at 50 by 80.
            if (width < 50 || height < 50)
            {
                control.MinHeight = 10;
                control.MinWidth = 10;
            }
            else
            {
                control.MinHeight = 50;
                control.MinWidth = 50;
            }

            control.Height = height;
            control.Width = width;

            control.RenderTransform = new System.Windows.Media.RotateTransform(rotation);
            control.Style = EditorWindow.Handle.TryFindResource("DesignerItemStyle") as System.Windows.Style;

            // As in AddBackground, this lookup is outside the try, and a null type adds nothing.
            Type ShapeType = C.FindFormType(ShapeName);

            try
            {
                if (ShapeType != null)
                {
                    UserControl form = (UserControl)Activator.CreateInstance(ShapeType);
                    // Editable shapes get their colour through a property named Acolor, found by
                    // reflection. If the type has no such property, GetProperty returns null and
                    // the resulting exception goes to the outer catch.
                    if (C.IsEditableForm(ShapeType))
                    {
                        try
                        {

                            form.GetType().GetProperty("Acolor").SetValue(form, new System.Windows.Media.BrushConverter().ConvertFromString(color), null);
                        }
                        catch (Exception)
                        {
                            // Rethrows so the outer catch logs the failure; the shape is then not
                            // added.
                            throw;
                        }
                    }
                    form.IsHitTestVisible = false;

                    control.Content = form;
                    AddtoCanvas(control, z, left, top, canvas);
                }
            }
            catch (Exception exc)
            {
                AbstractApplication.Log.Error($"Template Manager, Error while adding shape {exc.Message}");
            }
        }  // End AddShape method
    }
}
