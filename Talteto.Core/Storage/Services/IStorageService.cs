using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Talteto.Core.Storage.Services
{
    /// <summary>
    /// Named collections of objects kept in one file.
    /// </summary>
    public interface IStorageService
    {
        /// <summary>The file the collections are kept in.</summary>
        string FilePath { get; }

        void Insert<T>(string collection, T item);

        void Delete<T>(string collection, Expression<Func<T, bool>> predicate);

        bool Exists<T>(string collection, Expression<Func<T, bool>> predicate);

        List<T> GetAllItems<T>(string collection);
    }
}
