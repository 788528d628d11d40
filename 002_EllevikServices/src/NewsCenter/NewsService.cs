/*
 * Serves news items and their comments from two repositories, and caches comment counts in the
 * static cache. The list methods apply optional filters, where a zero, null or blank argument
 * means no filter, and then hand the query to the repository's paging or list helper. The comment
 * count is read through a cache key built from the news item, the store id and the approval flag.
 * Its count query runs only when that key is not already cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Data;

namespace Ellevik.Services.NewsCenter;

public class NewsService : INewsService {
    private readonly IRepository<NewsComment> _newsCommentRepository;
    private readonly IRepository<News> _newsRepository;
    private readonly IStaticCacheManager _staticCacheManager;


    public NewsService(IRepository<NewsComment> newsCommentRepository, IRepository<News> newsRepository,
        IStaticCacheManager staticCacheManager) {
        _newsCommentRepository = newsCommentRepository;
        _newsRepository = newsRepository;
        _staticCacheManager = staticCacheManager;
    }

    public virtual async Task InsertNewsAsync(News news) {
        await _newsRepository.InsertAsync(news);
    }

    public virtual async Task UpdateNewsAsync(News news) {
        await _newsRepository.UpdateAsync(news);
    }

    public virtual async Task DeleteNewsAsync(News news) {
        await _newsRepository.DeleteAsync(news);
    }

    public virtual async Task<News> GetNewsByIdAsync(int newsId) {
        return await _newsRepository.GetByIdAsync(newsId, cache => default);
    }

    public virtual async Task<News> GetNewsByGuidAsync(Guid newsGuid) {
        return await _newsRepository.GetByGuidAsync(newsGuid, cache => default, false);
    }

    public virtual async Task<IPagedList<News>> GetPagedListAsync(int languageId = 0, int newsCategoryId = 0,
        string title = null, int pageIndex = 0, int pageSize = int.MaxValue, bool? overridePublished = null) {
        // Filters are applied only for positive ids, a non-null published flag and a non-blank
        // title. With all defaults, every news item comes back in one page, because pageSize is
        // int.MaxValue.
        return await _newsRepository.GetAllPagedAsync(query => {
            if (languageId > 0) {
                query = query.Where(n => n.LanguageId == languageId);
            }

            if (newsCategoryId > 0) {
                query = query.Where(n => n.NewsCategoryId == newsCategoryId);
            }

            if (overridePublished != null) {
                query = query.Where(n => n.Published == overridePublished.Value);
            }

            if (!string.IsNullOrWhiteSpace(title)) {
                query = query.Where(n => n.Title.Contains(title));
            }

            #region Sort

            // OnTop sorts descending, then the highest id comes first among items with the same
            // OnTop value.
            query = query.OrderByDescending(n => n.OnTop).ThenByDescending(n => n.Id);

            #endregion

            return query;
        }, pageIndex, pageSize, false, true);
    }

    /// <summary>
    /// Each filter applies only when its argument is set, and zero ids and null values are ignored.
    /// Calling with no arguments therefore returns every comment, oldest CreatedUtc first.
    /// </summary>
    public virtual async Task<IList<NewsComment>> GetAllCommentsAsync(int userinfoId = 0, int storeId = 0,
        int? newsId = null, bool? approved = null, DateTime? fromUtc = null, DateTime? toUtc = null,
        string commentText = null) {
        return await _newsCommentRepository.GetAllAsync(query => {
            if (approved != null) {
                query = query.Where(comment => comment.Approved == approved);
            }

            // newsId must be both non-null and positive; a value of 0 or below is treated like
            // null.
            if (null != newsId && newsId > 0) {
                query = query.Where(comment => comment.NewsId == newsId);
            }

            if (userinfoId > 0) {
                query = query.Where(comment => comment.UserinfoId == userinfoId);
            }

            // fromUtc and toUtc are inclusive bounds on CreatedUtc, and either may be given alone.
            if (fromUtc != null) {
                query = query.Where(comment => fromUtc <= comment.CreatedUtc);
            }

            if (toUtc != null) {
                query = query.Where(comment => toUtc >= comment.CreatedUtc);
            }

            if (storeId > 0) {
                // The store filter goes through the news table: a comment is kept only when a news
                // item with its NewsId has the given StoreId.
                query = query.Where(comment => _newsRepository.Table.Any(n => n.Id == comment.NewsId && n.StoreId == storeId));
            }

            if (!string.IsNullOrEmpty(commentText)) {
                query = query.Where(comment => comment.CommentText.Contains(commentText));
            }


            query = query.OrderBy(nc => nc.CreatedUtc);

            return query;
        });
    }

    public virtual async Task<NewsComment> GetNewsCommentByIdAsync(int newsCommentId) {
        return await _newsCommentRepository.GetByIdAsync(newsCommentId, cache => default);
    }

    public virtual async Task<IList<NewsComment>> GetNewsCommentsByIdsAsync(int[] commentIds) {
        return await _newsCommentRepository.GetByIdsAsync(commentIds);
    }

    public virtual async Task<int> GetNewsCommentsCountAsync(News news, int storeId = 0, bool? isApproved = null) {
        // The count query is only composed here. It runs inside the cache factory, and only when
        // no count is cached yet for this key.
        var query = _newsCommentRepository.Table.Where(comment => comment.NewsId == news.Id);
        if (null != isApproved) {
            query = query.Where(comment => comment.Approved == isApproved.Value);
        }

        // The key is built from the news item, storeId and isApproved according to the
        // NewsCommentsNumberCacheKey pattern. The count itself filters only on news id and
        // approval.
        return await _staticCacheManager.GetAsync(
            _staticCacheManager.PrepareKeyForDefaultCache(EllevikNewsDefaults.NewsCommentsNumberCacheKey, news, storeId,
                isApproved), async () => await query.CountAsync());
    }

    public virtual async Task DeleteNewsCommentAsync(NewsComment newsComment) {
        await _newsCommentRepository.DeleteAsync(newsComment);
    }

    /// <summary>
    /// A null list throws. Otherwise the comments are deleted one at a time through
    /// DeleteNewsCommentAsync, so an override of that method applies to each one.
    /// </summary>
    public virtual async Task DeleteNewsCommentsAsync(IList<NewsComment> newsComments) {
        if (newsComments == null) {
            throw new ArgumentNullException(nameof(newsComments));
        }

        foreach (var newsComment in newsComments) {
            await DeleteNewsCommentAsync(newsComment);
        }
    }

    public virtual async Task InsertNewsCommentAsync(NewsComment comment) {
        await _newsCommentRepository.InsertAsync(comment);
    }

    public virtual async Task UpdateNewsCommentAsync(NewsComment comment) {
        await _newsCommentRepository.UpdateAsync(comment);
    }
}
