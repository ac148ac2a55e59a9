/*
 * Holds one shared static instance of each window and application command (close, show, minimize,
 * toggle size), so bindings can refer to the same objects everywhere.
 */
using AbDefault.ViewModel.Commands;
using WashAndGo.ViewModel.Commands;

namespace WashAndGo.Helper
{
    public static class CommandHelper
    {
        public static readonly CloseApplicationCommand CloseApplication =
            new CloseApplicationCommand();

        public static readonly ShowApplicationCommand ShowApplication =
           new ShowApplicationCommand();

        public static readonly MinimizeApplicationCommand MinimzeApplication =
           new MinimizeApplicationCommand();

        public static readonly ToggleApplicationSizeCommand ToggleApplication =
          new ToggleApplicationSizeCommand();
    }
}
