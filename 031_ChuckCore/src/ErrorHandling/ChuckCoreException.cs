/*
 * Base exception type whose protected constructor lets only derived exception types create
 * instances.
 */
using System;

namespace ChuckCore.ErrorHandling
{
    class ChuckCoreException : Exception
    {
        protected ChuckCoreException(string message) : base(message) { }
    }
}
