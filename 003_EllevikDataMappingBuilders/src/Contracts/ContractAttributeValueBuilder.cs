using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Contracts;

/// <summary>
/// Represents a contract attribute value entity builder
/// </summary>
public class ContractAttributeValueBuilder : EllevikEntityBuilder<ContractAttributeValue>
{
    #region Methods

    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Values allow up to 500 characters, ten times the attribute name length. Deleting a
        // ContractAttribute also deletes all of its values.
        table.WithColumn(nameof(ContractAttribute.Name)).AsString(500).NotNullable()
            .WithColumn(NameCompatibilityManager.GetColumnName(typeof(ContractAttributeValue), nameof(ContractAttributeValue.AttributeId))).AsInt32().ForeignKey<ContractAttribute>(onDelete: Rule.Cascade);
    }

    #endregion
}
