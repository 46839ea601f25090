/*
 * Builds and reads a binary event packet made of a 2-byte big-endian length, a 1-byte event type,
 * and then a payload. The constructor hands its data to ParseData, which serializes the payload
 * through the ToStream overloads and stores header plus payload in Packet. ToStream(object) walks
 * arrays and public properties by reflection and passes each value to ToStream(object, Type),
 * which picks the typed writer. Every multi-byte integer is written most significant byte first.
 * FromPacket splits a received buffer back into header and payload, and the Read helpers decode
 * the same encodings for ApiEventParser.
 */
using System.IO;
using System;
using System.Text;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Assets.Scripts.Common.Extensions;

namespace Assets.Scripts.API
{
    public class ApiEvent
    {
        /// <summary>
        /// Size of the header: the two length bytes plus the type byte.
        /// </summary>
        public const int HEADER_LENGTH = 3;

        public ApiEvent()
        {

        }

        public ApiEvent(ApiEventTypes type, short index = 0, object[] data = null)
        {
            this.Type = type;
            this.Index = index;
            this.Data = data;
            this.ParseData(data);
        }

        public ApiEventTypes Type { get; set; }
        public short Length { get; set; }
        /// <summary>
        /// Length counts the type byte and the payload but not its own two bytes, so adding 2 gives
        /// the whole packet size; a 4-byte payload gives Length 5 and TotalLength 7.
        /// </summary>
        public short TotalLength
        {
            get
            {
                return (short)(this.Length + 2);
            }
        }
        public short Index { get; set; }
        public byte[] Packet { get; set; }
        public object[] Data { get; set; }

