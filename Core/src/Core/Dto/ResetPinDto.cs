/*
 * ResetPinDto carries only an email; ResetPinRequestDto declares no members.
 */
namespace Core.Dto
{
	// ReSharper disable InconsistentNaming
	public class ResetPinDto
	{
		public string email { get; set; }
	}

	public class ResetPinRequestDto
	{
	}
}
