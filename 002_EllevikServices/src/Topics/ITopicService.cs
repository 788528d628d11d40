using Ellevik.Core.Domain.Topics;

namespace Ellevik.Services.Topics;

public partial interface ITopicService
{
    #region Base

    /// <summary>
    /// 添加专题
    /// </summary>
    /// <param name="topic">专题</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(Topic topic);

    /// <summary>
    /// 修改专题
    /// </summary>
    /// <param name="topic">专题</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(Topic topic);

    /// <summary>
    /// 删除专题
    /// </summary>
    /// <param name="topic">专题</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(Topic topic);

    /// <summary>
    /// 获取专题通过编号
    /// </summary>
    /// <param name="id">专题编号</param>
    /// <returns>任务线程</returns>
    Task<Topic> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取专题列表
    /// </summary>
    /// <param name="searchText">搜索关键词</param>
    /// <param name="overridePublished">覆盖发布状态: true - published only; false - unpublished only; null - load all records</param>
    /// <returns>任务线程</returns>
    Task<IList<Topic>> GetListAsync(string searchText = null, bool? overridePublished = null);
    #endregion
}
