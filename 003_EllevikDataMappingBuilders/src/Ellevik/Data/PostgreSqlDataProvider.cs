/*
 * Implements the PostgreSQL data provider. It builds linq2db options from the saved connection
 * string and can create the database through the postgres maintenance database. It runs the
 * FluentMigrator migrations found in the SchemaMigration assembly and performs entity writes and
 * queries. Each write method opens its own DataConnection from CreateDataConnection and disposes
 * it on return, so calls share no connection. InitializeDatabase connects to the configured
 * database, so that database must already exist or have been made by CreateDatabase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Data.Mapping;
using Ellevik.Data.Migrations.Installation;
using FluentMigrator.Runner;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider;
using LinqToDB.DataProvider.PostgreSQL;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;

namespace Ellevik.Data;

/// <summary>
/// PostgreSQL 数据提供程序
/// </summary>
public partial class PostgreSqlDataProvider : IEllevikDataProvider
{
    #region Fields

    /// <summary>
    /// One linq2db provider shared by all instances; here it only supplies the name and provider
    /// used to fetch the Ellevik mapping schema.
    /// </summary>
    private static readonly IDataProvider _linqToDbDataProvider = PostgreSQLTools.GetDataProvider(PostgreSQLVersion.v15);

    #endregion

    #region Utilities

    /// <summary>
    /// 当前连接字符串
    /// </summary>
    protected virtual string GetConnectionString() => DataSettingsManager.LoadSettings().ConnectionString;

    /// <summary>
    /// linq2db 选项：PostgreSQL，标识符总加引号（与 FluentMigrator 建表一致），Ellevik 映射
    /// </summary>
    protected virtual DataOptions GetDataOptions() => new DataOptions()
        .UsePostgreSQL(GetConnectionString(), PostgreSQLVersion.v15, options => options with { IdentifierQuoteMode = PostgreSQLIdentifierQuoteMode.Quote })
        .UseMappingSchema(EllevikMappingSchema.GetMappingSchema(_linqToDbDataProvider.Name, _linqToDbDataProvider));

    /// <summary>
    /// 新建数据连接
    /// </summary>
    protected virtual DataConnection CreateDataConnection() => new(GetDataOptions());

    /// <summary>
    /// 能否连上配置的数据库
    /// </summary>
    protected virtual bool DatabaseExists()
    {
        // Any failure to open counts as "not existing", whether the database is missing, the
        // server is unreachable or the credentials are refused.
        try
        {
            using var connection = new NpgsqlConnection(GetConnectionString());
            connection.Open();
            return true;
        }
        catch
        {
            return false;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// 数据库不存在时经维护库 postgres 创建；PostgreSQL 建库不另设排序规则（collation 不使用）
    /// </summary>
    public virtual void CreateDatabase(string collation, int triesToConnect = 10)
    {
        // A database that can already be opened is left as it is.
        if (DatabaseExists())
            return;

        var builder = new NpgsqlConnectionStringBuilder(GetConnectionString());
        var databaseName = builder.Database;
        // The target cannot be connected to yet, so the same server and credentials are reused
        // against the postgres database to issue the command.
        builder.Database = "postgres";

        using (var connection = new NpgsqlConnection(builder.ConnectionString))
        {
            connection.Open();
            // The name is wrapped in double quotes, with any embedded quote doubled, so it is
            // taken as a quoted identifier and its case is kept.
            using var command = new NpgsqlCommand($"CREATE DATABASE \"{databaseName.Replace("\"", "\"\"")}\"", connection);
            command.ExecuteNonQuery();
        }

        // 等待新库可连接
        for (var tries = 0; !DatabaseExists(); tries++)
        {
            // With the default of 10, the database is checked 11 times with a one-second pause
            // between checks, then the method throws.
            if (tries >= triesToConnect)
                throw new Exception("Unable to connect to the new database. Please try one more time");

            Thread.Sleep(1000);
        }
    }

    /// <summary>
    /// 执行迁移（SchemaMigration、Indexes）建表
    /// </summary>
    public virtual void InitializeDatabase()
    {
        // A private service provider used only for this migration run and disposed when the method
        // returns; passing false to BuildServiceProvider turns off scope validation.
        using var serviceProvider = new ServiceCollection()
            .AddFluentMigratorCore()
            .ConfigureRunner(rb => rb.AddPostgres()
                .WithGlobalConnectionString(GetConnectionString())
                .ScanIn(typeof(SchemaMigration).Assembly).For.Migrations())
            .BuildServiceProvider(false);

        using var scope = serviceProvider.CreateScope();
        // MigrateUp applies every scanned migration not yet recorded as applied in the database.
        scope.ServiceProvider.GetRequiredService<IMigrationRunner>().MigrateUp();
    }

    public virtual async Task<TEntity> InsertEntityAsync<TEntity>(TEntity entity) where TEntity : BaseEntity
    {
        using var dataConnection = CreateDataConnection();
        // Inserts the row and writes the generated identity back into Id, so the caller's own
        // instance comes back with its key set.
        entity.Id = await dataConnection.InsertWithInt32IdentityAsync(entity);

        return entity;
    }

    public virtual async Task UpdateEntityAsync<TEntity>(TEntity entity) where TEntity : BaseEntity
    {
        using var dataConnection = CreateDataConnection();
        // linq2db matches the row to update by the primary key taken from the mapping schema.
        await dataConnection.UpdateAsync(entity);
    }

    public virtual async Task DeleteEntityAsync<TEntity>(TEntity entity) where TEntity : BaseEntity
    {
        using var dataConnection = CreateDataConnection();
        // The row to delete is matched by primary key in the same way as in an update.
        await dataConnection.DeleteAsync(entity);
    }

    public virtual async Task BulkInsertEntitiesAsync<TEntity>(IEnumerable<TEntity> entities) where TEntity : BaseEntity
    {
        using var dataConnection = CreateDataConnection();
        // MultipleRows sends the entities as multi-row INSERT statements rather than the
        // PostgreSQL binary copy.
        await dataConnection.BulkCopyAsync(new BulkCopyOptions { BulkCopyType = BulkCopyType.MultipleRows }, entities);
    }

    /// <summary>
    /// 实体查询：DataContext 每次查询自行开闭连接，可跨仓储联接
    /// </summary>
    public virtual IQueryable<TEntity> GetTable<TEntity>() where TEntity : BaseEntity
    {
        // The returned IQueryable can be composed and run later, because the DataContext opens and
        // closes a connection for each query it runs.
        return new DataContext(GetDataOptions()).GetTable<TEntity>();
    }

    #endregion
}
