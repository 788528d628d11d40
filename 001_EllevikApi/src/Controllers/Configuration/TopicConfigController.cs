/*
 * Provides create, read, update and delete endpoints for topics, plus a list endpoint.
 * Single-topic reads go through the topic model factory. Writes map the posted TopicModel onto a
 * Topic entity and hand it to the topic service. New topics are tied to the current store, and
 * both Post and Put reject a blank title before touching storage.
 */
using Ellevik.Api.Factories.Topics;
using Ellevik.Api.Models.Topics;
using Ellevik.Core.Domain.Topics;
using Ellevik.Services.Topics;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Services.Localization;
namespace Ellevik.Api.Controllers.Configuration
{
    [Route("api/configuration/[controller]")]
    public class TopicConfigController : BaseAuthorizeController
    {
        private readonly ITopicService _topicService;
        private readonly ITopicModelFactory _topicModelFactory;

        public TopicConfigController(ITopicService topicService,
            ILanguageService languageService,
            ITopicModelFactory topicModelFactory)
        {
            _topicService = topicService;
            _topicModelFactory = topicModelFactory;
        }

        [HttpGet("{id}")]
        public async Task<IActionResult> Get(int id)
        {
            var topic = await _topicService.GetEntityByIdAsync(id);
            // A missing topic is an error only for positive ids. For id 0 or below, a null topic
            // is passed to the factory together with the blank TopicModel.
            if (topic == null&&id>0)
            {
                return Error(ResponseCode.NotFound, "该栏目页信息不存在或已删除");
            }
            var model =
                await _topicModelFactory.PrepareTopicModelAsync(new TopicModel(), topic);
            return Json(model);
        }

        [HttpPost()]
        public async Task<IActionResult> Post([FromBody] TopicModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Title))
            {
                // A blank title is reported with the NotFound code, the same code used for missing
                // topics.
                return Error(ResponseCode.NotFound, "栏目页标题不能为空");
            }
            var topic = model.ToEntity<Topic>();
            // The store id is set after mapping, so it replaces any store id mapped from the
            // posted model.
            topic.StoreId = CurrentStore.Id;
            await _topicService.InsertAsync(topic);

            return Success();
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] TopicModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Title))
            {
                return Error(ResponseCode.NotFound, "栏目页标题不能为空");
            }

            var topic = await _topicService.GetEntityByIdAsync(id);
            if (topic == null)
            {
                return Error(ResponseCode.NotFound, "该栏目页信息不存在或已删除");
            }

            // The posted values are mapped onto the loaded entity, so the route id, not the body,
            // decides which topic changes.
            topic = model.ToEntity(topic);
            await _topicService.UpdateAsync(topic);
            return Success();
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var topic = await _topicService.GetEntityByIdAsync(id);
            if (topic == null)
            {
                return Error(ResponseCode.NotFound, "该栏目页信息不存在或已删除");
            }

            await _topicService.DeleteAsync(topic);
            return Success();
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList()
        {
            var items = await _topicService.GetListAsync();
            // The full topic list is passed to the factory, which builds the list model returned
            // to the client.
            var model = await _topicModelFactory.PrepareTopicPagedListModelAsync(items);
            return Json(model);
        }
    }
}
