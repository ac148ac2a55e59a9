using System;

namespace JalneLin.Exceptions
{
    /// <summary>
    /// A general connection error.
    /// </summary>
    public class ConnectionException : Exception
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConnectionException() : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConnectionException(string message) : base(message)
        {
        }

        #endregion
    }
}
