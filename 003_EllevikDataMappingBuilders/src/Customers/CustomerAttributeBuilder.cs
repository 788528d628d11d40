/*
 * Adds two required string columns, Name and Key, each up to 50 characters, to the
 * CustomerAttribute table definition.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Customers
{
    public class CustomerAttributeBuilder : EllevikEntityBuilder<CustomerAttribute>
    {


        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(CustomerAttribute.Name)).AsString(50).NotNullable()
            .WithColumn(nameof(CustomerAttribute.Key)).AsString(50).NotNullable();
        }
    }
}
