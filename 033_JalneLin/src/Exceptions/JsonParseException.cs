using System;

namespace JalneLin.Exceptions
{
    /// <summary>
    /// Exception for a json string that is not in the expected format.
    /// </summary>
    public class JsonParseException : Exception
    {
        #region Constructors

        /// <summary>
        /// Keeps the original parse error as the inner exception.
        /// </summary>
        public JsonParseException(string message, Exception innerException)
            : base(message,innerException)
        {
        }

        #endregion
    }
}
