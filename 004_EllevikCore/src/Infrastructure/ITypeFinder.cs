using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ellevik.Core.Infrastructure;

/// <summary>
/// 类型查找
/// </summary>
public partial interface ITypeFinder
{
    /// <summary>
    /// 查找实现或继承 T 的类
    /// </summary>
    IEnumerable<Type> FindClassesOfType<T>(bool onlyConcreteClasses = true);

    /// <summary>
    /// 查找实现或继承指定类型（可为开放泛型）的类
    /// </summary>
    IEnumerable<Type> FindClassesOfType(Type assignTypeFrom, bool onlyConcreteClasses = true);

    /// <summary>
    /// 参与查找的程序集
    /// </summary>
    IList<Assembly> GetAssemblies();
}
