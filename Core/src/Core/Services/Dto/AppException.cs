/*
 * Exception that carries another exception in its Exception property, plus a settable HasHandle
 * flag.
 */
using System;
using CORE.Extensions;

namespace CORE.Services.Dto
{
    public class AppException : Exception
    {
        public AppException(Exception ex)
        {
            Exception = ex;
        }

        public Exception Exception { get; }

        public bool HasHandle { get; set; }
    }
}
