/*
 * Base view model for notification popups. It exposes title, message, duration and a loaded flag,
 * each raising a change notification when set. The close command only raises ClosingRequest and
 * leaves the closing to whoever subscribed. A static helper plays the popup's grow-then-fade
 * animation on a given grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using AntiBrowserSpyLibrary.Entities;
using AntiBrowserSpyLibrary.Setting;
using AntiBrowserSpyLibrary.Utils;
using AbSettings;
using BrowserMask.Helper;

namespace BrowserMask.ViewModel
{
    public class NotificationViewModel : ViewModelBase
    {
        private string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                InvokePropertyChanged("Title");
            }
        }

        private string _message;
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                InvokePropertyChanged("Message");
            }
        }

        private int _duration;
        public int Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
                InvokePropertyChanged("Duration");
            }
        }

        private bool _isLoaded;
        public bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }
            set
            {
                _isLoaded = value;
                InvokePropertyChanged("IsLoaded");
            }
        }

        public ICommand CloseNotificationCommand { get; set; }
        public event EventHandler ClosingRequest;
        
        /// <summary>
        /// Subclasses can overwrite Duration after this base constructor has run.
        /// </summary>
        public NotificationViewModel(int duration = NotificationManager.DefaultDuration)
        {
            Duration = duration;
            InitCommands();
        }

        private void InitCommands()
        {
            CloseNotificationCommand = new RelayCommand(CloseNotification);
        }

        private void CloseNotification(object obj)
        {
            // With no subscriber the command does nothing.
            if (ClosingRequest != null)
            {
                ClosingRequest(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// duration is in seconds, because the four-argument TimeSpan is days, hours, minutes,
        /// seconds. The grid's Y scale grows from 0 to 1 over 500 ms. Opacity moves from its
        /// current value to 1 by duration seconds, then to 0 by duration plus
        /// NotificationManager.HideDuration seconds. For example, with duration 10 the fade starts
        /// at 10 s.
        /// </summary>
        public static void ShowNotificationAnimation(Grid grid, int duration)
        {
            var myStoryboard = new ScaleTransform();
            grid.RenderTransform = myStoryboard;

            var growAnimation = new DoubleAnimation(0.0, 1.0, TimeSpan.FromMilliseconds(500));

            myStoryboard.BeginAnimation(ScaleTransform.ScaleYProperty, growAnimation);

            var stayAndFadeAnimation = new DoubleAnimationUsingKeyFrames();

            // Both key frames use a default spline, so each segment changes opacity linearly.
            var stayFrame = new SplineDoubleKeyFrame(1,
                                                        KeyTime.FromTimeSpan
                                                            (new TimeSpan(0,
                                                                            0,
                                                                            0,
                                                                            duration)));
            var fadeFrame = new SplineDoubleKeyFrame(0,
                                                        KeyTime.FromTimeSpan
                                                            (new TimeSpan(0,
                                                                            0,
                                                                            0,
                                                                            duration + NotificationManager.HideDuration)));
            stayAndFadeAnimation.KeyFrames.Add(stayFrame);
            stayAndFadeAnimation.KeyFrames.Add(fadeFrame);

            grid.BeginAnimation(UIElement.OpacityProperty, stayAndFadeAnimation);

        }
    }
}
