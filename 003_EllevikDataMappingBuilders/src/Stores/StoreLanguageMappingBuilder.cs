/*
 * Maps StoreLanguage as a link table between Store and Language.
 */
using System.Data;
using FluentMigrator.Builders.Create.Table;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Stores;
using Ellevik.Data.Extensions;

namespace Ellevik.Data.Mapping.Builders.Stores;

/// <summary>
/// StoreLanguageMapping表构建器
/// </summary>
public class StoreLanguageMappingBuilder : EllevikEntityBuilder<StoreLanguage>
{
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Both keys cascade, so deleting a store or a language removes its pairings. This mapping
        // sets no uniqueness rule on the pair.
        table.WithColumn(nameof(StoreLanguage.StoreId)).AsInt32().ForeignKey<Store>(onDelete: Rule.Cascade)
             .WithColumn(nameof(StoreLanguage.LanguageId)).AsInt32().ForeignKey<Language>(onDelete: Rule.Cascade);
    }
}
