/*
 * Thrown by each PostNow when LinkUrl is empty or whitespace.
 */
using System;

namespace RenvaZa.Utils.Exceptions
{
    internal class EmptyUrlException : Exception
    {
        public EmptyUrlException()
            : base("ShareUrl is empty")
        {
               
        }
    }
}
