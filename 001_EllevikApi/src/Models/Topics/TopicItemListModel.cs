/*
 * Record carrying a topic's title, description and picture URL on top of the shared entity base
 * model.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Topics
{
    public record TopicItemListModel : BaseEllevikEntityModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string PictureUrl { get; set; }
    }
}
