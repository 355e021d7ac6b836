/*
 * Logging contract: plain messages, warnings, errors, and error overloads carrying an exception
 * and optionally an extra object.
 */
using System;

namespace Dorvorio.Core.Logger
{
    public interface ILogger
    {
        void LogMessage(string message);
        void LogWarning(string message);
        void LogError(string message);
        void LogErrorWithException(Exception e);
        void LogErrorWithException(Exception e, object obj);
    }
}
