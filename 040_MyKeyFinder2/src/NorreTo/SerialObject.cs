/*
 * Holds one found serial entry: the serial text, its name, registry paths, extra key/value details
 * and a few display flags. The properties are plain get/set with no change notification. ToString
 * joins the non-empty parts into multi-line text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
using AbCommons.Commands;

namespace NorreTo
{
    public class SerialObject
    {
        private ICommand _copyToClipboard;
        private bool isChecked;
        private string serial;
        private string serialName;
        private string registryPath;
        private string completeRegistryPath;
        private Dictionary<string, string> additionalInformation;

        public SerialObject()
        {

        }

        /// <summary>
        /// Sets IsChecked to false explicitly. CompleteRegistryPath and the three bool flags keep
        /// their defaults.
        /// </summary>
        public SerialObject(string serial, string serialName, string registryPath, Dictionary<string, string> additionalInformation)
        {
            Serial = serial;
            SerialName = serialName;
            RegistryPath = registryPath;
            AdditionalInformation = additionalInformation;
            IsChecked = false;
        }

        public ICommand CopyToClipboard
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards. Its can-execute check always returns true.
                return _copyToClipboard ??
                       (_copyToClipboard = new RelayCommand(o => { Debugger.Break(); }, o => true));
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; }
        }

        public string Serial
        {
            get { return serial; }
            set { serial = value; }
        }

        public string SerialName
        {
            get { return serialName; }
            set { serialName = value; }
        }

        public string RegistryPath
        {
            get { return registryPath; }
            set { registryPath = value; }
        }

        /// <summary>
        /// Neither constructor sets this, so it stays null until assigned, and ToString then leaves
        /// it out.
        /// </summary>
        public string CompleteRegistryPath
        {
            get { return completeRegistryPath; }
            set { completeRegistryPath = value; }
        }

        public Dictionary<string, string> AdditionalInformation
        {
            get { return additionalInformation; }
            set { additionalInformation = value; }
        }


        public bool NameFound { get; set; }

        public bool WmiNameFound { get; set; }

        public bool ShowOffice2013Hint { get; set; }

        /// <summary>
        /// Example: Serial "ABC", empty SerialName, no complete path and {"Edition":"Pro"} give
        /// "Serial: ABC", newline, "Edition : Pro", newline. An empty object returns "".
        /// </summary>
        public override string ToString()
        {
            string all = "";
            if (!string.IsNullOrEmpty(this.serial))
                all += "Serial: " + this.serial + Environment.NewLine;

            if (!string.IsNullOrEmpty(this.serialName))
                all += "SerialName: " + this.serialName + Environment.NewLine;

            if (!string.IsNullOrEmpty(this.completeRegistryPath))
                all += "registryDrive: " + this.completeRegistryPath + Environment.NewLine;

            // A null or empty dictionary adds nothing; entries appear in the dictionary's
            // enumeration order.
            if (this.additionalInformation != null && this.additionalInformation.Count > 0)
            {
                foreach (KeyValuePair<string, string> keyValuePair in this.additionalInformation)
                    all += keyValuePair.Key + " : " + keyValuePair.Value + Environment.NewLine;
            }
            return all;
        }
    }
}
