/*
 * Creates FluentMigrator table definitions from entity types. TableFor names the table through
 * NameCompatibilityManager and hands the builder to RetrieveTableExpressions. That method adds an
 * identity primary key Id, lets a matching entity builder define its own columns, then adds one
 * column for each remaining public settable property whose type is in the type map. ForeignKey
 * fills in the referenced table and key column from the same name resolution.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Ellevik.Core;
using Ellevik.Data.Mapping;
using Ellevik.Data.Mapping.Builders;
using FluentMigrator.Builders.Create;
using FluentMigrator.Builders.Create.Table;

namespace Ellevik.Data.Extensions;

/// <summary>
/// FluentMigrator 建表扩展
/// </summary>
public static partial class FluentMigratorExtensions
{
    #region Fields

    /// <summary>
    /// 可建列的属性类型（枚举、类类型的属性不建列）
    /// </summary>
    private static readonly Dictionary<Type, Func<ICreateTableColumnAsTypeSyntax, ICreateTableColumnOptionOrWithColumnSyntax>> _typeMapping = new()
    {
        [typeof(int)] = c => c.AsInt32(),
        [typeof(long)] = c => c.AsInt64(),
        [typeof(string)] = c => c.AsString(int.MaxValue),
        [typeof(bool)] = c => c.AsBoolean(),
        [typeof(decimal)] = c => c.AsDecimal(18, 4),
        [typeof(DateTime)] = c => c.AsDateTime(),
        [typeof(Guid)] = c => c.AsGuid(),
        [typeof(double)] = c => c.AsDouble(),
        [typeof(float)] = c => c.AsFloat(),
        [typeof(byte[])] = c => c.AsBinary(int.MaxValue)
    };

    #endregion

    #region Methods

    /// <summary>
    /// 外键：主表默认为 TPrimary 的表，主键列默认为 Id
    /// </summary>
    public static ICreateTableColumnOptionOrWithColumnSyntax ForeignKey<TPrimary>(this ICreateTableColumnOptionOrWithColumnSyntax column,
        string primaryTableName = null, string primaryColumnName = null, Rule onDelete = Rule.Cascade) where TPrimary : BaseEntity
    {
        var type = typeof(TPrimary);

        // The defaults use the same name mapping as table creation, so a renamed table or Id
        // column is still referenced correctly.
        if (string.IsNullOrEmpty(primaryTableName))
            primaryTableName = NameCompatibilityManager.GetTableName(type);

        if (string.IsNullOrEmpty(primaryColumnName))
            primaryColumnName = NameCompatibilityManager.GetColumnName(type, nameof(BaseEntity.Id));

        return column.ForeignKey(primaryTableName, primaryColumnName).OnDelete(onDelete);
    }

    /// <summary>
    /// 建实体 TEntity 的表
    /// </summary>
    public static void TableFor<TEntity>(this ICreateExpressionRoot expressionRoot) where TEntity : BaseEntity
    {
        var type = typeof(TEntity);
        var builder = (CreateTableExpressionBuilder)expressionRoot.Table(NameCompatibilityManager.GetTableName(type));

        builder.RetrieveTableExpressions(type);
    }

    /// <summary>
    /// 实体的列：自增主键 Id，实体映射（EllevikEntityBuilder）定义的列，其余简单类型的可写公共属性各一列
    /// </summary>
    public static void RetrieveTableExpressions(this CreateTableExpressionBuilder builder, Type type)
    {
        // Id is added first, so its name is already in definedColumns later and the Id property is
        // not added a second time.
        builder.WithColumn(NameCompatibilityManager.GetColumnName(type, nameof(BaseEntity.Id))).AsInt32().PrimaryKey().Identity();

        // Only the assembly that declares IEntityBuilder is searched, and only the first
        // non-abstract match is used; it is created through its parameterless constructor.
        var entityBuilderType = typeof(IEntityBuilder).Assembly.GetTypes()
            .FirstOrDefault(t => !t.IsAbstract && typeof(EllevikEntityBuilder<>).MakeGenericType(type).IsAssignableFrom(t));

        if (entityBuilderType != null)
            ((IEntityBuilder)Activator.CreateInstance(entityBuilderType)).MapEntity(builder);

        // The names are captured after MapEntity, so columns from the entity builder take
        // precedence over automatic ones with the same name.
        var definedColumns = builder.Expression.Columns.Select(column => column.Name).ToList();

        foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetSetMethod() != null))
        {
            var columnName = NameCompatibilityManager.GetColumnName(type, property.Name);
            // Nullable<T> is unwrapped before the type lookup, so int? maps like int; enums and
            // class types other than string and byte[] have no entry and get no column.
            var underlyingType = Nullable.GetUnderlyingType(property.PropertyType);

            if (definedColumns.Contains(columnName) || !_typeMapping.TryGetValue(underlyingType ?? property.PropertyType, out var asType))
                continue;

            // For example, int? Count becomes a nullable Int32 column, while decimal Price becomes
            // a non-null decimal(18,4) column.
            var column = asType(builder.WithColumn(columnName));

            // 非可空值类型不可为空，其余可为空
            if (property.PropertyType.IsValueType && underlyingType == null)
                column.NotNullable();
            else
                column.Nullable();
        }
    }

    #endregion
}
