/*
 * Concrete ChuckCoreException that passes its message unchanged to the base constructor.
 */
namespace ChuckCore.ErrorHandling
{
    class DeletePreventedException : ChuckCoreException
    {
        public DeletePreventedException(string message) : base(message) { }
    }
}
