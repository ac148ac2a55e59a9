/*
 * Builds the trial-expired message from disk usage. It sums the used bytes on ready NTFS fixed and
 * removable drives, subtracts the savings in the version restriction when one exists, and formats
 * the result into a resource text. The parameterless constructor only computes the sum and leaves
 * the description unset.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using AbCommons.ViewModels;
using FusionLogic.Models;
using FileFusion.Helper;
using FileFusion.ViewModel.Converter;

namespace FileFusion.ViewModel.ViewModels
{
    public class TrialExpiredViewModel : BaseViewModel
    {
        private string _isExpiredDescription;
        public string IsExpiredDescription
        {
            get => _isExpiredDescription;
            set => SetProperty(ref _isExpiredDescription, value);
        }

        private long totalSpace = 0;

        public TrialExpiredViewModel()
        {
            init();
        }

        private void init()
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable)
                {
                    // IsReady is tested first because reading DriveFormat on a drive that is not
                    // ready throws.
                    if (drive.IsReady && drive.DriveFormat == "NTFS")
                    {
                        // Used space is total minus free, so a 500 GB drive with 200 GB free adds
                        // 300 GB.
                        totalSpace += (drive.TotalSize - drive.TotalFreeSpace);
                    }
                }
            }
        }

        public TrialExpiredViewModel(Analytics analytics)
        {
            init();
            var converter = new ByteConverter();
            var versionHelper = new VersionRestrictionHelper();
            var versionRestricition = versionHelper.getVersionRestriction();

            if (versionRestricition != null)
            {
                totalSpace -= versionRestricition.Analytics.ActualSavings;
            }
            // The converter gets true as its parameter here, where the reminder popup passes null.
            var savingsLong1 = (string)converter.Convert(totalSpace, typeof(string), true, CultureInfo.CurrentCulture);
            IsExpiredDescription = string.Format((string)Application.Current.FindResource("FileFusion.Trial.ExpiredView.UpgradeNow"), savingsLong1);
        }
    }
}
