using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Seo;

namespace Ellevik.Services.Seo;

/// <summary>
/// SEO Url跳转服务接口
/// </summary>
public partial interface IUrlRecordService
{
    /// <summary>
    /// 删除Url跳转对象列表
    /// </summary>
    /// <param name="urlRecords">Url跳转对象列表</param>
    Task DeleteUrlRecordsAsync(IList<UrlRecord> urlRecords);

    /// <summary>
    /// 根据Id集合查找Url跳转对象列表
    /// </summary>
    /// <param name="urlRecordIds">Url跳转Id集合</param>
    Task<IList<UrlRecord>> GetUrlRecordsByIdsAsync(int[] urlRecordIds);

    /// <summary>
    /// 添加Url跳转对象
    /// </summary>
    /// <param name="urlRecord">Url跳转对象</param>
    Task InsertUrlRecordAsync(UrlRecord urlRecord);

    /// <summary>
    /// 根据Slug获取Url跳转对象
    /// </summary>
    /// <param name="slug">Slug</param>
    Task<UrlRecord> GetBySlugAsync(string slug);

    /// <summary>
    /// 获取分页Url跳转对象列表
    /// </summary>
    /// <param name="slug">Slug</param>
    /// <param name="languageId">语言Id</param>
    /// <param name="isActive">是否活动</param>
    /// <param name="pageIndex">分页索引</param>
    /// <param name="pageSize">分页大小</param>
    Task<IPagedList<UrlRecord>> GetAllUrlRecordsAsync(string slug = "", int? languageId = null, bool? isActive = null, int pageIndex = 0, int pageSize = int.MaxValue);

    /// <summary>
    /// 获取实体相关联的Slug
    /// </summary>
    /// <param name="entityId">实体Id</param>
    /// <param name="entityName">实体名称</param>
    /// <param name="languageId">语言Id</param>
    Task<string> GetActiveSlugAsync(int entityId, string entityName, int languageId = 0);

    /// <summary>
    /// 保存Slug记录
    /// </summary>
    /// <param name="entity">实体对象</param>
    /// <param name="slug">Slug</param>
    /// <param name="languageId">语言Id</param>
    Task SaveSlugAsync<T>(T entity, string slug, int languageId = 0) where T : BaseEntity, ISlugSupported;

    /// <summary>
    /// 获取实体的安全命名空间
    /// </summary>
    /// <param name="entity">实体对象</param>
    /// <param name="languageId">语言Id</param>
    /// <param name="returnDefaultValue">如果未指定esName时指示是否返回默认值</param>
    /// <param name="ensureTwoPublishedLanguages">如果应该有两种已发布的语言是否确保返回默认命名空间</param>
    Task<string> GetSeNameAsync<T>(T entity, int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true)
        where T : BaseEntity, ISlugSupported;

    /// <summary>
    /// 获取实体的安全命名空间
    /// </summary>
    /// <param name="entityId">实体Id</param>
    /// <param name="entityName">实体名称</param>
    /// <param name="languageId">语言Id</param>
    /// <param name="returnDefaultValue">如果未指定esName时指示是否返回默认值</param>
    /// <param name="ensureTwoPublishedLanguages">如果应该有两种已发布的语言是否确保返回默认命名空间</param>
    Task<string> GetSeNameAsync(int entityId, string entityName,
        int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true);

    /// <summary>
    /// 获取现有实体名称（来自def或给定）的有效命名空间名称
    /// </summary>
    /// <param name="name">原始命名空间（实体名称，标题等）</param>
    /// <param name="convertNonWesternChars">是否转换非西方字符</param>
    /// <param name="allowUnicodeCharsInUrls">是否在URL中允许Unicode字符</param>
    Task<string> GetSeNameAsync(string name, bool convertNonWesternChars, bool allowUnicodeCharsInUrls);

    /// <summary>
    /// 验证产品自定义SEO字段，确保唯一性，也确保产品实体的EE属性合法
    /// </summary>
    /// <param name="entity">实体</param>
    /// <param name="seName">用户输入的有格式的EE属性（用户提供），如果提供则验证；如果未提供则从产品名称创建</param>
    /// <param name="name">产品名称；如果未提供或未验证名称则验证SEO字段</param>
    /// <param name="ensureNotEmpty">提供名至少已格式化，确保实体不为空</param>
    /// <returns>二进制准备好的产品名称</returns>
    Task<string> ValidateSeNameAsync<T>(T entity, string seName, string name, bool ensureNotEmpty = true) where T : BaseEntity, ISlugSupported;

    /// <summary>
    /// 验证实体自定义SEO字段，确保唯一性，也确保产品实体的EE属性合法
    /// </summary>
    /// <param name="entityId">实体Id</param>
    /// <param name="entityName">实体名称</param>
    /// <param name="seName">用户输入的有格式的EE属性（用户提供），如果提供则验证；如果未提供则从实体名称创建</param>
    /// <param name="name">实体名称；如果未提供或未验证名称则验证SEO字段</param>
    /// <param name="ensureNotEmpty">提供名至少已格式化，确保实体不为空</param>
    /// <returns>二进制准备好的实体名</returns>
    Task<string> ValidateSeNameAsync(int entityId, string entityName, string seName, string name, bool ensureNotEmpty);
}
