/*
 * Exposes HTTP endpoints under api/orders/orderpicture for the pictures attached to an order. The
 * create, upload and list actions first look up the order from its GUID string and return a
 * NotFound error if it is absent; delete looks up the picture mapping by its own GUID instead.
 * Uploads and deletes go through the picture mapping service, which links a stored picture to an
 * order and a picture type. The list action joins each mapping with its picture and picture type
 * to return display data.
 */
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Factories;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Products;
using Ellevik.Core.Domain.Media;
using Ellevik.Services.Media;
using Ellevik.Services.Orders;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers;

[Route("api/orders/orderpicture")]
public class OrderPictureController : BaseAuthorizeController
{
    #region 字段

    private readonly IOrderService _orderService;
    private readonly IPictureMappingService _pictureMappingService;
    private readonly IPictureService _pictureService;
    private readonly IPictureTypeService _pictureTypeService;
    private readonly IOrderModelFactory _orderModelFactory;

    #endregion

    #region 构造函数

    public OrderPictureController(
        IOrderService orderService,
        IPictureMappingService pictureMappingService,
        IPictureService pictureService,
        IPictureTypeService pictureTypeService,
        IOrderModelFactory orderModelFactory)
    {
        this._orderService = orderService;
        this._pictureMappingService = pictureMappingService;
        this._pictureService = pictureService;
        this._pictureTypeService = pictureTypeService;
        this._orderModelFactory = orderModelFactory;
    }

    #endregion

    #region Method

    [HttpGet("create")]
    public async Task<IActionResult> Get(string orderGid)
    {
        var order = await this._orderService.GetOrderByGuidAsync(orderGid.ToGuid());
        if (order == null)
            return await this.ErrorAsync(ResponseCode.NotFound, "");

        var model = new OrderPictureModel();
        // The order lookup above only checks that the order exists; the factory receives the
        // original GUID string, not the loaded order.
        model = await this._orderModelFactory.PrepareOrderPictureModelAsync(orderGid, model);
        return Json(model);
    }

    [HttpPost]
    public async Task<IActionResult> Post([FromForm] OrderPictureModel model)
    {
        var order = await this._orderService.GetOrderByGuidAsync(model.OrderGid.ToGuid());
        if (order == null)
            return await this.ErrorAsync(ResponseCode.NotFound, "");

        //验证是否有文件上传
        if (model.Files.Sum(f => f.Length) > 0)
        {
            // Only the first file in the form is stored. A null result from the mapping service
            // counts as a failed upload and is reported as a server error.
            if (await this._pictureMappingService.InsertAsync(order, model.Files[0], model.OrderPictureTypeId, "", "") == null)
            {
                return await this.ErrorAsync(ResponseCode.InternalServerError, "文件上传失败");
            }
        }

        // Success is also returned when the form held no file bytes, so nothing was stored.
        return Success();
    }

    [HttpDelete("{pictureGid}")]
    public async Task<IActionResult> Delete(string pictureGid)
    {
        var orderPicture = await this._pictureMappingService.GetPictureMappingByGidAsync(pictureGid.ToGuid());
        if (orderPicture == null)
            return await this.ErrorAsync(ResponseCode.NotFound, "");

        // Deletion needs only the mapping GUID; no order is loaded or checked here.
        await this._pictureMappingService.DeleteAsync(orderPicture);

        return Success();
    }

    [HttpGet("list")]
    public async Task<IActionResult> GetList(string orderGid)
    {
        var order = await this._orderService.GetOrderByGuidAsync(orderGid.ToGuid());
        if (order == null)
            return await this.ErrorAsync(ResponseCode.NotFound, "");

        // 获取与当前订单关联的所有图片映射
        var orderPictures = await this._pictureMappingService.GetListAsync(order);
        var models = await orderPictures.SelectAwait(async orderPicture =>
        {
            var picture = await this._pictureService.GetPictureByIdAsync(orderPicture.PictureId);
            var id = orderPicture.Id;
            // The "N" format gives 32 hex digits with no hyphens.
            var gid = orderPicture.Gid.ToString("N");
            var type = await this._pictureTypeService.GetEntityByIdAsync(orderPicture.PictureTypeId);
            // If the picture type is missing, the type name in the result is null.
            var pictureTypeName = type?.PictureTypeName;
            var name = picture!.TitleAttribute;
            // The URL is requested with the size argument 1000; the second tuple value is
            // discarded.
            var (pictureUrl, _) = await this._pictureService.GetPictureUrlAsync(picture, 1000, true, null);

            return new { id, gid, pictureTypeName, name, pictureUrl };
        }).ToListAsync();
        // The list is wrapped in a data property; an order with no pictures gives an empty array.
        return Json(new { data = models });
    }

    #endregion
}
