// Stand-in for SQL Server, which is not on these machines and no registry serves: a small TDS 7.4
// server on 127.0.0.1 that lets the utility's System.Data.SqlClient code log in (the Kerberos
// token is taken as it is, not checked), run batches in transactions and get SQL Server's error
// 2714 for creating an object that already exists. Each database keeps only the names of its
// tables, procedures, functions and views, in memory, while the stand-in runs; any other SQL
// succeeds without being run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    internal static class Program
    {
        internal static readonly Dictionary<string, HashSet<string>> Databases = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>
    /// One client connection: its database and, inside a transaction, the database's names as
    /// the transaction sees them and the batches it ran.
    /// </summary>
    internal class Session
    {
        private const int PacketSize = 4096;
        private static readonly Regex ObjectStatement = new Regex(@"\b(create|drop)\s+(table|procedure|function|view)\s+([^\s(;]+)", RegexOptions.IgnoreCase);
        private static readonly byte[] NoValue = BVarByte(new byte[0]);
        private static long lastTransactionId;

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private string database;
        private HashSet<string> transactionNames;
        private List<string> transactionBatches;
        private byte[] transactionDescriptor;

        public Session(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    switch (type)
                    {
                        case 18: SendPreLogin(); break;
                        case 16: Login(message); break;
                        case 14: TransactionRequest(message); break;
                        case 1: SqlBatch(message); break;
                        default: Send(Done(0)); break;
                    }
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>Reads packets up to the one with the end-of-message bit; null at end of stream.</summary>
        private byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadExactly(header))
                {
                    return null;
                }
                type = header[0];
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(body))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
            }
            while ((header[1] & 1) == 0);
            return message.ToArray();
        }

        private bool ReadExactly(byte[] buffer)
        {
            for (int read = 0, count; read < buffer.Length; read += count)
            {
                if ((count = stream.Read(buffer, read, buffer.Length - read)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Sends a reply (packet type 4) in packets of at most PacketSize bytes.</summary>
        private void Send(params byte[][] tokens)
        {
            byte[] payload = tokens.SelectMany(token => token).ToArray();
            byte packetId = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, payload.Length - offset);
                bool last = offset + length == payload.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 4;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Array.Copy(payload, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < payload.Length);
        }

        private void SendPreLogin()
        {
            // Options VERSION, ENCRYPTION and MARS (token, offset, length), the terminator, then
            // their data: version 11.0, encryption not supported (so no TLS) and MARS off.
            Send(new byte[] { 0, 0, 16, 0, 6, 1, 0, 22, 0, 1, 4, 0, 23, 0, 1, 0xFF, 11, 0, 0, 0, 0, 0, 2, 0 });
        }

        private void Login(byte[] login)
        {
            database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
            lock (Program.Databases)
            {
                if (!Program.Databases.ContainsKey(database))
                {
                    Program.Databases.Add(database, new HashSet<string>());
                }
            }
            byte[] serverName = BVarChar("SQL Server stand-in");
            byte[] loginAck = Concat(new byte[] { 1, 0x74, 0, 0, 4 }, serverName, new byte[] { 11, 0, 0, 0 });
            Send(Token(0xAD, loginAck),
                 EnvChange(1, BVarChar(database), BVarChar("master")),
                 EnvChange(7, BVarByte(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }), NoValue),
                 EnvChange(4, BVarChar(PacketSize.ToString()), BVarChar(PacketSize.ToString())),
                 Done(0));
        }

        /// <summary>Begin (5), commit (7) and rollback (8), after ALL_HEADERS.</summary>
        private void TransactionRequest(byte[] request)
        {
            switch (BitConverter.ToUInt16(request, AllHeadersLength(request)))
            {
                case 5:
                    transactionDescriptor = BitConverter.GetBytes(Interlocked.Increment(ref lastTransactionId));
                    lock (Program.Databases)
                    {
                        transactionNames = new HashSet<string>(Program.Databases[database]);
                    }
                    transactionBatches = new List<string>();
                    Send(EnvChange(8, BVarByte(transactionDescriptor), NoValue), Done(0));
                    return;
                case 7:
                    lock (Program.Databases)
                    {
                        Program.Databases[database] = transactionNames;
                    }
                    EndTransaction("committed", 9);
                    return;
                case 8:
                    EndTransaction("rolled back", 10);
                    return;
                default:
                    Send(Done(0));
                    return;
            }
        }

        private void EndTransaction(string outcome, byte envChangeType)
        {
            transactionBatches.ForEach(batch => Print(outcome, batch));
            byte[] descriptor = transactionDescriptor;
            transactionNames = null;
            transactionBatches = null;
            Send(EnvChange(envChangeType, NoValue, BVarByte(descriptor)), Done(0));
        }

        /// <summary>
        /// Applies the batch's creates and drops in order; a create of a name the database holds
        /// fails as SQL Server does. Outside a transaction the batch is committed at once.
        /// </summary>
        private void SqlBatch(byte[] message)
        {
            int textStart = AllHeadersLength(message);
            string batch = Encoding.Unicode.GetString(message, textStart, message.Length - textStart);
            if (transactionNames != null)
            {
                transactionBatches.Add(batch);
                Send(Apply(batch, transactionNames));
                return;
            }
            lock (Program.Databases)
            {
                byte[] reply = Apply(batch, Program.Databases[database]);
                Print(reply[0] == 0xAA ? "failed" : "committed", batch);
                Send(reply);
            }
        }

        private byte[] Apply(string batch, HashSet<string> names)
        {
            foreach (Match statement in ObjectStatement.Matches(batch))
            {
                string name = Regex.Replace(statement.Groups[3].Value.ToLowerInvariant(), @"^\[?dbo\]?\.|\[|\]", "");
                if (name.StartsWith("#"))
                {
                    continue;
                }
                if (statement.Groups[1].Value.ToLowerInvariant() == "drop")
                {
                    names.Remove(name);
                }
                else if (!names.Add(name))
                {
                    int line = batch.Take(statement.Index).Count(c => c == '\n') + 1;
                    return Concat(Error(2714, $"There is already an object named '{name}' in the database.", line), Done(2));
                }
            }
            return Done(0);
        }

        private void Print(string outcome, string batch)
        {
            Console.WriteLine($"[{database}] {outcome}: {Regex.Replace(batch.Trim(), @"\s+", " ")}");
        }

        private static int AllHeadersLength(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        private static byte[] Error(int number, string text, int line)
        {
            byte[] message = Encoding.Unicode.GetBytes(text);
            return Token(0xAA, Concat(BitConverter.GetBytes(number), new byte[] { 1, 16 },
                BitConverter.GetBytes((ushort)text.Length), message,
                BVarChar("localhost"), BVarChar(""), BitConverter.GetBytes(line)));
        }

        private static byte[] EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            return Token(0xE3, Concat(new[] { type }, newValue, oldValue));
        }

        /// <summary>DONE: status (0 final, 2 error), current command and a row count of 0.</summary>
        private static byte[] Done(ushort status)
        {
            return Concat(new byte[] { 0xFD }, BitConverter.GetBytes(status), new byte[10]);
        }

        private static byte[] Token(byte type, byte[] data)
        {
            return Concat(new[] { type }, BitConverter.GetBytes((ushort)data.Length), data);
        }

        private static byte[] BVarChar(string text)
        {
            return Concat(new[] { (byte)text.Length }, Encoding.Unicode.GetBytes(text));
        }

        private static byte[] BVarByte(byte[] data)
        {
            return Concat(new[] { (byte)data.Length }, data);
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(part => part).ToArray();
        }
    }
}
