/*
 * Holds one shared instance each of four window commands (close, show, minimize, toggle size),
 * created on first use of the class, so every caller references the same objects.
 */
namespace GreetingCardMaker.Helper
{
    using AbDefault.ViewModel.Commands;
    using GreetingCardMaker.ViewModel.Commands;

    public static class CommandHelper
    {
        public static readonly CloseApplicationCommand CloseApplication = new CloseApplicationCommand();
        public static readonly ShowApplicationCommand ShowApplication = new ShowApplicationCommand();
        public static readonly MinimizeApplicationCommand MinimzeApplication = new MinimizeApplicationCommand();
        public static readonly ToggleApplicationSizeCommand ToggleApplication = new ToggleApplicationSizeCommand();

    }
}
