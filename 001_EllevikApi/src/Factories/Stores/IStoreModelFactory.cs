using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories.Stores
{
    /// <summary>
    /// Represents the interface of the store model factory
    /// </summary>
    public interface IStoreModelFactory
    {
        /// <summary>
        /// Prepare the language pre model
        /// </summary>
        /// <param name="defaultItemValue">Default item value</param>
        /// <returns>Language select list</returns>
        Task<IEnumerable<SelectListItem>> PrepareLanguageListAsync(int? defaultItemValue = 0);
    }
}
