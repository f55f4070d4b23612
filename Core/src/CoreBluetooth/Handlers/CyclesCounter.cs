/*
 * Rebuilds two 24-bit counters, opens and closes, from single bytes that arrive one address at a
 * time. Handle stores each byte by its address and returns true once all six are present. SendNext
 * is true when the three open bytes are in but no close byte is yet. Reset clears all six for a
 * new read.
 */
namespace CoreBluetooth.Handlers
{
	public class CyclesCounter
	{
		private int? open_low;
		private int? open_mid;
		private int? open_high;
		private int? close_low;
		private int? close_mid;
		private int? close_high;

		/// <summary>
		/// Bytes are combined low first: low 5, mid 2, high 1 gives 5 + 512 + 65536 = 66053, and
		/// any missing byte yields 0.
		/// </summary>
		public int OpenActions => (open_low != null && open_mid != null && open_high != null) ? open_low.Value + open_mid.Value * 256 + open_high.Value * 256 * 256 : 0;
		public int CloseActions => (close_low != null && close_mid != null && close_high != null) ? close_low.Value + close_mid.Value * 256 + close_high.Value * 256 * 256 : 0;

		private bool IsValid() => open_low != null && open_mid != null && open_high != null && close_low != null && close_mid != null && close_high != null;

		public bool SendNext() => open_low != null && open_mid != null && open_high != null && close_low == null && close_mid == null && close_high == null;
		
		public void Reset()
		{
			open_low = null;
			open_mid = null;
			open_high = null;
			close_low = null;
			close_mid = null;
			close_high = null;
		}

		public bool Handle(byte adr, byte b)
		{
			switch (adr)
			{
				case Cmd.TP.ACT1_TotalAll.OPEN.Low: open_low = b; break;
				case Cmd.TP.ACT1_TotalAll.OPEN.Mid: open_mid = b; break;
				case Cmd.TP.ACT1_TotalAll.OPEN.High: open_high = b; break;
				case Cmd.TP.ACT1_TotalAll.CLOSE.Low: close_low = b; break;
				case Cmd.TP.ACT1_TotalAll.CLOSE.Mid: close_mid = b; break;
				case Cmd.TP.ACT1_TotalAll.CLOSE.High: close_high = b; break;
			}
			return IsValid();
		}
	}
}
