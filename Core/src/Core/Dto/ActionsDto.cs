/*
 * Same action record as ActionToSendDto but without cover_name.
 */
namespace Core.Dto
{
	// ReSharper disable InconsistentNaming
	public class ActionsDto
	{
		public string code { get; set; }
		public string name_number { get; set; }
		public int action { get; set; }
		public int date { get; set; }
	}
}
