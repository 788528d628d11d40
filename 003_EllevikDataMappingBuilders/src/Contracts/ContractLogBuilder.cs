/*
 * Declares the ContractLog table: a required message text, an optional IP address string of up to
 * 200 characters, and integer columns for Userinfo and Contract through the ForeignKey extension.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Contracts;

public class ContractLogBuilder : EllevikEntityBuilder<ContractLog>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // FullMessage calls AsString() with no length, which leaves its size to the FluentMigrator
        // generator for the target database.
        table
            .WithColumn(nameof(ContractLog.FullMessage)).AsString().NotNullable()
            .WithColumn(nameof(ContractLog.IpAddress)).AsString(200).Nullable()
            .WithColumn(nameof(ContractLog.UserinfoId)).AsInt32().ForeignKey<Userinfo>()
            .WithColumn(nameof(ContractLog.ContractId)).AsInt32().ForeignKey<Contract>();
    }
}
