using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using AbCommons.Helper;
using AbCommons.Commands;
using AbDefault;
using GreetingCardMaker.Model;
using GreetingCardMaker.Tools;
using GreetingCardMaker.Tools.CustomControls;
using GreetingCardMaker.Tools.DragDrop;
using GreetingCardMaker.Utils;
using GreetingCardMaker.View.Views;
using GreetingCardMaker.ViewModel.ViewModels;
using Image = System.Windows.Controls.Image;

namespace GreetingCardMaker.View.Windows
{
    public partial class EditorWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Records which sliding left menu is open, with None when all are closed. Each Show
        /// handler switches on it to know which panel to slide out before sliding its own in, and
        /// UpdateSidePanelButtons highlights the side button that matches it.
        /// </summary>
        private enum SelectedTab { None, Template, Voucher, Text, Forms, Image, Stamps }

        /// <summary>
        /// Member order matters: the constructor maps index 0 to GiftCard, 1 to GreetingCard and 2
        /// to Invitation, and UpdateTemplateList shows the template list and label styles for the
        /// chosen value.
        /// </summary>
        private enum SelectedCardType { GiftCard, GreetingCard, Invitation }

        /// <summary>
        /// Save and UpdateSavedProject write these member names into the project file through
        /// ToString, giving "Normal" or "Underline", so renaming a member changes the saved text
        /// that opening a file hands back to TemplateManager.AddText.
        /// </summary>
        private enum TextFieldTextDecoration { Normal, Underline }

        /// <summary>
        /// Assigned in the constructor, so it holds the most recently constructed editor unless
        /// other code sets it; code elsewhere reaches the window through it.
        /// </summary>
        public static EditorWindow Handle { get; set; }

        /// <summary>
        /// Pointer position relative to the window root at the last left press in a source list,
        /// recorded by CommunList_MouseLeftButtonDown; the three list MouseMove handlers measure
        /// the drag distance from it.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Drag preview created by InitialiseAdorner on OverlayGrid's adorner layer; after
        /// DoDragDrop returns, each list MouseMove handler removes it and sets the field back to
        /// null.
        /// </summary>
        private DragAdorner _adorner;
        private AdornerLayer _layer;
        /// <summary>
        /// The nearest ContentControl above the last clicked text or image. InitializeFigurePopup
        /// reads its type and Acolor property, and it is also handed to C as SelectedEditableForm.
        /// </summary>
        private Control _Localcontentcontrol = new Control();
        /// <summary>
        /// The ContentControl looked up above _Localcontentcontrol on each click; it is the object
        /// selected through Selector.IsSelectedProperty, given focus for images and used as
        /// PlacementTarget for all three popups, and HideControls clears its selection.
        /// </summary>
        private Control _Gloablcontentcontrol = new Control();
        /// <summary>
        /// True while the canvas corresponds to a project file on disk: Save and a successful Open
        /// set it, while LoadTemplate, color backgrounds and a failed Open clear it.
        /// SaveCurrentProject asks for a path while it is false and overwrites LoadDir while it is
        /// true.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Set to the opened path as soon as its JSON deserializes, before the canvas is rebuilt,
        /// so it keeps that path even when rebuilding then fails.
        /// </summary>
        private string LoadedPath;
        /// <summary>
        /// Path Open stores for worker_RunWorkerCompleted to read. ImageExist also writes each file
        /// name it scans into this field, replacing that path.
        /// </summary>
        private string filename = string.Empty;
        private string BackgroundName = string.Empty;
        private string ShapeName = string.Empty;
        public bool isBackgroundEditMode;
        private Canvas _TemplateCanvas;
        /// <summary>
        /// Path UpdateSavedProject overwrites; it is set after a successful Save and after a
        /// successful Open.
        /// </summary>
        private string LoadDir;
        /// <summary>
        /// Backing list for SizeComboBox, filled once by InitializeSizesList;
        /// UpdateComboboxTextSize selects an entry by value.
        /// </summary>
        private List<double> Sizes = new List<double>();
        /// <summary>
        /// The view model made DataContext in the constructor. UndoCommandCall and RedoCommandCall
        /// cast DataContext back to EditorWindowViewModel, so the DataContext must stay of that
        /// type.
        /// </summary>
        private EditorWindowViewModel _vm = new EditorWindowViewModel();
        /// <summary>
        /// The canvas item the Delete key, the layer buttons and the deselect paths act on. It
        /// starts as a new ContentControl on no canvas, which RemoveSelectedItem's Contains check
        /// turns away; MouseDownHandler replaces it when a text or a layered image is clicked.
        /// </summary>
        public Control _SelectedControl = new ContentControl();
        /// <summary>
        /// The visual the hit test returned when an image was last selected.
        /// </summary>
        public DependencyObject _SelectedElement = new DependencyObject();
        private BrushConverter bc = new BrushConverter();
        /// <summary>
        /// Starts at Template, which InitializeSidePanels passes to UpdateSidePanelButtons so the
        /// template button is highlighted first.
        /// </summary>
        private SelectedTab _selectedTab = SelectedTab.Template;
        /// <summary>
        /// Invitation unless the constructor receives 0 or 1; UpdateTemplateList replaces it
        /// whenever a card-type filter is chosen, and LoadTemplate opens the voucher menu when it
        /// is GiftCard.
        /// </summary>
        private SelectedCardType _selectedCardtype = SelectedCardType.Invitation;
        /// <summary>
        /// Set true each time a template, a color background or an opened project is put on the
        /// canvas.
        /// </summary>
        public bool _TemplateRendered = false;
        /// <summary>
        /// The rectangle a right-click on the card's color background chose. The two color-panel
        /// handlers read its Fill for the undo record and then replace it; MouseRightButtonDown
        /// sets it before turning isBackgroundEditMode on, which is the order those handlers need.
        /// </summary>
        private Rectangle ColorBackground;
        /// <summary>
        /// The template control LoadTemplate placed, or null after LoadEmptyTemplate. Save and
        /// UpdateSavedProject ask C.HasWhiteBackground about its type name when it is set and fall
        /// back to IsWhiteBackground when it is null.
        /// </summary>
        public UserControl SelectedTemplate;
        /// <summary>
        /// True when the current background counts as white. LoadTemplate takes it from
        /// C.HasWhiteBackground and LoadEmptyTemplate from comparing the fill with Brushes.White;
        /// DropOnCanvas then starts editable forms black.
        /// </summary>
        public bool IsWhiteBackground;
        private object o = new object();
        private UserControl u = new UserControl();
        private RelayCommand _showSettingsCommand;
        private Style _greetingCardLabelStyle;
        private Style _invitationLabelStyle;
        private Style _giftCardLabelStyle;
        /// <summary>
        /// The text box the font, size, style and alignment handlers change. MouseDownHandler sets
        /// it for a text click and sets it to null for a layered image click; the bold, italic,
        /// underline, alignment and font-list handlers need it non-null, while the size buttons
        /// check for null.
        /// </summary>
        public TextBox SelectedText;
        /// <summary>
        /// Unsaved-work flag. Any press on the canvas, drops, text changes outside a mass export,
        /// unchecking mass export and the end of Open set it; a successful write and a confirmed
        /// DiscardChanges clear it.
        /// </summary>
        public bool IsChanged;
        public bool CanChange;
        /// <summary>
        /// Set true once a text or a layered image has been selected, after which HideControls and
        /// MouseDownHandler clear the previous item's selection before a new one is taken. No code
        /// in this class sets it back to false.
        /// </summary>
        private bool Selected;
        /// <summary>
        /// Orientation of the card on the canvas. LoadTemplate derives it from the template's
        /// height, Open from the file, the orientation list from its index; Save writes its name
        /// into the project, and LoadColorBackground builds the blank card for it.
        /// </summary>
        private CardOrientation _selectedorientation;
        /// <summary>
        /// Backing fields for the three card-type filter commands, created on first read of
        /// InvitationClickCommand, GreetingCardClickCommand and GiftCardClickCommand.
        /// </summary>
        private RelayCommand _invitationClickCommand;
        private RelayCommand _greetingCardClickCommand;
        private RelayCommand _giftCardClickCommand;

        /// <summary>
        /// Takes the card type as an index, 0 gift card, 1 greeting card, 2 invitation; any other
        /// value leaves the default Invitation. The switch only sets a field, so it can run before
        /// InitializeComponent.
        /// </summary>
        public EditorWindow(int SelectedCardTypeIndex)
        {
            switch (SelectedCardTypeIndex)
            {
                case 0:
                    _selectedCardtype = SelectedCardType.GiftCard;
                    break;

                case 1:
                    _selectedCardtype = SelectedCardType.GreetingCard;
                    break;

                case 2:
                    _selectedCardtype = SelectedCardType.Invitation;
                    break;
            }

            // Every named XAML element is null until InitializeComponent has run, so DataContext,
            // the side panels and the values handed to C below must come after it.
            InitializeComponent();
            DataContext = _vm;

            //Singelton object for the Editor Window
            Handle = this;

            // Hides the other menus' toggle buttons and highlights the template button before the
            // window is shown.
            InitializeSidePanels();
            TemplateShadowBorder.Visibility = Visibility.Hidden;

            // C receives the objects referenced at this moment. Later reassignment of
            // _SelectedControl or _SelectedElement in this class does not reach C; of these, only
            // SelectedEditableForm is handed over again, in InitializeFigurePopup, and
            // MouseDownHandler hands over SelectedText separately.
            C.DrawingCanvas = myCanvas;
            C.MainDockPanel = TemplateDockPanel;
            C.SelectedShape = _SelectedControl;
            C.SelectedElement = _SelectedElement;
            C.TextPopup = TextPopup;
            C.FigurePopup = FigurePopup;
            C.FigurePopupWithColorPicker = FigurePopupWithColorPicker;
            C.NameTextBox = NameTextBox;
            C.NamesList = NamesList;
            // CardOrientation is an enum, so C gets the value as it stands now; this class does
            // not pass later changes of _selectedorientation on.
            C.SelectedOrientation = _selectedorientation;
            C.BirthdayList = BirthdayList;
            C.TemplateShadowBorder = TemplateShadowBorder;
            C.SelectedEditableForm = _Localcontentcontrol;
            // Font and size lists are filled once per window, before it loads.
            InitializeFontList();
            InitializeSizesList();
        }

        /// <summary>
        /// Fills FontList with one ListViewItem per system font and then per font under
        /// Resources/Fonts, each drawn in its own family so the list previews it. UpdateTextPopup
        /// finds items again by the text after ": " in their ToString, so the Content set here must
        /// stay the bare family name.
        /// </summary>
        public void InitializeFontList()
        {
            ListViewItem li;

            #region Init System fonts

            foreach (FontFamily family in Fonts.SystemFontFamilies)
            {
                li = new ListViewItem();
                li.Content = family.ToString();
                li.FontFamily = family;
                FontList.Items.Add(li);
            }

            #endregion Init System fonts

            #region Init Custom fonts

            // Families whose name contains '#' are shown by the text after the last '#', e.g.
            // ".../Resources/Fonts/#Foo" is listed as "Foo"; other names are shown whole.
            foreach (FontFamily family in Fonts.GetFontFamilies(new Uri("pack://application:,,,/Resources/Fonts/#")))
            {
                li = new ListViewItem();
                if (family.ToString().Contains("#"))
                {
                    var temp = family.ToString();
                    temp = temp.Substring(temp.LastIndexOf('#') + 1);
                    li.Content = temp;
                }
                else
                {
                    li.Content = family.ToString();
                }

                li.FontFamily = family;
                FontList.Items.Add(li);
            }

            #endregion Init Custom fonts
        }

        /// <summary>
        /// Produces 49 entries, 2, 4, … 98. SizeUpClick can reach 100 and text can carry odd sizes;
        /// for those UpdateComboboxTextSize finds no entry and leaves the selection as it was.
        /// </summary>
        private void InitializeSizesList()
        {
            for (int size = 2; size < 100; size = size + 2)
            {
                Sizes.Add(size);
            }

            SizeComboBox.ItemsSource = Sizes;
        }

        /// <summary>
        /// Runs once the window has loaded: shows the template list for the card type chosen at
        /// construction, then sizes the window.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateTemplateList(_selectedCardtype);

