/*
 * Resolves table and column names from mappings loaded once by the static constructor, falling
 * back to the type name or the property name.
 */
using System;
using System.Collections.Generic;

namespace Ellevik.Data.Mapping;

/// <summary>
/// 表名、列名解析：无映射时表名为实体类型名，列名为属性名
/// </summary>
public static partial class NameCompatibilityManager
{
    #region Fields

    private static readonly Dictionary<Type, string> _tableNames;
    private static readonly Dictionary<(Type, string), string> _columnNames;

    #endregion

    #region Ctor

    static NameCompatibilityManager()
    {
        // Both dictionaries come from BaseNameCompatibility and are only read afterwards by this
        // class.
        INameCompatibility compatibility = new BaseNameCompatibility();
        _tableNames = compatibility.TableNames;
        _columnNames = compatibility.ColumnName;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 表名
    /// </summary>
    public static string GetTableName(Type type)
    {
        return _tableNames.TryGetValue(type, out var tableName) ? tableName : type.Name;
    }

    /// <summary>
    /// 列名
    /// </summary>
    public static string GetColumnName(Type type, string propertyName)
    {
        // Keys match on the exact type and exact property name, so an unmapped pair such as
        // (Store, "Name") resolves to "Name".
        return _columnNames.TryGetValue((type, propertyName), out var columnName) ? columnName : propertyName;
    }

    #endregion
}
