using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Orders
{

	/// <summary>
	/// 订单列表过滤模型
	/// </summary>
	public record OrderListPreModel:BaseSourceModel
	{
		/// <summary>
		/// 标题
		/// </summary>
		public string PanelHeadTitle { get; set; }
		/// <summary>
		/// 订单状态
		/// </summary>
		public int OrderStatusId { get; set; }
		/// <summary>
		/// 关键词
		/// </summary>
		public string SearchText { get; set; }
		
		/// <summary>
		/// 产品下拉列表
		/// </summary>
		public IEnumerable<SelectListItem> ProductCategoryList { get; set; }
		/// <summary>
		/// 用户下拉列表
		/// </summary>
		public IEnumerable<SelectListItem> UserinfoList { get; set; }

	}
}
