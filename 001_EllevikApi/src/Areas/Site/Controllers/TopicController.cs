/*
 * Returns a published topic page addressed by SEO slug. The slug's URL record must exist and be
 * active, its EntityId must load a topic, and that topic must be published before the factory
 * builds the model.
 */
using Ellevik.Api.Areas.Site.Factories;
using Ellevik.Api.Areas.Site.Models;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Services.Seo;
using Ellevik.Services.Topics;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Areas.Site.Controllers;

[Route("api/[area]/topic")]
public class TopicController : BaseSiteController
{
    #region Fields

    private readonly ITopicService _topicService;
    private readonly IUrlRecordService _urlRecordService;
    private readonly ITopicModelFactory _topicModelFactory;

    #endregion

    #region Ctor

    public TopicController(ITopicService topicService,
        IUrlRecordService urlRecordService,
        ITopicModelFactory topicModelFactory
    )
    {
        _topicService = topicService;
        _urlRecordService = urlRecordService;
        _topicModelFactory = topicModelFactory;
    }

    #endregion

    [HttpGet("{slug}")]
    public async Task<IActionResult> Get(string slug)
    {
        //查看该分类页是否存在
        var urlRecord = await _urlRecordService.GetBySlugAsync(slug);
        // The negated property pattern is true for null as well, so EntityId below is only read on
        // a non-null, active record. Every failure here and at the topic check returns the same
        // message, so a client cannot tell them apart.
        if (urlRecord is not { Active: true })
            return Error(ResponseCode.NotFound, "该栏目页信息不存在或已删除");


        var topic = await _topicService.GetEntityByIdAsync(urlRecord.EntityId);
        if (topic is not { Published: true })
            return Error(ResponseCode.NotFound, "该栏目页信息不存在或已删除");
        var model = await _topicModelFactory.PrepareTopicModelAsync(new TopicModel(), topic);
        return Json(model);
    }
}
