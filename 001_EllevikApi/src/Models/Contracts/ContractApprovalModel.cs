using Ellevik.Api.Framework.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace Ellevik.Api.Models.Contracts
{
    /// <summary>
    /// 合同审批单
    /// </summary>
    public record ContractApprovalModel : BaseEllevikEntityModel
    {
        /// <summary>
        /// 审批单Gid
        /// </summary>
        public Guid Gid { get; set; }
    }
}
