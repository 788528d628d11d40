using Ellevik.Core.Caching;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Core;
using Ellevik.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Ellevik.Services.NewsCenter;

public partial interface INewsService
{
    Task InsertNewsAsync(News news);

    Task UpdateNewsAsync(News news);

    Task DeleteNewsAsync(News news);

    Task<News> GetNewsByIdAsync(int newsId);

    Task<News> GetNewsByGuidAsync(Guid newsGuid);

    /// <summary>
    /// A language or category id of zero or less, a null published flag and a blank title each add
    /// no filter. The default page size returns everything as one page.
    /// </summary>
    Task<IPagedList<News>> GetPagedListAsync(int languageId = 0, int newsCategoryId = 0, string title = null, int pageIndex = 0, int pageSize = int.MaxValue, bool? overridePublished = null);

    /// <summary>
    /// A null approved flag returns both states, and a null or non-positive newsId matches every
    /// item. Both date bounds are inclusive. Results come oldest first.
    /// </summary>
    Task<IList<NewsComment>> GetAllCommentsAsync(int userinfoId = 0, int storeId = 0, int? newsId = null, bool? approved = null, DateTime? fromUtc = null, DateTime? toUtc = null, string commentText = null);

    Task<NewsComment> GetNewsCommentByIdAsync(int newsCommentId);

    Task<IList<NewsComment>> GetNewsCommentsByIdsAsync(int[] commentIds);

    /// <summary>
    /// The count is cached per news item, store and approval filter. storeId only takes part in the
    /// cache key. A null isApproved counts every comment under its own key.
    /// </summary>
    Task<int> GetNewsCommentsCountAsync(News news, int storeId = 0, bool? isApproved = null);

    Task DeleteNewsCommentAsync(NewsComment newsComment);

    /// <summary>
    /// Throws on a null list, and an empty list does nothing. Comments are deleted one at a time,
    /// so a failure partway leaves the earlier ones deleted.
    /// </summary>
    Task DeleteNewsCommentsAsync(IList<NewsComment> newsComments);

    Task InsertNewsCommentAsync(NewsComment comment);

    Task UpdateNewsCommentAsync(NewsComment comment);
}
