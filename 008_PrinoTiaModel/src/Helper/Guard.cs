using AbCommons.Models;
using System;

namespace PrinoTia.Helper
{
    /// <summary>
    /// Argument checks shared by the registration classes.
    /// </summary>
    public static class Guard
    {
        public static void ThrowIfNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void ThrowIfNullOrWhitespace(string value, string name)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value must not be empty.", name);
            }
        }

        /// <summary>
        /// The registration reads the program's id, version and features.
        /// </summary>
        public static void ValidateAppInformation(AppInformation appInformation)
        {
            ThrowIfNull(appInformation, nameof(appInformation));
            ThrowIfNull(appInformation.Features, nameof(appInformation.Features));
        }
    }
}
