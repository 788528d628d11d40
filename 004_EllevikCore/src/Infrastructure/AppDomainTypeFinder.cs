/*
 * Finds classes by reflection across assemblies whose simple name starts with Ellevik.
 * GetAssemblies takes the loaded, non-dynamic ones and follows their Ellevik references
 * breadth-first. FindClassesOfType then scans every loadable type in those assemblies. It keeps
 * classes assignable to the requested type directly or, for an open generic definition, through a
 * base class or interface built from it. Nothing is cached, so each call repeats the whole walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ellevik.Core.Infrastructure;

/// <summary>
/// 在已加载的 Ellevik 程序集（及其引用的 Ellevik 程序集）中查找类型
/// </summary>
public partial class AppDomainTypeFinder : ITypeFinder
{
    #region Fields

    private const string AssemblyNamePrefix = "Ellevik";

    #endregion

    #region Methods

    /// <summary>
    /// 查找实现或继承 T 的类
    /// </summary>
    public virtual IEnumerable<Type> FindClassesOfType<T>(bool onlyConcreteClasses = true)
    {
        return FindClassesOfType(typeof(T), onlyConcreteClasses);
    }

    /// <summary>
    /// 查找实现或继承指定类型（可为开放泛型）的类
    /// </summary>
    public virtual IEnumerable<Type> FindClassesOfType(Type assignTypeFrom, bool onlyConcreteClasses = true)
    {
        return GetAssemblies()
            .SelectMany(GetLoadableTypes)
            .Where(type => type.IsClass && (!onlyConcreteClasses || !type.IsAbstract))
            .Where(type => assignTypeFrom.IsAssignableFrom(type) || IsAssignableToOpenGeneric(type, assignTypeFrom))
            .ToList();
    }

    /// <summary>
    /// 参与查找的程序集
    /// </summary>
    public virtual IList<Assembly> GetAssemblies()
    {
        var result = new Dictionary<string, Assembly>();
        var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(IsEllevikAssembly));
        while (pending.Count > 0)
        {
            var assembly = pending.Dequeue();
            // Keyed by full name, so an assembly reached through several references is expanded
            // only once, and a reference cycle cannot loop forever.
            if (!result.TryAdd(assembly.FullName, assembly))
                continue;

            // Only references with the Ellevik prefix are followed, so framework and third-party
            // assemblies are never loaded or scanned here.
            foreach (var reference in assembly.GetReferencedAssemblies().Where(name => name.Name.StartsWith(AssemblyNamePrefix)))
                pending.Enqueue(Assembly.Load(reference));
        }

        return result.Values.ToList();
    }

    #endregion

    #region Utilities

    private static bool IsEllevikAssembly(Assembly assembly)
    {
        return !assembly.IsDynamic && assembly.GetName().Name.StartsWith(AssemblyNamePrefix);
    }

    private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException ex)
        {
            // When some types fail to load, the ones that did load are still used; the failed
            // entries are null in Types and are dropped.
            return ex.Types.Where(type => type != null);
        }
    }

    private static bool IsAssignableToOpenGeneric(Type type, Type openGeneric)
    {
        // A closed or non-generic target is already covered by IsAssignableFrom in the caller.
        // Only a definition such as typeof(List<>) needs this check, because IsAssignableFrom is
        // false between a definition and its constructed types.
        if (!openGeneric.IsGenericTypeDefinition)
            return false;

        for (var current = type; current != null; current = current.BaseType)
        {
            if (current.IsGenericType && current.GetGenericTypeDefinition() == openGeneric)
                return true;
        }

        // Interfaces are checked separately from the base-class chain; GetInterfaces returns
        // constructed interfaces, including inherited ones, whose definitions are compared here.
        return type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == openGeneric);
    }

    #endregion
}
