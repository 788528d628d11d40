/*
 * Declares one method returning pallet types as MVC SelectListItem entries; insertNone defaults to
 * true.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Products;

public interface IPalletService
{
    Task<IList<SelectListItem>> GetPalletTypeListAsync(bool insertNone = true);
}
