namespace Ellevik.Api.Models.Orders
{
	/// <summary>
	/// 订单概览视图模型
	/// </summary>
	public record OrderOverviewModel
	{
		/// <summary>
		/// 标题（订单编号、合同编号、客户名称）
		/// </summary>
		public string OrderTitle { get; set; }
		/// <summary>
		/// 订单总重量
		/// </summary>
		public decimal OrderTotalWeight { get; set; }
		/// <summary>
		/// 订单总量
		/// </summary>
		public decimal OrderTotalNetWeight { get; set; }
		/// <summary>
		/// 总发货量
		/// </summary>
		public decimal TotalSalesQuantity { get; set; }
		/// <summary>
		/// 订单总金额
		/// </summary>
		public decimal OrderTotalMoney { get; set; }
		/// <summary>
		/// 成本金额
		/// </summary>
		public decimal OrderTotalCostMoney { get; set; }

		/// <summary>
		/// 币别（原币别）
		/// </summary>
		public string CurrencyCode { get; set; }

		/// <summary>
		/// 英制SKU（Lbs)
		/// </summary>
		public string Sku { get; set; }
		/// <summary>
		/// 公制SKU（Kg/吨）
		/// </summary>
		public string WeightSku { get; set; }

		/// <summary>
		/// 子订单数据
		/// </summary>
		public dynamic DataSource { get; set; }
	}
}
