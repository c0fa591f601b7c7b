// Stand-in for SQL Server: a small TDS listener that answers System.Data.SqlClient and hands each
// stored procedure call on to MariaDB. Usage: SqlServerStandIn.exe <port> <MariaDB connection string>
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                var session = new Session(listener.AcceptTcpClient(), args[1]);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }
}
