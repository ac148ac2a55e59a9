using System.Collections.Generic;
using AntiBrowserSpyLibrary.BrowserMask;
using AntiBrowserSpyLibrary.Entities;
using AntiBrowserSpyLibrary.Utils;

namespace BrowserMask.ViewModel
{
    /// <summary>
    /// The overview: each browser with its state.
    /// </summary>
    public class TabOverviewViewModel : ViewModelBase
    {
        public TabOverviewViewModel()
        {
            Browsers = BrowserStateMonitor.Instance.Browsers;
        }

        public List<BrowserEntity> Browsers { get; }
    }
}
