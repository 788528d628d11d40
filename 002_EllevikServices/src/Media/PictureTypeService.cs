using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Media;
using Ellevik.Data;

namespace Ellevik.Services.Media;

/// <summary>
/// 图片类型服务
/// </summary>
public partial class PictureTypeService : IPictureTypeService
{
    #region Fields

    private readonly IRepository<PictureType> _pictureTypeRepository;

    #endregion

    #region Ctor

    public PictureTypeService(IRepository<PictureType> pictureTypeRepository)
    {
        _pictureTypeRepository = pictureTypeRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 按Id获取图片类型
    /// </summary>
    public virtual async Task<PictureType> GetEntityByIdAsync(int id)
    {
        return await _pictureTypeRepository.GetByIdAsync(id, cache => default);
    }

    /// <summary>
    /// 获取某键组的图片类型列表（按Id）
    /// </summary>
    public virtual async Task<IList<PictureType>> GetListAsync(string pictureKeyGroup)
    {
        return await _pictureTypeRepository.Table
            .Where(pt => pt.PictureKeyGroup == pictureKeyGroup)
            .OrderBy(pt => pt.Id)
            .ToListAsync();
    }

    #endregion
}
