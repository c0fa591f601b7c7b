// Stand-in for SQL Server: one client connection, with its own MariaDB session. Answers PRELOGIN,
// LOGIN7, RPC calls of stored procedures by name (run on MariaDB as CALL with bound parameters),
// Transaction Manager begin/commit/rollback and ATTENTION.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Sockets;
using System.Text;
using MySql.Data.MySqlClient;

namespace SqlServerStandIn
{
    public class Session
    {
        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly MySqlConnection connection;
        long transaction;

        public Session(TcpClient client, string mariaDb)
        {
            this.client = client;
            stream = client.GetStream();
            connection = new MySqlConnection(mariaDb);
        }

        public void Run()
        {
            try
            {
                int type, status;
                byte[] message;
                while ((message = ReadMessage(out type, out status)) != null)
                {
                    var response = new TdsWriter();
                    if ((status & 0x08) != 0)
                    {
                        // RESETCONNECTION: a pooled connection handed to a new caller, which
                        // drops any transaction the last caller left open.
                        Execute("ROLLBACK");
                        response.EnvChange(18, new byte[0], new byte[0], false);
                    }
                    // Only the request kinds in this switch are served; a plain SQL batch or any
                    // other kind gets error 40000, while SQL Server runs batches as well.
                    switch (type)
                    {
                        case 0x12: PreLogin(response); break;
                        case 0x10: Login(response); break;
                        case 0x03: Procedure(message, response); break;
                        case 0x0E: Transaction(message, response); break;
                        case 0x06: response.Done(0xFD, 0x0020, 0, 0); break;
                        default:
                            response.Error(40000, "Solicitud TDS no soportada: 0x" + type.ToString("X2"), string.Empty);
                            response.Done(0xFD, 0x0002, 0, 0);
                            break;
                    }
                    Send(response.ToArray());
                }
            }
            catch (IOException)
            {
                // The client closed its connection.
            }
            finally
            {
                connection.Dispose();
                client.Close();
            }
        }

        byte[] ReadMessage(out int type, out int status)
        {
            var body = new MemoryStream();
            var header = new byte[8];
            type = status = 0;
            do
            {
                if (!ReadExactly(header)) return null;
                type = header[0];
                status |= header[1];
                var payload = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadExactly(payload)) return null;
                body.Write(payload, 0, payload.Length);
            } while ((header[1] & 0x01) == 0);
            return body.ToArray();
        }

        bool ReadExactly(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
            }
            return true;
        }

        void Send(byte[] data)
        {
            const int size = 4096;
            int offset = 0, id = 1;
            do
            {
                int chunk = Math.Min(size - 8, data.Length - offset);
                var packet = new byte[chunk + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + chunk == data.Length ? 1 : 0);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = (byte)id++;
                Buffer.BlockCopy(data, offset, packet, 8, chunk);
                stream.Write(packet, 0, packet.Length);
                offset += chunk;
            } while (offset < data.Length);
        }

        void PreLogin(TdsWriter response)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, MARS (off), then their data.
            response.Bytes(new byte[] {
                0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00 });
        }

        /// <summary>
        /// The LOGIN7 message itself is never read, so the user, password and database the client
        /// sends are ignored and the MariaDB connection string given at start decides everything,
        /// unlike SQL Server, which authenticates each login.
        /// </summary>
        void Login(TdsWriter response)
        {
            try
            {
                connection.Open();
            }
            catch (MySqlException e)
            {
                response.Error(18456, e.Message, string.Empty);
                response.Done(0xFD, 0x0002, 0, 0);
                return;
            }
            response.EnvChange(1, Encoding.Unicode.GetBytes(connection.Database), Encoding.Unicode.GetBytes("master"), true);
            response.EnvChange(7, TdsWriter.Collation, new byte[0], false);
            response.EnvChange(4, Encoding.Unicode.GetBytes("4096"), Encoding.Unicode.GetBytes("4096"), true);
            response.LoginAck("SQL Server stand-in");
            response.Done(0xFD, 0, 0, 0);
        }

        void Transaction(byte[] message, TdsWriter response)
        {
            var request = new TdsReader(message, true);
            int kind = (int)request.Int(2);
            byte[] none = new byte[0], current = BitConverter.GetBytes(transaction);
            // Only begin, commit and rollback are handled, and the descriptor handed back is just
            // this session's counter.
            switch (kind)
            {
                case 5:
                    Execute("START TRANSACTION");
                    response.EnvChange(8, BitConverter.GetBytes(++transaction), none, false);
                    break;
                case 7:
                    Execute("COMMIT");
                    response.EnvChange(9, none, current, false);
                    break;
                case 8:
                    Execute("ROLLBACK");
                    response.EnvChange(10, none, current, false);
                    break;
                default:
                    response.Error(40000, "Solicitud de transacción no soportada: " + kind, string.Empty);
                    response.Done(0xFD, 0x0002, 0, 0);
                    return;
            }
            response.Done(0xFD, 0, 0, 0);
        }

        void Execute(string sql)
        {
            using (var command = new MySqlCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }

        void Procedure(byte[] message, TdsWriter response)
        {
            var request = new TdsReader(message, true);
            int length = (int)request.Int(2);
            string name = length == 0xFFFF ? "#" + request.Int(2) : request.Unicode(length);
            name = name.Substring(name.LastIndexOf('.') + 1).Trim('[', ']');
            request.Int(2);
            var marks = new List<string>();
            using (var command = new MySqlCommand(string.Empty, connection))
            {
                // Parameter names are read and dropped and the status byte skipped, so values bind
                // to CALL by position in the order sent and no output values come back; SQL Server
                // matches named parameters and returns output ones.
                while (request.More)
                {
                    request.Unicode(request.Byte());
                    request.Byte();
                    command.Parameters.Add(new MySqlParameter { Value = request.Value() });
                    marks.Add("?");
                }
                command.CommandText = "CALL `" + name.Replace("`", "``") + "`(" + string.Join(", ", marks) + ")";
                try
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0)
                            {
                                ResultSet(reader, response);
                            }
                        } while (reader.NextResult());
                    }
                    response.Done(0xFE, 0, 0xE0, 0);
                }
                catch (MySqlException e)
                {
                    response.Error(e.Number, e.Message, name);
                    response.Done(0xFE, 0x0002, 0xE0, 0);
                }
            }
        }

        static void ResultSet(MySqlDataReader reader, TdsWriter response)
        {
            DataTable schema = reader.GetSchemaTable();
            var columns = new Column[reader.FieldCount];
            response.Byte(0x81);
            response.Int(columns.Length, 2);
            for (int i = 0; i < columns.Length; i++)
            {
                object scale = schema.Rows[i]["NumericScale"];
                columns[i] = new Column(reader.GetFieldType(i), reader.GetDataTypeName(i), scale is DBNull ? 0 : Convert.ToInt32(scale));
                response.Int(0, 4);
                response.Int(0x0001, 2);
                columns[i].WriteType(response);
                response.BVarChar(reader.GetName(i));
            }
            long rows = 0;
            for (; reader.Read(); rows++)
            {
                response.Byte(0xD1);
                for (int i = 0; i < columns.Length; i++)
                {
                    columns[i].WriteValue(response, reader.GetValue(i));
                }
            }
            response.Done(0xFF, 0x0011, 0xC1, rows);
        }
    }
}
