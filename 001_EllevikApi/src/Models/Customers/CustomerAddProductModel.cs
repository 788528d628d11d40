/*
 * Carries the fields used when adding a product for a customer: identifiers, product and battery
 * product numbers and names, supplier, SKU, HTML text, a picture URL, a flag and three
 * collections. Every property just reads and writes its own private field, so the record holds no
 * logic beyond the value-based equality records provide.
 */
using Ellevik.Api.Models.Media;

namespace Ellevik.Api.Models.Customers;

/// <summary>
/// Being a record, two instances are equal when all these private fields match; the three
/// collection fields compare by reference, so two models holding identical but separate lists are
/// unequal.
/// </summary>
public record CustomerAddProductModel
{
    /// <summary>
    /// Nullable, unlike ProductGuid, so an unset customer product id stays null rather than
    /// Guid.Empty.
    /// </summary>
    private Guid? _customerProductGuid;
    private Guid _productGuid;
    private Guid _customerGid;

    private string _productNo;
    private string _productName;

    private int _batteryProductId;
    private string _batteryProductNo;
    private string _batteryProductName;
    /// <summary>
    /// Nullable so a missing supplier stays null instead of defaulting to 0, as BatteryProductId
    /// does.
    /// </summary>
    private int? _supplierId;

    private string _sku;

    private string _productAttributeHtml;
    private string _productSpecificationHtml;

    // 图片url
    private string _pictureUrl;

    private bool _unlockOperate;

    private IList<PictureModel> _productPictureList;
    private Dictionary<string, int> _supplierList;
    private Dictionary<string, object> _productSpecifications;

    /// <summary>
    /// Creates the three collections empty so a fresh instance can be filled without null checks;
    /// the setters can still replace them with null.
    /// </summary>
    public CustomerAddProductModel()
    {
        ProductPictureList = new List<PictureModel>();
        SupplierList = new Dictionary<string, int>();
        ProductSpecifications = new Dictionary<string, object>();
    }

    public Guid? CustomerProductGuid
    {
        get => _customerProductGuid;
        set => _customerProductGuid = value;
    }

    public Guid ProductGuid
    {
        get => _productGuid;
        set => _productGuid = value;
    }

    public Guid CustomerGid
    {
        get => _customerGid;
        set => _customerGid = value;
    }

    public string ProductNo
    {
        get => _productNo;
        set => _productNo = value;
    }

    public string ProductName
    {
        get => _productName;
        set => _productName = value;
    }

    public int BatteryProductId
    {
        get => _batteryProductId;
        set => _batteryProductId = value;
    }

    public string BatteryProductNo
    {
        get => _batteryProductNo;
        set => _batteryProductNo = value;
    }

    public string BatteryProductName
    {
        get => _batteryProductName;
        set => _batteryProductName = value;
    }

    public int? SupplierId
    {
        get => _supplierId;
        set => _supplierId = value;
    }

    public string Sku
    {
        get => _sku;
        set => _sku = value;
    }

    public string ProductAttributeHtml
    {
        get => _productAttributeHtml;
        set => _productAttributeHtml = value;
    }

    public string ProductSpecificationHtml
    {
        get => _productSpecificationHtml;
        set => _productSpecificationHtml = value;
    }

    public string PictureUrl
    {
        get => _pictureUrl;
        set => _pictureUrl = value;
    }

    public bool UnlockOperate
    {
        get => _unlockOperate;
        set => _unlockOperate = value;
    }

    public IList<PictureModel> ProductPictureList
    {
        get => _productPictureList;
        set => _productPictureList = value;
    }

    public Dictionary<string, int> SupplierList
    {
        get => _supplierList;
        set => _supplierList = value;
    }

    public Dictionary<string, object> ProductSpecifications
    {
        get => _productSpecifications;
        set => _productSpecifications = value;
    }
}
