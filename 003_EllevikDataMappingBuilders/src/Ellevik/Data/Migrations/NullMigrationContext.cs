/*
 * Implements IMigrationContext with plain settable properties, so running a migration against it
 * only gathers its expressions and opens no connection.
 */
using System;
using System.Collections.Generic;
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;

namespace Ellevik.Data.Migrations;

/// <summary>
/// 只收集表达式、不连数据库的迁移上下文（用于读取实体的建表定义）
/// </summary>
public partial class NullMigrationContext : IMigrationContext
{
    public IServiceProvider ServiceProvider { get; set; }

    /// <summary>
    /// Starts as an empty list that each migration call appends to.
    /// </summary>
    public ICollection<IMigrationExpression> Expressions { get; set; } = new List<IMigrationExpression>();

    public IQuerySchema QuerySchema { get; set; }

    public string Connection { get; set; }
}
