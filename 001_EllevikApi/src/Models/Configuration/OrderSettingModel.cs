/*
 * Holds two order switches, both false unless set, on top of BaseEllevikEntityModel's members, and
 * is marked as an ISettingsModel.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Configuration
{
    public record OrderSettingModel : BaseEllevikEntityModel, ISettingsModel
    {
        /// <summary>
        /// 启用操作金额自动录入金额和美金金额
        /// </summary>
        public bool AutoTotalMoneyEnabled { get; set; }

        /// <summary>
        /// 是否启用板量扫描入库
        /// </summary>
        public bool PalletEnabled { get; set; }
    }
}
