using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.System;

/// <summary>
/// 系统日志列表
/// </summary>
public record LogPagedListModel : BasePagedModel;
