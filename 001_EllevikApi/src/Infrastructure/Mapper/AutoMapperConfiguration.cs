/*
 * Builds one shared IMapper from every AutoMapper Profile in this assembly, on first use of
 * Mapper.
 */
using System;
using AutoMapper;

namespace Ellevik.Api.Infrastructure.Mapper;

/// <summary>
/// 对象映射配置（由本程序集中的 Profile 生成）
/// </summary>
public static partial class AutoMapperConfiguration
{
    /// <summary>
    /// Lazy's default mode builds the configuration once even under concurrent first access.
    /// </summary>
    private static readonly Lazy<IMapper> _mapper = new(() =>
        new MapperConfiguration(configuration => configuration.AddMaps(typeof(AutoMapperConfiguration).Assembly)).CreateMapper());

    /// <summary>
    /// 映射器
    /// </summary>
    public static IMapper Mapper => _mapper.Value;
}
