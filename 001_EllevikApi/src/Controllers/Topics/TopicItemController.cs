/*
 * Handles topic items. It fetches one for editing, creates and updates items from form posts,
 * deletes them, and lists all items under a topic. Lookups go through ITopicItemService. Building
 * response models and saving submitted forms are left to ITopicItemModelFactory, which is told by
 * a SubmitMethod value whether to create or edit.
 */
using Ellevik.Api.Factories.Topics;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.Topics;
using System;
using System.Threading.Tasks;
using Ellevik.Services.Topics;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Topics;

/// <summary>
/// 栏目页响应接口
/// </summary>
[Route("api/topics/[controller]")]
public class TopicItemController : BaseAuthorizeController
{
    #region Fields
    private readonly ITopicItemService _topicItemService;
    private readonly ITopicItemModelFactory _topicItemModelFactory;
    #endregion

    public TopicItemController(ITopicItemService topicItemService,
        ITopicItemModelFactory topicItemModelFactory)
    {
        _topicItemService = topicItemService;
        _topicItemModelFactory = topicItemModelFactory;
    }



    #region API

    [HttpGet("{id}")]
    public async Task<IActionResult> Get(int id = 0, int topicId = 0)
    {
        var topicItem = await _topicItemService.GetEntityByIdAsync(id);
        // An id of 0 or below with no match is not an error. The factory then prepares a model
        // seeded only with topicId, as for a new item. A positive id that finds nothing returns
        // NotFound.
        if (topicItem == null && id > 0)
        {
            return Error(ResponseCode.NotFound, "该栏目页内容信息不存在或已删除");
        }
        var model = new TopicItemModel
        {
            TopicId = topicId
        };
        model = await _topicItemModelFactory.PrepareTopicItemModelAsync(model, topicItem);
        return Json(model);
    }

    [HttpPost]
    public async Task<IActionResult> Post([FromForm] TopicItemModel model)
    {
        // The model is bound from form data rather than JSON, and creation is left wholly to the
        // factory under SubmitMethod.Create.
        await _topicItemModelFactory.PostTopicItemModelAsync(model, SubmitMethod.Create);
        return Success();
    }

    [HttpPut("{id}")]
    public async Task<IActionResult> Put(int id, [FromForm] TopicItemModel model)
    {
        // The update is rejected with NotFound when no item has this id. The model itself is passed
        // to the factory with SubmitMethod.Edit.
        var topicItem = await _topicItemService.GetEntityByIdAsync(id);
        if (topicItem == null)
        {
            return Error(ResponseCode.NotFound, "该栏目页内容信息不存在或已删除");
        }
        await _topicItemModelFactory.PostTopicItemModelAsync(model, SubmitMethod.Edit);
        return Success();
    }

    [HttpDelete("{id}")]
    public async Task<IActionResult> Delete(int id)
    {
        var topicItem = await _topicItemService.GetEntityByIdAsync(id);
        if (topicItem == null)
        {
            // Unlike Get and Put, this NotFound passes a resource key to ErrorAsync instead of
            // literal message text.
            return await ErrorAsync(ResponseCode.NotFound, "topics.topic.fields.title");
        }
        await _topicItemService.DeleteAsync(topicItem);
        return Success();
    }

    [HttpGet("list")]
    public async Task<IActionResult> GetList(int topicId)
    {
        // Every item of the topic is returned, with no paging.
        var list = await _topicItemService.GetListAsync(topicId);
        var models = await _topicItemModelFactory.PrepareTopicItemListModelAsync(list);

        return Json(models);
    }


    #endregion


}
