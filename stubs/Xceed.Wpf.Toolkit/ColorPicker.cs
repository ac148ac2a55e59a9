// Stand-in for Xceed's ColorPicker (the toolkit is not served): a drop-down of the named colours plus the colours set from code.
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Choosing an entry sets SelectedColor; setting SelectedColor selects its entry, adding one for a colour that has no name.
    /// </summary>
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(nameof(SelectedColor), typeof(Color),
            typeof(ColorPicker), new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ColorPicker)d).Select((Color)e.NewValue)));

        public ColorPicker()
        {
            foreach (PropertyInfo named in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Items.Add(CreateItem((Color)named.GetValue(null), named.Name));
            }
            Select(SelectedColor);
        }

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is ComboBoxItem item)
            {
                SelectedColor = (Color)item.Tag;
            }
        }

        private void Select(Color color)
        {
            ComboBoxItem item = Items.OfType<ComboBoxItem>().FirstOrDefault(i => (Color)i.Tag == color);
            if (item == null)
            {
                item = CreateItem(color, color.ToString());
                Items.Insert(0, item);
            }
            SelectedItem = item;
        }

        private static ComboBoxItem CreateItem(Color color, string name)
        {
            var swatch = new Rectangle { Width = 14, Height = 14, Margin = new Thickness(0, 0, 4, 0), Fill = new SolidColorBrush(color), Stroke = Brushes.Gray };
            var content = new StackPanel { Orientation = Orientation.Horizontal };
            content.Children.Add(swatch);
            content.Children.Add(new TextBlock { Text = name });
            return new ComboBoxItem { Content = content, Tag = color };
        }
    }
}
