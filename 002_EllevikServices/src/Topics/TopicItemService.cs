using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Topics;
using Ellevik.Data;

namespace Ellevik.Services.Topics;

/// <summary>
/// Represents the topic item service
/// </summary>
public class TopicItemService : ITopicItemService
{
    #region Fields

    private readonly IRepository<TopicItem> _topicItemRepository;

    #endregion

    #region Ctor

    public TopicItemService(IRepository<TopicItem> topicItemRepository)
    {
        _topicItemRepository = topicItemRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Inserts the topic item
    /// </summary>
    /// <param name="topicItem">Topic item</param>
    public virtual async Task InsertAsync(TopicItem topicItem)
    {
        await _topicItemRepository.InsertAsync(topicItem);
    }

    /// <summary>
    /// Updates the topic item
    /// </summary>
    /// <param name="topicItem">Topic item</param>
    public virtual async Task UpdateAsync(TopicItem topicItem)
    {
        await _topicItemRepository.UpdateAsync(topicItem);
    }

    /// <summary>
    /// Deletes the topic item
    /// </summary>
    /// <param name="topicItem">Topic item</param>
    public virtual async Task DeleteAsync(TopicItem topicItem)
    {
        await _topicItemRepository.DeleteAsync(topicItem);
    }

    /// <summary>
    /// Gets a topic item by identifier
    /// </summary>
    /// <param name="id">The topic item identifier</param>
    public virtual async Task<TopicItem> GetEntityByIdAsync(int id)
    {
        // The cache key factory returns default for every id, rather than building a key.
        return await _topicItemRepository.GetByIdAsync(id, cache => default);
    }

    /// <summary>
    /// Gets all topic items
    /// </summary>
    /// <param name="topicId">The topic identifier; pass 0 to load all records</param>
    public virtual async Task<IList<TopicItem>> GetListAsync(int topicId = 0)
    {
        var query = _topicItemRepository.Table;
        // Zero or any negative id skips the filter, so every topic item is returned.
        if (topicId > 0)
            query = query.Where(ti => ti.TopicId == topicId);
        // Items with equal DisplayOrder have no tie-breaker, so their relative order may differ
        // between calls.
        query = query.OrderBy(ti => ti.DisplayOrder);

        return await query.ToListAsync();
    }

    #endregion
}
