/*
 * Builds and checks framed byte packets for a command protocol. Every public builder except
 * WriteData nests a command packet from BuildCommandPacket inside a frame from
 * BuildFramingCmdOrDataPacket. WriteData frames raw bytes directly. Each frame carries a start
 * byte, a type, a two-byte length and a CRC-16 over the header and payload. CheckCRC16 verifies a
 * received frame by removing its CRC bytes and recomputing with the same CRC16 routine, so
 * building and checking must keep the same byte layout.
 */
using System;
using System.Collections.Generic;

namespace CoreBluetooth.Handlers
{	
    public static class Packet
    {
        public const byte StartByte = 0x5A;

        /// <summary>
        /// These fixed four-byte parameters are reused by every address-based builder. AddRange
        /// copies their contents into each packet, so the packets do not share these arrays.
        /// </summary>
        private static byte[] StartAddress = new byte[] { 0x00, 0x20, 0, 0 };
        private static byte[] ByteCount    = new byte[] { 0x00, 0xe0, 0, 0 };
        
        private static byte[] empty4 = new byte[] { 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// Ack and Ping are bare two-byte frames made of the start byte plus the framing type, with
        /// no length or CRC. They never pass through BuildFramingCmdOrDataPacket.
        /// </summary>
        public  static byte[] Ack    = new byte[] { 0x5A, 0xa1 };
        public  static byte[] Ping   = new byte[] { 0x5A, 0xa6 };

        public static class CommandTag
        {
            public const byte FlashEraseAll = 0x01;
            public const byte FlashEraseRegion = 0x02;
            public const byte ReadMemory = 0x03;
            public const byte WriteMemory = 0x04;
            public const byte FillMemory = 0x05;
            public const byte FlashSecurityDisable = 0x06;
            public const byte GetProperty = 0x07;
            public const byte Execute = 0x09;
            public const byte FlashReadResource = 0x10;
            public const byte Call = 0x0a;
            public const byte Reset = 0x0b;
            public const byte SetProperty = 0x0c;
            public const byte FlashEraseAllUnsecure = 0x0d;
            public const byte FlashProgramOnce = 0x0e;
            public const byte FlashReadOnce = 0x0f;
            public const byte ConfigureQuadSPI = 0x11;
            public const byte ReliableUpdate = 0x12;
        }

        /// <summary>
        /// FramingPacketType is always the second byte of a frame. Some ResponseTag values coincide
        /// with it (0xa7 and 0xa3), so a byte's meaning depends on where it sits in the packet.
        /// </summary>
        public static class FramingPacketType
        {
            public const byte Ack = 0xa1;
            public const byte Nak = 0xa2;
            public const byte AckAbort = 0xa3;
            public const byte Command = 0xa4;
            public const byte Data = 0xa5;
            public const byte Ping = 0xa6;
            public const byte PingResponse = 0xa7;
        }

        public static class ResponseTag
        {
            public const byte GenericResponse = 0xa0;
            public const byte GetPropertyResponse = 0xa7;
            public const byte ReadMemoryResponse = 0xa3;
            public const byte FlashReadOnceResponse = 0xaf;
            public const byte FlashReadResourceResponse = 0xb0;
        }

        public static class Status
        {
            public const int Success = 0;
            public const int MemoryRangeInvalid = 10200;
            public const int FlashAlignmentError = 101;
            public const int FlashAddressError = 102;
            public const int FlashAccessError = 103;
            public const int FlashProtectionViolation = 104;
            public const int FlashCommandFailure = 105;
        }

        /// <summary>
        /// Little-endian: ToNumber(0x34, 0x12) is 0x1234, which is 4660.
        /// </summary>
        public static int ToNumber(this byte b1, byte b2)
        {
            return b1 + (256 * (b2));
        }

        /// <summary>
        /// Four-byte little-endian form, e.g. 0x01, 0x00, 0x01, 0x00 gives 1 + 65536 = 65537. With
        /// b4 at 0x80 or higher the sum exceeds int's range and, in the default unchecked context,
        /// comes out negative.
        /// </summary>
        public static int ToNumber(this byte b1, byte b2, byte b3, byte b4)
        {
            return b1 + (256 * (b2)) + (256 * 256 * (b3)) + (256 * 256 * 256 * (b4));
        }

        public static byte[] ToParam(int nr)
        {
            // BitConverter follows machine byte order, which is little-endian on Android targets
            // and matches ToNumber.
            return BitConverter.GetBytes(nr);
        }


        /// <summary>
        /// The command payload is a 4-byte header plus two 4-byte parameters, 12 bytes. The length
        /// parameter is ToParam(4), i.e. 04 00 00 00. The finished frame is 6 + 12 = 18 bytes.
        /// </summary>
        public static byte[] ReadMemory()
        {
            return BuildFramingCmdOrDataPacket(
                FramingPacketType.Command,
                BuildCommandPacket(
                    CommandTag.ReadMemory,
                    0,
                    param_count: 2,
                    param1: Packet.StartAddress,
                    param2: ToParam(0x4)));
        }

        /// <summary>
        /// Both parameters are fixed fields, so this always requests the same range, whatever count
        /// is later passed to WriteMemory.
        /// </summary>
        public static byte[] FlashEraseRegion()
        {
            return BuildFramingCmdOrDataPacket(
                FramingPacketType.Command,
                BuildCommandPacket(
                    CommandTag.FlashEraseRegion,
                    0,
                    param_count: 2,
                    param1: StartAddress,
                    param2: ByteCount));
        }

        /// <summary>
        /// count becomes the second parameter as four bytes, e.g. 1024 gives 00 04 00 00.
        /// </summary>
        public static byte[] WriteMemory(int count)
        {
            return BuildFramingCmdOrDataPacket(
                FramingPacketType.Command,
                BuildCommandPacket(
                    CommandTag.WriteMemory,
                    0,
                    param_count: 2,
                    param1: StartAddress,
                    param2: ToParam(count)));
        }

        /// <summary>
        /// The data is framed as-is with type Data and gets no tag, flags or parameter header.
        /// </summary>
        public static byte[] WriteData(byte[] data)
        {
            return BuildFramingCmdOrDataPacket(
                FramingPacketType.Data,
                data);
        }

        /// <summary>
        /// With no parameters and param_count 0, the command payload is just the 4 header bytes, so
        /// the frame is 10 bytes.
        /// </summary>
        public static byte[] Reset()
        {
            return BuildFramingCmdOrDataPacket(
                FramingPacketType.Command,
                BuildCommandPacket(
                    CommandTag.Reset,
                    0));
        }


        /// <summary>
        /// Defaults match the framing layout built below, with the CRC at offsets 4 and 5. The
        /// higher index is removed first so the lower one is still valid.
        /// </summary>
        public static bool CheckCRC16(this byte[] bytes, int crc1 = 4, int crc2 = 5)
        {
            // With the default offsets, an array shorter than six bytes throws here.
            var checkCrcNumber = ToNumber(bytes[crc1], bytes[crc2]);


            // Work on a copy so the caller's array is untouched. Dropping the two CRC bytes leaves
            // exactly the header and payload sequence the builder fed to CRC16.
            var copy = new List<byte>(bytes);
            copy.RemoveAt(crc2);
            copy.RemoveAt(crc1);

            var crc = CRC16(copy);
            // The stored CRC is read low byte first, matching the order
            // BuildFramingCmdOrDataPacket inserts it.
            return checkCrcNumber == crc;
        }

        /// <summary>
        /// CRC-16 with polynomial 0x1021, initial value 0, MSB first and no final XOR.
        /// </summary>
        private static ushort CRC16(List<byte> src)
        {
	        ushort crc = 0;

	        for (int j=0; j<src.Count; j++)
	        {
                // Each byte is XORed into the high 8 bits, then shifted out bit by bit; whenever
                // the top bit was set before a shift, the polynomial is XORed in. For the single
                // byte 0x01: crc starts as 0x0100, seven shifts give 0x8000, and the eighth shifts
                // that bit out and XORs, giving 0x1021.
                crc = (ushort)(crc ^ (src[j] << 8));
		        for (int i=0; i<8; ++i)
		        { 
                    // The cast back to ushort drops the bit shifted past bit 15, which keeps the
                    // register at 16 bits.
                    ushort temp = (ushort)(crc << 1); 
                    if ((crc & 0x8000) != 0) 
                        temp = (ushort)(temp ^ 0x1021);
                    crc = temp;
                    }

	        }

	        return crc;
	        
        }
        

        private static byte[] BuildFramingCmdOrDataPacket(byte packetType, byte[] cmdOrData)
        {
            // Two-byte little-endian length, e.g. 300 bytes gives 0x2C and 0x01. Payloads over
            // 65535 bytes wrap.
            var count0 = (byte)(cmdOrData.Length % 256);
            var count1 = (byte)(cmdOrData.Length / 256);

            var data = new List<byte>();
            data.Add(Packet.StartByte);
            data.Add(packetType);
            data.Add(count0);
            data.Add(count1);
            data.AddRange(cmdOrData);
            // The CRC covers the header and payload before the CRC bytes are inserted, which is
            // the same set of bytes CheckCRC16 rebuilds.
            var crc = CRC16(data);

			// Frame layout: start byte, type, length low, length high, CRC low, CRC high, then the
			// payload.
			data.Insert(4,(byte)(crc % 256));
            // crc is a ushort, so crc/256 is already below 256 and the modulo leaves it unchanged.
            // Inserting at 4 after 4 pushes the payload to start at offset 6.
            data.Insert(5,(byte)((crc/256) % 256));

            return data.ToArray();
        }

        private static byte[] BuildCommandPacket(byte tag, 
                                                 byte flags, 
                                                 byte rsvd = 0, 
                                                 byte param_count = 0, 
                                                 byte[] param1 = null, 
                                                 byte[] param2 = null, 
                                                 byte[] param3 = null, 
                                                 byte[] param4 = null, 
                                                 byte[] param5 = null, 
                                                 byte[] param6 = null, 
                                                 byte[] param7 = null)
        {
            // Layout: tag, flags, reserved, count, then each non-null parameter in order.
            // param_count is not checked against the parameters given.
            var list = new List<byte>();
            list.Add(tag);
            list.Add(flags);
            list.Add(rsvd);
            list.Add(param_count);
            // Null parameters are simply skipped, so the order of the non-null ones is what lands
            // on the wire.
            if (param1 != null) list.AddRange(param1);
            if (param2 != null) list.AddRange(param2);
            if (param3 != null) list.AddRange(param3);
            if (param4 != null) list.AddRange(param4);
            if (param5 != null) list.AddRange(param5);
            if (param6 != null) list.AddRange(param6);
            if (param7 != null) list.AddRange(param7);
            return list.ToArray();
        }
    }
}
