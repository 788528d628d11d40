using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Ad;

/// <summary>
/// الإعلانات
/// </summary>
public record AdvertisingPagedListModel : BasePagedModel;
