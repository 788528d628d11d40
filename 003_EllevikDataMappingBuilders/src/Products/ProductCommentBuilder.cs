/*
 * Maps ProductComment to a table with optional text of up to 500 characters.
 */
using FluentMigrator.Builders.Create.Table;
using Ellevik.Data.Mapping;
using Ellevik.Core.Domain.Products;
using Ellevik.Data.Extensions;

using Ellevik.Core.Domain.Account;

namespace Ellevik.Data.Mapping.Builders.Products;


/// <summary>
/// Product comment builder
/// </summary>
public class ProductCommentBuilder : EllevikEntityBuilder<ProductComment>
{
    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // The chain links each comment to a product and to a user by integer keys whose targets
        // are the Product and Userinfo tables.
        table
                .WithColumn(nameof(ProductComment.CommentText)).AsString(500).Nullable()
             .WithColumn(nameof(ProductComment.ProductId)).AsInt32().ForeignKey<Product>()
             .WithColumn(nameof(ProductComment.UserinfoId)).AsInt32().ForeignKey<Userinfo>()
            ;
    }
}
