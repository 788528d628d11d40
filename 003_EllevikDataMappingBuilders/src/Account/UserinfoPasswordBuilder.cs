/*
 * Maps a user's password storage: a required Password of up to 100 characters, an optional
 * PasswordSalt of the same length, and a UserinfoId that references Userinfo with Rule.Cascade.
 */
using System.Data;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Account;

public class UserinfoPasswordBuilder : EllevikEntityBuilder<UserinfoPassword>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        table.WithColumn(nameof(UserinfoPassword.Password)).AsString(100).NotNullable()
            .WithColumn(nameof(UserinfoPassword.PasswordSalt)).AsString(100).Nullable()
            .WithColumn(nameof(UserinfoPassword.UserinfoId)).AsInt32().ForeignKey<Userinfo>(null, null, Rule.Cascade);
    }
}
