/*
 * Tracks the last frame sent to the device and what the reply handling should do next. Setting
 * Bytes clears the prior state, then sorts the frame by its first byte. A command frame is kept in
 * C_Sent, and a read frame is kept in R_Sent. Open, Close and Vibrate also set R_Sent to the
 * status read. ReadData runs a timer that sends a status read every 500 ms while connected and
 * NoFirmware is false. Any frame other than the status read pushes that timer back.
 */
using System;
using System.Threading;
using CoreBluetooth.Bluetooth;
using Core.Extensions;
using Ralrarex.Core.Extensions;

namespace CoreBluetooth.Handlers
{
	public class LastCmd
	{
		private byte[] _bytes;
		public bool need_ackok;

		private readonly BleNormal _bleNormal;

		private Timer _readDataTimer;
		private bool _readData;

		public byte[] Bytes 
		{
			get => _bytes;
			set 
			{
				Clear();
				_bytes = value;

				if (!value.Eq(Cmd.ReadStatus()))
					ResetReadDataTimer();
				
				switch (_bytes[0])
				{
					case Const.C: // 'C' we send a cmd
						C_Sent = _bytes;
						if (_bytes.Eq(Cmd.EmergencyStop())) 
							need_ackok = true;
						if (_bytes.Eq(Cmd.Close()) || _bytes.Eq(Cmd.Open()) || _bytes.Eq(Cmd.Vibrate()))
							R_Sent = Cmd.ReadStatus();
						break;
					case Const.V: //'V' we send a read
						R_Sent = _bytes;
						break;
					case Const.L: // 'L'
						break;
				}
			}
		}

		public byte[] R_Sent { get; private set; }
		public byte[] C_Sent { get; private set; }
		
		public LastCmd(BleNormal bleNormal)
		{
			_bleNormal = bleNormal;
		}

		public bool NeedsAckok()
		{
			// The flag is cleared on the first check, so only one caller sees true for each
			// emergency stop.
			if (need_ackok)
			{
				need_ackok = false;
				return true;
			}
			return false;
		}

		public void Clear()
		{
			_bytes = null;
			R_Sent = null;
			C_Sent = null;
			need_ackok = false;
		}

		public bool ShouldEndCmd()
		{
			// True when no command or a motion command was last sent. The state is cleared
			// afterwards, so a second call returns true.
			var result = C_Sent == null || C_Sent.Eq(Cmd.Open()) || C_Sent.Eq(Cmd.Close()) || C_Sent.Eq(Cmd.Vibrate());
			Clear();
			return result;
		}

		public bool ShouldRetry() => need_ackok && C_Sent != null;

		private long _busy_timestamp = -1;

		public void Busy()
		{
			if (R_Sent == null && C_Sent == null)
			{
				_busy_timestamp = DateTime.Now.ToMilliseconds();
			}
		}

		public bool IsBusy()
		{
			if (Bytes.Eq(Cmd.EmergencyStop()))
			{
				return false;
			}
			var now = DateTime.Now.ToMilliseconds();
			// Busy stamps the time only while no read or command is held, and this then reports
			// busy for 300 ms after the stamp. The initial -1 stamp never counts as busy.
			var result = (now - _busy_timestamp) < 300;
			return result;
		}

		public void ResetReadDataTimer()
		{
			_readDataTimer?.Change(500, 500);
		}

		public bool NoFirmware { get; set; }

		public bool ReadData
		{
			get => _readData;
			set
			{
				if (!value)
				{
					_readData = false;
					_readDataTimer?.Dispose();
					_readDataTimer = null;
					return;
				}

				if (_readData) 
					return;

				_readData = true;

				_readDataTimer = new Timer(async state =>
				{
					if (_bleNormal.Manager.IsConnected && !NoFirmware)
					{
						await _bleNormal.Send_CReadWrite(Cmd.ReadStatus());
					}
				}, null, 500, 500);
			}
		}
	}
}
