using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Topics;
using Ellevik.Data;

namespace Ellevik.Services.Topics;

/// <summary>
/// Represents the topic service
/// </summary>
public class TopicService : ITopicService
{
    #region Fields

    private readonly IRepository<Topic> _topicRepository;

    #endregion

    #region Ctor

    public TopicService(IRepository<Topic> topicRepository)
    {
        _topicRepository = topicRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Inserts the topic
    /// </summary>
    /// <param name="topic">Topic</param>
    public virtual async Task InsertAsync(Topic topic)
    {
        await _topicRepository.InsertAsync(topic);
    }

    /// <summary>
    /// Updates the topic
    /// </summary>
    /// <param name="topic">Topic</param>
    public virtual async Task UpdateAsync(Topic topic)
    {
        await _topicRepository.UpdateAsync(topic);
    }

    /// <summary>
    /// Deletes the topic
    /// </summary>
    /// <param name="topic">Topic</param>
    public virtual async Task DeleteAsync(Topic topic)
    {
        await _topicRepository.DeleteAsync(topic);
    }

    /// <summary>
    /// Gets a topic
    /// </summary>
    /// <returns>Topic</returns>
    public virtual async Task<Topic> GetEntityByIdAsync(int id)
    {
        // The cache key factory returns default for every id, rather than building a key.
        return await _topicRepository.GetByIdAsync(id, cache => default);
    }

    /// <summary>
    /// Gets all topics
    /// </summary>
    /// <param name="searchText">Search text</param>
    /// <param name="overridePublished">
    /// null - load topics regardless of the "Published" property
    /// true - load only "Published" topics
    /// false - load only "Unpublished" topics
    /// </param>
    /// <returns>Topics</returns>
    public virtual async Task<IList<Topic>> GetListAsync(string searchText = null, bool? overridePublished = null)
    {
        var query = _topicRepository.Table;

        // Deleted topics are always excluded, whatever overridePublished says.
        query = query.Where(t => !t.Deleted);

        if (overridePublished.HasValue)
            query = query.Where(t => t.Published == overridePublished.Value);

        // A null, empty or whitespace-only search text applies no title filter.
        if (!string.IsNullOrWhiteSpace(searchText))
            query = query.Where(t => t.Title.Contains(searchText));

        // Topics with equal DisplayOrder have no tie-breaker, so their order between calls is not
        // fixed.
        query = query.OrderBy(t => t.DisplayOrder);

        return await query.ToListAsync();
    }

    #endregion
}
