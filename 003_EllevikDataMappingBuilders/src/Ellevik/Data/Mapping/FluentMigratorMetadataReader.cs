/*
 * Supplies linq2db with table and column attributes taken from EllevikMappingSchema entity
 * descriptors, so query mapping follows the descriptor's fields.
 */
using System;
using System.Linq;
using System.Reflection;
using LinqToDB.Mapping;
using LinqToDB.Metadata;

namespace Ellevik.Data.Mapping;

/// <summary>
/// 从 FluentMigrator 建表定义读取 linq2db 映射（表、列、主键、自增）
/// </summary>
public partial class FluentMigratorMetadataReader : IMetadataReader
{
    /// <summary>
    /// 实体类型的表特性；只映射建表定义中的列
    /// </summary>
    public MappingAttribute[] GetAttributes(Type type)
    {
        var descriptor = EllevikMappingSchema.GetEntityDescriptor(type);
        if (descriptor == null)
            return Array.Empty<MappingAttribute>();

        // IsColumnAttributeRequired makes linq2db map only the members that receive a
        // ColumnAttribute from the method below.
        return new MappingAttribute[]
        {
            new TableAttribute(descriptor.EntityName) { Schema = descriptor.SchemaName, IsColumnAttributeRequired = true }
        };
    }

    /// <summary>
    /// 属性的列特性
    /// </summary>
    public MappingAttribute[] GetAttributes(Type type, MemberInfo memberInfo)
    {
        var descriptor = EllevikMappingSchema.GetEntityDescriptor(type);
        var columnName = NameCompatibilityManager.GetColumnName(type, memberInfo.Name);
        // The property name is first translated through NameCompatibilityManager and then compared
        // case-sensitively with the descriptor's field names; unmatched properties get no
        // attribute and stay unmapped.
        var field = descriptor?.Fields.FirstOrDefault(f => f.Name.Equals(columnName, StringComparison.Ordinal));
        if (field == null)
            return Array.Empty<MappingAttribute>();

        return new MappingAttribute[]
        {
            new ColumnAttribute(field.Name) { IsPrimaryKey = field.IsPrimaryKey, IsIdentity = field.IsIdentity }
        };
    }

    public MemberInfo[] GetDynamicColumns(Type type) => Array.Empty<MemberInfo>();

    /// <summary>
    /// A fixed identifier, the same for every instance of this reader.
    /// </summary>
    public string GetObjectID() => $".{nameof(FluentMigratorMetadataReader)}.";
}
