// Part of the SQL Server stand-in: the TDS protocol, as much of it as System.Data.SqlClient uses
// for PRELOGIN (no encryption), LOGIN7 (no password check), SQL batches, stored-procedure calls
// and parameterised text commands (sp_executesql).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public class TdsServer
    {
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

        readonly Engine engine;

        public TdsServer(string schemaPath)
        {
            engine = new Engine(schemaPath);
        }

        /// <summary>Listens on 127.0.0.1 (port 0 takes a free one); returns the port.</summary>
        public int Start(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        void Serve(TcpClient client)
        {
            // A login that names no database lands in "master", which here is one more copy of the
            // schema's tables, not SQL Server's system database.
            string database = "master";
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte[] request = ReadMessage(stream, out byte type);
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
                        switch (type)
                        {
                            case 0x12:
                                // VERSION 15.0.2000, ENCRYPTION 2: not supported.
                                w.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 2 });
                                break;
                            case 0x10:
                                string name = Encoding.Unicode.GetString(request, BitConverter.ToUInt16(request, 68), 2 * BitConverter.ToUInt16(request, 70));
                                database = name.Length > 0 ? name : database;
                                LoginAck(w);
                                break;
                            case 0x01:
                                int headers = BitConverter.ToInt32(request, 0);
                                Run(w, database, false, null, Encoding.Unicode.GetString(request, headers, request.Length - headers),
                                    new List<KeyValuePair<string, object>>());
                                break;
                            case 0x03:
                                Rpc(w, database, request);
                                break;
                            case 0x06:
                                Done(w, 0xFD, DoneAttention, 0, 0);
                                break;
                        }
                        Send(stream, reply.ToArray());
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>Reads packets up to the end of the message and returns their data.</summary>
        static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                stream.ReadExactly(header);
                type = header[0];
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(data);
                message.Write(data);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        static void Send(Stream stream, byte[] reply)
        {
            const int packetData = 4096 - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(packetData, reply.Length - offset);
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + length == reply.Length ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = packetId++;
                Array.Copy(reply, offset, packet, 8, length);
                stream.Write(packet);
                offset += length;
            } while (offset < reply.Length);
        }

        static void LoginAck(BinaryWriter w)
        {
            w.Write((byte)0xE3); // ENVCHANGE 7: SQL collation
            w.Write((ushort)8);
            w.Write((byte)7);
            w.Write((byte)5);
            w.Write(Collation);
            w.Write((byte)0);
            string program = "SqlServerStandIn";
            w.Write((byte)0xAD); // LOGINACK, TDS 7.4
            w.Write((ushort)(10 + 2 * program.Length));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(w, program);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            Done(w, 0xFD, 0, 0, 0);
        }

        /// <summary>A stored-procedure call, or sp_executesql when the name is a procedure id.</summary>
        void Rpc(BinaryWriter w, string database, byte[] request)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(request), Encoding.Unicode);
            r.BaseStream.Position = r.ReadInt32();
            ushort nameLength = r.ReadUInt16();
            string procedure = nameLength == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(2 * nameLength));
            if (procedure == null) r.ReadUInt16();
            r.ReadUInt16();
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            try
            {
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    string name = Encoding.Unicode.GetString(r.ReadBytes(2 * r.ReadByte()));
                    r.ReadByte();
                    parameters.Add(new KeyValuePair<string, object>(name, ReadValue(r)));
                }
            }
            catch (NotSupportedException ex)
            {
                // A parameter of any other type, such as bit, decimal or float, fails the whole
                // call here, where SQL Server would accept it.
                Error(w, 50000, ex.Message, true);
                return;
            }
            if (procedure != null)
            {
                // No return status or output parameter values are written back, unlike SQL Server.
                Run(w, database, true, procedure, engine.ProcedureBody(procedure), parameters);
                return;
            }
            // sp_executesql: the statement, its declarations, then the named values.
            Run(w, database, true, null, (string)parameters[0].Value, parameters.Skip(2).ToList());
        }

        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x26: // INTN
                    r.ReadByte();
                    switch (r.ReadByte())
                    {
                        case 0: return null;
                        case 1: return (long)r.ReadByte();
                        case 2: return (long)r.ReadInt16();
                        case 4: return (long)r.ReadInt32();
                        default: return r.ReadInt64();
                    }
                case 0x6F: // DATETIMN: days since 1900-01-01, then 1/300 seconds
                    r.ReadByte();
                    if (r.ReadByte() == 0) return null;
                    int days = r.ReadInt32();
                    return BaseDate.AddDays(days).AddTicks(r.ReadUInt32() * 100000L / 3);
                case 0xE7: // NVARCHAR, chunked when its size is max
                    ushort maxLength = r.ReadUInt16();
                    r.ReadBytes(5);
                    if (maxLength != 0xFFFF)
                    {
                        ushort length = r.ReadUInt16();
                        return length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
                    }
                    if (r.ReadUInt64() == ulong.MaxValue) return null;
                    MemoryStream text = new MemoryStream();
                    for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32())
                        text.Write(r.ReadBytes(chunk));
                    return Encoding.Unicode.GetString(text.ToArray());
                case 0x63: // NTEXT
                    r.ReadInt32();
                    r.ReadBytes(5);
                    int size = r.ReadInt32();
                    return size == -1 ? null : Encoding.Unicode.GetString(r.ReadBytes(size));
                default:
                    throw new NotSupportedException("The SQL Server stand-in takes no parameters of type 0x" + type.ToString("X2"));
            }
        }

        /// <summary>Runs the SQL and writes its result sets and row counts, or the error it gave.</summary>
        void Run(BinaryWriter w, string database, bool rpc, string procedure, string sql, List<KeyValuePair<string, object>> parameters)
        {
            if (sql == null)
            {
                Error(w, 2812, "Could not find stored procedure '" + procedure + "'.", rpc);
                return;
            }
            byte done = (byte)(rpc ? 0xFF : 0xFD);
            List<Result> results;
            int changed;
            try
            {
                results = engine.Execute(database, sql, parameters, out changed);
            }
            catch (Exception ex)
            {
                // Every failure from the engine is reported as error 50000 with SQLite's message,
                // unlike SQL Server, whose error numbers and texts vary with the error.
                Error(w, 50000, ex.Message, rpc);
                return;
            }
            foreach (Result result in results)
            {
                WriteResult(w, result);
                Done(w, done, DoneMore | DoneCount, 0xC1, result.Rows.Count);
            }
            if (changed >= 0)
                Done(w, done, DoneMore | DoneCount, 0xC3, changed);
            Done(w, (byte)(rpc ? 0xFE : 0xFD), 0, 0, 0);
        }

        /// <summary>Integers go as bigint, DATETIME columns as datetime, everything else as nvarchar.</summary>
        static void WriteResult(BinaryWriter w, Result result)
        {
            byte[] types = new byte[result.Names.Count];
            for (int i = 0; i < types.Length; i++)
            {
                object[] values = result.Rows.Select(row => row[i]).Where(v => v != null).ToArray();
                // Types come from the values present, not from the declared columns. A column that
                // is empty or all null goes as nvarchar, and int or bit columns go as bigint,
                // unlike SQL Server.
                types[i] = (byte)(values.Length > 0 && values.All(v => v is long) ? 0x26
                    : values.Length > 0 && values.All(v => v is DateTime) ? 0x6F : 0xE7);
            }
            w.Write((byte)0x81); // COLMETADATA
            w.Write((ushort)types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                w.Write(0);
                w.Write((ushort)0x0001); // nullable
                w.Write(types[i]);
                if (types[i] == 0xE7)
                {
                    w.Write((ushort)8000);
                    w.Write(Collation);
                }
                else
                {
                    w.Write((byte)8);
                }
                BVarChar(w, result.Names[i]);
            }
            foreach (object[] row in result.Rows)
            {
                w.Write((byte)0xD1); // ROW
                for (int i = 0; i < types.Length; i++)
                {
                    if (types[i] == 0xE7)
                    {
                        byte[] text = row[i] == null ? null : Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture));
                        w.Write((ushort)(text == null ? 0xFFFF : text.Length));
                        if (text != null) w.Write(text);
                    }
                    else if (row[i] == null)
                    {
                        w.Write((byte)0);
                    }
                    else
                    {
                        w.Write((byte)8);
                        if (types[i] == 0x26)
                        {
                            w.Write((long)row[i]);
                        }
                        else
                        {
                            DateTime value = (DateTime)row[i];
                            w.Write((value.Date - BaseDate).Days);
                            w.Write((uint)(value.TimeOfDay.Ticks * 3 / 100000));
                        }
                    }
                }
            }
        }

        static void Error(BinaryWriter w, int number, string message, bool rpc)
        {
            string server = "localhost";
            w.Write((byte)0xAA);
            w.Write((ushort)(14 + 2 * message.Length + 2 * server.Length));
            w.Write(number);
            w.Write((byte)1);  // state
            w.Write((byte)16); // class
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(w, server);
            BVarChar(w, "");
            w.Write(1);
            Done(w, (byte)(rpc ? 0xFE : 0xFD), DoneError, 0, 0);
        }

        static void Done(BinaryWriter w, byte token, ushort status, ushort command, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }

        static void BVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }
    }
}
