/*
 * Wraps one Entity Framework DbContext and its DbSet for entity type T behind query and change
 * methods. Readers build an IQueryable from the set by adding comma-separated Include paths, an
 * optional filter and, for single-row reads, an optional descending sort. They then either return
 * the query unexecuted or run FirstOrDefault on it. Insert, Update and Delete only change entry
 * states in the shared context. Nothing reaches the database until Save or SaveAsync calls
 * SaveChanges, which turns update and validation failures into SOLRANEXSystemException.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using System.Data.Entity.Infrastructure;
using Common.Exceptions;

namespace SOLRANEX.EntityDBHelper
{
    /// <summary>
    /// T must be a reference type mapped in the context. Set&lt;T&gt; is resolved once in the
    /// constructor, so every method of one instance works on the same set and change tracker.
    /// </summary>
    public class EFRepository<T> : IEFRepository<T> where T : class
    {
        /// <summary>
        /// The protected setters let a subclass replace the context, but DbSet is not derived
        /// again, so both must be set together.
        /// </summary>
        protected DbContext DbContext { get; set; }

        protected DbSet<T> DbSet { get; set; }

        public EFRepository(DbContext dbContext)
        {
            if (dbContext == null)
            {
                throw new ArgumentNullException("dbContext");
            }
            this.DbContext = dbContext;
            this.DbSet = this.DbContext.Set<T>();
        }

        /// <summary>
        /// Returns the tracked set as a query that runs only when enumerated. Loaded entities are
        /// tracked, so edits to them are written by the next Save.
        /// </summary>
        public IQueryable<T> GetAll()
        {
            return DbSet;
        }

        /// <summary>
        /// Results are not tracked, so Save ignores edits to them unless the object is first passed
        /// to Update, which attaches it.
        /// </summary>
        public IQueryable<T> GetAllAsNoTracking()
        {
            return DbSet.AsNoTracking();
        }

        public IQueryable<T> GetAll(Expression<Func<T, bool>> filter = null
            , string includeProperties = "")
        {
            IQueryable<T> query = DbSet.AsQueryable();
            // Each comma-separated segment becomes one Include call, and empty segments are
            // dropped; the rest are used as written, without trimming. For "Bank,,Merchants" the
            // query gets Include("Bank") and then Include("Merchants"), while the default empty
            // string adds none. A null value would fail at Split, so callers pass an empty string
            // instead.
            query = includeProperties.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Aggregate(query, (IQueryable<T> current, string includeProperty) => current.Include(includeProperty));
            if (filter != null)
            {
                query = query.Where(filter);
            }
            return query;
        }

        public IQueryable<T> GetAllAsNoTracking(Expression<Func<T, bool>> filter = null
            , string includeProperties = "")
        {
            IQueryable<T> query = DbSet.AsQueryable();
            query = includeProperties.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Aggregate(query, (IQueryable<T> current, string includeProperty) => current.Include(includeProperty));
            if (filter != null)
            {
                query = query.Where(filter);
            }
            query = query.AsNoTracking();
            return query;
        }

        public async Task<T> GetFirstOrDefaultAsync(Expression<Func<T, bool>> filter = null, string includeProperties = "", Expression<Func<T, long>> order = null)
        {
            IQueryable<T> query = DbSet.AsQueryable();

            query = includeProperties.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Aggregate(query, (IQueryable<T> current, string includeProperty) => current.Include(includeProperty));
            if (order != null)
            {
                // Sorting descending makes the first row the one with the largest key. With order
                // = x => x.Id and rows with Ids 3, 9 and 5, Id 9 is returned. Without an order,
                // the database picks which matching row comes first.
                query = query.OrderByDescending(order);
            }

            if (filter != null)
            {
                // A predicate passed to FirstOrDefault filters after the sort, giving the same row
                // as Where followed by FirstOrDefault; null means nothing matched.
                // ConfigureAwait(false) lets the continuation resume on any thread.
                return await query.FirstOrDefaultAsync(filter).ConfigureAwait(false);
            }
            else
            {
                return await query.FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Blocking twin of GetFirstOrDefaultAsync, with the same include, sort and filter steps.
        /// </summary>
        public T GetFirstOrDefault(Expression<Func<T, bool>> filter = null, string includeProperties = "", Expression<Func<T, long>> order = null)
        {
            IQueryable<T> query = DbSet.AsQueryable();

            query = includeProperties.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Aggregate(query, (IQueryable<T> current, string includeProperty) => current.Include(includeProperty));
            if (order != null)
            {
                query = query.OrderByDescending(order);
            }

            if (filter != null)
            {
                return query.FirstOrDefault(filter);
            }
            else
            {
                return query.FirstOrDefault();
            }
        }

        /// <summary>
        /// Same steps as GetFirstOrDefaultAsync, but the returned entity is not tracked, so later
        /// edits need Update before Save.
        /// </summary>
        public async Task<T> GetFirstOrDefaultAsNoTrackingAsync(Expression<Func<T, bool>> filter = null, string includeProperties = "", Expression<Func<T, long>> order = null)
        {
            IQueryable<T> query = DbSet.AsQueryable();

            query = includeProperties.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Aggregate(query, (IQueryable<T> current, string includeProperty) => current.Include(includeProperty));
            if (order != null)
            {
                query = query.OrderByDescending(order);
            }

            if (filter != null)
            {
                return await query.AsNoTracking().FirstOrDefaultAsync(filter).ConfigureAwait(false);
            }
            else
            {
                return await query.AsNoTracking().FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }

        public T GetFirstOrDefaultAsNoTracking(Expression<Func<T, bool>> filter = null, string includeProperties = "", Expression<Func<T, long>> order = null)
        {
            IQueryable<T> query = DbSet.AsQueryable();

            query = includeProperties.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Aggregate(query, (IQueryable<T> current, string includeProperty) => current.Include(includeProperty));
            if (order != null)
            {
                query = query.OrderByDescending(order);
            }

            if (filter != null)
            {
                return query.AsNoTracking().FirstOrDefault(filter);
            }
            else
            {
                return query.AsNoTracking().FirstOrDefault();
            }
        }

        /// <summary>
        /// Find checks entities already tracked by the context before querying the database, so it
        /// can return an object with unsaved changes. It returns null when no row has that key.
        /// </summary>
        public T GetById(object id)
        {
            return DbSet.Find(id);
        }

        public async Task<T> GetByIdAsync(object id)
        {
            return await DbSet.FindAsync(id).ConfigureAwait(false);
        }

        /// <summary>
        /// A non-detached entry is already tracked, so its state is switched straight to Added. A
        /// detached object goes through DbSet.Add, which also starts tracking objects reachable
        /// from it. The row is inserted at the next Save.
        /// </summary>
        public void Insert(T obj)
        {
            DbEntityEntry dbEntityEntry = DbContext.Entry(obj);
            if (dbEntityEntry.State != EntityState.Detached)
            {
                dbEntityEntry.State = EntityState.Added;
            }
            else
            {
                DbSet.Add(obj);
            }
        }

        /// <summary>
        /// Applies the Insert rule to each item in turn; an empty collection changes nothing.
        /// </summary>
        public void InsertRange(ICollection<T> list)
        {
            foreach (T obj in list)
            {
                DbEntityEntry dbEntityEntry = DbContext.Entry(obj);
                if (dbEntityEntry.State != EntityState.Detached)
                {
                    dbEntityEntry.State = EntityState.Added;
                }
                else
                {
                    DbSet.Add(obj);
                }
            }
        }

        /// <summary>
        /// A null argument is ignored. A detached object is attached first, then the whole entry is
        /// marked Modified, so Save writes every mapped column, not only the changed ones.
        /// </summary>
        public void Update(T obj)
        {
            if (obj != null)
            {
                DbEntityEntry dbEntityEntry = DbContext.Entry(obj);
                if (dbEntityEntry.State == EntityState.Detached)
                {
                    DbSet.Attach(obj);
                }
                dbEntityEntry.State = EntityState.Modified;
            }
        }

        /// <summary>
        /// Same attach-then-Modified steps as Update, for each item.
        /// </summary>
        public void UpdateRange(ICollection<T> list)
        {
            foreach (T obj in list)
            {
                DbEntityEntry dbEntityEntry = DbContext.Entry(obj);
                if (dbEntityEntry.State == EntityState.Detached)
                {
                    DbSet.Attach(obj);
                }
                dbEntityEntry.State = EntityState.Modified;
            }
        }

        /// <summary>
        /// Loads the entity by key through Find and marks its entry Deleted, so the row is removed
        /// at the next Save. The else branch runs only when the entry is already Deleted.
        /// </summary>
        public void Delete(object id)
        {
            T existing = DbSet.Find(id);
            DbEntityEntry dbEntityEntry = DbContext.Entry(existing);
            if (dbEntityEntry.State != EntityState.Deleted)
            {
                dbEntityEntry.State = EntityState.Deleted;
            }
            else
            {
                DbSet.Attach(existing);
                DbSet.Remove(existing);
            }
        }

        /// <summary>
        /// Commits every pending change in the shared context. A DbUpdateException is rethrown as
        /// SOLRANEXSystemException with the original kept as the inner exception. A validation
        /// failure becomes one text with a header line per invalid entity, naming its type and
        /// state. Each header is followed by lines such as - Property: "Name", Error: "..." and
        /// only that text is passed on.
        /// </summary>
        public async Task SaveAsync()
        {
            try
            {
                await DbContext.SaveChangesAsync().ConfigureAwait(false);
            }
            catch (DbUpdateException exc)
            {
                throw new SOLRANEXSystemException(exc.Message, exc);
            }
            catch (DbEntityValidationException dbEx)
            {
                StringBuilder errorMessage = new StringBuilder();
                foreach (var validationErrors in dbEx.EntityValidationErrors)
                {
                    errorMessage.AppendFormat("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:",
                        validationErrors.Entry.Entity.GetType().Name, validationErrors.Entry.State);
                    errorMessage.AppendLine();
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        errorMessage.AppendFormat("- Property: \"{0}\", Error: \"{1}\"",
                            validationError.PropertyName, validationError.ErrorMessage);
                        errorMessage.AppendLine();
                    }
                }
                throw new SOLRANEXSystemException(errorMessage.ToString());
            }
        }

        /// <summary>
        /// Blocking form of SaveAsync, with the same exception translation.
        /// </summary>
        public void Save()
        {
            try
            {
                DbContext.SaveChanges();
            }
            catch (DbUpdateException exc)
            {
                throw new SOLRANEXSystemException(exc.Message, exc);
            }
            catch (DbEntityValidationException dbEx)
            {
                StringBuilder errorMessage = new StringBuilder();
                foreach (var validationErrors in dbEx.EntityValidationErrors)
                {
                    errorMessage.AppendFormat("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:",
                        validationErrors.Entry.Entity.GetType().Name, validationErrors.Entry.State);
                    errorMessage.AppendLine();
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        errorMessage.AppendFormat("- Property: \"{0}\", Error: \"{1}\"",
                            validationError.PropertyName, validationError.ErrorMessage);
                        errorMessage.AppendLine();
                    }
                }
                throw new SOLRANEXSystemException(errorMessage.ToString());
            }
        }
    }
}
