using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Customers;

/// <summary>
/// Represents a customer attribute value entity builder
/// </summary>
public class CustomerAttributeValueBuilder : EllevikEntityBuilder<CustomerAttributeValue>
{
    #region Methods

    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // The AttributeId column takes its name from NameCompatibilityManager rather than from
        // nameof. Deleting a CustomerAttribute also deletes every value row linked to it.
        table.WithColumn(nameof(CustomerAttribute.Name)).AsString(500).NotNullable()
            .WithColumn(NameCompatibilityManager.GetColumnName(typeof(CustomerAttributeValue), nameof(CustomerAttributeValue.AttributeId))).AsInt32().ForeignKey<CustomerAttribute>(onDelete: Rule.Cascade);
    }

    #endregion
}