        /// <summary>
        /// Called from the constructor. A null argument yields an empty payload, so Length is 1 and
        /// Packet holds only the 3 header bytes.
        /// </summary>
        public void ParseData(object obj)
        {
			var packetData = this.GetPacketData (obj);
			// HEADER_LENGTH - 2 is the single type byte, so Length = payload bytes + 1.
			this.Length = (short)(packetData.Length + HEADER_LENGTH - 2);

            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    ApiEvent.ToStream(bw, this.Length);
                    ApiEvent.ToStream(bw, (byte)this.Type);
					bw.Write (packetData);
                    this.Packet = ms.ToArray();
                }
            }
        }

		/// <summary>
		/// Serializes the payload alone into its own buffer so its size is known before the length
		/// header is written.
		/// </summary>
		private byte[] GetPacketData(object obj)
		{
			using (var ms = new MemoryStream ()) {
				using (var bw = new BinaryWriter (ms)) {
					ApiEvent.ToStream (bw, obj);
					return ms.ToArray ();
				}
			}
		}

        internal static void ToStream(BinaryWriter bw, bool value)
        {
            bw.Write((byte)(value ? 1 : 0));
        }

        internal static void ToStream(BinaryWriter bw, byte value)
        {
            bw.Write(value);
        }

        internal static void ToStream(BinaryWriter bw, sbyte value)
        {
            bw.Write(value);
        }

        /// <summary>
        /// BinaryWriter would write a short little-endian, so the bytes are split by hand to put
        /// the high byte first: 0x0102 becomes 01 02. ReadInt16 reverses this.
        /// </summary>
        internal static void ToStream(BinaryWriter bw, short value)
        {
            byte b1 = (byte)((value >> 8) & 0xFF);
            byte b2 = (byte)((value >> 0) & 0xFF);

            bw.Write(b1);
            bw.Write(b2);
        }

        /// <summary>
        /// Same big-endian layout over four bytes: 258 becomes 00 00 01 02.
        /// </summary>
        internal static void ToStream(BinaryWriter bw, int value)
        {
            byte b1 = (byte)((value >> 24) & 0xFF);
            byte b2 = (byte)((value >> 16) & 0xFF);
            byte b3 = (byte)((value >> 8) & 0xFF);
            byte b4 = (byte)((value >> 0) & 0xFF);

            bw.Write(b1);
            bw.Write(b2);
            bw.Write(b3);
            bw.Write(b4);
        }

        /// <summary>
        /// Eight bytes, high byte first, matching ReadInt64.
        /// </summary>
        internal static void ToStream(BinaryWriter bw, long value)
        {
            byte b1 = (byte)((value >> 56) & 0xFF);
            byte b2 = (byte)((value >> 48) & 0xFF);
            byte b3 = (byte)((value >> 40) & 0xFF);
            byte b4 = (byte)((value >> 32) & 0xFF);
            byte b5 = (byte)((value >> 24) & 0xFF);
            byte b6 = (byte)((value >> 16) & 0xFF);
            byte b7 = (byte)((value >> 8) & 0xFF);
            byte b8 = (byte)((value >> 0) & 0xFF);

            bw.Write(b1);
            bw.Write(b2);
            bw.Write(b3);
            bw.Write(b4);
            bw.Write(b5);
            bw.Write(b6);
            bw.Write(b7);
            bw.Write(b8);
        }

        /// <summary>
        /// A 2-byte big-endian count comes first, then the raw bytes; strings use the same
        /// prefix-then-bytes layout.
        /// </summary>
        internal static void ToStream(BinaryWriter bw, byte[] values)
        {
            ApiEvent.ToStream(bw, (short)values.Length);
            bw.Write(values);
            return;
        }

        /// <summary>
        /// The prefix is the UTF-8 byte count, not the character count, so "é" writes 00 02
        /// followed by two bytes.
        /// </summary>
        internal static void ToStream(BinaryWriter bw, string value)
        {
            byte[] v = ApiEvent.StringToBytes(value);
            ApiEvent.ToStream(bw, (short)v.Length);
            bw.Write(v);
        }

        /// <summary>
        /// Encoded through the ToUnixTime extension; ReadDateTime reads 8 bytes back and converts
        /// them with FromUnixTime.
        /// </summary>
        internal static void ToStream(BinaryWriter bw, DateTime value)
        {
            ApiEvent.ToStream(bw, value.ToUnixTime());
        }

        /// <summary>
        /// Only whole seconds survive, as a 4-byte int. The cast truncates, so 90.7 seconds is
        /// written as 90.
        /// </summary>
        internal static void ToStream(BinaryWriter bw, System.TimeSpan value)
        {
            ApiEvent.ToStream(bw, (int)value.TotalSeconds);
        }

        internal static byte[] StringToBytes(string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }

        /// <summary>
        /// Null writes nothing. An object[] is forwarded to the array overload. Any other object is
        /// flattened into its public properties, each written by its declared type, so nested
        /// objects are inlined with no framing.
        /// </summary>
        internal static void ToStream(BinaryWriter bw, object obj)
        {
            if (obj == null)
                return;

			if (obj is object[]) {
				ApiEvent.ToStream (bw, (object[])obj);
				return;
			}

			// GetProperties has no guaranteed order, so sorting by metadata token gives a
			// repeatable order that the reading side must follow field by field.
			var properties = obj.GetType ().GetProperties ().OrderBy (m => m.MetadataToken);
			foreach (var p in properties) {
				object val = p.GetGetMethod ().Invoke (obj, null);
				// A null property leaves no bytes at all, so the next property's bytes take its
				// place in the stream.
				if (val == null)
					continue;

				ApiEvent.ToStream (bw, val, p.PropertyType);
			}
        }

        /// <summary>
        /// Elements are written back to back with no count. Null elements are skipped, and each
        /// element is dispatched on its runtime type.
        /// </summary>
        public static void ToStream(BinaryWriter bw, object[] data)
        {
            foreach (var d in data)
            {
                if (d == null)
                    continue;

                ApiEvent.ToStream(bw, d, d.GetType());
            }
        }

        /// <summary>
        /// Picks the writer for the given type. An enum is written as its underlying integer type,
        /// so an int-based enum takes 4 bytes. Types not listed fall through to the reflective
        /// property walk.
        /// </summary>
        internal static void ToStream(BinaryWriter bw, object value, Type type)
        {
            if (type.IsEnum)
            {
                ApiEvent.ToStream(bw, value, Enum.GetUnderlyingType(type));
                return;
            }
            else if (type == typeof(bool))
            {
                ApiEvent.ToStream(bw, (bool)value);
                return;
            }
            else if (type == typeof(sbyte))
            {
                ApiEvent.ToStream(bw, (sbyte)value);
                return;
            }
            else if (type == typeof(byte))
            {
                ApiEvent.ToStream(bw, (byte)value);
                return;
            }
            else if (type == typeof(short))
            {
                ApiEvent.ToStream(bw, (short)value);
                return;
            }
            else if (type == typeof(int))
            {
                ApiEvent.ToStream(bw, (int)value);
                return;
            }
            else if (type == typeof(long))
            {
                ApiEvent.ToStream(bw, (long)value);
                return;
            }
            else if (type == typeof(byte[]))
            {
                ApiEvent.ToStream(bw, (byte[])value);
                return;
            }
            else if (type == typeof(string))
            {
                ApiEvent.ToStream(bw, (string)value);
                return;
            }
            else if (type == typeof(DateTime))
            {
                ApiEvent.ToStream(bw, (DateTime)value);
                return;
            }
            else if (type == typeof(System.TimeSpan))
            {
                ApiEvent.ToStream(bw, (System.TimeSpan)value);
                return;
            }
            else
            {
                ApiEvent.ToStream(bw, value);
                return;
            }
        }

        /// <summary>
        /// Returns null when the buffer from offset holds fewer than 3 bytes, or less than the
        /// whole packet that the header announces.
        /// </summary>
        public static ApiEvent FromPacket(byte[] data, int offset = 0)
        {
            if (data.Length - offset < HEADER_LENGTH)
            {
                return null;
            }

            using (MemoryStream ms = new MemoryStream(data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    ms.Seek(offset, SeekOrigin.Begin);
                    var length = ApiEvent.ReadInt16(br);
                    var type = (ApiEventTypes)ApiEvent.ReadByte(br);

                    // Example: header 00 05 07 needs 5 + 2 = 7 bytes from offset; with only 6
                    // available the call returns null.
                    if (data.Length - offset < length + 2)
                    {
                        return null;
                    }

                    // Length - 1 leaves out the type byte already read, so Packet here holds only
                    // the payload, which ApiEventParser reads from position 0. Index and Data stay
                    // unset.
                    var p = br.ReadBytes(length - 1);
                    return new ApiEvent
                    {
                        Type = type,
                        Length = length,
                        Packet = p
                    };
                }
            }
        }

        internal static bool ReadBool(BinaryReader br)
        {
            // Only the byte 1 reads as true; 0 and any other value read as false.
            return (br.ReadByte() == 0x01);
        }

        internal static byte ReadByte(BinaryReader br)
        {
            return br.ReadByte();
        }

        /// <summary>
        /// Big-endian, the inverse of ToStream(short). With fewer than 2 bytes left, ReadBytes
        /// returns a shorter array and the indexing throws.
        /// </summary>
        internal static short ReadInt16(BinaryReader br)
        {
            byte[] data = br.ReadBytes(2);
            return (short)(((data[0] & 0xff) << 8) | ((data[1] & 0xff) << 0));
        }

        internal static int ReadInt32(BinaryReader br)
        {
            byte[] data = br.ReadBytes(4);
            return ((data[0] & 0xff) << 24) | ((data[1] & 0xff) << 16) | ((data[2] & 0xff) << 8) | ((data[3] & 0xff) << 0);
        }

        internal static Int64 ReadInt64(BinaryReader br)
        {
            byte[] bytes = br.ReadBytes(8);
            // Each byte is widened to Int64 before shifting, because an int shift count is masked
            // to 5 bits and a shift of 32 or more would wrap.
            return (((Int64)bytes[0]) << 56) | (((Int64)bytes[1]) << 48) | (((Int64)bytes[2]) << 40) | (((Int64)bytes[3]) << 32) | (((Int64)bytes[4]) << 24) | (((Int64)bytes[5]) << 16) | (((Int64)bytes[6]) << 8) | (Int64)(bytes[7]);
        }

        internal static string ReadString(BinaryReader br)
        {
            var length = ApiEvent.ReadInt16(br);
            byte[] v = br.ReadBytes(length);

            return Encoding.UTF8.GetString(v, 0, v.Length);
        }

        internal static DateTime ReadDateTime(BinaryReader br)
        {
            long unixtimestamp = ApiEvent.ReadInt64(br);
            return unixtimestamp.FromUnixTime();
        }

        internal static TimeSpan ReadSeconds(BinaryReader br)
        {
            var totalseconds = ReadInt32(br);
            return TimeSpan.FromSeconds(totalseconds);
        }

        /// <summary>
        /// Reads an 8-byte count of milliseconds, unlike the 4-byte seconds form that
        /// ToStream(TimeSpan) writes.
        /// </summary>
        internal static TimeSpan ReadMilliseconds(BinaryReader br)
        {
            long totalmilliseconds = ReadInt64(br);
            return TimeSpan.FromMilliseconds(totalmilliseconds);
        }

        /// <summary>
        /// Decodes one value of a supported type. TimeSpan is read as seconds, and sbyte as a raw
        /// byte reinterpreted, so 0xFF gives -1. Any other type returns null and reads nothing.
        /// </summary>
        internal static object Read(BinaryReader br, Type type)
        {
            if (type == typeof(sbyte))
            {
                return (sbyte)ApiEvent.ReadByte(br);
            }
            else if (type == typeof(bool))
            {
                return ApiEvent.ReadBool(br);
            }
            else if (type == typeof(byte))
            {
                return ApiEvent.ReadByte(br);
            }
            else if (type == typeof(short))
            {
                return ApiEvent.ReadInt16(br);
            }
            else if (type == typeof(int))
            {
                return ApiEvent.ReadInt32(br);
            }
            else if (type == typeof(long))
            {
                return ApiEvent.ReadInt64(br);
            }
            else if (type == typeof(string))
            {
                return ApiEvent.ReadString(br);
            }
            else if (type == typeof(DateTime))
            {
                return ApiEvent.ReadDateTime(br);
            }
            else if (type == typeof(TimeSpan))
            {
                return ApiEvent.ReadSeconds(br);
            }
            else
            {
                return null;
            }
        }
    }
}
