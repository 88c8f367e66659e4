// Stand-in for Enterprise Library's Data block: the default row mapper, setting each writable property from the column of the same name.
using System;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    internal class PropertyRowMapper<TResult> : IRowMapper<TResult> where TResult : new()
    {
        private static readonly PropertyInfo[] Properties = typeof(TResult)
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0)
            .ToArray();

        public TResult MapRow(IDataRecord row)
        {
            var result = new TResult();
            for (int i = 0; i < row.FieldCount; i++)
            {
                var property = Properties.FirstOrDefault(p => string.Equals(p.Name, row.GetName(i), StringComparison.OrdinalIgnoreCase));
                if (property == null || row.IsDBNull(i))
                {
                    continue;
                }
                property.SetValue(result, ConvertValue(row.GetValue(i), property.PropertyType));
            }
            return result;
        }

        private static object ConvertValue(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target.IsEnum)
            {
                return value is string s ? Enum.Parse(target, s, true) : Enum.ToObject(target, value);
            }
            if (target == typeof(Guid))
            {
                return new Guid(value.ToString());
            }
            return Convert.ChangeType(value, target);
        }
    }
}
