using Autofac.Extensions.DependencyInjection;
using Ellevik.Api.Framework.Infrastructure.Extensions;
using Ellevik.Core.Configuration;
using Ellevik.Core.Infrastructure;

// Later sources override earlier ones for the same key: base file, then the environment file, then
// environment variables.
var builder = WebApplication.CreateBuilder(args);

// add configuration to the app
builder.Configuration.AddJsonFile(EllevikConfigurationDefaults.AppSettingsFilePath, true, true);

//try to get environment specific configuration
if (!string.IsNullOrEmpty(builder.Environment?.EnvironmentName))
{
    // For example, an environment named Staging fills the placeholder in the file path pattern
    // with "Staging".
    var path = string.Format(EllevikConfigurationDefaults.AppSettingsEnvironmentFilePath, builder.Environment.EnvironmentName);
    builder.Configuration.AddJsonFile(path, true, true);
}

// Added last, so environment variables override values from both JSON files.
builder.Configuration.AddEnvironmentVariables();

builder.Services.ConfigureApplicationSettings(builder);

// This reads the settings singleton, so the check has to stay after ConfigureApplicationSettings.
if (Singleton<AppSettings>.Instance.Get<CommonConfig>().UseAutofac)
{
    builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
}
else
{
    builder.Host.UseDefaultServiceProvider(options =>
    {
        options.ValidateScopes = false;
        options.ValidateOnBuild = true;
    });
}
// add services to the application and configure service provider
builder.Services.ConfigureApplicationServices(builder);

var app = builder.Build();

// configure the HTTP request pipeline
app.ConfigureRequestPipeline();

// start engine context
await app.StartEngineAsync();

await app.RunAsync();
