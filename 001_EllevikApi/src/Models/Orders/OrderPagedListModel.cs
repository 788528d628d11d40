using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Orders
{
	/// <summary>
	/// 订单列表管理视图模型
	/// </summary>
	public record OrderPagedListModel:BasePagedModel
	{
	}
}
