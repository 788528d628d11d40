/*
 * Manages user account records: searching and paging them, looking them up by several keys,
 * creating built-in and guest accounts, and marking them deleted. It also handles role membership,
 * password history and checks, password-recovery timing, display names and avatar paths. Per-user
 * data such as names, phone, recovery tokens and coupon codes is not stored on the user row. It is
 * read and written as key/value attributes through the generic attribute service. Applied coupon
 * codes are kept as small XML documents in those attributes, so the parse, apply and remove
 * methods have to agree on the same root and element names.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Stores;
using Ellevik.Data;
using Ellevik.Services.Common;
using Ellevik.Services.Media;
using Ellevik.Services.Security;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace Ellevik.Services.Account
{
	public class UserinfoService : IUserinfoService
	{
		private UserinfoSettings _userinfoSettings;

		private IGenericAttributeRecordService _genericAttributeRecordService;

		private IPictureService _pictureService;

		private IRepository<Userinfo> _userinfoRepository;

		private IRepository<UserinfoPassword> _userinfoPasswordRepository;

		private IRepository<UserRole> _userRoleRepository;

		private IRepository<GenericAttributeRecord> _genericAttributeRecordRepository;

		private IShortTermCacheManager _shortTermCacheManager;

		private IStaticCacheManager _staticCacheManager;

		private IStoreContext _storeContext;

		private IEncryptionService _encryptionService;

		/// <summary>
		/// All collaborators arrive through the constructor, and the fields are assigned only here.
		/// The service keeps no other state of its own; any caching goes through the short-term and
		/// static cache managers.
		/// </summary>
		public UserinfoService(UserinfoSettings userinfoSettings, IGenericAttributeRecordService genericAttributeRecordService, IPictureService pictureService, IRepository<Userinfo> userinfoRepository, IRepository<UserinfoPassword> userinfoPasswordRepository, IRepository<UserRole> userRoleRepository, IRepository<GenericAttributeRecord> genericAttributeRecordRepository, IShortTermCacheManager shortTermCacheManager, IStaticCacheManager staticCacheManager, IStoreContext storeContext, IEncryptionService encryptionService)
		{
			_userinfoSettings = userinfoSettings;
			_genericAttributeRecordService = genericAttributeRecordService;
			_pictureService = pictureService;
			_userinfoRepository = userinfoRepository;
			_userinfoPasswordRepository = userinfoPasswordRepository;
			_userRoleRepository = userRoleRepository;
			_genericAttributeRecordRepository = genericAttributeRecordRepository;
			_shortTermCacheManager = shortTermCacheManager;
			_staticCacheManager = staticCacheManager;
			_storeContext = storeContext;
			_encryptionService = encryptionService;
		}

		/// <summary>
		/// Builds one IQueryable and narrows it once for each supplied filter, so everything runs
		/// as a single database query. Zero ids and null or whitespace strings mean "no filter".
		/// With the default pageSize of int.MaxValue, every match comes back in one page.
		/// </summary>
		public virtual async Task<IPagedList<Userinfo>> GetPagedListAsync(int storeId = 0, int deptId = 0, string email = null, string username = null, string mobile = null, int pageIndex = 0, int pageSize = int.MaxValue, string searchText = null, bool getOnlyTotalCount = false, int[] userinfoIds = null)
		{
			IQueryable<Userinfo> e = from u in _userinfoRepository.Table
			where !u.Deleted
			select u;
			// Besides the matching store, the record with Id 1 is kept in every store-filtered
			// result.
			if (storeId > 0)
			{
				e = from u in e
				where u.StoreId == storeId || u.Id == 1
				select u;
			}
			if (deptId > 0)
			{
				e = from u in e
				where u.DeptId == deptId
				select u;
			}
			if (!string.IsNullOrWhiteSpace(email))
			{
				e = from u in e
				where u.Email.Contains(email)
				select u;
			}
			if (!string.IsNullOrWhiteSpace(username))
			{
				e = from u in e
				where u.Username.Contains(username)
				select u;
			}
			// Phone numbers are matched against the "Userinfo" attribute rows joined on EntityId,
			// not against the Mobile column. A user matches when the value contains the given
			// text.
			if (!string.IsNullOrWhiteSpace(mobile))
			{
				IQueryable<GenericAttributeRecord> table = _genericAttributeRecordRepository.Table;
				e = from x in e
				join y in table
				on x.Id equals y.EntityId
				select new { Userinfo = x, Attribute = y } into z
				where z.Attribute.KeyGroup == "Userinfo" && z.Attribute.Key == EllevikUserinfoDefaults.PhoneAttribute && z.Attribute.Value.Contains(mobile)
				select z.Userinfo;
			}
			// Free text is a substring match over four columns joined by OR; here the Mobile
			// column is used directly.
			if (!string.IsNullOrWhiteSpace(searchText))
			{
				e = from u in e
				where u.Username.Contains(searchText) || u.Realname.Contains(searchText) || u.Mobile.Contains(searchText) || u.Email.Contains(searchText)
				select u;
			}
			// An empty, non-null array adds a condition no row can meet, so the result is empty;
			// null skips the filter.
			if (userinfoIds != null)
			{
				e = from u in e
				where userinfoIds.Contains(u.Id)
				select u;
			}
			// Ordering is applied after all filters so that paging sees a stable,
			// most-recent-login-first order.
			IQueryable<Userinfo> source = from u in e
			orderby u.LastLoginDateUtc descending
			select u;
			return await source.ToPagedListAsync(pageIndex, pageSize, getOnlyTotalCount);
		}

		/// <summary>
		/// Returns non-deleted users whose last activity is at or after the given UTC instant,
		/// newest activity first. When role ids are given, the user must have at least one UserRole
		/// row whose RoleId is in the list. This is checked with a correlated subquery, so users
		/// are not duplicated.
		/// </summary>
		public virtual async Task<IPagedList<Userinfo>> GetOnlineUserinfoAsync(DateTime lastActivityFromUtc, int[] userinfoRoleIds, int pageIndex = 0, int pageSize = int.MaxValue)
		{
			IQueryable<Userinfo> source = from c in _userinfoRepository.Table
			where lastActivityFromUtc <= c.LastActivityDateUtc
			where !c.Deleted
			orderby c.LastActivityDateUtc descending
			select c;
			if (userinfoRoleIds != null && userinfoRoleIds.Length > 0)
			{
				IQueryable<UserRole> roles = _userRoleRepository.Table;
				source = from c in source
				where roles.Any((UserRole r) => r.UserinfoId == c.Id && userinfoRoleIds.Contains(r.RoleId))
				select c;
			}
			return await source.ToPagedListAsync(pageIndex, pageSize);
		}

		/// <summary>
		/// System accounts cannot be removed and cause an exception. For other accounts the Deleted
		/// flag is first saved through an update that publishes no event, and then the repository
		/// delete is called.
		/// </summary>
		public virtual async Task DeleteUserinfoAsync(Userinfo userinfo)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException("userinfo");
			}
			if (userinfo.IsSystemAccount)
			{
				throw new EllevikException("System userinfo account (" + userinfo.SystemName + ") could not be deleted");
			}
			userinfo.Deleted = true;
			await _userinfoRepository.UpdateAsync(userinfo, publishEvent: false);
			await _userinfoRepository.DeleteAsync(userinfo);
		}

		public virtual async Task<Userinfo> GetUserinfoByIdAsync(int userinfoId)
		{
			return await _userinfoRepository.GetByIdAsync(userinfoId, (ICacheKeyService _) => null);
		}

		public virtual async Task<IList<Userinfo>> GetUserinfoByIdsAsync(int[] userinfoIds)
		{
			return await _userinfoRepository.GetByIdsAsync(userinfoIds);
		}

		public virtual async Task<Userinfo> GetUserinfoByGuidAsync(Guid userinfoGuid)
		{
			return await _userinfoRepository.GetByGuidAsync(userinfoGuid, (IStaticCacheManager _) => null, includeDeleted: false);
		}

		/// <summary>
		/// Returns the lowest-Id match on exact email. Deleted records are not excluded here,
		/// unlike the username lookup.
		/// </summary>
		public virtual async Task<Userinfo> GetUserinfoByEmailAsync(string email)
		{
			if (string.IsNullOrWhiteSpace(email))
			{
				return null;
			}
			return await (from c in _userinfoRepository.Table
			orderby c.Id
			where c.Email == email
			select c).FirstOrDefaultAsync();
		}

		/// <summary>
		/// Matches the Mobile column exactly and picks the lowest Id. It does not use the phone
		/// attribute that the paged search uses.
		/// </summary>
		public virtual async Task<Userinfo> GetUserinfoByMobileAsync(string mobile)
		{
			if (string.IsNullOrWhiteSpace(mobile))
			{
				return null;
			}
			return await (from c in _userinfoRepository.Table
			orderby c.Id
			where c.Mobile == mobile
			select c).FirstOrDefaultAsync();
		}

		/// <summary>
		/// The result is cached per system name in the static cache. The query is built up front
		/// but only runs inside the factory handed to the cache.
		/// </summary>
		public virtual async Task<Userinfo> GetUserinfoBySystemNameAsync(string systemName)
		{
			if (string.IsNullOrWhiteSpace(systemName))
			{
				return null;
			}
			CacheKey cacheKey = ((ICacheKeyService)_staticCacheManager).PrepareKeyForDefaultCache(EllevikUserinfoServicesDefaults.UserinfoBySystemNameCacheKey, systemName);
			IQueryable<Userinfo> query = from c in _userinfoRepository.Table
			orderby c.Id
			where c.SystemName == systemName
			select c;
			return await _staticCacheManager.GetAsync(cacheKey, async () =>
			{
				return await query.FirstOrDefaultAsync();
			});
		}

		/// <summary>
		/// Looks the account up by system name and creates it only when absent. The new record is a
		/// system account, so DeleteUserinfoAsync refuses to delete it. It is tied to the current
		/// store's id.
		/// </summary>
		public virtual async Task<Userinfo> GetOrCreateBackgroundTaskUserAsync()
		{
			Userinfo backgroundTaskUser = await GetUserinfoBySystemNameAsync(EllevikUserinfoDefaults.BackgroundTaskUserinfoName);
			if (backgroundTaskUser == null)
			{
				backgroundTaskUser = new Userinfo
				{
					Email = "builtin@background-task-record.com",
					Gid = Guid.NewGuid(),
					AdminComment = "Built-in system record used for background tasks.",
					Active = true,
					IsSystemAccount = true,
					SystemName = EllevikUserinfoDefaults.BackgroundTaskUserinfoName,
					CreatedUtc = DateTime.UtcNow,
					LastActivityDateUtc = DateTime.UtcNow,
					StoreId = (await _storeContext.GetCurrentStoreAsync()).Id
				};
				await InsertUserinfoAsync(backgroundTaskUser);
			}
			return backgroundTaskUser;
		}

		/// <summary>
		/// Same get-or-create pattern as the background-task account, but under the search-engine
		/// system name and with its own placeholder email.
		/// </summary>
		public virtual async Task<Userinfo> GetOrCreateSearchEngineUserAsync()
		{
			Userinfo searchEngineUser = await GetUserinfoBySystemNameAsync(EllevikUserinfoDefaults.SearchEngineUserinfoName);
			if (searchEngineUser == null)
			{
				searchEngineUser = new Userinfo
				{
					Email = "builtin@search_engine_record.com",
					Gid = Guid.NewGuid(),
					AdminComment = "Built-in system guest record used for requests from search engines.",
					Active = true,
					IsSystemAccount = true,
					SystemName = EllevikUserinfoDefaults.SearchEngineUserinfoName,
					CreatedUtc = DateTime.UtcNow,
					LastActivityDateUtc = DateTime.UtcNow,
					StoreId = (await _storeContext.GetCurrentStoreAsync()).Id
				};
				await InsertUserinfoAsync(searchEngineUser);
			}
			return searchEngineUser;
		}

		/// <summary>
		/// Unlike the email and mobile lookups, deleted records are skipped, and the lowest Id wins
		/// when several match.
		/// </summary>
		public virtual async Task<Userinfo> GetUserinfoByUsernameAsync(string username)
		{
			if (string.IsNullOrWhiteSpace(username))
			{
				return null;
			}
			return await (from c in _userinfoRepository.Table
			orderby c.Id
			where !c.Deleted && c.Username == username
			select c).FirstOrDefaultAsync();
		}

		/// <summary>
		/// Guest records get a new Gid and "-" as the username. They get no email or store id, and
		/// they are inserted directly through the repository.
		/// </summary>
		public virtual async Task<Userinfo> InsertGuestUserinfoAsync()
		{
			Userinfo userinfo = new Userinfo
			{
				Gid = Guid.NewGuid(),
				Username = "-",
				Active = true,
				CreatedUtc = DateTime.UtcNow,
				LastActivityDateUtc = DateTime.UtcNow
			};
			await _userinfoRepository.InsertAsync(userinfo);
			return userinfo;
		}

		public virtual async Task InsertUserinfoAsync(Userinfo userinfo)
		{
			await _userinfoRepository.InsertAsync(userinfo);
		}

		public virtual async Task UpdateUserinfoAsync(Userinfo userinfo)
		{
			await _userinfoRepository.UpdateAsync(userinfo);
		}

		/// <summary>
		/// Clears selected checkout attributes by saving null, or false for the reward-points flag.
		/// Coupon code attributes are saved without a store id, and the other attributes are saved
		/// for the given store. The user row is updated at the end.
		/// </summary>
		public virtual async Task ResetCheckoutDataAsync(Userinfo userinfo, int storeId, bool clearCouponCodes = false, bool clearCheckoutAttributes = false, bool clearRewardPoints = true, bool clearShippingMethod = true, bool clearPaymentMethod = true)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException();
			}
			if (clearCouponCodes)
			{
				await _genericAttributeRecordService.SaveAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.DiscountCouponCodeAttribute, null);
				await _genericAttributeRecordService.SaveAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.GiftCardCouponCodesAttribute, null);
			}
			if (clearCheckoutAttributes)
			{
				await _genericAttributeRecordService.SaveAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.CheckoutAttributes, null, storeId);
			}
			if (clearRewardPoints)
			{
				await _genericAttributeRecordService.SaveAttributeAsync(userinfo, EllevikUserinfoDefaults.UseRewardPointsDuringCheckoutAttribute, false, storeId);
			}
			if (clearPaymentMethod)
			{
				await _genericAttributeRecordService.SaveAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.SelectedPaymentMethodAttribute, null, storeId);
			}
			await UpdateUserinfoAsync(userinfo);
		}

		/// <summary>
		/// Joins first and last name with one space when both are present, for example "Ann" and
		/// "Lee" give "Ann Lee". Otherwise it returns whichever one is non-blank, or an empty
		/// string when neither is.
		/// </summary>
		public virtual async Task<string> GetUserinfoFullNameAsync(Userinfo userinfo)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException("userinfo");
			}
			string firstName = await _genericAttributeRecordService.GetAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.FirstNameAttribute);
			string lastName = await _genericAttributeRecordService.GetAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.LastNameAttribute);
			string result = string.Empty;
			if (!string.IsNullOrWhiteSpace(firstName) && !string.IsNullOrWhiteSpace(lastName))
			{
				result = firstName + " " + lastName;
			}
			else
			{
				if (!string.IsNullOrWhiteSpace(firstName))
				{
					result = firstName;
				}
				if (!string.IsNullOrWhiteSpace(lastName))
				{
					result = lastName;
				}
			}
			return result;
		}

		/// <summary>
		/// The configured name format decides the source; a format not listed in the switch yields
		/// an empty string. Truncation happens only when stripTooLong is true and maxLength is
		/// positive.
		/// </summary>
		public virtual async Task<string> FormatUsernameAsync(Userinfo userinfo, bool stripTooLong = false, int maxLength = 0)
		{
			if (userinfo == null)
			{
				return string.Empty;
			}
			string text = string.Empty;
			switch (_userinfoSettings.UserinfoNameFormat)
			{
			case UserinfoNameFormat.ShowEmails:
				text = userinfo.Email;
				break;
			case UserinfoNameFormat.ShowUsernames:
				text = userinfo.Username;
				break;
			case UserinfoNameFormat.ShowFullNames:
				text = await GetUserinfoFullNameAsync(userinfo);
				break;
			case UserinfoNameFormat.ShowFirstName:
				text = await _genericAttributeRecordService.GetAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.FirstNameAttribute);
				break;
			}
			if (stripTooLong && maxLength > 0)
			{
				text = CommonHelper.EnsureMaximumLength(text, maxLength);
			}
			return text;
		}

		/// <summary>
		/// Expects XML such as &lt;DiscountCouponCodes&gt;&lt;CouponCode
		/// Code="save10"/&gt;&lt;/DiscountCouponCodes&gt; and returns each trimmed Code value in
		/// stored order. Nodes without a Code attribute are skipped. If the XML cannot be parsed,
		/// the codes gathered so far are returned, which is an empty array when loading fails.
		/// </summary>
		public virtual async Task<string[]> ParseAppliedDiscountCouponCodesAsync(Userinfo userinfo)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException("userinfo");
			}
			string xmlDocument = await _genericAttributeRecordService.GetAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.DiscountCouponCodeAttribute);
			List<string> result = new List<string>();
			if (string.IsNullOrEmpty(xmlDocument))
			{
				return result.ToArray();
			}
			try
			{
				XmlDocument xmlDocument2 = new XmlDocument();
				xmlDocument2.LoadXml(xmlDocument);
				foreach (XmlNode item in xmlDocument2.SelectNodes("//DiscountCouponCodes/CouponCode"))
				{
					if (item.Attributes?["Code"] != null)
					{
						string item2 = item.Attributes["Code"].InnerText.Trim();
						result.Add(item2);
					}
				}
				return result.ToArray();
			}
			catch
			{
				return result.ToArray();
			}
		}

		/// <summary>
		/// Reads the stored XML, or starts a new DiscountCouponCodes root when none exists. It
		/// appends a CouponCode element only if no existing code matches case-insensitively, so
		/// applying "SAVE10" twice stores it once. Codes are stored trimmed and lowercased.
		/// </summary>
		public virtual async Task ApplyDiscountCouponCodeAsync(Userinfo userinfo, string couponCode)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException("userinfo");
			}
			string value = string.Empty;
			try
			{
				string xmlDocument = await _genericAttributeRecordService.GetAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.DiscountCouponCodeAttribute);
				couponCode = couponCode.Trim().ToLower();
				XmlDocument xmlDocument2 = new XmlDocument();
				if (string.IsNullOrEmpty(xmlDocument))
				{
					XmlElement newChild = xmlDocument2.CreateElement("DiscountCouponCodes");
					xmlDocument2.AppendChild(newChild);
				}
				else
				{
					xmlDocument2.LoadXml(xmlDocument);
				}
				XmlElement appendTo = (XmlElement)xmlDocument2.SelectSingleNode("//DiscountCouponCodes");
				XmlElement xmlElement = null;
				foreach (XmlNode item in xmlDocument2.SelectNodes("//DiscountCouponCodes/CouponCode"))
				{
					if (item.Attributes?["Code"] != null && item.Attributes["Code"].InnerText.Trim().ToLower() == couponCode.ToLower())
					{
						xmlElement = (XmlElement)item;
						break;
					}
				}
				if (xmlElement == null)
				{
					xmlElement = xmlDocument2.CreateElement("CouponCode");
					xmlElement.SetAttribute("Code", couponCode);
					appendTo.AppendChild(xmlElement);
				}
				// If any step above throws, for example on malformed stored XML or a null
				// couponCode, value stays an empty string and that empty string is what gets
				// saved.
				value = xmlDocument2.OuterXml;
			}
			catch
			{
			}
			await _genericAttributeRecordService.SaveAttributeAsync(userinfo, EllevikUserinfoDefaults.DiscountCouponCodeAttribute, value);
		}

		/// <summary>
		/// Removes one code by rebuilding the attribute. The parsed list is read first, the
		/// attribute is cleared, and each remaining code is re-applied one at a time. For example,
		/// with codes a, b and c and "B" to remove, a and c are written back. The parse has to
		/// happen before the clear, or the list would already be empty.
		/// </summary>
		public virtual async Task RemoveDiscountCouponCodeAsync(Userinfo userinfo, string couponCode)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException("userinfo");
			}
			string[] existingCouponCodes = await ParseAppliedDiscountCouponCodesAsync(userinfo);
			await _genericAttributeRecordService.SaveAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.DiscountCouponCodeAttribute, null);
			string[] array = existingCouponCodes;
			foreach (string text in array)
			{
				if (!text.Equals(couponCode, StringComparison.InvariantCultureIgnoreCase))
				{
					await ApplyDiscountCouponCodeAsync(userinfo, text);
				}
			}
		}

		/// <summary>
		/// Same parsing as for discount codes, but the root element is GiftCardCouponCodes and the
		/// codes come from the gift card attribute.
		/// </summary>
		public virtual async Task<string[]> ParseAppliedGiftCardCouponCodesAsync(Userinfo userinfo)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException("userinfo");
			}
			string xmlDocument = await _genericAttributeRecordService.GetAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.GiftCardCouponCodesAttribute);
			List<string> result = new List<string>();
			if (string.IsNullOrEmpty(xmlDocument))
			{
				return result.ToArray();
			}
			try
			{
				XmlDocument xmlDocument2 = new XmlDocument();
				xmlDocument2.LoadXml(xmlDocument);
				foreach (XmlNode item in xmlDocument2.SelectNodes("//GiftCardCouponCodes/CouponCode"))
				{
					if (item.Attributes?["Code"] != null)
					{
						string item2 = item.Attributes["Code"].InnerText.Trim();
						result.Add(item2);
					}
				}
				return result.ToArray();
			}
			catch
			{
				return result.ToArray();
			}
		}

		/// <summary>
		/// Mirrors the discount-code apply method against the GiftCardCouponCodes root and
		/// attribute. Codes are deduplicated case-insensitively and stored trimmed and lowercased,
		/// and an exception leads to an empty string being saved.
		/// </summary>
		public virtual async Task ApplyGiftCardCouponCodeAsync(Userinfo userinfo, string couponCode)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException("userinfo");
			}
			string value = string.Empty;
			try
			{
				string xmlDocument = await _genericAttributeRecordService.GetAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.GiftCardCouponCodesAttribute);
				couponCode = couponCode.Trim().ToLower();
				XmlDocument xmlDocument2 = new XmlDocument();
				if (string.IsNullOrEmpty(xmlDocument))
				{
					XmlElement newChild = xmlDocument2.CreateElement("GiftCardCouponCodes");
					xmlDocument2.AppendChild(newChild);
				}
				else
				{
					xmlDocument2.LoadXml(xmlDocument);
				}
				XmlElement appendTo = (XmlElement)xmlDocument2.SelectSingleNode("//GiftCardCouponCodes");
				XmlElement xmlElement = null;
				foreach (XmlNode item in xmlDocument2.SelectNodes("//GiftCardCouponCodes/CouponCode"))
				{
					if (item.Attributes?["Code"] != null && item.Attributes["Code"].InnerText.Trim().ToLower() == couponCode.ToLower())
					{
						xmlElement = (XmlElement)item;
						break;
					}
				}
				if (xmlElement == null)
				{
					xmlElement = xmlDocument2.CreateElement("CouponCode");
					xmlElement.SetAttribute("Code", couponCode);
					appendTo.AppendChild(xmlElement);
				}
				value = xmlDocument2.OuterXml;
			}
			catch
			{
			}
			await _genericAttributeRecordService.SaveAttributeAsync(userinfo, EllevikUserinfoDefaults.GiftCardCouponCodesAttribute, value);
		}

		/// <summary>
		/// Reads, clears and re-applies as in the discount-code removal. Every code other than the
		/// one removed, compared case-insensitively, is written back through
		/// ApplyGiftCardCouponCodeAsync.
		/// </summary>
		public virtual async Task RemoveGiftCardCouponCodeAsync(Userinfo userinfo, string couponCode)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException("userinfo");
			}
			string[] existingCouponCodes = await ParseAppliedGiftCardCouponCodesAsync(userinfo);
			await _genericAttributeRecordService.SaveAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.GiftCardCouponCodesAttribute, null);
			string[] array = existingCouponCodes;
			foreach (string text in array)
			{
				if (!text.Equals(couponCode, StringComparison.InvariantCultureIgnoreCase))
				{
					await ApplyGiftCardCouponCodeAsync(userinfo, text);
				}
			}
		}

		/// <summary>
		/// Checks membership in the role named by the registered-role default.
		/// </summary>
		public virtual async Task<bool> IsRegisteredAsync(Userinfo userinfo, bool onlyActiveUserinfoRoles = true)
		{
			return await IsInUserinfoRoleAsync(userinfo, EllevikUserinfoDefaults.RegisteredRoleName, onlyActiveUserinfoRoles);
		}

		/// <summary>
		/// The answer is true when any of the user's role rows has a RoleId whose string form
		/// equals the given name. onlyActiveUserinfoRoles is inverted and passed on as showHidden.
		/// </summary>
		public virtual async Task<bool> IsInUserinfoRoleAsync(Userinfo userinfo, string userinfoRoleSystemName, bool onlyActiveUserinfoRoles = true)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException("userinfo");
			}
			if (string.IsNullOrEmpty(userinfoRoleSystemName))
			{
				throw new ArgumentNullException("userinfoRoleSystemName");
			}
			return (await GetUserinfoRolesAsync(userinfo, !onlyActiveUserinfoRoles))?.Any((UserRole cr) => cr.RoleId.ToString() == userinfoRoleSystemName) ?? false;
		}

		/// <summary>
		/// Loads every UserRole row for the user's Id through the short-term cache. The cache key
		/// is built from the roles key together with the user and the showHidden flag.
		/// </summary>
		public virtual async Task<IList<UserRole>> GetUserinfoRolesAsync(Userinfo userinfo, bool showHidden = false)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException("userinfo");
			}
			return await _shortTermCacheManager.GetAsync(async () => await _userRoleRepository.GetAllAsync((IQueryable<UserRole> query) => from crm in query
			where crm.UserinfoId == userinfo.Id
			select crm), EllevikUserinfoServicesDefaults.UserinfoRolesCacheKey, userinfo, showHidden);
		}

		/// <summary>
		/// Each filter is optional. Rows are ordered newest-first by CreatedUtc only when a count
		/// is requested, so Take keeps the most recent entries; without a count the order is
		/// whatever the database returns.
		/// </summary>
		public virtual async Task<IList<UserinfoPassword>> GetUserinfoPasswordsAsync(int? userinfoId = null, PasswordFormat? passwordFormat = null, int? passwordsToReturn = null)
		{
			IQueryable<UserinfoPassword> source = _userinfoPasswordRepository.Table;
			if (userinfoId.HasValue)
			{
				source = from password in source
				where password.UserinfoId == userinfoId.Value
				select password;
			}
			if (passwordFormat.HasValue)
			{
				source = from password in source
				where password.PasswordFormatId == (int)passwordFormat.Value
				select password;
			}
			if (passwordsToReturn.HasValue)
			{
				source = from password in source
				orderby password.CreatedUtc descending
				select password;
				source = source.Take(passwordsToReturn.Value);
			}
			return await source.ToListAsync();
		}

		/// <summary>
		/// An id of 0 returns null without querying. Otherwise the newest password record is
		/// fetched by requesting exactly one row from the password history.
		/// </summary>
		public virtual async Task<UserinfoPassword> GetCurrentPasswordAsync(int userinfoId)
		{
			if (userinfoId == 0)
			{
				return null;
			}
			return (await GetUserinfoPasswordsAsync(userinfoId, null, 1)).FirstOrDefault();
		}

		public virtual async Task InsertUserinfoPasswordAsync(UserinfoPassword userinfoPassword)
		{
			await _userinfoPasswordRepository.InsertAsync(userinfoPassword);
		}

		public virtual async Task UpdateUserinfoPasswordAsync(UserinfoPassword userinfoPassword)
		{
			await _userinfoPasswordRepository.UpdateAsync(userinfoPassword);
		}

		/// <summary>
		/// Returns true only when a token is stored and it equals the given one, ignoring case. A
		/// missing or empty stored token always gives false.
		/// </summary>
		public virtual async Task<bool> IsPasswordRecoveryTokenValidAsync(Userinfo userinfo, string token)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException("userinfo");
			}
			string text = await _genericAttributeRecordService.GetAttributeAsync<string>(userinfo, EllevikUserinfoDefaults.PasswordRecoveryTokenAttribute);
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}
			if (!text.Equals(token, StringComparison.InvariantCultureIgnoreCase))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A setting of 0 days means links never expire, and a missing generation date also counts
		/// as not expired. For example, with a 3-day limit, a token generated 3.5 days ago gives
		/// 3.5 &gt; 3, so it is expired.
		/// </summary>
		public virtual async Task<bool> IsPasswordRecoveryLinkExpiredAsync(Userinfo userinfo)
		{
			if (userinfo == null)
			{
				throw new ArgumentNullException("userinfo");
			}
			if (_userinfoSettings.PasswordRecoveryLinkDaysValid == 0)
			{
				return false;
			}
			DateTime? attributeAsync = await _genericAttributeRecordService.GetAttributeAsync<DateTime?>(userinfo, EllevikUserinfoDefaults.PasswordRecoveryTokenDateGeneratedAttribute);
			if (!attributeAsync.HasValue)
			{
				return false;
			}
			if ((DateTime.UtcNow - attributeAsync.Value).TotalDays > (double)_userinfoSettings.PasswordRecoveryLinkDaysValid)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// A PasswordLifetime of 0 turns the check off. Otherwise the age in whole days of the
		/// current password is cached per user. A user with no password gets int.MaxValue and so
		/// always counts as expired. For example, a password 89 days 23 hours old has Days = 89,
		/// which is below a 90-day lifetime.
		/// </summary>
		public virtual async Task<bool> IsPasswordExpiredAsync(Userinfo userinfo)
		{
			ArgumentNullException.ThrowIfNull(userinfo, "userinfo");
			if (_userinfoSettings.PasswordLifetime == 0)
			{
				return false;
			}
			return await _shortTermCacheManager.GetAsync(async () =>
			{
				return (await GetCurrentPasswordAsync(userinfo.Id))?.CreatedUtc is DateTime createdUtc ? (DateTime.UtcNow - createdUtc).Days : int.MaxValue;
			}, EllevikUserinfoServicesDefaults.UserinfoPasswordLifetimeCacheKey, userinfo) >= _userinfoSettings.PasswordLifetime;
		}

		/// <summary>
		/// Transforms the supplied password the same way the stored one was saved, then compares
		/// with ordinal string equality. For an unlisted format the candidate stays empty. With no
		/// current password the result is false.
		/// </summary>
		public virtual async Task<bool> ValidateUserinfoPassword(int userinfoId, string userPassword)
		{
			UserinfoPassword currentPasswordAsync = await GetCurrentPasswordAsync(userinfoId);
			if (currentPasswordAsync == null)
			{
				return false;
			}
			string text = string.Empty;
			switch (currentPasswordAsync.PasswordFormat)
			{
			case PasswordFormat.Clear:
				text = userPassword;
				break;
			case PasswordFormat.Encrypted:
				text = _encryptionService.EncryptText(userPassword, "");
				break;
			case PasswordFormat.Hashed:
				// Hashing reuses the stored salt. The hash format comes from settings, falling
				// back to the service default when that setting is null.
				text = _encryptionService.CreatePasswordHash(userPassword, currentPasswordAsync.PasswordSalt, _userinfoSettings.HashedPasswordFormat ?? EllevikUserinfoServicesDefaults.DefaultHashedPasswordFormat);
				break;
			}
			return currentPasswordAsync.Password.Equals(text);
		}

		/// <summary>
		/// Starts from a default avatar path. It switches to a 50-pixel thumbnail path only when
		/// the user exists, has a positive PictureId, and that picture is found.
		/// </summary>
		public virtual async Task<string> GetUserinfoPhotoUrlAsync(int userinfoId)
		{
			string linkPath = "assets/images/avatar.png";
			Userinfo userinfo = await _userinfoRepository.GetByIdAsync(userinfoId);
			if (userinfo != null && userinfo.PictureId > 0)
			{
				Picture pictureByIdAsync = await _pictureService.GetPictureByIdAsync(userinfo.PictureId);
				if (pictureByIdAsync != null)
				{
					linkPath = await _pictureService.GetThumbLocalPathAsync(pictureByIdAsync, 50);
				}
			}
			return linkPath;
		}
	}
}
