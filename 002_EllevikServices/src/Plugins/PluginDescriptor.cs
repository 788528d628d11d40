namespace Ellevik.Services.Plugins;

/// <summary>
/// 插件描述
/// </summary>
public partial class PluginDescriptor : PluginDescriptorBaseInfo
{
}
