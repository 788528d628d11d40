/*
 * Maps the Userinfo table, which is mostly optional string columns of 20 to 200 characters.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Account;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Account;

public class UserinfoBuilder : EllevikEntityBuilder<Userinfo>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Gid and LanguageId are the only columns marked NotNullable, and every other column here
        // accepts null. LanguageId is a plain integer with no ForeignKey call. Birthday is stored
        // as a 50-character string, not a date type.
        table.WithColumn(nameof(Userinfo.Gid)).AsGuid().NotNullable()
            .WithColumn(nameof(Userinfo.UserinfoNo)).AsString(50).Nullable()
            .WithColumn(nameof(Userinfo.Realname)).AsString(50).Nullable()
            .WithColumn(nameof(Userinfo.IdNumber)).AsString(50).Nullable()
            .WithColumn(nameof(Userinfo.Gender)).AsString(20).Nullable()
            .WithColumn(nameof(Userinfo.Username)).AsString(50).Nullable()
            .WithColumn(nameof(Userinfo.Mobile)).AsString(20).Nullable()
            .WithColumn(nameof(Userinfo.Email)).AsString(200).Nullable()
            .WithColumn(nameof(Userinfo.EmailToRevalidate)).AsString(200).Nullable()
            .WithColumn(nameof(Userinfo.Birthday)).AsString(50).Nullable()
            .WithColumn(nameof(Userinfo.LanguageId)).AsInt32().NotNullable()
            .WithColumn(nameof(Userinfo.AdminComment)).AsString(200).Nullable()
            .WithColumn(nameof(Userinfo.SystemName)).AsString(100).Nullable()
            .WithColumn(nameof(Userinfo.LastIpAddress)).AsString(50).Nullable();
    }
}
