/*
 * Lets model validators derive maximum-length rules for string properties from the size limits of
 * a mapped entity's columns.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Ellevik.Core;
using Ellevik.Data.Mapping;
using FluentValidation;

namespace Ellevik.Api.Framework.Validators;

/// <summary>
/// 模型验证基类
/// </summary>
public abstract partial class BaseEllevikValidator<TModel> : AbstractValidator<TModel>
{
    #region Methods

    /// <summary>
    /// 按实体表字段长度限制模型中同名字符串属性的最大长度
    /// </summary>
    protected virtual void SetDatabaseValidationRules<TEntity>() where TEntity : BaseEntity
    {
        var entityDescriptor = EllevikMappingSchema.GetEntityDescriptor(typeof(TEntity));
        if (entityDescriptor == null)
            return;

        // A null or zero Size fails the lifted > 0 comparison, so such fields get no rule.
        foreach (var field in entityDescriptor.Fields.Where(field => field.Size > 0))
        {
            var property = typeof(TModel).GetProperty(field.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            // A missing property fails the type test before CanRead is read, so only readable
            // string properties go on.
            if (property?.PropertyType != typeof(string) || !property.CanRead)
                continue;

            var model = Expression.Parameter(typeof(TModel), "model");
            // An expression tree lets FluentValidation name the property; a field Name of size 50
            // gives MaximumLength(50) on model.Name.
            var selector = Expression.Lambda<Func<TModel, string>>(Expression.Property(model, property), model);
            RuleFor(selector).MaximumLength(field.Size.Value);
        }
    }

    #endregion
}
