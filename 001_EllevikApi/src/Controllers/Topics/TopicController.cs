/*
 * Serves topic records under api/topics/topic: one topic by id, a new topic, an update, a delete,
 * and the full list shaped as a tree. Lookups and deletes go straight to ITopicService. Building
 * response models and saving submitted models go through ITopicModelFactory, which is told whether
 * a submission is a create or an edit. Each handler stands alone, and the two injected services
 * are the only state they share.
 */
using Ellevik.Api.Models.Topics;
using Ellevik.Core.Domain.Topics;
using Ellevik.Services.Topics;
using Ellevik.Api.Factories.Topics;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Topics
{
    /// <summary>
    /// 文章信息
    /// </summary>
    [Route("api/topics/[controller]")]
    public class TopicController : BaseAuthorizeController
    {
        #region Fields

        /// <summary>
        /// Loads, lists and deletes topic entities for every handler below.
        /// </summary>
        private readonly ITopicService _topicService;
        /// <summary>
        /// Builds response models from entities and stores submitted models; the controller itself
        /// never maps fields.
        /// </summary>
        private readonly ITopicModelFactory _topicModelFactory;

        #endregion

        #region Ctor

        public TopicController(ITopicService topicService,
            ITopicModelFactory topicModelFactory)
        {
            _topicService = topicService;
            _topicModelFactory = topicModelFactory;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 获取栏目页实体
        /// </summary>
        /// <param name="id">栏目页实体id</param>
        /// <param name="parentTopicId">父栏目页实体id</param>
        /// <returns></returns>
        [HttpGet("{id}")]
        public async Task<IActionResult> Get(int id = 0, int parentTopicId = 0)
        {
            // With id 0 (the default) a null result passes the check below, because only a
            // positive id that matches nothing yields NotFound; a negative id behaves like 0. In
            // that case the factory gets a null topic plus parentTopicId.
            var topic = await _topicService.GetEntityByIdAsync(id);
            if (topic == null && id > 0)
                return Error(Framework.Controllers.ResponseCode.NotFound, "该栏目页信息不存在或已删除");

            var model = await _topicModelFactory.PrepareTopicModelAsync(new TopicModel(), topic, parentTopicId);
            return Json(model);
        }

        /// <summary>
        /// 栏目页实体新增
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] TopicModel model)
        {
            // No route id is involved; SubmitMethod.Create tells the factory to treat the model as
            // a new record.
            await _topicModelFactory.PostTopicModelAsync(model, Framework.SubmitMethod.Create);

            return Success();
        }

        /// <summary>
        /// 栏目页实体修改
        /// </summary>
        /// /// <param name="id">要修改的栏目页id</param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] TopicModel model)
        {
            // The route id is used only for this existence check. The factory then receives just
            // the model with SubmitMethod.Edit, so the record it writes is decided by the model's
            // own contents.
            var topic = await _topicService.GetEntityByIdAsync(id);
            if (topic == null)
                return Error(Framework.Controllers.ResponseCode.NotFound, "该栏目页信息不存在或已删除");

            await _topicModelFactory.PostTopicModelAsync(model, Framework.SubmitMethod.Edit);
            return Success();
        }

        /// <summary>
        /// 栏目页实体删除
        /// </summary>
        /// <param name="id">要删除的栏目页id</param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            // Unlike Get and Put, the not-found reply here goes through ErrorAsync with a dotted
            // string key instead of Error with a literal message.
            var topic = await _topicService.GetEntityByIdAsync(id);
            if (topic == null)
                return await ErrorAsync(Framework.Controllers.ResponseCode.NotFound, "topics.topic.fields.title");

            await _topicService.DeleteAsync(topic);

            return Success();
        }

        /// <summary>
        /// 栏目页列表获取
        /// </summary>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList()
        {
            // The whole flat list is loaded first, and the factory arranges it into the tree model
            // returned as JSON.
            var topics = await _topicService.GetListAsync();
            var model = await _topicModelFactory.PrepareTopicTreeListModelAsync(topics);
            return Json(model);
        }



        #endregion

    }
}
