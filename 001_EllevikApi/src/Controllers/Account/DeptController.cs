/*
 * Provides department create, read, update, delete and listing under api/account/dept, behind the
 * BaseAuthorizeController base. Lookups and writes go through IDeptService, and IDeptModelFactory
 * shapes the JSON returned by the read endpoints. IUserinfoService is used only by Delete, to
 * refuse removing a department that still has users. Unlike the role and user controllers here,
 * nothing is filtered by CurrentStore; departments are found by integer id alone.
 */
using System.Threading.Tasks;
using Ellevik.Api.Factories.Account;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Account;
using Ellevik.Core.Domain.Account;
using Ellevik.Services.Account;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Account
{

    /// <summary>
    ///部门API控制器
    /// </summary>
    [Route("api/account/dept")]
    public class DeptController : BaseAuthorizeController
    {
        private readonly IDeptService _deptService;
        private readonly IUserinfoService _userinfoService;
        private readonly IDeptModelFactory _deptModelFactory;
        public DeptController(
            IDeptService deptService,
            IUserinfoService userinfoService,
            IDeptModelFactory deptModelFactory
            )
        {
            _deptService = deptService;
            _userinfoService = userinfoService;
            _deptModelFactory = deptModelFactory;
        }


        /// <summary>
        /// 获取部门详情
        /// </summary>
        [HttpGet("{idString}")]
        public async Task<IActionResult> Get(string idString)
        {
            // A non-numeric segment such as "create" leaves id at 0, because int.TryParse writes 0
            // when parsing fails; its bool result is not checked.
            int.TryParse(idString, out var id);
            var dept = await _deptService.GetEntityByIdAsync(id);
            // A missing department is an error unless the segment is "create" in any letter case;
            // for GET api/account/dept/create, dept stays null and the factory prepares a model
            // from null.
            if (dept == null && idString.ToLower().Equals("create") == false)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            var model = await _deptModelFactory.PrepareDeptModelAsync(new DeptModel(), dept);
            return Json(model);
        }

        /// <summary>
        /// 新增
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody]DeptModel model)
        {
            // The name is the only field validated before insert, and a whitespace-only name is
            // rejected just like an empty one.
            if (string.IsNullOrWhiteSpace(model.DeptName))
            {
                return Error(ResponseCode.NotFound, "部门名称不能为空");
            }
            var entity = model.ToEntity<Dept>();
            await _deptService.InsertAsync(entity);
            return Success();
        }

        /// <summary>
        /// 编辑
        /// </summary>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody]DeptModel model)
        {
            var entity = await _deptService.GetEntityByIdAsync(id);
            if (entity == null)
            {
                return Error(ResponseCode.NotFound, "部门信息不存在");
            }
            // Posted fields are mapped onto the entity loaded above rather than onto a new one,
            // and that same instance is what UpdateAsync receives.
            entity = model.ToEntity(entity);
            await _deptService.UpdateAsync(entity);
            return Success();
        }

        /// <summary>
        /// 删除
        /// </summary>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var entity = await _deptService.GetEntityByIdAsync(id);
            if (entity == null)
            {
                return Error(ResponseCode.NotFound, "部门信息不存在");
            }
            // Page index 0 with size int.MaxValue makes one page hold every match, so Count is the
            // full number of departments the service returns for this department's Id as first
            // argument; any result blocks the delete.
            if ((await _deptService.GetPagedListAsync(entity.Id, 0, int.MaxValue, false)).Count > 0)
            {
                return Error(ResponseCode.InternalServerError, "删除失败，请先移除下级部门");
            }
            // Runs only after the department check passes; this department's Id is the second
            // argument of the user query, and any user found also blocks the delete.
            if ((await _userinfoService.GetPagedListAsync(0, entity.Id, null, null, null, 0, int.MaxValue)).Count > 0)
            {
                return Error(ResponseCode.InternalServerError, "删除失败，请先移除部门所属用户");
            }
            // Reached only when both queries above returned no rows.
            await _deptService.DeleteAsync(entity);
            return Success();
        }

        /// <summary>
        /// 获取列表预处理
        /// </summary>
        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre()
        {
            var model = new DeptListPreModel();
            model = await _deptModelFactory.PrepareDeptListPreModelAsync(model);
            return Json(model);
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "", int page = 1, int pageSize = 0)
        {
            // Page and PageSize go into the list model, and its PageIndex and PageSize are what
            // the service receives; the first argument is fixed at 0.
            var model = new DeptPagedListModel() { Page = page, PageSize = pageSize };
            var pagedList = await _deptService.GetPagedListAsync(0, model.PageIndex, model.PageSize, false);

            model = await _deptModelFactory.PrepareDeptPagedListModelAsync(model, pagedList);
            return Json(model);
        }
    }
}
