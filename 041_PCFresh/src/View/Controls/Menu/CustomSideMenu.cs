/*
 * Side menu that sorts its MenuToggleButton children into a top list and a bottom list and
 * animates its own width between a closed and an opened size. The constructor sets the default
 * sizes and flags and creates the open/close command. The Initialized handler then splits the
 * parsed Items by Dock and hooks each button's Click. A click unchecks the other buttons and runs
 * the button's ClickCommand. SelectMenuItem lets outside code check the button for a given View
 * and collapse the menu. Opening or force-opening hides the bottom items and shows the close
 * button.
 */
using Artefact.Animation;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PCFresh.ViewModel.ViewModels;
using AbCommons.Commands;

namespace PCFresh.View.Controls.Menu
{
    /// <summary>
    /// Eine Custom Control der Seitenleiste.
    /// </summary>
    public class CustomSideMenu : ItemsControl
    {
        #region Properties

        /// <summary>
        /// Ist der Button zum Zuklappen des Menüs sichtbar?
        /// </summary>
        public static DependencyProperty CloseMenuButtonVisibleProperty;

        /// <summary>
        /// Bestimmt die Sichtbarkeit des unteren Teils des Menüs.
        /// </summary>
        public static DependencyProperty ButtomItemsVisibleProperty;

        /// <summary>
        /// Wird die Seitenleiste ausgeklappt?
        /// </summary>
        public static DependencyProperty IsOpenProperty;

        /// <summary>
        /// Zeigt an ob das Menü fixiert ausgeklappt ist.
        /// </summary>
        public static DependencyProperty IsForceOpenProperty;

        /// <summary>
        /// Befehl zum Auf- und Zuklappen des Menüs.
        /// </summary>
        public static DependencyProperty OpenCloseMenuCommandProperty;

        /// <summary>
        /// Breite des zugeklappten Menüs.
        /// </summary>
        public static DependencyProperty ClosedMenuSizeProperty;

        /// <summary>
        /// Breite des ausgeklappten Menüs.
        /// </summary>
        public static DependencyProperty OpendMenuSizeProperty;

        /// <summary>
        ///     Liste aller oben angedockten Menubuttons.
        /// </summary>
        public static DependencyProperty OpendItemsProperty;

        /// <summary>
        /// Liste aller unten angedockten Menubuttons.
        /// </summary>
        public static DependencyProperty ClosedItemsProperty;
        #endregion

        #region Constructor
        /// <summary>
        /// Registers every dependency property before any instance exists, so the wrappers below
        /// always have a registered key to read and write.
        /// </summary>
        static CustomSideMenu()
        {
            CloseMenuButtonVisibleProperty = DependencyProperty.Register("CloseMenuButtonVisible", typeof(bool), typeof(CustomSideMenu));
            ButtomItemsVisibleProperty = DependencyProperty.Register("ButtomItemsVisible", typeof(bool), typeof(CustomSideMenu));
            IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(CustomSideMenu));
            // Only IsForceOpen has a change callback. Setting it true runs ApplyForceOpen, which
            // hides the bottom items and shows the close button; setting it false restores them to match IsOpen.
            IsForceOpenProperty = DependencyProperty.Register("IsForceOpen", typeof(bool), typeof(CustomSideMenu), new PropertyMetadata(IsForceOpenCallback));
            OpenCloseMenuCommandProperty = DependencyProperty.Register("OpenCloseMenuCommand", typeof(ICommand), typeof(CustomSideMenu));
            ClosedMenuSizeProperty = DependencyProperty.Register("ClosedMenuSize", typeof(int), typeof(CustomSideMenu));
            OpendMenuSizeProperty = DependencyProperty.Register("OpendMenuSize", typeof(int), typeof(CustomSideMenu));
            OpendItemsProperty = DependencyProperty.Register("OpendItems", typeof(ObservableCollection<MenuToggleButton>), typeof(CustomSideMenu));
            ClosedItemsProperty = DependencyProperty.Register("ClosedItems", typeof(ObservableCollection<MenuToggleButton>), typeof(CustomSideMenu));

            // Makes WPF look up the default style keyed by the CustomSideMenu type, such as one in
            // the theme dictionary, instead of the ItemsControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomSideMenu), new FrameworkPropertyMetadata(typeof(CustomSideMenu)));
        }

