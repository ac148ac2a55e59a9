using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AbCommons.ViewModels;
using AbGui.Controls.Dialogs.AbMessageBox.Enums;

namespace AbGui.Controls.Dialogs.AbMessageBox.ViewModel
{
    /// <summary>
    /// What a message box shows; the window and the in-window control bind to it.
    /// </summary>
    public class AbMessageBoxViewModel : BaseViewModel
    {
        private string _text;
        private string _caption;
        private AbMessageBoxImage _image;
        private MessageBoxButton _buttons;
        private string _okText;
        private string _yesText;
        private string _noText;
        private string _cancelText;
        private UserControl _customMessageBoxContent;
        private bool _enforceTitlebar;
        private bool _isWindowMode;
        private ICommand _buttonClickedCommand;

        public string Text { get => _text; set => SetProperty(ref _text, value); }
        public string Caption { get => _caption; set => SetProperty(ref _caption, value); }
        public AbMessageBoxImage Image { get => _image; set => SetProperty(ref _image, value); }
        public MessageBoxButton Buttons { get => _buttons; set => SetProperty(ref _buttons, value); }
        public string OkText { get => _okText; set => SetProperty(ref _okText, value); }
        public string YesText { get => _yesText; set => SetProperty(ref _yesText, value); }
        public string NoText { get => _noText; set => SetProperty(ref _noText, value); }
        public string CancelText { get => _cancelText; set => SetProperty(ref _cancelText, value); }
        public UserControl CustomMessageBoxContent { get => _customMessageBoxContent; set => SetProperty(ref _customMessageBoxContent, value); }
        public bool EnforceTitlebar { get => _enforceTitlebar; set => SetProperty(ref _enforceTitlebar, value); }
        public bool IsWindowMode { get => _isWindowMode; set => SetProperty(ref _isWindowMode, value); }
        public ICommand ButtonClickedCommand { get => _buttonClickedCommand; set => SetProperty(ref _buttonClickedCommand, value); }
    }
}
