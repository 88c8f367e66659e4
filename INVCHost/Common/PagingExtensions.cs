/*
 * Pages an IQueryable: counts all rows, sorts by a property named at run time, then takes one
 * page. FindProperty matches the name ignoring case, and OrderBy builds the Queryable call as an
 * expression tree so the provider runs the sort.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace INVCHost.Common
{
    /// <summary>Pages a query: sorted by the named property (else defaultSortCol, else Id), page currentPage (from 1).</summary>
    public static class PagingExtensions
    {
        public static DataCollection<T> GetListWithPaging<T>(this IQueryable<T> query, int pageSize, int currentPage, string sortCol, bool descending, string defaultSortCol = null)
        {
            if (query == null)
                return null;
            if (pageSize <= 0)
                pageSize = 10;
            if (currentPage <= 0)
                currentPage = 1;

            // Count runs before paging, so TotalItemCount covers every row, not just the page.
            var result = new DataCollection<T> { TotalItemCount = query.Count() };
            var sorted = OrderBy(query, FindProperty(typeof(T), sortCol) ?? FindProperty(typeof(T), defaultSortCol) ?? FindProperty(typeof(T), "Id"), descending);
            // Example: pageSize 10 and currentPage 3 skip 20 rows and take rows 21 to 30; a page
            // past the end gives an empty list.
            result.Items = sorted.Skip((currentPage - 1) * pageSize).Take(pageSize).ToList();
            return result;
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;
            return type.GetProperty(name.Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }

        private static IQueryable<T> OrderBy<T>(IQueryable<T> query, PropertyInfo property, bool descending)
        {
            // With no matching property the query stays unsorted and Skip follows whatever order
            // the provider returns.
            if (property == null)
                return query;
            var parameter = Expression.Parameter(typeof(T), "x");
            var keySelector = Expression.Lambda(Expression.Property(parameter, property), parameter);
            var call = Expression.Call(typeof(Queryable), descending ? "OrderByDescending" : "OrderBy",
                new[] { typeof(T), property.PropertyType }, query.Expression, Expression.Quote(keySelector));
            return query.Provider.CreateQuery<T>(call);
        }
    }
}
