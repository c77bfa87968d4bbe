// Stand-in for SQL Server: a TDS 7.4 server on 127.0.0.1 that speaks as much of the protocol as Mono's own
// SqlClient uses (prelogin without encryption, login, SQL batches, RPC calls) and hands statements to SqlEngine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    public class TdsServer
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly TcpListener listener;
        private readonly SqlEngine engine;

        private TdsServer(int port, SqlEngine engine)
        {
            this.engine = engine;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>Listens on 127.0.0.1 at the port, keeping the data in the SQLite file (in memory without one).</summary>
        public static TdsServer Start(int port, string databaseFile)
        {
            return new TdsServer(port, new SqlEngine(databaseFile));
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        var reply = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                        switch (type)
                        {
                            case 0x12:
                                Prelogin(reply);
                                break;
                            case 0x10:
                                Login(reply);
                                break;
                            case 0x01:
                                Batch(message, reply);
                                break;
                            case 0x03:
                                Rpc(message, reply);
                                break;
                            case 0x06:
                                // An attention is acknowledged with DONE_ATTN (0x0020); since each
                                // connection handles one message at a time, the request it would
                                // cancel has already finished.
                                Done(reply, 0xFD, 0x0020, 0);
                                break;
                            default:
                                Error(reply, "Request type " + type + " is not supported.");
                                Done(reply, 0xFD, 0x0002, 0);
                                break;
                        }
                        Send(stream, ((MemoryStream)reply.BaseStream).ToArray());
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>A request's packets joined, up to the one marked end of message; null once the client has gone.</summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            type = 0;
            var message = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                if (!ReadFully(stream, header))
                    return null;
                type = header[0];
                var payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(stream, payload))
                    return null;
                message.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, count; read < buffer.Length; read += count)
                if ((count = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }

        /// <summary>The answer in packets of type 4 (tabular result), the last one marked end of message.</summary>
        private static void Send(Stream stream, byte[] data)
        {
            // Packets are cut at 4096 bytes whatever size the client asked for, because the login
            // message is never read and no packet size is agreed.
            const int payloadSize = 4096 - 8;
            byte packetId = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(payloadSize, data.Length - offset);
                var packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + length == data.Length ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < data.Length);
        }

        private static void Prelogin(BinaryWriter reply)
        {
            // VERSION (6 bytes at offset 11), ENCRYPTION (1 byte at offset 17): not supported, so no TLS.
            reply.Write(new byte[] { 0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF });
            reply.Write(new byte[] { 0x10, 0x00, 0x00, 0x00, 0x00, 0x00, 0x02 });
        }

        private static void Login(BinaryWriter reply)
        {
            // The login's user name and password are not read: every login is answered as a
            // success, with master as the database.
            Token(reply, 0xE3, body => { body.Write((byte)1); VarChar(body, "master"); VarChar(body, "master"); });
            Token(reply, 0xE3, body => { body.Write((byte)7); body.Write((byte)Collation.Length); body.Write(Collation); body.Write((byte)0); });
            Token(reply, 0xAD, body =>
            {
                body.Write((byte)1);
                body.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                VarChar(body, "SQL Server stand-in");
                body.Write(new byte[] { 16, 0, 0, 0 });
            });
            Done(reply, 0xFD, 0, 0);
        }

        private void Batch(byte[] message, BinaryWriter reply)
        {
            int headers = BitConverter.ToInt32(message, 0);
            string sql = Encoding.Unicode.GetString(message, headers, message.Length - headers);
            var results = new List<Result>();
            // The first failing statement ends the whole batch here, while SQL Server goes on past
            // many statement-level errors.
            string error = Run(() => engine.ExecuteBatch(sql, null, results));
            Answer(reply, results, error, 0xFD);
        }

        private void Rpc(byte[] message, BinaryWriter reply)
        {
            var results = new List<Result>();
            string error = Run(() =>
            {
                var request = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
                request.ReadBytes(request.ReadInt32() - 4);
                ushort nameLength = request.ReadUInt16();
                // Of the procedure ids, only 10 (sp_executesql) is known; any other id leaves the
                // name empty, so the call fails as a procedure that can't be found, where SQL
                // Server runs sp_prepare and its other system procedures.
                string name = nameLength == 0xFFFF ? (request.ReadUInt16() == 10 ? "sp_executesql" : "") : Encoding.Unicode.GetString(request.ReadBytes(nameLength * 2));
                request.ReadUInt16();
                var parameters = new List<KeyValuePair<string, object>>();
                while (request.BaseStream.Position < request.BaseStream.Length)
                {
                    string parameter = Encoding.Unicode.GetString(request.ReadBytes(request.ReadByte() * 2));
                    // The parameter's status flags are skipped, so OUTPUT parameters never get a
                    // value back, unlike SQL Server.
                    request.ReadByte();
                    parameters.Add(new KeyValuePair<string, object>(parameter, ReadValue(request)));
                }
                // sp_executesql: the statement, its declarations, then the named parameters.
                bool statement = name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase);
                Dictionary<string, object> named = parameters.Skip(statement ? 2 : 0).ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
                if (statement)
                    engine.ExecuteBatch((string)parameters[0].Value, named, results);
                else
                    engine.ExecuteProcedure(name, named, results);
            });
            Answer(reply, results, error, 0xFF);
        }

        private static string Run(Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>The statements' results, then the error if one stopped them, then the final DONE (DONEPROC for an RPC).</summary>
        private static void Answer(BinaryWriter reply, List<Result> results, string error, byte done)
        {
            foreach (Result result in results)
            {
                if (result.Rows != null)
                    Rows(reply, result.Rows);
                Done(reply, done, 0x0011, result.Rows != null ? result.Rows.Rows.Count : result.Count);
            }
            if (error != null)
                Error(reply, error);
            if (done == 0xFF && error == null)
            {
                // The return status is always 0, whatever the procedure did; SQL Server sends the
                // procedure's RETURN value.
                reply.Write((byte)0x79);
                reply.Write(0);
            }
            Done(reply, done == 0xFF ? (byte)0xFE : done, (ushort)(error == null ? 0 : 0x0002), 0);
        }

        private static object ReadValue(BinaryReader request)
        {
            // Only INTN, BITN, NVARCHAR and VARCHAR parameters are read; dates, decimals, GUIDs
            // and binary values end in an error.
            byte type = request.ReadByte();
            if (type == 0x26 || type == 0x68)
            {
                request.ReadByte();
                byte[] value = request.ReadBytes(request.ReadByte());
                if (value.Length == 0)
                    return null;
                if (type == 0x68)
                    return value[0] != 0;
                switch (value.Length)
                {
                    case 1: return value[0];
                    case 2: return BitConverter.ToInt16(value, 0);
                    case 4: return BitConverter.ToInt32(value, 0);
                    default: return BitConverter.ToInt64(value, 0);
                }
            }
            if (type == 0xE7 || type == 0xA7)
            {
                ushort maximum = request.ReadUInt16();
                request.ReadBytes(Collation.Length);
                byte[] value;
                if (maximum == 0xFFFF)
                {
                    if (request.ReadUInt64() == ulong.MaxValue)
                        return null;
                    var chunks = new MemoryStream();
                    for (uint chunk; (chunk = request.ReadUInt32()) != 0;)
                        chunks.Write(request.ReadBytes((int)chunk), 0, (int)chunk);
                    value = chunks.ToArray();
                }
                else
                {
                    ushort length = request.ReadUInt16();
                    if (length == 0xFFFF)
                        return null;
                    value = request.ReadBytes(length);
                }
                return (type == 0xE7 ? Encoding.Unicode : Encoding.GetEncoding(1252)).GetString(value);
            }
            throw new SqlError("Parameter type 0x" + type.ToString("X2") + " is not supported.");
        }

        /// <summary>COLMETADATA, then a ROW token a row.</summary>
        private static void Rows(BinaryWriter reply, ResultSet set)
        {
            reply.Write((byte)0x81);
            reply.Write((ushort)set.Names.Length);
            for (int i = 0; i < set.Names.Length; i++)
            {
                reply.Write(0u);
                reply.Write((ushort)0x0001);
                switch (set.Types[i])
                {
                    case ColumnType.Bit: reply.Write(new byte[] { 0x68, 1 }); break;
                    case ColumnType.TinyInt: reply.Write(new byte[] { 0x26, 1 }); break;
                    case ColumnType.Int: reply.Write(new byte[] { 0x26, 4 }); break;
                    case ColumnType.BigInt: reply.Write(new byte[] { 0x26, 8 }); break;
                    default:
                        reply.Write((byte)0xE7);
                        reply.Write((ushort)0xFFFF);
                        reply.Write(Collation);
                        break;
                }
                VarChar(reply, set.Names[i]);
            }
            foreach (object[] row in set.Rows)
            {
                reply.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    object value = row[i];
                    switch (set.Types[i])
                    {
                        case ColumnType.NVarChar:
                            if (value == null)
                            {
                                reply.Write(ulong.MaxValue);
                                break;
                            }
                            byte[] text = Encoding.Unicode.GetBytes(SqlEngine.Text(value));
                            reply.Write((ulong)text.Length);
                            if (text.Length > 0)
                            {
                                reply.Write((uint)text.Length);
                                reply.Write(text);
                            }
                            reply.Write(0u);
                            break;
                        case ColumnType.Bit:
                            reply.Write((byte)(value == null ? 0 : 1));
                            if (value != null)
                                reply.Write((byte)(Convert.ToBoolean(value) ? 1 : 0));
                            break;
                        case ColumnType.TinyInt:
                            reply.Write((byte)(value == null ? 0 : 1));
                            if (value != null)
                                reply.Write(Convert.ToByte(value));
                            break;
                        case ColumnType.Int:
                            reply.Write((byte)(value == null ? 0 : 4));
                            if (value != null)
                                reply.Write(Convert.ToInt32(value));
                            break;
                        default:
                            reply.Write((byte)(value == null ? 0 : 8));
                            if (value != null)
                                reply.Write(Convert.ToInt64(value));
                            break;
                    }
                }
            }
        }

        private static void Done(BinaryWriter reply, byte token, ushort status, long count)
        {
            reply.Write(token);
            reply.Write(status);
            reply.Write((ushort)0);
            reply.Write(count);
        }

        private static void Error(BinaryWriter reply, string message)
        {
            Token(reply, 0xAA, body =>
            {
                // Every error goes out as number 50000, state 1, severity 16, where SQL Server
                // sends the number and severity of the error that occurred.
                body.Write(50000);
                body.Write((byte)1);
                body.Write((byte)16);
                body.Write((ushort)message.Length);
                body.Write(Encoding.Unicode.GetBytes(message));
                VarChar(body, "SqlServer");
                VarChar(body, "");
                body.Write(1);
            });
        }

        /// <summary>A token with a 2-byte length before its body.</summary>
        private static void Token(BinaryWriter reply, byte token, Action<BinaryWriter> write)
        {
            var body = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            write(body);
            byte[] bytes = ((MemoryStream)body.BaseStream).ToArray();
            reply.Write(token);
            reply.Write((ushort)bytes.Length);
            reply.Write(bytes);
        }

        /// <summary>B_VARCHAR: a 1-byte length in characters, then UTF-16.</summary>
        private static void VarChar(BinaryWriter writer, string text)
        {
            writer.Write((byte)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }
    }
}
