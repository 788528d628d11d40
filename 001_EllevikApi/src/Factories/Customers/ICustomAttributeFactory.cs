using Ellevik.Api.Models.Customers;
using Ellevik.Core.Domain.Customers;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Customers
{
    /// <summary>
    /// 客户 属性 工厂 接口
    /// </summary>
    public partial interface ICustomAttributeFactory
    {
        /// <summary>
        /// 获取 客户 动态 表单 Html
        /// </summary>
        /// <returns></returns>
        Task<string> GetCustomAttributeHtmlAsync(bool fromFilter = false);

        /// <summary>
        /// 获取 客户 动态 表单
        /// </summary>
        /// <param name="customerId">客户Id</param>
        /// <returns></returns>
        Task<string> GetCustomAttributeForDetailAsync(int customerId);
    }
}
