/*
 * Shows message boxes in three ways: as a modal window whose result is returned, as a modeless
 * window that reports its result through a callback or an awaited task, and as a control placed
 * inside an AbMessageBoxPanel. Every public overload leads into one of the private Intern methods.
 * Each of these builds the view model through CreateViewModel and relies on its
 * ButtonClickedCommand to decide what a button press does. The awaitable variants run on a pool
 * thread, marshal the display onto the application dispatcher, and block that thread on a
 * ManualResetEvent until a callback reports the result. Panels for in-window boxes are looked up
 * once and cached in a static list shared by all calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using AbGui.Controls.Dialogs.AbMessageBox.Commands;
using AbGui.Controls.Dialogs.AbMessageBox.Enums;
using AbGui.Controls.Dialogs.AbMessageBox.Helper;
using AbGui.Controls.Dialogs.AbMessageBox.View;
using AbGui.Controls.Dialogs.AbMessageBox.ViewModel;

namespace AbGui.Controls.Dialogs.AbMessageBox
{
    public static class AbMessageBox
    {
        /// <summary>
        /// Lazily filled cache of panels found in the main window, or of the single panel added
        /// when none exist; it is shared by every in-window call.
        /// </summary>
        private static List<AbMessageBoxPanel> _messageBoxPanels;

        /// <summary>
        /// Panels registered by callers. GetMessageBoxPanel returns one of these only when its
        /// Identifier matches the requested name, never as the fallback, and any entry here turns
        /// off the single-panel shortcut.
        /// </summary>
        public static List<AbMessageBoxPanel> CustomAddedMessageBoxPanels { get; } = new List<AbMessageBoxPanel>();

        public static MessageBoxResult ShowDialog(string text, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, AbMessageBoxImage image = AbMessageBoxImage.Info, string okText = null, string cancelText = null, string yesText = null, string noText = null) => ShowDialog(null, text, caption, buttons, image, okText, cancelText, yesText, noText);
        public static MessageBoxResult ShowDialog(Window owner, string text, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, AbMessageBoxImage image = AbMessageBoxImage.Info, string okText = null, string cancelText = null, string yesText = null, string noText = null) => ShowDialogIntern(owner, text, caption, null, buttons, image, okText, cancelText, yesText, noText);

        public static MessageBoxResult ShowDialog(UserControl customMessageBoxContent, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, string okText = null, string cancelText = null, string yesText = null, string noText = null) => ShowDialog(null, customMessageBoxContent, caption, buttons, okText, cancelText, yesText, noText);
        public static MessageBoxResult ShowDialog(Window owner, UserControl customMessageBoxContent, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, string okText = null, string cancelText = null, string yesText = null, string noText = null) => ShowDialogIntern(owner, null, caption, customMessageBoxContent, buttons, AbMessageBoxImage.None, okText, cancelText, yesText, noText);
        
        /// <summary>
        /// Blocks the calling thread in the window's modal loop. It returns whatever Result the
        /// window recorded when a button command ran, so closing the window by other means returns
        /// the default None.
        /// </summary>
        private static MessageBoxResult ShowDialogIntern(Window owner, string text, string caption, UserControl customMessageBoxContent, MessageBoxButton buttons, AbMessageBoxImage image, string okText, string cancelText, string yesText, string noText)
        {
            var mb = GetMessageBoxWindow(owner);
            var b = CreateViewModel(text, caption, customMessageBoxContent, buttons, image, okText, cancelText, yesText, noText);
            // Only the window paths set this flag; CreateViewModel leaves it untouched, so
            // panel-hosted boxes keep its default.
            b.IsWindowMode = true;
            // The view model must be in place before ShowDialog, because the window's button
            // handling works on its DataContext.
            mb.DataContext = b;
            mb.ShowDialog();
            return mb.Result;
        }

        public static void Show(string text, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, AbMessageBoxImage image = AbMessageBoxImage.Info, string okText = null, string cancelText = null, string yesText = null, string noText = null, ReadyFunc func = null) => Show(null, text, caption, buttons, image, okText, cancelText, yesText, noText, func);
        public static void Show(Window owner, string text, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, AbMessageBoxImage image = AbMessageBoxImage.Info, string okText = null, string cancelText = null, string yesText = null, string noText = null, ReadyFunc func = null) => ShowIntern(owner, text, caption, null, buttons, image, okText, cancelText, yesText, noText, func);

        public static void Show(UserControl customMessageBoxContent, string caption, MessageBoxButton buttons = MessageBoxButton.OK, string okText = null, string cancelText = null, string yesText = null, string noText = null, ReadyFunc func = null) => Show(null, customMessageBoxContent, caption, buttons, okText, cancelText, yesText, noText, func);
        public static void Show(Window owner, UserControl customMessageBoxContent, string caption, MessageBoxButton buttons = MessageBoxButton.OK, string okText = null, string cancelText = null, string yesText = null, string noText = null, ReadyFunc func = null) => ShowIntern(owner, null, caption, customMessageBoxContent, buttons, AbMessageBoxImage.None, okText, cancelText, yesText, noText, func);

        /// <summary>
        /// Returns at once: the window is shown from a pool-thread task through the application
        /// dispatcher, and that task then blocks until the window closes. func is called from the
        /// Closed handler with the last clicked result.
        /// </summary>
        private static void ShowIntern(Window owner, string text, string caption, UserControl customMessageBoxContent, MessageBoxButton buttons, AbMessageBoxImage image, string okText, string cancelText, string yesText, string noText, ReadyFunc func = null)
        {
            var mb = GetMessageBoxWindow(owner);
            var viewModel = CreateViewModel(text, caption, customMessageBoxContent, buttons, image, okText, cancelText, yesText, noText);
            viewModel.IsWindowMode = true;
            mb.DataContext = viewModel;
            Task.Factory.StartNew(() =>
            {
                // Stays None unless a button command runs before the window closes, so closing
                // through the title bar reports None to func.
                var result = MessageBoxResult.None;
                try
                {
                    var wait = new ManualResetEvent(false);
                    // Assigned after DataContext, so it replaces any command installed when the
                    // window received its data context; a click stores the result and closes the
                    // window, which fires the Closed handler below.
                    viewModel.ButtonClickedCommand = new AbMessageBoxResultCommand(r =>
                    {
                        result = r;
                        mb.Close();
                    });
                    // Subscribing to Closed and calling Show must happen on the thread that owns
                    // the window; Invoke waits until both are done before this thread blocks on
                    // the event.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        mb.Closed += (b, d) =>
                        {
                            func?.Invoke(result);
                            wait.Set();
                        };
                        mb.Show();
                    });
                    // Holds the pool thread until the Closed handler signals, which happens after
                    // func has run.
                    wait.WaitOne();
                }
                catch (TaskCanceledException)
                {
                    // Reached when the dispatcher call throws TaskCanceledException.
                    mb.Close();
                }
            });
        }

        public static async Task<MessageBoxResult> ShowAsync(string text, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, AbMessageBoxImage image = AbMessageBoxImage.Info, string okText = null, string cancelText = null, string yesText = null, string noText = null) => await ShowAsync(null, text, caption, buttons, image, okText, cancelText, yesText, noText);
        public static async Task<MessageBoxResult> ShowAsync(Window owner, string text, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, AbMessageBoxImage image = AbMessageBoxImage.Info, string okText = null, string cancelText = null, string yesText = null, string noText = null) => await ShowAsyncIntern(owner, text, caption, null, buttons, image, okText, cancelText, yesText, noText);

        public static async Task<MessageBoxResult> ShowAsync(UserControl customMessageBoxContent, string caption, MessageBoxButton buttons = MessageBoxButton.OK, string okText = null, string cancelText = null, string yesText = null, string noText = null) => await ShowAsync(null, customMessageBoxContent, caption, buttons, okText, cancelText, yesText, noText);
        public static async Task<MessageBoxResult> ShowAsync(Window owner, UserControl customMessageBoxContent, string caption, MessageBoxButton buttons = MessageBoxButton.OK, string okText = null, string cancelText = null, string yesText = null, string noText = null) => await ShowAsyncIntern(owner, null, caption, customMessageBoxContent, buttons, AbMessageBoxImage.None, okText, cancelText, yesText, noText);

        /// <summary>
        /// Waits for the modeless box by handing ShowIntern a callback that stores the result and
        /// releases a ManualResetEvent; the awaiting caller resumes when this pool-thread task
        /// returns. Pressing Yes yields Yes, and closing without a button yields None from
        /// ShowIntern. The initial Cancel survives only when the dispatcher call throws before the
        /// callback runs.
        /// </summary>
        private static async Task<MessageBoxResult> ShowAsyncIntern(Window owner, string text, string caption, UserControl customMessageBoxContent, MessageBoxButton buttons, AbMessageBoxImage image, string okText, string cancelText, string yesText, string noText)
        {
            return await Task.Factory.StartNew(() =>
            {
                var result = MessageBoxResult.Cancel;
                try
                {
                    var wait = new ManualResetEvent(false);
                    ReadyFunc handler = r =>
                    {
                        result = r;
                        wait.Set();
                    };
                    // ShowIntern starts its own task and returns, so this Invoke comes back
                    // quickly and the wait below is what holds this thread.
                    Application.Current.Dispatcher.Invoke(() => ShowIntern(owner, text, caption, customMessageBoxContent, buttons, image, okText, cancelText, yesText, noText, handler));
                    wait.WaitOne();
                    return result;
                }
                catch (TaskCanceledException)
                {
                    return result;
                }
            });
        }

        // internal messageboxes
        public static void ShowInternal(string text, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, AbMessageBoxImage image = AbMessageBoxImage.Info, string okText = null, string cancelText = null, string yesText = null, string noText = null, bool enforceTitlebar = false, string panelName = null, ReadyFunc func = null) => ShowInternalIntern(text, caption, null, buttons, image, okText, cancelText, yesText, noText, enforceTitlebar, panelName, func);

        public static void ShowInternal(UserControl customMessageBoxContent, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, string okText = null, string cancelText = null, string yesText = null, string noText = null, bool enforceTitlebar = false, string panelName = null, ReadyFunc func = null) => ShowInternalIntern(null, caption, customMessageBoxContent, buttons, AbMessageBoxImage.None, okText, cancelText, yesText, noText, enforceTitlebar, panelName, func);

        /// <summary>
        /// Adds a new AbMessageBoxControl to the chosen panel's Grid and returns without waiting.
        /// Because it changes the visual tree, it must run on the UI thread, which the async
        /// overloads ensure through the dispatcher. The control stays until a button runs
        /// ButtonClickedCommand, which removes it and then passes the result to func.
        /// </summary>
        private static void ShowInternalIntern(string text, string caption, UserControl customMessageBoxContent, MessageBoxButton buttons, AbMessageBoxImage image, string okText, string cancelText, string yesText, string noText, bool enforceTitlebar, string panelName, ReadyFunc func)
        {
            var panel = GetMessageBoxPanel(panelName);

            var messageBox = new AbMessageBoxControl();
            var viewModel = CreateViewModel(text, caption, customMessageBoxContent, buttons, image, okText, cancelText, yesText, noText, enforceTitlebar);
            messageBox.DataContext = viewModel;
            viewModel.ButtonClickedCommand = new AbMessageBoxResultCommand(result =>
            {
                panel.MainPanel.Children.Remove(messageBox);
                func?.Invoke(result);
            });
            // The Grid is created without rows or columns, so every box added here shares one cell
            // and a later box is drawn over earlier ones still open.
            panel.MainPanel.Children.Add(messageBox);
        }

        /// <summary>
        /// Same wait pattern as ShowAsyncIntern, but for panel-hosted boxes: the pool thread blocks
        /// until the button callback sets the event. Here there is no close-without-button path, so
        /// the result comes from the pressed button unless the dispatcher call is canceled.
        /// </summary>
        public static async Task<MessageBoxResult> ShowInternalAsync(string text, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, AbMessageBoxImage image = AbMessageBoxImage.Info, string okText = null, string cancelText = null, string yesText = null, string noText = null, bool enforceTitlebar = false, string panelName = null)
        {
            return await Task.Factory.StartNew(() =>
            {
                var result = MessageBoxResult.Cancel;
                try
                {
                    var wait = new ManualResetEvent(false);
                    ReadyFunc handler = r =>
                    {
                        result = r;
                        wait.Set();
                    };
                    Application.Current.Dispatcher.Invoke(() => ShowInternalIntern(text, caption, null, buttons, image, okText, cancelText, yesText, noText, enforceTitlebar, panelName, handler));
                    wait.WaitOne();
                    return result;
                }
                catch (TaskCanceledException)
                {
                    return result;
                }
            });
        }

        /// <summary>
        /// Custom-content counterpart of the overload above: text is passed as null and the image
        /// forced to None, so CreateViewModel takes the custom-content branch.
        /// </summary>
        public static async Task<MessageBoxResult> ShowInternalAsync(UserControl customMessageBoxContent, string caption, MessageBoxButton buttons = MessageBoxButton.OK, string okText = null, string cancelText = null, string yesText = null, string noText = null, bool enforceTitlebar = false, string panelName = null)
        {
            return await Task.Factory.StartNew(() =>
            {
                var result = MessageBoxResult.Cancel;
                try
                {
                    var wait = new ManualResetEvent(false);
                    ReadyFunc handler = r =>
                    {
                        result = r;
                        wait.Set();
                    };
                    Application.Current.Dispatcher.Invoke(() => ShowInternalIntern(null, caption, customMessageBoxContent, buttons, AbMessageBoxImage.None, okText, cancelText, yesText, noText, enforceTitlebar, panelName, handler));
                    wait.WaitOne();
                    return result;
                }
                catch (TaskCanceledException)
                {
                    return result;
                }
            });
        }

        /// <summary>
        /// Custom content takes precedence: when it is non-null, text and image are not copied, so
        /// the view model never receives both. Caption, button set and button labels are copied
        /// unchanged, and null labels stay null.
        /// </summary>
        private static AbMessageBoxViewModel CreateViewModel(string text, string caption, UserControl customMessageBoxContent, MessageBoxButton buttons = MessageBoxButton.OK, AbMessageBoxImage image = AbMessageBoxImage.Info, string okText = null, string cancelText = null, string yesText = null, string noText = null, bool enforceTitlebar = false)
        {
            var b = new AbMessageBoxViewModel();
            if (customMessageBoxContent != null)
            {
                b.CustomMessageBoxContent = customMessageBoxContent;
            }
            else
            {
                b.Text = text;
                b.Image = image;
            }
            b.Caption = caption;
            b.Buttons = buttons;
            b.OkText = okText;
            b.YesText = yesText;
            b.NoText = noText;
            b.CancelText = cancelText;
            b.EnforceTitlebar = enforceTitlebar;
            return b;
        }

        /// <summary>
        /// Creates a fresh window on every call, centered on the owner when one is given and
        /// otherwise on the screen. AbMessageBoxWindow.Resize later recenters it on the
        /// application's main window when one exists.
        /// </summary>
        private static AbMessageBoxWindow GetMessageBoxWindow(Window owner)
        {
            var mb = new AbMessageBoxWindow();
            if (owner != null)
            {
                mb.Owner = owner;
                mb.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                mb.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            return mb;
        }

        /// <summary>
        /// Picks the panel for an in-window box. While the cache is null or empty, it searches the
        /// main window and, if nothing is found, adds a panel of its own, so the cache then holds
        /// at least one entry. Example: with discovered panels A and B and custom panel C, the name
        /// "C" returns C, while a blank or unknown name returns the highest of A and B. With only A
        /// discovered and no custom panels, any name returns A.
        /// </summary>
        private static AbMessageBoxPanel GetMessageBoxPanel(string panelIdentifier)
        {
            if (_messageBoxPanels == null || _messageBoxPanels.Count == 0)
            {
                // Rebuilt only when empty; once it holds panels it is not refreshed, so panels
                // created later are reachable only through CustomAddedMessageBoxPanels.
                _messageBoxPanels = new List<AbMessageBoxPanel>();
                // fill _messageBoxPanels
                AbMessageBoxPanelHelper.FindAbMessageBoxPanels(Application.Current.MainWindow, ref _messageBoxPanels);
                // if we found none we add our own
                if (_messageBoxPanels.Count == 0)
                {
                    _messageBoxPanels.Add(AbMessageBoxPanelHelper.AddMessageBoxPanelToVisualTree());
                }
            }
            // check if it is just one default panel - which means no custom panels
            if (_messageBoxPanels.Count == 1 && CustomAddedMessageBoxPanels.Count == 0)
            {
                return _messageBoxPanels[0];
            }
            // not just one panel -> check for wanted identifier
            if (!string.IsNullOrWhiteSpace(panelIdentifier))
            {
                // string.Equals compares ordinally and case-sensitively. Discovered panels are
                // searched before custom ones, so a name used by both resolves to the discovered
                // panel.
                var panel = _messageBoxPanels.Find(p => string.Equals(p.Identifier, panelIdentifier));
                if (panel != null)
                {
                    return panel;
                }
                else
                {
                    var customPanel = CustomAddedMessageBoxPanels.Find(p => string.Equals(p.Identifier, panelIdentifier));
                    if (customPanel != null)
                    {
                        return customPanel;
                    }
                }
            }
            // not found -> get highest on visual tree
            return AbMessageBoxPanelHelper.GetHighestPanel(_messageBoxPanels);
        }
    }
}
