using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Security;
using Ellevik.Core.Domain.Stores;
using Ellevik.Core.Infrastructure;
using Ellevik.Core;
using Ellevik.Data;
using Ellevik.Services.Account;
using Ellevik.Services.Configuration;
using Ellevik.Services.Localization;

namespace Ellevik.Services.Installation {
	/// <summary>
	/// Database installation service
	/// </summary>
	public partial interface IInstallationService
	{
		/// <summary>
		/// Installs the required data asynchronously
		/// </summary>
		/// <returns>A task that represents the asynchronous operation</returns>
		Task InstallRequiredDataAsync();

		/// <summary>
		/// Installs the sample data asynchronously.
		/// </summary>
		/// <returns>
		/// A task that represents the asynchronous operation
		/// </returns>
		Task InstallSampleDataAsync();
	}
}
