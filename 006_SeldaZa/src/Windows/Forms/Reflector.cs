using System;
using System.Linq;
using System.Reflection;

namespace SeldaZa.Windows.Forms
{
  /// <summary>
  /// Reaches the non-public types and members of one framework assembly by name
  /// (used by <see cref="SelectFolderDialog"/> to drive the modern folder picker).
  /// </summary>
  internal sealed class Reflector
  {
    private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private readonly string ns;
    private readonly Assembly assembly;

    /// <summary>
    /// Creates a reflector for the assembly that has the same name as the namespace <paramref name="ns"/>.
    /// </summary>
    public Reflector(string ns)
    {
      this.ns = ns;
      assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == ns)
        ?? Assembly.Load(new AssemblyName(ns));
    }

    /// <summary>
    /// Gets a type by its name relative to the namespace; nested types are separated by dots ("Outer.Inner").
    /// </summary>
    public Type GetType(string typeName)
    {
      string[] names = typeName.Split('.');
      Type type = assembly.GetType(ns + "." + names[0], true);
      for (int i = 1; i < names.Length; i++)
        type = type.GetNestedType(names[i], BindingFlags.Public | BindingFlags.NonPublic);
      return type;
    }

    /// <summary>
    /// Calls an instance method of the object's own type.
    /// </summary>
    public object Call(object obj, string methodName, params object[] args)
    {
      return CallAs(obj.GetType(), obj, methodName, args);
    }

    /// <summary>
    /// Calls an instance method as declared by <paramref name="type"/> (a base class or an interface of the object).
    /// </summary>
    public object CallAs(Type type, object obj, string methodName, params object[] args)
    {
      MethodInfo method = type.GetMethods(AllInstance).First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
      return method.Invoke(obj, args);
    }

    /// <summary>
    /// Like <see cref="CallAs"/>; the by-reference and out results are written back into <paramref name="args"/>.
    /// </summary>
    public object CallAs2(Type type, object obj, string methodName, object[] args)
    {
      return CallAs(type, obj, methodName, args);
    }

    /// <summary>
    /// Creates an instance of a type named relative to the namespace, with a non-public constructor if need be.
    /// </summary>
    public object New(string typeName, params object[] args)
    {
      return Activator.CreateInstance(GetType(typeName), AllInstance, null, args, null);
    }
  }
}
