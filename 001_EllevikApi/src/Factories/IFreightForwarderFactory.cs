/*
 * Declares an async source of select list items for freight forwarders, with onlyActive defaulting
 * to true.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories;

public interface IFreightForwarderFactory
{
    /// <summary>
    /// 获取货代列表
    /// </summary>
    /// <returns></returns>
    Task<IList<SelectListItem>> GetFreightForwarderListAsync(bool onlyActive = true);
}
