/*
 * Drives the card editor window: it fills the thumbnail lists the window binds to, keeps a
 * recent-images file, and exposes commands for undo and redo, styling the selected element,
 * saving, printing, uploading and mass export by name. Most commands reach the editor through
 * EditorWindow.Handle and through members of C, such as the canvas inside C.MainDockPanel, the
 * selected text or form, and the two OperatingProcess stacks. Undo pops C.OperatingProcessesStack,
 * records the current state on C.UndoneProcessesStack and restores the old one. Redo runs the same
 * exchange in reverse. Saving, printing and sharing first check IsTemplateRendered and then render
 * the canvas at six times its size.
 */
namespace GreetingCardMaker.ViewModel.ViewModels
{
    using AbCommons.Commands;
    using AbDefault;
    using AbLanguage.Model;
    using GreetingCardMaker.Model;
    using GreetingCardMaker.Tools;
    using GreetingCardMaker.Tools.CustomControls;
    using GreetingCardMaker.Utils;
    using GreetingCardMaker.View.Windows;
    using Microsoft.Win32;
    using PdfSharp.Drawing;
    using PdfSharp.Pdf;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Threading;
    using WF = System.Windows.Forms;
    using Xceed.Wpf.Toolkit;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using System.Text;
    using Rectangle = System.Windows.Shapes.Rectangle;

    /// <summary>
    /// The bindable properties below share one pattern: the setter stores the backing field and
    /// then calls InvokePropertyChanged with the property's own name. Replacing a whole collection
    /// is therefore enough for the window's bindings to pick up the new one. MassExportIsChecked
    /// and CardDimension are the only setters that add a condition or a side effect.
    /// </summary>
    internal class EditorWindowViewModel : AbCommons.ViewModels.BaseViewModel
    {
        #region LISTS
        private string appFolderPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        /// <summary>
        /// The constructor fills the English lists and their de_ twins once and never edits them
        /// afterwards. The language only decides which list of each pair is copied into the
        /// matching bound ...Images collection. Each pair has the same length and order, so a given
        /// position shows the same design in either language.
        /// </summary>
        private List<string> Birthdays { get; set; }
        private List<string> de_Birthdays { get; set; }
        private List<string> Baby { get; set; }
        private List<string> de_Baby { get; set; }
        private List<string> Christmas { get; set; }
        private List<string> de_Christmas { get; set; }
        private List<string> Other { get; set; }
        private List<string> de_Other { get; set; }
        private List<string> Condolency { get; set; }
        private List<string> de_Condolency { get; set; }
        private List<string> Party { get; set; }
        private List<string> de_Party { get; set; }
        private List<string> Voucher { get; set; }
        private List<string> de_Voucher { get; set; }
        private List<string> Wedding { get; set; }
        private List<string> de_Wedding { get; set; }
        public Thumbnail texts { get; set; }
        public List<string> Fonts { get; set; }
        public Thumbnail forms { get; set; }
        public Thumbnail stamps { get; set; }
        public Thumbnail HolidaysTemplates { get; set; }
        /// <summary>
        /// Recent image paths, newest first. UploadLocalImages caps the list at ten entries. It is
        /// filled from RecentImagesFile at startup and written back to that file by ListToFile when
        /// the editor closes, so changes made during a session reach disk only at close.
        /// </summary>
        private List<string> RecentImgtoSaveList = new List<string>();
        private List<string> PartnersLinks = new List<string>();
        public Canvas TemplateDockPanel { get; set; }

