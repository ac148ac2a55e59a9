using System;
using System.Net;

namespace JalneLin.Exceptions
{
    ///<summary>
    ///  An http exception. Provides the HTTP status code.
    ///</summary>
    public class HttpException : Exception
    {
        #region Properties
        ///<summary>
        ///  Provides the http status code.
        ///</summary>
        public HttpStatusCode HttpStatusCode { get; set; } 
        #endregion 

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public HttpException(HttpStatusCode status) : base()
        {
            // Base constructor with no message, so only the status code tells failures apart.
            HttpStatusCode = status;
        }

        /// <summary>
        ///  Constructor.
        /// </summary>
        public HttpException(String message,HttpStatusCode status) : base(message)
        {
            // Both the message and the status code are kept.
            HttpStatusCode = status;
        }
        #endregion
    }
}
