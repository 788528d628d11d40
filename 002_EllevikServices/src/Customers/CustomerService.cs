/*
 * Customer storage and lookup over a customer repository, with generic attribute records used as
 * extra filter keys, localized text for sort options and the work context for the current user.
 * Insert, update, delete and fetch by Id pass straight to the repository. The list and lookup
 * queries build LINQ over the customer table: most skip soft-deleted rows, add the requested
 * filters, then sort and page or cap the result. HideCustomerAsync soft-deletes by setting
 * Deleted, which those filters then exclude. CreateNewCustomerNoAsync derives the next customer
 * number from the largest number stored.
 */
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data;
using Ellevik.Services.Common;
using Ellevik.Services.Localization;
using Ellevik.Services.Security;
using LinqToDB;
using Ellevik.Core.Caching;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Mvc.Rendering;
using Ellevik.Core.Domain.Account;

namespace Ellevik.Services.Customers;

/// <summary>
/// 客户服务类
/// </summary>
/// <remarks>客户是指由于商业交易而与卖方相联系的自然人或组织，所有权随着交易行为转移。
/// 而购买者是指终端产品的使用者，可能与客户为同一人，也可能为联系较少的一方。
/// </remarks>
public class CustomerService : ICustomerService
{
    #region 字段

    private readonly IRepository<Ellevik.Core.Domain.Customers.Customer> _customerRepository;
    /// <summary>
    /// Joined on EntityId in GetPagedListAsync when a filter key is not a known customer column.
    /// </summary>
    private readonly IRepository<GenericAttributeRecord> _genericAttributeRecordRepository;
    private readonly ILocalizationService _localizationService;
    /// <summary>
    /// Supplies the current user for the Mine filter in GetPagedListAsync.
    /// </summary>
    private readonly IWorkContext _workContext;
    #endregion

    #region 构造

    public CustomerService(IRepository<Ellevik.Core.Domain.Customers.Customer> customerRepository,
            IRepository<GenericAttributeRecord> genericAttributeRecordRepository,
            ILocalizationService localizationService,
            IWorkContext workContext
        )
    {
        _customerRepository = customerRepository;
        _genericAttributeRecordRepository = genericAttributeRecordRepository;
        _localizationService = localizationService;
        _workContext = workContext;
    }

    #endregion

    #region 方法 基础方法
    public virtual async Task InsertAsync(Ellevik.Core.Domain.Customers.Customer entity)
    {
        await _customerRepository.InsertAsync(entity);
    }

    public virtual async Task UpdateAsync(Ellevik.Core.Domain.Customers.Customer entity)
    {
        await _customerRepository.UpdateAsync(entity);
    }

    public virtual async Task DeleteAsync(Ellevik.Core.Domain.Customers.Customer entity)
    {
        await _customerRepository.DeleteAsync(entity);
    }

    public virtual async Task<Ellevik.Core.Domain.Customers.Customer> GetEntityByIdAsync(int id)
    {
        return await _customerRepository.GetByIdAsync(id, cache => default);
    }
    #endregion

    public virtual async Task<Ellevik.Core.Domain.Customers.Customer> GetCustomerByGuidAsync(Guid customerGid)
    {
        // An empty GUID returns null without querying.
        if (customerGid == Guid.Empty)
        {
            return null;
        }

        // Deleted rows are not excluded here; ordering by Id makes the lowest Id win if several
        // rows share the Gid.
        var query = from c in _customerRepository.Table
                    where c.Gid == customerGid
                    orderby c.Id
                    select c;

        var customerByGuid = await query.FirstOrDefaultAsync();
        return customerByGuid;
    }

