using System;
using System.Windows.Threading;
using AbCommons.ViewModels;
using Talteto.Radio.Commons.Models;

namespace Talteto.Radio.Gui.ViewModels
{
    public class GenreViewModel : BaseViewModel
    {
        public GenreViewModel(Genre genre, Dispatcher dispatcher, string cachePath)
        {
            Genre = genre;
        }

        public Genre Genre { get; }

        public Guid Id => Genre.Id;

        public string Name => Genre.Name;
    }
}
