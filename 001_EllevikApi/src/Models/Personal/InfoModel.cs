using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Personal
{
    /// <summary>
    /// 我的资料
    /// </summary>
    public partial record InfoModel : BaseEllevikEntityModel
    {
        /// <summary>
        /// UID
        /// </summary>
        public string Gid { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        /// 真实姓名
        /// </summary>
        public string Realname { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DeptName { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 电子邮箱
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// 身份证
        /// </summary>
        public string IdNumber { get; set; }
        /// <summary>
        /// 家庭住址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 个性签名
        /// </summary>
        public string Description { get; set; }
    }
}
