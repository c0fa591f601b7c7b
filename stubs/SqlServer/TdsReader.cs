// Stand-in for SQL Server: reads the parts of a TDS request that the stand-in understands, and
// the parameter values of an RPC request as .NET values.
using System;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    public class TdsReader
    {
        readonly byte[] data;

        public TdsReader(byte[] data, bool allHeaders)
        {
            this.data = data;
            Position = allHeaders ? BitConverter.ToInt32(data, 0) : 0;
        }

        public int Position { get; set; }

        public bool More
        {
            get { return Position < data.Length; }
        }

        public int Byte()
        {
            return data[Position++];
        }

        public byte[] Bytes(int count)
        {
            var value = new byte[count];
            Buffer.BlockCopy(data, Position, value, 0, count);
            Position += count;
            return value;
        }

        /// <summary>Little-endian unsigned integer of the given width.</summary>
        public long Int(int width)
        {
            long value = 0;
            for (int i = 0; i < width; i++)
            {
                value |= (long)Byte() << (8 * i);
            }
            return value;
        }

        public string Unicode(int chars)
        {
            return Encoding.Unicode.GetString(Bytes(chars * 2));
        }

        /// <summary>A TYPE_INFO followed by its value, as sent for an RPC parameter.</summary>
        public object Value()
        {
            // Only the types listed below are read; any other parameter type, such as binary or
            // money, throws NotSupportedException, whereas SQL Server accepts them.
            int type = Byte();
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6D: // FLTN
                case 0x6F: // DATETIMEN
                case 0x24: // GUID
                    Byte();
                    return Fixed(type, Byte());
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    Bytes(2);
                    int scale = Byte();
                    int length = Byte();
                    if (length == 0) return DBNull.Value;
                    bool positive = Byte() == 1;
                    byte[] magnitude = new byte[16];
                    Buffer.BlockCopy(Bytes(length - 1), 0, magnitude, 0, length - 1);
                    return new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4),
                        BitConverter.ToInt32(magnitude, 8), !positive, (byte)scale);
                case 0x28: // DATEN
                    return Byte() == 0 ? (object)DBNull.Value : DateTime.MinValue.AddDays(Int(3));
                case 0x29: // TIMEN
                case 0x2A: // DATETIME2N
                    int timeScale = Byte();
                    if (Byte() == 0) return DBNull.Value;
                    var time = new TimeSpan(Int(timeScale <= 2 ? 3 : timeScale <= 4 ? 4 : 5) * (long)Math.Pow(10, 7 - timeScale));
                    return type == 0x29 ? (object)time : DateTime.MinValue.AddDays(Int(3)) + time;
                case 0xA7: // BIGVARCHAR
                case 0xAF: // BIGCHAR
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                    bool plp = Int(2) == 0xFFFF;
                    // The five collation bytes are skipped, so single-byte text is always decoded
                    // with code page 1252 whatever collation the client sent, unlike SQL Server,
                    // which uses the given collation.
                    Bytes(5);
                    byte[] text = plp ? Plp() : Short();
                    if (text == null) return DBNull.Value;
                    return (type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.GetEncoding(1252)).GetString(text);
                default:
                    throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
            }
        }

        object Fixed(int type, int length)
        {
            if (length == 0) return DBNull.Value;
            long value = type == 0x24 || type == 0x6D ? 0 : Int(length);
            switch (type)
            {
                case 0x26:
                    return length == 8 ? value : length == 4 ? (int)value : length == 2 ? (short)value : (object)(byte)value;
                case 0x68:
                    return value != 0;
                case 0x6D:
                    return length == 4 ? BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
                case 0x24:
                    return new Guid(Bytes(16));
                default:
                    var epoch = new DateTime(1900, 1, 1);
                    return length == 4
                        ? epoch.AddDays((ushort)value).AddMinutes((ushort)(value >> 16))
                        : epoch.AddDays((int)value).AddMilliseconds(Math.Round((uint)(value >> 32) * 10 / 3.0));
            }
        }

        byte[] Short()
        {
            int length = (int)Int(2);
            return length == 0xFFFF ? null : Bytes(length);
        }

        byte[] Plp()
        {
            if ((ulong)Int(8) == ulong.MaxValue) return null;
            var value = new MemoryStream();
            for (int chunk = (int)Int(4); chunk > 0; chunk = (int)Int(4))
            {
                value.Write(Bytes(chunk), 0, chunk);
            }
            return value.ToArray();
        }
    }
}
