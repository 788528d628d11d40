/*
 * Maps CurrentAccountType, adding only a required name column of up to 200 characters.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Finance;
using Ellevik.Data.Mapping.Builders;

namespace Ellevik.Data.Mapping.Finance
{
    public   class CurrentAccountTypeBuilder:EllevikEntityBuilder<CurrentAccountType>
    {    public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn("CurrentAccountTypeName").AsString(200).NotNullable();
        }
    }
}
