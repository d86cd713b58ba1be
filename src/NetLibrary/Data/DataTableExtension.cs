/*
 * Maps DataTable rows onto new objects by reflection. ToList builds one object per row through
 * ToModel, in row order. ToModel copies each cell into the public writable property whose name
 * matches the column, ignoring case. Columns with no such property, read-only properties and
 * DBNull cells are skipped, so those properties keep the values the parameterless constructor gave
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace NetLibrary.Data
{
    /// <summary>
    /// 数据转换: each column fills the property of the same name (ignoring case).
    /// </summary>
    public static class DataTableExtension
    {
        public static T ToModel<T>(DataRow row) where T : new()
        {
            T model = new T();
            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyInfo property = typeof(T).GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                object value = row[column];
                if (property == null || !property.CanWrite || value == DBNull.Value)
                {
                    continue;
                }
                // A nullable property converts to its underlying type, so an int? property gets
                // Convert.ChangeType(value, int). A string cell bound for a DateTime property is
                // parsed with invariant culture first.
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (type == typeof(DateTime) && value is string)
                {
                    value = DateTime.Parse((string)value, CultureInfo.InvariantCulture);
                }
                // A value that is already of the target type is set as it is. Other values go
                // through Convert.ChangeType, which throws for a cell it cannot convert, such as
                // "abc" into an int.
                property.SetValue(model, type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture), null);
            }
            return model;
        }

        public static List<T> ToList<T>(DataTable table) where T : new()
        {
            List<T> list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                list.Add(ToModel<T>(row));
            }
            return list;
        }
    }
}
