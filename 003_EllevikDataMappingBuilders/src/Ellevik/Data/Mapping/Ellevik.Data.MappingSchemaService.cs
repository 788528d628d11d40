/*
 * Builds and caches table metadata for entity types, and hands out one shared LinqToDB mapping
 * schema. GetEntityDescriptor runs an entity's column mappings against a throwaway FluentMigrator
 * table expression. It then copies the resulting columns into an EllevikEntityDescriptor, which is
 * cached per type. GetMappingSchema creates the MappingSchema on the first call and registers a
 * FluentMigrator-based metadata reader on it. Later calls return the same instance and ignore
 * their arguments.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Ellevik.Core;
using Ellevik.Core.Infrastructure;
using Ellevik.Data.Extensions;
using LinqToDB.DataProvider;
using LinqToDB.Mapping;
using LinqToDB.Metadata;

namespace Ellevik.Data.Mapping
{
    public static class EllevikMappingSchema
    {
        private static ConcurrentDictionary<Type, EllevikEntityDescriptor> EntityDescriptors { get; } =
            new ConcurrentDictionary<Type, EllevikEntityDescriptor>();

        public static EllevikEntityDescriptor GetEntityDescriptor(Type entityType)
        {
            // Types not derived from BaseEntity get null instead of a descriptor, and nothing is
            // cached for them.
            if (!typeof(BaseEntity).IsAssignableFrom(entityType))
                return null;

            // Under contention GetOrAdd may run this factory more than once, but only one
            // descriptor is stored and returned for each type.
            return EntityDescriptors.GetOrAdd(entityType, t =>
            {
                var tableName = NameCompatibilityManager.GetTableName(t);

                var table = new FluentMigrator.Builders.Create.Table.CreateTableExpressionBuilder(
                    new FluentMigrator.Expressions.CreateTableExpression { TableName = tableName },
                    new Ellevik.Data.Migrations.NullMigrationContext());

                table.RetrieveTableExpressions(t);

                var descriptor = new EllevikEntityDescriptor
                {
                    EntityName = tableName,
                    SchemaName = table.Expression.SchemaName,
                    Fields =
                        table.Expression.Columns
                            .Select(column => new EllevikEntityFieldDescriptor
                            {
                                Name = column.Name,
                                IsPrimaryKey = column.IsPrimaryKey,
                                IsNullable = column.IsNullable,
                                Size = column.Size,
                                Precision = column.Precision,
                                IsIdentity = column.IsIdentity,
                                Type = column.Type ?? System.Data.DbType.String
                            }).ToList()
                };

                return descriptor;
            });
        }


        public static MappingSchema GetMappingSchema(string configurationName, IDataProvider mappings)
        {
            if (Singleton<MappingSchema>.Instance == null)
            {
                Singleton<MappingSchema>.Instance = new MappingSchema(configurationName, mappings.MappingSchema);
                // The reader is added only when the schema is created, so repeated calls do not
                // register it again.
                Singleton<MappingSchema>.Instance.AddMetadataReader(new FluentMigratorMetadataReader());
            }

            return Singleton<MappingSchema>.Instance;
        }
    }
}
