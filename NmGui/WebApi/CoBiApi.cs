// Stand-in for the client of the CoBi registration web service, a sign-in service not to be had here: it finds no registration.
namespace NmGui.WebApi
{
    public static class CoBiApi
    {
        /// <summary>
        /// Whether this installation is registered with the CoBi service; never, here.
        /// </summary>
        public static bool GetCoBiRegistration()
        {
            return false;
        }
    }
}
