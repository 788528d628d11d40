/*
 * Saves configuration sections to both the in-memory AppSettings singleton and the JSON settings
 * file, merging them into what the file already holds.
 */
using System.Collections.Generic;
using System.IO;
using Ellevik.Core.Infrastructure;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Ellevik.Core.Configuration;

/// <summary>
/// 配置保存帮助
/// </summary>
public static partial class AppSettingsHelper
{
    /// <summary>
    /// 更新 Singleton&lt;AppSettings&gt; 并把配置节（节名为类型名）合并写入配置文件；
    /// overwrite 为 false 时文件中已有的节保持不变
    /// </summary>
    public static AppSettings SaveAppSettings(IList<IConfig> configurations, IEllevikFileProvider fileProvider, bool overwrite = true)
    {
        // The singleton takes every passed config, even when overwrite is false leaves that
        // section of the file as it was.
        var appSettings = Singleton<AppSettings>.Instance ?? new AppSettings();
        appSettings.Update(configurations);
        Singleton<AppSettings>.Instance = appSettings;

        var filePath = fileProvider.MapPath(EllevikConfigurationDefaults.AppSettingsFilePath);
        // Sections not passed in stay in the file, because the existing file is parsed first and
        // only the named sections are replaced.
        var json = File.Exists(filePath) ? JObject.Parse(File.ReadAllText(filePath)) : new JObject();
        // Enums are written by name rather than by number.
        var serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new StringEnumConverter() } });
        var changed = false;
        foreach (var config in configurations)
        {
            var name = config.GetType().Name;
            if (!overwrite && json.ContainsKey(name))
                continue;

            json[name] = JObject.FromObject(config, serializer);
            changed = true;
        }

        // The file is written only when at least one section was set, after its directory has been
        // created if missing.
        if (changed)
        {
            fileProvider.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, json.ToString(Formatting.Indented));
        }

        return appSettings;
    }
}
