using System;
using System.Collections.Generic;
using AbCommons.ViewModels;
using FusionLogic.Models;

namespace FusionLogic.Hardlink_Reversion.Models
{
    /// <summary>
    /// The backup of one replacement run: when it ran, what it merged and what it saved, and how far
    /// undoing it has come.
    /// </summary>
    public class ReversionContainer : BaseViewModel
    {
        public DateTime Date { get; set; }

        public List<ReversionEntry> Entries { get; set; } = new List<ReversionEntry>();

        public Analytics Analytics { get; set; }

        private int _reversionProgress;
        public int ReversionProgress { get { return _reversionProgress; } set { SetProperty(ref _reversionProgress, value); } }

        private bool _isUndoing;
        public bool IsUndoing { get { return _isUndoing; } set { SetProperty(ref _isUndoing, value); } }

        private bool _isRestored;
        public bool IsRestored { get { return _isRestored; } set { SetProperty(ref _isRestored, value); } }

        /// <summary>
        /// The file the container is kept in; not written into it.
        /// </summary>
        internal string FilePath { get; set; }
    }
}