    /// <summary>
    /// 根据条件获取分页Customer
    /// </summary>
    /// <returns></returns>
    public virtual async Task<IPagedList<Ellevik.Core.Domain.Customers.Customer>> GetPagedListAsync(CustomerStatus customerStatus,
       int[] userinfoIds = null,
       string searchText = "",
       string filterStr = "",
       int pageIndex = 0, int pageSize = int.MaxValue)
    {

        // Every branch below starts from non-deleted customers.
        var query = _customerRepository.Table.Where(c => !c.Deleted);

        Userinfo currentUserinfo = null;
        // Mine keeps protected customers owned by the current user, Shared keeps protected
        // customers owned by anyone in userinfoIds, Public keeps unprotected ones, and any other
        // status filters by owner only when userinfoIds is given.
        switch (customerStatus)
        {
            case CustomerStatus.Mine:
                currentUserinfo = await _workContext.GetCurrentUserinfoAsync();
                query = query.Where(c => c.Protected && c.UserinfoId == currentUserinfo.Id);
                break;
            case CustomerStatus.Shared:
                query = query.Where(c => c.Protected && userinfoIds.Contains(c.UserinfoId));
                break;
            case CustomerStatus.Public:
                query = query.Where(c => !c.Protected);
                break;
            default:
                if (userinfoIds != null)
                    query = query.Where(c => userinfoIds.Contains(c.UserinfoId));
                break;
        }

        if (!string.IsNullOrWhiteSpace(searchText))
        {
            // A customer matches if the text occurs in either its number or its name.
            query = query.Where(q => q.CustomerNo.Contains(searchText) || q.CustomerName.Contains(searchText));
        }
        if (!string.IsNullOrWhiteSpace(filterStr))
        {
            // filterStr is a JSON object of key to text, e.g.
            // {"CustomerName":"Lee","Region":"North"} adds a name Contains "Lee" and, for Region,
            // a join requiring an attribute record with KeyGroup "Customer", Key "Region" and a
            // Value containing "North"; every entry narrows the query further.
            var filterConditions = JsonConvert.DeserializeObject<Dictionary<string, string>>(filterStr);
            foreach (var item in filterConditions)
            {
                // Entries with a blank value add no condition.
                if (!string.IsNullOrWhiteSpace(item.Value))
                {
                    switch (item.Key)
                    {
                        case nameof(Ellevik.Core.Domain.Customers.Customer.CustomerNo):
                            query = query.Where(c => c.CustomerNo.Contains(item.Value));
                            break;
                        case nameof(Ellevik.Core.Domain.Customers.Customer.CustomerName):
                            query = query.Where(c => c.CustomerName.Contains(item.Value));
                            break;
                        case nameof(Ellevik.Core.Domain.Customers.Customer.Address):
                            query = query.Where(c => c.Address.Contains(item.Value));
                            break;
                        default:
                            // Keys that are not CustomerNo, CustomerName or Address are looked up
                            // as generic attribute records of the customer.
                            query = query.Join(_genericAttributeRecordRepository.Table,
                                c => c.Id,
                                ga => ga.EntityId,
                                (c, ga) => new { c, ga })
                                    .Where(h => h.ga.KeyGroup == nameof(Ellevik.Core.Domain.Customers.Customer) &&
                                        h.ga.Key == item.Key &&
                                        h.ga.Value.Contains(item.Value))
                                    .Select(h => h.c);
                            break;
                    }
                }
            }
        }

        // Most recently modified first, applied before paging so pages are cut from the sorted
        // list.
        query = query.OrderByDescending(c => c.ModifiedUtc);
        // With the default arguments the first page is requested with no practical size limit.
        return await query.ToPagedListAsync(pageIndex, pageSize);
    }

    /// <summary>
    /// 根据条件获取客户经理首页左侧客户列表
    /// </summary>
    /// <returns></returns>
    public virtual async Task<IList<Ellevik.Core.Domain.Customers.Customer>> GetListAsync(int userinfoId,
        string searchText = "",
        int number = 8, bool onlyActive = true, SortType sortType = SortType.ModifiedOnDes)
    {
        var query = _customerRepository.Table.Where(c => !c.Deleted);

        // A userinfoId of zero or less leaves the owner unfiltered.
        if (userinfoId > 0)
        {
            query = query.Where(c => c.UserinfoId == userinfoId);
        }

        if (onlyActive)
        {
            query = query.Where(c => c.Active);
        }

        if (!string.IsNullOrWhiteSpace(searchText))
        {
            query = query.Where(c => c.CustomerName.Contains(searchText));
        }
        // DisplayOrder sorts by Id ascending, DisplayOrderDesc by Id descending, and any other
        // value, including the default, by ModifiedUtc descending.
        query = sortType switch
        {
            SortType.DisplayOrder => query.OrderBy(c => c.Id),
            SortType.DisplayOrderDesc => query.OrderByDescending(c => c.Id),
            _ => query.OrderByDescending(c => c.ModifiedUtc),
        };
        // Returns at most number rows, eight by default, from the start of the sorted list.
        return await query.Skip(0).Take(number).ToListAsync();
    }

