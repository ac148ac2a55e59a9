using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AbDefault;

namespace GreetingCardMaker.Tools.CustomControls
{
    /// <summary>
    /// The editor's question box: a caption, a heading, a text and one of the predefined button sets. ShowDialog returns
    /// true when a button was clicked, and CustomCustomDialogResult tells which; closing the box returns false.
    /// </summary>
    public partial class CustomMessageBox
    {
        /// <summary>
        /// The text keys of the buttons; named here because Ok, Cancel and Yes share their values with Button1 to Button3.
        /// </summary>
        private static readonly Dictionary<EnumDialogResults, string> ButtonKeys = new Dictionary<EnumDialogResults, string>
        {
            { EnumDialogResults.Ok, "Ok" }, { EnumDialogResults.Cancel, "Cancel" }, { EnumDialogResults.Yes, "Yes" },
            { EnumDialogResults.No, "No" }, { EnumDialogResults.Save, "Save" }, { EnumDialogResults.DontSave, "DontSave" }
        };

        public CustomMessageBox()
        {
            InitializeComponent();
        }

        public EnumDialogResults CustomCustomDialogResult { get; private set; } = EnumDialogResults.None;

        public string Caption
        {
            get => Title;
            set => Title = value;
        }

        public string InstructionHeading
        {
            get => HeadingTextBlock.Text;
            set => HeadingTextBlock.Text = value;
        }

        public string InstructionText
        {
            get => InstructionTextBlock.Text;
            set => InstructionTextBlock.Text = value;
        }

        public void SetButtonsPredefined(EnumPredefinedButtons buttons)
        {
            ButtonsPanel.Children.Clear();
            switch (buttons)
            {
                case EnumPredefinedButtons.Ok:
                    AddButtons(EnumDialogResults.Ok);
                    break;
                case EnumPredefinedButtons.OkCancel:
                    AddButtons(EnumDialogResults.Ok, EnumDialogResults.Cancel);
                    break;
                case EnumPredefinedButtons.YesNo:
                    AddButtons(EnumDialogResults.Yes, EnumDialogResults.No);
                    break;
                case EnumPredefinedButtons.YesNoCancel:
                    AddButtons(EnumDialogResults.Yes, EnumDialogResults.No, EnumDialogResults.Cancel);
                    break;
                case EnumPredefinedButtons.SaveDontSaveCancel:
                    AddButtons(EnumDialogResults.Save, EnumDialogResults.DontSave, EnumDialogResults.Cancel);
                    break;
            }
        }

        private void AddButtons(params EnumDialogResults[] results)
        {
            foreach (EnumDialogResults result in results)
            {
                var button = new Button
                {
                    Content = AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Buttons." + ButtonKeys[result]),
                    MinWidth = 80,
                    Margin = new Thickness(6, 0, 0, 0),
                    IsCancel = result == EnumDialogResults.Cancel
                };
                button.Click += (sender, e) =>
                {
                    CustomCustomDialogResult = result;
                    DialogResult = true;
                };
                ButtonsPanel.Children.Add(button);
            }
        }
    }
}
