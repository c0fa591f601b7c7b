// Stand-in for SQL Server: writes the TDS tokens that the stand-in answers with.
using System;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    public class TdsWriter
    {
        // SQL_Latin1_General_CP1_CI_AS
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        readonly MemoryStream buffer = new MemoryStream();

        public byte[] ToArray()
        {
            return buffer.ToArray();
        }

        public void Byte(int value)
        {
            buffer.WriteByte((byte)value);
        }

        public void Bytes(byte[] value)
        {
            buffer.Write(value, 0, value.Length);
        }

        /// <summary>Little-endian integer of the given width.</summary>
        public void Int(long value, int width)
        {
            for (int i = 0; i < width; i++)
            {
                Byte((int)(value >> (8 * i)));
            }
        }

        public void BVarChar(string value)
        {
            Byte(value.Length);
            Bytes(Encoding.Unicode.GetBytes(value));
        }

        public void EnvChange(int type, byte[] newValue, byte[] oldValue, bool text)
        {
            Byte(0xE3);
            Int(3 + newValue.Length + oldValue.Length, 2);
            Byte(type);
            Byte(text ? newValue.Length / 2 : newValue.Length);
            Bytes(newValue);
            Byte(text ? oldValue.Length / 2 : oldValue.Length);
            Bytes(oldValue);
        }

        public void LoginAck(string program)
        {
            Byte(0xAD);
            Int(10 + program.Length * 2, 2);
            Byte(1);
            Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(program);
            Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        }

        /// <summary>
        /// Unlike a real server, which reports its own values, every error token written here
        /// carries state 1, class 16, an empty server name and line number 1.
        /// </summary>
        public void Error(int number, string message, string procedure)
        {
            Byte(0xAA);
            Int(14 + 2 * (message.Length + procedure.Length), 2);
            Int(number, 4);
            Byte(1);
            Byte(16);
            Int(message.Length, 2);
            Bytes(Encoding.Unicode.GetBytes(message));
            BVarChar(string.Empty);
            BVarChar(procedure);
            Int(1, 4);
        }

        /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF).</summary>
        public void Done(int token, int status, int command, long rows)
        {
            Byte(token);
            Int(status, 2);
            Int(command, 2);
            Int(rows, 8);
        }
    }
}
