/*
 * Holds descriptive data about an application: identifiers, version and build details, license
 * text, a debug flag and a dictionary of extra parameters. It has no behaviour of its own; callers
 * set the properties and read them.
 */
using System.Collections.Generic;

namespace VelroRix.Model {
    public class AbCore1AppInformation {
        public AbCore1AppInformation() {
        }

        public string AppId {
            get;
            set;
        }

        public string AppName {
            get;
            set;
        }

        public string Version {
            get;
            set;
        }

        public string Affiliate {
            get;
            set;
        }

        public string Title {
            get;
            set;
        }

        public string CompanyName {
            get;
            set;
        }

        public string Year {
            get;
            set;
        }

        public string BuildNumber {
            get;
            set;
        }

        public string BuildId {
            get;
            set;
        }

        public string License {
            get;
            set;
        }

        public string ProVersionAppender {
            get;
            set;
        }

        public bool DebugMode {
            get;
            set;
        }

        /// <summary>
        /// Readonly only fixes the reference: entries can still be added or changed, but the
        /// dictionary itself is never replaced and starts empty.
        /// </summary>
        public readonly Dictionary<string, string> AdditionalParameters = new Dictionary<string, string>();
    }
}
