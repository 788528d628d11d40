using System;
using System.Collections.Generic;

namespace Ellevik.Data.Mapping;

/// <summary>
/// 表名、列名兼容映射
/// </summary>
public partial interface INameCompatibility
{
    /// <summary>
    /// 实体类型 → 表名
    /// </summary>
    Dictionary<Type, string> TableNames { get; }

    /// <summary>
    /// (实体类型, 属性名) → 列名
    /// </summary>
    Dictionary<(Type type, string memberName), string> ColumnName { get; }
}
