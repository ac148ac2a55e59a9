using System;

namespace JalneLin.Exceptions
{
    ///<summary>
    ///  Exception for errors while executing the ffmpeg tool.
    ///</summary>
    public class FfmpegException : Exception
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public FfmpegException()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FfmpegException(string message)
            : base(message)
        {
        }

        #endregion
    }
}
