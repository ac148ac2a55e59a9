using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using LiteDB;
using Talteto.Core.Storage.Services;

namespace Talteto.Core.Storage
{
    /// <summary>
    /// Keeps the collections in a LiteDB file; each call opens the file and closes it again, one call at a time.
    /// An object's Id property is its key.
    /// </summary>
    public class StorageService : IStorageService
    {
        private readonly object _lock = new object();

        public StorageService(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        public void Insert<T>(string collection, T item)
        {
            Use(db => db.GetCollection<T>(collection).Insert(item));
        }

        public void Delete<T>(string collection, Expression<Func<T, bool>> predicate)
        {
            Use(db => db.GetCollection<T>(collection).DeleteMany(predicate));
        }

        public bool Exists<T>(string collection, Expression<Func<T, bool>> predicate)
        {
            return Use(db => db.GetCollection<T>(collection).Exists(predicate));
        }

        public List<T> GetAllItems<T>(string collection)
        {
            return Use(db => db.GetCollection<T>(collection).FindAll().ToList());
        }

        private TResult Use<TResult>(Func<LiteDatabase, TResult> action)
        {
            lock (_lock)
            {
                var folder = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                Directory.CreateDirectory(folder);
                using (var db = new LiteDatabase(new ConnectionString { Filename = FilePath }))
                {
                    return action(db);
                }
            }
        }
    }
}
