/*
 * Response envelope: status_code 0 means success, and any other value turns errors into a message
 * and an AppException. ResponseDto<T> adds a typed data payload.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Screens;

namespace Core.Dto
{
	public class ResponseDto
	{
		// ReSharper disable once InconsistentNaming
		public int status_code { get; set; }

		// ReSharper disable once InconsistentNaming
		public IList<string> errors { get; set; }

		public bool IsValid => status_code == 0;

		public AppException AppException =>
			IsValid ? null : new AppException(new System.Exception(ErrorOrGeneralError));

		public string ErrorOrGeneralError
		{
			get
			{
				if (IsValid)
				{
					return "";
				}

				var message = "";
				if (errors == null || errors.Count == 0)
				{
					// A non-zero status with no error text falls back to the general error
					// message.
					return TGeneral.GeneralError;
				}

				// Each error is followed by a space, so ["a","b"] yields "a b " with a trailing
				// space.
				return errors.Aggregate(message, (current, next) => current + next + " ");
			}
		}
	}

	public class ResponseDto<T> : ResponseDto
	{
		public T data { get; set; }
	}
}
