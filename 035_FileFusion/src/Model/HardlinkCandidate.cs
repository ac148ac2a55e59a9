/*
 * Pairs a source file with the files listed as its link candidates.
 */
using System.Collections.Generic;
using System.IO;

namespace FileFusion.Model {

    public class HardlinkCandidate {
        public FileInfo SourceFile { get; set; }
        public List<FileInfo> Candidates { get; set; }
    }
}
