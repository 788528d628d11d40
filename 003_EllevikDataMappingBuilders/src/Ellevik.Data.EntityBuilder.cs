/*
 * Base for per-entity mappers that add an entity's columns to a FluentMigrator table builder.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core;

namespace Ellevik.Data.Mapping.Builders
{
    public abstract class EllevikEntityBuilder<TEntity> : IEntityBuilder where TEntity : BaseEntity 
    {
        public abstract void MapEntity(CreateTableExpressionBuilder table);
    }
}
