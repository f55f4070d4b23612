/*
 * Generic reply envelope: a list of data items, a status code where 0 means success, and error
 * text that is used when the status is anything else.
 */
using System;
using System.Collections.Generic;

namespace CORE.Services.Dto
{
    public class ResponseDto<T>
    {
        public IList<T> data { get; set; }
        public int status_code { get; set; }
        public string error { get; set; }
        public IList<string> errors { get; set; }

        public bool IsValid => status_code == 0;

        /// <summary>
        /// Built anew on each read, and null for a valid reply.
        /// </summary>
        public AppException AppException => !IsValid ? new AppException(new Exception(ErrorOrGeneralError)) : null;

        /// <summary>
        /// Prefers error, then joins errors with a space after each (a and b give a b with a
        /// trailing space), and falls back to TAlert.Error when neither holds anything.
        /// </summary>
        public string ErrorOrGeneralError
        {
            get
            {
                if (IsValid)
                    return "";

                if (!string.IsNullOrEmpty(error))
                    return error;

                string allErrors = "";
                if (errors == null || errors.Count == 0)
                    return TAlert.Error;

                foreach (var message in errors)
                    allErrors += message + " ";

                return string.IsNullOrEmpty(allErrors) ? TAlert.Error : allErrors;
            }
        }
    }
}
