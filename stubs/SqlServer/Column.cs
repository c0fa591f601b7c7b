// Stand-in for SQL Server: one result column, sent back with the TDS type that fits the type
// MariaDB reports for it (integer, bit, float, decimal, date and time, else Unicode text).
using System;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn
{
    public class Column
    {
        readonly int type;
        readonly int size;
        readonly int scale;

        /// <summary>
        /// Types follow the reported .NET type only: every decimal is described with precision 38,
        /// dates other than DATE as datetime2 of scale 7, and any unmatched type as nvarchar(max).
        /// SQL Server reports each column's declared type, precision and length.
        /// </summary>
        public Column(Type clr, string mariaDbType, int scale)
        {
            this.scale = scale;
            if (clr == typeof(bool)) { type = 0x68; size = 1; }
            else if (clr == typeof(long) || clr == typeof(ulong) || clr == typeof(uint)) { type = 0x26; size = 8; }
            else if (clr == typeof(int) || clr == typeof(short) || clr == typeof(ushort) || clr == typeof(byte) || clr == typeof(sbyte)) { type = 0x26; size = 4; }
            else if (clr == typeof(double) || clr == typeof(float)) { type = 0x6D; size = 8; }
            else if (clr == typeof(decimal)) { type = 0x6A; size = 17; }
            else if (clr == typeof(DateTime)) { type = mariaDbType == "DATE" ? 0x28 : 0x2A; }
            else if (clr == typeof(TimeSpan)) { type = 0x29; }
            else { type = 0xE7; }
        }

        public void WriteType(TdsWriter writer)
        {
            writer.Byte(type);
            switch (type)
            {
                case 0x6A:
                    writer.Bytes(new byte[] { 17, 38, (byte)scale });
                    break;
                case 0x29:
                case 0x2A:
                    writer.Byte(7);
                    break;
                case 0xE7:
                    writer.Int(0xFFFF, 2);
                    writer.Bytes(TdsWriter.Collation);
                    break;
                case 0x28:
                    break;
                default:
                    writer.Byte(size);
                    break;
            }
        }

        public void WriteValue(TdsWriter writer, object value)
        {
            if (value is DBNull)
            {
                if (type == 0xE7) writer.Int(-1, 8);
                else writer.Byte(0);
                return;
            }
            switch (type)
            {
                case 0x68:
                case 0x26:
                    writer.Byte(size);
                    writer.Int(Convert.ToInt64(value), size);
                    break;
                case 0x6D:
                    writer.Byte(8);
                    writer.Bytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                    break;
                case 0x6A:
                    decimal number = Math.Round((decimal)value, scale);
                    int[] bits = decimal.GetBits(number);
                    for (int s = (bits[3] >> 16) & 0xFF; s < scale; s++)
                    {
                        bits = decimal.GetBits(new decimal(bits[0], bits[1], bits[2], false, 0) * 10);
                    }
                    writer.Byte(17);
                    writer.Byte(number < 0 ? 0 : 1);
                    for (int i = 0; i < 3; i++) writer.Int(bits[i], 4);
                    writer.Int(0, 4);
                    break;
                case 0x28:
                    writer.Byte(3);
                    writer.Int(((DateTime)value - DateTime.MinValue).Days, 3);
                    break;
                case 0x29:
                    writer.Byte(5);
                    writer.Int(((TimeSpan)value).Ticks, 5);
                    break;
                case 0x2A:
                    var moment = (DateTime)value;
                    writer.Byte(8);
                    writer.Int(moment.TimeOfDay.Ticks, 5);
                    writer.Int((moment.Date - DateTime.MinValue).Days, 3);
                    break;
                default:
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    writer.Int(text.Length, 8);
                    if (text.Length > 0)
                    {
                        writer.Int(text.Length, 4);
                        writer.Bytes(text);
                    }
                    writer.Int(0, 4);
                    break;
            }
        }
    }
}
