/*
 * Handles working-language change events for a userinfo by passing that userinfo to the userinfo
 * service's registration check, with true as its second argument.
 */
using Ellevik.Core.Domain.Account;
using Ellevik.Services.Events;
using System.Threading.Tasks;

namespace Ellevik.Services.Account;

public class UserinfoEventConsumer : IConsumer<UserinfoChangeWorkingLanguageEvent> {
    #region Fields

    private readonly IUserinfoService _userinfoService;

    #endregion

    #region Ctor

    public UserinfoEventConsumer(IUserinfoService userinfoService) {
        _userinfoService = userinfoService;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Handle userinfo changed working language event
    /// </summary>
    public async Task HandleEventAsync(UserinfoChangeWorkingLanguageEvent eventMessage) {
        var userinfo = eventMessage.Userinfo;
        // An event without a userinfo is skipped, so the service is never called with null.
        if (userinfo == null)
            return;
        await _userinfoService.IsRegisteredAsync(userinfo, true);
    }

    #endregion
}
