/*
 * Manages product display fields. Each one ties a product category and a display field type to
 * either a category attribute or a category BOM, and carries a key, a width and a display order.
 * Get builds an edit model: it fills defaults for a new field, and for an existing field it
 * derives the source type from whether an attribute id is set; it then attaches the option lists
 * the editor needs. Post and Put compute the stored key from the chosen source through
 * PrepareKeyAsync. Post also appends the new field after the last one in its list, and the drag
 * endpoint renumbers fields in the order the client sends them.
 */
using Ellevik.Api.Factories;
using Ellevik.Api.Models.Configuration;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Products;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models;
using Ellevik.Core.Utility;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Threading.Tasks;
using Ellevik.Api.Infrastructure.Mapper;
namespace Ellevik.Api.Controllers.Configuration
{
    [Route("api/configuration/[controller]")]
    [ApiController]
    public class ProductDisplayFieldSettingsController : BaseSystemConfigController
    {
        private readonly IProductCategoryService _productCategoryService;

        private readonly IProductCategoryBomService _productCategoryBomService;

        private readonly IProductDisplayFieldService _productDisplayFieldService;

        private readonly IProductCategoryAttributeService _productCategoryAttributeService;

        private readonly IProductCategoryModelFactory _productCategoryModelFactory;

        public ProductDisplayFieldSettingsController(IProductCategoryService productCategoryService, IProductCategoryBomService productCategoryBomService, IProductDisplayFieldService productDisplayFieldService, IProductCategoryAttributeService productCategoryAttributeService, IProductCategoryModelFactory productCategoryModelFactory)
        {
            _productCategoryService = productCategoryService;
            _productCategoryBomService = productCategoryBomService;
            _productDisplayFieldService = productDisplayFieldService;
            _productCategoryAttributeService = productCategoryAttributeService;
            _productCategoryModelFactory = productCategoryModelFactory;
        }

