/*
 * Marks a class as a FluentMigrator migration whose version is the tick count of a timestamp
 * string, and records when that migration is meant to run.
 */
using System;
using System.Globalization;
using FluentMigrator;

namespace Ellevik.Data.Migrations;

/// <summary>
/// 迁移特性：版本号取自日期时间（yyyy/MM/dd HH:mm:ss）的 Ticks
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public partial class EllevikMigrationAttribute : MigrationAttribute
{
    /// <summary>
    /// The string must match the format exactly, using the invariant culture, or ParseExact throws;
    /// later timestamps give larger versions, and those versions set the migration order.
    /// </summary>
    public EllevikMigrationAttribute(string dateTime, string description, MigrationProcessType targetMigrationProcess = MigrationProcessType.NoMatter)
        : base(DateTime.ParseExact(dateTime, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture).Ticks, description)
    {
        TargetMigrationProcess = targetMigrationProcess;
    }

    /// <summary>
    /// 执行时机
    /// </summary>
    public MigrationProcessType TargetMigrationProcess { get; set; }
}
