using System;
using System.Collections.Generic;

namespace VelneRa.Interfaces
{
    /// <summary>
    /// Implementers expose a pass/fail flag, a string message list and a parameterless validation
    /// call.
    /// </summary>
    public interface IEntryValidation
    {

        bool IsValid { get; }

        List<String> ValidationMessage { get; }

        void validateEntry();
    }
}
