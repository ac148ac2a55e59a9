// Stand-in for the elevated admin service: runs each command at once in this process, with the user's own rights.
using AbAdminService.AdminCommands;

namespace AbAdminService
{
    public static class AdminHelper
    {
        public static void ExecuteCommand(AdminCommand command)
        {
            command.Execute();
        }
    }
}
