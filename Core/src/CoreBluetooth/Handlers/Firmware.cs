/*
 * Collects a firmware version whose three parts each arrive as one byte at their own address and
 * are kept as decimal strings. Handle returns true once all three are set, and Version then joins
 * them as major.minor.release, for example 1.4.12.
 */
using System;

namespace CoreBluetooth.Handlers
{
	public class Firmware
	{
		private string major;
		private string minor;
		private string release;

		public string Version => $"{major}.{minor}.{release}";

		public void Reset()
		{
			major = null;
			minor = null;
			release = null;
		}

		private bool IsValid() => !string.IsNullOrEmpty(major) && !string.IsNullOrEmpty(minor) && !string.IsNullOrEmpty(release);

		public bool Handle(byte adr, byte b)
		{
			switch (adr)
			{
				case Cmd.TP.FWR.major: 
					major = $"{b}";
					break; //0F
				case Cmd.TP.FWR.minor: 
					minor = $"{b}"; 
					break; //0E
				case Cmd.TP.FWR.release: 
					release = $"{b}"; 
					break; //0D
			}
			return IsValid();
		}
	}
}