        public CustomSideMenu()
        {
            // The two sizes are set before Width, so Width starts at the closed size: 60 here. The
            // size properties have no change callback, so changing them later only takes effect on
            // the next open or close.
            OpendMenuSize = 200;
            ClosedMenuSize = 60;
            Width = ClosedMenuSize;
            IsOpen = false;
            ButtomItemsVisible = true;
            CloseMenuButtonVisible = false;

            // The command parameter is the new open state: Execute(true) widens the menu to
            // OpendMenuSize and Execute(false) shrinks it to ClosedMenuSize. SelectMenuItem uses
            // Execute(false) to collapse the menu.
            OpenCloseMenuCommand = new RelayCommandGeneric<bool>(new Action<bool>((o) =>
            {
                IsOpen = o;
                OpenCloseMenu();
            }));
            // The collections start empty here and are only filled by CustomSideMenu_Initialized.
            // Their setters are private, so other code can change their contents but cannot
            // replace them.
            OpendItems = new ObservableCollection<MenuToggleButton>();
            ClosedItems = new ObservableCollection<MenuToggleButton>();

            // Initialized fires once the XAML children have been added to Items, which is when the
            // handler can sort them.
            Initialized += CustomSideMenu_Initialized;
        }
        #endregion

        #region Nethods
        /// <summary>
        ///     Setzt die Größen der Menüleiste.
        /// </summary>
        private void OpenCloseMenu()
        {
            // IsOpen must already be set before this call; the lambda in the constructor assigns
            // it first. Opening eases the width in with CircEaseIn, and closing eases it out with
            // CircEaseOut, both over 0.3.
            if (IsOpen)
            {
                CloseMenuButtonVisible = true;
                ButtomItemsVisible = false;
                ArtefactAnimator.AddEase(this, "width", OpendMenuSize, 0.3, AnimationTransitions.CircEaseIn);
            }
            else
            {
                CloseMenuButtonVisible = false;
                ButtomItemsVisible = true;
                ArtefactAnimator.AddEase(this, "width", ClosedMenuSize, 0.3, AnimationTransitions.CircEaseOut);
            }
        }

        /// <summary>
        /// Bereitet das fixieren der Menüleiste vor.
        /// </summary>
        private void ApplyForceOpen()
        {
            // Only the two visibility flags change here; the width stays where it is.
            ButtomItemsVisible = false;
            CloseMenuButtonVisible = true;
        }

        /// <summary>
        /// Initialisiert das Menü zu Beginn.
        /// </summary>
        private void CustomSideMenu_Initialized(object sender, EventArgs e)
        {
            // Only items present when Initialized fires are sorted. Items added later never reach
            // OpendItems or ClosedItems, because OnItemsChanged only forwards to the base class.
            // Items that are not a MenuToggleButton, and buttons docked Left or Right, are
            // skipped.
            foreach(var item in Items)
            {
                MenuToggleButton b = item as MenuToggleButton;

                if(b != null)
                {
                    if(b.Dock == Dock.Top)
                    {
                        b.Click += MenuButton_Click;
                        // Every sorted button is marked Extended, whatever the menu's open state.
                        b.Extended = true;
                        OpendItems.Add(b);
                    }

                    if (b.Dock == Dock.Bottom)
                    {
                        b.Click += MenuButton_Click;
                        b.Extended = true;
                        ClosedItems.Add(b);
                    }
                }
            }
        }
        
        /// <summary>
        ///     Kümmert sich um die Unselektierung anderer Buttons.
        /// </summary>
        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            // MenuToggleButton raises Click only while it is unchecked, and its OnToggle then
            // checks it unless ToggleDisabled is set. So a normal button arrives here already
            // checked, and the other buttons in both lists are unchecked.
            MenuToggleButton item = sender as MenuToggleButton;

