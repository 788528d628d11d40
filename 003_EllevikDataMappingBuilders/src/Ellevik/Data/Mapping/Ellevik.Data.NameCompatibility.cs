/*
 * Name-override provider with no entries. Both properties build a new empty dictionary on every
 * read, so it supplies no table or column name overrides.
 */
using System;
using System.Collections.Generic;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Finance;
namespace Ellevik.Data.Mapping
{
    public class BaseNameCompatibility : INameCompatibility
    {
        public Dictionary<Type, string> TableNames => new Dictionary<Type, string>
        {
        };

        public Dictionary<(Type type, string memberName), string> ColumnName => new Dictionary<(Type type, string memberName), string>
        {
        };
    }
}
