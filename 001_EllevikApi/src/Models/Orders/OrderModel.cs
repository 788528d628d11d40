using Ellevik.Api.Framework.Models;
using Ellevik.Core.Domain.Orders;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Orders
{
	/// <summary>
	/// 订单视图模型
	/// </summary>
	public record OrderModel : BaseEllevikEntityModel
	{
		/// <summary>
		/// Starts the three dropdown sources as empty arrays, not null, so a view can enumerate
		/// them before a controller fills them.
		/// </summary>
		public OrderModel()
		{
			// SelectedContract and OrderSettings get no default here and stay null until assigned;
			// check them before use.
			ContractList = Array.Empty<SelectListItem>();
			ProductCategoryList = Array.Empty<SelectListItem>();
			SupplierList = Array.Empty<SelectListItem>();
		}
		/// <summary>
		/// GID
		/// </summary>
		public string Gid
		{
			get;
			set;
		}

		/// <summary>
		/// 合同GID
		/// </summary>
		public string ContractGid
		{
			get;
			set;
		}

		/// <summary>
		/// 订单编号
		/// </summary>
		public string OrderNo
		{
			get;
			set;
		}

		/// <summary>
		/// 产品大类
		/// </summary>
		public string SystemName { get; set; }

		/// <summary>
		/// 是否自制
		/// </summary>
		public bool SelfProduced { get; set; }

		/// <summary>
		/// 供应商GID
		/// </summary>
		public string SupplierGid { get; set; }

		/// <summary>
		/// 计划完成时间
		/// </summary>
		public string PlannedCompletionDate { get; set; }

		/// <summary>
		/// 备注
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// 业务员
		/// </summary>
		public string Realname { get; set; }

		/// <summary>
		/// 是否为全部解锁编辑权限
		/// </summary>
		public bool UnlockOperate { get; set; }

		/// <summary>
		/// 已选合同
		/// </summary>
		public SelectListItem SelectedContract { get; set; }


		/// <summary>
		/// 订单配置
		/// </summary>
		public OrderSettings OrderSettings { get; set; }

		/// <summary>
		/// 合同列表
		/// </summary>
		public IEnumerable<SelectListItem> ContractList { get; set; }
		/// <summary>
		/// 产品大类
		/// </summary>
		public IEnumerable<SelectListItem> ProductCategoryList { get; set; }
		/// <summary>
		/// 供应商列表
		/// </summary>
		public IEnumerable<SelectListItem> SupplierList { get; set; }
	}
}
