/*
 * Carries old_pin, pin and pin_confirmation; ChangePinRequestDto declares no members.
 */
namespace Core.Dto
{
	// ReSharper disable InconsistentNaming
	public class ChangePinDto
	{
		public string old_pin { get; set; }
		public string pin { get; set; }
		public string pin_confirmation { get; set; }
	}

	public class ChangePinRequestDto
	{
	}
}
