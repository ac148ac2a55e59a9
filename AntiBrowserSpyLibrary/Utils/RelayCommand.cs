using System;

namespace AntiBrowserSpyLibrary.Utils
{
    /// <summary>
    /// A command that runs the given action.
    /// </summary>
    public class RelayCommand : AbCommons.Commands.RelayCommand
    {
        public RelayCommand(Action<object> execute) : base(execute)
        {
        }
    }
}
