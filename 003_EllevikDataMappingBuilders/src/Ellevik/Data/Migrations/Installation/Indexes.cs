/*
 * Creates the database's indexes at installation time: unique indexes on each table's Gid column,
 * composite non-clustered indexes for the main list queries, and single-column lookup indexes for
 * system tables. Every index is created only if its table already exists, so an installation that
 * lacks a table simply skips that table's indexes. Because the class derives from
 * AutoReversingMigration, FluentMigrator builds the rollback by dropping whatever indexes Up
 * created, so no Down method is written.
 */
using FluentMigrator;

namespace Ellevik.Data.Migrations.Installation
{
    #region 数据索引

    /// <summary>
    /// 数据库索引
    /// </summary>
    [EllevikMigration("2024/07/10 00:00:00", "Ellevik.Data base indexes", MigrationProcessType.Installation)]
    public class Indexes : AutoReversingMigration
    {
        /// <summary>
        /// Each Schema.Table(...).Exists() check runs against the live schema while Up is building
        /// its expressions, and only the Create calls whose check passes are queued for the runner.
        /// A missing table therefore raises no error and leaves no record that its index was
        /// skipped. Index names are global to the schema on some databases, which is why every name
        /// carries its table name or query name.
        /// </summary>
        public override void Up()
        {
            /* 账号 */

            // #300 Userinfo Gid
            if (Schema.Table("Userinfo").Exists())
                Create.Index("IX_Userinfo_Gid").OnTable("Userinfo").OnColumn("Gid").Ascending().WithOptions().Unique();
            // Role gets its own Exists check instead of sharing the Userinfo check, so either
            // table can be present without the other. Unique() makes index creation fail if rows
            // already share a Gid, so any seeded data must have distinct Gid values before this
            // runs.
            if (Schema.Table("Role").Exists())
                Create.Index("IX_Role_Gid").OnTable("Role").OnColumn("Gid").Ascending().WithOptions().Unique();
            // #301 GetUserinfo
            if (Schema.Table("Userinfo").Exists())
                Create.Index("IX_GetUserinfo").OnTable("Userinfo")
                .OnColumn("StoreId").Ascending()
                .OnColumn("Deleted").Ascending()
                .OnColumn("Active").Ascending()
                .OnColumn("Mobile").Ascending()
                .OnColumn("Email").Ascending()
                .OnColumn("Username").Ascending()
                .OnColumn("Realname").Ascending()
                .OnColumn("IdNumber").Ascending()
                .OnColumn("LastLoginDateUtc").Descending()
                .WithOptions().NonClustered();
            // #302 GetRoles
            if (Schema.Table("Role").Exists())
                Create.Index("IX_GetRoles").OnTable("Role")
                .OnColumn("StoreId").Ascending()
                .OnColumn("RoleName").Ascending()
                .OnColumn("DisplayOrder").Ascending()
                .WithOptions().NonClustered();

            /* 广告 */

            // #400 AdvertisingIds Gid
            if (Schema.Table("Advertising").Exists())
                Create.Index("IX_Advertising_Gid").OnTable("Advertising").OnColumn("Gid").Ascending().WithOptions().Unique();

            // #401 Advertising
            if (Schema.Table("Advertising").Exists())
                Create.Index("IX_GetAdvertisings").OnTable("Advertising")
                .OnColumn("StoreId").Ascending()
                .OnColumn("LanguageId").Ascending()
                .OnColumn("AdvertisingTypeId").Ascending()
                .OnColumn("Published").Ascending()
                .OnColumn("DisplayOrder").Ascending()
                .WithOptions().NonClustered();
            // #402 AdvertisingType
            if (Schema.Table("AdvertisingType").Exists())
                Create.Index("IX_GetAdvertisingTypes").OnTable("AdvertisingType")
                .OnColumn("StoreId").Ascending()
                .OnColumn("Deleted").Ascending()
                .OnColumn("DisplayOrder").Ascending()
                .WithOptions().NonClustered();

            /* 文件 */

            // #500 CloudFileIds Gid
            if (Schema.Table("CloudFile").Exists())
                Create.Index("IX_CloudFile_Gid").OnTable("CloudFile").OnColumn("Gid").Ascending().WithOptions().Unique();
            // CloudFileCategory is checked separately from CloudFile, so the category index is
            // created even when the CloudFile table is absent, and the reverse.
            if (Schema.Table("CloudFileCategory").Exists())
                Create.Index("IX_CloudFileCategory_Gid").OnTable("CloudFileCategory").OnColumn("Gid").Ascending().WithOptions().Unique();
            // #501 GetCloudFiles
            if (Schema.Table("CloudFile").Exists())
                Create.Index("IX_GetCloudFiles").OnTable("CloudFile")
                .OnColumn("StoreId").Ascending()
                .OnColumn("Published").Ascending()
                .OnColumn("Title").Ascending()
                .OnColumn("IsNew").Ascending()
                .OnColumn("OnTop").Ascending()
                .WithOptions().NonClustered();

            /* 系统 */

            if (Schema.Table("GenericAttributeRecord").Exists())
                Create.Index("IX_GenericAttribute_EntityId_KeyGroup").OnTable("GenericAttributeRecord").OnColumn("EntityId")
                  .Ascending().OnColumn("KeyGroup").Ascending().WithOptions().NonClustered();

            // NonClustered without Unique allows several Setting rows with the same Name; the
            // index only speeds up lookups by name.
            if (Schema.Table("Setting").Exists())
                Create.Index("IX_Setting_Name").OnTable("Setting").OnColumn("Name").Ascending().WithOptions().NonClustered();

            // The region tables Country, StateProvince, City and CityArea each get a plain index
            // on their name column, which speeds up searches and sorts by name without forcing
            // names to be distinct.
            if (Schema.Table("Country").Exists())
                Create.Index("IX_Country_CountryName").OnTable("Country").OnColumn("CountryName").Ascending().WithOptions().NonClustered();

            // StateProvinceName is indexed on its own, so a search by name alone can seek on this
            // index without knowing the country.
            if (Schema.Table("StateProvince").Exists())
                Create.Index("IX_StateProvince_StateProvinceName").OnTable("StateProvince").OnColumn("StateProvinceName").Ascending().WithOptions().NonClustered();

            // CityName has the same single-column, non-unique index as the other region tables.
            if (Schema.Table("City").Exists())
                Create.Index("IX_City_CityName").OnTable("City").OnColumn("CityName").Ascending().WithOptions().NonClustered();

            // CityAreaName follows the same pattern and is the last of the region name indexes.
            if (Schema.Table("CityArea").Exists())
                Create.Index("IX_CityArea_CityAreaName").OnTable("CityArea").OnColumn("CityAreaName").Ascending().WithOptions().NonClustered();

            // #900 Language
            if (Schema.Table("Language").Exists())
                Create.Index("IX_Language_LanguageCulture_UniqueCode").OnTable("Language").OnColumn("LanguageCulture").Ascending().OnColumn("UniqueCode").Ascending().WithOptions().NonClustered();

            #region 产品文章

            // Composite indexes such as IX_GetNews below can seek only on a leading prefix of
            // their columns. A query must filter on StoreId, then Deleted, and so on, to get a
            // seek; filtering on Published alone cannot seek on this index.
            if (Schema.Table("News").Exists())
                Create.Index("IX_News_Gid").OnTable("News").OnColumn("Gid").Ascending().WithOptions().Unique();
            // #1020 GetNews
            if (Schema.Table("News").Exists())
                Create.Index("IX_GetNews").OnTable("News")
                .OnColumn("StoreId").Ascending()
                .OnColumn("Deleted").Ascending()
                .OnColumn("Published").Ascending()
                .OnColumn("LanguageId").Ascending()
                .OnColumn("OnTop").Ascending()
                .OnColumn("CreatedUtc").Ascending()
                .WithOptions().NonClustered();
            // #1025 GetNewsCategories
            if (Schema.Table("NewsCategory").Exists())
                Create.Index("IX_GetNewsCategories").OnTable("NewsCategory")
                .OnColumn("StoreId").Ascending()
                .OnColumn("Published").Ascending()
                .OnColumn("DisplayOrder").Ascending()
                .WithOptions().NonClustered();
            // #1100 ProductIds Gid
            if (Schema.Table("Product").Exists())
                Create.Index("IX_Product_Gid").OnTable("Product").OnColumn("Gid").Ascending().WithOptions().Unique();
            // ProductCategory's Gid index is independent of the Product check above it. The
            // IX_GetProducts index that follows leads with Deleted instead of StoreId, so it
            // serves product queries that do not filter by store.
            if (Schema.Table("ProductCategory").Exists())
                Create.Index("IX_ProductCategory_Gid").OnTable("ProductCategory").OnColumn("Gid").Ascending().WithOptions().Unique();
            // #1105 GetProducts
            if (Schema.Table("Product").Exists())
                Create.Index("IX_GetProducts").OnTable("Product")
                .OnColumn("Deleted").Ascending()
                .OnColumn("Published").Ascending()
                .OnColumn("DisplayOrder").Ascending()
                .OnColumn("CreatedUtc").Ascending()
                .WithOptions().NonClustered();
            // #1110 ProductFieldKey
            if (Schema.Table("ProductFieldRecord").Exists())
                Create.Index("IX_ProductFieldRecord_Key").OnTable("ProductFieldRecord").OnColumn("Key").Ascending().WithOptions().NonClustered();

            #endregion
        }
    }
    #endregion
}
