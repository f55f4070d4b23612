/*
 * Carries a cover code, name and notes plus fifteen boolean c_ flags, each false until set.
 */
namespace Core.Dto
{
	public class ManualDto
	{
		public string cover_code { get; set; }
		public string name { get; set; }
		public string notes { get; set; }

		/// <summary>
		/// The flags are independent bools, so any combination, from none to all fifteen, can be
		/// set together.
		/// </summary>
		public bool c_cabriole { get; set; }
		public bool c_cabrio_light { get; set; }
		public bool c_tendi_light { get; set; }
		public bool c_galoppino { get; set; }
		public bool c_tell_one { get; set; }
		public bool c_intermedio { get; set; }
		public bool c_tarp_all { get; set; }
		public bool c_overquick { get; set; }
		public bool c_roll_wing { get; set; }
		public bool c_integro { get; set; }
		public bool c_flip_tarp { get; set; }
		public bool c_rail_tarp { get; set; }
		public bool c_scarr_lab { get; set; }
		public bool c_cover_truck { get; set; }
		public bool c_cabrio_bus { get; set; }
	}
}
