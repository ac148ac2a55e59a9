using System;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Models;
using AbCommons.ViewModels;
using AbLog.Interfaces;
using BeatStar.Gui.Patterns;
using BeatStar.Gui.Patterns.Interfaces;
using Talteto.Converter.Commons.Models;
using Talteto.Gui.Commons.Controls.FloatingNotification;

namespace BeatStar.Gui.ViewModel.ViewModels
{
    /// <summary>
    /// The main window: the page buttons (DisplayPage with the page's name), the offline note and a floating
    /// notification for each running conversion.
    /// </summary>
    public class MainWindowViewModel : BaseViewModel
    {
        private readonly HorizontalFloatingNotificationStack _notificationStack;
        private readonly IMediator _mediator;
        private bool _isOffline;

        public MainWindowViewModel(AppInformation appInformation, HorizontalFloatingNotificationStack notificationStack, IMediator mediator, IAbLog log)
        {
            _notificationStack = notificationStack;
            _mediator = mediator;
            Title = appInformation.Title;
            DisplayPageCommand = new RelayCommand(page => _mediator.NotifyColleagues(MediatorToken.DisplayPage, page as string));

            _mediator.Register(MediatorToken.IsOnline, _ => IsOffline = false);
            _mediator.Register(MediatorToken.IsOffline, _ => IsOffline = true);
            _mediator.Register(MediatorToken.ShowConversionNotification, ShowConversionNotification);
            _mediator.Register(MediatorToken.ProgressConversionNotification, ProgressConversionNotification);
            _mediator.Register(MediatorToken.HideConversionNotification, HideConversionNotification);
        }

        public string Title { get; }

        public ICommand DisplayPageCommand { get; }

        public bool IsOffline
        {
            get => _isOffline;
            set => SetProperty(ref _isOffline, value);
        }

        private void ShowConversionNotification(object obj)
        {
            if (!(obj is SongConversionItem item))
            {
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var text = Application.Current.FindResource("BeatStar.Gui.MainWindow.Converting") as string ?? "{0}";
                _notificationStack.Show(item.Id, string.Format(text, item.Song));
            }));
        }

        private void ProgressConversionNotification(object obj)
        {
            if (obj is SongConversionProgressArgs args)
            {
                _notificationStack.SetProgress(args.Id, args.Progress);
            }
        }

        private void HideConversionNotification(object obj)
        {
            if (obj is SongConversionItem item)
            {
                _notificationStack.Remove(item.Id);
            }
        }
    }
}
