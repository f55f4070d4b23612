/*
 * Exception type carrying only a message, handed to the base Exception.
 */
using System;

namespace CORE
{
    public class LogException : Exception
    {
        public LogException(string msg) : base(msg)
        {
        }
    }
}
