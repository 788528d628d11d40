/*
 * Holds a customer reference string, a description and one chosen brand as a SelectListItem, the
 * ASP.NET Core MVC type for drop-down options.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Customers;

public record CustomerBrandModel
{
    private string _customerGid;

    private SelectListItem _selectedBrand;

    private string _description;

    public string CustomerGid
    {
        get => _customerGid;
        set => _customerGid = value;
    }

    public SelectListItem SelectedBrand
    {
        get => _selectedBrand;
        set => _selectedBrand = value;
    }

    public string Description
    {
        get => _description;
        set => _description = value;
    }
}
