using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Contracts;

namespace Ellevik.Data.Mapping.Builders.Contracts;

/// <summary>
/// Represents a ChargeType entity builder
/// </summary>
public class ChargeTypeBuilder : EllevikEntityBuilder<ChargeType>
{
    #region Methods

    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Each charge type needs a name of up to 50 characters.
        table.WithColumn(nameof(ChargeType.ChargeTypeName)).AsString(50).NotNullable();
    }

    #endregion
}
