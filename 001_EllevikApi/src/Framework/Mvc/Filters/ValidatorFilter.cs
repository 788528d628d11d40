/*
 * Validates each non-null action argument with the validator registered for its runtime type and
 * stops the action with a 400 on the first failure; arguments with no validator pass.
 */
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Controllers;
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Ellevik.Api.Framework.Mvc.Filters;

/// <summary>
/// 用已注册的 FluentValidation 验证器验证操作参数，不通过时返回 400
/// </summary>
public partial class ValidatorFilter : IAsyncActionFilter
{
    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        foreach (var argument in context.ActionArguments.Values.Where(argument => argument != null))
        {
            var validatorType = typeof(IValidator<>).MakeGenericType(argument.GetType());
            if (context.HttpContext.RequestServices.GetService(validatorType) is not IValidator validator)
                continue;

            var result = await validator.ValidateAsync(new ValidationContext<object>(argument));
            if (result.IsValid)
                continue;

            // All messages of the failing argument are joined, e.g. errors "A" and "B" give "A;
            // B"; later arguments are not checked.
            context.Result = new JsonResult(BaseController.CreateResponse(ResponseCode.BadRequest,
                string.Join("; ", result.Errors.Select(error => error.ErrorMessage))))
            {
                StatusCode = (int)ResponseCode.BadRequest
            };
            return;
        }

        // Reached only when every argument passed.
        await next();
    }
}
