using Ellevik.Api.Areas.Site.Models;
using Ellevik.Api.Models.Account;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;

namespace Ellevik.Api.Areas.Site.Factories;

/// <summary>
/// Shared site builders: menus for a module purpose, and picture sets for any BaseEntity.
/// </summary>
public interface ICommonFactory
{
    /// <summary>
    /// 准备菜单
    /// </summary>
    /// <param name="modulePurpose"></param>
    /// <returns></returns>
    Task<IList<UserMenuModel>> PrepareMenuModelAsync(ModulePurpose modulePurpose);

    /// <summary>
    /// 准备图片集模型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="entity"></param>
    /// <returns></returns>
    Task<IList<PictureItemModel>> PreparePictureItemModelAsync<T>(T entity) where T : BaseEntity;
}
