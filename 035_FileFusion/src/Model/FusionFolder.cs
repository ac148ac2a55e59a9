/*
 * Pairs a directory with selection and favourite flags.
 */
using System.IO;

namespace FileFusion.Model {
    public class FusionFolder {
        public DirectoryInfo Info { get; set; }
        public bool IsSelected { get; set; }
        public bool isFavourite { get; set; }
    }
}
