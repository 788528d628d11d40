/*
 * Stores, fetches and pages Address entities by handing each call to the injected Address
 * repository, which holds all state. The service adds no checks or caching rules of its own.
 */
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Caching;
using Ellevik.Data;
using Ellevik.Data.Extensions;
using Ellevik.Core;

namespace Ellevik.Services.Customers;

/// <summary>
/// Address service
/// </summary>
public class AddressService : IAddressService
{
    #region Fields

    private IRepository<Address> _addressRepository;

    #endregion

    #region Ctor

    public AddressService(IRepository<Address> addressRepository)
    {
        _addressRepository = addressRepository;
    }

    #endregion

    #region Methods

    public virtual async Task InsertAsync(Address entity)
    {
        await _addressRepository.InsertAsync(entity);
    }

    public virtual async Task UpdateAsync(Address entity)
    {
        await _addressRepository.UpdateAsync(entity);
    }

    public virtual async Task DeleteAsync(Address entity)
    {
        await _addressRepository.DeleteAsync(entity);
    }

    public virtual async Task<Address> GetEntityByIdAsync(int id)
    {
        // The key delegate passed to GetByIdAsync returns default for any cache argument it is
        // given.
        return await _addressRepository.GetByIdAsync(id, cache => default);
    }

    public virtual async Task<IPagedList<Address>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
    {
        // Ordering by Id before paging keeps page boundaries stable between calls. The default
        // pageSize of int.MaxValue asks for everything as one page.
        return await _addressRepository.Table.OrderBy(c => c.Id).ToPagedListAsync(pageIndex, pageSize, false);
    }

    #endregion
}