    /// <summary>
    /// 隐藏（软删除）客户
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public virtual async Task HideCustomerAsync(Ellevik.Core.Domain.Customers.Customer entity)
    {
        // The row stays in the table; Deleted hides it from the queries that filter on it, and
        // ModifiedUtc records when it was hidden.
        entity.Deleted = true;
        entity.ModifiedUtc = DateTime.UtcNow;
        await _customerRepository.UpdateAsync(entity, updateAllFields: true);
    }


    #region 方法

    /// <summary>
    /// 根据客户名称获取客户
    /// </summary>
    /// <param name="customerName"></param>
    /// <returns></returns>
    public virtual async Task<Ellevik.Core.Domain.Customers.Customer> GetCustomerByNameAsync(string customerName)
    {
        // Exact name match among non-deleted customers; if several share the name, the highest Id
        // is returned.
        var query = from c in _customerRepository.Table
                    where !c.Deleted
                          && c.CustomerName.Equals(customerName)
                    orderby c.Id descending
                    select c;
        var customer = await query.FirstOrDefaultAsync();
        return customer;
    }

    /// <summary>
    /// 根据客户编号获取客户
    /// </summary>
    /// <param name="customerNo"></param>
    /// <returns></returns>
    public virtual async Task<Ellevik.Core.Domain.Customers.Customer> GetCustomerByNoAsync(string customerNo)
    {
        // No ordering is applied, so with duplicate numbers the row returned is whichever the
        // database yields first.
        var query = from m in _customerRepository.Table
                    where !m.Deleted
                          && m.CustomerNo.Equals(customerNo)
                    select m;
        var customer = await query.FirstOrDefaultAsync();

        return customer;
    }

    /// <summary>
    /// 获取下一个客户Customer编号
    /// </summary>
    /// <returns></returns>
    public virtual async Task<string> CreateNewCustomerNoAsync()
    {
        // Taken once so every branch uses the same two-digit year.
        var utcNow = DateTime.UtcNow;
        string customerNo = string.Empty;
        // String maximum over all customers, deleted ones included, so it works only while numbers
        // share the fixed C + yy + five digits layout.
        var maxCustomerNo = await _customerRepository.Table.Select(c => c.CustomerNo).MaxAsync();

        // With no stored number, numbering starts at 00001 for the current year.
        if (string.IsNullOrWhiteSpace(maxCustomerNo))
        {
            customerNo = $"C{utcNow.ToString("yy")}00001";
        }
        else
        {
            // Only 8-character values follow that layout; any other length restarts at 00001.
            if (maxCustomerNo.Length == 8)
            {
                // With the current two-digit year 25 and a maximum of C2500042, the year matches,
                // the suffix 00042 parses to 42 and the result is C2500043.
                if (maxCustomerNo.Substring(1, 2) == utcNow.ToString("yy"))
                {
                    // int.Parse throws FormatException if the last five characters are not digits.
                    var curMaxNo = int.Parse(maxCustomerNo.Substring(3));
                    curMaxNo++;
                    customerNo = $"C{utcNow.ToString("yy")}{curMaxNo.ToString("00000")}";
                }
                else
                {
                    // A maximum from an earlier year, such as C2400310 when the year is 25,
                    // restarts at C2500001.
                    customerNo = $"C{utcNow.ToString("yy")}00001";
                }
            }
            else
            {
                customerNo = $"C{utcNow.ToString("yy")}00001";
            }

        }
        return customerNo;
    }

    public virtual async Task<IEnumerable<SelectListItem>> GetSortTypeSelectListAsync()
    {
        // Two options: the default, with value 0, and CreatedOnDesc by its integer value;
        // GetListAsync handles CreatedOnDesc through its default ModifiedUtc ordering.
        var filterItems = new List<SelectListItem>(2)
          {
            new SelectListItem { Text = await _localizationService.GetResourceAsync("common.sorttype.default"), Value = "0" },
            new SelectListItem {Text = await _localizationService.GetResourceAsync("common.sorttype.createdTimeDes"), Value = ((int)SortType.CreatedOnDesc).ToString() }
          };

        return filterItems;
    }
    #endregion
}
