using Ellevik.Core.Domain.Topics;

namespace Ellevik.Services.Topics;

public partial interface ITopicItemService
{
    #region Base

    /// <summary>
    /// 添加专题详情
    /// </summary>
    /// <param name="topicItem">专题详情</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(TopicItem topicItem);

    /// <summary>
    /// 修改专题详情
    /// </summary>
    /// <param name="topicItem">专题详情</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(TopicItem topicItem);

    /// <summary>
    /// 删除专题详情
    /// </summary>
    /// <param name="topicItem">专题详情</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(TopicItem topicItem);

    /// <summary>
    /// 获取专题详情通过编号
    /// </summary>
    /// <param name="id">专题详情编号</param>
    /// <returns>任务线程</returns>
    Task<TopicItem> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取专题详情列表
    /// </summary>
    /// <param name="topicId">专题编号</param>
    /// <returns>任务线程</returns>
    Task<IList<TopicItem>> GetListAsync(int topicId = 0);
    #endregion
}
