/*
 * Picks which input control an adjustment entry shows. The binding passes the control's name as
 * the parameter, and the converter returns Visible only when the entry's InteractionBehaviour
 * matches that name, otherwise Collapsed. Conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using AdjustmentsManager.Model.Entries;

namespace PCFresh.ViewModel.Converter.AdjustmentConverter
{
    public class ControlVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Types are compared exactly with GetType, so a subclass of any of the three entry
            // types falls through to Collapsed.
            if (value.GetType() == typeof(AdjustmentSimpleEntry))
            {
                // Parameter names match case-sensitively: "Button" for ClickButton, "Checkmark"
                // for Checkmark and "Combobox" for ComboBox.
                if (((AdjustmentSimpleEntry)value).InteractionBehaviour == AdjustmentsManager.Model.Enum.InteractionBehaviour.ClickButton && ((string)parameter).Equals("Button"))
                {
                    return Visibility.Visible;
                }

                if (((AdjustmentSimpleEntry)value).InteractionBehaviour == AdjustmentsManager.Model.Enum.InteractionBehaviour.Checkmark && ((string)parameter).Equals("Checkmark"))
                {
                    return Visibility.Visible;
                }

                // Only simple entries can show a combo box.
                if (((AdjustmentSimpleEntry)value).InteractionBehaviour == AdjustmentsManager.Model.Enum.InteractionBehaviour.ComboBox && ((string)parameter).Equals("Combobox"))
                {
                    return Visibility.Visible;
                }
            }
            else if (value.GetType() == typeof(AdjustmentMultiEntry))
            {
                // Multi and combined entries offer button and checkmark only, so a multi entry
                // with ComboBox and parameter "Combobox" yields Collapsed.
                if (((AdjustmentMultiEntry)value).InteractionBehaviour == AdjustmentsManager.Model.Enum.InteractionBehaviour.ClickButton && ((string)parameter).Equals("Button"))
                {
                    return Visibility.Visible;
                }

                if (((AdjustmentMultiEntry)value).InteractionBehaviour == AdjustmentsManager.Model.Enum.InteractionBehaviour.Checkmark && ((string)parameter).Equals("Checkmark"))
                {
                    return Visibility.Visible;
                }
            }
            else if (value.GetType() == typeof(AdjustmentCombinedEntry))
            {
                if (((AdjustmentCombinedEntry)value).InteractionBehaviour == AdjustmentsManager.Model.Enum.InteractionBehaviour.ClickButton && ((string)parameter).Equals("Button"))
                {
                    return Visibility.Visible;
                }

                if (((AdjustmentCombinedEntry)value).InteractionBehaviour == AdjustmentsManager.Model.Enum.InteractionBehaviour.Checkmark && ((string)parameter).Equals("Checkmark"))
                {
                    return Visibility.Visible;
                }
            }


            // Reached when no branch matched, for example a simple ClickButton entry asked about
            // "Checkmark". Since each entry has one behaviour, at most one of the three controls
            // is visible.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
