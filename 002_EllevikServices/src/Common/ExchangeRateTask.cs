/*
 * Refreshes the stored rate of each currency by scraping an exchange-rate web page. ExecuteAsync
 * loads the currency list, treats its first entry as the default currency, updates that one first
 * and then each other currency against it. Each update fetches the page set in
 * CommonConfig.ExchangeRatePageUrl, uses a regex to find the currency name followed by four
 * numeric table cells, and reads the first cell as a quote for 100 units. A successful parse
 * writes the rounded rate through the currency service; a failed one only logs an error.
 */
using System.Text.RegularExpressions;
using Ellevik.Core;
using Ellevik.Core.Configuration;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Utility;
using Ellevik.Services.Logging;
using Ellevik.Services.ScheduleTasks;

namespace Ellevik.Services.Common;

/// <summary>
/// Represents a task for updating exchange rates
/// </summary>
public class ExchangeRateTask : IScheduleTask
{
    #region Fields

    private readonly AppSettings _appSettings;
    private readonly ICurrencyService _currencyService;
    private readonly ILogger _logger;

    #endregion

    #region Ctor

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="appSettings">App settings</param>
    /// <param name="currencyService">Currency service</param>
    /// <param name="logger">Logger</param>
    public ExchangeRateTask(AppSettings appSettings, ICurrencyService currencyService, ILogger logger)
    {
        _appSettings = appSettings;
        _currencyService = currencyService;
        this._logger = logger;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Executes a task
    /// </summary>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task ExecuteAsync()
    {
        var currencyList = (await _currencyService.GetListAsync()).ToList();
        // The default is whichever currency GetListAsync returns first, so the order that service
        // returns decides it.
        var defaultCurrency = currencyList.FirstOrDefault();
        // 刷新默认货币
        await GetRateForExchangeRatesAsync(defaultCurrency, defaultCurrency);
        foreach (var currency in currencyList)
        {
            // The default was already updated above, so it is skipped here to avoid fetching and
            // saving it twice.
            if (currency.Id != defaultCurrency.Id)
            {
                await GetRateForExchangeRatesAsync(currency, defaultCurrency);
            }
        }
    }
    private async Task GetRateForExchangeRatesAsync(Currency currency, Currency defaultCurrency)
    {
        // The page is downloaded again for every currency, so N currencies mean N requests.
        var responseString = HttpWebUti.HttpGet(_appSettings.Get<CommonConfig>().ExchangeRatePageUrl);
        // The lazy [\s\S]*? gaps make each group the nearest following td cell that holds only
        // digits and dots; only group 1 is read below.
        string pattern = @"" + currency.CurrencyName + @"[\s\S]*?<td[^>]*>([\d.]+)</td>[\s\S]*?<td[^>]*>([\d.]+)</td>[\s\S]*?<td[^>]*>([\d.]+)</td>[\s\S]*?<td[^>]*>([\d.]+)</td>";

        Match match = Regex.Match(responseString, pattern, RegexOptions.IgnoreCase);
        // With no match Groups[1].Value is empty, TryParse fails and the else branch runs; a
        // parsed zero is also treated as a failure.
        if (decimal.TryParse(match.Groups[1].Value, out var buyPrice) && buyPrice > 0)
        {
            // The page quotes the price of 100 units of the currency.
            var sellPrice = buyPrice / 100;
            // Example: a cell of 712.356 gives 7.12356, stored as 7.1236.
            currency.Rate = Math.Round(sellPrice, 4);
            await _currencyService.UpdateCurrencyAsync(currency);
        }
        else
        {
            // On failure the currency keeps its previous rate and nothing is saved.
            await _logger.ErrorAsync(currency.CurrencyName + "汇率获取失败！");
        }
    }
    #endregion
}