            if (item != null)
            {
                // A ToggleDisabled button never unchecks the others, but its ClickCommand still
                // runs below.
                if(!item.ToggleDisabled)
                {
                    if (item.IsChecked != null)
                    {
                        if ((bool)item.IsChecked)
                        {
                            foreach (var i in OpendItems)
                            {
                                if (i != item)
                                {
                                    i.IsChecked = false;
                                }
                            }

                            foreach (var i in ClosedItems)
                            {
                                if (i != item)
                                {
                                    i.IsChecked = false;
                                }
                            }
                        }
                    }
                }

                if (item.ClickCommand != null)
                {
                    // The clicked button itself is the command parameter.
                    item.ClickCommand.Execute(item);
                }
            }
        }

        /// <summary>
        ///     Wählt den entsprechenden Button anhand der Viewenums.
        /// </summary>
        public void SelectMenuItem(PCFresh.ViewModel.ViewModels.View view)
        {
            // Each list follows the same rule for every button that is not ToggleDisabled. A
            // button whose View equals the argument is checked if it was false and left alone if
            // it was true or null. Any other button, including one with no View, is unchecked.
            // Example: when selecting Autorun, a checked Adjustments button becomes false, and an
            // unchecked Autorun button becomes true.
            foreach (var item in OpendItems)
            {
                if(!item.ToggleDisabled)
                {
                    if (item.View != null)
                    {
                        if (item.View.Value == view)
                        {
                            if (item.IsChecked != null)
                            {
                                if ((bool)item.IsChecked)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // A matching button whose IsChecked is null keeps the null value
                                // rather than being checked.
                                continue;
                            }

                            item.IsChecked = true;
                            continue;
                        }
                    }

                    item.IsChecked = false;
                }
            }
            foreach (var item in ClosedItems)
            {
                if (!item.ToggleDisabled)
                {
                    if (item.View != null)
                    {
                        if (item.View.Value == view)
                        {
                            if (item.IsChecked != null)
                            {
                                if ((bool)item.IsChecked)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }

                            item.IsChecked = true;
                            continue;
                        }
                    }
                    item.IsChecked = false;
                }
            }

            // Selecting an item collapses an open menu through the same command a button would
            // use, so the width animation and visibility flags change together.
            if (IsOpen)
            {
                OpenCloseMenuCommand.Execute(false);
            }
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        public ObservableCollection<MenuToggleButton> OpendItems
        {
            get
            {
                return (ObservableCollection<MenuToggleButton>)GetValue(OpendItemsProperty);
            }
            private set
            {
                SetValue(OpendItemsProperty, value);
            }

        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        public ObservableCollection<MenuToggleButton> ClosedItems
        {
            get
            {
                return (ObservableCollection<MenuToggleButton>)GetValue(ClosedItemsProperty);
            }
            private set
            {
                SetValue(ClosedItemsProperty, value);
            }

        }

        /// <summary>
        /// Adds no behaviour; changes to Items after initialization are not copied into the two
        /// lists.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
        }

        private static void IsForceOpenCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered for CustomSideMenu only, but the as-cast still guards it,
            // so any other object is ignored.
            CustomSideMenu b = d as CustomSideMenu;

            if (b != null)
            {
                if ((bool)e.NewValue)
                {
                    b.ApplyForceOpen();
                }
                else
                {
                    b.CloseMenuButtonVisible = b.IsOpen;
                    b.ButtomItemsVisible = !b.IsOpen;
                }
            }
        }


        /// <summary>
        /// Getter und Setter
        /// </summary>
        public ICommand OpenCloseMenuCommand
        {
            get
            {
                return (ICommand)GetValue(OpenCloseMenuCommandProperty);
            }
            private set
            {
                SetValue(OpenCloseMenuCommandProperty, value);
            }
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return (bool)GetValue(IsOpenProperty);
            }
            set
            {
                SetValue(IsOpenProperty, value);
            }
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        public bool CloseMenuButtonVisible
        {
            get
            {
                return (bool)GetValue(CloseMenuButtonVisibleProperty);
            }
            set
            {
                SetValue(CloseMenuButtonVisibleProperty, value);
            }
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        public bool ButtomItemsVisible
        {
            get
            {
                return (bool)GetValue(ButtomItemsVisibleProperty);
            }
            set
            {
                SetValue(ButtomItemsVisibleProperty, value);
            }
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        public int OpendMenuSize
        {
            get
            {
                return (int)GetValue(OpendMenuSizeProperty);
            }
            set
            {
                SetValue(OpendMenuSizeProperty, value);
            }
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        public int ClosedMenuSize
        {
            get
            {
                return (int)GetValue(ClosedMenuSizeProperty);
            }
            set
            {
                SetValue(ClosedMenuSizeProperty, value);
            }
        }
        #endregion
    }
}
