// Stand-in for a MongoDB server, for development and tests only: it speaks MongoDB's wire protocol
// (OP_QUERY handshake, OP_MSG commands) on localhost and keeps its collections in memory. It
// answers the commands that the project's repositories send, computed from the data it holds:
// hello/isMaster, getLastError, ping, endSessions, insert, find, update ($set or replacement,
// upsert), drop, and create (of a collection, or of a view whose $lookup pipeline runs when read).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoStandIn
{
    public class Server
    {
        private const int OpReply = 1, OpQuery = 2004, OpMsg = 2013;
        private readonly TcpListener listener;
        private readonly Dictionary<string, List<BsonDocument>> collections = new Dictionary<string, List<BsonDocument>>();
        private readonly Dictionary<string, BsonDocument> views = new Dictionary<string, BsonDocument>();
        private readonly object sync = new object();
        private int connections;

        private Server(int port)
        {
            this.listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)this.listener.LocalEndpoint).Port;

        /// <summary>
        /// Listens on 127.0.0.1 at port (0 takes a free one) and serves each connection on its own task.
        /// </summary>
        public static Server Start(int port)
        {
            var server = new Server(port);
            server.listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await server.listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => server.Serve(client));
                }
            });
            return server;
        }

        private void Serve(TcpClient client)
        {
            int connectionId = Interlocked.Increment(ref this.connections);
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var header = new byte[16];
                    while (true)
                    {
                        stream.ReadExactly(header);
                        var body = new byte[BitConverter.ToInt32(header, 0) - 16];
                        stream.ReadExactly(body);
                        int requestId = BitConverter.ToInt32(header, 4), opCode = BitConverter.ToInt32(header, 12);
                        byte[] reply = opCode == OpQuery ? this.Query(body, connectionId)
                            : opCode == OpMsg ? this.Msg(body, connectionId)
                            : throw new IOException("unsupported opcode " + opCode);
                        if (reply != null)
                        {
                            stream.Write(BitConverter.GetBytes(reply.Length + 16));
                            stream.Write(BitConverter.GetBytes(0));
                            stream.Write(BitConverter.GetBytes(requestId));
                            stream.Write(BitConverter.GetBytes(opCode == OpQuery ? OpReply : OpMsg));
                            stream.Write(reply);
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is EndOfStreamException || e is ObjectDisposedException)
                {
                    // The client closed the connection.
                }
            }
        }

        // OP_QUERY: flags, full collection name ("db.$cmd"), skip, return, command; answered by OP_REPLY.
        private byte[] Query(byte[] body, int connectionId)
        {
            int end = Array.IndexOf(body, (byte)0, 4);
            string fullName = System.Text.Encoding.UTF8.GetString(body, 4, end - 4);
            var command = ReadDocument(body, end + 9, out _);
            if (command.Contains("$query"))
            {
                command = command["$query"].AsBsonDocument;
            }

            var result = this.Run(fullName.Substring(0, fullName.IndexOf('.')), command, connectionId).ToBson();
            var reply = new byte[20 + result.Length];
            BitConverter.GetBytes(1).CopyTo(reply, 16);
            result.CopyTo(reply, 20);
            return reply;
        }

        // OP_MSG: flags, then sections: kind 0 the command, kind 1 a named sequence of documents.
        private byte[] Msg(byte[] body, int connectionId)
        {
            uint flags = BitConverter.ToUInt32(body, 0);
            int end = body.Length - ((flags & 1) != 0 ? 4 : 0), pos = 4, length;
            BsonDocument command = null;
            var sequences = new List<BsonElement>();
            while (pos < end)
            {
                if (body[pos++] == 0)
                {
                    command = ReadDocument(body, pos, out length);
                    pos += length;
                    continue;
                }

                int sectionEnd = pos + BitConverter.ToInt32(body, pos), nameEnd = Array.IndexOf(body, (byte)0, pos + 4);
                var documents = new BsonArray();
                var name = System.Text.Encoding.UTF8.GetString(body, pos + 4, nameEnd - pos - 4);
                for (pos = nameEnd + 1; pos < sectionEnd; pos += length)
                {
                    documents.Add(ReadDocument(body, pos, out length));
                }

                sequences.Add(new BsonElement(name, documents));
            }

            foreach (var sequence in sequences)
            {
                command[sequence.Name] = sequence.Value;
            }

            var result = this.Run(command["$db"].AsString, command, connectionId).ToBson();
            if ((flags & 2) != 0)
            {
                return null; // moreToCome: the client wants no answer.
            }

            var reply = new byte[5 + result.Length];
            result.CopyTo(reply, 5);
            return reply;
        }

        private BsonDocument Run(string db, BsonDocument command, int connectionId)
        {
            string name = command.GetElement(0).Name;
            try
            {
                lock (this.sync)
                {
                    return this.Command(db, name, command, connectionId).Add("ok", 1.0);
                }
            }
            catch (Exception e)
            {
                // Failures carry errmsg and code but no codeName, unlike a real server, which adds
                // codeName to its error replies.
                return new BsonDocument { { "ok", 0.0 }, { "errmsg", e.Message }, { "code", (e as MongoStandInException)?.Code ?? 1 } };
            }
        }

        private BsonDocument Command(string db, string name, BsonDocument command, int connectionId)
        {
            string target = command[0].IsString ? db + "." + command[0].AsString : null;
            switch (name.ToLowerInvariant())
            {
                case "hello":
                case "ismaster":
                    return new BsonDocument
                    {
                        { name == "hello" ? "isWritablePrimary" : "ismaster", true },
                        { "helloOk", true },
                        { "maxBsonObjectSize", 16 * 1024 * 1024 },
                        { "maxMessageSizeBytes", 48000000 },
                        { "maxWriteBatchSize", 100000 },
                        { "localTime", DateTime.UtcNow },
                        { "logicalSessionTimeoutMinutes", 30 },
                        { "connectionId", connectionId },
                        { "minWireVersion", 0 },
                        { "maxWireVersion", 21 },
                        { "readOnly", false }
                    };
                case "getlasterror":
                    // getLastError here always answers n 0 and a null err, whatever was written; a
                    // real server reports the outcome of the connection's last write.
                    return new BsonDocument { { "connectionId", connectionId }, { "n", 0 }, { "err", BsonNull.Value } };
                case "ping":
                case "endsessions":
                    return new BsonDocument();
                case "insert":
                    return this.Insert(target, command["documents"].AsBsonArray);
                case "find":
                    var filter = command.GetValue("filter", new BsonDocument()).AsBsonDocument;
                    var found = new BsonArray(this.Read(target).Where(x => Matches(x, filter)));
                    // Every match goes into firstBatch with cursor id 0, and any sort, limit, skip
                    // or projection in the command is ignored. A real server applies them and
                    // returns at most 101 documents in the first batch by default, leaving the
                    // rest to getMore.
                    return new BsonDocument("cursor", new BsonDocument { { "firstBatch", found }, { "id", 0L }, { "ns", target } });
                case "update":
                    return this.Update(target, command["updates"].AsBsonArray);
                case "drop":
                    this.collections.Remove(target);
                    this.views.Remove(target);
                    return new BsonDocument("ns", target);
                case "create":
                    if (this.collections.ContainsKey(target) || this.views.ContainsKey(target))
                    {
                        throw new MongoStandInException(48, "Collection already exists. NS: " + target);
                    }

                    if (command.Contains("viewOn"))
                    {
                        this.views[target] = new BsonDocument { { "viewOn", db + "." + command["viewOn"].AsString }, { "pipeline", command.GetValue("pipeline", new BsonArray()) } };
                    }
                    else
                    {
                        this.collections[target] = new List<BsonDocument>();
                    }

                    return new BsonDocument();
                default:
                    throw new MongoStandInException(59, "no such command: '" + name + "'");
            }
        }

        private BsonDocument Insert(string target, BsonArray documents)
        {
            if (this.views.ContainsKey(target))
            {
                throw new MongoStandInException(166, "Namespace " + target + " is a view, not a collection");
            }

            if (!this.collections.TryGetValue(target, out var stored))
            {
                stored = this.collections[target] = new List<BsonDocument>();
            }

            foreach (BsonDocument document in documents)
            {
                if (!document.Contains("_id"))
                {
                    document.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
                }

                // Nothing checks _id for uniqueness here, so a repeated _id is stored twice; a
                // real server rejects that document with a duplicate key write error, code 11000.
                stored.Add(document);
            }

            return new BsonDocument("n", documents.Count);
        }

        // Each update is {q, u, upsert, multi}; u is a replacement or holds $set.
        private BsonDocument Update(string target, BsonArray updates)
        {
            int matched = 0, modified = 0;
            var upserted = new BsonArray();
            for (int i = 0; i < updates.Count; i++)
            {
                var update = updates[i].AsBsonDocument;
                var change = update["u"].AsBsonDocument;
                var hits = this.Read(target).Where(x => Matches(x, update["q"].AsBsonDocument)).ToList();
                if (!update.GetValue("multi", false).ToBoolean())
                {
                    hits = hits.Take(1).ToList();
                }

                if (hits.Count == 0 && update.GetValue("upsert", false).ToBoolean())
                {
                    var created = new BsonDocument("_id", ObjectId.GenerateNewId());
                    // Only plain equality fields of q seed the upserted document; a real server
                    // also takes fields matched with $eq.
                    foreach (var element in update["q"].AsBsonDocument.Where(x => !x.Name.StartsWith("$") && !IsOperator(x.Value)))
                    {
                        created[element.Name] = element.Value;
                    }

                    Apply(created, change);
                    this.Insert(target, new BsonArray { created });
                    upserted.Add(new BsonDocument { { "index", i }, { "_id", created["_id"] } });
                }

                foreach (var hit in hits)
                {
                    var before = hit.DeepClone();
                    Apply(hit, change);
                    modified += before.Equals(hit) ? 0 : 1;
                }

                matched += hits.Count;
            }

            var result = new BsonDocument { { "n", matched + upserted.Count }, { "nModified", modified } };
            return upserted.Count > 0 ? result.Add("upserted", upserted) : result;
        }

        private static void Apply(BsonDocument document, BsonDocument change)
        {
            if (IsOperator(change))
            {
                foreach (var op in change)
                {
                    if (op.Name != "$set")
                    {
                        // Only $set is supported; other update operators such as $inc or $unset
                        // fail here with code 9, while a real server applies them.
                        throw new MongoStandInException(9, "Unknown modifier: " + op.Name);
                    }

                    foreach (var element in op.Value.AsBsonDocument)
                    {
                        document[element.Name] = element.Value;
                    }
                }

                return;
            }

            var id = document["_id"];
            document.Clear();
            document.Add("_id", id);
            document.AddRange(change.Where(x => x.Name != "_id"));
        }

        /// <summary>
        /// The documents of a collection, or of a view computed from its source and pipeline.
        /// </summary>
        private List<BsonDocument> Read(string target)
        {
            if (!this.views.TryGetValue(target, out var view))
            {
                return this.collections.TryGetValue(target, out var stored) ? stored.ToList() : new List<BsonDocument>();
            }

            var documents = this.Read(view["viewOn"].AsString);
            string db = target.Substring(0, target.IndexOf('.'));
            foreach (BsonDocument stage in view["pipeline"].AsBsonArray)
            {
                if (stage.GetElement(0).Name != "$lookup")
                {
                    // Views here run only $lookup stages; a real server also accepts stages such
                    // as $match, $project or $sort.
                    throw new MongoStandInException(40324, "Unrecognized pipeline stage name: " + stage.GetElement(0).Name);
                }

                var lookup = stage[0].AsBsonDocument;
                var foreign = this.Read(db + "." + lookup["from"].AsString);
                documents = documents.Select(document =>
                {
                    var local = Field(document, lookup["localField"].AsString);
                    var joined = new BsonDocument(document);
                    // An array in localField or foreignField is compared whole here, so it matches
                    // only an equal array; a real $lookup matches against each of its elements.
                    joined[lookup["as"].AsString] = new BsonArray(foreign.Where(x => Compare(Field(x, lookup["foreignField"].AsString), local) == 0));
                    return joined;
                }).ToList();
            }

            return documents;
        }

        // Implicit equality, $and, $or, and the comparison operators $eq, $ne, $gt, $gte, $lt, $lte,
        // $in and $elemMatch.
        private static bool Matches(BsonDocument document, BsonDocument filter)
        {
            foreach (var element in filter)
            {
                if (element.Name == "$and" || element.Name == "$or")
                {
                    var parts = element.Value.AsBsonArray.Select(x => Matches(document, x.AsBsonDocument));
                    if (element.Name == "$and" ? !parts.All(x => x) : !parts.Any(x => x))
                    {
                        return false;
                    }
                }
                else if (!IsOperator(element.Value))
                {
                    if (!Equal(Field(document, element.Name), element.Value))
                    {
                        return false;
                    }
                }
                else
                {
                    var value = Field(document, element.Name);
                    foreach (var op in element.Value.AsBsonDocument)
                    {
                        int? order = Compare(value, op.Value);
                        bool pass = op.Name switch
                        {
                            "$eq" => Equal(value, op.Value),
                            "$ne" => !Equal(value, op.Value),
                            "$gt" => order > 0,
                            "$gte" => order >= 0,
                            "$lt" => order < 0,
                            "$lte" => order <= 0,
                            "$in" => op.Value.AsBsonArray.Any(x => Equal(value, x)),
                            "$elemMatch" => value.IsBsonArray && value.AsBsonArray.Any(x => x.IsBsonDocument && Matches(x.AsBsonDocument, op.Value.AsBsonDocument)),
                            _ => throw new MongoStandInException(2, "unknown operator: " + op.Name)
                        };
                        if (!pass)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        private static bool IsOperator(BsonValue value)
        {
            return value.IsBsonDocument && value.AsBsonDocument.ElementCount > 0 && value.AsBsonDocument.GetElement(0).Name.StartsWith("$");
        }

        // A field missing from the document reads as null, as in a query; an array matches when any element does.
        private static bool Equal(BsonValue value, BsonValue wanted)
        {
            return Compare(value, wanted) == 0 || (value.IsBsonArray && value.AsBsonArray.Any(x => Compare(x, wanted) == 0));
        }

        // Order of two values of one kind (numbers of any type compare by value); null when they can't be compared.
        private static int? Compare(BsonValue a, BsonValue b)
        {
            if (a.IsNumeric && b.IsNumeric)
            {
                return a.ToDecimal().CompareTo(b.ToDecimal());
            }

            return a.BsonType == b.BsonType ? a.CompareTo(b) : (int?)null;
        }

        private static BsonValue Field(BsonDocument document, string path)
        {
            BsonValue value = document;
            foreach (var part in path.Split('.'))
            {
                if (!value.IsBsonDocument || !value.AsBsonDocument.TryGetValue(part, out value))
                {
                    return BsonNull.Value;
                }
            }

            return value;
        }

        private static BsonDocument ReadDocument(byte[] buffer, int offset, out int length)
        {
            length = BitConverter.ToInt32(buffer, offset);
            return BsonSerializer.Deserialize<BsonDocument>(buffer.AsSpan(offset, length).ToArray());
        }
    }

    public class MongoStandInException : Exception
    {
        public MongoStandInException(int code, string message) : base(message)
        {
            this.Code = code;
        }

        public int Code { get; }
    }
}
