/*
 * Adds rule-builder helpers that take asynchronously produced messages and predicates.
 */
using System;
using System.Threading.Tasks;
using FluentValidation;

namespace Ellevik.Api.Framework.Validators;

/// <summary>
/// 验证规则扩展
/// </summary>
public static partial class ValidatorExtensions
{
    /// <summary>
    /// 以异步取得的文本（如语言资源）作为错误消息
    /// </summary>
    public static IRuleBuilderOptions<T, TProperty> WithMessageAwait<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, Task<string> message)
    {
        // The task is waited on each time a failure message is built; once completed it gives back
        // the same text.
        return rule.WithMessage(_ => message.GetAwaiter().GetResult());
    }

    /// <summary>
    /// 异步条件验证
    /// </summary>
    public static IRuleBuilderOptions<T, TProperty> MustAwait<T, TProperty>(this IRuleBuilder<T, TProperty> ruleBuilder, Func<TProperty, ValidationContext<T>, Task<bool>> predicate)
    {
        // Adapts the predicate to MustAsync, dropping the root object and the cancellation token.
        return ruleBuilder.MustAsync((_, value, context, _) => predicate(value, context));
    }
}
