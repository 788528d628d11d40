using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products
{
    /// <summary>
    /// 配置表模型
    /// </summary>
    public record ProductCategoryShowModel: BaseEllevikEntityModel
    {
        /// <summary>
        /// 分類名称
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 是否发布
        /// </summary>
        public bool Published { get; set; }

        /// <summary>
        /// 顯示顺序
        /// </summary>
        public int DisplayOrder { get; set; }

    }
}
