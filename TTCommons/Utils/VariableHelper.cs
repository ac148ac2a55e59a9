using System.Security.Principal;

namespace TTCommons.Utils
{
    public static class VariableHelper
    {
        /// <summary>
        /// The security identifier of the user running the program (the name of the user's key under HKEY_USERS).
        /// </summary>
        public static string UserSid => WindowsIdentity.GetCurrent().User?.Value;
    }
}
