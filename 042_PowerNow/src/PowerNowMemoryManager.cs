/*
 * Declares a class with no state whose constructor does nothing.
 */
namespace PowerNow
{
    class PowerNowMemoryManager
    {
        public PowerNowMemoryManager()
        {

        }
    }
}
