/*
 * Workflow record holding a title, description, display order and its approval users.
 */
using System.Collections.Generic;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Workflows
{
    public record WorkflowModel : BaseEllevikEntityModel
    {
        public WorkflowModel()
        {
            // Starts as an empty list so items can be added without a null check, though the
            // setter can replace it.
            ApprovalUserList = new List<ApprovalUserModel>();
        }
        public string Title { get; set; }
        public string Description { get; set; }
        public int DisplayOrder { get; set; }
        public IList<ApprovalUserModel> ApprovalUserList { get; set; }
    }
}
