/*
 * Declares the user account contract: paged and online listings, lookups by identifier, GUID,
 * email, mobile, system name or username, get-or-create of background task and search engine
 * users, guest creation, checkout reset, name formatting, discount and gift card coupon codes,
 * role checks, passwords and a photo URL. Every member is asynchronous, and most listing and check
 * members take optional parameters with defaults.
 */
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Stores;
using Ellevik.Core;
using Ellevik.Data;
using Ellevik.Services.Common;
using Ellevik.Services.Media;
using Ellevik.Services.Security;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System;

namespace Ellevik.Services.Account {
	public partial interface IUserinfoService
	{
		/// <summary>
		/// Every filter is optional: storeId and deptId default to 0, the text filters and
		/// userinfoIds to null, pageIndex to 0 and pageSize to int.MaxValue.
		/// </summary>
		Task<IPagedList<Userinfo>> GetPagedListAsync(int storeId = 0, int deptId = 0, string email = null, string username = null, string mobile = null, int pageIndex = 0, int pageSize = int.MaxValue, string searchText = null, bool getOnlyTotalCount = false, int[] userinfoIds = null);

		Task<IPagedList<Userinfo>> GetOnlineUserinfoAsync(DateTime lastActivityFromUtc, int[] userinfoRoleIds, int pageIndex = 0, int pageSize = int.MaxValue);

		Task DeleteUserinfoAsync(Userinfo userinfo);

		Task<Userinfo> GetUserinfoByIdAsync(int userinfoId);

		Task<IList<Userinfo>> GetUserinfoByIdsAsync(int[] userinfoIds);

		Task<Userinfo> GetUserinfoByGuidAsync(Guid userinfoGuid);

		Task<Userinfo> GetUserinfoByEmailAsync(string email);

		Task<Userinfo> GetUserinfoByMobileAsync(string mobile);

		Task<Userinfo> GetUserinfoBySystemNameAsync(string systemName);

		Task<Userinfo> GetOrCreateBackgroundTaskUserAsync();

		Task<Userinfo> GetOrCreateSearchEngineUserAsync();

		Task<Userinfo> GetUserinfoByUsernameAsync(string username);

		Task<Userinfo> InsertGuestUserinfoAsync();

		Task InsertUserinfoAsync(Userinfo userinfo);

		Task UpdateUserinfoAsync(Userinfo userinfo);

		/// <summary>
		/// clearCouponCodes and clearCheckoutAttributes default to false, while the reward point,
		/// shipping method and payment method flags default to true.
		/// </summary>
		Task ResetCheckoutDataAsync(Userinfo userinfo, int storeId, bool clearCouponCodes = false, bool clearCheckoutAttributes = false, bool clearRewardPoints = true, bool clearShippingMethod = true, bool clearPaymentMethod = true);

		Task<string> GetUserinfoFullNameAsync(Userinfo userinfo);

		Task<string> FormatUsernameAsync(Userinfo userinfo, bool stripTooLong = false, int maxLength = 0);

		Task<string[]> ParseAppliedDiscountCouponCodesAsync(Userinfo userinfo);

		Task ApplyDiscountCouponCodeAsync(Userinfo userinfo, string couponCode);

		Task RemoveDiscountCouponCodeAsync(Userinfo userinfo, string couponCode);

		Task<string[]> ParseAppliedGiftCardCouponCodesAsync(Userinfo userinfo);

		Task ApplyGiftCardCouponCodeAsync(Userinfo userinfo, string couponCode);

		Task RemoveGiftCardCouponCodeAsync(Userinfo userinfo, string couponCode);

		/// <summary>
		/// onlyActiveUserinfoRoles defaults to true here and in IsInUserinfoRoleAsync.
		/// </summary>
		Task<bool> IsRegisteredAsync(Userinfo userinfo, bool onlyActiveUserinfoRoles = true);

		Task<bool> IsInUserinfoRoleAsync(Userinfo userinfo, string userinfoRoleSystemName, bool onlyActiveUserinfoRoles = true);

		/// <summary>
		/// Returns UserRole link entities, the same type UserRoleService reads and writes, not Role
		/// objects.
		/// </summary>
		Task<IList<UserRole>> GetUserinfoRolesAsync(Userinfo userinfo, bool showHidden = false);

		/// <summary>
		/// All three filters are nullable and default to null.
		/// </summary>
		Task<IList<UserinfoPassword>> GetUserinfoPasswordsAsync(int? userinfoId = null, PasswordFormat? passwordFormat = null, int? passwordsToReturn = null);

		Task<UserinfoPassword> GetCurrentPasswordAsync(int userinfoId);

		/// <summary>
		/// Has the same signature as InsertUserinfoPasswordAsync on IUserinfoPasswordService, and
		/// the update below matches UpdateUserinfoPasswordAsync there.
		/// </summary>
		Task InsertUserinfoPasswordAsync(UserinfoPassword userinfoPassword);

		Task UpdateUserinfoPasswordAsync(UserinfoPassword userinfoPassword);

		Task<bool> IsPasswordRecoveryTokenValidAsync(Userinfo userinfo, string token);

		Task<bool> IsPasswordRecoveryLinkExpiredAsync(Userinfo userinfo);

		Task<bool> IsPasswordExpiredAsync(Userinfo userinfo);

		Task<bool> ValidateUserinfoPassword(int userinfoId, string userPassword);

		Task<string> GetUserinfoPhotoUrlAsync(int userinfoId);
	}
}
