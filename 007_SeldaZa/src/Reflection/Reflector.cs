/*
 * Looks up types, fields, properties, methods and constructors by name through System.Reflection
 * and reads, writes or invokes them, using lookup options held per instance. Each public member
 * call takes the owner's runtime type and passes it to a private core method. That method builds
 * binding flags from the casing and declared-only settings, finds the member, and then uses it,
 * throwing MissingMemberException when nothing matches. With caching on, found members go into one
 * dictionary shared by all member kinds, keyed by type full name and member name. Default and
 * Cached are lazily created shared instances: the first does no caching and the second does.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SeldaZa.Reflection
{
    public class Reflector
    {
        private static Reflector _default;
        private static Reflector _cached;

        /// <summary>
        /// Created on first read with case-sensitive lookup, inherited members included and no
        /// caching. Later reads return the same instance, so option changes made through it reach
        /// every caller of Default.
        /// </summary>
        public static Reflector Default
        {
            get
            {
                if (_default == null)
                {
                    _default = new Reflector();
                }
                return _default;
            }
        }

        /// <summary>
        /// Same lazy pattern as Default, but with caching on. Lookups made through it fill one
        /// dictionary shared by all its callers until CleanCache or RemoveFromCache removes
        /// entries.
        /// </summary>
        public static Reflector Cached
        {
            get
            {
                if (_cached == null)
                {
                    _cached = new Reflector(false, false, true);
                }
                return _cached;
            }
        }

        private bool _ignoreCasing;
        /// <summary>
        /// Adds BindingFlags.DeclaredOnly to each lookup. Property and method lookups then see only
        /// members declared on the owner's own type, while field lookups still reach base types
        /// through the walk in GetMemberInfoFromInheritedBaseType.
        /// </summary>
        private bool _searchDelaredOnly;
        /// <summary>
        /// Fixed at construction and exposed read-only by CachingEnabled; the field and method
        /// wrappers pass it to their core methods.
        /// </summary>
        private bool _useCaching = false;

        public Reflector()
            : this(false, false, false)
        {

        }

        /// <summary>
        /// useCaching defaults to false, so the two-argument form builds a non-caching instance.
        /// </summary>
        public Reflector(bool ignoreCasing, bool searchDelaredOnly, bool useCaching = false)
        {
            _ignoreCasing = ignoreCasing;
            _searchDelaredOnly = searchDelaredOnly;
            _useCaching = useCaching;
        }

        /// <summary>
        /// Read on every lookup, so a change takes effect on the next call; members cached under
        /// the old setting stay in the cache, because the key does not include it.
        /// </summary>
        public bool IgnoreCasing
        {
            get { return _ignoreCasing; }
            set { _ignoreCasing = value; }
        }

        public bool SearchDeclaredOnly
        {
            get { return _searchDelaredOnly; }
            set { _searchDelaredOnly = value; }
        }

        public bool CachingEnabled
        {
            get { return _useCaching; }
        }

        /// <summary>
        /// Resolves name through GetType(string), then tries each public instance constructor in
        /// the order reflection returns them. It returns the first object whose constructor runs
        /// without throwing. A constructor that rejects the argument count or types, or throws
        /// inside its body, is skipped, and null comes back when every constructor fails. Example:
        /// with parameters ("x"), a type with ctor() and ctor(string) yields the ctor(string)
        /// result in either order, because ctor() rejects one argument.
        /// </summary>
        public Object CreateType(string name, params object[] parameters)
        {
            Type t = GetType(name);
            try
            {
                foreach (var ci in t.GetConstructors())
                {
                    try
                    {
                        return ci.Invoke(parameters);
                    }
                    catch { }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
            return null;
        }

        public Type GetType(string fullName, Assembly assembly)
        {
            if (fullName == null)
                throw new ArgumentNullException("fullName");
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            // throwOnError is false, so an unknown name returns null instead of throwing.
            return assembly.GetType(fullName, false, _ignoreCasing);
        }

        public Type GetType(string className, Assembly assembly, string nameSpace)
        {
            if (className == null)
                throw new ArgumentNullException("className");
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            // Joins namespace and class with a dot, e.g. "App.Models" and "User" give
            // "App.Models.User"; a nested type needs the baseType overload, which uses '+'.
            return assembly.GetType(nameSpace + "." + className, false, _ignoreCasing);
        }

        public Type GetType(string fullName)
        {
            if (fullName == null)
                throw new ArgumentNullException("fullName");
            // Type.GetType resolves a name that is not assembly-qualified only against the calling
            // assembly and the core library, so types from other assemblies need an
            // assembly-qualified name.
            return Type.GetType(fullName, false, _ignoreCasing);
        }

        public Type GetType(string className, Type baseType)
        {
            if (className == null)
                throw new ArgumentNullException("className");
            if (baseType == null)
                throw new ArgumentNullException("baseType");
            // Looks up a type nested inside baseType. Its reflection name is the outer full name,
            // '+', then the inner name, e.g. "App.Outer+Inner", and the search runs in baseType's
            // own assembly.
            return baseType.Assembly.GetType(baseType.FullName + "+" + className, false, _ignoreCasing);
        }

        public Object GetFieldValue(string memberName, object owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            // Uses the runtime type of owner, so fields of a derived class are found even when the
            // caller holds owner through a base-typed reference.
            return GetFieldValueCore<Object>(owner.GetType(), memberName, owner, _useCaching);
        }

        /// <summary>
        /// SetFieldValueCore repeats this lookup with the same key, so a FieldInfo cached by a read
        /// is reused by a write of the same name, and the reverse.
        /// </summary>
        private T GetFieldValueCore<T>(Type baseType, string memberName, object owner, bool useCaching)
        {
            if (memberName == null)
                throw new ArgumentNullException("memberName");
            // baseType falls back to the owner's runtime type; with both null there is nothing to
            // search, so it throws.
            if (baseType == null)
            {
                if (owner != null)
                {
                    baseType = owner.GetType();
                }
                else
                {
                    throw new ArgumentNullException("baseType");
                }
            }
            // Runs after the null check, so null gives ArgumentNullException and a blank or
            // whitespace name gives ArgumentException.
            if (string.IsNullOrWhiteSpace(memberName))
                throw new ArgumentException("Member name can not be empty.", "memberName");

            string key;
            MemberInfo mi = null;
            bool skip_lookup_phase = false;
            if (useCaching)
            {
                // The key is the searched type's full name plus the member, e.g.
                // "App.Order._total". It uses the owner's runtime type, so the same field read
                // through a derived instance is cached under the derived type's name.
                key = baseType.FullName + "." + memberName;
                // _cache is created only on the first store through ReflectionCache, so before any
                // hit it may be null and the full lookup runs.
                if (_cache != null)
                {
                    if (_cache.TryGetValue(key, out mi))
                    {
                        skip_lookup_phase = true;
                    }
                }
            }
            else
            {
                key = null;
            }
            if (!skip_lookup_phase)
            {
                // Instance, public and non-public members are searched. Static is added only for a
                // null owner, which the public wrappers reject, so callers outside reach instance
                // fields only.
                const BindingFlags instanceFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                var flags = instanceFlags;
                if (owner == null)
                    flags |= BindingFlags.Static;
                if (_searchDelaredOnly)
                    flags |= BindingFlags.DeclaredOnly;
                if (_ignoreCasing)
                    flags |= BindingFlags.IgnoreCase;

                mi = baseType.GetField(memberName, flags);
                // Type.GetField does not return private fields declared on base classes, so after
                // a miss the search walks up from the direct base type.
                if (mi == null)
                {
                    mi = GetMemberInfoFromInheritedBaseType(MemberType.Field, baseType.BaseType, memberName, flags);
                }
                // Only found members are stored, so a missing name is searched again on every call
                // before the exception.
                if (useCaching && key != null && mi != null)
                {
                    ReflectionCache[key] = mi;
                }
            }
            if (mi == null)
            {
                throw new MissingMemberException("'" + memberName + "' was not found in " + baseType.FullName + " !");
            }
            // FieldInfo.GetValue boxes value-type fields; with T as Object the cast passes the box
            // through unchanged.
            return (T)((mi as FieldInfo).GetValue(owner));
        }

        public T GetPropertyValue<T>(string memberName, object owner, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            // Passes false for caching whatever CachingEnabled says, so each property read does a
            // fresh reflection lookup and stores nothing.
            return GetPropertyValueCore<T>(owner.GetType(), memberName, owner, false, args);
        }

        private T GetPropertyValueCore<T>(Type baseType, string memberName, object owner, bool useCaching, params object[] args)
        {
            if (memberName == null)
                throw new ArgumentNullException("memberName");
            if (baseType == null)
            {
                if (owner != null)
                {
                    baseType = owner.GetType();
                }
                else
                {
                    throw new ArgumentNullException("baseType");
                }
            }
            MemberInfo mi;
            string key;
            bool skip_lookup = !useCaching || _cache == null;
            if (!skip_lookup)
            {
                key = baseType.FullName + "." + memberName;
                if (args != null && args.Length > 0)
                {
                    key += "[";
                    foreach (var arg in args)
                    {
                        key += arg.GetType().Name + ",";
                    }
                    key.TrimEnd(',');
                    key += "]";
                }
                if (_cache != null)
                {
                    if (_cache.TryGetValue(key, out mi))
                    {
                        skip_lookup = true;
                    }
                }
            }
            else
            {
                key = null;
            }
            if (skip_lookup)
            {

                const BindingFlags instanceFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                var flags = instanceFlags;
                if (owner == null)
                    flags |= BindingFlags.Static;
                if (_searchDelaredOnly)
                    flags |= BindingFlags.DeclaredOnly;
                if (_ignoreCasing)
                    flags |= BindingFlags.IgnoreCase;

                // A name-only GetProperty throws AmbiguousMatchException when several properties
                // share the name, such as overloaded indexers. args are passed to GetValue as
                // index values, and an empty args array reads a plain property.
                mi = baseType.GetProperty(memberName, flags);
                if (mi != null & useCaching)
                    ReflectionCache[key] = mi;
            }
            else { mi = null; }
            if (mi == null)
            {
                throw new MissingMemberException("'" + memberName + "' was not found in " + baseType.FullName + " !");
            }
            // Casting a null result to a value-type T throws NullReferenceException.
            return (T)((mi as PropertyInfo).GetValue(owner, args));
        }

        public void SetFieldValue(string memberName, object owner, object value)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            // Caching follows CachingEnabled, and the key has the same form as the one
            // GetFieldValue stores.
            SetFieldValueCore<Object>(owner.GetType(), memberName, owner, value, _useCaching);
        }

        private void SetFieldValueCore<T>(Type baseType, string memberName, object owner, object value, bool useCaching)
        {
            if (memberName == null)
                throw new ArgumentNullException("memberName");
            if (baseType == null)
            {
                if (owner != null)
                {
                    baseType = owner.GetType();
                }
                else
                {
                    throw new ArgumentNullException("baseType");
                }
            }
            if (string.IsNullOrWhiteSpace(memberName))
                throw new ArgumentException("Member name can not be empty.", "memberName");

            string key;
            MemberInfo mi = null;
            bool skip_lookup_phase = false;
            if (useCaching)
            {
                key = baseType.FullName + "." + memberName;
                if (_cache != null)
                {
                    if (_cache.TryGetValue(key, out mi))
                    {
                        skip_lookup_phase = true;
                    }
                }
            }
            else
            {
                key = null;
            }
            if (!skip_lookup_phase)
            {

                const BindingFlags instanceFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                var flags = instanceFlags;
                if (owner == null)
                    flags |= BindingFlags.Static;
                if (_searchDelaredOnly)
                    flags |= BindingFlags.DeclaredOnly;
                if (_ignoreCasing)
                    flags |= BindingFlags.IgnoreCase;
                mi = baseType.GetField(memberName, flags);
                if (mi == null)
                {
                    mi = GetMemberInfoFromInheritedBaseType(MemberType.Field, baseType.BaseType, memberName, flags);
                }
                if (useCaching && key != null && mi != null)
                {
                    ReflectionCache[key] = mi;
                }
            }
            if (mi == null)
            {
                throw new MissingMemberException("'" + memberName + "' was not found in " + baseType.FullName + " !");
            }
            (mi as FieldInfo).SetValue(owner, value);
        }

        /// <summary>
        /// Returns the method's return value boxed as Object, or null for a void method.
        /// </summary>
        public Object CallMethod(string memberName, object owner, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            return CallMethodCore<Object>(owner.GetType(), memberName, owner, _useCaching, args);
        }

        /// <summary>
        /// The result is cast to T, so a void method's null result with a value-type T throws
        /// NullReferenceException.
        /// </summary>
        public T CallMethod<T>(string memberName, object owner, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            return CallMethodCore<T>(owner.GetType(), memberName, owner, _useCaching, args);
        }

        /// <summary>
        /// The cache key appends argument type names in parentheses. A null argument is keyed as
        /// "null".
        /// </summary>
        private T CallMethodCore<T>(Type baseType, string memberName, object owner, bool useCaching, params object[] args)
        {
            if (memberName == null)
                throw new ArgumentNullException("memberName");
            if (baseType == null)
            {
                if (owner != null)
                {
                    baseType = owner.GetType();
                }
                else
                {
                    throw new ArgumentNullException("baseType");
                }
            }
            MemberInfo mi = null;
            string key;
            // Here skip_lookup true means run the reflection search. It starts true when caching
            // is off and is set true on a cache miss, so mi comes from the cache only on a hit.
            bool skip_lookup = !useCaching;
            if (!skip_lookup)
            {
                key = baseType.FullName + "." + memberName;
                key += "(";
                if (args != null && args.Length != 0)
                {
                    foreach (var arg in args)
                    {
                        key += (arg == null ? "null" : arg.GetType().Name) + ",";
                    }
                    key.TrimEnd(',');
                }
                key += ")";
                if (_cache == null || !_cache.TryGetValue(key, out mi))
                {
                    skip_lookup = true;
                }
            }
            else
            {
                key = null;
            }
            if (skip_lookup)
            {
                const BindingFlags instanceFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                var flags = instanceFlags;
                if (owner == null)
                    flags |= BindingFlags.Static;
                if (_searchDelaredOnly)
                    flags |= BindingFlags.DeclaredOnly;
                if (_ignoreCasing)
                    flags |= BindingFlags.IgnoreCase;

                // Overloads are told apart by the argument types; GetMethod does not search
                // private methods of base types.
                Type[] argTypes = args == null ? Type.EmptyTypes : Array.ConvertAll(args, a => a == null ? null : a.GetType());
                // A null argument has no runtime type, so the overload cannot be picked by types;
                // the name-only GetMethod then throws AmbiguousMatchException if the name is
                // overloaded. When args itself is null, Type.EmptyTypes selects a parameterless
                // overload.
                if (Array.IndexOf(argTypes, null) >= 0)
                    mi = baseType.GetMethod(memberName, flags);
                else
                    mi = baseType.GetMethod(memberName, flags, null, argTypes, null);
                // The single & evaluates both sides. key is set whenever useCaching is true, so a
                // store always has a built key.
                if (mi != null & useCaching)
                    ReflectionCache[key] = mi;
            }
            if (mi == null)
            {
                throw new MissingMemberException("'" + memberName + "' was not found in " + baseType.FullName + " !");
            }
            // MethodInfo.Invoke wraps an exception thrown by the method in
            // TargetInvocationException, with the original as its inner exception.
            return (T)(mi as MethodInfo).Invoke(owner, args);
        }

        /// <summary>
        /// Clears and drops the dictionary; the next store recreates it through ReflectionCache. On
        /// a shared instance such as Cached, this empties the cache for every caller.
        /// </summary>
        public void CleanCache()
        {
            if (_cache != null)
            {
                _cache.Clear();
                _cache = null;
            }
        }

        public void RemoveFromCache(string memberName, object owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            RemoveFromCache(owner.GetType(), memberName);
        }

        /// <summary>
        /// The key is the type full name, a dot and the member name, which matches the keys that
        /// field lookups store. Method keys always carry a parenthesized argument list, so this
        /// call does not match them. The argument checks run only when a cache exists, so with no
        /// cache null arguments are ignored.
        /// </summary>
        public void RemoveFromCache(Type baseType, string memberName)
        {
            if (_cache != null)
            {
                if (memberName == null)
                    throw new ArgumentNullException("memberName");
                if (baseType == null)
                    throw new ArgumentNullException("baseType");
                var key = baseType.FullName + "." + memberName;
                _cache.Remove(key);
            }
        }

        /// <summary>
        /// Selects which reflection getter GetMemberInfoFromInheritedBaseType calls while walking
        /// base types.
        /// </summary>
        private enum MemberType
        {
            Field,
            Property,
            Method,
        }

        /// <summary>
        /// One dictionary for all member kinds of this instance. It is null until the first store
        /// and again after CleanCache, and reads test it for null so that lookups never allocate
        /// it.
        /// </summary>
        private Dictionary<string, MemberInfo> _cache;

        /// <summary>
        /// The only path that creates _cache; every store goes through it.
        /// </summary>
        private Dictionary<string, MemberInfo> ReflectionCache
        {
            get
            {
                if (_cache == null)
                    _cache = new Dictionary<string, MemberInfo>();
                return _cache;
            }
        }

        /// <summary>
        /// Walks from the given type toward System.Object with the same flags, returning the first
        /// member found, or null when the chain ends. Callers pass the owner type's BaseType, so
        /// the owner type is not searched twice. Example: a private field declared on A and read
        /// through an instance of C : B : A is missed by GetField on C and found when the walk
        /// reaches A.
        /// </summary>
        private static MemberInfo GetMemberInfoFromInheritedBaseType(MemberType memberType, Type baseType, string memberName, BindingFlags bindingFlags)
        {
            var parentBase = baseType;
            switch (memberType)
            {
                case MemberType.Field:
                    while (parentBase != null)
                    {
                        var fi = parentBase.GetField(memberName, bindingFlags);
                        if (fi != null) return fi;
                        parentBase = parentBase.BaseType;
                    }
                    break;
                case MemberType.Property:
                    while (parentBase != null)
                    {
                        var pi = parentBase.GetProperty(memberName, bindingFlags);
                        if (pi != null) return pi;
                        parentBase = parentBase.BaseType;
                    }
                    break;
                case MemberType.Method:
                    while (parentBase != null)
                    {
                        var mi = parentBase.GetMethod(memberName, bindingFlags);
                        if (mi != null) return mi;
                        parentBase = parentBase.BaseType;
                    }
                    break;
                default:
                    // Any value other than the three named members throws.
                    throw new System.NotSupportedException();
            }
            return null;
        }
    }
}
