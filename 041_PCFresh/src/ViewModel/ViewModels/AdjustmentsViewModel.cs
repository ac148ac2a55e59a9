/*
 * Loads the current state of many registry-backed Windows adjustments through an
 * AdjustmentsController and exposes each one as a bindable entry property, grouped under six
 * categories. The constructor builds the category labels from application resources and then
 * starts a background thread. That thread calls the controller's getters group by group and
 * assigns each result to its property. User actions arrive through ICommand properties that wrap
 * private handlers: toggles go through ChangeRegistryKey, combo boxes through ComboboxSelection,
 * and text fields for the checkdisk limit, the welcome message and the autologin credentials are
 * copied into registry items when their commands run. Several setters run commands or rewrite
 * registry items themselves, so assigning those properties has side effects.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AdjustmentsManager;
using AdjustmentsManager.Model.Entries;
using AdjustmentsManager.Models.ActionItems;
using Microsoft.Win32;
using PCFresh.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace PCFresh.ViewModel.ViewModels
{
    /// <summary>
    /// View model for the adjustments page. Each entry property holds a controller-supplied entry
    /// whose RegistryItem the command handlers read and modify.
    /// </summary>
    public class AdjustmentsViewModel : BaseViewModel
    {
        #region private properties
        /// <summary>
        /// Created first in the constructor with the application log. RequestAdjustments uses it
        /// for every entry, so it has to exist before the loader thread starts.
        /// </summary>
        private AdjustmentsController controller;
        /// <summary>
        /// Captured from the thread that runs the constructor, before the loader thread is started.
        /// </summary>
        private Dispatcher dispatcher;

        #region ENTRY FIELDS

        /// <summary>
        /// Kept as text so a text box can bind to it. SetCheckdiskTimelimit parses it and clamps
        /// the result. The StartupTimelimitEntry setter fills it from the first registry entry.
        /// </summary>
        private string _checkdiskTimelimitValue;
        private string _startMessageTopicValue;
        private string _startMessageValue;
        private string _usernameValue;
        private string _passwordValue;
        private string _domainValue;
        /// <summary>
        /// Confirmation text for the autologin password. Its setter compares it with PasswordValue
        /// to set IsPasswordValid.
        /// </summary>
        private string _passwordValidationValue;

        private AdjustmentSimpleEntry _showWinVersionEntry;
        private AdjustmentSimpleEntry _ignoreRecycleBinEntry;
        private AdjustmentSimpleEntry _notificationBalloonEntry;
        private AdjustmentSimpleEntry _titlebarQuickInfoEntry;
        private AdjustmentSimpleEntry _quickInfoAnimationEntry;
        private AdjustmentSimpleEntry _fadingNotificationBalloonEntry;
        private AdjustmentSimpleEntry _desktopQuickInfoEntry;
        private AdjustmentSimpleEntry _smallTaskbarIconsEntry;
        private AdjustmentSimpleEntry _lockTaskbarEntry;
        private AdjustmentSimpleEntry _groupTaskbarElementsEntry;
        private AdjustmentSimpleEntry _thumbnailEntry;

        private AdjustmentSimpleEntry _removeShortcutPrefixEntry;
        private AdjustmentSimpleEntry _removeShortcutArrowEntry;
        private AdjustmentMultiEntry _showDecryptEntry;
        private AdjustmentSimpleEntry _showCopyEntry;
        private AdjustmentSimpleEntry _showSendToEntry;
        private AdjustmentSimpleEntry _showNewEntry;
        private AdjustmentSimpleEntry _explorerAdvertisementEntry;

        private AdjustmentSimpleEntry _folderSortEntry;
        private AdjustmentSimpleEntry _folderProcessEntry;            
        private AdjustmentSimpleEntry _showDecryptedElementsEntry;    
        private AdjustmentSimpleEntry _websearchEntry;                
        private AdjustmentSimpleEntry _hiddenFilesExtensionEntry;     
        private AdjustmentSimpleEntry _hiddenSystemFilesEntry;    
        private AdjustmentSimpleEntry _selectionRectangleEntry;       
        private AdjustmentSimpleEntry _hiddenFilesEntry;              
        private AdjustmentSimpleEntry _saveLastDocumentsEntry;
        private AdjustmentSimpleEntry _showLastDocumentsEntry;
        private AdjustmentSimpleEntry _activateOftenUsedAppsEntry;    
        private AdjustmentSimpleEntry _deleteUsedDocsEntry;           

        private AdjustmentSimpleEntry _showAlwaysMenubarEntry;
        private AdjustmentSimpleEntry _optimizePagefileEntry;
        private AdjustmentSimpleEntry _lefhandedMouseEntry;
        private AdjustmentSimpleEntry _deactivateCortanaEntry;
        private AdjustmentSimpleEntry _deactivateUACasAdminEntry;
        private AdjustmentSimpleEntry _defaultShutdownEntry;
        private AdjustmentSimpleEntry _disableLockScreenEntry;
        private AdjustmentSimpleEntry _cortanaVisualisationEntry;

        private AdjustmentSimpleEntry _detailedSystemstartEntry;
        private AdjustmentMultiEntry _startupTimelimitEntry;
        /// <summary>
        /// Starts as an empty entry rather than null, so AutologinEntry is non-null even before the
        /// loader thread assigns the controller's entry.
        /// </summary>
        private AdjustmentCombinedEntry _autologinEntry = new AdjustmentCombinedEntry();
        /// <summary>
        /// Stays null until getSystemstartEntries assigns it. IsWelcomeMessageEnabled checks for
        /// null before it runs its command.
        /// </summary>
        private AdjustmentCombinedEntry _startMessageEntry;
        private AdjustmentSimpleEntry _numlockEntry;
        private AdjustmentSimpleEntry _fastbootEntry;

        private AdjustmentSimpleEntry _networkVisibilityEntry;
        private AdjustmentSimpleEntry _timeSyncEntry;
        private AdjustmentSimpleEntry _adminFileSharingEntry;
        #endregion
        #endregion
        #region public properties
        /// <summary>
        /// Assigned once by SetCategories in the constructor. These are plain auto-properties and
        /// do not go through SetProperty.
        /// </summary>
        public AdjustmentCategory VisualisationCategory { get; set; }
        public AdjustmentCategory ExplorerCategory { get; set; }
        public AdjustmentCategory FilesAndFoldersCategory { get; set; }
        public AdjustmentCategory OperatingSystemCategory { get; set; }
        public AdjustmentCategory SystemStartCategory { get; set; }
        public AdjustmentCategory NetworkCategory { get; set; }

        #region Visualisation
        /// <summary>
        /// Each entry property from here on stores its value through the base view model's
        /// SetProperty. The loader methods assign them from the background thread started in the
        /// constructor.
        /// </summary>
        public AdjustmentSimpleEntry ShowWinVersionEntry
        {
            get => _showWinVersionEntry;
            set => SetProperty(ref _showWinVersionEntry, value);
        }
        public AdjustmentSimpleEntry IgnoreRecycleBinEntry
        {
            get => _ignoreRecycleBinEntry;
            set => SetProperty(ref _ignoreRecycleBinEntry, value);
        }
        public AdjustmentSimpleEntry NotificationBalloonEntry
        {
            get => _notificationBalloonEntry;
            set => SetProperty(ref _notificationBalloonEntry, value);
        }
        public AdjustmentSimpleEntry TitlebarQuickInfoEntry
        {
            get => _titlebarQuickInfoEntry;
            set => SetProperty(ref _titlebarQuickInfoEntry, value);
        }
        public AdjustmentSimpleEntry QuickInfoAnimationEntry
        {
            get => _quickInfoAnimationEntry;
            set => SetProperty(ref _quickInfoAnimationEntry, value);
        }
        public AdjustmentSimpleEntry FadingNotificationBalloonEntry
        {
            get => _fadingNotificationBalloonEntry;
            set => SetProperty(ref _fadingNotificationBalloonEntry, value);
        }
        public AdjustmentSimpleEntry DesktopQuickInfoEntry
        {
            get => _desktopQuickInfoEntry;
            set => SetProperty(ref _desktopQuickInfoEntry, value);
        }
        public AdjustmentSimpleEntry SmallTaskbarIconsEntry
        {
            get => _smallTaskbarIconsEntry;
            set => SetProperty(ref _smallTaskbarIconsEntry, value);
        }
        public AdjustmentSimpleEntry LockTaskbarEntry
        {
            get => _lockTaskbarEntry;
            set => SetProperty(ref _lockTaskbarEntry, value);
        }
        public AdjustmentSimpleEntry GroupTaskbarElementsEntry
        {
            get => _groupTaskbarElementsEntry;
            set => SetProperty(ref _groupTaskbarElementsEntry, value);
        }
        public AdjustmentSimpleEntry RemoveShortcutPrefixEntry
        {
            get => _removeShortcutPrefixEntry;
            set => SetProperty(ref _removeShortcutPrefixEntry, value);
        }
        public AdjustmentSimpleEntry RemoveShortcutArrowEntry
        {
            get => _removeShortcutArrowEntry;
            set => SetProperty(ref _removeShortcutArrowEntry, value);
        }
        public AdjustmentMultiEntry ShowDecryptEntry
        {
            get => _showDecryptEntry;
            set => SetProperty(ref _showDecryptEntry, value);
        }
        public AdjustmentSimpleEntry ShowCopyEntry
        {
            get => _showCopyEntry;
            set => SetProperty(ref _showCopyEntry, value);
        }
        public AdjustmentSimpleEntry ShowSendToEntry
        {
            get => _showSendToEntry;
            set => SetProperty(ref _showSendToEntry, value);
        }
        public AdjustmentSimpleEntry ShowNewEntry
        {
            get => _showNewEntry;
            set => SetProperty(ref _showNewEntry, value);
        }
        public AdjustmentSimpleEntry ExplorerAdvertisementEntry
        {
            get => _explorerAdvertisementEntry;
            set => SetProperty(ref _explorerAdvertisementEntry, value);
        }

        public AdjustmentSimpleEntry FolderSortEntry
        {
            get => _folderSortEntry;
            set => SetProperty(ref _folderSortEntry, value);
        }

        public AdjustmentSimpleEntry ThumbnailEntry
        {
            get => _thumbnailEntry;
            set => SetProperty(ref _thumbnailEntry, value);
        }
        public AdjustmentSimpleEntry FolderProcessEntry
        {
            get => _folderProcessEntry;
            set => SetProperty(ref _folderProcessEntry, value);
        }

        public AdjustmentSimpleEntry ShowDecryptedElementsEntry
        {
            get => _showDecryptedElementsEntry;
            set => SetProperty(ref _showDecryptedElementsEntry, value);
        }

        public AdjustmentSimpleEntry WebsearchEntry
        {
            get => _websearchEntry;
            set => SetProperty(ref _websearchEntry, value);
        }

        public AdjustmentSimpleEntry HiddenFilesExtensionEntry
        {
            get => _hiddenFilesExtensionEntry;
            set => SetProperty(ref _hiddenFilesExtensionEntry, value);
        }

        public AdjustmentSimpleEntry HiddenSystemFilesEntry
        {
            get => _hiddenSystemFilesEntry;
            set => SetProperty(ref _hiddenSystemFilesEntry, value);
        }

        public AdjustmentSimpleEntry SelectionRectangleEntry
        {
            get => _selectionRectangleEntry;
            set => SetProperty(ref _selectionRectangleEntry, value);
        }

        public AdjustmentSimpleEntry HiddenFilesEntry
        {
            get => _hiddenFilesEntry;
            set => SetProperty(ref _hiddenFilesEntry, value);
        }

        public AdjustmentSimpleEntry SaveLastDocumentsEntry
        {
            get => _saveLastDocumentsEntry;
            set => SetProperty(ref _saveLastDocumentsEntry, value);
        }

        public AdjustmentSimpleEntry ShowLastDocumentsEntry
        {
            get => _showLastDocumentsEntry;
            set => SetProperty(ref _showLastDocumentsEntry, value);
        }

        public AdjustmentSimpleEntry ActivateOftenUsedAppsEntry
        {
            get => _activateOftenUsedAppsEntry;
            set => SetProperty(ref _activateOftenUsedAppsEntry, value);
        }  

        public AdjustmentSimpleEntry DeleteUsedDocsEntry
        {
            get => _deleteUsedDocsEntry;
            set => SetProperty(ref _deleteUsedDocsEntry, value);
        }
        public AdjustmentSimpleEntry ShowAlwaysMenubarEntry
        {
            get => _showAlwaysMenubarEntry;
            set => SetProperty(ref _showAlwaysMenubarEntry, value);
        }
        public AdjustmentSimpleEntry OptimizePagefileEntry
        {
            get => _optimizePagefileEntry;
            set => SetProperty(ref _optimizePagefileEntry, value);
        }

        public AdjustmentSimpleEntry LefthandedMouseEntry
        {
            get => _lefhandedMouseEntry;
            set => SetProperty(ref _lefhandedMouseEntry, value);
        }
        public AdjustmentSimpleEntry DeactivateCortanaEntry
        {
            get => _deactivateCortanaEntry;
            set => SetProperty(ref _deactivateCortanaEntry, value);
        }

        public AdjustmentSimpleEntry CortanaVisualisationEntry
        {
            get => _cortanaVisualisationEntry;
            set => SetProperty(ref _cortanaVisualisationEntry, value);
        }

        public AdjustmentSimpleEntry DisableLockScreenEntry
        {
            get => _disableLockScreenEntry;
            set => SetProperty(ref _disableLockScreenEntry, value);
        }

        public AdjustmentSimpleEntry DeactivateUACasAdminEntry
        {
            get => _deactivateUACasAdminEntry;
            set => SetProperty(ref _deactivateUACasAdminEntry, value);
        }


        public AdjustmentSimpleEntry DefaultShutdownEntry
        {
            get => _defaultShutdownEntry;
            set => SetProperty(ref _defaultShutdownEntry, value);
        }


        public AdjustmentSimpleEntry DetailedSystemstartEntry
        {
            get => _detailedSystemstartEntry;
            set => SetProperty(ref _detailedSystemstartEntry, value);
        }

        public AdjustmentSimpleEntry FastbootEntry
        {
            get => _fastbootEntry;
            set => SetProperty(ref _fastbootEntry, value);
        }
        public AdjustmentSimpleEntry NumlockEntry
        {
            get => _numlockEntry;
            set => SetProperty(ref _numlockEntry, value);
        }
        /// <summary>
        /// The setter does more than store the entry: it derives the checkdisk text and the enabled
        /// flag from the first entry of the MultiRegistryItem. A current value of 10 sets the text
        /// to "10" and the flag to false. Clearing the flag runs ActivateCheckdiskTimelimitCommand,
        /// which writes 10 back to every entry. A value of 5 sets the text to "5" and the flag to
        /// true. A null anywhere along the chain sets the flag to true.
        /// </summary>
        public AdjustmentMultiEntry StartupTimelimitEntry
        {
            get => _startupTimelimitEntry;
            set
            {              
                SetProperty(ref _startupTimelimitEntry, value);
                if (value != null)
                {
                    // The "as" cast yields null when RegistryItem is not a MultiRegistryItem. That
                    // case falls through to the outer else, which enables the time limit.
                    if((value.RegistryItem as MultiRegistryItem) != null)
                    {
                        if((value.RegistryItem as MultiRegistryItem).Entries[0] != null)
                        {
                            if((value.RegistryItem as MultiRegistryItem).Entries[0].CurrentValue != null)
                            {
                                CheckdiskTimelimitValue = (value.RegistryItem as MultiRegistryItem).Entries[0].CurrentValue.ToString();
                                // This is a string comparison, so only the exact text "10"
                                // disables the limit. A stored "010" would count as enabled.
                                if (CheckdiskTimelimitValue.Equals("10"))
                                {
                                    IsCheckdiskTimelimitEnabled = false;
                                } else
                                {
                                    IsCheckdiskTimelimitEnabled = true;
                                }
                            } else { IsCheckdiskTimelimitEnabled = true; }
                        } else { IsCheckdiskTimelimitEnabled = true; }
                    } else { IsCheckdiskTimelimitEnabled = true; }
                } else { IsCheckdiskTimelimitEnabled = true; }
            }
        }       

        /// <summary>
        /// Besides storing the entry, the setter logs the combined item and reads its four items by
        /// key. Key 0 is the on flag, and keys 1 to 3 hold the username, password and domain. Only
        /// when item 0 is present and reads "1" are the three text fields filled. In every other
        /// case IsAutologinEnabled is set to false, which clears the fields and writes 0 and empty
        /// strings back into the items.
        /// </summary>
        public AdjustmentCombinedEntry AutologinEntry
        {
            get => _autologinEntry;
            set
            {
                SetProperty(ref _autologinEntry, value);
                AbstractApplication.Log.Info(value);
                if(value != null)
                {
                    if((value.RegistryItem as CombinedRegistryItem) != null)
                    {
                        AbstractApplication.Log.Info(value.RegistryItem as CombinedRegistryItem);
                        AbstractApplication.Log.Info((value.RegistryItem as CombinedRegistryItem).Items.Count + " items are contained");
                        // Each item in Items.Values is cast to SimpleRegistryItem. The loop only
                        // logs them.
                        foreach(SimpleRegistryItem item in ((CombinedRegistryItem)value.RegistryItem).Items.Values)
                        {
                            AbstractApplication.Log.Info(item);
                        }
                        if((value.RegistryItem as CombinedRegistryItem).Items[0] != null && (value.RegistryItem as CombinedRegistryItem).Items[0].CurrentValue != null)
                        {
                            // This compares the ToString form. An integer 1 and the string "1"
                            // both match, but "01" or "true" leave autologin disabled.
                            if ((value.RegistryItem as CombinedRegistryItem).Items[0].CurrentValue.ToString().Equals("1"))
                            {
                                              
                                // Setting the flag to true has no side effect in its setter. The
                                // credential fields below are then filled from items 1 to 3, and
                                // any null value becomes an empty string.
                                IsAutologinEnabled = true;
                                object name = (value.RegistryItem as CombinedRegistryItem).Items[1].CurrentValue;
                                object passwd = (value.RegistryItem as CombinedRegistryItem).Items[2].CurrentValue;
                                object domain = (value.RegistryItem as CombinedRegistryItem).Items[3].CurrentValue;
                                if (name != null)
                                {
                                    UsernameValue = name.ToString();
                                }
                                else
                                {
                                    UsernameValue = "";
                                }
                                if (passwd != null)
                                {
                                    PasswordValue = passwd.ToString();
                                }
                                else
                                {
                                    PasswordValue = "";
                                }
                                if (domain != null)
                                {
                                    DomainValue = domain.ToString();
                                }
                                else
                                {
                                    DomainValue = "";
                                }
                            }
                            else
                            {
                                // Setting the flag to false triggers the reset in
                                // IsAutologinEnabled, which overwrites items 0 to 3 of this entry
                                // with 0 and empty strings.
                                IsAutologinEnabled = false;
                            }
                        } else
                        {
                            IsAutologinEnabled = false;
                        }
                    }
                }
            }
        }
        public AdjustmentCombinedEntry StartMessageEntry
        {
            get => _startMessageEntry;
            set => SetProperty(ref _startMessageEntry, value);
        }    
        public AdjustmentSimpleEntry NetworkVisibilityEntry
        {
            get => _networkVisibilityEntry;
            set => SetProperty(ref _networkVisibilityEntry, value);
        }

        public AdjustmentSimpleEntry TimeSyncEntry
        {
            get => _timeSyncEntry;
            set => SetProperty(ref _timeSyncEntry, value);

        }

        public AdjustmentSimpleEntry AdminFileSharingEntry
        {
            get => _adminFileSharingEntry;
            set => SetProperty(ref _adminFileSharingEntry, value);
        }

        #endregion

        #region Textfield Entries
        /// <summary>
        /// Text of the checkdisk time limit. It is written to registry entries only when
        /// SetCheckdiskTimelimitCommand runs.
        /// </summary>
        public string CheckdiskTimelimitValue {
            get => _checkdiskTimelimitValue;
            set => SetProperty(ref _checkdiskTimelimitValue, value);
        }
        public string StartMessageTopicValue
        {
            get => _startMessageTopicValue;
            set => SetProperty(ref _startMessageTopicValue, value);
        }
        /// <summary>
        /// IsPasswordValid holds the result of the comparison made the last time this confirmation
        /// text changed. ValidatePassword reads it to gate AutologinCommand.
        /// </summary>
        public string PasswordValidationValue
        {
            get => _passwordValidationValue;
            set {
                SetProperty(ref _passwordValidationValue, value);
                IsPasswordValid = value.Equals(PasswordValue);
            } 
        }
        public string DomainValue
        {
            get => _domainValue;
            set => SetProperty(ref _domainValue, value);
        }
        public string PasswordValue
        {
            get => _passwordValue;
            set => SetProperty(ref _passwordValue, value);
        }    
        public string UsernameValue
        {
            get => _usernameValue;
            set => SetProperty(ref _usernameValue, value);
        }
        public string StartMessageValue
        {
            get => _startMessageValue;
            set => SetProperty(ref _startMessageValue, value);
        }
        #endregion

        #region Checkbox
        /// <summary>
        /// Backing flags for the checkbox properties below. Several of their setters run commands
        /// when the flag is turned off.
        /// </summary>
        private bool _isWelcomeMessageEnabled;
        private bool _isAutloginEnabled;
        private bool _isPasswordValid;
        private bool _isCheckdiskTimelimitEnabled;
        /// <summary>
        /// Turning the checkbox off while StartMessageEntry is loaded runs DisableWelcomeMessage.
        /// That clears the topic and text and writes empty strings into items 0 and 1. Turning it
        /// on writes nothing by itself; the values reach the entry only when WelcomeMessageCommand
        /// runs.
        /// </summary>
        public bool IsWelcomeMessageEnabled {
            get => _isWelcomeMessageEnabled;
            set {
                SetProperty(ref _isWelcomeMessageEnabled, value);
                if (!value && StartMessageEntry != null) {
                    ActivateWelcomeMessageCommand.Execute(StartMessageEntry);
                };
            }
        }
        /// <summary>
        /// Turning the checkbox off resets the limit through ActivateCheckdiskTimelimitCommand.
        /// That command sets the text to "10" and writes it to every entry of
        /// StartupTimelimitEntry's registry item. Turning it on changes nothing in the registry
        /// item.
        /// </summary>
        public bool IsCheckdiskTimelimitEnabled
        {
            get => _isCheckdiskTimelimitEnabled;
            set
            {
                SetProperty(ref _isCheckdiskTimelimitEnabled, value);
                if (!value)
                {
                    ActivateCheckdiskTimelimitCommand.Execute(StartupTimelimitEntry.RegistryItem);
                }
            }
        }
        /// <summary>
        /// Turning autologin off empties the three text fields first and then copies them into
        /// items 1 to 3, with 0 written into item 0. Turning it on writes nothing; SetAutologin
        /// does that when AutologinCommand runs.
        /// </summary>
        public bool IsAutologinEnabled {
            get => _isAutloginEnabled;
            set {
                SetProperty(ref _isAutloginEnabled, value);                                         
                if (!value)
                {
                    UsernameValue = "";
                    PasswordValue = "";
                    DomainValue = "";
                    if (AutologinEntry != null) {
                        (AutologinEntry.RegistryItem as CombinedRegistryItem).Items[0].CurrentValue = 0;
                        (AutologinEntry.RegistryItem as CombinedRegistryItem).Items[1].CurrentValue = UsernameValue;
                        (AutologinEntry.RegistryItem as CombinedRegistryItem).Items[2].CurrentValue = PasswordValue;
                        (AutologinEntry.RegistryItem as CombinedRegistryItem).Items[3].CurrentValue = DomainValue;
                    }
                }
            }
        }
        /// <summary>
        /// Set only from the PasswordValidationValue setter. ValidatePassword reads it.
        /// </summary>
        public bool IsPasswordValid {
            get => _isPasswordValid;
            set => SetProperty(ref _isPasswordValid, value);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each command is assigned once in the constructor and wraps one private handler below.
        /// Setters and handlers in this class also call several of them directly.
        /// </summary>
        public ICommand UpdateRegistryCommand { get; set; }
        public ICommand ComboboxSelectionCommand { get; set; }
        public ICommand DeleteLastUsedDocumentsCommand { get; set; }
        public ICommand OptimizePagefileEntryCommand { get; set; }
        public ICommand ActivateCheckdiskTimelimitCommand { get; set; }
        public ICommand SetCheckdiskTimelimitCommand { get; set; }
        public ICommand ActivateWelcomeMessageCommand { get; set; }
        public ICommand WelcomeMessageCommand { get; set; }      
        public ICommand AutologinCommand { get; set; }
        #endregion
        #endregion
        #region constructor
        /// <summary>
        /// Order matters here. The controller must exist before the loader thread uses it, and the
        /// categories are built on the constructing thread before the thread starts. The commands
        /// are created after Thread.Start, and AutologinCommand is the only command with a
        /// can-execute check.
        /// </summary>
        public AdjustmentsViewModel()
        {
            controller = new AdjustmentsController(AbstractApplication.Log);
            CheckdiskTimelimitValue = "";
            SetCategories();
            dispatcher = Dispatcher.CurrentDispatcher;
            // RequestAdjustments runs on its own thread, so the constructor returns before any
            // registry state has been read. Entry properties stay null until their loader assigns
            // them.
            Thread Thread = new Thread(RequestAdjustments);
            Thread.Start();
            UpdateRegistryCommand = new RelayCommand(ChangeRegistryKey);
            ComboboxSelectionCommand = new RelayCommand(ComboboxSelection);
            DeleteLastUsedDocumentsCommand = new RelayCommand(DeleteLastUsedDocuments);
            OptimizePagefileEntryCommand = new RelayCommand(OptimizePagefile);
            ActivateCheckdiskTimelimitCommand = new RelayCommand(ActivateCheckdiskTimelimit);
            SetCheckdiskTimelimitCommand = new RelayCommand(SetCheckdiskTimelimit);
            ActivateWelcomeMessageCommand = new RelayCommand(DisableWelcomeMessage);
            WelcomeMessageCommand = new RelayCommand(SetWelcomeMessage);
            AutologinCommand = new RelayCommand(SetAutologin, ValidatePassword);
        }
        #endregion
        #region Autologin
        /// <summary>
        /// Returns true only when the confirmation text matched PasswordValue and the username has
        /// a non-whitespace character. For example, a matching password with the username "  "
        /// returns false.
        /// </summary>
        private bool ValidatePassword(object parameter)
        {
            return IsPasswordValid && !String.IsNullOrWhiteSpace(UsernameValue);
        }
        #endregion
        #region adjustment loading
        /// <summary>
        /// Loads the six groups in a fixed order. Only getSystemstartEntries catches exceptions for
        /// each entry. An exception from any other group ends the thread before the later groups
        /// load.
        /// </summary>
        private void RequestAdjustments()
        {
            getVisualisationEntries();
            getExplorerEntries();
            getFileAndFolderEntries();
            getOperatingSystemEntries();
            getSystemstartEntries();
            getNetworkEntries();
        }
        /// <summary>
        /// Each name and description is looked up in the application resources by key and cast to
        /// string. FindResource throws when a key is not found.
        /// </summary>
        private void SetCategories()
        {
            VisualisationCategory = new AdjustmentCategory
            {
                Name = (string)Application.Current.FindResource("AdjustmentsManager.Category.Visualisation"),
                Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Description.Visualisation"),
            };
            ExplorerCategory = new AdjustmentCategory
            {
                Name = (string)Application.Current.FindResource("AdjustmentsManager.Category.Explorer"),
                Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Description.Explorer"),
            };
            FilesAndFoldersCategory = new AdjustmentCategory
            {
                Name = (string)Application.Current.FindResource("AdjustmentsManager.Category.FilesFolders"),
                Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Description.FilesFolders"),
            };
            OperatingSystemCategory = new AdjustmentCategory
            {
                Name = (string)Application.Current.FindResource("AdjustmentsManager.Category.OperatingSystem"),
                Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Description.OperatingSystem"),
            };
            SystemStartCategory = new AdjustmentCategory
            {
                Name = (string)Application.Current.FindResource("AdjustmentsManager.Category.Systemstart"),
                Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Description.Systemstart"),
            };
            NetworkCategory = new AdjustmentCategory
            {
                Name = (string)Application.Current.FindResource("AdjustmentsManager.Category.Network"),
                Description = (string)Application.Current.FindResource("AdjustmentsManager.Category.Description.Network"),
            };
        }
        /// <summary>
        /// Each getter result is stored as returned, null included. ThumbnailEntry is loaded here
        /// even though its property sits among the explorer properties.
        /// </summary>
        private void getVisualisationEntries()
        {
            ShowWinVersionEntry = controller.getVisualisationEntry_ShowWindowsVersionEntry();
            IgnoreRecycleBinEntry = controller.getVisualisationEntry_IgnoreRecycleBinEntry();
            NotificationBalloonEntry = controller.getVisualisationEntry_NotificationBalloonEntry();
            TitlebarQuickInfoEntry = controller.getVisualisationEntry_TitlebarQuickInfoEntry();
            QuickInfoAnimationEntry = controller.getVisualisationEntry_QuickInfoAnimationEntry();
            FadingNotificationBalloonEntry = controller.getVisualisationEntry_FadingNotificationBalloonEntry();
            DesktopQuickInfoEntry = controller.getVisualisationEntry_DesktopQuickInfoEntry();
            ThumbnailEntry = controller.getVisualisationEntry_ThumbnailEntry();
            SmallTaskbarIconsEntry = controller.getVisualisationEntry_SmallTaskbarIconsEntry();
            LockTaskbarEntry = controller.getVisualisationEntry_LockTaskbarEntry();
            GroupTaskbarElementsEntry = controller.getVisualisationEntry_GroupTaskbarElementsEntry();
        }
        /// <summary>
        /// Loads the explorer entries. ShowDecryptEntry is the only multi entry in this group;
        /// ChangeRegistryKey flips it through its IsActive flag.
        /// </summary>
        private void getExplorerEntries()
        {
            RemoveShortcutPrefixEntry = controller.getExplorerEntry_RemoveShortcutPrefixEntry();
            RemoveShortcutArrowEntry = controller.getExplorerEntry_RemoveShortcutArrowEntry();
            ShowDecryptEntry = controller.getExplorerEntry_ShowDecryptEntry();
            ShowCopyEntry = controller.getExplorerEntry_ShowCopyEntry();
            ShowSendToEntry = controller.getExplorerEntry_ShowSendToEntry();
            ShowNewEntry = controller.getExplorerEntry_ShowNewEntry();
            ExplorerAdvertisementEntry = controller.getExplorerEntry_Advertisment();
        }
        /// <summary>
        /// Loads the file and folder entries in the order the controller getters are called.
        /// </summary>
        private void getFileAndFolderEntries()
        {
            FolderSortEntry = controller.getFileFolderEntry_getFolderSortEntry();
            FolderProcessEntry = controller.getFileFolderEntry_getFolderProcessEntry();
            WebsearchEntry = controller.getFileFolderEntry_getWebsearchEntry();
            ShowDecryptedElementsEntry = controller.getFileFolderEntry_getShowDecryptedElementsEntry();
            HiddenFilesEntry = controller.getFileFolderEntry_getHiddenFilesEntry();
            HiddenFilesExtensionEntry = controller.getFileFolderEntry_getHiddenFileExtensionEntry();
            HiddenSystemFilesEntry = controller.getFileFolderEntry_getHiddenSystemfilesEntry();
            SelectionRectangleEntry = controller.getFileFolderEntry_getSelectionRectangleEntry();
            ShowLastDocumentsEntry = controller.getFileFolderEntry_getShowLastDocumentsEntry();
            SaveLastDocumentsEntry = controller.getFileFolderEntry_getSaveLastDocumentsEntry();
            ActivateOftenUsedAppsEntry = controller.getFileFolderEntry_getActivateOftenUsedAppsEntry();
            DeleteUsedDocsEntry = controller.getFileFolderEntry_getDeleteUsedDocsEntry();
        }
        /// <summary>
        /// Loads the operating system entries. DefaultShutdownEntry and CortanaVisualisationEntry
        /// are the items that ComboboxSelection maps selected labels onto.
        /// </summary>
        private void getOperatingSystemEntries()
        {
            ShowAlwaysMenubarEntry = controller.getOperatingSystemEntry_getShowAlwaysMenubarEntry();
            LefthandedMouseEntry = controller.getOperatingSystemEntry_getLefthandedMouseEntry();
            DeactivateCortanaEntry = controller.getOperatingSystemEntry_getDeactivateCortanaEntry();
            DisableLockScreenEntry = controller.getOperatingSystemEntry_getLockScreenEntry();
            DeactivateUACasAdminEntry = controller.getOperatingSystemEntry_getDeactivateUACasAdminEntry();
            OptimizePagefileEntry = controller.getOperatingSystemEntry_getOptimizePagefileEntry();
            DefaultShutdownEntry = controller.getOperatingSystemEntry_getDefaultShutdownEntry();
            CortanaVisualisationEntry = controller.getOperatingSystemEntry_getCortanaVisualisation();
        }
        /// <summary>
        /// Each getter has its own try block, so one failure is logged and the remaining entries
        /// still load. Apart from the start message, each getter is called twice: once for the null
        /// check and once for the assignment. A null result leaves the property at its previous
        /// value. StartMessageEntry is assigned without a null check.
        /// </summary>
        private void getSystemstartEntries()
        {
            try
            {
                if(controller.getSystemstart_getDetailedSystemstart() != null) { DetailedSystemstartEntry = controller.getSystemstart_getDetailedSystemstart(); }
            }
            catch (Exception e)
            {
                AbstractApplication.Log.Error("GetDetailedSystemstart: " + e.Message);
            }
            try
            {
                // Assigning this property runs its setter, which derives CheckdiskTimelimitValue
                // and IsCheckdiskTimelimitEnabled from the loaded entry.
                if(controller.getSystemstart_getTimelimitEntry() != null) { StartupTimelimitEntry = controller.getSystemstart_getTimelimitEntry(); }
            }catch (Exception e)
            {
                AbstractApplication.Log.Error("GetTimelimitEntry: " + e.Message);
            }
            try
            {
                if(controller.getSystemStart_getFastbootEntry() != null) { FastbootEntry = controller.getSystemStart_getFastbootEntry(); }
            }
            catch(Exception e)
            {
                AbstractApplication.Log.Error("getFastboot: " + e.Message);
            }
            try
            {
                // Assigning this property runs its setter, which parses the autologin flag and
                // credentials into the text fields.
                if(controller.getSystemstart_getAutologinEntry() != null) { AutologinEntry = controller.getSystemstart_getAutologinEntry(); }
            } catch(Exception e)
            {
                AbstractApplication.Log.Error("getAutologinEntry" + e.Message);
            }
            try
            {
                if(controller.getSystemstart_getNumlockAtAutostartEntry() != null) { NumlockEntry = controller.getSystemstart_getNumlockAtAutostartEntry(); }
            } catch(Exception e)
            {
                AbstractApplication.Log.Error("getNumlockAutostartEntry: " + e.Message);
            }
            try
            {
                StartMessageEntry = controller.getSystemstart_getStartMessageEntry();
            } catch(Exception e)
            {
                AbstractApplication.Log.Error("getStartMessageEntry: " + e.Message);
            }
        }
        /// <summary>
        /// Loads the network entries. These getters are not wrapped in try blocks.
        /// </summary>
        private void getNetworkEntries()
        {
            TimeSyncEntry = controller.getNetwork_getTimeSyncEntry();
            NetworkVisibilityEntry = controller.getNetwork_getNetworkVisibilityEntry();
            AdminFileSharingEntry = controller.getNetwork_getAdminFileSharingEntry();
        }
        #endregion
        #region window implementations
        /// <summary>
        /// Chooses the branch by exact runtime type, so a subclass of any entry type falls through
        /// to the ArgumentException. A simple entry moves to a new value worked out from its
        /// current one. A multi entry is passed the negation of IsActive. A combined entry is
        /// accepted and left unchanged. A null parameter throws ArgumentNullException.
        /// </summary>
        public void ChangeRegistryKey(object parameter)
        {
            Object selectedvalue = null;
            if (parameter != null)
            {
                if (parameter.GetType() == typeof(AdjustmentSimpleEntry))
                {
                    AdjustmentSimpleEntry entry = parameter as AdjustmentSimpleEntry;
                    object temp = null;
                    // Reads the current value through GetValue or getValue, depending on the
                    // item's exact type. An item of any other type leaves temp null.
                    if(entry.RegistryItem.GetType() == typeof(SimpleRegistryItem))
                    {
                        temp = ((SimpleRegistryItem)entry.RegistryItem).GetValue();
                    } else if(entry.RegistryItem.GetType() == typeof(RegistryMaskItem))
                    {
                        temp = ((RegistryMaskItem)entry.RegistryItem).getValue();
                    }
                    // Values[0] is chosen when the item reports activated and Values[1] otherwise,
                    // so repeated toggles alternate between the two stored values. A missing value
                    // takes Values[1], the same as a non-activated item.
                    if(temp == null)
                    {
                        selectedvalue = ((SimpleRegistryItem)entry.RegistryItem).Values[1];
                    } else if (temp.GetType() == typeof(string) || temp.GetType() == typeof(Int32) || temp.GetType() == typeof(byte[]))
                    {
                        if (entry.RegistryItem.isActivated())
                        {
                            selectedvalue = ((SimpleRegistryItem)entry.RegistryItem).Values[0];
                        } else
                        {
                            selectedvalue = ((SimpleRegistryItem)entry.RegistryItem).Values[1];
                        }
                    } else if (temp.GetType() == typeof(bool))
                    {
                        // A boolean value is simply negated, so true is passed to change as false.
                        selectedvalue = !(bool)temp;
                    }
                    (parameter as AdjustmentSimpleEntry).change(selectedvalue);
                } else if (parameter.GetType() == typeof(AdjustmentMultiEntry))
                {
                    (parameter as AdjustmentMultiEntry).change(!(parameter as AdjustmentMultiEntry).IsActive);
                } else if (parameter.GetType() == typeof(AdjustmentCombinedEntry)) {
                }
                else
                {
                    throw new ArgumentException("None of the expected types are passed through (AdjustmentSimpleEntry, AdjustmentMultiEntry or AdjustmentCombinedEntry");
                }
            } else {
                throw new ArgumentNullException("Parameter is null");
            }
        }
        /// <summary>
        /// The parameter is expected to be an object array: element 0 is the selected label and
        /// element 1 is the registry item. The label is compared with localized resource strings
        /// and mapped to the number stored as CurrentValue. A label that matches nothing leaves the
        /// value unchanged, except for Start_PowerButtonAction, where it deletes the value.
        /// </summary>
        private void ComboboxSelection(object param)
        {
            // The cast throws when the parameter is not an object array. A null label leaves
            // parameter as an empty string and a null item skips all the mapping.
            object[] values = (object[])param;
            string parameter = "";
            if (values[0] != null)
            {
                parameter = (string)values[0];
            }
            if (values[1] != null)
            {
                object item = values[1];
                // Only an item whose exact type is SimpleRegistryItem is handled. Any other item
                // is ignored.
                if (item.GetType() == typeof(SimpleRegistryItem))
                {
                    if (((SimpleRegistryItem)item).KeyName.Equals("SearchboxTaskbarMode"))
                    {
                        // The Cortana labels are compared ordinally and ignore case. The labels
                        // mapped to resource keys NoVisualisation, OnlyIconVisualisation and
                        // SearchbarVisualisation write 0, 1 and 2.
                        if (parameter.Equals(((string)Application.Current.FindResource("PCFresh.Converter.Cortana.NoVisualisation")), StringComparison.OrdinalIgnoreCase))
                        {
                            ((SimpleRegistryItem)item).CurrentValue = 0;
                        }
                        else if (parameter.Equals(((string)Application.Current.FindResource("PCFresh.Converter.Cortana.OnlyIconVisualisation")), StringComparison.OrdinalIgnoreCase))
                        {
                            ((SimpleRegistryItem)item).CurrentValue = 1;
                        }
                        else if (parameter.Equals((string)Application.Current.FindResource("PCFresh.Converter.Cortana.SearchbarVisualisation"), StringComparison.OrdinalIgnoreCase))
                        {
                            ((SimpleRegistryItem)item).CurrentValue = 2;
                        }
                    }
                    // The other keys compare upper-cased strings, which uses the current culture.
                    // For example, a label equal to the "PCFresh.Converter.Restart" resource, in
                    // any case, writes 4.
                    if (((SimpleRegistryItem)item).KeyName.Equals("Start_PowerButtonAction"))
                    {
                        if (parameter.ToUpper().Equals(((string)Application.Current.FindResource("PCFresh.Converter.Shutdown")).ToUpper()))
                        {
                            ((SimpleRegistryItem)item).CurrentValue = 2;
                        }
                        else if (parameter.ToUpper().Equals(((string)Application.Current.FindResource("PCFresh.Converter.Restart")).ToUpper()))
                        {
                            ((SimpleRegistryItem)item).CurrentValue = 4;
                        }
                        else if (parameter.ToUpper().Equals(((string)Application.Current.FindResource("PCFresh.Converter.Sleep")).ToUpper()))
                        {
                            ((SimpleRegistryItem)item).CurrentValue = 16;
                        }
                        else if (parameter.ToUpper().Equals(((string)Application.Current.FindResource("PCFresh.Converter.Hibernation")).ToUpper()))
                        {
                            ((SimpleRegistryItem)item).CurrentValue = 64;
                        }
                        else
                        {
                            ((SimpleRegistryItem)item).Delete();
                        }
                    }
                    // This if starts a new chain; the TaskbarGlomLevel branch below is its else. A
                    // key can match only one name, so only one mapping applies.
                    if (((SimpleRegistryItem)item).KeyName.Equals("NoStrCmpLogical"))
                    {
                        if (parameter.ToUpper().Equals(((string)Application.Current.FindResource("PCFresh.Converter.Numerical")).ToUpper()))
                        {
                            ((SimpleRegistryItem)item).CurrentValue = 0;
                        }
                        else if (parameter.ToUpper().Equals(((string)Application.Current.FindResource("PCFresh.Converter.Alphabetical")).ToUpper()))
                        {
                            ((SimpleRegistryItem)item).CurrentValue = 1;
                        }
                    }
                    else if (((SimpleRegistryItem)item).KeyName.Equals("TaskbarGlomLevel"))
                    {
                        // The labels for GroupAlways, GroupTaskbarFull and NeverGroup write 0, 1
                        // and 2.
                        if (parameter.ToUpper().Equals(((string)Application.Current.FindResource("PCFresh.Converter.GroupAlways")).ToUpper()))
                        {
                            ((SimpleRegistryItem)item).CurrentValue = 0;
                        }
                        else if (parameter.ToUpper().Equals(((string)Application.Current.FindResource("PCFresh.Converter.GroupTaskbarFull")).ToUpper()))
                        {
                            ((SimpleRegistryItem)item).CurrentValue = 1;
                        }
                        else if (parameter.ToUpper().Equals(((string)Application.Current.FindResource("PCFresh.Converter.NeverGroup")).ToUpper()))
                        {
                            ((SimpleRegistryItem)item).CurrentValue = 2;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears the values under the current user's RecentDocs key, including every subkey, and
        /// then deletes the contents of the user's Recent folder. OpenSubKey returns null when the
        /// key is missing, and DeleteSubkeyEntries returns early in that case. Folder deletion
        /// errors are logged at Info level and do not stop the method.
        /// </summary>
        private void DeleteLastUsedDocuments(Object obj)
        {
            RegistryKey reckey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs", true);
            DeleteSubkeyEntries(reckey);

            string recentFolderDll = Environment.GetFolderPath(Environment.SpecialFolder.Recent);
            if (Directory.Exists(recentFolderDll))
            {
                try
                {
                    StaticDataManager.RecursivelyDeleteFilesOrDirectories(recentFolderDll, new List<string>());
                }
                catch (Exception e)
                {
                    AbstractApplication.Log.Info("Delete Last used Documents (AdjustmentViewModel)" + e.Message);
                }
            }
        }
        /// <summary>
        /// Depth-first: child keys are cleared before the key's own values. The keys themselves
        /// remain, with no values left in them. A value that fails to delete is logged and skipped.
        /// </summary>
        private static void DeleteSubkeyEntries(RegistryKey key)
        {
            if (key == null) return;
            foreach (string subKeyName in key.GetSubKeyNames())
                DeleteSubkeyEntries(key.OpenSubKey(subKeyName, true));
            foreach (string valueName in key.GetValueNames())
            {
                try
                {
                    key.DeleteValue(valueName);
                } catch (Exception e)
                {
                    AbstractApplication.Log.Info("Delete Subkey Entries (AdjustmentViewModel)" + e.Message);
                }
            }
        }
        /// <summary>
        /// Resets the time limit to "10" and then runs SetCheckdiskTimelimitCommand with the same
        /// registry item, so every entry receives "10".
        /// </summary>
        private void ActivateCheckdiskTimelimit(object parameter)
        {
            if (parameter != null) {
                CheckdiskTimelimitValue = 10.ToString();
                SetCheckdiskTimelimitCommand.Execute(parameter);
            }
        }
        /// <summary>
        /// Parses CheckdiskTimelimitValue and writes it to every entry. When parsing fails, nothing
        /// is written. Out-of-range values are clamped to integers: "-5" writes 0 and "300000"
        /// writes 259200. Values within range keep the original text, so "30" is written as the
        /// string "30".
        /// </summary>
        private void SetCheckdiskTimelimit(object parameter)
        {
            if (parameter != null)
            {
                MultiRegistryItem item = parameter as MultiRegistryItem;
                if (item.Entries != null && Int32.TryParse(CheckdiskTimelimitValue, out int limit))
                {
                    foreach (SimpleRegistryItem entry in item.Entries)
                    {
                        if (limit < 0)
                        {
                            entry.CurrentValue = 0;
                        } else if (limit > 259200)
                        {
                            entry.CurrentValue = 259200;
                        }
                        else
                        {
                            entry.CurrentValue = CheckdiskTimelimitValue;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Forwards a non-null parameter to ChangeRegistryKey, so the pagefile entry toggles like
        /// any other simple entry.
        /// </summary>
        private void OptimizePagefile(object parameter)
        {
            if (parameter != null)
            {
                ChangeRegistryKey(parameter);
            }
        }
        /// <summary>
        /// Clears both text fields first and then runs WelcomeMessageCommand, so the registry items
        /// receive empty strings.
        /// </summary>
        private void DisableWelcomeMessage(object parameter)
        {
            if(parameter != null)
            {
                StartMessageTopicValue = "";
                StartMessageValue = "";
                WelcomeMessageCommand.Execute(parameter);
            }
        }
        /// <summary>
        /// Copies the topic into item 0 and the message into item 1 of the entry's combined
        /// registry item.
        /// </summary>
        private void SetWelcomeMessage(object parameter)
        {
            if (parameter != null)
            {
                AdjustmentCombinedEntry entry = parameter as AdjustmentCombinedEntry;
                (entry.RegistryItem as CombinedRegistryItem).Items[0].CurrentValue = StartMessageTopicValue;
                (entry.RegistryItem as CombinedRegistryItem).Items[1].CurrentValue = StartMessageValue;
            }
        }
        /// <summary>
        /// Writes 1 into item 0 and the username, password and domain into items 1 to 3.
        /// ValidatePassword is this command's can-execute check. A null DomainValue is replaced
        /// with an empty string before it is written.
        /// </summary>
        private void SetAutologin(object parameter)
        {
            if (parameter != null)
            {
                AdjustmentCombinedEntry entry = parameter as AdjustmentCombinedEntry;
                (entry.RegistryItem as CombinedRegistryItem).Items[0].CurrentValue = 1;
                (entry.RegistryItem as CombinedRegistryItem).Items[1].CurrentValue = UsernameValue;
                (entry.RegistryItem as CombinedRegistryItem).Items[2].CurrentValue = PasswordValue;
                if (DomainValue == null) { DomainValue = ""; }
                (entry.RegistryItem as CombinedRegistryItem).Items[3].CurrentValue = DomainValue;
            }
        }
        #endregion
    }
}
