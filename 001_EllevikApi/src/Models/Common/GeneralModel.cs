/*
 * Bundles store details, menu entries, permissions, languages and a locale string dictionary into
 * one record; every part is nullable, so code reading it must handle any missing section.
 */
using Ellevik.Api.Models.Account;
using Ellevik.Core.Domain.Account;

namespace Ellevik.Api.Models.Common
{
    public record GeneralModel
    {
        public StoreERPModel? Store { get; set; }
        /// <summary>
        /// 系统菜单
        /// </summary>
        public IEnumerable<UserMenuModel>? Menu { get; set; }
        /// <summary>
        /// 功能权限
        /// </summary>
        public IEnumerable<UserPermission>? Permissions { get; set; }
        public IEnumerable<UserLanguage>? Languages { get; set; }
        /// <summary>
        /// 前端语言字典数据
        /// </summary>
        public Dictionary<string, string>? LocaleResources { get; set; }
    }

    /// <summary>
    /// A plain class rather than a record, so two instances compare by reference, and
    /// GeneralModel's value equality compares Store that way too.
    /// </summary>
    public class StoreERPModel
    {
        public string? StoreName { get; set; }

        public string? Log { get; set; }

        /// <summary>
        /// 商店默认语言
        /// </summary>
        public string? Lang { get; set; }
        /// <summary>
        /// 备案号
        /// </summary>
        public string? ICP { get; set; }

        public string? Address { get; set; }
    }
}
