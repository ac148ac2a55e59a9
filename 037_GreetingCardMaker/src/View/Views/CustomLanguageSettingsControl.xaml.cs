/*
 * Code-behind for a user control that only loads its XAML-defined content and has no logic of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace GreetingCardMaker.View.Views
{
    /// <summary>
    /// Interaction logic for CustomLanguageSettingsControl.xaml
    /// </summary>
    public partial class CustomLanguageSettingsControl
    {
        public CustomLanguageSettingsControl()
        {
            InitializeComponent();
        }
    }
}