        [HttpGet("{idString}")]
        public async Task<IActionResult> Get(string idString, string systemName, int productDisplayFieldTypeId)
        {
            // A non-numeric idString leaves id at 0 instead of failing the request.
            int.TryParse(idString, out var id);

            var productDisplayField = await _productDisplayFieldService.GetEntityByIdAsync(id);
            // The category found from systemName is used only for the new-field defaults below. An
            // existing field keeps the category from its own ProductCategoryId.
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(systemName);
            ProductDisplayFieldModel model;

            if (productDisplayField == null)
            {
                // A new field defaults to the Attribute source, no BOM (id 0) and an auto width.
                // Its type name is the description of the enum member.
                model = new ProductDisplayFieldModel
                {
                    ProductCategoryName = productCategory.Name,
                    ProductCategoryId = productCategory.Id,
                    ProductDisplayFieldTypeName = ((ProductDisplayFieldType)productDisplayFieldTypeId).GetDescription(),
                    ProductDisplayFieldTypeId = productDisplayFieldTypeId,
                    SourceType = "Attribute",
                    ProductCategoryBomId = 0,
                    Width = "auto"
                };
            }
            else
            {
                model = productDisplayField.ToModel<ProductDisplayFieldModel>();
                model.ProductCategoryName = await _productCategoryService.GetEntityByIdAsync(model.ProductCategoryId).GetAsync(m => m.Name);
                model.ProductDisplayFieldTypeName = ((ProductDisplayFieldType)model.ProductDisplayFieldTypeId).GetDescription();
                // The source type is derived from the attribute id: above 0 means Attribute,
                // otherwise BOM.
                model.SourceType = model.ProductAttributeId > 0 ? "Attribute" : "BOM";
            }

            model.SourceTypeList = PrepareSourceTypeList();

            model.ProductCategoryBomList = await PrepareProductCategoryBomList(model.ProductCategoryId);
            // When a BOM is set, the attribute options come from that BOM's category; otherwise
            // they come from the field's own category.
            model.ProductAttributeList = await PrepareProductAttributeListAsync(model.ProductCategoryId, model.ProductCategoryBomId);

            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody] ProductDisplayFieldModel model)
        {
            // The key comes from the chosen attribute or BOM. It is assigned after mapping, so it
            // replaces any Key the mapping produced.
            string key = await PrepareKeyAsync(model);
            var list = await _productDisplayFieldService.GetListAsync(model.ProductCategoryId,(ProductDisplayFieldType)model.ProductDisplayFieldTypeId);
            // The last item in the list for this category and type is taken as the current highest
            // order. If it has DisplayOrder 4, the new field gets 5; an empty list gives 1.
            var displayOrder = list.LastOrDefault()?.DisplayOrder ?? 0;
            var productDisplayField = model.ToEntity<ProductDisplayField>();
            productDisplayField.Key = key;
            productDisplayField.DisplayOrder = displayOrder + 1;
            await _productDisplayFieldService.InsertAsync(productDisplayField);

            return Success();
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] ProductDisplayFieldModel model)
        {
            var content = await _productDisplayFieldService.GetEntityByIdAsync(id);
            if (content == null) return await ErrorAsync(ResponseCode.NotFound);
            // DisplayOrder is not recomputed here, unlike in Post.
            content = model.ToEntity(content);
            // The key is recomputed on every update, so changing the source or the selected
            // attribute or BOM also changes the stored key.
            content.Key = await PrepareKeyAsync(model);
            await _productDisplayFieldService.UpdateAsync(content);
            return Success();
        }

        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre()
        {
            var productCategorieList = await _productCategoryModelFactory.PrepareProductCategoryListAsync(false);
            // The first category option and type "1" are returned as the initial selection for the
            // list screen.
            var items = new
            {
                productCategoryId = productCategorieList.FirstOrDefault()?.Value,
                productDisplayFieldTypeId = "1",
                productCategorieList,
                productDisplayFieldTypeList = EnumUti.GetSelectList(typeof(ProductDisplayFieldType), false, "0")
            };
            return Json(items);
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string s = "carbattery", int productDisplayFieldTypeId = 1)
        {
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
            // Each row's label needs its own lookup. SelectAwait runs the async projection for
            // each field, and ToListAsync collects the rows in list order.
            var list = await (await _productDisplayFieldService.GetListAsync(productCategory.Id, (ProductDisplayFieldType)productDisplayFieldTypeId))
                .SelectAwait(async pdf =>
                {
                    var id = pdf.Id;
                    string text;
                    // An attribute id of 0 marks a BOM-sourced field, labelled with the BOM's name
                    // plus a fixed suffix. Any other id labels the row with the attribute's name.
                    if (pdf.ProductAttributeId == 0)
                    {
                        var name = await _productCategoryBomService.GetEntityByIdAsync(pdf.ProductCategoryBomId)
                            .GetAsync(m => m.Name);
                        text = $"{name}编号";
                    }
                    else
                    {
                        text = await _productCategoryAttributeService.GetEntityByIdAsync(pdf.ProductAttributeId)
                            .GetAsync(m => m.Name);
                    }

                    return new
                    {
                        Id = id,
                        Text = text,
                        referencedKey = pdf.Key,
                        bomId = pdf.ProductCategoryBomId,
                        attributeId = pdf.ProductAttributeId,
                        width = pdf.Width
                    };
                })
                .ToListAsync();

            // The whole list is returned, with its count as total; no paging is applied.
            return Json(new { data = list, total = list.Count() });
        }

        [HttpGet("productattributelist")]
        public async Task<IActionResult> GetProductAttributeList(int productCategoryBomId)
        {
            // Passing 0 as the category makes the result depend on the BOM: its own category when
            // the BOM exists, otherwise category 0.
            var productAttributeList = await PrepareProductAttributeListAsync(0, productCategoryBomId);

            return Json(productAttributeList);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var content = await _productDisplayFieldService.GetEntityByIdAsync(id);
            if (content == null) return await ErrorAsync(ResponseCode.NotFound);
            await _productDisplayFieldService.DeleteAsync(content);
            return Success();
        }

        [HttpPost("drag")]
        public async Task<IActionResult> PostDrag([FromBody] IList<ProductDisplayFieldModel> models)
        {
            if (models == null || models.Count == 0)
            {
                return Error(ResponseCode.NotFound, "信息不能为空");
            }
            var productDisplayFieldList = new List<ProductDisplayField>();
            // Display orders are reassigned from 1 in the order the models were posted, so the
            // first gets 1 and the third gets 3. Only each model's Id is read.
            var displayOrder = 1;
            foreach (var item in models)
            {
                var content = await _productDisplayFieldService.GetEntityByIdAsync(item.Id);
                content.DisplayOrder = displayOrder;
                displayOrder++;
                productDisplayFieldList.Add(content);
            }

            // All renumbered fields are saved together in one UpdateAsync call after the loop.
            await _productDisplayFieldService.UpdateAsync(productDisplayFieldList);
            return Success();
        }

        private async Task<string> PrepareKeyAsync(ProductDisplayFieldModel model)
        {
            string key = string.Empty;
            // Only the exact value "Attribute" selects the attribute path; any other source type
            // takes the BOM path.
            if (model.SourceType.Equals("Attribute"))
            {
                key = await _productCategoryAttributeService.GetEntityByIdAsync(model.ProductAttributeId).GetAsync(m => m.Key);
            }
            else
            {
                // For a BOM-sourced field, the key is the SystemName of the category the BOM
                // belongs to, reached through the BOM's ProductCategoryId.
                var productCategoryId =
                    await _productCategoryBomService.GetEntityByIdAsync(model.ProductCategoryBomId)
                        .GetAsync(m => m.ProductCategoryId);
                key = await _productCategoryService.GetEntityByIdAsync(productCategoryId).GetAsync(m => m.SystemName);
            }
            return key;
        }

        private static List<SelectListItem> PrepareSourceTypeList()
        {
            // These values are the strings that PrepareKeyAsync and Get use for SourceType, so the
            // selected option decides which key path runs.
            return new List<SelectListItem>
            {
                new SelectListItem
                {
                    Text = "BOM",
                    Value = "BOM"
                },
                new SelectListItem
                {
                    Text = "Attribute",
                    Value = "Attribute"
                }
            };
        }

        private async Task<IEnumerable<SelectListItem>> PrepareProductCategoryBomList(int productCategoryId)
        {
            // The first option, with value 0, stands for no BOM and is labelled with the
            // category's own name. The category's BOMs follow, each with its id as the value.
            var items = new List<SelectListItem>
                {
                    new SelectListItem
                    {
                        Text = await _productCategoryService.GetEntityByIdAsync(productCategoryId).GetAsync(m => m.Name),
                        Value = "0"
                    }
                };

            var productCategoryBomList = await _productCategoryBomService.GetProductCategoryBomListAsync(productCategoryId);
            foreach (var item in productCategoryBomList)
            {
                items.Add(new SelectListItem
                {
                    Text = item.Name,
                    Value = item.Id.ToString()
                });
            }

            return items;
        }

        private async Task<IEnumerable<SelectListItem>> PrepareProductAttributeListAsync(int productCategoryId, int productCategoryBomId)
        {
            var productCategoryBom = await _productCategoryBomService.GetEntityByIdAsync(productCategoryBomId);

            // A found BOM's category overrides the one passed in. For example, BOM 3 in category 9
            // lists category 9's attributes even if 5 was passed.
            productCategoryId = productCategoryBom?.ProductCategoryId ?? productCategoryId;

            var items = new List<SelectListItem>();

            var productCategoryAttributeList = await _productCategoryAttributeService.GetListByProductCategoryIdAsync(productCategoryId);

            foreach (var item in productCategoryAttributeList)
            {
                items.Add(new SelectListItem
                {
                    Text = item.Name,
                    Value = item.Id.ToString()
                });
            }
            return items;
        }
    }
}
