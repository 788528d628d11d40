/*
 * Describes one approver on a workflow flow: who they are, whether and when they read it, and
 * their audit status, remark and time.
 */
using System;

namespace Ellevik.Api.Models.Workflows
{
    public record WorkflowFlowApprovalUserModel
    {
        public int WorkflowApprovalUserId { get; set; }
        public string FlowType { get; set; }
        public string Realname { get; set; }
        public string DeptName { get; set; }
        public string PhotoUrl { get; set; }
        public bool Read { get; set; }
        /// <summary>
        /// Nullable, so no value means no read time is recorded.
        /// </summary>
        public DateTime? ReadTime { get; set; }
        public string WorkflowAuditStatus { get; set; }
        public string ApprovalStatusText { get; set; }
        public string AuditRemark { get; set; }
        public DateTime? AuditTime { get; set; }
    }
}
