namespace Ellevik.Services.Account;

/// <summary>
/// Represents default values related to userinfos
/// </summary>
public static partial class EllevikUserinfoDefaults
{
    #region System userinfos

    /// <summary>
    /// Gets a system name of the background task userinfo
    /// </summary>
    public static string BackgroundTaskUserinfoName => "BackgroundTask";

    /// <summary>
    /// Gets a system name of the search engine userinfo
    /// </summary>
    public static string SearchEngineUserinfoName => "SearchEngine";

    /// <summary>
    /// Gets a name of the registered role
    /// </summary>
    public static string RegisteredRoleName => "Registered";

    #endregion

    #region Generic attributes

    /// <summary>
    /// Gets a name of the phone attribute
    /// </summary>
    public static string PhoneAttribute => "Phone";

    /// <summary>
    /// Gets a name of the first name attribute
    /// </summary>
    public static string FirstNameAttribute => "FirstName";

    /// <summary>
    /// Gets a name of the last name attribute
    /// </summary>
    public static string LastNameAttribute => "LastName";

    /// <summary>
    /// Gets a name of the discount coupon code attribute
    /// </summary>
    public static string DiscountCouponCodeAttribute => "DiscountCouponCode";

    /// <summary>
    /// Gets a name of the gift card coupon codes attribute
    /// </summary>
    public static string GiftCardCouponCodesAttribute => "GiftCardCouponCodes";

    /// <summary>
    /// Gets a name of the checkout attributes
    /// </summary>
    public static string CheckoutAttributes => "CheckoutAttributes";

    /// <summary>
    /// Gets a name of the "use reward points during checkout" attribute
    /// </summary>
    public static string UseRewardPointsDuringCheckoutAttribute => "UseRewardPointsDuringCheckout";

    /// <summary>
    /// Gets a name of the selected payment method attribute
    /// </summary>
    public static string SelectedPaymentMethodAttribute => "SelectedPaymentMethod";

    /// <summary>
    /// Gets a name of the password recovery token attribute
    /// </summary>
    public static string PasswordRecoveryTokenAttribute => "PasswordRecoveryToken";

    /// <summary>
    /// Gets a name of the password recovery token generation date attribute
    /// </summary>
    public static string PasswordRecoveryTokenDateGeneratedAttribute => "PasswordRecoveryTokenDateGenerated";

    #endregion
}
