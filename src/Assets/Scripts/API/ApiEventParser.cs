/*
 * Reads typed values in sequence from an event's payload through one reader whose position
 * advances with every call. Read decodes single values. Parse fills a new object through a
 * callback that reads its fields in turn, and the array methods repeat either of these for a
 * counted sequence or until the data ends. Running out of data or a failed decode yields a default
 * value instead of an exception.
 */
using System;
using System.IO;
using System.Linq;

namespace Assets.Scripts.API
{
    public class ApiEventParser
    {
        private BinaryReader br;
        public ApiEventParser(ApiEvent e)
        {
            this.Event = e;
            // Starts at byte 0 of Packet. An event from FromPacket holds only the payload there,
            // while one built by ParseData starts with the 3 header bytes.
            this.br = new BinaryReader(new MemoryStream(e.Packet));
        }

        public ApiEvent Event { get; private set; }

        public bool HasMoreData
        {
            get
            {
                return br.BaseStream.Position < br.BaseStream.Length;
            }
        }

        public TimeSpan ReadSeconds(TimeSpan defaultValue = default(TimeSpan))
        {
            if (!HasMoreData) return defaultValue;

            return ApiEvent.ReadSeconds(br);
        }

        public TimeSpan ReadMilliseconds(TimeSpan defaultValue = default(TimeSpan))
        {
            if (!HasMoreData) return defaultValue;

            return ApiEvent.ReadMilliseconds(br);
        }

        /// <summary>
        /// A non-enum type outside the list returns defaultValue without consuming bytes. An
        /// exception, such as from a truncated value, is caught and returns defaultValue, but the
        /// bytes already read stay consumed.
        /// </summary>
        public T Read<T>(T defaultValue = default(T))
        {
            if (!HasMoreData) return defaultValue;

            var validTypes = new System.Type[]
            {
                typeof(sbyte),
                typeof(bool),
                typeof(byte),
                typeof(short),
                typeof(int),
                typeof(long),
                typeof(string),
                typeof(DateTime),
                typeof(TimeSpan),
            };

            var type = typeof(T);
            try
            {
                if (type.IsEnum)
                {
                    // The enum is read as its underlying integer, and the boxed integer is then
                    // unboxed to the enum type.
                    return (T)ApiEvent.Read(br, Enum.GetUnderlyingType(type));
                }

                if (validTypes.Contains(type))
                {
                    return (T)ApiEvent.Read(br, type);
                }

                return defaultValue;
            }
            catch { return defaultValue; }
        }

        /// <summary>
        /// The count is one byte, so at most 255 elements. If data runs out or an element comes
        /// back null, the result is an empty array and the elements already read are dropped.
        /// </summary>
        public T[] ReadArray<T>()
        {
            var defaultArray = new T[] { };
            if (!HasMoreData) return defaultArray;

            var arraySize = this.Read<byte>(0);

            var data = new System.Collections.Generic.List<T>();
            for (int i = 0; i < arraySize; i++)
            {
                if (!HasMoreData) return defaultArray;
                var d = this.Read(default(T));
                if (d == null) return defaultArray;
                data.Add(d);
            }

            return data.ToArray();
        }

        /// <summary>
        /// Reads until the payload ends or a null comes back. A value-type result never compares
        /// equal to null, so for value types only the end of data stops the loop.
        /// </summary>
        public T[] ReadContinuousArray<T>()
        {
            var data = new System.Collections.Generic.List<T>();
            while (HasMoreData)
            {
                var i = this.Read(default(T));
                if (i == null) break;
                data.Add(i);
            }

            return data.ToArray();
        }

        /// <summary>
        /// The callback fills obj, typically by reading through this parser. Any exception inside
        /// it discards the partial object and returns defaultValue.
        /// </summary>
        public T Parse<T>(Action<T> parser, T defaultValue = default(T)) where T : new()
        {
            if (!HasMoreData) return defaultValue;

            try
            {
                var obj = new T();
                parser(obj);
                return obj;
            }
            catch { return defaultValue; }
        }

        public T[] ParseArray<T>(Action<T> parser, bool fixedLength = true) where T : new()
        {
            return fixedLength ? this.ParseFixedLengthArray<T>(parser) : this.ParseContinuousArray<T>(parser);
        }

        public T[] ParseFixedLengthArray<T>(Action<T> parser) where T : new()
        {
            return this.ParseFixedLengthArray<byte,T>(parser);
        }

        /// <summary>
        /// U is the type of the count prefix: with short, the count takes 2 bytes and allows up to
        /// 32767 elements.
        /// </summary>
        public T[] ParseFixedLengthArray<U, T>(Action<T> parser) where T : new()
        {
            var defaultArray = new T[] { };
            if (!HasMoreData) return defaultArray;

            var arraySize = Convert.ToInt32(this.Read<U>(default(U)));

            var data = new System.Collections.Generic.List<T>();
            for (int i = 0; i < arraySize; i++)
            {
                if (!HasMoreData) return defaultArray;
                var d = this.Parse<T>(parser);
                if (d == null) return defaultArray;
                data.Add(d);
            }

            return data.ToArray();
        }

        /// <summary>
        /// Stops at the end of the payload, or when Parse returns null, which for a reference T
        /// happens when the callback throws.
        /// </summary>
        public T[] ParseContinuousArray<T>(Action<T> parser) where T : new()
        {
            var data = new System.Collections.Generic.List<T>();
            while (HasMoreData)
            {
                var i = this.Parse<T>(parser);
                if (i == null) break;
                data.Add(i);
            }

            return data.ToArray();
        }
    }
}
