/*
 * Wraps a DriveInfo with a selection flag, a German usage label and a display name.
 */
using FileFusion.ViewModel.Converter;
using System;
using System.IO;

namespace FileFusion.Model {

    public class FusionDrive {
        private ByteConverter converter;

        public FusionDrive() {
            this.converter = new ByteConverter();
        }

        public DriveInfo Drive { get; set; }
        public string AllocationInformation {
            get {
                // Long division truncates before the conversion to double: with 33 of 100 GB free,
                // 3300/100 = 33, so the label shows 67%.
                double percentUsed = 100 - ((100 * Drive.TotalFreeSpace) / Drive.TotalSize);
                return "Auslastung: " + percentUsed + "%";
            }
        }
        public bool IsSelected { get; set; }

        public override string ToString() {
            // Reading drive properties such as VolumeLabel can throw, for example on a drive that
            // is not ready, and the default type text is then shown.
            try {
                return Drive.Name + " " + Drive.VolumeLabel;
            }
            catch (Exception) {
                return base.ToString();
            }
        }
    }
}
