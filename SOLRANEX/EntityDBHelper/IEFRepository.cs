/*
 * Generic repository contract over entities of type T. Its queries return IQueryable so callers
 * can compose further, with or without change tracking. It also covers first-or-default lookups
 * with a filter, include paths and an ordering key, lookup by id, insert, update, delete and save,
 * most in both sync and async forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SOLRANEX.EntityDBHelper
{
    public interface IEFRepository<T> where T : class
    {
        IQueryable<T> GetAll();
        IQueryable<T> GetAllAsNoTracking();
        /// <summary>
        /// A null filter and an empty includeProperties are the defaults; what they mean is left to
        /// the implementation.
        /// </summary>
        IQueryable<T> GetAll(Expression<Func<T, bool>> filter = null, string includeProperties = "");
        IQueryable<T> GetAllAsNoTracking(Expression<Func<T, bool>> filter = null, string includeProperties = "");
        /// <summary>
        /// order takes only a long key expression, so results cannot be ordered by keys of other
        /// types through this contract.
        /// </summary>
        Task<T> GetFirstOrDefaultAsync(Expression<Func<T, bool>> filter = null, string includeProperties = "", Expression<Func<T, long>> order = null);
        T GetFirstOrDefault(Expression<Func<T, bool>> filter = null, string includeProperties = "", Expression<Func<T, long>> order = null);
        Task<T> GetFirstOrDefaultAsNoTrackingAsync(Expression<Func<T, bool>> filter = null, string includeProperties = "", Expression<Func<T, long>> order = null);
        T GetFirstOrDefaultAsNoTracking(Expression<Func<T, bool>> filter = null, string includeProperties = "", Expression<Func<T, long>> order = null);
        T GetById(object id);
        Task<T> GetByIdAsync(object id);
        void Insert(T obj);
        void InsertRange(ICollection<T> list);
        void Update(T obj);
        void UpdateRange(ICollection<T> list);
        void Delete(object id);
        Task SaveAsync();
        void Save();
    }
}
