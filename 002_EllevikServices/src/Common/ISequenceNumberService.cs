using Ellevik.Core;
using Ellevik.Core.Domain.Common;

namespace Ellevik.Services.Common;

/// <summary>
/// SequenceNumber 服务接口
/// </summary>
public partial interface ISequenceNumberService
{
    /// <summary>
    /// 插入SequenceNumber记录
    /// </summary>
    /// <param name="sequenceNumber">新增对象</param>
    Task InsertSequenceNumberAsync(SequenceNumber sequenceNumber);

    /// <summary>
    /// 更新SequenceNumber记录
    /// </summary>
    /// <param name="sequenceNumber">更新对象</param>
    Task UpdateSequenceNumberAsync(SequenceNumber sequenceNumber);

    /// <summary>
    /// 删除SequenceNumber记录
    /// </summary>
    /// <param name="sequenceNumber">删除对象</param>
    Task DeleteSequenceNumberAsync(SequenceNumber sequenceNumber);

    /// <summary>
    /// 获取指定编号的SequenceNumber信息
    /// </summary>
    /// <param name="sequenceNumberId">SequenceNumberId</param>
    /// <returns>SequenceNumber</returns>
    Task<SequenceNumber> GetSequenceNumberByIdAsync(int sequenceNumberId);

    /// <summary>
    /// 获取SequenceNumber数据分页列表
    /// </summary>
    /// <param name="keyGroup">键分组</param>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页条目</param>
    /// <returns>IList SequenceNumber</returns>
    Task<IPagedList<SequenceNumber>> GetPagedListAsync(string keyGroup, int pageIndex = 0, int pageSize = int.MaxValue);

    /// <summary>
    /// 获取分组编号
    /// </summary>
    /// <param name="keyGroup">分组名称</param>
    /// <returns></returns>
    Task<int> TakeANumberAsync(string keyGroup);
}