        /// <summary>
        /// Path.GetFullPath turns the combined relative part into one normalized absolute path
        /// under the local application data folder. The constructor creates this file when it is
        /// missing, and ClearRecentImagesList truncates it to zero bytes.
        /// </summary>
        private string RecentImagesFile = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                  @"Obrotia//HappyCard//RecentImages.txt"));

        /// <summary>
        /// UploadLocalImages inserts each picked file at index 0, so the newest upload is listed
        /// first. The collection only lives for this session and is not written to disk.
        /// </summary>
        public ObservableCollection<string> UploadedImages
        {
            get { return _UploadedImages; }
            set { _UploadedImages = value; InvokePropertyChanged("UploadedImages"); }
        }
        public ObservableCollection<string> FontList
        {
            get { return _FontList; }
            set { _FontList = value; InvokePropertyChanged("FontList"); }
        }
        /// <summary>
        /// Filled with the twelve partner entries during construction and then emptied again by
        /// ShuffleVoucherPartnersImages. That method removes entries from its input as it draws
        /// them, so this collection ends up empty once construction is done.
        /// </summary>
        public ObservableCollection<ImageLink> VoucherHolder
        {
            get { return _VoucherHolder; }
            set { _VoucherHolder = value; InvokePropertyChanged("VoucherHolder"); }
        }
        /// <summary>
        /// Receives the shuffled partner entries as a new collection, so each editor instance shows
        /// the partners in a fresh random order.
        /// </summary>
        public ObservableCollection<ImageLink> VoucherPartnersImages
        {
            get { return _VoucherPartnersImages; }
            set { _VoucherPartnersImages = value; InvokePropertyChanged("VoucherPartnersImages"); }
        }

        /// <summary>
        /// Names for mass export. AddName appends, RemoveName deletes by index and
        /// MassExportUnChecked clears the list. SaveLocally writes one file per entry, in list
        /// order.
        /// </summary>
        public ObservableCollection<string> NamesList
        {
            get { return _NamesList; }
            set { _NamesList = value; InvokePropertyChanged("NamesList"); }
        }

        /// <summary>
        /// Filled only by InitializeRecentImageList at startup from the saved file. Picking a new
        /// image in UploadLocalImages changes RecentImgtoSaveList, not this collection, so new
        /// picks appear here from the next session on.
        /// </summary>
        public ObservableCollection<string> RecentUploadedImages
        {
            get { return _RecentUploadedImages; }
            set { _RecentUploadedImages = value; InvokePropertyChanged("RecentUploadedImages"); }
        }

        /// <summary>
        /// These eight template collections are always replaced as a whole, never edited in place.
        /// The property-changed notification from the setter is what makes the lists rebind after a
        /// language change.
        /// </summary>
        public ObservableCollection<string> BirthdayImages
        {
            get { return _BirthdayImages; }
            set { _BirthdayImages = value; InvokePropertyChanged("BirthdayImages"); }
        }

        public ObservableCollection<string> ChristmasImages
        {
            get { return _ChristmasImages; }
            set { _ChristmasImages = value; InvokePropertyChanged("ChristmasImages"); }
        }

        public ObservableCollection<string> CondolencyImages
        {
            get { return _CondolencyImages; }
            set { _CondolencyImages = value; InvokePropertyChanged("CondolencyImages"); }
        }

        public ObservableCollection<string> OtherImages
        {
            get { return _OtherImages; }
            set { _OtherImages = value; InvokePropertyChanged("OtherImages"); }
        }

        public ObservableCollection<string> BabyImages
        {
            get { return _BabyImages; }
            set { _BabyImages = value; InvokePropertyChanged("BabyImages"); }
        }

        public ObservableCollection<string> WeddingImages
        {
            get { return _WeddingImages; }
            set { _WeddingImages = value; InvokePropertyChanged("WeddingImages"); }
        }

        public ObservableCollection<string> PartyImages
        {
            get { return _PartyImages; }
            set { _PartyImages = value; InvokePropertyChanged("PartyImages"); }
        }

        public ObservableCollection<string> VoucherImages
        {
            get { return _VoucherImages; }
            set { _VoucherImages = value; InvokePropertyChanged("VoucherImages"); }
        }

        private System.Drawing.Text.PrivateFontCollection _privateFontCollection = new System.Drawing.Text.PrivateFontCollection();

        public ObservableCollection<System.Windows.Media.FontFamily> CustomFontList
        {
            get { return _CustomFontList; }
            set { _CustomFontList = value; InvokePropertyChanged("CustomFontList"); }
        }


        #endregion


        #region FIELDS
        /// <summary>
        /// Setting a dimension also shows its label. The constructor hides the label and never sets
        /// a dimension, so it stays hidden until one of the orientation methods runs.
        /// </summary>
        public string CardDimension
        {
            get { return _CardDimension; }
            set { _CardDimension = value; CardDimensionVisibility = true; InvokePropertyChanged("CardDimension"); }
        }
        public bool CardDimensionVisibility
        {
            get { return _CardDimensionVisibility; }
            set { _CardDimensionVisibility = value; InvokePropertyChanged("CardDimensionVisibility"); }
        }

        /// <summary>
        /// Bound to the name input box. AddName reads the text, then clears both this property and
        /// C.NameTextBox.
        /// </summary>
        public string NewNameInput
        {
            get { return _NewNameInput; }
            set { _NewNameInput = value; InvokePropertyChanged("NewNameInput"); }
        }

        /// <summary>
        /// TotalCount and CurrentCount are strings for the progress box. During mass export
        /// CurrentCount holds the zero-based index of the name being exported, so with 3 names it
        /// shows 0, 1 and 2 against a total of 3.
        /// </summary>
        public string TotalCount
        {
            get { return _TotalCount; }
            set { _TotalCount = value; InvokePropertyChanged("TotalCount"); }
        }

        public string CurrentCount
        {
            get { return _CurrentCount; }
            set { _CurrentCount = value; InvokePropertyChanged("CurrentCount"); }
        }
        /// <summary>
        /// Mass export turns on the overlay and the progress box with the loader control off.
        /// Sharing turns on the overlay and the loader control. The finally block of SaveLocally
        /// and the upload completion handler switch them back off.
        /// </summary>
        public bool IsLoaderOverlayVisible
        {
            get { return _isLoaderOverlayVisible; }
            set { _isLoaderOverlayVisible = value; InvokePropertyChanged("IsLoaderOverlayVisible"); }
        }
        public bool IsLoaderControlVisible
        {
            get { return _IsLoaderControlVisible; }
            set { _IsLoaderControlVisible = value; InvokePropertyChanged("IsLoaderControlVisible"); }
        }
        public bool IsProgressBoxVisible
        {
            get { return _IsProgressBoxVisible; }
            set { _IsProgressBoxVisible = value; InvokePropertyChanged("IsProgressBoxVisible"); }
        }
        public bool IsBackgroundSelectorVisible
        {
            get { return _isBackgroundSelectorVisible; }
            set { _isBackgroundSelectorVisible = value; InvokePropertyChanged("IsBackgroundSelectorVisible"); }
        }

        /// <summary>
        /// True only when the constructor finds more than 3 bytes in the recent-images file.
        /// ClearRecentImagesList sets it back to false.
        /// </summary>
        public bool RecentUsedImageVisibility
        {
            get { return _RecentUsedImageVisibility; }
            set { _RecentUsedImageVisibility = value; InvokePropertyChanged("RecentUsedImageVisibility"); }
        }

        public bool IsUndoBtnEnabled
        {
            get { return _IsUndoBtnEnabled; }
            set { _IsUndoBtnEnabled = value; InvokePropertyChanged("IsUndoBtnEnabled"); }
        }
        public bool IsRedoBtnEnabled
        {
            get { return _IsRedoBtnEnabled; }
            set { _IsRedoBtnEnabled = value; InvokePropertyChanged("IsRedoBtnEnabled"); }
        }
        /// <summary>
        /// A new value is stored and announced only when a template is rendered. Otherwise
        /// IsTemplateRendered shows its message box and the stored value stays as it was.
        /// SaveLocally reads this value to choose between a single save and one file per name.
        /// </summary>
        public bool MassExportIsChecked
        {
            get { return _MassExportIsChecked; }
            set
            {
                if (IsTemplateRendered())
                {
                    _MassExportIsChecked = value; InvokePropertyChanged("MassExportIsChecked");
                }
            }
        }

        /// <summary>
        /// Percentage from 0 to 100, fed by the Progress callback in SaveLocally and reset to 0
        /// once an export attempt ends.
        /// </summary>
        public double MassExport_ProgressValue
        {
            get { return _MassExport_ProgressValue; }
            set { _MassExport_ProgressValue = value; InvokePropertyChanged("MassExport_ProgressValue"); }
        }

        /// <summary>
        /// MainBorder_Width and MainBorder_Height size the outer border around the card. Each
        /// orientation method sets them together with C.TemplateShadowBorder, which is the card
        /// area itself.
        /// </summary>
        public int MainBorder_Width
        {
            get { return _MainBorder_Width; }
            set { _MainBorder_Width = value; InvokePropertyChanged("MainBorder_Width"); }
        }

        public int MainBorder_Height
        {
            get { return _MainBorder_Height; }
            set { _MainBorder_Height = value; InvokePropertyChanged("MainBorder_Height"); }
        }

        #endregion

        #region ORIENTATION MEHTODS

        /// <summary>
        /// Every orientation method writes the same five values: the outer border size, the size of
        /// C.TemplateShadowBorder, and the printed size text, which also makes the size label
        /// visible. Landscape makes the card area 560 wide by 400 high, and the outer border adds 6
        /// in width and 50 in height.
        /// </summary>
        public void ChangeToLandscape()
        {
            MainBorder_Height = 450;
            MainBorder_Width = 566;
            C.TemplateShadowBorder.Height = 400;
            C.TemplateShadowBorder.Width = 560;
            CardDimension = "30 x 21 cm";
        }

        /// <summary>
        /// The card area of 400 by 560 has a height-to-width ratio of 1.4. That is close to the 30
        /// by 21 cm stated here, which gives about 1.43.
        /// </summary>
        public void ChangeToPortrait()
        {
            MainBorder_Height = 566;
            MainBorder_Width = 400;
            C.TemplateShadowBorder.Height = 560;
            C.TemplateShadowBorder.Width = 400;
            CardDimension = "21 x 30 cm";
        }

        /// <summary>
        /// A 400 by 800 card area is twice as tall as it is wide. This matches the roughly
        /// two-to-one shape of 10.4 by 21 cm.
        /// </summary>
        public void ChangeToCustom()
        {
            MainBorder_Height = 850;
            MainBorder_Width = 400;
            C.TemplateShadowBorder.Height = 800;
            C.TemplateShadowBorder.Width = 400;
            CardDimension = "10.4 x 21 cm";
        }

        /// <summary>
        /// The card area is square at 400 by 400 while the outer border is 50 taller, as in
        /// landscape.
        /// </summary>
        public void ChangeToSquare()
        {
            MainBorder_Height = 450;
            MainBorder_Width = 400;
            C.TemplateShadowBorder.Height = 400;
            C.TemplateShadowBorder.Width = 400;
            CardDimension = "15 x 15 cm";
        }

        /// <summary>
        /// The two voucher methods keep the width at 400 and change only the heights of the card
        /// area (300 or 200) and of the outer border (330 or 300).
        /// </summary>
        public void ChangeToVoucher310()
        {
            MainBorder_Height = 330;
            MainBorder_Width = 400;
            C.TemplateShadowBorder.Height = 300;
            C.TemplateShadowBorder.Width = 400;
            CardDimension = "11.5 x 14 cm";
        }
        public void ChangeToVoucher200()
        {
            MainBorder_Height = 300;
            MainBorder_Width = 400;
            C.TemplateShadowBorder.Height = 200;
            C.TemplateShadowBorder.Width = 400;
            CardDimension = "10 x 14 cm";
        }



        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// All backing collections start out as empty instances rather than null, so methods such
        /// as AddName and UploadLocalImages can add to them before anything is replaced.
        /// </summary>
        private ObservableCollection<string> _UploadedImages = new ObservableCollection<string>();
        private ObservableCollection<string> _FontList = new ObservableCollection<string>();
        private ObservableCollection<ImageLink> _VoucherHolder = new ObservableCollection<ImageLink>();
        private ObservableCollection<ImageLink> _VoucherPartnersImages = new ObservableCollection<ImageLink>();
        private ObservableCollection<string> _NamesList = new ObservableCollection<string>();
        private ObservableCollection<string> _RecentUploadedImages = new ObservableCollection<string>();
        private ObservableCollection<string> _BirthdayImages = new ObservableCollection<string>();
        private ObservableCollection<string> _ChristmasImages = new ObservableCollection<string>();
        private ObservableCollection<string> _CondolencyImages = new ObservableCollection<string>();
        private ObservableCollection<string> _OtherImages = new ObservableCollection<string>();
        private ObservableCollection<string> _BabyImages = new ObservableCollection<string>();
        private ObservableCollection<string> _WeddingImages = new ObservableCollection<string>();
        private ObservableCollection<string> _PartyImages = new ObservableCollection<string>();
        private ObservableCollection<string> _VoucherImages = new ObservableCollection<string>();
        private ObservableCollection<System.Windows.Media.FontFamily> _CustomFontList = new ObservableCollection<System.Windows.Media.FontFamily>();

        private string _CardDimension;
        private bool _CardDimensionVisibility;
        private string _NewNameInput;
        private string _TotalCount;
        private string _CurrentCount;
        private bool _isLoaderOverlayVisible;
        private bool _IsLoaderControlVisible;
        private bool _IsProgressBoxVisible;
        private bool _isBackgroundSelectorVisible;
        private bool _RecentUsedImageVisibility;
        private bool _IsUndoBtnEnabled;
        private bool _IsRedoBtnEnabled;
        private bool _MassExportIsChecked;
        private double _MassExport_ProgressValue;

        /// <summary>
        /// The outer border starts at 400 by 560 until an orientation method runs. ChangeToPortrait
        /// then sets the height to 566.
        /// </summary>
        private int _MainBorder_Width = 400;
        private int _MainBorder_Height = 560;

        /// <summary>
        /// Order matters here. The partner entries and the font thumbnails are built first, because
        /// FontList is copied from Fonts and an uncreated Fonts would make that copy fail. The
        /// recent-images file is then checked, the shape and stamp thumbnails and the template
        /// lists are built, and finally the bound template collections are chosen by language.
        /// </summary>
        public EditorWindowViewModel()
        {
            // Builds and shuffles the partner entries into VoucherPartnersImages, leaving
            // VoucherHolder empty.
            InitializeRandomPartnersLinks();
            InitializeFontListThumbnails();
            // InitializeFontListThumbnails has just assigned Fonts. FontList gets its own copy, so
            // later changes to one list do not show in the other.
            FontList = new ObservableCollection<string>(Fonts);

            // After construction, language switches arrive through this handler. The handler stays
            // subscribed for as long as the language object lives.
            AbDefault.AbstractApplication.Language.LanguageChanged += ReferenceOnLanguageChanged;
            CardDimensionVisibility = false;
            // A missing file is created empty. A file longer than 3 bytes is loaded. Anything from
            // 0 to 3 bytes, such as the 0-byte file that ClearRecentImagesList leaves or a bare
            // 2-byte UTF-16 byte-order mark, counts as empty and hides the recent-images panel.
            if (!File.Exists(RecentImagesFile))
            {
                // File.Create returns an open stream. Disposing it at once releases the handle so
                // that ListToFile can open the file later.
                File.Create(RecentImagesFile).Dispose();
            }
            else if (new FileInfo(RecentImagesFile).Length > 3)
            {
                AbDefault.AbstractApplication.Log.Error("RECENT IMAGE LENGTH = " + new FileInfo(RecentImagesFile).Length.ToString());
                // The panel is shown before the list is actually read. InitializeRecentImageList
                // only queues that work, so the entries arrive after the constructor has returned.
                RecentUsedImageVisibility = true;
                InitializeRecentImageList();
            }
            else
            {
                RecentUsedImageVisibility = false;
            }

            // Shape thumbnails are resource paths relative to the application. The window resolves
            // them and the view model never opens them itself.
            forms = new Thumbnail();
            forms.ThumbnailsUri = new List<string>()
            {
                @"\Resources\Images\Thumbnails\Shapes\baby-giraffe.png",
                @"\Resources\Images\Thumbnails\Shapes\baby-welcome.png",
                @"\Resources\Images\Thumbnails\Shapes\bikini.png",
                @"\Resources\Images\Thumbnails\Shapes\bucket.png",
                @"\Resources\Images\Thumbnails\Shapes\diving.png",
                @"\Resources\Images\Thumbnails\Shapes\drink.png",
                @"\Resources\Images\Thumbnails\Shapes\duck.png",
                @"\Resources\Images\Thumbnails\Shapes\flipflops.png",
                @"\Resources\Images\Thumbnails\Shapes\ice.png",
                @"\Resources\Images\Thumbnails\Shapes\sun.png",
                @"\Resources\Images\Thumbnails\Shapes\sunglasses.png",
                @"\Resources\Images\Thumbnails\Shapes\umbrella.png",
                @"\Resources\Images\Thumbnails\Shapes\ape.png",
                @"\Resources\Images\Thumbnails\Shapes\bull.png",
                @"\Resources\Images\Thumbnails\Shapes\cat.png"
            };

            stamps = new Thumbnail();
            stamps.ThumbnailsUri = new List<string>()
            {
                @"\Resources\Images\Thumbnails\Shapes\beer.png",
                @"\Resources\Images\Thumbnails\Shapes\beer2.png",
                @"\Resources\Images\Thumbnails\Shapes\bike.png"
            };

            //LOAD Templates
            Birthdays = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\Birthday1.png",
                @"\Resources\Images\Thumbnails\Templates\Birthday2.png",
                @"\Resources\Images\Thumbnails\Templates\Birthday3.png",
                @"\Resources\Images\Thumbnails\Templates\Birthday4.png",
                @"\Resources\Images\Thumbnails\Templates\Birthday5.png",
            };
            // In most lists only some entries have a de_ file name; the rest point to the same
            // image as the English list at the same position.
            de_Birthdays = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\Birthday1.png",
                @"\Resources\Images\Thumbnails\Templates\Birthday2.png",
                @"\Resources\Images\Thumbnails\Templates\Birthday3.png",
                @"\Resources\Images\Thumbnails\Templates\Birthday4.png",
                @"\Resources\Images\Thumbnails\Templates\de_Birthday5.png",
            };
            Condolency = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\Condolency1.png",
                @"\Resources\Images\Thumbnails\Templates\Condolency2.png"
            };
            de_Condolency = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\de_Condolency1.png",
                @"\Resources\Images\Thumbnails\Templates\de_Condolency2.png"
            };
            Other = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\Other1.png",
                @"\Resources\Images\Thumbnails\Templates\Other2.png",
                @"\Resources\Images\Thumbnails\Templates\Other4.png",
                @"\Resources\Images\Thumbnails\Templates\Other3.png",
                @"\Resources\Images\Thumbnails\Templates\Other5.png",
            };
            de_Other = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\de_Other1.png",
                @"\Resources\Images\Thumbnails\Templates\de_Other2.png",
                @"\Resources\Images\Thumbnails\Templates\de_Other4.png",
                @"\Resources\Images\Thumbnails\Templates\de_Other3.png",
                @"\Resources\Images\Thumbnails\Templates\Other5.png",
            };
            Baby = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\Baby3.png",
                @"\Resources\Images\Thumbnails\Templates\Baby4.png",
                @"\Resources\Images\Thumbnails\Templates\Baby5.png",
                @"\Resources\Images\Thumbnails\Templates\Baby6.png",
                @"\Resources\Images\Thumbnails\Templates\Baby1.png",
                @"\Resources\Images\Thumbnails\Templates\Baby2.png",
            };
            de_Baby = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\Baby3.png",
                @"\Resources\Images\Thumbnails\Templates\de_Baby4.png",
                @"\Resources\Images\Thumbnails\Templates\de_Baby5.png",
                @"\Resources\Images\Thumbnails\Templates\de_Baby6.png",
                @"\Resources\Images\Thumbnails\Templates\Baby1.png",
                @"\Resources\Images\Thumbnails\Templates\Baby2.png",
            };
            Christmas = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\Christmas1.png",
                @"\Resources\Images\Thumbnails\Templates\Christmas2.png",
                @"\Resources\Images\Thumbnails\Templates\Christmas4.png",
                @"\Resources\Images\Thumbnails\Templates\Christmas3.png",
                @"\Resources\Images\Thumbnails\Templates\Christmas5.png",
                @"\Resources\Images\Thumbnails\Templates\Christmas6.png",
            };
            de_Christmas = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\de_Christmas1.png",
                @"\Resources\Images\Thumbnails\Templates\de_Christmas2.png",
                @"\Resources\Images\Thumbnails\Templates\de_Christmas4.png",
                @"\Resources\Images\Thumbnails\Templates\de_Christmas3.png",
                @"\Resources\Images\Thumbnails\Templates\Christmas5.png",
                @"\Resources\Images\Thumbnails\Templates\de_Christmas6.png",
            };
            Party = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\Invitation1.png",
                @"\Resources\Images\Thumbnails\Templates\Invitation2.png",
                @"\Resources\Images\Thumbnails\Templates\GardenParty1.png",
                @"\Resources\Images\Thumbnails\Templates\GardenParty2.png",
                @"\Resources\Images\Thumbnails\Templates\Party1.png",
                @"\Resources\Images\Thumbnails\Templates\Party2.png",
                @"\Resources\Images\Thumbnails\Templates\Party3.png",
                @"\Resources\Images\Thumbnails\Templates\Party4.png",
                @"\Resources\Images\Thumbnails\Templates\Party5.png",
                @"\Resources\Images\Thumbnails\Templates\Party6.png",
            };

            de_Party = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\de_Invitation1.png",
                @"\Resources\Images\Thumbnails\Templates\de_Invitation2.png",
                @"\Resources\Images\Thumbnails\Templates\GardenParty1.png",
                @"\Resources\Images\Thumbnails\Templates\GardenParty2.png",
                @"\Resources\Images\Thumbnails\Templates\de_Party1.png",
                @"\Resources\Images\Thumbnails\Templates\de_Party2.png",
                @"\Resources\Images\Thumbnails\Templates\de_Party3.png",
                @"\Resources\Images\Thumbnails\Templates\de_Party4.png",
                @"\Resources\Images\Thumbnails\Templates\de_Party5.png",
                @"\Resources\Images\Thumbnails\Templates\de_Party6.png",
            };

            Voucher = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\Voucher1.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher2.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher3.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher5.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher6.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher7.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher4.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher10.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher8.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher9.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher11.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher12.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher13.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher14.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher15.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher16.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher17.png",
            };

            de_Voucher = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\de_Voucher1.png",
                @"\Resources\Images\Thumbnails\Templates\Voucher2.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher3.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher5.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher6.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher7.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher4.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher10.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher8.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher9.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher11.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher12.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher13.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher14.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher15.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher16.png",
                @"\Resources\Images\Thumbnails\Templates\de_Voucher17.png",
            };
            Wedding = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\Wedding1.png",
                @"\Resources\Images\Thumbnails\Templates\Wedding2.png",
            };
            de_Wedding = new List<string>
            {
                @"\Resources\Images\Thumbnails\Templates\Wedding1.png",
                @"\Resources\Images\Thumbnails\Templates\de_Wedding2.png",
            };

            // A missing language setting is treated as German. Only a setting equal to "de",
            // compared case-insensitively under the current culture, also picks German. For
            // example "DE" gives German, while "en" or "fr" gives the English lists.
            var lang = App.Settings.Language;
            if (lang == null || lang.Equals("de", StringComparison.CurrentCultureIgnoreCase))
            {
                BirthdayImages = new ObservableCollection<string>(de_Birthdays);
                CondolencyImages = new ObservableCollection<string>(de_Condolency);
                OtherImages = new ObservableCollection<string>(de_Other);
                BabyImages = new ObservableCollection<string>(de_Baby);
                ChristmasImages = new ObservableCollection<string>(de_Christmas);
                PartyImages = new ObservableCollection<string>(de_Party);
                VoucherImages = new ObservableCollection<string>(de_Voucher);
                WeddingImages = new ObservableCollection<string>(de_Wedding);
            }
            else
            {
                // English branch: the same eight collections, filled from the lists without the
                // de_ prefix. The order of assignment has no effect because each one replaces its
                // own collection.
                BirthdayImages = new ObservableCollection<string>(Birthdays);
                BabyImages = new ObservableCollection<string>(Baby);
                ChristmasImages = new ObservableCollection<string>(Christmas);
                PartyImages = new ObservableCollection<string>(Party);
                CondolencyImages = new ObservableCollection<string>(Condolency);
                OtherImages = new ObservableCollection<string>(Other);
                VoucherImages = new ObservableCollection<string>(Voucher);
                WeddingImages = new ObservableCollection<string>(Wedding);
            }

        }

        /// <summary>
        /// Handles language switches after startup. The language is matched by its ToString text,
        /// which can be either a short code or a display name. Each bound template collection is
        /// then swapped, and every template list in the window is refreshed.
        /// </summary>
        private void ReferenceOnLanguageChanged(LanguageMeta newLanguage)
        {
            AbDefault.AbstractApplication.Log.Error(newLanguage.ToString());

            // "en"/"English" and "de"/"Deutsch" are matched exactly, including case. Any other
            // text, such as "EN", takes the default branch.
            switch (newLanguage.ToString())
            {
                case "en":
                case "English":
                    BirthdayImages = new ObservableCollection<string>(Birthdays);
                    CondolencyImages = new ObservableCollection<string>(Condolency);
                    OtherImages = new ObservableCollection<string>(Other);
                    BabyImages = new ObservableCollection<string>(Baby);
                    ChristmasImages = new ObservableCollection<string>(Christmas);
                    PartyImages = new ObservableCollection<string>(Party);
                    VoucherImages = new ObservableCollection<string>(Voucher);
                    WeddingImages = new ObservableCollection<string>(Wedding);
                    AbDefault.AbstractApplication.Log.Error(newLanguage.ToString());
                    break;
                case "de":
                case "Deutsch":
                    BirthdayImages = new ObservableCollection<string>(de_Birthdays);
                    CondolencyImages = new ObservableCollection<string>(de_Condolency);
                    OtherImages = new ObservableCollection<string>(de_Other);
                    BabyImages = new ObservableCollection<string>(de_Baby);
                    ChristmasImages = new ObservableCollection<string>(de_Christmas);
                    PartyImages = new ObservableCollection<string>(de_Party);
                    VoucherImages = new ObservableCollection<string>(de_Voucher);
                    WeddingImages = new ObservableCollection<string>(de_Wedding);
                    AbDefault.AbstractApplication.Log.Error(newLanguage.ToString());
                    break;
                // The fallback behaves like English. The constructor, in contrast, falls back to
                // German when the setting is null.
                default:
                    BirthdayImages = new ObservableCollection<string>(Birthdays);
                    CondolencyImages = new ObservableCollection<string>(Condolency);
                    OtherImages = new ObservableCollection<string>(Other);
                    BabyImages = new ObservableCollection<string>(Baby);
                    ChristmasImages = new ObservableCollection<string>(Christmas);
                    PartyImages = new ObservableCollection<string>(Party);
                    VoucherImages = new ObservableCollection<string>(Voucher);
                    WeddingImages = new ObservableCollection<string>(Wedding);
                    break;
            }

            // Refreshes every template list view after the swap. The calls go through the
            // EditorWindow.Handle instance, so this handler expects that window to exist when the
            // language changes.
            EditorWindow.Handle.BirthdayList.Items.Refresh();
            EditorWindow.Handle.CondolencyList.Items.Refresh();
            EditorWindow.Handle.OtherList.Items.Refresh();
            EditorWindow.Handle.BabyList.Items.Refresh();
            EditorWindow.Handle.ChristmasList.Items.Refresh();
            EditorWindow.Handle.PartyList.Items.Refresh();
            EditorWindow.Handle.VoucherList.Items.Refresh();
            EditorWindow.Handle.WeddingList.Items.Refresh();
            AbDefault.AbstractApplication.Log.Error("REFRESH");
        }

        /// <summary>
        /// Thumbnail images of the offered typefaces, one per font, in display order. The
        /// constructor copies this list into the bound FontList.
        /// </summary>
        private void InitializeFontListThumbnails()
        {
            Fonts = new List<string>
            {
                @"\Resources\Images\Thumbnails\Fonts\Amatic SC.png",
                @"\Resources\Images\Thumbnails\Fonts\Arapey.png",
                @"\Resources\Images\Thumbnails\Fonts\Arsenal.png",
                @"\Resources\Images\Thumbnails\Fonts\Cabin Sketch.png",
                @"\Resources\Images\Thumbnails\Fonts\Damion.png",
                @"\Resources\Images\Thumbnails\Fonts\Indie Flower.png",
                @"\Resources\Images\Thumbnails\Fonts\Kaushan Script.png",
                @"\Resources\Images\Thumbnails\Fonts\Cinzel.png",
                @"\Resources\Images\Thumbnails\Fonts\Codystar.png",
                @"\Resources\Images\Thumbnails\Fonts\Lato.png",
                @"\Resources\Images\Thumbnails\Fonts\Libre Franklin.png",
                @"\Resources\Images\Thumbnails\Fonts\Lobster Two.png",
                @"\Resources\Images\Thumbnails\Fonts\Londrina Outline.png",
                @"\Resources\Images\Thumbnails\Fonts\New Rocker.png",
                @"\Resources\Images\Thumbnails\Fonts\Oswald.png",
                @"\Resources\Images\Thumbnails\Fonts\Pacifico.png",
                @"\Resources\Images\Thumbnails\Fonts\Permanent Marker.png",
                @"\Resources\Images\Thumbnails\Fonts\Poiret One.png",
                @"\Resources\Images\Thumbnails\Fonts\Satisfy.png",
                @"\Resources\Images\Thumbnails\Fonts\Stalemate.png",
            };
        }

        /// <summary>
        /// Each of the twelve partner logos is paired with its partner link as an ImageLink. The
        /// pairs are added to VoucherHolder and then shuffled, so the order shown differs between
        /// runs.
        /// </summary>
        private void InitializeRandomPartnersLinks()
        {
            // A list of the logo paths alone. The code here assigns it and does not read it.
            PartnersLinks = new List<string>
            {
                @"\Resources\Images\VouchersPartners\amazon.png",
                @"\Resources\Images\VouchersPartners\cinemaxx.png",
                @"\Resources\Images\VouchersPartners\douglas.png",
                @"\Resources\Images\VouchersPartners\cewe.png",
                @"\Resources\Images\VouchersPartners\googleplay.png",
                @"\Resources\Images\VouchersPartners\ikea.png",
                @"\Resources\Images\VouchersPartners\itunes.png",
                @"\Resources\Images\VouchersPartners\jochenschweiser.png",
                @"\Resources\Images\VouchersPartners\mediamarkt.png",
                @"\Resources\Images\VouchersPartners\mytoys.png",
                @"\Resources\Images\VouchersPartners\rossmann.png",
                @"\Resources\Images\VouchersPartners\zalando.png"
            };
            VoucherHolder.Add(new ImageLink(@"\Resources\Images\VouchersPartners\amazon.png", "https://go.obrotia.example/hyp-ad-de-de-amazon"));
            VoucherHolder.Add(new ImageLink(@"\Resources\Images\VouchersPartners\cinemaxx.png", "https://go.obrotia.example/hyp-ad-de-de-cinemax"));
            VoucherHolder.Add(new ImageLink(@"\Resources\Images\VouchersPartners\douglas.png", "https://go.obrotia.example/hyp-ad-de-de-douglas"));
            VoucherHolder.Add(new ImageLink(@"\Resources\Images\VouchersPartners\cewe.png", "https://go.obrotia.example/hyp-ad-de-de-cewe"));
            VoucherHolder.Add(new ImageLink(@"\Resources\Images\VouchersPartners\googleplay.png", "https://go.obrotia.example/hyp-ad-de-de-google-play"));
            VoucherHolder.Add(new ImageLink(@"\Resources\Images\VouchersPartners\ikea.png", "https://go.obrotia.example/hyp-ad-de-de-ikea"));
            VoucherHolder.Add(new ImageLink(@"\Resources\Images\VouchersPartners\itunes.png", "https://go.obrotia.example/hyp-ad-de-de-itunes"));
            VoucherHolder.Add(new ImageLink(@"\Resources\Images\VouchersPartners\jochenschweizer.png", "https://go.obrotia.example/hyp-ad-de-de-jochen-schweizer"));
            VoucherHolder.Add(new ImageLink(@"\Resources\Images\VouchersPartners\mediamarkt.png", "https://go.obrotia.example/hyp-ad-de-de-mediamarkt"));
            VoucherHolder.Add(new ImageLink(@"\Resources\Images\VouchersPartners\mytoys.png", "https://go.obrotia.example/hyp-ad-de-de-my-toys"));
            VoucherHolder.Add(new ImageLink(@"\Resources\Images\VouchersPartners\rossmann.png", "https://go.obrotia.example/hyp-ad-de-de-rossmann"));
            VoucherHolder.Add(new ImageLink(@"\Resources\Images\VouchersPartners\zalando.png", "https://go.obrotia.example/hyp-ad-de-de-zalando"));

            // The shuffle moves every entry out of VoucherHolder into a new collection.
            ShuffleVoucherPartnersImages(VoucherHolder);
        }

        /// <summary>
        /// A random permutation built by repeated drawing. Each pass picks a uniform index among
        /// the entries still in inputList, moves that entry to the end of randomList and removes it
        /// from the input. With 12 entries the draws come from 0..11, then 0..10, down to 0..0, so
        /// every ordering is possible. The input is empty when the method returns.
        /// </summary>
        private void ShuffleVoucherPartnersImages(ObservableCollection<ImageLink> inputList)
        {
            ObservableCollection<ImageLink> randomList = new ObservableCollection<ImageLink>();

            Random r = new Random();
            int randomIndex = 0;
            while (inputList.Count > 0)
            {
                // Random.Next uses an exclusive upper bound. With 3 entries left it returns 0, 1
                // or 2, so the index always stays in range.
                randomIndex = r.Next(0, inputList.Count);
                randomList.Add(inputList[randomIndex]);
                inputList.RemoveAt(randomIndex);
            }
            // Assigning through the property raises the notification, so the view binds to the
            // shuffled collection.
            VoucherPartnersImages = randomList;
        }

        /// <summary>
        /// The read, the fill of the bound collection and the rewrite of the file are scheduled on
        /// the synchronization context of the calling thread. That lets them touch
        /// RecentUploadedImages, which the view binds to, safely.
        /// TaskScheduler.FromCurrentSynchronizationContext throws when the caller has no such
        /// context, so the constructor must run on a thread that has one.
        /// </summary>
        private void InitializeRecentImageList()
        {
            Task.Factory.StartNew(() =>
           {
               // FileToList keeps only lines that name files which still exist. With three saved
               // paths, one of them deleted, this yields two entries.
               RecentImgtoSaveList = FileToList(RecentImagesFile);
               for (int i = 0; i < RecentImgtoSaveList.Count; i++)
               {
                   RecentUploadedImages.Add(RecentImgtoSaveList[i]);
               }
               // Writes the filtered list back, so paths to deleted files also disappear from
               // disk. With an empty list the first write fails inside ListToFile and is logged,
               // and the file is left empty.
               ListToFile(RecentImgtoSaveList, RecentImagesFile);
           }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Writes one path per line in UTF-16. The first line is written with append off, which
        /// truncates the file. Each later line is appended through a fresh writer. An empty list
        /// makes data[0] throw after the file has already been truncated, so the error is logged
        /// and the file ends up empty.
        /// </summary>
        private void ListToFile(List<string> data, string Filepath)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(Filepath, false, Encoding.Unicode))
                {
                    sw.WriteLine(data[0]);
                    sw.Dispose();
                }
            }
            catch (Exception ex)
            {
                AbDefault.AbstractApplication.Log.Error("Error overwriting Recent image file " + ex);
            }

            // Starts at 1 because the first entry was already written with truncation. Failures on
            // single lines are ignored, so a line that fails is simply missing from the file.
            for (int i = 1; i < data.Count; i++)
            {
                try
                {
                    // Each writer is opened in append mode. Encoding.Unicode emits a byte-order
                    // mark only at position 0, so appended lines carry no extra marks.
                    using (StreamWriter sw = new StreamWriter(Filepath, true, Encoding.Unicode))
                    {
                        sw.WriteLine(data[i]);
                        sw.Dispose();
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Reads the file line by line and keeps paths whose files exist. On a read error the error
        /// is logged and the entries collected so far are returned, so the caller always gets a
        /// list, possibly empty.
        /// </summary>
        private List<string> FileToList(string Filepath)
        {
            List<string> temp = new List<string>();
            string line = string.Empty;
            try
            {
                // A StreamReader without an explicit encoding detects the UTF-16 byte-order mark
                // that ListToFile writes, so the saved paths read back correctly.
                using (StreamReader sr = new StreamReader(Filepath))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Blank or stale lines are dropped here, because File.Exists returns false
                        // for an empty path.
                        if (File.Exists(line))
                            temp.Add(line);
                    }
                    sr.Dispose();
                }
            }
            catch (Exception ex)
            {
                AbDefault.AbstractApplication.Log.Error("Error reading Recent Image file " + ex);
            }
            return temp;
        }
        #endregion

        #region COMMANDS

        #region ClearRecentImagesCommand
        /*
         COMMAND BINDING TO CLEAR RECENT USED IMAGE CONTROL
         */
        private ICommand _ClearRecentImagesListCommand;
        /// <summary>
        /// Each command property below creates its RelayCommand on first read and then returns the
        /// cached instance, so bindings all share one command object. The paired CanExecute methods
        /// here all return true, so the commands are never disabled.
        /// </summary>
        public ICommand ClearRecentImagesListCommand
        {
            get
            {
                if (_ClearRecentImagesListCommand == null)
                {
                    _ClearRecentImagesListCommand = new RelayCommand(
                                        param => ClearRecentImagesList(param),
                                        param => CanExecuteClearRecentImagesList(param));
                }
                return _ClearRecentImagesListCommand;
            }
        }

        private bool CanExecuteClearRecentImagesList(object o)
        {
            return true;
        }

        /// <summary>
        /// Clears the displayed list and the list to be saved, then truncates the file to zero
        /// bytes. On the next start the constructor sees a length of 3 bytes or less and keeps the
        /// panel hidden.
        /// </summary>
        public void ClearRecentImagesList(object o)
        {
            RecentUploadedImages.Clear();
            RecentImgtoSaveList.Clear();
            File.WriteAllText(RecentImagesFile, string.Empty);
            RecentUsedImageVisibility = false;
        }
        #endregion

        #region UndoCommand
        /*
         COMMAND BINDING FOR UNDO BUTTON IN CONTROL BAR
         */
        private ICommand _UndoCommand;
        /// <summary>
        /// Undo is only ever enabled here; whether the button is enabled is driven separately by
        /// IsUndoBtnEnabled and UpdateUndoRedoButtonsState.
        /// </summary>
        public ICommand UndoCommand
        {
            get
            {
                if (_UndoCommand == null)
                {
                    _UndoCommand = new RelayCommand(
                                        param => Undo(param),
                                        param => CanExecuteUndo(param));
                }
                return _UndoCommand;
            }
        }

        private bool CanExecuteUndo(object o)
        {
            return true;
        }

        /// <summary>
        /// Pops the latest entry from C.OperatingProcessesStack. For most kinds it builds a new
        /// entry holding the element's current state, pushes that onto C.UndoneProcessesStack under
        /// C.ProcessID2, and then applies the state stored in the popped entry. Redo reverses this,
        /// so alternating Undo and Redo flips the element between the two states. Any exception is
        /// swallowed silently, leaving whatever was already changed in place.
        /// </summary>
        public void Undo(object o)
        {
            // The canvas is looked up once, before the try. Only the Removeitem and AddItem cases
            // use it.
            Canvas canvas = C.MainDockPanel.GetChildOfType<Canvas>();
            try
            {
                // On an empty stack nothing happens, and the button state is not refreshed.
                if (C.OperatingProcessesStack.Count > 0)
                {
                    // The cast requires every entry on this stack to be an OperatingProcess.
                    // Popping before any change is made means that an exception thrown later in
                    // the switch still drops the entry.
                    OperatingProcess tempProcess = (OperatingProcess)C.OperatingProcessesStack.Pop();
                    EditorWindow.Handle.HideControls();
                    switch (tempProcess.Description)
                    {
                        // Undoing an added text only hides the element rather than removing it.
                        // The same entry object, not a copy, moves to the undone stack, and no new
                        // ID is used.
                        case Tools.ProcessType.AddText:
                            tempProcess.ProcessedForm.Visibility = Visibility.Hidden;
                            EditorWindow.Handle.HideControls();
                            C.UndoneProcessesStack.Push(tempProcess);
                            break;
                        // The current position is saved first, so that Redo can move the element
                        // back. For example, after moving an element from (10, 20) to (50, 60),
                        // undo records (50, 60) and puts the element back at (10, 20).
                        case Tools.ProcessType.MoveItem:
                            FrameworkElement tempElement = tempProcess.ProcessedForm;
                            OperatingProcess tempProcedd = new OperatingProcess(C.ProcessID2, Tools.ProcessType.MoveItem, tempElement, Canvas.GetLeft(tempElement), Canvas.GetTop(tempElement));
                            C.UndoneProcessesStack.Push(tempProcedd);
                            C.ProcessID2++;
                            Canvas.SetLeft(tempElement, tempProcess.CanvasLeft);
                            Canvas.SetTop(tempElement, tempProcess.CanvasTop);
                            break;
                        case Tools.ProcessType.FormColorChanged:
                            FrameworkElement tempformcolor = tempProcess.ProcessedForm;
                            // Form colour is reached by reflection through a property named
                            // "Acolor". An element without that property gives null here, and the
                            // catch below ends the undo.
                            PropertyInfo myPropInfoTmp = tempformcolor.GetType().GetProperty("Acolor");
                            // The current Acolor value is stored as its string form. The stored
                            // string is converted back to a brush with BrushConverter when the
                            // change is reapplied.
                            OperatingProcess colorTempProc = new OperatingProcess(C.ProcessID2, Tools.ProcessType.FormColorChanged, tempformcolor, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, false, false, 0, myPropInfoTmp.GetValue(tempformcolor, null).ToString());
                            C.UndoneProcessesStack.Push(colorTempProc);
                            C.ProcessID2++;
                            myPropInfoTmp.SetValue(tempformcolor, new BrushConverter().ConvertFromString(tempProcess.FormColor), null);
                            break;
                        // Background colour is kept as brush text on a Rectangle. The current Fill
                        // text is recorded, and the stored text is parsed back into a brush.
                        case Tools.ProcessType.BackgroundColorchanged:
                            Rectangle justRect = tempProcess.ProcessedForm as Rectangle;
                            OperatingProcess backTempProc = new OperatingProcess(C.ProcessID2, Tools.ProcessType.BackgroundColorchanged, justRect, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, false, false, 0, null, justRect.Fill.ToString());
                            C.UndoneProcessesStack.Push(backTempProc);
                            C.ProcessID2++;
                            justRect.Fill = (Brush)new BrushConverter().ConvertFromString(tempProcess.BackgroundColor);
                            break;
                        // Expects the element's RenderTransform to be a RotateTransform. The
                        // current angle is recorded before the old angle is written back, and
                        // InvalidateMeasure asks for a new layout pass at that angle.
                        case Tools.ProcessType.RotateItem:
                            FrameworkElement tempRotated = tempProcess.ProcessedForm;
                            RotateTransform tempRotate = tempRotated.RenderTransform as RotateTransform;
                            OperatingProcess tempProcedde = new OperatingProcess(C.ProcessID2, Tools.ProcessType.RotateItem, tempRotated, 0, 0, tempRotate.Angle, 0, 0);
                            C.UndoneProcessesStack.Push(tempProcedde);
                            C.ProcessID2++;
                            tempRotate.Angle = tempProcess.Angle;
                            tempRotated.InvalidateMeasure();
                            break;
                        // A resize stores and restores position and size together, because
                        // resizing can move the element's top-left corner as well.
                        case Tools.ProcessType.ResizeItem:
                            FrameworkElement tempresized = tempProcess.ProcessedForm;
                            OperatingProcess tempProcedda = new OperatingProcess(C.ProcessID2, Tools.ProcessType.ResizeItem, tempresized, Canvas.GetLeft(tempresized), Canvas.GetTop(tempresized), 0, tempresized.Height, tempresized.Width);
                            C.UndoneProcessesStack.Push(tempProcedda);
                            C.ProcessID2++;
                            Canvas.SetLeft(tempresized, tempProcess.CanvasLeft);
                            Canvas.SetTop(tempresized, tempProcess.CanvasTop);
                            tempresized.Height = tempProcess.Height;
                            tempresized.Width = tempProcess.Width;
                            break;
                        // Re-inserts a removed element at its old z-index. Children at or above
                        // that index move up by one first. Example: children at 0 and 1 after
                        // removing the element that was at 1 become 0 and 2, and the restored
                        // element takes 1.
                        case Tools.ProcessType.Removeitem:
                            FrameworkElement tempRemoved = tempProcess.ProcessedForm;
                            OperatingProcess tempProceddd = new OperatingProcess(C.ProcessID2, Tools.ProcessType.Removeitem, tempRemoved, 0, 0, 0, 0, 0, tempProcess.Zindex);
                            C.UndoneProcessesStack.Push(tempProceddd);
                            C.ProcessID2++;

                            // Casting each child to ContentControl assumes the canvas holds only
                            // ContentControls. The removed element is not among the children yet,
                            // so it is not shifted.
                            foreach (ContentControl item in canvas.Children)
                            {
                                int a1 = Panel.GetZIndex(item);

                                if (a1 >= tempProcess.Zindex)
                                {
                                    Panel.SetZIndex(item, a1 + 1);
                                }
                            }
                            Panel.SetZIndex(tempRemoved, tempProcess.Zindex);
                            canvas.Children.Add(tempRemoved);
                            break;
                        // Undoing a raise swaps the pair back. The moved element gets its stored
                        // index and the neighbour it passed gets the index above. For example, an
                        // element raised from 3 to 4 returns to 3, and its neighbour returns to 4.
                        case Tools.ProcessType.ZindexUp:
                            FrameworkElement tempUp = tempProcess.ProcessedForm;
                            FrameworkElement tempUpindexchange = tempProcess.IndexChangedItem;
                            OperatingProcess tempProceddda = new OperatingProcess(C.ProcessID2, Tools.ProcessType.ZindexUp, tempUp, 0, 0, 0, 0, 0, tempProcess.Zindex, tempUpindexchange);
                            C.UndoneProcessesStack.Push(tempProceddda);
                            C.ProcessID2++;
                            Panel.SetZIndex(tempUp, tempProcess.Zindex);
                            Panel.SetZIndex(tempUpindexchange, tempProcess.Zindex + 1);
                            break;
                        // Mirror of the raise case. The element returns to its stored index and
                        // the neighbour drops to one below it. For example, an element lowered
                        // from 3 to 2 returns to 3, and the neighbour returns to 2.
                        case Tools.ProcessType.ZindexDown:
                            FrameworkElement tempDown = tempProcess.ProcessedForm;
                            FrameworkElement tempDownindexchange = tempProcess.IndexChangedItem;
                            OperatingProcess tempProcedddd = new OperatingProcess(C.ProcessID2, Tools.ProcessType.ZindexDown, tempDown, 0, 0, 0, 0, 0, tempProcess.Zindex, tempDownindexchange);
                            C.UndoneProcessesStack.Push(tempProcedddd);
                            C.ProcessID2++;
                            Panel.SetZIndex(tempDown, tempProcess.Zindex);
                            Panel.SetZIndex(tempDownindexchange, tempProcess.Zindex - 1);
                            break;
                        // Undoing an add removes the element from the canvas. The position is
                        // recorded first so that Redo can put it back in the same place. Other
                        // children keep their z-indexes.
                        case Tools.ProcessType.AddItem:
                            FrameworkElement tempremovedItem = tempProcess.ProcessedForm;
                            OperatingProcess tempProceddddd = new OperatingProcess(C.ProcessID2, Tools.ProcessType.AddItem, tempremovedItem, Canvas.GetLeft(tempremovedItem), Canvas.GetTop(tempremovedItem));
                            C.UndoneProcessesStack.Push(tempProceddddd);
                            C.ProcessID2++;
                            canvas.Children.Remove(tempremovedItem);
                            EditorWindow.Handle.HideControls();
                            break;
                        // Text edits expect ProcessedForm to be a TextBox. The as-cast yields null
                        // otherwise, and the next member access throws into the silent catch.
                        case Tools.ProcessType.FontChanged:
                            TextBox tempTxtbox = tempProcess.ProcessedForm as TextBox;
                            OperatingProcess tempProcessDdd = new OperatingProcess(C.ProcessID2, Tools.ProcessType.FontChanged, tempTxtbox, 0, 0, 0, 0, 0, 0, null, tempTxtbox.FontFamily);
                            C.UndoneProcessesStack.Push(tempProcessDdd);
                            C.ProcessID2++;
                            tempTxtbox.FontFamily = tempProcess._FontFamily;
                            break;
                        // The colour is stored as the brush's string text and parsed back with
                        // BrushConverter. The current foreground text is recorded the same way.
                        case Tools.ProcessType.ColorChanged:
                            TextBox tempTxtbox2 = tempProcess.ProcessedForm as TextBox;
                            OperatingProcess tempProcessDdd2 = new OperatingProcess(C.ProcessID2, Tools.ProcessType.ColorChanged, tempTxtbox2, 0, 0, 0, 0, 0, 0, null, null, tempTxtbox2.Foreground.ToString());
                            C.UndoneProcessesStack.Push(tempProcessDdd2);
                            C.ProcessID2++;
                            tempTxtbox2.Foreground = (Brush)new BrushConverter().ConvertFromString(tempProcess.Color);
                            break;
                        // The current font size is recorded before the stored size is written
                        // back.
                        case Tools.ProcessType.TextSizeChanged:
                            TextBox tempTxtbox3 = tempProcess.ProcessedForm as TextBox;
                            OperatingProcess tempProcessDdd3 = new OperatingProcess(C.ProcessID2, Tools.ProcessType.TextSizeChanged, tempTxtbox3, 0, 0, 0, 0, 0, 0, null, null, null, tempTxtbox3.FontSize);
                            C.UndoneProcessesStack.Push(tempProcessDdd3);
                            C.ProcessID2++;
                            tempTxtbox3.FontSize = tempProcess.SizeUp;
                            break;
                        // A bold entry records the weight to restore, not the change that was
                        // made. A set Bold flag means make the text bold. The entry pushed in
                        // return carries the opposite flag, so Redo then sets Normal again.
                        case Tools.ProcessType.TextBold:
                            TextBox tempTxtbox4 = tempProcess.ProcessedForm as TextBox;
                            if (tempProcess.Bold)
                            {
                                tempTxtbox4.FontWeight = FontWeights.Bold;
                                OperatingProcess tempProcessDdd40 = new OperatingProcess(C.ProcessID2, Tools.ProcessType.TextBold, tempTxtbox4, 0, 0, 0, 0, 0);
                                C.UndoneProcessesStack.Push(tempProcessDdd40);
                                C.ProcessID2++;
                            }
                            else
                            {
                                tempTxtbox4.FontWeight = FontWeights.Normal;
                                OperatingProcess tempProcessDdd5 = new OperatingProcess(C.ProcessID2, Tools.ProcessType.TextBold, tempTxtbox4, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, true);
                                C.UndoneProcessesStack.Push(tempProcessDdd5);
                                C.ProcessID2++;
                            }
                            break;
                        // Same toggle scheme as bold. The entry that restores Italic goes onto the
                        // undone stack with the italic flag clear, while the one that restores
                        // Normal passes the flag set.
                        case Tools.ProcessType.TextItalic:
                            TextBox tempTxtbox6 = tempProcess.ProcessedForm as TextBox;
                            if (tempProcess.Italic)
                            {
                                tempTxtbox6.FontStyle = FontStyles.Italic;
                                OperatingProcess tempProcessDdd6 = new OperatingProcess(C.ProcessID2, Tools.ProcessType.TextItalic, tempTxtbox6, 0, 0, 0, 0, 0);
                                C.UndoneProcessesStack.Push(tempProcessDdd6);
                                C.ProcessID2++;
                            }
                            else
                            {
                                tempTxtbox6.FontStyle = FontStyles.Normal;
                                OperatingProcess tempProcessDdd7 = new OperatingProcess(C.ProcessID2, Tools.ProcessType.TextItalic, tempTxtbox6, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, true, true);
                                C.UndoneProcessesStack.Push(tempProcessDdd7);
                                C.ProcessID2++;
                            }
                            break;
                        // Same toggle scheme for underline. A null TextDecorations value removes
                        // the underline.
                        case Tools.ProcessType.TextUnderline:
                            TextBox tempTxtbox8 = tempProcess.ProcessedForm as TextBox;
                            if (tempProcess.Underline)
                            {
                                tempTxtbox8.TextDecorations = TextDecorations.Underline;
                                OperatingProcess tempProcessDdd8 = new OperatingProcess(C.ProcessID2, Tools.ProcessType.TextUnderline, tempTxtbox8, 0, 0, 0, 0, 0);
                                C.UndoneProcessesStack.Push(tempProcessDdd8);
                                C.ProcessID2++;
                            }
                            else
                            {
                                tempTxtbox8.TextDecorations = null;
                                OperatingProcess tempProcessDdd9 = new OperatingProcess(C.ProcessID2, Tools.ProcessType.TextUnderline, tempTxtbox8, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, true);
                                C.UndoneProcessesStack.Push(tempProcessDdd9);
                                C.ProcessID2++;
                            }
                            break;
                        // The current alignment is recorded before the stored one is applied.
                        // Indices map 1 to Left, 2 to Center and 3 to Right. Justify has no index,
                        // so a justified text box records nothing and an unknown index changes
                        // nothing.
                        case Tools.ProcessType.TextAllignment:
                            TextBox textbox = tempProcess.ProcessedForm as TextBox;
                            AddAllignmentToUndoStack(textbox);
                            switch (tempProcess.AllignmentIndex)
                            {
                                case 1:
                                    textbox.TextAlignment = TextAlignment.Left;
                                    break;
                                case 3:
                                    textbox.TextAlignment = TextAlignment.Right;
                                    break;
                                case 2:
                                    textbox.TextAlignment = TextAlignment.Center;
                                    break;
                            }
                            break;
                    }
                    // Runs only after something was popped. It lets the window re-evaluate both
                    // buttons now that both stacks have changed.
                    EditorWindow.Handle.UpdateUndoRedoButtonsState();
                }
            }
            catch (Exception) { }

        }
        #endregion

        #region RedoCommand

        private ICommand _RedoCommand;
        /// <summary>
        /// Redo mirrors Undo: it pops from C.UndoneProcessesStack and pushes onto
        /// C.OperatingProcessesStack, numbering new entries with C.ProcessID instead of
        /// C.ProcessID2.
        /// </summary>
        public ICommand RedoCommand
        {
            get
            {
                if (_RedoCommand == null)
                {
                    _RedoCommand = new RelayCommand(
                                        param => Redo(param),
                                        param => CanExecuteRedo(param));
                }
                return _RedoCommand;
            }
        }

        private bool CanExecuteRedo(object o)
        {
            return true;
        }

        /// <summary>
        /// Mirror of Undo. The entry popped from the undone stack holds the state to reapply, and a
        /// fresh entry with the current state goes back onto the operating stack. Exceptions are
        /// logged here, not swallowed.
        /// </summary>
        public void Redo(object o)
        {
            Canvas canvas = C.MainDockPanel.GetChildOfType<Canvas>();
            try
            {
                if (C.UndoneProcessesStack.Count > 0)
                {
                    OperatingProcess tempProcess = (OperatingProcess)C.UndoneProcessesStack.Pop();
                    EditorWindow.Handle.HideControls();
                    switch (tempProcess.Description)
                    {
                        // Shows the hidden text again and moves the same entry object back onto
                        // the operating stack, as Undo did in the other direction.
                        case Tools.ProcessType.AddText:
                            tempProcess.ProcessedForm.Visibility = Visibility.Visible;
                            C.OperatingProcessesStack.Push(tempProcess);
                            break;
                        case Tools.ProcessType.FormColorChanged:
                            FrameworkElement tempformcolor = tempProcess.ProcessedForm;
                            PropertyInfo myPropInfoTmp = tempformcolor.GetType().GetProperty("Acolor");
                            OperatingProcess colorTempProc = new OperatingProcess(C.ProcessID, Tools.ProcessType.FormColorChanged, tempformcolor, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, false, false, 0, myPropInfoTmp.GetValue(tempformcolor, null).ToString());
                            C.OperatingProcessesStack.Push(colorTempProc);
                            C.ProcessID++;
                            myPropInfoTmp.SetValue(tempformcolor, new BrushConverter().ConvertFromString(tempProcess.FormColor), null);
                            break;
                        // Records the current position, then applies the position that Undo saved.
                        // A later Undo can therefore move the element back again.
                        case Tools.ProcessType.MoveItem:
                            FrameworkElement tempElement = tempProcess.ProcessedForm;

                            OperatingProcess tempProced = new OperatingProcess(C.ProcessID, Tools.ProcessType.MoveItem, tempElement, Canvas.GetLeft(tempElement), Canvas.GetTop(tempElement));
                            C.OperatingProcessesStack.Push(tempProced);
                            C.ProcessID++;
                            Canvas.SetLeft(tempElement, tempProcess.CanvasLeft);
                            Canvas.SetTop(tempElement, tempProcess.CanvasTop);
                            break;
                        case Tools.ProcessType.RotateItem:
                            FrameworkElement tempRotated = tempProcess.ProcessedForm;
                            RotateTransform tempRotate = tempRotated.RenderTransform as RotateTransform;
                            OperatingProcess tempProcede = new OperatingProcess(C.ProcessID, Tools.ProcessType.RotateItem, tempRotated, 0, 0, tempRotate.Angle, 0, 0);
                            C.OperatingProcessesStack.Push(tempProcede);
                            C.ProcessID++;
                            tempRotate.Angle = tempProcess.Angle;
                            tempRotated.InvalidateMeasure();
                            break;
                        case Tools.ProcessType.ResizeItem:
                            FrameworkElement tempresized = tempProcess.ProcessedForm;
                            OperatingProcess tempProcedd = new OperatingProcess(C.ProcessID, Tools.ProcessType.ResizeItem, tempresized, Canvas.GetLeft(tempresized), Canvas.GetTop(tempresized), 0, tempresized.Height, tempresized.Width);
                            C.OperatingProcessesStack.Push(tempProcedd);
                            C.ProcessID++;
                            Canvas.SetLeft(tempresized, tempProcess.CanvasLeft);
                            Canvas.SetTop(tempresized, tempProcess.CanvasTop);
                            tempresized.Height = tempProcess.Height;
                            tempresized.Width = tempProcess.Width;
                            break;
                        // Redoing a removal closes the z-order gap and removes the element.
                        // Example: children at 0, 1 and 2 with the element at 1: the child at 2
                        // drops to 1, and the element itself is not shifted because only indexes
                        // strictly above 1 move.
                        case Tools.ProcessType.Removeitem:
                            FrameworkElement tempRemoved = tempProcess.ProcessedForm;
                            OperatingProcess tempProcedde = new OperatingProcess(C.ProcessID, Tools.ProcessType.Removeitem, tempRemoved, 0, 0, 0, 0, 0, tempProcess.Zindex);
                            C.OperatingProcessesStack.Push(tempProcedde);
                            C.ProcessID++;

                            foreach (ContentControl item in canvas.Children)
                            {
                                int a2 = Panel.GetZIndex(item);

                                if (a2 > tempProcess.Zindex)
                                {
                                    Panel.SetZIndex(item, a2 - 1);
                                }
                            }
                            canvas.Children.Remove(tempRemoved);
                            break;
                        // Records the element's live z-index, then redoes the raise. The neighbour
                        // takes the stored index and the element takes the one above it. This is
                        // the exact inverse of the undo case.
                        case Tools.ProcessType.ZindexUp:
                            FrameworkElement tempUp = tempProcess.ProcessedForm;

                            FrameworkElement tempUpindexchange = tempProcess.IndexChangedItem;
                            OperatingProcess tempProcedded = new OperatingProcess(C.ProcessID, Tools.ProcessType.ZindexUp, tempUp, 0, 0, 0, 0, 0, Panel.GetZIndex(tempUp), tempUpindexchange);
                            C.OperatingProcessesStack.Push(tempProcedded);
                            C.ProcessID++;
                            Panel.SetZIndex(tempUpindexchange, tempProcess.Zindex);
                            Panel.SetZIndex(tempUp, tempProcess.Zindex + 1);
                            break;
                        // Records the live index, then redoes the lowering. The neighbour takes
                        // the stored index and the element takes the one below it.
                        case Tools.ProcessType.ZindexDown:
                            FrameworkElement tempDown = tempProcess.ProcessedForm;
                            FrameworkElement tempDownindexchange = tempProcess.IndexChangedItem;
                            OperatingProcess tempProceddeda = new OperatingProcess(C.ProcessID, Tools.ProcessType.ZindexDown, tempDown, 0, 0, 0, 0, 0, Panel.GetZIndex(tempDown), tempDownindexchange);
                            C.OperatingProcessesStack.Push(tempProceddeda);
                            C.ProcessID++;
                            Panel.SetZIndex(tempDownindexchange, tempProcess.Zindex);
                            Panel.SetZIndex(tempDown, tempProcess.Zindex - 1);
                            break;
                        // Re-adds the element first and then sets its position. The recorded
                        // coordinates were read while the element was still on the canvas before
                        // undo removed it.
                        case Tools.ProcessType.AddItem:
                            FrameworkElement tempremovedItem = tempProcess.ProcessedForm;
                            OperatingProcess tempProcededdd = new OperatingProcess(C.ProcessID, Tools.ProcessType.AddItem, tempremovedItem, Canvas.GetLeft(tempremovedItem), Canvas.GetTop(tempremovedItem));
                            C.OperatingProcessesStack.Push(tempProcededdd);
                            C.ProcessID++;
                            canvas.Children.Add(tempremovedItem);
                            Canvas.SetLeft(tempremovedItem, tempProcess.CanvasLeft);
                            Canvas.SetTop(tempremovedItem, tempProcess.CanvasTop);
                            EditorWindow.Handle.HideControls();
                            break;
                        // Font, colour, size and the style toggles below follow the same scheme as
                        // in Undo, with the two stacks and the two ID counters exchanged.
                        case Tools.ProcessType.FontChanged:
                            TextBox tempTxtbox = tempProcess.ProcessedForm as TextBox;
                            OperatingProcess tempProcessDdd = new OperatingProcess(C.ProcessID, Tools.ProcessType.FontChanged, tempTxtbox, 0, 0, 0, 0, 0, 0, null, tempTxtbox.FontFamily);
                            C.OperatingProcessesStack.Push(tempProcessDdd);
                            C.ProcessID++;
                            tempTxtbox.FontFamily = tempProcess._FontFamily;
                            break;
                        case Tools.ProcessType.ColorChanged:
                            TextBox tempTxtbox2 = tempProcess.ProcessedForm as TextBox;
                            OperatingProcess tempProcessDdd2 = new OperatingProcess(C.ProcessID, Tools.ProcessType.ColorChanged, tempTxtbox2, 0, 0, 0, 0, 0, 0, null, null, tempTxtbox2.Foreground.ToString());
                            C.OperatingProcessesStack.Push(tempProcessDdd2);
                            C.ProcessID++;
                            tempTxtbox2.Foreground = (Brush)new BrushConverter().ConvertFromString(tempProcess.Color);
                            break;
                        case Tools.ProcessType.BackgroundColorchanged:
                            Rectangle justRect = tempProcess.ProcessedForm as Rectangle;
                            OperatingProcess backTempProc = new OperatingProcess(C.ProcessID, Tools.ProcessType.BackgroundColorchanged, justRect, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, false, false, 0, null, justRect.Fill.ToString());
                            C.OperatingProcessesStack.Push(backTempProc);
                            C.ProcessID++;
                            justRect.Fill = (Brush)new BrushConverter().ConvertFromString(tempProcess.BackgroundColor);
                            break;
                        case Tools.ProcessType.TextSizeChanged:
                            TextBox tempTxtbox3 = tempProcess.ProcessedForm as TextBox;
                            OperatingProcess tempProcessDdd3 = new OperatingProcess(C.ProcessID, Tools.ProcessType.TextSizeChanged, tempTxtbox3, 0, 0, 0, 0, 0, 0, null, null, null, tempTxtbox3.FontSize);
                            C.OperatingProcessesStack.Push(tempProcessDdd3);
                            C.ProcessID++;
                            tempTxtbox3.FontSize = tempProcess.SizeUp;
                            break;
                        case Tools.ProcessType.TextBold:
                            TextBox tempTxtbox4 = tempProcess.ProcessedForm as TextBox;
                            if (tempProcess.Bold)
                            {
                                tempTxtbox4.FontWeight = FontWeights.Bold;
                                OperatingProcess tempProcessDdd4 = new OperatingProcess(C.ProcessID, Tools.ProcessType.TextBold, tempTxtbox4, 0, 0, 0, 0, 0);
                                C.OperatingProcessesStack.Push(tempProcessDdd4);
                                C.ProcessID++;
                            }
                            else
                            {
                                tempTxtbox4.FontWeight = FontWeights.Normal;
                                OperatingProcess tempProcessDdd5 = new OperatingProcess(C.ProcessID, Tools.ProcessType.TextBold, tempTxtbox4, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, true);
                                C.OperatingProcessesStack.Push(tempProcessDdd5);
                                C.ProcessID++;
                            }
                            break;
                        case Tools.ProcessType.TextUnderline:
                            TextBox tempTxtbox5 = tempProcess.ProcessedForm as TextBox;
                            if (tempProcess.Underline)
                            {
                                tempTxtbox5.TextDecorations = TextDecorations.Underline;
                                OperatingProcess tempProcessDdd6 = new OperatingProcess(C.ProcessID, Tools.ProcessType.TextUnderline, tempTxtbox5, 0, 0, 0, 0, 0);
                                C.OperatingProcessesStack.Push(tempProcessDdd6);
                                C.ProcessID++;
                            }
                            else
                            {
                                tempTxtbox5.TextDecorations = null;
                                OperatingProcess tempProcessDdd7 = new OperatingProcess(C.ProcessID, Tools.ProcessType.TextUnderline, tempTxtbox5, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, true);
                                C.OperatingProcessesStack.Push(tempProcessDdd7);
                                C.ProcessID++;
                            }
                            break;
                        case Tools.ProcessType.TextItalic:
                            TextBox tempTxtbox6 = tempProcess.ProcessedForm as TextBox;
                            if (tempProcess.Italic)
                            {
                                tempTxtbox6.FontStyle = FontStyles.Italic;
                                OperatingProcess tempProcessDdd6 = new OperatingProcess(C.ProcessID, Tools.ProcessType.TextItalic, tempTxtbox6, 0, 0, 0, 0, 0);
                                C.OperatingProcessesStack.Push(tempProcessDdd6);
                                C.ProcessID++;
                            }
                            else
                            {
                                tempTxtbox6.FontStyle = FontStyles.Normal;
                                OperatingProcess tempProcessDdd7 = new OperatingProcess(C.ProcessID, Tools.ProcessType.TextItalic, tempTxtbox6, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, true, true);
                                C.OperatingProcessesStack.Push(tempProcessDdd7);
                                C.ProcessID++;
                            }
                            break;
                        case Tools.ProcessType.TextAllignment:
                            TextBox textbox = tempProcess.ProcessedForm as TextBox;
                            // Records the current alignment onto the operating stack before the
                            // stored alignment is applied, so the next Undo can restore the
                            // current one.
                            AddAllignmentToRedoStack(textbox);
                            switch (tempProcess.AllignmentIndex)
                            {
                                case 1:
                                    textbox.TextAlignment = TextAlignment.Left;
                                    break;
                                case 3:
                                    textbox.TextAlignment = TextAlignment.Right;
                                    break;
                                case 2:
                                    textbox.TextAlignment = TextAlignment.Center;
                                    break;
                            }
                            break;
                    }
                    EditorWindow.Handle.UpdateUndoRedoButtonsState();
                }
            }
            catch (Exception e)
            {
                AbDefault.AbstractApplication.Log.Error("Exception Redo " + e.Message);
            }
        }

        /// <summary>
        /// Pushes the text box's current alignment onto C.OperatingProcessesStack as an index: Left
        /// 1, Center 2, Right 3. It increments C.ProcessID only when it pushes. Justify matches no
        /// case and pushes nothing.
        /// </summary>
        private void AddAllignmentToRedoStack(TextBox textbox)
        {
            switch (textbox.TextAlignment)
            {
                case TextAlignment.Left:
                    OperatingProcess tempProcessDddd = new OperatingProcess(C.ProcessID, Tools.ProcessType.TextAllignment, textbox, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, false, false, 1);
                    C.OperatingProcessesStack.Push(tempProcessDddd);
                    C.ProcessID++;
                    break;
                case TextAlignment.Right:
                    OperatingProcess tempProcessDddd1 = new OperatingProcess(C.ProcessID, Tools.ProcessType.TextAllignment, textbox, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, false, false, 3);
                    C.OperatingProcessesStack.Push(tempProcessDddd1);
                    C.ProcessID++;
                    break;
                case TextAlignment.Center:
                    OperatingProcess tempProcessDddd2 = new OperatingProcess(C.ProcessID, Tools.ProcessType.TextAllignment, textbox, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, false, false, 2);
                    C.OperatingProcessesStack.Push(tempProcessDddd2);
                    C.ProcessID++;
                    break;
            }
        }

        /// <summary>
        /// Undo-side twin of AddAllignmentToRedoStack. It uses the same index mapping but pushes
        /// onto C.UndoneProcessesStack and numbers with C.ProcessID2.
        /// </summary>
        private void AddAllignmentToUndoStack(TextBox textbox)
        {
            switch (textbox.TextAlignment)
            {
                case TextAlignment.Left:
                    OperatingProcess tempProcessDddd = new OperatingProcess(C.ProcessID2, Tools.ProcessType.TextAllignment, textbox, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, false, false, 1);
                    C.UndoneProcessesStack.Push(tempProcessDddd);
                    C.ProcessID2++;
                    break;
                case TextAlignment.Right:
                    OperatingProcess tempProcessDddd1 = new OperatingProcess(C.ProcessID2, Tools.ProcessType.TextAllignment, textbox, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, false, false, 3);
                    C.UndoneProcessesStack.Push(tempProcessDddd1);
                    C.ProcessID2++;
                    break;
                case TextAlignment.Center:
                    OperatingProcess tempProcessDddd2 = new OperatingProcess(C.ProcessID2, Tools.ProcessType.TextAllignment, textbox, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, false, false, 2);
                    C.UndoneProcessesStack.Push(tempProcessDddd2);
                    C.ProcessID2++;
                    break;
            }
        }
        #endregion

        #region SaveCommand
        /*
         COMMAND BINDING FOR SHORTCUT SAVE COMMAND(CTRL+S)
         */
        private ICommand _SaveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_SaveCommand == null)
                {
                    _SaveCommand = new RelayCommand(
                                        param => SaveShortcut(param),
                                        param => CanExecuteSave(param));
                }
                return _SaveCommand;
            }
        }

        private bool CanExecuteSave(object o)
        {
            return true;
        }

        /// <summary>
        /// Hands off to the window's own project save. Unlike SaveLocally, it does not check
        /// IsTemplateRendered first.
        /// </summary>
        public void SaveShortcut(object o)
        {
            EditorWindow.Handle.SaveCurrentProject();
        }
        #endregion

        #region AddNameCommand
        /*
         COMMAND BINDING FOR ENTERING NAME FOR MASS EXPORT
         */
        private ICommand _AddNameCommand;
        public ICommand AddNameCommand
        {
            get
            {
                if (_AddNameCommand == null)
                {
                    _AddNameCommand = new RelayCommand(
                                        param => AddName(param),
                                        param => CanExecuteAddName(param));
                }
                return _AddNameCommand;
            }
        }

        private bool CanExecuteAddName(object o)
        {
            return true;
        }

        /// <summary>
        /// Holds the name text box created by the first AddName. Null means the next AddName builds
        /// a new one. MassExportUnChecked resets it, along with C.NameField.
        /// </summary>
        TextBox MassExportText;
        int NamesCount;
        /// <summary>
        /// Adds a name for mass export and keeps one shared name field on the card. The first name
        /// creates a text box wrapped in a ContentControl that uses the window's
        /// DesignerItemTemplate and places it at the canvas centre. Every name after that only
        /// replaces the field's text, so the card previews the latest name.
        /// </summary>
        public void AddName(object o)
        {
            // Empty or null input is ignored entirely, so nothing is added and the field keeps its
            // text.
            if (!string.IsNullOrEmpty(NewNameInput))
            {
                NamesList.Add(NewNameInput);

                // If no canvas is found, the name is still added to NamesList, but no field is
                // created and the input is not cleared.
                var canvas = C.MainDockPanel.GetChildOfType<Canvas>();

                if (canvas != null)
                {
                    // Creation happens once per mass-export session. A second name reuses this
                    // text box, so the card never shows more than one name field.
                    if (MassExportText == null)
                    {
                        MassExportText = new TextBox();
                        MassExportText.Name = "MassExportText";
                        var contant = string.Empty;
                        MassExportText.Text = NewNameInput;
                        MassExportText.FontFamily = new System.Windows.Media.FontFamily("Arial");
                        MassExportText.Margin = new Thickness(10);
                        MassExportText.Background = Brushes.Transparent;
                        MassExportText.BorderBrush = Brushes.Transparent;
                        MassExportText.BorderThickness = new Thickness(0);
                        MassExportText.AcceptsReturn = true;
                        MassExportText.Foreground = new BrushConverter().ConvertFromString("#000000") as SolidColorBrush;
                        MassExportText.FontSize = 20;

                        ContentControl cc = new ContentControl();
                        cc.MinHeight = 50;
                        cc.MinWidth = 50;
                        // TryFindResource returns null when the template is missing. The
                        // ContentControl then simply has no custom template.
                        cc.Template = EditorWindow.Handle.TryFindResource("DesignerItemTemplate") as ControlTemplate;
                        cc.Content = MassExportText;

                        // The window places the ContentControl at the canvas centre. The template
                        // is presumably what lets it be moved like other items.
                        EditorWindow.Handle.AddTexttoCenterCanvas(cc);
                        // C.NameField is what SaveLocally writes each name into and what
                        // MassExportUnChecked removes, so it must point at this same text box.
                        C.NameField = MassExportText;
                    }

                    // The freshly created field also receives its text here. Then the input is
                    // cleared and focus returns to the name box, ready for the next name.
                    C.NameField.Text = NewNameInput;
                    NewNameInput = string.Empty;
                    C.NameTextBox.Text = string.Empty;
                    C.NameTextBox.Focus();
                }
            }
        }
        #endregion

        #region UploadLocalImageCommand
        /*
         COMMAND BINDING FOR UPLOADING LOCAL IMAGES TO USE THEM
         */
        private ICommand _UploadLocalImagesCommand;
        public ICommand UploadLocalImagesCommand
        {
            get
            {
                if (_UploadLocalImagesCommand == null)
                {
                    _UploadLocalImagesCommand = new RelayCommand(
                                        param => UploadLocalImages(param),
                                        param => CanExecuteUploadLocalImages(param));
                }
                return _UploadLocalImagesCommand;
            }
        }

        private bool CanExecuteUploadLocalImages(object o)
        {
            return true;
        }

        /// <summary>
        /// Lets the user pick one JPEG or PNG file. The path goes first into UploadedImages, and
        /// also to the front of the recent list if it is not already there. A cancelled dialog only
        /// logs a message.
        /// </summary>
        public void UploadLocalImages(object o)
        {
            List<string> temp = new List<string>();
            bool tempbool = false;
            OpenFileDialog EditorOpenFileDialog = new OpenFileDialog();
            EditorOpenFileDialog.Title = "Select a picture";
            EditorOpenFileDialog.Filter = "All supported graphics|*.jpg;*.jpeg;*.png|" +
                                          "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|" +
                                          "Portable Network Graphic (*.png)|*.png";
            if (EditorOpenFileDialog.ShowDialog() == true)
            {
                string file = EditorOpenFileDialog.FileName;
                try
                {
                    // Inserting at 0 puts the new image first. The same file picked twice appears
                    // twice here, because only the recent list is checked for duplicates.
                    UploadedImages.Insert(0, file);
                }
                catch (Exception ex)
                {
                    AbDefault.AbstractApplication.Log.Error("Exception during loading loacal image" + ex);
                }

                var strLine = string.Empty;
                try
                {
                    // A linear scan with an exact, case-sensitive string comparison. A path
                    // differing only in letter case counts as new.
                    for (int i = 0; i < RecentImgtoSaveList.Count; i++)
                    {
                        if (RecentImgtoSaveList[i].Equals(file))
                        {
                            tempbool = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    AbDefault.AbstractApplication.Log.Error("Error reading Project file " + ex);
                }


                // An existing entry is left where it is rather than moved to the front.
                if (!tempbool)
                {
                    // Keeps at most ten entries. With ten already present, the last one at index
                    // 9, the oldest, is dropped before the insert. For example, ten entries plus a
                    // new file give the new file followed by the nine newest old ones.
                    if (RecentImgtoSaveList.Count < 10)
                    {
                        RecentImgtoSaveList.Insert(0, file);
                    }
                    else
                    {
                        RecentImgtoSaveList.RemoveAt(9);
                        RecentImgtoSaveList.Insert(0, file);
                    }
                }
            }
            else
            {
                AbDefault.AbstractApplication.Log.Error("Template not Loaded");
            }
        }

        #endregion

        #region CountinueLaterCommand & CloseCommand
        /*
         COMMAND BINDING FOR CLOSING EDITOR WINDOW
         */
        private ICommand _CloseCommandEditor;
        public ICommand CloseCommandEditor
        {
            get
            {
                if (_CloseCommandEditor == null)
                {
                    _CloseCommandEditor = new RelayCommand(
                                        param => CloseEditor(param),
                                        param => CanExecuteCloseEditor(param));
                }
                return _CloseCommandEditor;
            }
        }

        private bool CanExecuteCloseEditor(object o)
        {
            return true;
        }

        /// <summary>
        /// Closing asks first. When the card has unsaved changes, the user chooses between Save,
        /// Don't Save and Cancel. Otherwise a plain OK/Cancel confirmation is shown. Only the
        /// branches that actually close write the recent-images list to its file.
        /// </summary>
        public void CloseEditor(object o)
        {
            if (EditorWindow.Handle.IsChanged)
            {
                CustomMessageBox boxcontrol = new CustomMessageBox
                {
                    Caption = AbDefault.AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Popups.Close.Caption"),
                    InstructionHeading = AbDefault.AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Popups.Close.Heading"),
                    InstructionText = AbDefault.AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Popups.Close.Instruction")
                };
                boxcontrol.SetButtonsPredefined(EnumPredefinedButtons.SaveDontSaveCancel); // buttons presets
                bool? result = boxcontrol.ShowDialog();
                // Proceeds only when the dialog returned true and the chosen button was not
                // Cancel. Closing the dialog any other way leaves the editor open.
                if (result.HasValue && result.Value && boxcontrol.CustomCustomDialogResult != EnumDialogResults.Cancel)
                {
                    // Save only saves the project and leaves the editor open. The recent list is
                    // not written in this branch.
                    if (boxcontrol.CustomCustomDialogResult == EnumDialogResults.Save)
                    {
                        EditorWindow.Handle.SaveCurrentProject();
                    }
                    else
                    {
                        // The recent list is written before the window closes, so the files picked
                        // in this session are kept for the next start.
                        ListToFile(RecentImgtoSaveList, RecentImagesFile);
                        EditorWindow.Handle.Close();
                        // Showing the main window is queued on the dispatcher. It therefore runs
                        // after the current close handling has finished, not in the middle of it.
                        Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            MainWindow.handle.Show();
                            MainWindow.handle.Activate();
                        }), null);
                    }
                }
            }
            else
            {
                // No unsaved changes: the confirmation has only a caption and a heading, and OK
                // runs the same save-list, close and show-main-window sequence as Don't Save.
                CustomMessageBox boxcontrol = new CustomMessageBox()
                {
                    Caption = AbDefault.AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Popups.CloseWithNoChanges.Caption"),
                    InstructionHeading = AbDefault.AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Popups.CloseWithNoChanges.Heading"),
                    InstructionText = string.Empty
                };
                boxcontrol.SetButtonsPredefined(EnumPredefinedButtons.OkCancel); // buttons presets
                bool? result = boxcontrol.ShowDialog();
                if (result.HasValue && result.Value && boxcontrol.CustomCustomDialogResult != EnumDialogResults.Cancel)
                {
                    ListToFile(RecentImgtoSaveList, RecentImagesFile);
                    EditorWindow.Handle.Close();
                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        MainWindow.handle.Show();
                        MainWindow.handle.Activate();
                    }), null);
                }
            }
        }
        #endregion

        #region OpenSettingsCommand
        /*
         COMMAND BINDING FOR OPENING USER SETTINGS WINDOW
         */
        private ICommand _openSettingCommand;
        public ICommand OpenSettingCommand
        {
            get
            {
                if (_openSettingCommand == null)
                {
                    _openSettingCommand = new RelayCommand(
                                        param => OpenSetting(param),
                                        param => CanExecuteOpenSetting(param));
                }
                return _openSettingCommand;
            }
        }

        private bool CanExecuteOpenSetting(object o)
        {
            return true;
        }

        /// <summary>
        /// Opens a new, non-modal settings window on every call. Two clicks therefore open two
        /// windows.
        /// </summary>
        public void OpenSetting(object o)
        {
            SettingsWindow sw = new SettingsWindow();
            sw.Show();
        }
        #endregion

        #region OpenBackgroundSelectorCommand & CloseBackgroundPopup
        /*
         COMMAND BINDING FOR OPENING/CLOSING BACKGROUND COLOR SELECTOR POPUP
         */
        private ICommand _openBackgroundSelector;
        public ICommand OpenBackgroundSelectorCommand
        {
            get
            {
                if (_openBackgroundSelector == null)
                {
                    _openBackgroundSelector = new RelayCommand(
                                        param => OpenBgSelector(param),
                                        param => CanExecuteOpenBgSelector(param));
                }
                return _openBackgroundSelector;
            }
        }

        private bool CanExecuteOpenBgSelector(object o)
        {
            return true;
        }

        /// <summary>
        /// Toggles the background selector. It first leaves background edit mode and shows the
        /// orientation panel. The toggle only happens if the window's DiscardChanges returns true;
        /// when it returns false the selector keeps its state.
        /// </summary>
        public void OpenBgSelector(object o)
        {
            EditorWindow.Handle.isBackgroundEditMode = false;
            EditorWindow.Handle.ShowOrientationPanel(true);
            if (EditorWindow.Handle.DiscardChanges())
            {
                // When hiding the selector, the colour picker popup is closed too, so it does not
                // stay open without its panel.
                if (IsBackgroundSelectorVisible)
                {
                    IsBackgroundSelectorVisible = false;
                    EditorWindow.Handle.ColorPickerPopup.IsOpen = false;
                }
                else
                {
                    // Before the selector opens, the editing controls are hidden.
                    EditorWindow.Handle.HideControls();
                    IsBackgroundSelectorVisible = true;
                }
            }
        }

        private ICommand _CloseBackgroundColorSelector;
        public ICommand CloseBackgroundColorSelector
        {
            get
            {
                if (_CloseBackgroundColorSelector == null)
                {
                    _CloseBackgroundColorSelector = new RelayCommand(
                                        param => CloseBGColorSelector(param),
                                        param => CanExecuteCloseBackgroundColorSelector(param));
                }
                return _CloseBackgroundColorSelector;
            }
        }

        private bool CanExecuteCloseBackgroundColorSelector(object o)
        {
            return true;
        }

        /// <summary>
        /// Only hides the selector. The colour picker popup is left as it is.
        /// </summary>
        public void CloseBGColorSelector(object o)
        {
            IsBackgroundSelectorVisible = false;
        }
        #endregion

        #region SizeChanged
        /*
         COMMAND BINDING FOR SIZE CHANGING OF SELECTED CONTROL

         */
        private ICommand _SizeChanged;
        public ICommand SizeChanged
        {
            get
            {
                if (_SizeChanged == null)
                {
                    _SizeChanged = new RelayCommand(
                                        param => ChangeSize(param),
                                        param => CanExecuteChangeSize(param));
                }
                return _SizeChanged;
            }
        }

        private bool CanExecuteChangeSize(object o)
        {
            return true;
        }

        /// <summary>
        /// Applies the size chosen in the combo box to the selected text. The old size is pushed
        /// first so it can be undone, and the size popup is then repositioned for the new text
        /// size.
        /// </summary>
        public void ChangeSize(object o)
        {
            // The command parameter must be the ComboBox itself, since anything else fails this
            // cast before the try.
            ComboBox box = (ComboBox)o;

            try
            {
                var temp = box.SelectedValue;
                // An undo entry is recorded only when text is selected. With no selection, the
                // assignment below throws and the catch logs the error.
                if (C.SelectedText != null)
                {
                    OperatingProcess tempProcess = new OperatingProcess(C.ProcessID, Tools.ProcessType.TextSizeChanged, C.SelectedText, 0, 0, 0, 0, 0, 0, null, null, null, C.SelectedText.FontSize);
                    C.OperatingProcessesStack.Push(tempProcess);
                    C.ProcessID++;
                    EditorWindow.Handle.UpdateUndoRedoButtonsState();
                }
                // SelectedValue must hold a boxed double. For example 24.0 works, while an int or
                // a string throws an InvalidCastException, which is caught and logged.
                C.SelectedText.FontSize = (double)temp;
                EditorWindow.Handle.UpdateTextPopupPosition();
            }
            catch (Exception ex)
            {
                AbDefault.AbstractApplication.Log.Error("Error selecting color to draw with! " + ex);
            }
        }
        #endregion

        #region ColorChanged
        /*
         COMMAND BINDING FOR COLOR CHANGING OF SELECTED CONTROL
         */
        private ICommand _ColorChanged;
        public ICommand ColorChanged
        {
            get
            {
                if (_ColorChanged == null)
                {
                    _ColorChanged = new RelayCommand(
                                        param => ChangeColor(param),
                                        param => CanExecuteChangeColor(param));
                }
                return _ColorChanged;
            }
        }

        private bool CanExecuteChangeColor(object o)
        {
            return true;
        }

        /// <summary>
        /// Applies the picker colour to the selected text's foreground after recording the old
        /// brush text for undo. The parameter must be the ColorPicker.
        /// </summary>
        public void ChangeColor(object o)
        {
            ColorPicker myPicker = (ColorPicker)o;

            try
            {
                var temp = myPicker.SelectedColor;
                if (C.SelectedText != null)
                {
                    OperatingProcess tempProcess = new OperatingProcess(C.ProcessID, Tools.ProcessType.ColorChanged, C.SelectedText, 0, 0, 0, 0, 0, 0, null, null, C.SelectedText.Foreground.ToString());
                    C.OperatingProcessesStack.Push(tempProcess);
                    C.ProcessID++;
                    EditorWindow.Handle.UpdateUndoRedoButtonsState();
                }

                // The colour goes through its string form, for example "#FFFF0000" for opaque red,
                // and BrushConverter turns that text into a SolidColorBrush.
                C.SelectedText.Foreground = (Brush)new BrushConverter().ConvertFromString(temp.ToString());
            }
            catch (Exception ex)
            {
                AbDefault.AbstractApplication.Log.Error("Error selecting color to draw with! " + ex);
            }
        }
        #endregion

        #region FormColorChanged
        /*
         COMMAND BINDING FOR FORM COLOR CHANGING OF SELECTED CONTROL
         */
        private ICommand _FormColorChanged;
        public ICommand FormColorChanged
        {
            get
            {
                if (_FormColorChanged == null)
                {
                    _FormColorChanged = new RelayCommand(
                                        param => ChangeFormColor(param),
                                        param => CanExecuteChangeFromColor(param));
                }
                return _FormColorChanged;
            }
        }

        private bool CanExecuteChangeFromColor(object o)
        {
            return true;
        }

        /// <summary>
        /// Changes the colour of the selected shape through its "Acolor" property, found by
        /// reflection. Reflection lets any form type with such a property take part. The old value
        /// is pushed as text for undo before the new brush is set.
        /// </summary>
        public void ChangeFormColor(object o)
        {
            ColorPicker myPicker = (ColorPicker)o;
            try
            {
                var temp = myPicker.SelectedColor;
                // If the selected form has no "Acolor" property, GetProperty returns null. The
                // next call then throws, the error is logged, and no undo entry is pushed.
                PropertyInfo myPropInfoTmp = C.SelectedEditableForm.GetType().GetProperty("Acolor");
                OperatingProcess formcolorTempProc = new OperatingProcess(C.ProcessID, Tools.ProcessType.FormColorChanged, C.SelectedEditableForm, 0, 0, 0, 0, 0, 0, null, null, null, 0, 0, false, false, false, 0, myPropInfoTmp.GetValue(C.SelectedEditableForm, null).ToString());
                C.OperatingProcessesStack.Push(formcolorTempProc);
                C.ProcessID++;
                EditorWindow.Handle.UpdateUndoRedoButtonsState();
                // The brush is set through PropertyInfo.SetValue, so the property has to accept
                // the object that BrushConverter returns.
                myPropInfoTmp.SetValue(C.SelectedEditableForm, new BrushConverter().ConvertFromString(temp.ToString()), null);
            }
            catch (Exception ex)
            {
                AbDefault.AbstractApplication.Log.Error("Error selecting color to draw with! " + ex);
            }
        }
        #endregion

        #region FontChanged
        /*
         COMMAND BINDING FOR FONT CHANGING OF SELECTED CONTROL
         */
        private ICommand _FontChanged;
        public ICommand FontChanged
        {
            get
            {
                if (_FontChanged == null)
                {
                    _FontChanged = new RelayCommand(
                                        param => ChangeFont(param),
                                        param => CanExecuteChangeFont(param));
                }
                return _FontChanged;
            }
        }

        private bool CanExecuteChangeFont(object o)
        {
            return true;
        }

        /// <summary>
        /// Sets the selected text's font to the FontFamily selected in the list view. The parameter
        /// must be that ListView, and its SelectedValue must be a FontFamily, or the cast failure
        /// is logged.
        /// </summary>
        public void ChangeFont(object o)
        {
            ListView myFonts = (ListView)o;

            try
            {
                var temp = myFonts.SelectedValue;
                C.SelectedText.FontFamily = (System.Windows.Media.FontFamily)temp;
            }
            catch (Exception e)
            {
                AbDefault.AbstractApplication.Log.Error("Error with font" + e);
            }
        }
        #endregion

        #region SaveLocallyCommand
        /*
         COMMAND BINDING FOR SAVING CARD LOCALLY
         */
        private ICommand _saveLocallyCommand;
        public ICommand SaveLocallyCommand
        {
            get
            {
                if (_saveLocallyCommand == null)
                {
                    _saveLocallyCommand = new RelayCommand(
                                        param => SaveLocally(param),
                                        param => CanExecuteSaveLocally(param));
                }
                return _saveLocallyCommand;
            }
        }

        private bool CanExecuteSaveLocally(object o)
        {
            return true;
        }

        /*
         COMMAND BINDING FOR SAVING CARD LOCALLY
         */
        public async void SaveLocally(object o)
        {
            // Saves the card as PNG, JPEG, BMP or PDF. In mass-export mode it saves one file per
            // name instead, writing each name into C.NameField before capturing the card. async
            // void lets the loop await between names without blocking the window. Nothing runs
            // unless a template is rendered.
            if (IsTemplateRendered())
            {
                WF.SaveFileDialog _saveFileDialog = new WF.SaveFileDialog();
                _saveFileDialog.Filter = "PNG Files (*.png)|*.png|JPEG Files (*.jpeg)|*.jpeg|BMP Files (*.bmp)|*.bmp|PDF Files (*.pdf)|*.pdf";
                _saveFileDialog.FileName = "HappyCard";

                // The dialog opens before the mode is checked, so both paths start from the same
                // file name and type choice.
                WF.DialogResult result = _saveFileDialog.ShowDialog();
                if (!MassExportIsChecked)
                {
                    if (result == WF.DialogResult.OK)
                    {
                        var extension = System.IO.Path.GetExtension(_saveFileDialog.FileName);
                        SaveCardByExtension(extension, _saveFileDialog.FileName);
                    }

                }
                else
                {
                    if (result == WF.DialogResult.OK)
                    {
                        // C.MassExportInProgress stays true from here until the finally block
                        // below.
                        C.MassExportInProgress = true;
                        var extension = System.IO.Path.GetExtension(_saveFileDialog.FileName);
                        var retVal = string.Empty;
                        var filepath = string.Empty;

                        //MASS EXPORT
                        progressOperation = new Progress<double>(value => //update loading
                    {
                        // The Progress instance was created on the thread running SaveLocally, so
                        // its callback is posted through that thread's context, where the bound
                        // property can be updated.
                        MassExport_ProgressValue = value;
                    });
                        // A fresh token source for each export. Cancel signals it, and the finally
                        // block disposes it once the loop ends.
                        cancelToken = new CancellationTokenSource();
                        try
                        {
                            MassExport_ProgressValue = 0;
                            int Count = 0;
                            // Overlay and progress box are on, the spinner-style loader control is
                            // off. The finally block turns the overlay and the progress box off
                            // again.
                            IsLoaderOverlayVisible = true;
                            IsLoaderControlVisible = false;
                            IsProgressBoxVisible = true;
                            TotalCount = NamesList.Count.ToString();
                            for (int i = 0; i < NamesList.Count; i++)
                            {
                                CurrentCount = i.ToString();
                                // Writing the name into the shared field is what changes the
                                // rendered card from one file to the next.
                                C.NameField.Text = NamesList[i];
                                // The await hands the UI thread back for one second, so the new
                                // name can be laid out and drawn before the canvas is captured.
                                // With 5 names the export takes at least 5 seconds.
                                await Task.Delay(1000);
                                // Cancellation is checked after the wait and before the save, so
                                // the name whose wait was running is never saved. Files already
                                // written stay on disk.
                                cancelToken.Token.ThrowIfCancellationRequested();

                                // The file name is the chosen base name plus "_" plus the name.
                                // For example, C:\Cards\card.png with the name Anna gives
                                // C:\Cards\card_Anna.png. Two equal names produce the same path,
                                // so the second overwrites the first.
                                retVal = Path.GetFileNameWithoutExtension(_saveFileDialog.FileName) + "_"
                                        + NamesList[i];
                                filepath = Path.GetDirectoryName(_saveFileDialog.FileName) + "\\" + retVal + Path.GetExtension(_saveFileDialog.FileName);

                                // Progress is reported before the save. With 4 names the bar shows
                                // 25, 50, 75 and 100 as each file is about to be written. An empty
                                // NamesList skips the loop and writes no files.
                                Count++;
                                (progressOperation as IProgress<double>).Report(Count * 100d / NamesList.Count);
                                SaveCardByExtension(extension, filepath);
                            }

                        }
                        catch (OperationCanceledException ex)
                        {
                            AbDefault.AbstractApplication.Log.Error("Operation cancelled" + ex.Message);

                        }
                        catch (Exception ex)
                        {
                            AbDefault.AbstractApplication.Log.Error("Operation cancelled" + ex.Message);
                        }
                        finally
                        {
                            // Whether the loop finished, was cancelled or failed, the token is
                            // disposed and the overlay and busy flag are cleared.
                            cancelToken.Dispose();
                            IsLoaderOverlayVisible = false;
                            IsProgressBoxVisible = false;
                            C.MassExportInProgress = false;
                        }
                    }
                    // Runs in mass mode even when the dialog was cancelled, so the bar always
                    // starts from zero next time.
                    MassExport_ProgressValue = 0;

                }
            }

        }

        /// <summary>
        /// Dispatches on the lower-cased extension. ".pdf" builds a one-page PDF here and returns.
        /// Every other extension goes on to CreateSaveBitmap, which chooses the encoder again from
        /// FileName. There ".png", ".jpg", ".jpeg" and ".bmp" produce a file, and others such as
        /// ".gif" write nothing.
        /// </summary>
        public void SaveCardByExtension(string extension, string FileName)
        {
            try
            {
                // Lower-casing lets ".PDF" and ".pdf" take the same path.
                switch (extension.ToLowerInvariant())
                {
                    case ".pdf":
                        // The PDF uses the same six-times render as the image exports. It is
                        // converted to a System.Drawing bitmap because the image is handed to
                        // PdfSharp as an encoded stream.
                        BitmapSource image = GetBitmapSourceFromCanvasElements();
                        System.Drawing.Bitmap bmp = BitmapFromBitmapSource(image);
                        try
                        {
                            PdfDocument document = new PdfDocument();
                            PdfPage page = document.AddPage();
                            // Without the landscape branch below, the page is as many points as
                            // the bitmap has pixels. A 400 by 560 canvas rendered at 2401 by 3361
                            // pixels gives a page of 2401 by 3361 points.
                            page.Width = XUnit.FromPoint(bmp.Width);
                            page.Height = XUnit.FromPoint(bmp.Height);
                            // The bitmap is encoded as JPEG into memory and rewound to position 0,
                            // so XImage.FromStream reads it from the start.
                            var jpeg = new MemoryStream();
                            bmp.Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
                            jpeg.Position = 0;
                            XImage pdfimage = XImage.FromStream(jpeg);
                            // Landscape cards replace the pixel-sized page with an A4 landscape
                            // page. The image is then stretched to that page's width and height.
                            if (C.SelectedOrientation == CardOrientation.Landscape)
                            {
                                page.Size = PdfSharp.PageSize.A4;
                                page.Orientation = PdfSharp.PageOrientation.Landscape;
                            }

                            using (XGraphics graphics = XGraphics.FromPdfPage(page))
                            {
                                // Drawing to the full page width and height scales the image to
                                // fill the page, whatever its pixel size.
                                graphics.DrawImage(pdfimage, 0, 0, page.Width.Point, page.Height.Point);
                            }
                            document.Save(FileName);
                        }
                        catch (Exception ex)
                        {
                            AbDefault.AbstractApplication.Log.Error("Error craeting pdf file from screeshot! " + ex);
                        }
                        // PDF is complete here; returning skips the image path below, which would
                        // otherwise write a raster file under the same .pdf name.
                        return;

                    // These cases only select a local format value. The file type that is actually
                    // written is decided in CreateSaveBitmap from FileName's extension.
                    case ".png":
                        var encoderpng = System.Drawing.Imaging.ImageFormat.Png;
                        break;

                    case ".jpeg":
                        var encoderjpeg = System.Drawing.Imaging.ImageFormat.Jpeg;
                        break;

                    case ".gif":
                        var encodergif = System.Drawing.Imaging.ImageFormat.Gif;
                        break;

                    case ".bmp":
                        var encoderbmp = System.Drawing.Imaging.ImageFormat.Bmp;
                        break;
                }
                // The canvas is looked up again here. CreateSaveBitmap renders it at full scale
                // because it is passed false.
                var canvas = C.MainDockPanel.GetChildOfType<Canvas>();
                CreateSaveBitmap(canvas, FileName, false);
            }
            catch (Exception ex)
            {
                AbDefault.AbstractApplication.Log.Error("Error saving screenshot tofile! " + ex);
            }

        }
        #endregion

        #region SAVE CARD

        /// <summary>
        /// Draws the WaterMark resource over a rendered card. The watermark is first converted to a
        /// bitmap and given the card's DPI, then superimposed with ImageHelper, and the result is
        /// converted back to a BitmapSource.
        /// </summary>
        public BitmapSource AddWaterMarkForWebsiteVersion(BitmapSource ss)
        {
            var watermarkimage = new BitmapImage(new Uri("pack://application:,,,/Resources/Images/WaterMark.png"));
            System.Drawing.Bitmap bitmap1 = ImageHelper.BitmapSourceToBitmap(ss, ImageHelper.ImageType.Bitmap);
            System.Drawing.Bitmap bitmap2 = ImageHelper.BitmapSourceToBitmap(watermarkimage, ImageHelper.ImageType.PNG);
            // Giving the watermark the same DPI as the card image means both bitmaps share one
            // resolution before they are superimposed.
            bitmap2 = ImageHelper.SetBitmapResolution(bitmap2, (float)ss.DpiX, (float)ss.DpiY);

            ss = ImageHelper.BitmapToBitmapSource(ImageHelper.Superimpose(bitmap1, bitmap2));
            return ss;
        }

        /// <summary>
        /// Renders the canvas and writes it to filename in the format implied by its extension.
        /// With isForWebUse the render is scaled to half size first. Errors are written to the
        /// console rather than the application log.
        /// </summary>
        private void CreateSaveBitmap(Canvas canvas, string filename, bool isForWebUse)
        {
            double cwdth = Convert.ToDouble(canvas.ActualWidth);
            double cheight = Convert.ToDouble(canvas.ActualHeight);

            // A factor of 6 gives 6 × 96 = 576 DPI. A 400 by 560 canvas becomes 2401 by 3361
            // pixels, because the +1 in each size keeps a fractional edge from being cut off by
            // the int cast. The image still measures the same physical size as the canvas on
            // screen.
            double dpi = 6;
            BitmapSource finalTS;
            TransformedBitmap transformBmp = new TransformedBitmap();
            if (canvas != null)
            {
                try
                {
                    //use fewer Pixels Pre Inch
                    //smaller image but lower quality

                    //DPI
                    //Dots Per Inch
                    //  https://en.wikipedia.org/wiki/Pixel_density
                    RenderTargetBitmap rtb = new RenderTargetBitmap((int)(dpi * canvas.ActualWidth + 1), (int)(dpi * canvas.ActualHeight + 1), dpi * 96d, dpi * 96d, System.Windows.Media.PixelFormats.Default);
                    // Measuring and arranging at the canvas's current size, truncated to whole
                    // units, brings the layout up to date before rendering. Without it, recent
                    // changes might not show in the capture.
                    canvas.Measure(new System.Windows.Size((int)canvas.ActualWidth, (int)canvas.ActualHeight));
                    canvas.Arrange(new System.Windows.Rect(new System.Windows.Size((int)canvas.ActualWidth, (int)canvas.ActualHeight)));

                    rtb.Render(canvas);

                    // The web version scales the 2401 by 3361 render by 0.5, to about 1200 by 1680
                    // pixels, which keeps upload files smaller.
                    if (isForWebUse)
                    {
                        transformBmp.BeginInit();
                        transformBmp.Source = rtb;
                        transformBmp.Transform = new ScaleTransform(0.5, 0.5);//scale as approprite
                        transformBmp.EndInit();
                    }

                    if (isForWebUse)
                        finalTS = transformBmp;
                    else
                        finalTS = rtb;

                    // The extension is taken from the target file, not from the caller's earlier
                    // choice, so a mismatched name decides the format.
                    var extension = System.IO.Path.GetExtension(filename).ToLowerInvariant();
                    // Only ".jpeg", ".jpg", ".png" and ".bmp", in any case, produce a file. Any
                    // other extension writes nothing.
                    switch (extension)
                    {
                        //if jpeg
                        case ".jpg":
                        case ".jpeg":
                            // Each encoder receives one frame from the final image and writes it
                            // to a file that File.Create creates or truncates.
                            JpegBitmapEncoder jpegEncoder = new JpegBitmapEncoder();
                            jpegEncoder.Frames.Add(BitmapFrame.Create(finalTS));
                            using (FileStream stream = File.Create(filename))
                            {
                                jpegEncoder.Save(stream);
                                stream.Dispose();
                            }
                            break;

                        //if png
                        case ".png":
                            PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                            pngEncoder.Frames.Add(BitmapFrame.Create(finalTS));
                            using (FileStream stream = File.Create(filename))
                            {
                                pngEncoder.Save(stream);
                                stream.Dispose();
                            }
                            break;

                        //if bitmap
                        case ".bmp":
                            BmpBitmapEncoder bmpEncoder = new BmpBitmapEncoder();
                            bmpEncoder.Frames.Add(BitmapFrame.Create(finalTS));
                            using (FileStream stream = File.Create(filename))
                            {
                                bmpEncoder.Save(stream);
                                stream.Dispose();
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("CANVAS TO PNG : An error occurred: '{0}'", e);
                    Console.WriteLine("WIDTH : " + canvas.Width + " , Height = " + canvas.Height);
                }
            }
        }

        /// <summary>
        /// Renders the canvas at six times its size, as CreateSaveBitmap does, but returns the
        /// bitmap instead of saving it. It returns null if rendering throws. The PDF export uses
        /// this result.
        /// </summary>
        public BitmapSource GetBitmapSourceFromCanvasElements()
        {
            //WPF to Image
            Canvas canvas = C.MainDockPanel.GetChildOfType<Canvas>();
            double cwdth = Convert.ToDouble(canvas.ActualWidth);
            double cheight = Convert.ToDouble(canvas.ActualHeight);

            //use fewer Pixels Pre Inch
            //smaller image but lower quality

            //DPI
            //Dots Per Inch
            //  https://en.wikipedia.org/wiki/Pixel_density
            double dpi = 6;

            try
            {
                // With dpi 6, a 400 by 560 canvas gives 2401 by 3361 pixels at 576 DPI.
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)(dpi * canvas.ActualWidth + 1), (int)(dpi * canvas.ActualHeight + 1), dpi * 96d, dpi * 96d, System.Windows.Media.PixelFormats.Default);
                canvas.Measure(new System.Windows.Size((int)canvas.ActualWidth, (int)canvas.ActualHeight));
                canvas.Arrange(new System.Windows.Rect(new System.Windows.Size((int)canvas.ActualWidth, (int)canvas.ActualHeight)));

                rtb.Render(canvas);

                return rtb;
            }
            catch (Exception e)
            {
                Console.WriteLine("CANVAS TO PNG : An error occurred: '{0}'", e);
                Console.WriteLine("WIDTH : " + canvas.Width + " , Height = " + canvas.Height);
            }

            // Reached only after the catch has run. Callers must be ready for a null bitmap.
            return null;
        }

        /// <summary>
        /// Same render at a factor of 2, so a 400 by 560 canvas becomes 801 by 1121 pixels at 192
        /// DPI.
        /// </summary>
        public BitmapSource GetBitmapSourceFromCanvasElementsForWeb()
        {
            Canvas canvas = C.MainDockPanel.GetChildOfType<Canvas>();
            double cwdth = Convert.ToDouble(canvas.ActualWidth);
            double cheight = Convert.ToDouble(canvas.ActualHeight);

            double dpi = 2;

            try
            {
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)(dpi * canvas.ActualWidth + 1), (int)(dpi * canvas.ActualHeight + 1), dpi * 96d, dpi * 96d, System.Windows.Media.PixelFormats.Default);
                canvas.Measure(new System.Windows.Size((int)canvas.ActualWidth, (int)canvas.ActualHeight));
                canvas.Arrange(new System.Windows.Rect(new System.Windows.Size((int)canvas.ActualWidth, (int)canvas.ActualHeight)));

                rtb.Render(canvas);

                return rtb;
            }
            catch (Exception e)
            {
                Console.WriteLine("CANVAS TO PNG : An error occurred: '{0}'", e);
                Console.WriteLine("WIDTH : " + canvas.Width + " , Height = " + canvas.Height);
            }


            return null;
        }

        /// <summary>
        /// Converts a WPF bitmap to a System.Drawing bitmap by PNG-encoding it into memory and
        /// decoding it again. PNG keeps the pixels lossless on the way through.
        /// </summary>
        public System.Drawing.Bitmap BitmapFromBitmapSource(BitmapSource bitmapsource)
        {
            System.Drawing.Bitmap bitmap;
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new PngBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                // The copy no longer needs the stream, which is closed below.
                using (var decoded = new System.Drawing.Bitmap(outStream))
                    bitmap = new System.Drawing.Bitmap(decoded);
                outStream.Dispose();
            }
            return bitmap;
        }

        #endregion

        #region PrintCommand
        /*
         COMMAND BINDING FOR PRINT BUTTON
         */
        private ICommand _printCommand;
        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    _printCommand = new RelayCommand(
                                        param => Print(param),
                                        param => CanExecutePrint(param));
                }
                return _printCommand;
            }
        }

        private bool CanExecutePrint(object o)
        {
            return true;
        }

        /// <summary>
        /// Prints the card. The canvas is saved to a uniquely named JPEG, loaded back as an image,
        /// and the image control is sent to the print dialog's PrintVisual. The JPEG stays in
        /// C.ProgramDefaultDirectory afterwards.
        /// </summary>
        public void Print(object o)
        {
            if (IsTemplateRendered())
            {
                Random rnd = new Random();
                Canvas canvas = C.MainDockPanel.GetChildOfType<Canvas>();
                if (canvas != null)
                {
                    // The current millisecond (0–999) and a random number up to 99999 make the
                    // temporary name unlikely to repeat between prints.
                    var tempFile = Path.Combine(C.ProgramDefaultDirectory, "uploaded_" + DateTime.Now.Millisecond + "_" + rnd.Next(0, 100000) + ".jpeg");
                    //Create Image

                    CreateSaveBitmap(canvas, tempFile, false);
                    //Create Image - End
                    var uriSource = new Uri(tempFile);

                    // BitmapImage reads the freshly written JPEG. The file must already exist,
                    // which CreateSaveBitmap has ensured unless it failed and logged.
                    var bitmapSource = new BitmapImage();
                    bitmapSource.BeginInit();
                    bitmapSource.UriSource = uriSource;
                    bitmapSource.EndInit();

                    var imageControl = new System.Windows.Controls.Image();
                    imageControl.Source = bitmapSource;

                    try
                    {
                        // Printing only happens when the user confirms the dialog. Print failures
                        // are logged, and an ArgumentNullException is logged on its own.
                        var printControl = new PrintDialog();
                        if (printControl.ShowDialog() == true)
                        {
                            printControl.PrintVisual(imageControl, "Print a Large Image");
                        }
                    }
                    catch (ArgumentNullException ex)
                    {
                        AbDefault.AbstractApplication.Log.Error("Visual is null! " + ex);
                    }
                    catch (Exception ex)
                    {
                        AbDefault.AbstractApplication.Log.Error("Printing fail , " + ex);
                    }
                }
                else
                {
                    // Shown when no canvas is found inside C.MainDockPanel.
                    System.Windows.MessageBox.Show(AbDefault.AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Messages.NoCard"));
                }
            }
        }

        /// <summary>
        /// Answers true when the editor has a rendered template. Otherwise it shows the translated
        /// "select a card" message and answers false. Callers therefore need not show a message of
        /// their own.
        /// </summary>
        private bool IsTemplateRendered()
        {
            if (EditorWindow.Handle._TemplateRendered)
            {
                return true;
            }
            System.Windows.MessageBox.Show(AbDefault.AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Messages.SelectCard"));
            return false;
        }
        #endregion

        #region ShareCommand

        /*
         COMMAND BINDING FOR SHARE BUTTON
         */
        private ICommand _ShareCommand;
        public ICommand ShareCommand
        {
            get
            {
                if (_ShareCommand == null)
                {
                    _ShareCommand = new RelayCommand(
                                        param => Share(param),
                                        param => CanExecuteShare(param));
                }
                return _ShareCommand;
            }
        }

        private bool CanExecuteShare(object o)
        {
            return true;
        }

        /// <summary>
        /// Shares the card by uploading it. EditorWindow.Handle.HideControls runs before UploadCard
        /// renders the canvas, so whatever it hides is not drawn into the uploaded image.
        /// </summary>
        public void Share(object o)
        {
            if (IsTemplateRendered())
            {
                //Hiding controls
                EditorWindow.Handle.HideControls();
                //Hiding controls-End
                UploadCard();
            }
        }

        /// <summary>
        /// Renders a half-scale JPEG into C.ProgramDefaultDirectory and uploads it without waiting
        /// for the result. webClient_UploadFileCompleted handles the server's answer. The loader
        /// overlay stays visible until that handler runs.
        /// </summary>
        private void UploadCard()
        {
            // A new WebClient and handler per share, so answers from separate uploads go to
            // separate handler subscriptions.
            WebClient webClient = new WebClient();
            Random rnd = new Random();
            try
            {
                IsLoaderOverlayVisible = true;
                IsLoaderControlVisible = true;
                //Create Image
                if (!System.IO.Directory.Exists(C.ProgramDefaultDirectory))
                {
                    System.IO.Directory.CreateDirectory(C.ProgramDefaultDirectory);
                }

                // Millisecond plus a random number keeps successive uploads from reusing one file
                // name.
                imagePath = Path.Combine(C.ProgramDefaultDirectory, "uploaded_" + DateTime.Now.Millisecond + "_" + rnd.Next(0, 100000) + ".jpeg");
                Canvas canvas = C.MainDockPanel.GetChildOfType<Canvas>();
                // The value true selects the half-scale render, so the uploaded image is about a
                // quarter of the pixel count of a local save.
                CreateSaveBitmap(canvas, imagePath, true);
                //Create Image - End

                webClient.UploadFileCompleted += new UploadFileCompletedEventHandler(webClient_UploadFileCompleted);
                // The upload starts from a thread-pool thread, and UploadCard returns at once. The
                // environment variable named by UploadUrlSetting replaces the default address;
                // when it is unset, GetEnvironmentVariable returns null and ?? falls back to the
                // built-in address.
                ThreadPool.QueueUserWorkItem(o => webClient.UploadFileAsync(new Uri(Environment.GetEnvironmentVariable(UploadUrlSetting) ?? "https://upload.example/api/upload.php"), imagePath));
            }
            catch (Exception e)
            {
                AbDefault.AbstractApplication.Log.Error("Error while uploading screenshot! " + e);
            }
        }

        /// <summary>
        /// The environment variable that points the share upload at another server.
        /// </summary>
        public const string UploadUrlSetting = "HAPPYCARD_UPLOAD_URL";

        /// <summary>
        /// Shared between UploadCard and the completion handler, which passes it to the
        /// notification window. It always holds the path of the most recent upload.
        /// </summary>
        String imagePath = String.Empty;

        /// <summary>
        /// Reads the server's answer. Errors and "error" XML answers show the translated upload
        /// error, and a link answer opens the notification window. The handler may run off the UI
        /// thread, so that window is opened through the dispatcher. Whatever happened, the loader
        /// is hidden at the end.
        /// </summary>
        private void webClient_UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            // A cancelled upload shows no message, but still reaches the lines that hide the
            // loader.
            if (!e.Cancelled)
            {
                // Transport or HTTP failures arrive in e.Error, and the user gets the translated
                // upload-error text.
                if (e.Error != null)
                {
                    System.Windows.MessageBox.Show(AbDefault.AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Messages.UploadError.Instruction"));
                }
                else
                {
                    try
                    {

                        // The response bytes are decoded as UTF-8 and parsed as XML. A root named
                        // "error" carries a msg element, and any other root is expected to carry a
                        // link element.
                        XDocument xdocresult = XDocument.Parse(Encoding.UTF8.GetString(e.Result));

                        if (xdocresult.Root.Name == "error")
                        {
                            AbDefault.AbstractApplication.Log.Error(xdocresult.Root.Element("msg").Value + " Upload error");
                            System.Windows.MessageBox.Show(AbDefault.AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Messages.UploadError.Instruction"));
                        }
                        else
                        {
                            string uploadedFileLink = xdocresult.Root.Element("link").Value;
                            if (!uploadedFileLink.Substring(0, 5).Equals("https"))
                            {
                                uploadedFileLink = uploadedFileLink.Insert(4, "s");
                            }
                            // The notification window is created on the dispatcher thread, owned
                            // by the editor window and shown modally with the link and the local
                            // image path.
                            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                           {
                               NotificationWindow nw = new NotificationWindow(uploadedFileLink, imagePath)
                               {
                                   Owner = EditorWindow.Handle
                               };
                               nw.ShowDialog();
                               nw.Activate();
                           }), null);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An answer that is not the expected XML, or holds no usable link, is shown
                        // as a failed upload.
                        AbDefault.AbstractApplication.Log.Error("Upload answer could not be read! " + ex);
                        System.Windows.MessageBox.Show(AbDefault.AbstractApplication.Language.GetTranslation("HappyCard", "GreetingCardMaker.Messages.UploadError.Instruction"));
                    }
                }
            }
            // Runs in every case: cancelled, failed or successful.
            IsLoaderOverlayVisible = false;
            IsLoaderControlVisible = false;
            AbDefault.AbstractApplication.Log.Error(IsLoaderOverlayVisible.ToString());
        }
        #endregion
        #region MassExportUnChecked
        /*
         COMMAND BINDING FOR MASS EXPORT OF CHECKBOX IN EDITOR WINDOW UNCCHECKED
         */
        private ICommand _MassExportButtonUnchecked;
        public ICommand MassExportButtonUnchecked
        {
            get
            {
                if (_MassExportButtonUnchecked == null)
                {
                    _MassExportButtonUnchecked = new RelayCommand(
                                        param => MassExportUnChecked(param),
                                        param => CanExecuteMassExportUnChecked(param));
                }
                return _MassExportButtonUnchecked;
            }
        }

        private bool CanExecuteMassExportUnChecked(object o)
        {
            return true;
        }

        /// <summary>
        /// Removes the mass-export name field from the card and resets the mass-export state, so
        /// the next AddName starts a fresh field. The three popups are closed first, so none of
        /// them stays open on the removed field.
        /// </summary>
        public void MassExportUnChecked(object o)
        {
            if (C.NameField != null)
            {
                // The name text box sits inside a ContentControl. That wrapper is what the canvas
                // holds and what has to be removed.
                Control control = C.NameField.FindAncestor<ContentControl>();
                C.FigurePopup.IsOpen = false;
                C.TextPopup.IsOpen = false;
                C.FigurePopupWithColorPicker.IsOpen = false;
                Canvas c1 = C.MainDockPanel.GetChildOfType<Canvas>();
                int z = Panel.GetZIndex(control);
                AbDefault.AbstractApplication.Log.Error("le z est egal a = " + z);
                // Closes the z-order gap. Every child above the field drops by one. For example, a
                // field at 2 among children at 0 to 4 leaves 0, 1, 2, 3. Each child must be a
                // ContentControl for the loop's cast to succeed.
                foreach (ContentControl item in c1.Children)
                {
                    int z2 = Panel.GetZIndex(item);
                    if (z2 > z)
                    {
                        Panel.SetZIndex(item, z2 - 1);
                    }
                }
                // The field itself is removed after the shift. Its own index was not above z, so
                // it was not changed.
                c1.Children.Remove(control);

                // Clearing the names together with both field references keeps AddName and
                // SaveLocally from writing into a field that is no longer on the canvas.
                NamesList.Clear();
                C.NameField = null;
                MassExportText = null;
                NamesCount = 0;
            }
        }
        #endregion

        #region RemoveNameCommand
        /*
         COMMAND BINDING FOR REMOVING SELECTED NAME FOR MASS EXPORT
         */
        private ICommand _RemoveNameCommandd;
        public ICommand RemoveNameCommand
        {
            get
            {
                if (_RemoveNameCommandd == null)
                {
                    _RemoveNameCommandd = new RelayCommand(
                                        param => RemoveName(param),
                                        param => CanExecuteRemoveName(param));
                }
                return _RemoveNameCommandd;
            }
        }

        private bool CanExecuteRemoveName(object o)
        {
            return true;
        }

        /// <summary>
        /// Removes the name at the index given as the command parameter, then refreshes the default
        /// view of C.NamesList's ItemsSource so the list redraws.
        /// </summary>
        public void RemoveName(object o)
        {
            var collectionView = CollectionViewSource.GetDefaultView(C.NamesList.ItemsSource);

            // The parameter's text must parse as an integer within NamesList. A null parameter,
            // non-numeric text or an index out of range throws out of this method, since there is
            // no catch here.
            NamesList.RemoveAt(int.Parse(o.ToString()));
            collectionView.Refresh();
        }
        #endregion

        #region MassExportChecked
        /*
         COMMAND BINDING FOR MASS EXPORT CHECKBOX CHECKED
         */
        private ICommand _MassExportButtonChecked;
        public ICommand MassExportButtonChecked
        {
            get
            {
                if (_MassExportButtonChecked == null)
                {
                    _MassExportButtonChecked = new RelayCommand(
                                        param => MassExportChecked(param),
                                        param => CanExecuteMassExportChecked(param));
                }
                return _MassExportButtonChecked;
            }
        }

        private bool CanExecuteMassExportChecked(object o)
        {
            return true;
        }

        public void MassExportChecked(object o)
        {
        }
        #endregion

        #region CancelMassExport
        /*
         COMMAND BINDING FOR CANCELING MASS EXPORT OPERATION
         */
        private ICommand _CancelMassExportCommand;
        public ICommand CancelMassExportCommand
        {
            get
            {
                if (_CancelMassExportCommand == null)
                {
                    _CancelMassExportCommand = new RelayCommand(
                                        param => Cancel(param),
                                        param => CanExecuteCancel(param));
                }
                return _CancelMassExportCommand;
            }
        }

        private bool CanExecuteCancel(object o)
        {
            return true;
        }

        /// <summary>
        /// Signals the token of the running mass export. The loop notices it after its current
        /// one-second wait, so the name then pending is not saved.
        /// </summary>
        public void Cancel(object o)
        {
            cancelToken.Cancel();
        }
        #endregion

        #endregion

        #region PROGRESS BAR MASS EXPORT
        /// <summary>
        /// A new source is created for each mass export in SaveLocally and disposed in its finally
        /// block. Cancel reaches it through this field.
        /// </summary>
        private CancellationTokenSource cancelToken;
        /// <summary>
        /// Created for each mass export and used through IProgress&lt;double&gt; to push
        /// percentages into MassExport_ProgressValue.
        /// </summary>
        private Progress<double> progressOperation;

        #endregion
    }
}
