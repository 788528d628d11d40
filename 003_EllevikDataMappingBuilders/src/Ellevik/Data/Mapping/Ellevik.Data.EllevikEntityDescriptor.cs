/*
 * Plain data holders that describe a mapped table: its name, its schema, and one field entry per
 * column with key, identity, nullability, size, precision and database type. EllevikMappingSchema
 * fills these from a FluentMigrator table expression and caches one for each entity type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using FluentMigrator.Builders.Create.Table;
using FluentMigrator.Expressions;
using Ellevik.Core;
using Ellevik.Core.Infrastructure;
using LinqToDB.DataProvider;
using LinqToDB.Mapping;
using LinqToDB.Metadata;

namespace Ellevik.Data.Mapping
{
    public class EllevikEntityDescriptor
    {
        public EllevikEntityDescriptor()
        {
            // Fields starts as an empty list, so callers can add to it or enumerate it without a
            // null check.
            Fields = new List<EllevikEntityFieldDescriptor>();
        }

        public string EntityName { get; set; }

        public string SchemaName { get; set; }

        public ICollection<EllevikEntityFieldDescriptor> Fields { get; set; }
    }

    public class EllevikEntityFieldDescriptor
    {
        public string Name { get; set; }

        public bool IsIdentity { get; set; }

        /// <summary>
        /// This stays nullable so the column definition's value is carried over as it is.
        /// </summary>
        public bool? IsNullable { get; set; }

        public bool IsPrimaryKey { get; set; }

        public bool IsUnique { get; set; }

        public int? Precision { get; set; }

        public int? Size { get; set; }

        /// <summary>
        /// When a column has no DbType, EllevikMappingSchema records it as String.
        /// </summary>
        public System.Data.DbType Type { get; set; }
    }
}
