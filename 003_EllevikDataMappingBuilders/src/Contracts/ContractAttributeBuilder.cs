using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Data.Mapping.Builders.Contracts;

/// <summary>
/// Represents a contract attribute entity builder
/// </summary>
public class ContractAttributeBuilder : EllevikEntityBuilder<ContractAttribute>
{
    #region Methods

    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Name and Key are both required and limited to 50 characters. No uniqueness is declared
        // for either column here.
        table.WithColumn(nameof(ContractAttribute.Name)).AsString(50).NotNullable()
            .WithColumn(nameof(ContractAttribute.Key)).AsString(50).NotNullable();
    }

    #endregion
}