            CenterWindowOnScreen();
        }

        /// <summary>
        /// Initialize controls for left navigation of main window
        /// </summary>
        private void InitializeSidePanels()
        {
            // initialize hide/show templates menu
            btnFormsMenuHide.Visibility = Visibility.Hidden;
            // All show and hide toggles of the five non-template menus start hidden; the template
            // menu's toggles keep the visibility the XAML gives them.
            btnFormsMenuShow.Visibility = Visibility.Hidden;
            btnVoucherMenuHide.Visibility = Visibility.Hidden;
            btnVoucherMenuShow.Visibility = Visibility.Hidden;
            btnImageMenuShow.Visibility = Visibility.Hidden;
            btnImageMenuHide.Visibility = Visibility.Hidden;
            btnStampsMenuShow.Visibility = Visibility.Hidden;
            btnStampsMenuHide.Visibility = Visibility.Hidden;
            btnTextMenuHide.Visibility = Visibility.Hidden;
            btnTextMenuShow.Visibility = Visibility.Hidden;

            // The Text, Forms, Stamps and Voucher menus are Collapsed and take no layout space,
            // while ImageLeftMenu is only Hidden and still takes its space; pnlLeftMenu keeps its
            // XAML visibility.
            TextLeftMenu.Visibility = Visibility.Collapsed;
            FormsLeftMenu.Visibility = Visibility.Collapsed;
            StampsLeftMenu.Visibility = Visibility.Collapsed;
            ImageLeftMenu.Visibility = Visibility.Hidden;
            VoucherLeftMenu.Visibility = Visibility.Collapsed;
            GreetingCardTemplates_Stackpanel.Visibility = Visibility.Collapsed;
            // _selectedTab is still Template here, so the template button is the one highlighted.
            UpdateSidePanelButtons(_selectedTab);
        }

        #region SlidingMenus

        /// <summary>
        /// Slides the template menu in, sliding out first whichever menu _selectedTab names.
        /// Between the two storyboards it awaits 100 ms, then hides again the closed menu's show
        /// button that ShowHideMenu made visible, so only the open menu's toggle remains. When the
        /// template menu is already open no case matches and only the button styles are refreshed.
        /// Being async void, it returns to the caller at the first await and finishes later on the
        /// UI thread.
        /// </summary>
        public async void ShowHideTemplateMenu()
        {
            switch (_selectedTab)
            {
                // From None nothing has to slide out; pnlLeftMenu is also set Visible here.
                case SelectedTab.None:
                    ShowHideMenu("sbShowLeftMenu", btnTemplateMenuHide, btnTemplateMenuShow, pnlLeftMenu);
                    pnlLeftMenu.Visibility = Visibility.Visible;
                    _selectedTab = SelectedTab.Template;
                    break;

                case SelectedTab.Voucher:
                    ShowHideMenu("sbHideLeftMenu", btnVoucherMenuHide, btnVoucherMenuShow, VoucherLeftMenu);
                    // The continuation after this await resumes on the UI thread, since the
                    // dispatcher's synchronization context is captured, so touching controls
                    // afterwards is allowed.
                    await System.Threading.Tasks.Task.Delay(100);
                    btnVoucherMenuShow.Visibility = Visibility.Hidden;
                    ShowHideMenu("sbShowLeftMenu", btnTemplateMenuHide, btnTemplateMenuShow, pnlLeftMenu);
                    btnVoucherMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Template;
                    break;

                case SelectedTab.Text:
                    ShowHideMenu("sbHideLeftMenu", btnTextMenuHide, btnTextMenuShow, TextLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnTextMenuShow.Visibility = Visibility.Hidden;
                    ShowHideMenu("sbShowLeftMenu", btnTemplateMenuHide, btnTemplateMenuShow, pnlLeftMenu);
                    btnTextMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Template;
                    break;

                case SelectedTab.Forms:
                    ShowHideMenu("sbHideLeftMenu", btnFormsMenuHide, btnFormsMenuShow, FormsLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnFormsMenuShow.Visibility = Visibility.Hidden;
                    ShowHideMenu("sbShowLeftMenu", btnTemplateMenuHide, btnTemplateMenuShow, pnlLeftMenu);
                    btnFormsMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Template;
                    break;

                case SelectedTab.Image:
                    ShowHideMenu("sbHideLeftMenu", btnImageMenuHide, btnImageMenuShow, ImageLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);

                    ShowHideMenu("sbShowLeftMenu", btnTemplateMenuHide, btnTemplateMenuShow, pnlLeftMenu);
                    // Closing Image or Stamps also hides the Forms show button, besides the closed
                    // menu's own.
                    btnFormsMenuShow.Visibility = Visibility.Hidden;
                    btnImageMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Template;
                    break;

                case SelectedTab.Stamps:
                    ShowHideMenu("sbHideLeftMenu", btnStampsMenuHide, btnStampsMenuShow, StampsLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);

                    ShowHideMenu("sbShowLeftMenu", btnTemplateMenuHide, btnTemplateMenuShow, pnlLeftMenu);
                    btnFormsMenuShow.Visibility = Visibility.Hidden;
                    btnImageMenuShow.Visibility = Visibility.Hidden;
                    btnStampsMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Template;
                    break;
            }

            // Runs after any await above, so the highlight changes only once the new menu has
            // started sliding in.
            UpdateSidePanelButtons(_selectedTab);
        }

        /// <summary>
        /// Opens the template menu from whatever tab is current.
        /// </summary>
        private void btnLeftTemplateMenuShow_Click(object sender, RoutedEventArgs e)
        {
            ShowHideTemplateMenu();
        }

        /// <summary>
        /// Slides the template menu out and marks no tab open. Unlike the Forms, Text, Image and
        /// Stamps hide handlers, no delayed step hides the show button afterwards, so the template
        /// show toggle stays visible.
        /// </summary>
        private void btnLeftTemplateMenuHide_Click(object sender, RoutedEventArgs e)
        {
            ShowHideMenu("sbHideLeftMenu", btnTemplateMenuHide, btnTemplateMenuShow, pnlLeftMenu);
            _selectedTab = SelectedTab.None;
            UpdateSidePanelButtons(_selectedTab);
        }

        /// <summary>
        /// Same pattern as ShowHideTemplateMenu for the voucher menu, which is made Visible before
        /// it slides in. LoadTemplate calls this for gift cards; if the voucher menu is already
        /// open, nothing slides.
        /// </summary>
        public async void ShowHideVoucherMenu()
        {
            switch (_selectedTab)
            {
                case SelectedTab.None:
                    ShowHideMenu("sbShowLeftMenu", btnVoucherMenuHide, btnVoucherMenuShow, VoucherLeftMenu);
                    VoucherLeftMenu.Visibility = Visibility.Visible;
                    _selectedTab = SelectedTab.Voucher;
                    break;

                case SelectedTab.Template:
                    ShowHideMenu("sbHideLeftMenu", btnTemplateMenuHide, btnTemplateMenuShow, pnlLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnTemplateMenuShow.Visibility = Visibility.Hidden;
                    VoucherLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnVoucherMenuHide, btnVoucherMenuShow, VoucherLeftMenu);

                    btnTemplateMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Voucher;
                    break;

                case SelectedTab.Text:
                    ShowHideMenu("sbHideLeftMenu", btnTextMenuHide, btnTextMenuShow, TextLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnTextMenuShow.Visibility = Visibility.Hidden;
                    VoucherLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnVoucherMenuHide, btnVoucherMenuShow, VoucherLeftMenu);
                    btnTextMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Voucher;
                    break;

                case SelectedTab.Forms:
                    ShowHideMenu("sbHideLeftMenu", btnFormsMenuHide, btnFormsMenuShow, FormsLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnFormsMenuShow.Visibility = Visibility.Hidden;
                    VoucherLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnVoucherMenuHide, btnVoucherMenuShow, VoucherLeftMenu);
                    btnFormsMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Voucher;
                    break;

                case SelectedTab.Image:
                    ShowHideMenu("sbHideLeftMenu", btnImageMenuHide, btnImageMenuShow, ImageLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);

                    ShowHideMenu("sbShowLeftMenu", btnVoucherMenuHide, btnVoucherMenuShow, VoucherLeftMenu);
                    btnFormsMenuShow.Visibility = Visibility.Hidden;
                    VoucherLeftMenu.Visibility = Visibility.Visible;
                    btnImageMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Voucher;
                    break;

                case SelectedTab.Stamps:
                    ShowHideMenu("sbHideLeftMenu", btnStampsMenuHide, btnStampsMenuShow, StampsLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);

                    ShowHideMenu("sbShowLeftMenu", btnVoucherMenuHide, btnVoucherMenuShow, VoucherLeftMenu);
                    btnFormsMenuShow.Visibility = Visibility.Hidden;
                    btnImageMenuShow.Visibility = Visibility.Hidden;
                    VoucherLeftMenu.Visibility = Visibility.Visible;
                    btnStampsMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Voucher;
                    break;
            }

            UpdateSidePanelButtons(_selectedTab);
        }

        /// <summary>
        /// Opens the voucher menu from whatever tab is current.
        /// </summary>
        private void btnLeftVoucherMenuShow_Click(object sender, RoutedEventArgs e)
        {
            ShowHideVoucherMenu();
        }

        /// <summary>
        /// Slides the voucher menu out and marks no tab open; its show toggle stays visible.
        /// </summary>
        private void btnLeftVoucherMenuHide_Click(object sender, RoutedEventArgs e)
        {
            ShowHideMenu("sbHideLeftMenu", btnVoucherMenuHide, btnVoucherMenuShow, VoucherLeftMenu);
            _selectedTab = SelectedTab.None;
            UpdateSidePanelButtons(_selectedTab);
        }

        /// <summary>
        /// Opens the forms menu: slide out the menu _selectedTab names, wait 100 ms, make
        /// FormsLeftMenu Visible and slide it in. Clicking while the forms menu is open matches no
        /// case and changes nothing but the button styles.
        /// </summary>
        private async void btnLeftFormsMenuShow_Click(object sender, RoutedEventArgs e)
        {
            switch (_selectedTab)
            {
                case SelectedTab.None:
                    ShowHideMenu("sbShowLeftMenu", btnFormsMenuHide, btnFormsMenuShow, FormsLeftMenu);
                    FormsLeftMenu.Visibility = Visibility.Visible;
                    btnFormsMenuHide.Visibility = Visibility.Visible;
                    _selectedTab = SelectedTab.Forms;
                    break;

                case SelectedTab.Voucher:
                    ShowHideMenu("sbHideLeftMenu", btnVoucherMenuHide, btnVoucherMenuShow, VoucherLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnVoucherMenuHide.Visibility = Visibility.Visible;
                    FormsLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnFormsMenuHide, btnFormsMenuShow, FormsLeftMenu);

                    _selectedTab = SelectedTab.Forms;
                    break;

                case SelectedTab.Template:
                    ShowHideMenu("sbHideLeftMenu", btnTemplateMenuHide, btnTemplateMenuShow, pnlLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnFormsMenuHide.Visibility = Visibility.Visible;
                    FormsLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnFormsMenuHide, btnFormsMenuShow, FormsLeftMenu);
                    _selectedTab = SelectedTab.Forms;
                    break;

                case SelectedTab.Text:
                    ShowHideMenu("sbHideLeftMenu", btnTextMenuHide, btnTextMenuShow, TextLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnFormsMenuHide.Visibility = Visibility.Visible;
                    FormsLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnFormsMenuHide, btnFormsMenuShow, FormsLeftMenu);
                    _selectedTab = SelectedTab.Forms;
                    btnTextMenuShow.Visibility = Visibility.Hidden;
                    break;

                case SelectedTab.Image:
                    ShowHideMenu("sbHideLeftMenu", btnImageMenuHide, btnImageMenuShow, ImageLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnFormsMenuHide.Visibility = Visibility.Visible;
                    FormsLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnFormsMenuHide, btnFormsMenuShow, FormsLeftMenu);
                    _selectedTab = SelectedTab.Forms;
                    btnImageMenuShow.Visibility = Visibility.Hidden;
                    break;

                case SelectedTab.Stamps:
                    ShowHideMenu("sbHideLeftMenu", btnStampsMenuHide, btnStampsMenuShow, StampsLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnFormsMenuHide.Visibility = Visibility.Visible;
                    FormsLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnFormsMenuHide, btnFormsMenuShow, FormsLeftMenu);
                    btnStampsMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Forms;
                    break;
            }

            UpdateSidePanelButtons(_selectedTab);
        }

        /// <summary>
        /// Slides the forms menu out and marks no tab open. ShowHideMenu has just made the forms
        /// show button visible; 300 ms later it is hidden again, leaving no forms toggle on screen.
        /// </summary>
        private async void btnLeftFormsMenuHide_Click(object sender, RoutedEventArgs e)
        {
            ShowHideMenu("sbHideLeftMenu", btnFormsMenuHide, btnFormsMenuShow, FormsLeftMenu);
            _selectedTab = SelectedTab.None;
            UpdateSidePanelButtons(_selectedTab);
            await System.Threading.Tasks.Task.Delay(300);
            btnFormsMenuShow.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Opens the text menu with the same slide-out, 100 ms wait, slide-in sequence; an open
        /// text menu matches no case.
        /// </summary>
        private async void btnLeftTextMenuShow_Click(object sender, RoutedEventArgs e)
        {
            switch (_selectedTab)
            {
                case SelectedTab.None:
                    ShowHideMenu("sbShowLeftMenu", btnTextMenuHide, btnTextMenuShow, TextLeftMenu);
                    TextLeftMenu.Visibility = Visibility.Visible;
                    btnTextMenuHide.Visibility = Visibility.Visible;
                    _selectedTab = SelectedTab.Text;
                    break;

                case SelectedTab.Voucher:
                    ShowHideMenu("sbHideLeftMenu", btnVoucherMenuHide, btnVoucherMenuShow, VoucherLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnTextMenuHide.Visibility = Visibility.Visible;
                    TextLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnTextMenuHide, btnTextMenuShow, TextLeftMenu);
                    _selectedTab = SelectedTab.Text;
                    break;

                case SelectedTab.Template:
                    ShowHideMenu("sbHideLeftMenu", btnTemplateMenuHide, btnTemplateMenuShow, pnlLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnTextMenuHide.Visibility = Visibility.Visible;
                    TextLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnTextMenuHide, btnTextMenuShow, TextLeftMenu);
                    _selectedTab = SelectedTab.Text;
                    break;

                case SelectedTab.Forms:
                    ShowHideMenu("sbHideLeftMenu", btnFormsMenuHide, btnFormsMenuShow, FormsLeftMenu);
                    // Coming from Forms, the forms show button is hidden before the wait rather
                    // than after it.
                    btnFormsMenuShow.Visibility = Visibility.Hidden;
                    await System.Threading.Tasks.Task.Delay(100);
                    btnTextMenuHide.Visibility = Visibility.Visible;
                    TextLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnTextMenuHide, btnTextMenuShow, TextLeftMenu);
                    _selectedTab = SelectedTab.Text;
                    break;

                case SelectedTab.Image:
                    ShowHideMenu("sbHideLeftMenu", btnImageMenuHide, btnImageMenuShow, ImageLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnTextMenuHide.Visibility = Visibility.Visible;
                    TextLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnTextMenuHide, btnTextMenuShow, TextLeftMenu);
                    btnImageMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Text;
                    break;

                case SelectedTab.Stamps:
                    ShowHideMenu("sbHideLeftMenu", btnStampsMenuHide, btnStampsMenuShow, StampsLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnTextMenuHide.Visibility = Visibility.Visible;
                    TextLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnTextMenuHide, btnTextMenuShow, TextLeftMenu);
                    btnStampsMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Text;
                    break;
            }

            UpdateSidePanelButtons(_selectedTab);
        }

        /// <summary>
        /// Slides the text menu out and marks no tab open; 300 ms later the text show button that
        /// ShowHideMenu revealed is hidden again.
        /// </summary>
        private async void btnLeftTextMenuHide_Click(object sender, RoutedEventArgs e)
        {
            ShowHideMenu("sbHideLeftMenu", btnTextMenuHide, btnTextMenuShow, TextLeftMenu);
            _selectedTab = SelectedTab.None;
            UpdateSidePanelButtons(_selectedTab);
            await System.Threading.Tasks.Task.Delay(300);
            btnTextMenuShow.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Opens the image menu with the same sequence; from the Template case the template show
        /// button is left as ShowHideMenu set it.
        /// </summary>
        private async void btnLeftImageMenuShow_Click(object sender, RoutedEventArgs e)
        {
            switch (_selectedTab)
            {
                case SelectedTab.None:
                    ShowHideMenu("sbShowLeftMenu", btnImageMenuHide, btnImageMenuShow, ImageLeftMenu);
                    ImageLeftMenu.Visibility = Visibility.Visible;
                    btnImageMenuHide.Visibility = Visibility.Visible;
                    _selectedTab = SelectedTab.Image;
                    break;

                case SelectedTab.Template:
                    ShowHideMenu("sbHideLeftMenu", btnTemplateMenuHide, btnTemplateMenuShow, pnlLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnImageMenuHide.Visibility = Visibility.Visible;
                    ImageLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnImageMenuHide, btnImageMenuShow, ImageLeftMenu);
                    _selectedTab = SelectedTab.Image;
                    break;

                case SelectedTab.Voucher:
                    ShowHideMenu("sbHideLeftMenu", btnVoucherMenuHide, btnVoucherMenuShow, VoucherLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnImageMenuHide.Visibility = Visibility.Visible;
                    ImageLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnImageMenuHide, btnImageMenuShow, ImageLeftMenu);
                    btnVoucherMenuShow.Visibility = Visibility.Hidden;

                    _selectedTab = SelectedTab.Image;
                    break;

                case SelectedTab.Text:
                    ShowHideMenu("sbHideLeftMenu", btnTextMenuHide, btnTextMenuShow, TextLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnImageMenuHide.Visibility = Visibility.Visible;
                    ImageLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnImageMenuHide, btnImageMenuShow, ImageLeftMenu);
                    btnTextMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Image;
                    break;

                case SelectedTab.Forms:
                    ShowHideMenu("sbHideLeftMenu", btnFormsMenuHide, btnFormsMenuShow, FormsLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnImageMenuHide.Visibility = Visibility.Visible;
                    ImageLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnImageMenuHide, btnImageMenuShow, ImageLeftMenu);
                    btnFormsMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Image;
                    break;

                case SelectedTab.Stamps:
                    ShowHideMenu("sbHideLeftMenu", btnStampsMenuHide, btnStampsMenuShow, StampsLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnImageMenuHide.Visibility = Visibility.Visible;
                    ImageLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnImageMenuHide, btnImageMenuShow, ImageLeftMenu);
                    _selectedTab = SelectedTab.Image;
                    btnStampsMenuShow.Visibility = Visibility.Hidden;
                    break;
            }

            UpdateSidePanelButtons(_selectedTab);
        }

        /// <summary>
        /// Slides the image menu out and marks no tab open; the image show button is hidden again
        /// after 300 ms.
        /// </summary>
        private async void btnLeftImageMenuHide_Click(object sender, RoutedEventArgs e)
        {
            ShowHideMenu("sbHideLeftMenu", btnImageMenuHide, btnImageMenuShow, ImageLeftMenu);
            _selectedTab = SelectedTab.None;
            UpdateSidePanelButtons(_selectedTab);
            await System.Threading.Tasks.Task.Delay(300);
            btnImageMenuShow.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Opens the stamps menu with the same sequence. From Template the template show button
        /// stays visible, since it is not hidden again here.
        /// </summary>
        private async void btnLeftStampsMenuShow_Click(object sender, RoutedEventArgs e)
        {
            switch (_selectedTab)
            {
                case SelectedTab.None:
                    ShowHideMenu("sbShowLeftMenu", btnStampsMenuHide, btnStampsMenuShow, StampsLeftMenu);
                    StampsLeftMenu.Visibility = Visibility.Visible;
                    btnStampsMenuHide.Visibility = Visibility.Visible;
                    _selectedTab = SelectedTab.Stamps;
                    break;

                case SelectedTab.Template:
                    ShowHideMenu("sbHideLeftMenu", btnTemplateMenuHide, btnTemplateMenuShow, pnlLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnStampsMenuHide.Visibility = Visibility.Visible;
                    StampsLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnStampsMenuHide, btnStampsMenuShow, StampsLeftMenu);
                    _selectedTab = SelectedTab.Stamps;
                    break;

                case SelectedTab.Text:
                    ShowHideMenu("sbHideLeftMenu", btnTextMenuHide, btnTextMenuShow, TextLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnStampsMenuHide.Visibility = Visibility.Visible;
                    StampsLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnStampsMenuHide, btnStampsMenuShow, StampsLeftMenu);
                    btnTextMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Stamps;
                    break;

                case SelectedTab.Voucher:
                    ShowHideMenu("sbHideLeftMenu", btnVoucherMenuHide, btnVoucherMenuShow, VoucherLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnStampsMenuHide.Visibility = Visibility.Visible;
                    StampsLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnStampsMenuHide, btnStampsMenuShow, StampsLeftMenu);
                    btnVoucherMenuShow.Visibility = Visibility.Hidden;

                    _selectedTab = SelectedTab.Stamps;
                    break;

                case SelectedTab.Forms:
                    ShowHideMenu("sbHideLeftMenu", btnFormsMenuHide, btnFormsMenuShow, FormsLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnStampsMenuHide.Visibility = Visibility.Visible;
                    StampsLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnStampsMenuHide, btnStampsMenuShow, StampsLeftMenu);
                    btnFormsMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Stamps;
                    break;

                case SelectedTab.Image:
                    ShowHideMenu("sbHideLeftMenu", btnImageMenuHide, btnImageMenuShow, ImageLeftMenu);
                    await System.Threading.Tasks.Task.Delay(100);
                    btnStampsMenuHide.Visibility = Visibility.Visible;
                    StampsLeftMenu.Visibility = Visibility.Visible;
                    ShowHideMenu("sbShowLeftMenu", btnStampsMenuHide, btnStampsMenuShow, StampsLeftMenu);
                    btnImageMenuShow.Visibility = Visibility.Hidden;
                    _selectedTab = SelectedTab.Stamps;
                    break;

                // The stamps menu is already open, so nothing slides.
                case SelectedTab.Stamps:

                    break;
            }

            UpdateSidePanelButtons(_selectedTab);
        }

        /// <summary>
        /// Slides the stamps menu out and marks no tab open; the stamps show button is hidden again
        /// after 300 ms.
        /// </summary>
        private async void btnLeftStampsMenuHide_Click(object sender, RoutedEventArgs e)
        {
            ShowHideMenu("sbHideLeftMenu", btnStampsMenuHide, btnStampsMenuShow, StampsLeftMenu);
            _selectedTab = SelectedTab.None;
            UpdateSidePanelButtons(_selectedTab);
            await System.Threading.Tasks.Task.Delay(300);
            btnStampsMenuShow.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shared step of every menu change: closes the popups, starts the storyboard named by the
        /// key from the window's Resources with pnl as its target, and flips the two toggles. The
        /// keys used here are sbShowLeftMenu and sbHideLeftMenu; a key missing from Resources gives
        /// null and the Begin call then throws a NullReferenceException.
        /// </summary>
        private void ShowHideMenu(string storyboard, Button btnHide, Button btnShow, DockPanel pnl)
        {
            HideControls();
            ((Storyboard)Resources[(object)storyboard]).Begin(pnl);
            // "Show" is tested first, so a key containing both words counts as a show; a key with
            // neither leaves both buttons unchanged.
            if (storyboard.Contains("Show"))
            {
                btnHide.Visibility = Visibility.Visible;
                btnShow.Visibility = Visibility.Hidden;
            }
            else if (storyboard.Contains("Hide"))
            {
                btnHide.Visibility = Visibility.Hidden;
                btnShow.Visibility = Visibility.Visible;
            }
        }

        #endregion SlidingMenus

        #region Undo_Redo

        /// <summary>
        /// Must run after every push to or clear of the undo and redo stacks; undo is enabled
        /// exactly when C.OperatingProcessesStack holds an entry, redo exactly when
        /// C.UndoneProcessesStack does.
        /// </summary>
        public void UpdateUndoRedoButtonsState()
        {
            if (C.OperatingProcessesStack.Count == 0)
            {
                //undo disable
                _vm.IsUndoBtnEnabled = false;
            }
            else
            {
                //undo enable
                _vm.IsUndoBtnEnabled = true;
            }

            if (C.UndoneProcessesStack.Count == 0)
            {
                //redo disable
                _vm.IsRedoBtnEnabled = false;
            }
            else
            {
                //redo enable
                _vm.IsRedoBtnEnabled = true;
            }
        }

        #endregion Undo_Redo

        /// <summary>
        /// Returns true when the caller may replace the canvas. With no unsaved changes it returns
        /// true at once. Otherwise an OK/Cancel box is shown: a true dialog result with Cancel
        /// returns false and keeps IsChanged; a true result with any other button clears IsChanged
        /// and returns true; a false or null dialog result returns true and leaves IsChanged set.
        /// </summary>
        public bool DiscardChanges()
        {
            if (IsChanged)
            {
                var caption = AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Messages.DiscardChanges.Caption");
                var heading = AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Messages.DiscardChanges.Heading");
                var message = new CustomMessageBox { Caption = caption, InstructionHeading = heading, InstructionText = string.Empty };
                message.SetButtonsPredefined(EnumPredefinedButtons.OkCancel);
                var result = message.ShowDialog();
                // ShowDialog returns a nullable bool; only a true value leads to reading the
                // button the user pressed.
                if (result.HasValue && result.Value)
                {
                    if (message.CustomCustomDialogResult == EnumDialogResults.Cancel)
                        return false;
                    else
                        IsChanged = false;
                        return true;
                }
                else
                    return true;
            }
            else
                IsChanged = false;
                return true;

        }

        /// <summary>
        /// Passes wheel scrolling from an inner control to its container: the original event is
        /// marked handled so the sender does not scroll, and a copy with the same device, time and
        /// delta is raised on the sender's logical parent, from where it bubbles on up the tree.
        /// The sender must be a Control whose Parent is a UIElement.
        /// </summary>
        private void MouseWheelEventHandler(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

        #region ListViews Implementations

        /// <summary>
        /// Loads the template picked in the baby list. Items are path strings that
        /// FormatTemplateName turns into a template name. DiscardChanges asks first; if it returns
        /// false the canvas stays as it is while the list keeps its new selection. Picking the
        /// entry that is already selected raises no SelectionChanged, so it reloads nothing.
        /// </summary>
        private void BabySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (BabyList.SelectedItem != null)
            {
                if (DiscardChanges())
                {
                    var selecteditem = (string)BabyList.SelectedItem;

                    var TemplateToLoad = FormatTemplateName(selecteditem);

                    LoadTemplate(TemplateToLoad);
                }
            }
        }

        /// <summary>
        /// WeddingList, ChristmasList, VoucherList, PartyList, CondolencyList, OtherList and
        /// BirthdayList below follow the same path as BabySelectionChanged and differ only in the
        /// list they read.
        /// </summary>
        private void WeddingSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (WeddingList.SelectedItem != null)
            {
                if (DiscardChanges())
                {
                    var selecteditem = (string)WeddingList.SelectedItem;

                    var TemplateToLoad = FormatTemplateName(selecteditem);

                    LoadTemplate(TemplateToLoad);
                }
            }
        }

        private void ChristmasSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ChristmasList.SelectedItem != null)
            {
                if (DiscardChanges())
                {
                    var selecteditem = (string)ChristmasList.SelectedItem;

                    var TemplateToLoad = FormatTemplateName(selecteditem);

                    LoadTemplate(TemplateToLoad);
                }
            }
        }

        private void VoucherSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (VoucherList.SelectedItem != null)
            {
                if (DiscardChanges())
                {
                    var selecteditem = (string)VoucherList.SelectedItem;

                    var TemplateToLoad = FormatTemplateName(selecteditem);

                    LoadTemplate(TemplateToLoad);
                }
            }
        }

        private void PartySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PartyList.SelectedItem != null)
            {
                if (DiscardChanges())
                {
                    var selecteditem = (string)PartyList.SelectedItem;

                    var TemplateToLoad = FormatTemplateName(selecteditem);

                    LoadTemplate(TemplateToLoad);
                }
            }
        }

        private void CondolencySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CondolencyList.SelectedItem != null)
            {
                if (DiscardChanges())
                {
                    var selecteditem = (string)CondolencyList.SelectedItem;

                    var TemplateToLoad = FormatTemplateName(selecteditem);

                    LoadTemplate(TemplateToLoad);
                }
            }
        }

        private void OtherSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (OtherList.SelectedItem != null)
            {
                if (DiscardChanges())
                {
                    var selecteditem = (string)OtherList.SelectedItem;

                    var TemplateToLoad = FormatTemplateName(selecteditem);

                    LoadTemplate(TemplateToLoad);
                }
            }
        }

        private void BirthdaySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (BirthdayList.SelectedItem != null)
            {
                if (DiscardChanges())
                {
                    var selecteditem = (string)BirthdayList.SelectedItem;

                    var TemplateToLoad = FormatTemplateName(selecteditem);

                    LoadTemplate(TemplateToLoad);
                }
            }
        }

        #endregion ListViews Implementations
        #region Localiztion

        /// <summary>
        /// Drops the first three characters, e.g. "en_Party" becomes "Party"; a null name passes
        /// through as null through ?., and a name shorter than three characters throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetTemplateName_EN(string templateName)
        {
            return templateName?.Substring(3);
        }

        /// <summary>
        /// Turns a list path into a template name: removes the last four characters, keeps the text
        /// after the last backslash, and drops three leading characters when an underscore remains.
        /// Example: "C:\T\en_Party1.png" → "C:\T\en_Party1" → "en_Party1" → "Party1", while
        /// "C:\T\Party1.png" ends as "Party1" with nothing dropped. Any underscore triggers the
        /// cut, so "Happy_Day" would become "py_Day". A path shorter than four characters throws.
        /// </summary>
        private string FormatTemplateName(string templateName)
        {
            templateName = templateName.Remove(templateName.Length - 4);
            templateName = templateName.Substring(templateName.LastIndexOf('\\') + 1);

            if (templateName.Contains("_"))
            {
                templateName = GetTemplateName_EN(templateName);
            }
            return templateName;
        }
        #endregion

        #region TemplateFileOperations

        /// <summary>
        /// Replaces the canvas with a new instance of the template whose name was given. The
        /// orientation comes from the template's height, both undo stacks are cleared because their
        /// entries point at controls of the replaced canvas, and _isLoaded is cleared so the next
        /// save asks for a path. When no type is found, only the popups close and the shadow border
        /// appears.
        /// </summary>
        public void LoadTemplate(string TemplateToLoad)
        {
            HideControls();
            TemplateShadowBorder.Visibility = Visibility.Visible;
            IsWhiteBackground = false;
            var Temp_Type = C.FindTemplateType(TemplateToLoad);

            try
            {
                if (Temp_Type != null)
                {
                    var w = (UserControl)Activator.CreateInstance(Temp_Type);
                    //Set Default Orientatio to the Lodaed template

                    switch (w.Height.ToString())
                    {
                        // Height as text: 400 Square, 560 Portrait, 800 Custom, 310 Voucher310,
                        // 199 or 200 Voucher200. Any other height, including "NaN" for a template
                        // with no explicit Height, leaves the view model and _selectedorientation
                        // as they were.
                        case "400":
                            _vm.ChangeToSquare();
                            _selectedorientation = CardOrientation.Square;
                            break;


                        case "560":
                            {
                                _vm.ChangeToPortrait();
                                _selectedorientation = CardOrientation.Portrait;
                                break;
                            }

                        case "800":

                            _vm.ChangeToCustom();
                            _selectedorientation = CardOrientation.Custom;
                            break;

                        case "310":
                            _vm.ChangeToVoucher310(); ;
                            _selectedorientation = CardOrientation.Voucher310;
                            break;

                        case "199":
                        case "200":
                            _vm.ChangeToVoucher200();
                            _selectedorientation = CardOrientation.Voucher200;
                            break;
                    }

                    TemplateDockPanel.Children.Clear();

                    // UpdateLayout measures and arranges the new template at once, so later
                    // GetChildOfType<Canvas> calls find its canvas laid out.
                    TemplateDockPanel.Children.Add(w); UpdateLayout();
                    SelectedTemplate = w;

                    // Decided by the template's full type name, the same test Save later repeats
                    // through SelectedTemplate.
                    if (C.HasWhiteBackground(w.GetType().ToString()))
                    {
                        IsWhiteBackground = true;
                    }
                    else
                    {
                        IsWhiteBackground = false;
                    }

                    _isLoaded = false;
                    _TemplateRendered = true;

                    C.OperatingProcessesStack.Clear();
                    C.UndoneProcessesStack.Clear();

                    UpdateUndoRedoButtonsState();

                    // Gift-card templates open the voucher menu; ShowHideVoucherMenu is async
                    // void, so this method carries on before that slide finishes.
                    if (_selectedCardtype == SelectedCardType.GiftCard)
                    {
                        ShowHideVoucherMenu();
                    }

                    // Leaves mass export unchecked for the new template.
                    ResetMassExportToggle();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; whatever steps ran before the failure stay
                // in effect.
                AbstractApplication.Log.Error(ex.Message);
            }
        }

        #endregion TemplateFileOperations

        /// <summary>
        /// Restores the stored workspace bounds once they have been saved on an earlier close;
        /// otherwise sets the size to 80% of the primary screen, e.g. 1920 × 1080 gives 1536 × 864.
        /// Left and Top are not set on this path.
        /// </summary>
        private void CenterWindowOnScreen()
        {
            if (Settings.Instance.IsWorkSpaceWindowSizeChanged)
            {
                RestoreWorkSpaceWindowPosition(this);
                return;
            }


            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            Width = screenWidth * .8;
            Height = screenHeight * .8;
        }

        /// <summary>
        /// Places the window using the stored bounds; all four of left, top, width and height must
        /// be stored, or nothing changes. No monitor at the rectangle's centre: centre the size on
        /// the primary. Fully inside its monitor: use the rectangle as stored. Partly outside:
        /// centre it on the monitor holding its centre. The maximized state is applied last, after
        /// the normal bounds are set.
        /// </summary>
        public void RestoreWorkSpaceWindowPosition(Window window)
        {
            if (this == null)
                return;

            if (!(Settings.Instance.WorkSpaceLeft.HasValue &&
                Settings.Instance.WorkSpaceTop.HasValue &&
                Settings.Instance.WorkSpaceWidth.HasValue &&
                Settings.Instance.WorkSpaceHeight.HasValue))
                return;

            var left = Settings.Instance.WorkSpaceLeft.Value;
            var top = Settings.Instance.WorkSpaceTop.Value;
            var width = Settings.Instance.WorkSpaceWidth.Value;
            var height = Settings.Instance.WorkSpaceHeight.Value;

            // Centre of the stored rectangle, used only to choose a monitor, e.g. left 100, top
            // 50, width 800, height 600 gives (500, 350).
            var centerOfRectangleX = left + (width / 2);
            var centerOfRectangleY = top + (height / 2);

            //find on which monitor is rectangle located
            var all = MonitorHelper.GetAllMonitors();
            var monitorWhereRectangleLies = MonitorHelper.GetMonitorFromPoint(all, centerOfRectangleX, centerOfRectangleY);
            if (monitorWhereRectangleLies == null)
            {
                //the stored rectangle lies on no connected monitor,
                //in that case take the primary as rectangle destination
                var primary = all.Find(p => p.IsPrimary);
                if (primary != null)
                {
                    var appRect = MonitorHelper.GetCenteredAppRectInMonitor(primary, width, height);
                    if (appRect != null)
                    {
                        window.Left = appRect.Value.Left;
                        window.Top = appRect.Value.Top;
                        window.Width = appRect.Value.Width;
                        window.Height = appRect.Value.Height;
                    }
                }
            }
            else if (MonitorHelper.IsRectangleCompletelyInMonitor(monitorWhereRectangleLies, new Rect(left, top, width, height)))
            {
                //if rectangle is completely in monitor, set rectangle to it
                window.Left = left;
                window.Top = top;
                window.Width = width;
                window.Height = height;
            }
            else
            {
                //rectangle doesn't lie completely in the monitor area,
                //so let's center it on the monitor where its center lies
                var appRect = MonitorHelper.GetCenteredAppRectInMonitor(monitorWhereRectangleLies, width, height);
                if (appRect != null)
                {
                    window.Left = appRect.Value.Left;
                    window.Top = appRect.Value.Top;
                    window.Width = appRect.Value.Width;
                    window.Height = appRect.Value.Height;
                }
            }

            if (Settings.Instance.IsWorkSpaceWindowMaximized)
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Opens the shape popup for the image MouseDownHandler just selected. When
        /// C.IsEditableForm accepts the local control's type, its Acolor property is read through
        /// reflection, must hold a SolidColorBrush, and seeds FormsColorButton before the popup
        /// with the color picker opens; other items get the plain FigurePopup. A missing Acolor
        /// makes GetProperty return null and the call throw; that and a non-solid brush end in the
        /// catch and are logged.
        /// </summary>
        private void InitializeFigurePopup()
        {
            try
            {
                if (C.IsEditableForm(_Localcontentcontrol.GetType()))
                {
                    var ColorProperty = _Localcontentcontrol.GetType().GetProperty("Acolor");
                    C.SelectedEditableForm = _Localcontentcontrol;
                    FormsColorButton.SelectedColor = ((SolidColorBrush)ColorProperty.GetValue(_Localcontentcontrol, null)).Color;
                    FigurePopupWithColorPicker.PlacementTarget = _Gloablcontentcontrol;
                    FigurePopupWithColorPicker.IsOpen = true;
                }
                else
                {
                    FigurePopup.PlacementTarget = _Gloablcontentcontrol;
                    FigurePopup.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                AbstractApplication.Log.Error("Error while initializing Figure Popup" + ex.Message);
            }
        }

        /// <summary>
        /// Brings the text popup's controls in line with SelectedText: bold, italic and underline
        /// buttons are lit with the highlight brush or made transparent, the current alignment's
        /// button is lit, and the font list and size combo box select the text's font and size.
        /// </summary>
        private void UpdateTextPopup()
        {
            // All three alignment buttons are cleared first so only the current one ends up lit;
            // Justify lights none.
            LeftAllignmentButton.Background = Brushes.Transparent;
            RightAllignmentButton.Background = Brushes.Transparent;
            CenterAllignmentButton.Background = Brushes.Transparent;
            BrushConverter bc = new BrushConverter();
            if (SelectedText != null)
            {
                if (SelectedText.FontWeight == FontWeights.Bold)
                {
                    BoldButton.Background = (Brush)bc.ConvertFrom("#CC119EDA");
                }
                else
                {
                    BoldButton.Background = Brushes.Transparent;
                }

                if (SelectedText.FontStyle == FontStyles.Italic)
                {
                    ItalicButton.Background = (Brush)bc.ConvertFrom("#CC119EDA");
                }
                else
                {
                    ItalicButton.Background = Brushes.Transparent;
                }

                // Compared against the TextDecorations.Underline collection that
                // UnderlinecButtonClick assigns.
                if (SelectedText.TextDecorations == TextDecorations.Underline)
                {
                    UnderlineButton.Background = (Brush)bc.ConvertFrom("#CC119EDA");
                }
                else
                {
                    UnderlineButton.Background = Brushes.Transparent;
                }

                switch (SelectedText.TextAlignment)
                {
                    case TextAlignment.Left:
                        LeftAllignmentButton.Background = (Brush)bc.ConvertFrom("#CC119EDA");
                        break;

                    case TextAlignment.Right:
                        RightAllignmentButton.Background = (Brush)bc.ConvertFrom("#CC119EDA");
                        break;

                    case TextAlignment.Center:
                        CenterAllignmentButton.Background = (Brush)bc.ConvertFrom("#CC119EDA");
                        break;
                }

                // As in InitializeFontList, only the text after the last '#' is compared.
                string f_name = SelectedText.FontFamily.ToString();
                if (f_name.Contains("#"))
                {
                    f_name = f_name.Substring(f_name.LastIndexOf('#') + 1);
                }
                for (int i = 0; i < FontList.Items.Count; i++)
                {
                    // Takes the text after the last colon, skipping the colon and the space after
                    // it, so an item whose ToString ends in ": Foo" yields "Foo". The comparison
                    // ignores case, and since the loop does not stop, the last matching item is
                    // the one selected.
                    var Font_name = FontList.Items[i].ToString().Substring(FontList.Items[i].ToString().LastIndexOf(':') + 2);

                    if (f_name.Equals(Font_name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        FontList.SelectedIndex = i;
                        FontList.ScrollIntoView(FontList.Items[i]);
                    }
                }

                // Selects the size entry for the text; sizes missing from the even 2–98 list leave
                // the combo box as it was.
                UpdateComboboxTextSize(SelectedText.FontSize);
            }
        }

        /// <summary>
        /// Selects the entry equal to newsize; the list holds boxed doubles, so Equals compares
        /// values, e.g. 18.0 matches index 8 (2 at index 0, 4 at 1, … 18 at 8). No match leaves the
        /// selection unchanged.
        /// </summary>
        private void UpdateComboboxTextSize(double newsize)
        {
            try
            {
                for (int i = 0; i < SizeComboBox.Items.Count; i++)
                {
                    if (SizeComboBox.Items[i].Equals(newsize))
                    {
                        SizeComboBox.SelectedIndex = i;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                AbstractApplication.Log.Error("Size not found combobox" + ex);
            }
        }

        /// <summary>
        /// Closes all three popups and, once something has been selected, clears the selection on
        /// the last global content control.
        /// </summary>
        public void HideControls()
        {
            TextPopup.IsOpen = false;
            FigurePopup.IsOpen = false;
            FigurePopupWithColorPicker.IsOpen = false;

            if (Selected)
            {
                _Gloablcontentcontrol.SetValue(Selector.IsSelectedProperty, false);
            }
        }

        #region Mouse Events

        
        /// <summary>
        /// Handles every press on the canvas and sets IsChanged first, even when nothing ends up
        /// selected. The hit test returns the topmost visual at the press point; a text visual
        /// selects its text box and opens the text popup, an image inside a layered item selects
        /// that item and opens the shape popup, and any other hit only clears the old selection
        /// once one exists. A press that hits nothing is logged.
        /// </summary>
        public void MouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            IsChanged = true;
            var res = VisualTreeHelper.HitTest(myCanvas, e.GetPosition(myCanvas));
            if (res != null)
            {

                // Clears the previous item's selection before the new one is worked out.
                if (Selected)
                {
                    _SelectedControl.SetValue(Selector.IsSelectedProperty, false);
                }

                #region ClickedItemHandling

                // The hit visual is matched by its runtime type name; for text it is a drawing
                // visual inside the TextBox, not the TextBox itself, so the text box is found with
                // FindAncestor.
                var type = res.VisualHit.GetType().ToString();
                if (type.Contains("TextBoxView") || type.Contains("TextBoxLineDrawingVisual"))
                {
                    HideControls();
                    var textbox = res.VisualHit.FindAncestor<TextBox>();
                    _Localcontentcontrol = res.VisualHit.FindAncestor<ContentControl>();
                    _Gloablcontentcontrol = _Localcontentcontrol.FindAncestor<ContentControl>();
                    _SelectedControl = _Gloablcontentcontrol;
                    SelectedText = textbox;
                    TextPopup.PlacementTarget = _Gloablcontentcontrol;
                    // Later changes to the selected text then close the popup and mark the card
                    // changed, through SelectedText_TextChanged.
                    SelectedText.TextChanged += SelectedText_TextChanged;
                    C.SelectedText = SelectedText;
                    UpdateTextPopup();
                    TemplateDockPanel.GetChildOfType<Canvas>().UpdateLayout();
                    TextPopup.IsOpen = true;
                    Selected = true;

                    FontList.SelectedItem = SelectedText.FontFamily;
                    // The color picker takes the text's color; this cast expects a SolidColorBrush
                    // foreground.
                    var x = SelectedText.Foreground as SolidColorBrush;
                    CustomColorButton.SelectedColor = x.Color;
                }
                // Only an exact Image match counts; other hits fall through without selecting
                // anything new.
                if (type == "System.Windows.Controls.Image")
                {
                    HideControls();
                    _Localcontentcontrol = res.VisualHit.FindAncestor<ContentControl>();
                    _Gloablcontentcontrol = _Localcontentcontrol.FindAncestor<ContentControl>();
                    // Z index 0 is the background layer, where LoadEmptyTemplate puts the color
                    // background, while items added through AddShapetoCanvas or AddTexttoCanvas
                    // get at least 1; images in a control at Z 0 are not selected.
                    if (Panel.GetZIndex(_Gloablcontentcontrol) != 0)
                    {
                        Selected = true;
                        SelectedText = null;
                        _SelectedControl = _Gloablcontentcontrol;
                        _SelectedElement = res.VisualHit;
                        _Gloablcontentcontrol.SetValue(Selector.IsSelectedProperty, true);
                        _Gloablcontentcontrol.Focus();
                        InitializeFigurePopup();
                    }
                }

                #endregion ClickedItemHandling
            }
            else
            {
                AbstractApplication.Log.Error("Target selected is null");
            }
        }

        /// <summary>
        /// Skipped while C.MassExportInProgress is set, so text filled in during a mass export
        /// neither marks the card changed nor closes the popup.
        /// </summary>
        public void SelectedText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!C.MassExportInProgress)
            {
                IsChanged = true;
                TextPopup.IsOpen = false;
            }
        }

        #endregion Mouse Events

        /// <summary>
        /// Runs after the window's first render: hides the startup view's loader overlay and hides
        /// the main window, both through their static handles.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            StartupWindowView.handle.LoaderOverlayGrid.Visibility = Visibility.Collapsed;
            MainWindow.handle.Hide();
            
        }

        

        #region Save

        /// <summary>
        /// Runs once a project file has been written: plays SaveStoryBoard, whose Completed event
        /// starts InitializeSavebutton, switches the label to the translated "saved" text, clears
        /// IsChanged and hides the loader that Save or UpdateSavedProject showed.
        /// </summary>
        private void SaveCompleted()
        {
            var savestoryBoard = (Storyboard)FindResource("SaveStoryBoard");
            savestoryBoard.Completed += InitializeSavebutton;
            savestoryBoard.Begin();
            savetext.Text = AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.SidePanel.Saved");
            IsChanged = false;
            _vm.IsLoaderOverlayVisible = false;
            _vm.IsLoaderControlVisible = false;
        }

        /// <summary>
        /// Plays SaveCompletedStoryBoard, then after 2.5 seconds puts the label back to the
        /// translated "save" text.
        /// </summary>
        private async void InitializeSavebutton(object sender, EventArgs e)
        {
            var savecompletestoryveBoard = (Storyboard)FindResource("SaveCompletedStoryBoard");
            savecompletestoryveBoard.Begin();
            await System.Threading.Tasks.Task.Delay(2500);
            savetext.Text = AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.SidePanel.Save");
        }

        #endregion Save

        #region DragAndDrop

        /// <summary>
        /// Wraps a dropped image file in the layout Save later recognizes as an image: a 120 × 100
        /// designer-styled ContentControl, at least 50 × 50, holding an inner ContentControl that
        /// holds the Image. item must be an absolute path or URI, otherwise the Uri constructor
        /// throws here without a catch.
        /// </summary>
        public void DropImageOnCanvas(Canvas targetCanvas, string item, double x, double y)
        {
            IsChanged = true;
            var image = new Image();
            image.Source = new BitmapImage(new Uri(item));
            // The image takes no hits, so presses reach the wrapping controls.
            image.IsHitTestVisible = false;
            var _templateCanvas = TemplateDockPanel.GetChildOfType<Canvas>();
            var _contentControl = new ContentControl();
            var _holdcontentControl = new ContentControl();
            _contentControl.MinHeight = 50;
            _contentControl.MinWidth = 50;
            _contentControl.Height = 100;
            _contentControl.Width = 120;
            _contentControl.Style = TryFindResource("DesignerItemStyle") as Style;
            _holdcontentControl.Content = image;
            _contentControl.Content = _holdcontentControl;
            AddShapetoCanvas(_contentControl, x, y, true);
        }

        /// <summary>
        /// Adds an item at (x, y) above everything else and records it for undo. GetMaxZ runs after
        /// the Add, while the new item still has the default Z 0, so the result is one above the
        /// old maximum: a canvas with the background at 0 and items at 1 and 2 gives the new item
        /// 3. No canvas in TemplateDockPanel only logs.
        /// </summary>
        public void AddShapetoCanvas(ContentControl content, double x, double y, bool IsImage = false)
        {
            IsChanged = true;
            var _templateCanvas = TemplateDockPanel.GetChildOfType<Canvas>();
            if (_templateCanvas != null)
            {
                _templateCanvas.Children.Add(content);
                Canvas.SetLeft(content, x);
                Canvas.SetTop(content, y);
                var maxZ = GetMaxZ();
                Panel.SetZIndex(content, maxZ + 1);
                // The AddItem record keeps the control and its position for undo; every record
                // takes the current C.ProcessID, which is then advanced.
                var process = new OperatingProcess(C.ProcessID, ProcessType.AddItem, content, x, y, 0, 0, 0, 0, null, null, null,0,0,false,false,false,0,null,null);
                C.OperatingProcessesStack.Push(process);
                C.ProcessID++;
                UpdateUndoRedoButtonsState();
                // Image additions are logged through the same error log the class uses for all its
                // messages.
                if (IsImage)
                    AbstractApplication.Log.Error("Image Added");
            }
            else
                AbstractApplication.Log.Error("Template not Loaded");
        }

        /// <summary>
        /// Creates the form named by a dragged path and places it through AddShapetoCanvas. The
        /// name is the text between the last '/' and the last four characters, e.g.
        /// "Forms/Star.png" gives "Star". When the type lookup returns null nothing is added; an
        /// exception while creating or coloring the form is logged.
        /// </summary>
        public void DropOnCanvas(Canvas targetCanvas, string item, double x, double y)
        {
            IsChanged = true;
            AbstractApplication.Log.Error("Canvas Drop");
            var _contentControl = new ContentControl();
            _contentControl.MinHeight = 50;
            _contentControl.MinWidth = 50;
            _contentControl.Height = 100;
            _contentControl.Width = 120;
            _contentControl.Style = TryFindResource("DesignerItemStyle") as Style;
            var filename = item.Remove(item.Length - 4);
            var Form_type = C.FindFormType(filename.Substring(filename.LastIndexOf('/') + 1));
            try
            {
                if (Form_type != null)
                {
                    o = Activator.CreateInstance(Form_type);
                    u = (UserControl)o;
                    // On a white background editable forms start black through their Acolor
                    // property, except those whose type name contains "Hearts", which keep their
                    // own color.
                    if (C.IsEditableForm(u.GetType()) && (!u.GetType().ToString().Contains("Hearts")) && IsWhiteBackground)
                    {
                        var ColorProperty = u.GetType().GetProperty("Acolor");
                        ColorProperty.SetValue(u, Brushes.Black);
                    }
                    // The form takes no hits, so presses reach its wrapping ContentControl.
                    u.IsHitTestVisible = false;
                    _contentControl.Content = u; 
                    AddShapetoCanvas(_contentControl, x, y);
                }
            }
            catch (Exception ex)
            {
                AbstractApplication.Log.Error("Error dropping object on canvas " + ex.Message);
            }
        }

        /// <summary>
        /// Places whatever was dropped 50 units up and left of the pointer, e.g. a drop at (300,
        /// 200) lands at (250, 150). The three formats are checked independently: "myData" adds a
        /// form, "myData2" an image and "FontData" a text.
        /// </summary>
        private void CanvasDrop(object sender, DragEventArgs e)
        {
            var xis = e.GetPosition(myCanvas).X - 50;
            var yis = e.GetPosition(myCanvas).Y - 50;
            AbstractApplication.Log.Error(xis.ToString() + "  " + yis.ToString());
            if (e.Data.GetDataPresent("myData"))
            {
                string item = e.Data.GetData("myData") as string;
                DropOnCanvas(sender as Canvas, item, xis, yis);
            }
            if (e.Data.GetDataPresent("myData2"))
            {
                string item = e.Data.GetData("myData2") as string;
                DropImageOnCanvas(sender as Canvas, item, xis, yis);
            }
            if (e.Data.GetDataPresent("FontData"))
            {
                string item = e.Data.GetData("FontData") as string;
                DropTextOnCanvas(sender as Canvas, item, xis, yis);
            }
        }

        /// <summary>
        /// Stores the press point for the MouseMove handlers; it is relative to the window root
        /// because GetPosition gets null.
        /// </summary>
        private void CommunList_MouseLeftButtonDown(object sender,
                                                   MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Starts a form drag from a source list once the pointer has moved, with the left button
        /// down, farther than the system's minimum drag distance on either axis. The list item
        /// under the pointer is found by walking up from the original source, and its data item
        /// must be a string. DoDragDrop does not return until the drop ends, so CanvasDrop runs
        /// before the adorner cleanup below.
        /// </summary>
        private void List_MouseMove(object sender, MouseEventArgs e)
        {
            System.Windows.Point mousePos = e.GetPosition(null);
            Vector diff = _startPoint - mousePos;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    var content = sender as ListView;
                    var listViewItem = FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);

                    if (listViewItem == null)
                        return;

                    // Find the data behind the ContentControl_called myData

                    string myString = (string)content.ItemContainerGenerator.
                        ItemFromContainer(listViewItem);
                    AbstractApplication.Log.Error(myString);

                    // Initialize the drag & drop operation
                    DataObject dragData = new DataObject("myData", myString);
                    DragDrop.DoDragDrop(listViewItem, dragData, DragDropEffects.Move);
                    if (_adorner != null)
                    {
                        AdornerLayer.GetAdornerLayer(OverlayGrid).Remove(_adorner);
                        _adorner = null;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a half-transparent copy of the list item, offset 150 to the right and 50 down,
        /// and adds it to OverlayGrid's adorner layer when there is one.
        /// </summary>
        private void InitialiseAdorner(ListViewItem listViewItem)
        {
            VisualBrush _brush = new VisualBrush(listViewItem);
            _adorner = new DragAdorner(listViewItem, listViewItem.RenderSize, _brush);
            _adorner.Opacity = 0.5;
            _adorner.OffsetLeft = 150;
            _adorner.OffsetTop = 50;

            _layer = AdornerLayer.GetAdornerLayer(OverlayGrid);
            if (_layer != null)
            {
                _layer.Add(_adorner);
            }
        }

        //helper method to walk up the visual tree looking for an anscestor of a specific type
        private static T FindAnchestor<T>(DependencyObject current)
    where T : DependencyObject
        {
            // The start object is checked before its parents, so a ListViewItem passed in returns
            // itself; reaching the top without a match returns null. VisualTreeHelper.GetParent
            // accepts only Visual and Visual3D objects.
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        // determines whether the dragged data is desired
        private void CanvasDragEnter(object sender, DragEventArgs e)
        {
            AbstractApplication.Log.Error("Canvas Enter");
            if (!e.Data.GetDataPresent("myData") || !e.Data.GetDataPresent("myData2") || (sender == e.Source) || !e.Data.GetDataPresent("FontData"))
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Same as List_MouseMove, but packs the item under "myData2", which CanvasDrop hands to
        /// DropImageOnCanvas.
        /// </summary>
        private void ImageList_MouseMove(object sender, MouseEventArgs e)
        {
            System.Windows.Point mousePos = e.GetPosition(null);
            Vector diff = _startPoint - mousePos;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    var content = sender as ListView;
                    var listViewItem = FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);

                    if (listViewItem == null)
                        return;

                    // Find the data behind the ContentControl_called myData

                    string myString = (string)content.ItemContainerGenerator.
                        ItemFromContainer(listViewItem);
                    AbstractApplication.Log.Error(myString);

                    // Initialize the drag & drop operation
                    DataObject dragData = new DataObject("myData2", myString);
                    
                    DragDrop.DoDragDrop(listViewItem, dragData, DragDropEffects.Move);
                    if (_adorner != null)
                    {
                        AdornerLayer.GetAdornerLayer(OverlayGrid).Remove(_adorner);
                        _adorner = null;
                    }
                }
            }
        }

        #endregion DragAndDrop

        #region Events

        /// <summary>
        /// Popups stay open when the window loses focus, so the text and shape popups are closed
        /// here; FigurePopupWithColorPicker is left as it is.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            TextPopup.IsOpen = false;
            FigurePopup.IsOpen = false;
        }

       

        /// <summary>
        /// Delete command from the UI; same removal as the Delete key.
        /// </summary>
        private void DeleteLayer(object sender, RoutedEventArgs e)
        {
            RemoveSelectedItem();
        }

        /// <summary>
        /// Removes the selected item, but only when it is a direct child of the template's canvas,
        /// so a stale or inner selection removes nothing. Removing the mass-export text asks first:
        /// No cancels, Yes also unchecks mass export, and a false or null dialog result goes on
        /// with the removal. Items above the removed one move down one layer so Z indexes stay
        /// contiguous, e.g. layers 1, 2, 3 with 2 removed leave 1 and 2.
        /// </summary>
        private void RemoveSelectedItem()
        {
            if (_SelectedControl != null && TemplateDockPanel.GetChildOfType<Canvas>()?.Children.Contains(_SelectedControl) == true)
            {
                HideControls();
                if (SelectedText != null && SelectedText.Name.Equals("MassExportText"))
                {
                    var caption = AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Messages.RemoveMassExport.Caption");
                    var heading = AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Messages.RemoveMassExport.Heading");
                    var message = new CustomMessageBox { Caption = caption, InstructionHeading = heading, InstructionText = string.Empty };
                    message.SetButtonsPredefined(EnumPredefinedButtons.YesNo);
                    var result = message.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        if (message.CustomCustomDialogResult == EnumDialogResults.No)
                            return;
                        _vm.MassExportIsChecked = false;
                    }
                }
                // This local myCanvas is the template's canvas, not the window's myCanvas field
                // used for hit testing. The foreach casts each child to ContentControl, so every
                // canvas child must be one.
                var myCanvas = TemplateDockPanel.GetChildOfType<Canvas>();
                var oldZ = Panel.GetZIndex(_SelectedControl);
                foreach (ContentControl item in myCanvas.Children)
                {
                    var Z = Panel.GetZIndex(item);
                    if (Z > oldZ)
                    {
                        Panel.SetZIndex(item, Z - 1);
                    }
                }
                // Records the old Z so undo can put the item back in its layer; the record is
                // pushed before the item leaves the canvas.
                var process = new OperatingProcess(C.ProcessID, ProcessType.Removeitem, _SelectedControl, 0, 0, 0, 0, 0, oldZ, null, null, null,0,0,false,false,false,0,null,null);
                C.OperatingProcessesStack.Push(process);
                C.ProcessID++;
                UpdateUndoRedoButtonsState();
                myCanvas.Children.Remove(_SelectedControl);
            }
        }

        /// <summary>
        /// Raises the selected item one layer by swapping Z with the item exactly one above:
        /// selected at 2 and another at 3 become 3 and 2. At the top layer nothing changes, and
        /// when no item holds exactly CurZ + 1 no swap or record happens.
        /// </summary>
        private void Moveforward(object sender, RoutedEventArgs e)
        {
            if (_SelectedControl != null)
            {
                var myCanvas = TemplateDockPanel.GetChildOfType<Canvas>();

                var CurZ = Panel.GetZIndex(_SelectedControl);
                AbstractApplication.Log.Error("Current Z = " + CurZ);
                if (CurZ == GetMaxZ())
                {
                    AbstractApplication.Log.Error("already on top , Max : " + GetMaxZ());
                    return;
                }
                else
                {
                    foreach (ContentControl item in myCanvas.Children)
                    {
                        var Z = Panel.GetZIndex(item);
                        if (Z == CurZ + 1)
                        {
                            AbstractApplication.Log.Error("Upper layer Z = " + Z);
                            Panel.SetZIndex(item, CurZ);
                            Panel.SetZIndex(_SelectedControl, CurZ + 1);
                            // The ZindexUp record keeps the old Z and the item swapped with, so
                            // undo can swap them back.
                            var process = new OperatingProcess(C.ProcessID, ProcessType.ZindexUp, _SelectedControl, 0, 0, 0, 0, 0, CurZ, item, null, null,0,0,false,false,false,0,null,null);
                            C.OperatingProcessesStack.Push(process);
                            C.ProcessID++;
                            UpdateUndoRedoButtonsState();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Highest Z index among the template canvas's children, starting from 0, so negative
        /// values are ignored and an empty or missing canvas gives 0. Each child is cast to
        /// ContentControl.
        /// </summary>
        public int GetMaxZ()
        {
            var maxZ = 0;
            var myCanvas = TemplateDockPanel.GetChildOfType<Canvas>();
            if (myCanvas != null)
            {
                foreach (ContentControl item in myCanvas.Children)
                {
                    var Z = Panel.GetZIndex(item);
                    if (Z > maxZ)
                    {
                        maxZ = Z;
                    }
                }
            }
            return maxZ;
        }

        /// <summary>
        /// Lowers the selected item one layer by swapping Z with the item exactly one below:
        /// selected at 3 and another at 2 become 2 and 3. Layer 1 is the floor, keeping items above
        /// the background at 0; with no item at exactly CurZ − 1 nothing happens.
        /// </summary>
        private void MoveBack(object sender, RoutedEventArgs e)
        {
            if (_SelectedControl != null)
            {
                var myCanvas = TemplateDockPanel.GetChildOfType<Canvas>();

                var CurZ = Panel.GetZIndex(_SelectedControl);
                AbstractApplication.Log.Error("Current Z = " + CurZ);
                if (CurZ == 1)
                {
                    return;
                }
                else
                {
                    foreach (ContentControl item in myCanvas.Children)
                    {
                        var Z = Panel.GetZIndex(item);
                        if (Z == CurZ - 1)
                        {
                            AbstractApplication.Log.Error("Bottom layer Z = " + Z);
                            Panel.SetZIndex(item, CurZ);
                            Panel.SetZIndex(_SelectedControl, CurZ - 1);
                            var OpProcess = new OperatingProcess(C.ProcessID, ProcessType.ZindexDown, _SelectedControl, 0, 0, 0, 0, 0, CurZ, item, null, null,0,0,false,false,false,0,null,null);
                            C.OperatingProcessesStack.Push(OpProcess);
                            C.ProcessID++;
                            UpdateUndoRedoButtonsState();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Toggles bold on SelectedText, which must be non-null. The style and the button highlight
        /// change first and the TextBold record is pushed after; the removal branch passes true in
        /// one boolean slot where the adding branch passes false, so the record tells the two
        /// directions apart.
        /// </summary>
        private void BoldButtonClick(object sender, RoutedEventArgs e)
        {
            if (SelectedText.FontWeight == FontWeights.Bold)
            {
                SelectedText.FontWeight = FontWeights.Normal;
                BoldButton.Background = Brushes.Transparent;
                var p = new OperatingProcess(C.ProcessID, ProcessType.TextBold, SelectedText, 0, 0, 0, 0, 0, 0, null, null, null,0,0,true,false,false,0,null,null);
                C.OperatingProcessesStack.Push(p);
                C.ProcessID++;
                UpdateUndoRedoButtonsState();
            }
            else
            {
                BrushConverter bc = new BrushConverter();
                SelectedText.FontWeight = FontWeights.Bold;
                BoldButton.Background = (Brush)bc.ConvertFrom("#CC119EDA");
                var p = new OperatingProcess(C.ProcessID, ProcessType.TextBold, SelectedText, 0, 0, 0, 0, 0, 0, null, null, null,0,0,false,false,false,0,null,null);
                C.OperatingProcessesStack.Push(p);
                C.ProcessID++;
                UpdateUndoRedoButtonsState();
            }
        }

        /// <summary>
        /// Toggles italic the same way; here the distinguishing boolean is the second of the three,
        /// true when italic is removed.
        /// </summary>
        private void ItalicButtonClick(object sender, RoutedEventArgs e)
        {
            if (SelectedText.FontStyle == FontStyles.Italic)
            {
                SelectedText.FontStyle = FontStyles.Normal;
                ItalicButton.Background = Brushes.Transparent;
                var p = new OperatingProcess(C.ProcessID, ProcessType.TextItalic, SelectedText, 0, 0, 0, 0, 0, 0, null, null, null,0,0,false,true,false,0,null,null);
                C.OperatingProcessesStack.Push(p);
                C.ProcessID++;
                UpdateUndoRedoButtonsState();
            }
            else
            {
                BrushConverter bc = new BrushConverter();
                SelectedText.FontStyle = FontStyles.Italic;
                ItalicButton.Background = (Brush)bc.ConvertFrom("#CC119EDA");
                var p = new OperatingProcess(C.ProcessID, ProcessType.TextItalic, SelectedText, 0, 0, 0, 0, 0, 0, null, null, null,0,0,false,false,false,0,null,null);
                C.OperatingProcessesStack.Push(p);
                C.ProcessID++;
                UpdateUndoRedoButtonsState();
            }
        }

        /// <summary>
        /// Toggles underline by assigning TextDecorations.Underline or null; like italic, the
        /// second boolean is true when the underline is removed.
        /// </summary>
        private void UnderlinecButtonClick(object sender, RoutedEventArgs e)
        {
            if (SelectedText.TextDecorations == TextDecorations.Underline)
            {
                //removeunerline
                SelectedText.TextDecorations = null;
                UnderlineButton.Background = Brushes.Transparent;
                var p = new OperatingProcess(C.ProcessID, ProcessType.TextUnderline, SelectedText, 0, 0, 0, 0, 0, 0, null, null, null,0,0,false,true,false,0,null,null);
                C.OperatingProcessesStack.Push(p);
                C.ProcessID++;
                UpdateUndoRedoButtonsState();
            }
            else
            {
                BrushConverter bc = new BrushConverter();
                SelectedText.TextDecorations = TextDecorations.Underline;
                UnderlineButton.Background = (Brush)bc.ConvertFrom("#CC119EDA");
                var p = new OperatingProcess(C.ProcessID, ProcessType.TextUnderline, SelectedText, 0, 0, 0, 0, 0, 0, null, null, null,0,0,false,false,false,0,null,null);
                C.OperatingProcessesStack.Push(p);
                C.ProcessID++;
                UpdateUndoRedoButtonsState();
            }
        }

        #region Alignment

        /// <summary>
        /// Pushes a TextAllignment record coded Left 1, Center 2, Right 3 from the current
        /// alignment; Justify records nothing. The click handlers call it before changing the
        /// alignment, so the record holds the old value: a left-aligned text set to Right is
        /// recorded as 1.
        /// </summary>
        private void AddAlignmentChangestoStack()
        {
            switch (SelectedText.TextAlignment)
            {
                case TextAlignment.Left:
                    var p1 = new OperatingProcess(C.ProcessID, ProcessType.TextAllignment, SelectedText, 0, 0, 0, 0, 0, 0, null, null, null,0,0,false,false,false,1,null,null);
                    C.OperatingProcessesStack.Push(p1);
                    C.ProcessID++;
                    UpdateUndoRedoButtonsState();
                    break;

                case TextAlignment.Right:
                    var p2 = new OperatingProcess(C.ProcessID, ProcessType.TextAllignment, SelectedText, 0, 0, 0, 0, 0, 0, null, null, null,0,0,false,false,false,3,null,null);
                    C.OperatingProcessesStack.Push(p2);
                    C.ProcessID++;
                    UpdateUndoRedoButtonsState();
                    break;

                case TextAlignment.Center:
                    var p3 = new OperatingProcess(C.ProcessID, ProcessType.TextAllignment, SelectedText, 0, 0, 0, 0, 0, 0, null, null, null,0,0,false,false,false,2,null,null);
                    C.OperatingProcessesStack.Push(p3);
                    C.ProcessID++;
                    UpdateUndoRedoButtonsState();
                    break;
            }
        }

        /// <summary>
        /// Sets right alignment; clicking when the text is already right-aligned does nothing and
        /// records nothing.
        /// </summary>
        private void RightAllignmentButtonClick(object sender, RoutedEventArgs e)
        {
            if (SelectedText.TextAlignment != TextAlignment.Right)
            {
                AddAlignmentChangestoStack();
                LeftAllignmentButton.Background = Brushes.Transparent;
                CenterAllignmentButton.Background = Brushes.Transparent;
                BrushConverter bc = new BrushConverter();
                RightAllignmentButton.Background = (Brush)bc.ConvertFrom("#CC119EDA");
                SelectedText.TextAlignment = TextAlignment.Right;
            }
        }

        /// <summary>
        /// Sets left alignment after recording the old one; the right and center buttons are
        /// cleared and the left one lit.
        /// </summary>
        private void LeftAllignmentButtonClick(object sender, RoutedEventArgs e)
        {
            if (SelectedText.TextAlignment != TextAlignment.Left)
            {
                AddAlignmentChangestoStack();
                RightAllignmentButton.Background = Brushes.Transparent;
                CenterAllignmentButton.Background = Brushes.Transparent;
                BrushConverter bc = new BrushConverter();
                LeftAllignmentButton.Background = (Brush)bc.ConvertFrom("#CC119EDA");
                SelectedText.TextAlignment = TextAlignment.Left;
            }
        }

        /// <summary>
        /// Sets center alignment after recording the old one; an already centered text is left
        /// alone.
        /// </summary>
        private void CenterAllignmentButtonClick(object sender, RoutedEventArgs e)
        {
            if (SelectedText.TextAlignment != TextAlignment.Center)
            {
                AddAlignmentChangestoStack();
                RightAllignmentButton.Background = Brushes.Transparent;
                LeftAllignmentButton.Background = Brushes.Transparent;
                BrushConverter bc = new BrushConverter();
                CenterAllignmentButton.Background = (Brush)bc.ConvertFrom("#CC119EDA");
                SelectedText.TextAlignment = TextAlignment.Center;
            }
        }

        #endregion Alignment

        #region Size

        /// <summary>
        /// Raises the font size by 2 up to 100, e.g. 16 becomes 18; 100 is the largest reachable
        /// and a step to 102 is refused. The record keeps the old size for undo, the combo box
        /// follows the new size, and the popup is reopened so it places itself against the resized
        /// text.
        /// </summary>
        private void SizeUpClick(object sender, RoutedEventArgs e)
        {
            if (SelectedText != null)
            {
                var newsize = SelectedText.FontSize + 2;
                if (newsize > 100)
                    return;
                if (newsize != SelectedText.FontSize)
                {
                    var p = new OperatingProcess(C.ProcessID, ProcessType.TextSizeChanged, SelectedText, 0, 0, 0, 0, 0, 0, null, null, null, SelectedText.FontSize,0,false,false,false,0,null,null);
                    C.OperatingProcessesStack.Push(p);
                    C.ProcessID++;
                    UpdateUndoRedoButtonsState();
                }
                UpdateComboboxTextSize(newsize);
                SelectedText.FontSize = newsize;
                UpdateTextPopupPosition();
            }
        }

        /// <summary>
        /// Lowers the font size by 2 down to 8, e.g. 10 becomes 8, while 8 or 9 refuse a step below
        /// 8. The old size is recorded before the change, as in SizeUpClick.
        /// </summary>
        private void SizeDownClick(object sender, RoutedEventArgs e)
        {
            if (SelectedText != null)
            {
                var newsize = SelectedText.FontSize - 2;
                if (newsize < 8)
                    return;
                if (newsize != SelectedText.FontSize)
                {
                    var p = new OperatingProcess(C.ProcessID, ProcessType.TextSizeChanged, SelectedText, 0, 0, 0, 0, 0, 0, null, null, null, SelectedText.FontSize,0, false,false,false,0,null,null);
                    C.OperatingProcessesStack.Push(p);
                    C.ProcessID++;
                    UpdateUndoRedoButtonsState();
                }
                UpdateComboboxTextSize(newsize);
                AbstractApplication.Log.Error(newsize.ToString());
                SelectedText.FontSize = newsize;
                UpdateTextPopupPosition();
            }
        }

        /// <summary>
        /// The size list, the text colour and the shape colour hand the user's choice to the view model when their
        /// drop-down closes.
        /// </summary>
        private void SizeComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // DropDownClosed fires even when the user picked nothing new, so the command receives
            // the control with whatever selection it has.
            _vm.SizeChanged.Execute(SizeComboBox);
        }

        private void CustomColorButton_DropDownClosed(object sender, EventArgs e)
        {
            _vm.ColorChanged.Execute(CustomColorButton);
        }

        private void FormsColorButton_DropDownClosed(object sender, EventArgs e)
        {
            _vm.FormColorChanged.Execute(FormsColorButton);
        }

        #endregion Size

        /// <summary>
        /// A press on the view box closes the popups and clears the selection.
        /// </summary>
        private void ViewBoxMouseDownClick(object sender, MouseButtonEventArgs e)
        {
            HideControls();
        }

        /// <summary>
        /// Closing and reopening the popup makes it position itself again against its
        /// PlacementTarget after the text's size changed. Skipped while the loader overlay is
        /// shown, so no popup opens over a save or open in progress.
        /// </summary>
        public void UpdateTextPopupPosition()
        {
            if (!_vm.IsLoaderOverlayVisible)
            {
                TextPopup.IsOpen = false;
                TextPopup.IsOpen = true;
            }
        }

        #endregion Events

        #region OpenSaveProject

        /// <summary>
        /// Save button; runs the same save as other callers of SaveCurrentProject.
        /// </summary>
        private void SaveProjectClick(object sender, RoutedEventArgs e)
        {
            SaveCurrentProject();
        }

        /// <summary>
        /// Saves the canvas when a template is loaded. A canvas not yet tied to a file asks for a
        /// path through a WinForms SaveFileDialog with the .hcard extension; otherwise the file at
        /// LoadDir is overwritten without asking.
        /// </summary>
        public void SaveCurrentProject()
        {
            var _templateCanvas = TemplateDockPanel.GetChildOfType<Canvas>();

            if (_templateCanvas != null)
            {
                HideControls();
                if (!_isLoaded)
                {
                    // Create an object of class SaveFileDialog
                    System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                    sfd.DefaultExt = ".hcard";
                    sfd.Filter = string.Format("{0} (*.hcard)|*.hcard|{1} (*.*)|*.*", "HCard", "AllFiles");
                    //Initialize file name to save
                    sfd.FileName = "HappyCard";

                    // Show SaveAs Dialog Box & get user input
                    System.Windows.Forms.DialogResult dlgResult = sfd.ShowDialog();

                    // Save is async void, so this try only covers it up to its first await;
                    // failures after that are not caught here.
                    try
                    {
                        if (dlgResult == System.Windows.Forms.DialogResult.OK)
                        {
                            // Save the file to file system
                            Save(sfd.FileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        AbstractApplication.Log.Error("Error saving screenshot tofile! " + ex);
                    }
                }
                else if (_isLoaded)
                {
                    UpdateSavedProject();
                }
            }
        }

        /// <summary>
        /// Writes the canvas to _filename as JSON. The loader is shown and the method yields for 2
        /// seconds, letting the dispatcher draw it before the walk runs on the UI thread. Each
        /// canvas child becomes a text field, shape, image or background entry in a CanvasControl.
        /// A failed write returns after TryWriteProjectFile has hidden the loader; success sets
        /// _isLoaded, clears IsChanged, plays the save animation and makes the path the target of
        /// later saves.
        /// </summary>
        private async void Save(string _filename)
        {
            _vm.IsLoaderControlVisible = true;
            _vm.IsLoaderOverlayVisible = true;
            await System.Threading.Tasks.Task.Delay(2000);
            var _templateCanvas = TemplateDockPanel.GetChildOfType<Canvas>();
            var _CC = new CanvasControl();
            var List_TextField = new List<TextField>();
            var List_Shape = new List<GreetingCardMaker.Model.Shape>();
            var List_Image = new List<GreetingCardMaker.Model.Image>();
            var BGtemplate = new Background();

            // The walk goes through the canvas's visual children. Items are ContentControls and
            // are classified by the first visual child of their ContentPresenter; any other child
            // is taken as the template's own background.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(_templateCanvas); i++)
            {
                var element = (Visual)VisualTreeHelper.GetChild(_templateCanvas, i);
                var type = element.GetType().ToString();
                type = type.Substring(type.LastIndexOf('.') + 1);
                if (type.Equals("ContentControl"))
                {
                    var cp = element.GetChildOfType<ContentPresenter>();
                    var acontrol = (Visual)VisualTreeHelper.GetChild(cp, 0);
                    string control_name = acontrol.GetType().ToString();

                    control_name = control_name.Substring(control_name.LastIndexOf('.') + 1);

                    switch (control_name)
                    {
                        // Text box: text, font, size, color as its brush's string, position and Z
                        // of its wrapping ContentControl, weight, alignment, style and the
                        // underline flag. FontFamily is written twice and the converter's string
                        // is the one kept.
                        case "TextBox":
                            var textBox = acontrol as TextBox;
                            var newParent = acontrol.FindAncestor<ContentControl>();
                            var txz = new TextField();
                            txz.Text = textBox.Text;
                            txz.FontFamily = textBox.FontFamily.ToString();
                            txz.FontSize = textBox.FontSize;
                            txz.ForegroundColor = textBox.Foreground.ToString();
                            txz.CanvasLeft = Canvas.GetLeft(newParent);
                            txz.CanvasTop = Canvas.GetTop(newParent);
                            txz.Zindex = Panel.GetZIndex(newParent);
                            txz.FontWeight = textBox.FontWeight.ToString();
                            txz.TextAlignment = textBox.TextAlignment.ToString();
                            var cv = TypeDescriptor.GetConverter(typeof(FontFamily));
                            txz.FontFamily = cv.ConvertToString(textBox.FontFamily);
                            txz.FontStyle = textBox.FontStyle.ToString();
                            txz.TextDecoration = textBox.TextDecorations == TextDecorations.Underline ? TextFieldTextDecoration.Underline.ToString() : TextFieldTextDecoration.Normal.ToString();
                            List_TextField.Add(txz);
                            break;

                        // A Rectangle is the color background from LoadEmptyTemplate. Its fill
                        // string, e.g. "#FFFFFFFF" for white, is compared with Brushes.White's,
                        // and the card is saved as "Light" or "Normal"; CustomColor tells Open to
                        // rebuild it through AddColorBackground.
                        case "Rectangle":
                            var rect = acontrol as Rectangle;
                            BGtemplate.BackgroundName = "ColorBackground";
                            BGtemplate.Color = rect.Fill.ToString();
                            BGtemplate.Height = rect.Height;
                            BGtemplate.Width = rect.Width;
                            if (BGtemplate.Color.Equals(Brushes.White.ToString()))
                            {
                                _CC.BackgroundColor = "Light";
                            }
                            else
                            {
                                _CC.BackgroundColor = "Normal";
                            }
                            _CC.CustomColor = true;
                            break;

                        // An inner ContentControl is the image holder DropImageOnCanvas builds.
                        // Size, Z and position come from the outer control, and the rotation is
                        // read only when RenderTransform is itself a RotateTransform, so any other
                        // transform saves 0.
                        case "ContentControl":
                            double angl = 0;
                            var Image = new GreetingCardMaker.Model.Image();
                            var image = cp.GetChildOfType<Image>();
                            var ImageBuffer = C.imgToByteConverter(image);
                            Image.ImageBuffer = ImageBuffer;
                            var grid = acontrol.FindAncestor<Grid>();
                            var parent_contentcontrol = acontrol.FindAncestor<ContentControl>();
                            Image.Width = parent_contentcontrol.Width;
                            Image.Height = parent_contentcontrol.Height;
                            Image.Zindex = Panel.GetZIndex(parent_contentcontrol);
                            Image.CanvasLeft = Canvas.GetLeft(parent_contentcontrol);
                            Image.CanvasTop = Canvas.GetTop(parent_contentcontrol);
                            RotateTransform rt1 = parent_contentcontrol.RenderTransform as RotateTransform;
                            if (rt1 != null)
                            {
                                angl = rt1.Angle;
                            }
                            Image.Rotation = angl;
                            List_Image.Add(Image);
                            break;

                        // Anything else is saved as a shape under its short type name, which Open
                        // passes back to TemplateManager.AddShape; editable forms also save their
                        // Acolor color as text.
                        default:
                            var shape = new GreetingCardMaker.Model.Shape();
                            shape.Name = control_name;
                            if (C.IsEditableForm(acontrol.GetType()))
                            {
                                var ColorProperty = acontrol.GetType().GetProperty("Acolor");
                                shape.Color = ((SolidColorBrush)ColorProperty.GetValue(acontrol, null)).Color.ToString();
                            }
                            double angle = 0;
                            var parent = acontrol.FindAncestor<ContentControl>();
                            shape.Height = parent.Height;
                            shape.Width = parent.Width;
                            shape.Zindex = Panel.GetZIndex(parent);
                            shape.CanvasLeft = Canvas.GetLeft(parent);
                            shape.CanvasTop = Canvas.GetTop(parent);

                            RotateTransform rt = parent.RenderTransform as RotateTransform;
                            if (rt != null)
                            {
                                angle = rt.Angle;
                            }
                            shape.Rotation = angle;
                            List_Shape.Add(shape);
                            break;
                    }
                }
                else
                {
                    // A child that is not a ContentControl is the template's own background: its
                    // short type name and size are saved with CustomColor false. When several
                    // children set the background, the last one in the walk wins.
                    var Bgcontrol = element as FrameworkElement;
                    _CC.CustomColor = false;
                    BGtemplate.BackgroundName = type;
                    BGtemplate.Width = Bgcontrol.Width;
                    BGtemplate.Height = Bgcontrol.Height;
                    // With a template loaded its type decides the light flag; after a color
                    // background SelectedTemplate is null and IsWhiteBackground decides.
                    if (SelectedTemplate != null ? C.HasWhiteBackground(SelectedTemplate.GetType().ToString()) : IsWhiteBackground)
                    {
                        _CC.BackgroundColor = "Light";
                    }
                    else
                    {
                        _CC.BackgroundColor = "Normal";
                    }
                }
            }
            _CC.Orientation = _selectedorientation.ToString();
            _CC.TextFields = List_TextField;
            _CC.Shapes = List_Shape;
            _CC.Images = List_Image;
            _CC.Background = BGtemplate;
            // Image data is embedded in the JSON, so the length limit is raised well above the
            // serializer's default of 2,097,152 characters.
            JavaScriptSerializer serializer = new JavaScriptSerializer() { MaxJsonLength = 500000000 };
            var json_string = serializer.Serialize(_CC);
            if (!TryWriteProjectFile(_filename, json_string))
                return;
            _isLoaded = true;
            IsChanged = false;
            SaveCompleted();
            LoadDir = _filename;
        }

        /// <summary>
        /// Overwrites the file at LoadDir with the current canvas. The walk is the same as in Save
        /// and must be kept identical to it, since both write the format Open reads. On success
        /// IsChanged is cleared and the save animation plays.
        /// </summary>
        private async void UpdateSavedProject()
        {
            _vm.IsLoaderControlVisible = true;
            _vm.IsLoaderOverlayVisible = true;
            await System.Threading.Tasks.Task.Delay(2000);
            var _templateCanvas = TemplateDockPanel.GetChildOfType<Canvas>();
            var _CC = new CanvasControl();
            var List_TextField = new List<TextField>();
            var List_Shape = new List<GreetingCardMaker.Model.Shape>();
            var List_Image = new List<GreetingCardMaker.Model.Image>();
            var BGtemplate = new Background();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(_templateCanvas); i++)
            {
                var element = (Visual)VisualTreeHelper.GetChild(_templateCanvas, i);
                var type = element.GetType().ToString();
                type = type.Substring(type.LastIndexOf('.') + 1);
                if (type.Equals("ContentControl"))
                {
                    var cp = element.GetChildOfType<ContentPresenter>();
                    var acontrol = (Visual)VisualTreeHelper.GetChild(cp, 0);
                    string control_name = acontrol.GetType().ToString();

                    control_name = control_name.Substring(control_name.LastIndexOf('.') + 1);

                    switch (control_name)
                    {
                        case "TextBox":
                            var textBox = acontrol as TextBox;
                            var newParent = acontrol.FindAncestor<ContentControl>();
                            var txz = new TextField();
                            txz.Text = textBox.Text;
                            txz.FontFamily = textBox.FontFamily.ToString();
                            txz.FontSize = textBox.FontSize;
                            txz.ForegroundColor = textBox.Foreground.ToString();
                            txz.CanvasLeft = Canvas.GetLeft(newParent);
                            txz.CanvasTop = Canvas.GetTop(newParent);
                            txz.Zindex = Panel.GetZIndex(newParent);
                            txz.FontWeight = textBox.FontWeight.ToString();
                            txz.TextAlignment = textBox.TextAlignment.ToString();
                            var cv = TypeDescriptor.GetConverter(typeof(FontFamily));
                            txz.FontFamily = cv.ConvertToString(textBox.FontFamily);
                            txz.FontStyle = textBox.FontStyle.ToString();
                            txz.TextDecoration = textBox.TextDecorations == TextDecorations.Underline ? TextFieldTextDecoration.Underline.ToString() : TextFieldTextDecoration.Normal.ToString();
                            List_TextField.Add(txz);
                            break;

                        case "Rectangle":
                            var rect = acontrol as Rectangle;
                            BGtemplate.BackgroundName = "ColorBackground";
                            BGtemplate.Color = rect.Fill.ToString();
                            BGtemplate.Height = rect.Height;
                            BGtemplate.Width = rect.Width;
                            if (BGtemplate.Color.Equals(Brushes.White.ToString()))
                            {
                                _CC.BackgroundColor = "Light";
                            }
                            else
                            {
                                _CC.BackgroundColor = "Normal";
                            }
                            _CC.CustomColor = true;
                            break;

                        case "ContentControl":
                            double angl = 0;
                            var Image = new GreetingCardMaker.Model.Image();
                            var image = cp.GetChildOfType<Image>();
                            var ImageBuffer = C.imgToByteConverter(image);
                            Image.ImageBuffer = ImageBuffer;
                            var grid = acontrol.FindAncestor<Grid>();
                            var parent_contentcontrol = acontrol.FindAncestor<ContentControl>();
                            Image.Width = parent_contentcontrol.Width;
                            Image.Height = parent_contentcontrol.Height;
                            Image.Zindex = Panel.GetZIndex(parent_contentcontrol);
                            Image.CanvasLeft = Canvas.GetLeft(parent_contentcontrol);
                            Image.CanvasTop = Canvas.GetTop(parent_contentcontrol);
                            RotateTransform rt1 = parent_contentcontrol.RenderTransform as RotateTransform;
                            if (rt1 != null)
                            {
                                angl = rt1.Angle;
                            }
                            Image.Rotation = angl;
                            List_Image.Add(Image);
                            break;

                        default:
                            var shape = new GreetingCardMaker.Model.Shape();
                            shape.Name = control_name;
                            if (C.IsEditableForm(acontrol.GetType()))
                            {
                                var ColorProperty = acontrol.GetType().GetProperty("Acolor");
                                shape.Color = ((SolidColorBrush)ColorProperty.GetValue(acontrol, null)).Color.ToString();
                            }
                            double angle = 0;
                            var parent = acontrol.FindAncestor<ContentControl>();
                            shape.Height = parent.Height;
                            shape.Width = parent.Width;
                            shape.Zindex = Panel.GetZIndex(parent);
                            shape.CanvasLeft = Canvas.GetLeft(parent);
                            shape.CanvasTop = Canvas.GetTop(parent);
                            RotateTransform rt = parent.RenderTransform as RotateTransform;
                            if (rt != null)
                            {
                                angle = rt.Angle;
                            }
                            shape.Rotation = angle;
                            List_Shape.Add(shape);
                            break;
                    }
                }
                else
                {
                    var Bgcontrol = element as FrameworkElement;
                    _CC.CustomColor = false;
                    BGtemplate.BackgroundName = type;
                    BGtemplate.Width = Bgcontrol.Width;
                    BGtemplate.Height = Bgcontrol.Height;
                    if (SelectedTemplate != null ? C.HasWhiteBackground(SelectedTemplate.GetType().ToString()) : IsWhiteBackground)
                    {
                        _CC.BackgroundColor = "Light";
                    }
                    else
                    {
                        _CC.BackgroundColor = "Normal";
                    }
                }
            }
            _CC.Orientation = _selectedorientation.ToString();
            _CC.TextFields = List_TextField;
            _CC.Shapes = List_Shape;
            _CC.Images = List_Image;
            _CC.Background = BGtemplate;
            JavaScriptSerializer serializer = new JavaScriptSerializer() { MaxJsonLength = 500000000 };
            var json_string = serializer.Serialize(_CC);
            if (!TryWriteProjectFile(LoadDir, json_string))
                return;
            _isLoaded = true;
            IsChanged = false;
            SaveCompleted();
        }

        /// <summary>
        /// Writes the project file. A failure is logged, the loader is hidden and false returned.
        /// </summary>
        private bool TryWriteProjectFile(string path, string json)
        {
            try
            {
                // WriteAllText creates the file or replaces its contents. Callers skip
                // SaveCompleted when false comes back, so IsChanged stays set after a failed
                // write.
                System.IO.File.WriteAllText(path, json);
                return true;
            }
            catch (Exception ex)
            {
                AbstractApplication.Log.Error("Error writing Project file " + ex);
                _vm.IsLoaderOverlayVisible = false;
                _vm.IsLoaderControlVisible = false;
                return false;
            }
        }

        /// <summary>
        /// Reports whether dir holds a file whose name matches the name part of source, comparing
        /// case-sensitively. Every file is visited even after a match, and each name is written
        /// into the filename field on the way.
        /// </summary>
        private bool ImageExist(string source, string dir)
        {
            var name = System.IO.Path.GetFileName(source);
            string name2 = string.Empty;
            bool Exist = false;
            DirectoryInfo d = new DirectoryInfo(dir);
            foreach (var file in d.GetFiles())
            {
                filename = System.IO.Path.GetFileName(file.FullName);
                if (filename.Equals(name))
                {
                    Exist = true;
                }
            }
            return Exist;
        }

        /// <summary>
        /// Lets the user pick one existing .hcard file and hands it to Open. Open is async void, so
        /// this try only covers it up to its first await.
        /// </summary>
        private void OpenProjectClick(object sender, MouseButtonEventArgs e)
        {
            // Create OpenFileDialog
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

            // Set filter for file extension and default file extension
            dlg.DefaultExt = ".hcard";
            dlg.Multiselect = false;
            dlg.Filter = "HappyCardProject (*.HCard)|*.hcard";

            // Allow only picking existing files
            dlg.CheckFileExists = true;

            // Display OpenFileDialog by calling ShowDialog method
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();

            try
            {
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    Open(dlg.FileName);
                }
            }
            catch (Exception ex)
            {
                AbstractApplication.Log.Error("Error saving screenshot tofile! " + ex);
            }
        }

        /// <summary>
        /// Starts opening a project: remembers the path in filename, shows the loader and waits 2
        /// seconds. The BackgroundWorker does no work of its own; its completion handler rebuilds
        /// the canvas.
        /// </summary>
        public async void Open(string Filename)
        {
            TemplateShadowBorder.Visibility = Visibility.Visible;
            filename = Filename;
            _vm.IsLoaderOverlayVisible = true;
            _vm.IsLoaderControlVisible = true;
            await System.Threading.Tasks.Task.Delay(2000);
            // RunWorkerCompleted is raised through the synchronization context captured when the
            // worker starts, here the UI thread's, so the handler may touch controls.
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += worker_DoWork;
            worker.ProgressChanged += worker_ProgressChanged;

            // Run the completed code when the background thread finishes.
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;

            // Kick off the asynchronous operation. When it completes the
            // method attached to worker_RunWorkerCompleted will run.
            worker.RunWorkerAsync(10000);
        }

        /// <summary>
        /// Left empty, so the worker completes at once and all loading happens in
        /// worker_RunWorkerCompleted.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {

        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }
        /// <summary>
        /// Rebuilds the canvas from the JSON file at filename. The orientation picks an empty
        /// template; its canvas is cleared, then background, shapes, images and texts are added
        /// through TemplateManager, each with its own saved Z index. Any failure is logged once
        /// through the outer catch, and the tail below runs either way.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender,
                                 RunWorkerCompletedEventArgs e)
        {
            UserControl Current_Uc = new UserControl();
            bool opened = false;
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                serializer.MaxJsonLength = 500000000;
                var myJsonString = System.IO.File.ReadAllText(filename);
                try
                {
                    CanvasControl Canvas_Info = new CanvasControl();
                    Canvas_Info = serializer.Deserialize<CanvasControl>(myJsonString);
                    _isLoaded = true;
                    LoadedPath = filename;
                    // An orientation outside these six leaves the plain UserControl created above,
                    // which holds no template canvas.
                    switch (Canvas_Info.Orientation)
                    {
                        case "Landscape":
                            Current_Uc = new View.Templates.EmptyLandscapeTemplate();
                            _vm.ChangeToLandscape();
                            _selectedorientation = CardOrientation.Landscape;
                            break;

                        case "Portrait":
                            Current_Uc = new View.Templates.EmptyProtraitTemplate();
                            _vm.ChangeToPortrait();
                            _selectedorientation = CardOrientation.Portrait;
                            break;

                        case "Square":
                            Current_Uc = new View.Templates.EmptySquareTemplate();
                            _vm.ChangeToSquare();
                            _selectedorientation = CardOrientation.Square;
                            break;

                        case "Voucher200":
                            Current_Uc = new View.Templates.EmptyVoucher200Template();
                            _vm.ChangeToVoucher200();
                            _selectedorientation = CardOrientation.Voucher200;
                            break;

                        case "Voucher310":
                            Current_Uc = new View.Templates.EmptyVoucher310Template();
                            _vm.ChangeToVoucher310();
                            _selectedorientation = CardOrientation.Voucher310;
                            break;

                        case "Custom":
                            Current_Uc = new View.Templates.EmptyCustomTemplate();
                            _vm.ChangeToCustom();
                            _selectedorientation = CardOrientation.Custom;
                            break;
                    }

                    TemplateDockPanel.Children.Clear();
                    TemplateDockPanel.Children.Add(Current_Uc);
                    // UpdateLayout lays out the new template at once so GetChildOfType finds its
                    // canvas.
                    TemplateDockPanel.UpdateLayout();

                    var _templateCanvas = TemplateDockPanel.GetChildOfType<Canvas>();
                    // The empty template's own children are removed, so only what the file
                    // describes ends up on the canvas.
                    _templateCanvas.Children.Clear();
                    if (Canvas_Info.Background != null)
                    {
                        if (Canvas_Info.CustomColor)
                        {
                            TemplateManager.AddColorBackground(Canvas_Info.Background.Height, Canvas_Info.Background.Width, Canvas_Info.Background.Color, Canvas_Info.Orientation, Canvas_Info.BackgroundColor, _templateCanvas);
                        }
                        else
                        {
                            TemplateManager.AddBackground(Canvas_Info.Background.BackgroundName, Canvas_Info.Background.Height, Canvas_Info.Background.Width, Canvas_Info.BackgroundColor, _templateCanvas);
                        }
                    }
                    // Shapes, Images and TextFields must be present in the file, even if empty,
                    // because Count is read from each without a null check; a missing list ends in
                    // the outer catch.
                    if (Canvas_Info.Shapes.Count > 0)
                    {
                        foreach (GreetingCardMaker.Model.Shape sh in Canvas_Info.Shapes)
                        {
                            TemplateManager.AddShape(sh.Name, sh.Height, sh.Width, sh.Zindex, sh.CanvasLeft, sh.CanvasTop, sh.Rotation, _templateCanvas, sh.Color);
                        }
                    }
                    if (Canvas_Info.Images.Count > 0)
                    {
                        foreach (GreetingCardMaker.Model.Image im in Canvas_Info.Images)
                        {
                            // Each saved image is written to a temporary file named from the time
                            // of day, e.g. 3:04:05.123456 pm gives "tmp03.04.05.123456" in the
                            // program directory, and is loaded back from that path. The hh format
                            // is a 12-hour clock.
                            var image = C.StringToImage(im.ImageBuffer);
                            var path = String.Format(C.ProgramDefaultDirectory + "/tmp{0}", DateTime.Now.ToString("hh.mm.ss.ffffff"));
                            image.Save(path);

                            TemplateManager.AddImage(new Image { Source = new BitmapImage(new Uri(path)) }, im.Height, im.Width, im.Zindex, im.CanvasLeft, im.CanvasTop, im.Rotation, _templateCanvas);
                            C.i++;
                        }
                    }
                    if (Canvas_Info.TextFields.Count > 0)
                    {
                        foreach (TextField tf in Canvas_Info.TextFields)
                        {
                            TemplateManager.AddText(tf.Text, tf.ForegroundColor, tf.FontFamily, tf.FontSize, tf.CanvasLeft, tf.CanvasTop, tf.Zindex, tf.FontWeight, tf.TextAlignment, tf.FontStyle, tf.TextDecoration, _templateCanvas);
                        }
                    }
                    opened = true;
                }
                catch (Exception)
                {
                    // Passes the exception on to the outer catch, where it is logged.
                    throw;
                }
            }
            catch (Exception ex)
            {
                AbstractApplication.Log.Error("Error reading Project file " + ex);
            }

            // This tail runs whether or not the file was read. It hides the loader, points LoadDir
            // at the chosen file only when it was read, marks the document changed, and clears both
            // undo stacks because their entries refer to controls that are no longer on the canvas.
            _vm.IsLoaderOverlayVisible = false;
            _vm.IsLoaderControlVisible = false;
            IsChanged = true;
            if (opened)
                LoadDir = filename;
            _TemplateRendered = true;
            // _isLoaded was set true early in the try; this resets it to false after a failed
            // read, so the next save asks for a path instead of writing to an older LoadDir.
            _isLoaded = opened;
            C.OperatingProcessesStack.Clear();
            C.UndoneProcessesStack.Clear();
            UpdateUndoRedoButtonsState();
            ResetMassExportToggle();
        }

        #endregion OpenSaveProject

        /// <summary>
        /// Builds a blank card for the given orientation and paints the clicked color over it. Each
        /// case replaces the template, updates the view model's size and lets LoadEmptyTemplate add
        /// the background; an orientation with no case, such as Voucher310, leaves the canvas as it
        /// was while the flags and undo stacks are still reset below.
        /// </summary>
        private void LoadColorBackground(Rectangle rect, CardOrientation _selecOrient)
        {
            TemplateShadowBorder.Visibility = Visibility.Visible;
            switch (_selecOrient)
            {
                case CardOrientation.Portrait:
                    var Puc = new View.Templates.EmptyProtraitTemplate();
                    TemplateDockPanel.Children.Clear();
                    _vm.ChangeToPortrait();
                    TemplateDockPanel.Children.Add(Puc);
                    LoadEmptyTemplate(rect);
                    break;

                case CardOrientation.Landscape:
                    var luc = new View.Templates.EmptyLandscapeTemplate();
                    TemplateDockPanel.Children.Clear();
                    _vm.ChangeToLandscape();
                    TemplateDockPanel.Children.Add(luc);
                    LoadEmptyTemplate(rect);
                    break;

                case CardOrientation.Square:
                    var suc = new View.Templates.EmptySquareTemplate();
                    TemplateDockPanel.Children.Clear();
                    _vm.ChangeToSquare();
                    TemplateDockPanel.Children.Add(suc);
                    LoadEmptyTemplate(rect);
                    break;

                case CardOrientation.Custom:
                    var cuc = new View.Templates.EmptyCustomTemplate();
                    TemplateDockPanel.Children.Clear();
                    _vm.ChangeToCustom();
                    TemplateDockPanel.Children.Add(cuc);
                    LoadEmptyTemplate(rect);
                    break;

                case CardOrientation.Voucher200:
                    var cu100uc = new View.Templates.EmptyVoucher200Template();
                    TemplateDockPanel.Children.Clear();
                    _vm.ChangeToVoucher200();
                    TemplateDockPanel.Children.Add(cu100uc);
                    LoadEmptyTemplate(rect);
                    break;
            }
            // The blank card is tied to no file, so the next save asks for a path; the undo stacks
            // are cleared because their entries point at controls that are gone.
            _isLoaded = false;
            _TemplateRendered = true;
            C.OperatingProcessesStack.Clear();
            C.UndoneProcessesStack.Clear();

            UpdateUndoRedoButtonsState();

            ResetMassExportToggle();
        }

        #region UpdateCanvasDefault

        /// <summary>
        /// Puts a color background on the new empty template: a rectangle with the clicked swatch's
        /// brush, sized to the canvas's Width and Height, named "ColorBackground" and held in a
        /// ContentControl at Z 0. SelectedTemplate becomes null so saving decides the light flag
        /// from IsWhiteBackground.
        /// </summary>
        private void LoadEmptyTemplate(Rectangle rect)
        {
            SelectedTemplate = null;
            TemplateDockPanel.UpdateLayout();
            var _templateCanvas = TemplateDockPanel.GetChildOfType<Canvas>();
            _templateCanvas.Children.Clear();

            var nrect = new Rectangle();
            nrect.Fill = rect.Fill;
            // White is detected by comparing brush strings, "#FFFFFFFF" on both sides for opaque
            // white.
            if (nrect.Fill.ToString() == Brushes.White.ToString())
            {
                IsWhiteBackground = true;
            }
            else
            {
                IsWhiteBackground = false;
            }
            nrect.Width = _templateCanvas.Width;
            nrect.Height = _templateCanvas.Height;
            // MouseRightButtonDown looks for this name to start recoloring the background.
            nrect.Name = "ColorBackground";
            _isLoaded = false;
            var contentControl = new ContentControl();
            contentControl.Content = nrect;
            Panel.SetZIndex(contentControl, 0);
            _templateCanvas.Children.Add(contentControl);
            _vm.IsBackgroundSelectorVisible = false;
            _TemplateRendered = true;
        }

        #endregion UpdateCanvasDefault

        /// <summary>
        /// Handles a press on the color swatch panel. In edit mode a clicked swatch recolors the
        /// existing background, with the old fill recorded for undo, and the selector closes.
        /// Otherwise the orientation list's index is applied first and a new blank card in the
        /// swatch's color replaces the canvas. A press outside any Rectangle does nothing, and
        /// errors are logged.
        /// </summary>
        private void BackgroundColorStackPanelMouseDown(object sender, MouseButtonEventArgs e)
        {
            var res = VisualTreeHelper.HitTest(BGSelectorStackPanel, e.GetPosition(BGSelectorStackPanel));
            try
            {
                if (res != null)
                {
                    if (isBackgroundEditMode)
                    {
                        if (res.VisualHit.GetType().ToString().Contains("Rectangle"))
                        {
                            // The record holds the rectangle and its old fill as text, taken
                            // before the fill is replaced.
                            var process = new OperatingProcess(C.ProcessID, ProcessType.BackgroundColorchanged, ColorBackground, 0, 0, 0, 0, 0, 0, null, null, null,0,0,false,false,false,0,null, ColorBackground.Fill.ToString());
                            C.OperatingProcessesStack.Push(process);
                            C.ProcessID++;
                            UpdateUndoRedoButtonsState();
                            ColorBackground.Fill = (res.VisualHit as Rectangle).Fill;
                            _vm.IsBackgroundSelectorVisible = false;
                            ShowOrientationPanel(true);
                            isBackgroundEditMode = false;
                        }
                    }
                    else
                    {
                        if (res.VisualHit.GetType().ToString().Contains("Rectangle"))
                        {
                            if (OrientationListView.SelectedIndex.ToString() != null)
                            {
                                // An index of -1, with nothing selected, matches no orientation,
                                // so _selectedorientation stays as it was.
                                setCardOrientationForBgSelector(OrientationListView.SelectedIndex.ToString());
                            }

                            LoadColorBackground(res.VisualHit as Rectangle, _selectedorientation);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AbstractApplication.Log.Error("BackgroundColorStackPanelMouseDown GetType error " + ex.Message);
            }
        }

        /// <summary>
        /// true shows the orientation choices and hides the second close button; false, used while
        /// recoloring, hides the choices and shows that button.
        /// </summary>
        public void ShowOrientationPanel(bool show)
        {
            if (show)
            {
                OrientationTextblock.Visibility = Visibility.Visible;
                OrientationStackPanel.Visibility = Visibility.Visible;
                SecondCloseButton.Visibility = Visibility.Hidden;
            }
            else
            {
                OrientationTextblock.Visibility = Visibility.Collapsed;
                OrientationStackPanel.Visibility = Visibility.Collapsed;
                SecondCloseButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same as BackgroundColorStackPanelMouseDown for the swatches in BGcolorsWrapPanel, except
        /// that outside edit mode the card is rebuilt in the current _selectedorientation without
        /// reading the orientation list.
        /// </summary>
        private void BackgroundColorWrapPanelMouseDown(object sender, MouseButtonEventArgs e)
        {
            var res = VisualTreeHelper.HitTest(BGcolorsWrapPanel, e.GetPosition(BGcolorsWrapPanel));
            if (isBackgroundEditMode)
            {
                if (res.VisualHit.GetType().ToString().Contains("Rectangle"))
                {
                    var process = new OperatingProcess(C.ProcessID, ProcessType.BackgroundColorchanged, ColorBackground, 0, 0, 0, 0, 0, 0, null, null, null,0,0,false,false,false,0,null,ColorBackground.Fill.ToString());
                    C.OperatingProcessesStack.Push(process);
                    C.ProcessID++;
                    ColorBackground.Fill = (res.VisualHit as Rectangle).Fill;
                    _vm.IsBackgroundSelectorVisible = false;
                    ShowOrientationPanel(true);
                    isBackgroundEditMode = false;
                    UpdateUndoRedoButtonsState();
                }
            }
            else
            {
                if (res.VisualHit.GetType().ToString().Contains("Rectangle"))
                {
                    LoadColorBackground(res.VisualHit as Rectangle, _selectedorientation);
                }
            }
        }

        /// <summary>
        /// Adds the color picked in BG_ColorPicker as a 60 × 60 swatch and closes the picker. The
        /// panel keeps at most five: with five already there, the oldest at index 0 is removed
        /// before the new one is added at the end.
        /// </summary>
        private void btnSelectColor_Click(object sender, RoutedEventArgs e)
        {
            var rect = new Rectangle();
            rect.Width = 60;
            rect.Height = 60;
            rect.Margin = new Thickness(3);
            rect.Cursor = Cursors.Hand;
            var NewColor = new System.Windows.Media.SolidColorBrush(BG_ColorPicker.SelectedColor);
            rect.Fill = NewColor;
            if (BGcolorsWrapPanel.Children.Count < 5)
            {
                BGcolorsWrapPanel.Children.Add(rect);
                ColorPickerPopup.IsOpen = false;
            }
            else
            {
                BGcolorsWrapPanel.Children.RemoveAt(0);
                BGcolorsWrapPanel.Children.Add(rect);
                ColorPickerPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// A preview press anywhere in the border closes the color picker before any child handles
        /// the press.
        /// </summary>
        private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ColorPickerPopup.IsOpen)
            {
                ColorPickerPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// A press on the overlay closes the popups, clears the selection and, when a text was
        /// selected, takes keyboard focus away so its caret leaves.
        /// </summary>
        private void OverlayGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideControls();
            if (_SelectedControl != null)
            {
                _SelectedControl.SetValue(Selector.IsSelectedProperty, false);
                if (SelectedText != null)
                {
                    System.Windows.Input.Keyboard.ClearFocus();
                }
            }
        }

        /// <summary>
        /// Toggles the background color picker.
        /// </summary>
        private void BGColorPickerClick(object sender, MouseButtonEventArgs e)
        {
            if (ColorPickerPopup.IsOpen)
            {
                ColorPickerPopup.IsOpen = false;
                return;
            }
            ColorPickerPopup.IsOpen = true;
        }

        /// <summary>
        /// Puts text with its top-left corner at the canvas centre, e.g. a 400 × 560 canvas places
        /// it at (200, 280), above all other items. The canvas's Width and Height must be set, and
        /// nothing is recorded for undo here.
        /// </summary>
        public void AddTexttoCenterCanvas(ContentControl content)
        {
            IsChanged = true;
            var _templateCanvas = TemplateDockPanel.GetChildOfType<Canvas>();
            if (_templateCanvas != null)
            {
                var centre_X = _templateCanvas.Width / 2;
                var centre_Y = _templateCanvas.Height / 2;
                _templateCanvas.Children.Add(content);
                Canvas.SetLeft(content, centre_X);
                Canvas.SetTop(content, centre_Y);
                var maxZ = GetMaxZ();
                Panel.SetZIndex(content, maxZ + 1);
            }
            else
                AbstractApplication.Log.Error("Template not Loaded");
        }

        /// <summary>
        /// Like AddShapetoCanvas without the undo record; DropTextOnCanvas pushes its own AddText
        /// record after calling this.
        /// </summary>
        public void AddTexttoCanvas(ContentControl content, double x, double y)
        {
            IsChanged = true;
            var _templateCanvas = TemplateDockPanel.GetChildOfType<Canvas>();
            if (_templateCanvas != null)
            {
                _templateCanvas.Children.Add(content);
                Canvas.SetLeft(content, x);
                Canvas.SetTop(content, y);
                var maxZ = GetMaxZ();
                Panel.SetZIndex(content, maxZ + 1);
            }
            else
                AbstractApplication.Log.Error("Template not Loaded");
        }

        /// <summary>
        /// Created on first read and reused; the command ignores its parameter.
        /// </summary>
        public ICommand OpenSettingsCommand
        {
            get
            {
                if (_showSettingsCommand == null)
                {
                    _showSettingsCommand = new RelayCommand(o1 => OnSettingsClick());
                }
                return _showSettingsCommand;
            }
        }

        /// <summary>
        /// With a settings window already open it restores it from minimized and activates it;
        /// otherwise a new one opens modally, owned by and centred on the editor.
        /// </summary>
        private void OnSettingsClick()
        {
            if (SettingsWindow.isopen)
            {
                //Check for Minimized State and restore and activate the window
                if (SettingsWindow.Handle.WindowState == WindowState.Minimized)
                {
                    SettingsWindow.Handle.WindowState = WindowState.Normal;
                }
                SettingsWindow.Handle.Activate();
            }
            else
            {
                SettingsWindow settingswindow = new SettingsWindow();
                settingswindow.Owner = this;
                settingswindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                settingswindow.ShowDialog();
            }
        }

        #region MassExportIntegration

        /// <summary>
        /// Slides the names panel in and scrolls the text panel back to the top.
        /// </summary>
        private void MassExportButtonChecked(object sender, RoutedEventArgs e)
        {
            ((Storyboard)Resources[(object)"sbShowNameStackPanel"]).Begin(NamesStackPanel);
            TextScrollViewer.ScrollToHome();
        }

        /// <summary>
        /// Slides the names panel out and marks the card changed.
        /// </summary>
        private void MassExportButtonUnchecked(object sender, RoutedEventArgs e)
        {
            IsChanged = true;
            ((Storyboard)Resources[(object)"sbHideNameStackPanel"]).Begin(NamesStackPanel);
            TextScrollViewer.ScrollToHome();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion MassExportIntegration

        #region TemplateList Filters

        /// <summary>
        /// Created on first read and reused, as are the greeting-card and gift-card commands below.
        /// </summary>
        public ICommand InvitationClickCommand
        {
            get
            {
                if (_invitationClickCommand == null)
                {
                    _invitationClickCommand = new RelayCommand(InvitationClicked);
                }
                return _invitationClickCommand;
            }
        }

        /// <summary>
        /// Opens the template menu if another tab is showing, then lists the invitation templates
        /// from the top.
        /// </summary>
        private void InvitationClicked(object o)
        {
            if (_selectedTab != SelectedTab.Template)
            {
                ShowHideTemplateMenu();
            }

            UpdateTemplateList(SelectedCardType.Invitation);
            TemplatesScrollViewer.ScrollToHome();
        }

        public ICommand GreetingCardClickCommand
        {
            get
            {
                if (_greetingCardClickCommand == null)
                {
                    _greetingCardClickCommand = new RelayCommand(GreetingCardClicked);
                }
                return _greetingCardClickCommand;
            }
        }

        /// <summary>
        /// Same as InvitationClicked for greeting-card templates.
        /// </summary>
        private void GreetingCardClicked(object o)
        {
            if (_selectedTab != SelectedTab.Template)
            {
                ShowHideTemplateMenu();
            }

            UpdateTemplateList(SelectedCardType.GreetingCard);
            TemplatesScrollViewer.ScrollToHome();
        }

        public ICommand GiftCardClickCommand
        {
            get
            {
                if (_giftCardClickCommand == null)
                {
                    _giftCardClickCommand = new RelayCommand(GiftCardClicked);
                }
                return _giftCardClickCommand;
            }
        }

        /// <summary>
        /// Same as InvitationClicked for gift-card templates; the voucher button becomes visible.
        /// </summary>
        private void GiftCardClicked(object o)
        {
            if (_selectedTab != SelectedTab.Template)
            {
                ShowHideTemplateMenu();
            }

            UpdateTemplateList(SelectedCardType.GiftCard);
            TemplatesScrollViewer.ScrollToHome();
        }

        /// <summary>
        /// Shows one template list and collapses the other two, shows VoucherButton only for gift
        /// cards, and restyles the three labels so the chosen one uses SelectedTextBlockStyle. It
        /// also stores the card type, so LoadTemplate's gift-card check follows the latest filter.
        /// </summary>
        private void UpdateTemplateList(SelectedCardType _cardType)
        {
            switch (_cardType)
            {
                case SelectedCardType.GiftCard:
                    InvitationTemplates_Stackpanel.Visibility = Visibility.Collapsed;
                    GreetingCardTemplates_Stackpanel.Visibility = Visibility.Collapsed;
                    VoucherTemplates_Stackpanel.Visibility = Visibility.Visible;
                    VoucherButton.Visibility = Visibility.Visible;
                    _selectedCardtype = SelectedCardType.GiftCard;
                    GreetingCard_LabelStyle = TryFindResource("GlowingTextBlockStyle") as Style;
                    Invitation_LabelStyle = TryFindResource("GlowingTextBlockStyle") as Style;
                    GiftCard_LabelStyle = TryFindResource("SelectedTextBlockStyle") as Style;
                    break;

                case SelectedCardType.GreetingCard:
                    InvitationTemplates_Stackpanel.Visibility = Visibility.Collapsed;
                    VoucherTemplates_Stackpanel.Visibility = Visibility.Collapsed;
                    GreetingCardTemplates_Stackpanel.Visibility = Visibility.Visible;
                    VoucherButton.Visibility = Visibility.Collapsed;
                    _selectedCardtype = SelectedCardType.GreetingCard;
                    GreetingCard_LabelStyle = TryFindResource("SelectedTextBlockStyle") as Style;
                    Invitation_LabelStyle = TryFindResource("GlowingTextBlockStyle") as Style;
                    GiftCard_LabelStyle = TryFindResource("GlowingTextBlockStyle") as Style;
                    break;

                case SelectedCardType.Invitation:
                    GreetingCardTemplates_Stackpanel.Visibility = Visibility.Collapsed;
                    VoucherTemplates_Stackpanel.Visibility = Visibility.Collapsed;
                    InvitationTemplates_Stackpanel.Visibility = Visibility.Visible;
                    VoucherButton.Visibility = Visibility.Collapsed;
                    _selectedCardtype = SelectedCardType.Invitation;
                    GreetingCard_LabelStyle = TryFindResource("GlowingTextBlockStyle") as Style;
                    Invitation_LabelStyle = TryFindResource("SelectedTextBlockStyle") as Style;
                    GiftCard_LabelStyle = TryFindResource("GlowingTextBlockStyle") as Style;
                    break;
            }
        }

        /// <summary>
        /// Setting any of the three label styles raises PropertyChanged with its name so the bound
        /// labels restyle.
        /// </summary>
        public Style GreetingCard_LabelStyle
        {
            get
            {
                return _greetingCardLabelStyle;
            }
            set
            {
                _greetingCardLabelStyle = value;
                OnPropertyChanged("GreetingCard_LabelStyle");
            }
        }
        public Style Invitation_LabelStyle
        {
            get
            {
                return _invitationLabelStyle;
            }
            set
            {
                _invitationLabelStyle = value;
                OnPropertyChanged("Invitation_LabelStyle");
            }
        }
        public Style GiftCard_LabelStyle
        {
            get
            {
                return _giftCardLabelStyle;
            }
            set
            {
                _giftCardLabelStyle = value;
                OnPropertyChanged("GiftCard_LabelStyle");
            }
        }

        #endregion TemplateList Filters

        #region Fonts

        /// <summary>
        /// Applies the clicked font to SelectedText, which must be non-null. The preview event runs
        /// before the list changes its selection; the FontChanged record holds the old family and
        /// is pushed before the change. A press outside any item returns without changes.
        /// </summary>
        private void FontList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point p = e.GetPosition(null);
            var c = sender as ListView;
            var lviFrom = FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);

            if (lviFrom == null)
                return;

            string myString = c.ItemContainerGenerator.
                        ItemFromContainer(lviFrom).ToString();
            var p2 = new OperatingProcess(C.ProcessID, ProcessType.FontChanged, SelectedText, 0, 0, 0, 0, 0, 0, null, SelectedText.FontFamily, null, 0,0,false,false,false,0,null,null);
            C.OperatingProcessesStack.Push(p2);
            C.ProcessID++;
            SelectedText.FontFamily = lviFrom.FontFamily;
        }

        #endregion Fonts

        #region UndoRedoButtons

        /// <summary>
        /// Marks the double-click handled and runs one undo for it, besides the undo
        /// Undo_ButtonClick runs for the button's click.
        /// </summary>
        private void Button_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            UndoCommandCall();
        }

        private void Undo_ButtonClick(object sender, RoutedEventArgs e)
        {
            UndoCommandCall();
        }

        /// <summary>
        /// Runs the view model's undo when it allows it; DataContext must still be the
        /// EditorWindowViewModel set in the constructor.
        /// </summary>
        private void UndoCommandCall()
        {
            var EditorWindowViewModel = (EditorWindowViewModel)DataContext;
            if (EditorWindowViewModel.UndoCommand.CanExecute(null))
            {
                EditorWindowViewModel.UndoCommand.Execute(null);
            }
        }

        /// <summary>
        /// Redo button; runs the view model's redo when it allows it.
        /// </summary>
        private void Redo_ButtonClick(object sender, RoutedEventArgs e)
        {
            RedoCommandCall();
        }

        /// <summary>
        /// Same handling as Button_PreviewMouseDoubleClick, for redo.
        /// </summary>
        private void RedoButton_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            RedoCommandCall();
        }

        private void RedoCommandCall()
        {
            var EditorWindowViewModel = (EditorWindowViewModel)DataContext;
            if (EditorWindowViewModel.RedoCommand.CanExecute(null))
            {
                EditorWindowViewModel.RedoCommand.Execute(null);
            }
        }

        #endregion UndoRedoButtons

        #region ListView Double Click

        /// <summary>
        /// Double-clicking a form in a list adds it at (50, 50) without dragging. This local
        /// myCanvas is the template's canvas, not the window's myCanvas field.
        /// </summary>
        private void List_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            var myCanvas = TemplateDockPanel.GetChildOfType<Canvas>();
            ListView V = (ListView)sender;
            if (V.SelectedItem != null)
            {
                DropOnCanvas(myCanvas, V.SelectedItem.ToString(), 50, 50);
            }
        }

        #endregion ListView Double Click

        /// <summary>
        /// Joins the descriptions with the separator placed before each one, e.g. ',' with "A" and
        /// "B" gives ",A,B"; an empty collection gives "". Each element is cast to
        /// OperatingProcess.
        /// </summary>
        public string PrintValues(System.Collections.IEnumerable myCollection, char mySeparator)
        {
            string myString = string.Empty;
            foreach (OperatingProcess val in myCollection)
                myString += mySeparator + val.Description;
            return myString;
        }

        #region DragandDrop text

        /// <summary>
        /// Same as List_MouseMove, but packs the item under "FontData", which CanvasDrop hands to
        /// DropTextOnCanvas.
        /// </summary>
        private void FontListView_MouseMove(object sender, MouseEventArgs e)
        {
            System.Windows.Point mousePos = e.GetPosition(null);
            Vector diff = _startPoint - mousePos;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    var content = sender as ListView;
                    var listViewItem = FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);

                    if (listViewItem == null)
                        return;

                    // Find the data behind the ContentControl_called myData

                    string myString = (string)content.ItemContainerGenerator.
                        ItemFromContainer(listViewItem);

                    // Initialize the drag & drop operation
                    DataObject dragData = new DataObject("FontData", myString);
                    DragDrop.DoDragDrop(listViewItem, dragData, DragDropEffects.Move);
                    if (_adorner != null)
                    {
                        AdornerLayer.GetAdornerLayer(OverlayGrid).Remove(_adorner);
                        _adorner = null;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a text box styled by the dragged item. The style key is the item's name without its
        /// last four characters and the path before the last backslash, e.g. "Fonts\Title.xyz"
        /// gives "Title"; a missing resource leaves the default style. Text is added only when a
        /// template canvas exists, starting as the translated placeholder in black at size 16.
        /// </summary>
        private void DropTextOnCanvas(Canvas canvas, string fontFamilyName, double x, double y)
        {
            string name = string.Empty;
            var textbox = new TextBox();
            name = fontFamilyName.Remove(fontFamilyName.Length - 4);
            // The backslash index is taken from the full name; it points to the same spot in the
            // shortened one when the backslash is not among the four removed characters.
            name = name.Substring(fontFamilyName.LastIndexOf('\\') + 1);

            if (C.MainDockPanel.GetChildOfType<Canvas>() != null)
            {
                textbox.Text = AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Main.addtext");
                textbox.Margin = new Thickness(10);
                textbox.Style = TryFindResource(name) as Style;
                textbox.Background = Brushes.Transparent;
                textbox.BorderBrush = Brushes.Transparent;
                textbox.BorderThickness = new Thickness(0);
                textbox.AcceptsReturn = true;
                textbox.Foreground = new BrushConverter().ConvertFromString("#000000") as SolidColorBrush;
                textbox.FontSize = 16;

                var cc = new ContentControl();
                cc.MinHeight = 50;
                cc.MinWidth = 50;
                // Text items take DesignerItemTemplate as their Template, while forms and images
                // use DesignerItemStyle.
                cc.Template = TryFindResource("DesignerItemTemplate") as ControlTemplate;
                cc.Content = textbox;
                AddTexttoCanvas(cc, x, y);
                // The AddText record is pushed after the text box is on the canvas.
                var p2 = new OperatingProcess(C.ProcessID, ProcessType.AddText, cc, 0, 0, 0, 0, 0, 0, null, null, null,0,0,false,false,false,0,null,null);
                C.OperatingProcessesStack.Push(p2);
                C.ProcessID++;
            }
        }

        #endregion DragandDrop text

        /// <summary>
        /// Stores the orientation chosen in the list; the blank card itself is built only when a
        /// background color is clicked.
        /// </summary>
        private void OrientationListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            setCardOrientationForBgSelector((sender as ListView).SelectedIndex.ToString());
        }

        /// <summary>
        /// Maps a list index given as text: "0" Portrait, "1" Landscape, "2" Square, "3"
        /// Voucher200, "4" Custom. Any other value, including "-1" for no selection, keeps the
        /// current orientation; Voucher310 cannot be chosen here.
        /// </summary>
        private void setCardOrientationForBgSelector(string index)
        {
            switch (index)
            {
                case "0":
                    _selectedorientation = CardOrientation.Portrait;
                    break;

                case "1":
                    _selectedorientation = CardOrientation.Landscape;
                    break;

                case "2":
                    _selectedorientation = CardOrientation.Square;
                    break;

                case "3":
                    _selectedorientation = CardOrientation.Voucher200;
                    break;

                case "4":
                    _selectedorientation = CardOrientation.Custom;
                    break;
            }
        }

        /// <summary>
        /// Double-clicking the settings button opens settings too.
        /// </summary>
        private void Settingsbutton_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OnSettingsClick();
        }

        #region Shortcuts

        /// <summary>
        /// The Delete key removes the selected canvas item and is marked handled.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                RemoveSelectedItem();
                e.Handled = true;
            }
        }

        #endregion Shortcuts

        /// <summary>
        /// Saves the window bounds when the editor closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            StoreWorkSpaceWindowHeightandWidth(sender as Window);
        }

        /// <summary>
        /// Stores the bounds and the maximized flag, saves the settings and marks the size as
        /// stored so the next CenterWindowOnScreen restores them. A minimized or invisible window
        /// stores nothing.
        /// </summary>
        private void StoreWorkSpaceWindowHeightandWidth(Window window)
        {
            if (window == null)
                return;

            if (window.WindowState == WindowState.Minimized || window.Visibility != Visibility.Visible)
                return;

            Settings.Instance.IsWorkSpaceWindowMaximized = window.WindowState == WindowState.Maximized;
            Settings.Instance.WorkSpaceLeft = window.Left;
            Settings.Instance.WorkSpaceTop = window.Top;
            Settings.Instance.WorkSpaceHeight = window.Height;
            Settings.Instance.WorkSpaceWidth = window.Width;
            Settings.Instance.Save();
            Settings.Instance.IsWorkSpaceWindowSizeChanged = true;
        }

        /// <summary>
        /// Lights the side button of the open tab with HighlightSidePanelButtonStyle and gives the
        /// others DisabledSidePanelButtonStyle; with None all six are unlit.
        /// </summary>
        private void UpdateSidePanelButtons(SelectedTab selectedTab)
        {
            switch (selectedTab)
            {
                case SelectedTab.Template:
                    TemplateButton.Style = TryFindResource("HighlightSidePanelButtonStyle") as Style;
                    VoucherButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    FormsButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    StampsButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    TextButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    ImagesButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    break;

                case SelectedTab.Voucher:
                    TemplateButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    VoucherButton.Style = TryFindResource("HighlightSidePanelButtonStyle") as Style;
                    FormsButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    StampsButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    TextButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    ImagesButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    break;

                case SelectedTab.Forms:
                    TemplateButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    VoucherButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    FormsButton.Style = TryFindResource("HighlightSidePanelButtonStyle") as Style;
                    StampsButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    TextButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    ImagesButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    break;

                case SelectedTab.Stamps:
                    TemplateButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    VoucherButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    FormsButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    StampsButton.Style = TryFindResource("HighlightSidePanelButtonStyle") as Style;
                    TextButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    ImagesButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    break;

                case SelectedTab.Text:
                    TemplateButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    VoucherButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    FormsButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    StampsButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    TextButton.Style = TryFindResource("HighlightSidePanelButtonStyle") as Style;
                    ImagesButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    break;

                case SelectedTab.Image:
                    TemplateButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    VoucherButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    FormsButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    StampsButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    TextButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    ImagesButton.Style = TryFindResource("HighlightSidePanelButtonStyle") as Style;
                    break;

                case SelectedTab.None:
                    TemplateButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    VoucherButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    FormsButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    StampsButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    TextButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    ImagesButton.Style = TryFindResource("DisabledSidePanelButtonStyle") as Style;
                    break;
            }
        }


        /// <summary>
        /// A right-click on the card's "ColorBackground" rectangle starts recoloring it: the
        /// rectangle is remembered, the orientation choices are hidden and the background selector
        /// is shown. Other right-clicks do nothing.
        /// </summary>
        private void MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var res = VisualTreeHelper.HitTest(myCanvas, e.GetPosition(myCanvas));

            if (res != null)
            {
                if (res.VisualHit.GetType().ToString().Contains("Rectangle"))
                {

                    if ((res.VisualHit as Rectangle).Name.Equals("ColorBackground"))
                    {
                        ColorBackground = res.VisualHit as Rectangle;
                        isBackgroundEditMode = true;
                        ShowOrientationPanel(false);
                        _vm.IsBackgroundSelectorVisible = true;
                    }
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling member's name when none is passed; the label style
        /// setters pass theirs explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Opens the clicked voucher link through Process.Start and clears the selection, so the
        /// same entry can be clicked again; the SelectionChanged raised by clearing has no selected
        /// item and is ignored.
        /// </summary>
        private void VoucherLinksSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (VoucherLinksList.SelectedItem != null)
            {
                System.Diagnostics.Process.Start((VoucherLinksList.SelectedItem as ImageLink).Link);
                VoucherLinksList.UnselectAll();
            }
        }

        /// <summary>
        /// Unchecks the mass-export toggle when it is on and runs the view model's unchecked
        /// command. IsChecked.Value throws InvalidOperationException when IsChecked is null; that
        /// is caught and logged.
        /// </summary>
        private void ResetMassExportToggle()
        {
            try
            {
                if (MassExportButton.IsChecked.Value)
                {
                    MassExportButton.IsChecked = false;
                    if (_vm.MassExportButtonUnchecked.CanExecute(null))
                    {
                        _vm.MassExportButtonUnchecked.Execute(null);
                    }
                }
            }
            catch (Exception)
            {
                AbstractApplication.Log.Error("Error during Unchecking the MassExport ToggleButton ");
            }
        }
    }
}
