using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using CsvHelper;
using CsvHelper.Configuration;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Conventions;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Driver;
using QUALAREL_CONF;

namespace QUALAREL_DL.Common
{
    /// <summary>
    /// The repository every collection shares: the database of CONF:MongoServer and CONF:MongoDb,
    /// and the rows of T read from a CSV file with a header row. keys name the fields that find a
    /// row again when a diff file updates it.
    /// </summary>
    public class BaseRepository<T>
    {
        protected readonly IMongoDatabase Database;
        protected readonly IMongoCollection<T> Collection;
        private readonly string[] keys;

        static BaseRepository()
        {
            // Documents keep their _id out of the models, and dates are read back as local time.
            ConventionRegistry.Register("QUALAREL_DL", new ConventionPack { new IgnoreExtraElementsConvention(true), new IgnoreIfNullConvention(true) }, t => true);
            BsonSerializer.TryRegisterSerializer(new DateTimeSerializer(DateTimeKind.Local));
        }

        protected BaseRepository()
        {
            this.Database = new MongoClient(ConfigReader.Get("CONF:MongoServer")).GetDatabase(ConfigReader.Get("CONF:MongoDb"));
        }

        public BaseRepository(string collectionName, params string[] keys) : this()
        {
            this.Collection = this.Database.GetCollection<T>(collectionName);
            this.keys = keys;
        }

        public void DropCollection()
        {
            this.Database.DropCollection(this.Collection.CollectionNamespace.CollectionName);
        }

        /// <summary>
        /// Inserts every row of the file; line is the number of rows read. A CSV fault throws
        /// before anything is inserted.
        /// </summary>
        public void CreateDataFromFile(string path, bool hasHeaderRecord, out int line)
        {
            var rows = ReadFile(path, hasHeaderRecord);
            line = rows.Count;
            if (rows.Count > 0)
            {
                this.Collection.InsertMany(rows);
            }
        }

        /// <summary>
        /// Updates the row with the same keys, or inserts it: replaceOneDoc true replaces the
        /// stored row, false sets the file's fields on it.
        /// </summary>
        public void CreateDataFromFileToUpdate(string path, bool replaceOneDoc, out int line)
        {
            var rows = ReadFile(path, true);
            line = rows.Count;
            foreach (var row in rows)
            {
                var doc = row.ToBsonDocument();
                var filter = new BsonDocument(this.keys.Select(k => new BsonElement(k, doc[k])));
                if (replaceOneDoc)
                {
                    this.Collection.ReplaceOne(filter, row, new ReplaceOptions { IsUpsert = true });
                }
                else
                {
                    this.Collection.UpdateOne(filter, new BsonDocument("$set", doc), new UpdateOptions { IsUpsert = true });
                }
            }
        }

        public void Create(T obj)
        {
            this.Collection.InsertOne(obj);
        }

        public List<T> Get(Expression<Func<T, bool>> filter = null)
        {
            return this.Collection.Find(filter ?? (x => true)).ToList();
        }

        private static List<T> ReadFile(string path, bool hasHeaderRecord)
        {
            using (var reader = new StreamReader(path))
            using (var csv = new CsvReader(reader, new CsvConfiguration(CultureInfo.InvariantCulture) { HasHeaderRecord = hasHeaderRecord }))
            {
                return csv.GetRecords<T>().ToList();
            }
        }
    }
}
