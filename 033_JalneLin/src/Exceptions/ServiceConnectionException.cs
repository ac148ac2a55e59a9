using System;

namespace JalneLin.Exceptions
{
    /// <summary>
    /// Exception for a webservice that returns an http error.
    /// </summary>
    public class ServiceConnectionException : Exception
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ServiceConnectionException() : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ServiceConnectionException(string message) : base(message)
        {
        }

        #endregion
    }
}
