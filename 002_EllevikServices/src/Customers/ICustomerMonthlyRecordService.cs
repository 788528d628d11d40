/*
 * Declares the async contract for saving, deleting and reading customer monthly records looked up
 * by store, customer, year and month, and for recomputing one customer's monthly statistics.
 */
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers;

public partial interface ICustomerMonthlyRecordService
{
    /// <summary>
    /// 插入
    /// </summary>
    /// <param name="entity"></param>
    Task InsertAsync(CustomerMonthlyRecord entity);

    Task UpdateAsync(CustomerMonthlyRecord entity);

    Task DeleteAsync(CustomerMonthlyRecord entity);

    Task<CustomerMonthlyRecord> GetEntityByIdAsync(int id);

    Task<CustomerMonthlyRecord> GetCustomerMonthlyRecordAsync(int storeId, int customerId,
        int year, int month);

    /// <summary>
    /// Takes the same store, customer, year and month arguments as the single-record lookup above.
    /// </summary>
    Task<CustomerMonthlyRecord> GetPreviousCustomerMonthlyRecordAsync(int storeId, int customerId,
        int year, int month);

    Task<IList<CustomerMonthlyRecord>> GetListAsync(int storeId, int year, int month, int[] customerIds);

    /// <summary>
    /// Unlike GetListAsync, narrows by one salesId rather than by an array of customer ids.
    /// </summary>
    Task<IList<CustomerMonthlyRecord>> GetList2Async(int storeId, int year, int month, int salesId);

    /// <summary>
    /// 计算统计
    /// </summary>
    /// <returns></returns>
    Task CalculateStatAsync(int year, int month, int customerId);

    /// <summary>
    /// 更新客户月度统计
    /// </summary>
    /// <param name="customerMonthlyRecord"></param>
    /// <returns></returns>
    Task UpdateCustomerMonthlyRecordRecordAsync(CustomerMonthlyRecord customerMonthlyRecord);
}
