/*
 * Defines the customer contacts table through FluentMigrator's fluent column chain in MapEntity.
 * Every contact row references a Customer through a foreign key that requests cascade delete, so
 * removing a customer also removes its contacts.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data.Extensions;
using System.Data;

namespace Ellevik.Data.Mapping.Builders.Customers;

/// <summary>
/// Represents a customer contact entity builder
/// </summary>
public class CustomerContactsBuilder : EllevikEntityBuilder<CustomerContacts>
{
    #region Methods

    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Only Gid and the contact name are NotNullable, and the name is capped at 20 characters.
        // Gender, the phone numbers and the messaging fields are optional strings of 10 to 50
        // characters.
        table.WithColumn(nameof(CustomerContacts.Gid)).AsGuid().NotNullable()
            .WithColumn(nameof(CustomerContacts.CustomerContactsName)).AsString(20).NotNullable()
            .WithColumn(nameof(CustomerContacts.Gender)).AsString(10).Nullable()
            .WithColumn(nameof(CustomerContacts.Job)).AsString(20).Nullable()
            .WithColumn(nameof(CustomerContacts.Tel)).AsString(20).Nullable()
            .WithColumn(nameof(CustomerContacts.Mobile)).AsString(20).Nullable()
            .WithColumn(nameof(CustomerContacts.Email)).AsString(50).Nullable()
            .WithColumn(nameof(CustomerContacts.QQ)).AsString(50).Nullable()
            .WithColumn(nameof(CustomerContacts.Weixin)).AsString(50).Nullable()
            .WithColumn(nameof(CustomerContacts.CustomerId)).AsInt32().ForeignKey<Customer>(onDelete: Rule.Cascade);
    }

    #endregion
}
