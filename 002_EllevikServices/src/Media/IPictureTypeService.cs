using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Media;

namespace Ellevik.Services.Media;

/// <summary>
/// 图片类型服务接口
/// </summary>
public partial interface IPictureTypeService
{
    /// <summary>
    /// 按Id获取图片类型
    /// </summary>
    /// <param name="id">图片类型Id</param>
    Task<PictureType> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取某键组（实体类型名）的图片类型列表
    /// </summary>
    /// <param name="pictureKeyGroup">键组，如 Order</param>
    Task<IList<PictureType>> GetListAsync(string pictureKeyGroup);
}
