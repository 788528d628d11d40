/*
 * Binds the first raw string submitted under the model name to the property; when nothing is
 * submitted the binding result is left unset.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Ellevik.Api.Framework.Mvc.ModelBinding;

/// <summary>
/// 将表单中的原始值（字符串）绑定到 object 类型的属性
/// </summary>
public partial class FormValueModelBinder : IModelBinder
{
    public Task BindModelAsync(ModelBindingContext bindingContext)
    {
        var value = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
        if (value != ValueProviderResult.None)
            bindingContext.Result = ModelBindingResult.Success(value.FirstValue);
        return Task.CompletedTask;
    }
}
