using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SeldaZa
{
    /// <summary>
    /// Contains general helper methods that add functionalities for .NET Reflection.
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// Selects which reflection call the base-type walk uses.
        /// </summary>
        private enum MemberType { Field, Property, Method };

        #region Public properties

        private static bool alwaysIgnoreCasing;

        /// <summary>
        /// Ignores casing while searching members. :| You should normally care about casing!
        /// </summary>
        public static bool AlwaysIgnoreCasing
        {
            // The flag is a static global, read on every lookup. A change affects all later calls
            // and all threads.
            get { return ReflectionHelper.alwaysIgnoreCasing; }
            set { ReflectionHelper.alwaysIgnoreCasing = value; }
        }

        private static bool alwaysSearchDeclared;

        /// <summary>
        /// Searchs only the instance "explictly" declared fields&amp;properties&amp;methods of the object
        /// instead of searching in its base types (inheritance tree). Basicly ignores the
        /// inherited members. Global and permanent.
        /// BE CAREFUL WHILE USING THIS! SOME BASE TYPES' MEMBERS BECOME INVISIBLE TO YOUR EYES!
        /// </summary>
        public static bool AlwaysSearchDeclared
        {
            // The flag is a static global. DeclaredOnly hides inherited members from the first
            // search, while the base-type walk for fields still looks at each ancestor.
            get { return ReflectionHelper.alwaysSearchDeclared; }
            set { ReflectionHelper.alwaysSearchDeclared = value; }
        }

        /// <summary>
        /// Not-implemented yet!
        /// </summary>
        public static bool CachingEnabled
        {
            get
            {
                // Always reports true, and the setter always throws. Whether caching is used is
                // chosen per call by the "C" method variants.
                return true;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        private static Dictionary<string, MemberInfo> reflectionCache;
        /// <summary>
        /// Values are MemberInfo keyed by type full name plus member name, with "[..]" or "(..)"
        /// suffixes for argument types. Fields, properties and methods share this one dictionary.
        /// </summary>
        private static Dictionary<string, MemberInfo> ReflectionCache
        {
            get
            {
                // Created lazily on first store. All cache readers go through the raw field, so
                // they treat null as "nothing cached".
                if (reflectionCache == null)
                    reflectionCache = new Dictionary<string, MemberInfo>();

                return reflectionCache;
            }
        }
        #endregion

        #region System.Type overloads

        /// <summary>
        /// Gets class from given assembly.
        /// </summary>
        /// <param name="fullName">Full name (namespace.className) of the class.</param>
        /// <param name="assembly">Assembly to search given class.</param>
        /// <returns></returns>
        public static Type GetClass(string fullName, Assembly assembly)
        {
            if (fullName == null)
                throw new ArgumentNullException("fullName");

            if (assembly == null)
                throw new ArgumentNullException("assembly");

            // Returns null instead of throwing when the type is not found, because throwOnError is
            // false.
            return assembly.GetType(fullName, false, alwaysIgnoreCasing);
        }

        /// <summary>
        /// Gets class from given assembly with namespace.
        /// </summary>
        /// <param name="className">Name of the class.</param>
        /// <param name="assembly">Assembly to search class.</param>
        /// <param name="nameSpace">Namespace of the class.</param>
        /// <returns></returns>
        public static Type GetClass(string className, Assembly assembly, string nameSpace)
        {
            if (className == null)
                throw new ArgumentNullException("className");

            if (assembly == null)
                throw new ArgumentNullException("assembly");

            // A null nameSpace gives ".Name", which matches no type. The null result is returned
            // rather than thrown, since throwOnError is false.
            return assembly.GetType(nameSpace + "." + className, false, alwaysIgnoreCasing);
        }

        /// <summary>
        /// Gets class by full name.
        /// </summary>
        /// <param name="fullName">Full name (namespace.className) of the class.</param>
        /// <returns></returns>
        public static Type GetClass(string fullName)
        {
            if (fullName == null)
                throw new ArgumentNullException("fullName");

            // Without an assembly-qualified name, Type.GetType searches only the calling assembly
            // and mscorlib. It returns null when not found.
            return Type.GetType(fullName, false, alwaysIgnoreCasing);
        }

        /// <summary>
        /// Gets class by name but searches only in given base type.
        /// </summary>
        /// <param name="className">Name of the class.</param>
        /// <param name="baseType">Type to search class.</param>
        /// <returns></returns>
        public static Type GetClass(string className, Type baseType)
        {
            if (className == null)
                throw new ArgumentNullException("className");

            if (baseType == null)
                throw new ArgumentNullException("baseType");

            // The base type's full name is used as a prefix, and the result is null when no type
            // has that joined name.
            return baseType.Assembly.GetType(baseType.FullName + "+" + className, false, alwaysIgnoreCasing);
        }
        #endregion

        #region GetType
        //Field getters

        /// <summary>
        /// Gets a field's value from an instance of the object. Non-primitive version.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <returns></returns>
        public static object GetFieldValue(string memberName, object owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            // The runtime type of the owner is used, so fields declared only on a derived type are
            // found.
            return GetFieldValueCore<object>(owner.GetType(), memberName, owner, false);
        }
        /// <summary>
        /// Gets a field's value from an instance of the object. Non-primitive version.
        /// </summary>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <returns></returns>
        public static object GetFieldValue(Type baseType, string memberName, object owner)
        {
            return GetFieldValueCore<object>(baseType, memberName, owner, false);
        }

        /// <summary>
        /// Gets a field's value from an instance of the object.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <returns></returns>
        public static T GetFieldValue<T>(string memberName, object owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            return GetFieldValueCore<T>(owner.GetType(), memberName, owner, false);
        }
        /// <summary>
        /// Gets a field's value from an instance of the object.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <returns></returns>
        public static T GetFieldValue<T>(Type baseType, string memberName, object owner)
        {
            return GetFieldValueCore<T>(baseType, memberName, owner, false);
        }


        /// <summary>
        /// Gets a field's value from an instance of the object. Non-primitive version.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <returns></returns>
        public static object GetFieldValueC(string memberName, object owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            // Same as GetFieldValue, but the lookup result is stored under "Type.Member" for
            // reuse.
            return GetFieldValueCore<object>(owner.GetType(), memberName, owner, true);
        }
        /// <summary>
        /// Gets a field's value from an instance of the object. Non-primitive version.
        /// </summary>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <returns></returns>
        public static object GetFieldValueC(Type baseType, string memberName, object owner)
        {
            return GetFieldValueCore<object>(baseType, memberName, owner, true);
        }

        /// <summary>
        /// Gets a field's value from an instance of the object.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner.</param>
        /// <returns></returns>
        public static T GetFieldValueC<T>(string memberName, object owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            return GetFieldValueCore<T>(owner.GetType(), memberName, owner, true);
        }
        /// <summary>
        /// Gets a field's value from an instance of the object.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <returns></returns>
        public static T GetFieldValueC<T>(Type baseType, string memberName, object owner)
        {
            return GetFieldValueCore<T>(baseType, memberName, owner, true);
        }

        private static T GetFieldValueCore<T>(Type baseType, string memberName, object owner, bool useCaching)
        {
            if (memberName == null)
                throw new ArgumentNullException("memberName");

            // A null baseType is allowed when an owner is given; the owner's runtime type is used
            // instead. Static access needs an explicit type.
            if (baseType == null)
                if (owner != null)
                    baseType = owner.GetType();
                else
                    throw new ArgumentNullException("baseType");

            // A blank or whitespace-only name is refused before any lookup. Null was already
            // rejected above with the more specific ArgumentNullException.
            if (String.IsNullOrWhiteSpace(memberName))
                throw new ArgumentException("Member name can not be empty.", "memberName");

            #region Finding Field
            string cacheKey;
            MemberInfo fieldInfo;
            bool reflect; //Flag for checking if R# is required.

            if (useCaching)
            {
                // Key example: a field "count" on type MyNs.Foo gives "MyNs.Foo.count".
                // RemoveFromCache builds the same form.
                cacheKey = baseType.FullName + "." + memberName;
                // This is the only lookup path that can create the dictionary. It checks for null
                // here but stores through ReflectionCache, which creates the dictionary on first
                // store. After CleanCache, a cached field read starts the cache again.
                if (reflectionCache != null && reflectionCache.TryGetValue(cacheKey, out fieldInfo)) //first search in cache list
                    reflect = false; //No need to R# if found in cache.
                else
                    reflect = true; //Otherwise we should use R#.
            }
            else
            {
                cacheKey = null;
                reflect = true;
            }

            if (reflect)
            {
                BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                // With no owner, static members are added to the search. Instance remains set, and
                // reflection then ignores it when there is no target.
                if (owner == null)
                    Flags |= BindingFlags.Static;

                // DeclaredOnly limits each search to members of the exact type queried. It is
                // passed on to the base-type walk, so that walk still checks one level at a time.
                if (alwaysSearchDeclared)
                    Flags |= BindingFlags.DeclaredOnly; //Exclude inherited members

                if (alwaysIgnoreCasing)
                    Flags |= BindingFlags.IgnoreCase;   //:(

                //Now R#
                fieldInfo = baseType.GetField(memberName, Flags);
                // GetField does not return private fields declared on base types, even with
                // NonPublic set. So the walk up the chain is what finds a private field of an
                // ancestor. Each level is searched with the same flags.
                if (fieldInfo == null) //if not found, search in base types recursively
                    fieldInfo = GetMemberInfoFromInheritedBaseType(MemberType.Field, baseType.BaseType, memberName, Flags);

                //Save it to cache for next usage.
                if (useCaching && cacheKey != null && fieldInfo != null)
                    ReflectionCache[cacheKey] = fieldInfo;

            }
            else //reflect=false; Load from cache.
                fieldInfo = reflectionCache[cacheKey];

            #endregion

            //Exception
            if (fieldInfo == null)
                throw new MissingMemberException("'" + memberName + "' was not found in " + baseType.FullName + " !");

            //There you go, we got it. Return
            return (T)(fieldInfo as FieldInfo).GetValue(owner);
        }
        //Field getters End


        //Property getters
        /// <summary>
        /// Gets a property's value from an instance of the object. Non-primitive version.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the property.</param>
        /// <returns></returns>
        public static object GetPropertyValue(string memberName, object owner, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            // Uses the owner's runtime type. Extra args are index arguments, empty for a normal
            // property.
            return GetPropertyValueCore<object>(owner.GetType(), memberName, owner, false, args);
        }
        /// <summary>
        /// Gets a property's value from an instance of the object. Non-primitive version.
        /// </summary>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the property.</param>
        /// <returns></returns>
        public static object GetPropertyValue(Type baseType, string memberName, object owner, params object[] args)
        {
            return GetPropertyValueCore<object>(baseType, memberName, owner, false, args);
        }


        /// <summary>
        /// Gets a property's value from an instance of the object. Non-primitive version.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the property.</param>
        /// <returns></returns>
        public static T GetPropertyValue<T>(string memberName, object owner, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            return GetPropertyValueCore<T>(owner.GetType(), memberName, owner, false, args);
        }
        /// <summary>
        /// Gets a property's value from an instance of the object. Non-primitive version.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the property.</param>
        /// <returns></returns>
        public static T GetPropertyValue<T>(Type baseType, string memberName, object owner, params object[] args)
        {
            return GetPropertyValueCore<T>(baseType, memberName, owner, false, args);
        }


        /// <summary>
        /// Gets a property's value from an instance of the object. Non-primitive version.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the property.</param>
        /// <returns></returns>
        public static object GetPropertyValueC(string memberName, object owner, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            return GetPropertyValueCore<object>(owner.GetType(), memberName, owner, true, args);
        }
        /// <summary>
        /// Gets a property's value from an instance of the object. Non-primitive version.
        /// </summary>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the property.</param>
        /// <returns></returns>
        public static object GetPropertyValueC(Type baseType, string memberName, object owner, params object[] args)
        {
            return GetPropertyValueCore<object>(baseType, memberName, owner, true, args);
        }


        /// <summary>
        /// Gets a property's value from an instance of the object. 
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the property.</param>
        /// <returns></returns>
        public static T GetPropertyValueC<T>(string memberName, object owner, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            return GetPropertyValueCore<T>(owner.GetType(), memberName, owner, true, args);
        }
        /// <summary>
        /// Gets a property's value from an instance of the object. 
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the property.</param>
        /// <returns></returns>
        public static T GetPropertyValueC<T>(Type baseType, string memberName, object owner, params object[] args)
        {
            return GetPropertyValueCore<T>(baseType, memberName, owner, true, args);
        }

        private static T GetPropertyValueCore<T>(Type baseType, string memberName, object owner, bool useCaching, params object[] args)
        {
            if (memberName == null)
                throw new ArgumentNullException("memberName");

            // With no type given, the owner's runtime type is used. With neither a type nor an
            // owner, no lookup is possible.
            if (baseType == null)
                if (owner != null)
                    baseType = owner.GetType();
                else
                    throw new ArgumentNullException("baseType");

            #region Finding Property
            string cacheKey;
            PropertyInfo propertyInfo;
            // The cache is consulted only when the dictionary already exists. If it is null,
            // cacheKey stays null below and the result is not stored.
            bool reflect = !(useCaching && reflectionCache != null); //Flag for checking if R# is required.

            if (!reflect) //if caching enabled
            {
                cacheKey = baseType.FullName + "." + memberName;

                // Indexed properties get their argument type names in brackets, so different index
                // types are cached apart. A null index argument throws here, because GetType is
                // called on it.
                if (args != null && args.Length > 0) //if searching for an indexed property, name+[arg_types]
                {
                    cacheKey += "[";
                    foreach (var arg in args)
                        cacheKey += arg.GetType().Name + ",";

                    cacheKey.TrimEnd(new char[] { ',' });
                    cacheKey += "]";
                }

                MemberInfo memberInfo;
                if (reflectionCache.TryGetValue(cacheKey, out memberInfo)) //first search in cache list
                {
                    propertyInfo = memberInfo as PropertyInfo;

                    // The plain key "Namespace.Type.Name" is shared with field entries. If that
                    // key holds a field, the lookup falls back to reflection so a FieldInfo is
                    // never used as a property.
                    if (propertyInfo == null) //if the cached member is not a property, we should use R#.
                        reflect = true;
                }
                else //no answer found in cache
                {
                    reflect = true; //Otherwise we should use R#.
                }
            }
            else
            {
                cacheKey = null;
            }

            if (reflect)
            {
                BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                if (owner == null)
                    Flags |= BindingFlags.Static;

                if (alwaysSearchDeclared)
                    Flags |= BindingFlags.DeclaredOnly; //Exclude inherited members

                if (alwaysIgnoreCasing)
                    Flags |= BindingFlags.IgnoreCase;   //:(

                //Now R#
                propertyInfo = baseType.GetProperty(memberName, Flags);

                //Save it to cache for next usage.
                if (cacheKey != null && propertyInfo != null)
                    ReflectionCache[cacheKey] = propertyInfo;
            }
            else //reflect=false; Load from cache.
                propertyInfo = reflectionCache[cacheKey] as PropertyInfo;

            #endregion

            //Exception
            if (propertyInfo == null)
                throw new MissingMemberException("'" + memberName + "' was not found in " + baseType.FullName + " !");

            //There you go, we got it. Return
            return (T)propertyInfo.GetValue(owner, args);
        }
        //Property getters End


        //Method getters
        /// <summary>
        /// Calls a method of an instance of the object. Non-primitive version.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the method.</param>
        /// <returns></returns>
        public static object CallMethod(string memberName, object owner, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            // Uses the owner's runtime type. args are the method arguments and are passed to
            // Invoke unchanged.
            return CallMethodCore<object>(owner.GetType(), memberName, owner, false, args);
        }
        /// <summary>
        /// Calls a method of an instance of the object. Non-primitive version.
        /// </summary>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the method.</param>
        /// <returns></returns>
        public static object CallMethod(Type baseType, string memberName, object owner, params object[] args)
        {
            return CallMethodCore<object>(baseType, memberName, owner, false, args);
        }

        /// <summary>
        /// Calls a method of an instance of the object. 
        /// </summary>
        /// <typeparam name="T">Return type of the method.</typeparam>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the method.</param>
        /// <returns></returns>
        public static T CallMethod<T>(string memberName, object owner, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            return CallMethodCore<T>(owner.GetType(), memberName, owner, false, args);
        }
        /// <summary>
        /// Calls a method of an instance of the object. 
        /// </summary>
        /// <typeparam name="T">Return type of the method.</typeparam>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the method.</param>
        /// <returns></returns>
        public static T CallMethod<T>(Type baseType, string memberName, object owner, params object[] args)
        {
            return CallMethodCore<T>(baseType, memberName, owner, false, args);
        }


        /// <summary>
        /// Calls a method of an instance of the object. Non-primitive version.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the method.</param>
        /// <returns></returns>
        public static object CallMethodC(string memberName, object owner, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            return CallMethodCore<object>(owner.GetType(), memberName, owner, true, args);
        }
        /// <summary>
        /// Calls a method of an instance of the object. Non-primitive version.
        /// </summary>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the method.</param>
        /// <returns></returns>
        public static object CallMethodC(Type baseType, string memberName, object owner, params object[] args)
        {
            return CallMethodCore<object>(baseType, memberName, owner, true, args);
        }

        /// <summary>
        /// Calls a method of an instance of the object. 
        /// </summary>
        /// <typeparam name="T">Return type of the method.</typeparam>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the method.</param>
        /// <returns></returns>
        public static T CallMethodC<T>(string memberName, object owner, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            return CallMethodCore<T>(owner.GetType(), memberName, owner, true, args);
        }
        /// <summary>
        /// Calls a method of an instance of the object. 
        /// </summary>
        /// <typeparam name="T">Return type of the method.</typeparam>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="args">Arguments of the method.</param>
        /// <returns></returns>
        public static T CallMethodC<T>(Type baseType, string memberName, object owner, params object[] args)
        {
            return CallMethodCore<T>(baseType, memberName, owner, true, args);
        }

        private static T CallMethodCore<T>(Type baseType, string memberName, object owner, bool useCaching, params object[] args)
        {
            if (memberName == null)
                throw new ArgumentNullException("memberName");

            // Falls back to the owner's runtime type. A static call must pass the type explicitly.
            if (baseType == null)
                if (owner != null)
                    baseType = owner.GetType();
                else
                    throw new ArgumentNullException("baseType");

            #region Finding Method
            string cacheKey;
            MemberInfo methodInfo;
            // The cache is read only if the dictionary already exists. Otherwise cacheKey stays
            // null and nothing found here is saved.
            bool reflect = !(useCaching && reflectionCache != null); //Flag for checking if R# is required.

            if (!reflect) //if caching enabled
            {
                // Method keys always carry parentheses, e.g. "MyNs.Foo.Run()" with no arguments.
                // So they never collide with a field or property key for the same name.
                cacheKey = baseType.FullName + "." + memberName;
                cacheKey += "(";
                // Argument types are part of the key so that overloads called with different
                // argument types get separate entries. A null argument is written as "null",
                // since it has no type.
                if (args != null && args.Length > 0) //should look for method's params. might be overriden in class. name+(arg_types)
                {
                    foreach (var arg in args)
                        cacheKey += (arg == null ? "null" : arg.GetType().Name) + ",";

                    cacheKey.TrimEnd(new char[] { ',' });
                }
                cacheKey += ")";

                if (reflectionCache.TryGetValue(cacheKey, out methodInfo)) //first search in cache list
                    reflect = false; //No need to R# if found in cache.
                else                 //no answer found in cache
                    reflect = true; //Otherwise we should use R#.

            }
            else
            {
                cacheKey = null;
            }

            if (reflect)
            {
                BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                if (owner == null)
                    Flags |= BindingFlags.Static;

                if (alwaysSearchDeclared)
                    Flags |= BindingFlags.DeclaredOnly; //Exclude inherited members

                if (alwaysIgnoreCasing)
                    Flags |= BindingFlags.IgnoreCase;   //:(

                //Now R#
                Type[] argTypes = args == null ? Type.EmptyTypes : Array.ConvertAll(args, a => a == null ? null : a.GetType());
                if (Array.IndexOf(argTypes, null) >= 0)
                    methodInfo = baseType.GetMethod(memberName, Flags);
                else
                    methodInfo = baseType.GetMethod(memberName, Flags, null, argTypes, null);

                //Save it to cache for next usage.
                if (cacheKey != null && methodInfo != null)
                    ReflectionCache[cacheKey] = methodInfo;
            }
            else //reflect=false; Load from cache.
                methodInfo = reflectionCache[cacheKey];
            #endregion

            //Exception
            if (methodInfo == null)
                throw new MissingMemberException("'" + memberName + "' was not found in " + baseType.FullName + " !");

            //There you go, we got it. Return
            return (T)(methodInfo as MethodInfo).Invoke(owner, args);
        }
        //Method getters End

        #endregion
        #region SetType
        //Field setters
        /// <summary>
        /// Sets a field's value. Non-primitive version.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="value">Value of the field.</param>
        public static void SetFieldValue(string memberName, object owner, object value)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            // Uses the owner's runtime type, with no cache read or write.
            SetFieldValueCore(owner.GetType(), memberName, owner, value, false);
        }
        /// <summary>
        /// Sets a field's value. Non-primitive version.
        /// </summary>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="value">Value of the field.</param>
        public static void SetFieldValue(Type baseType, string memberName, object owner, object value)
        {
            SetFieldValueCore(baseType, memberName, owner, value, false);
        }


        /// <summary>
        /// Sets a field's value. Non-primitive version. Uses results from ReflectionCache if possible.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="value">Value of the field.</param>
        public static void SetFieldValueC(string memberName, object owner, object value)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            // Caches the FieldInfo when the cache dictionary exists.
            SetFieldValueCore(owner.GetType(), memberName, owner, value, true);
        }
        /// <summary>
        /// Sets a field's value. Non-primitive version. Uses results from ReflectionCache if possible.
        /// </summary>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="value">Value of the field.</param>
        public static void SetFieldValueC(Type baseType, string memberName, object owner, object value)
        {
            SetFieldValueCore(baseType, memberName, owner, value, true);
        }

        private static void SetFieldValueCore(Type baseType, string memberName, object owner, object value, bool useCaching)
        {
            if (memberName == null)
                throw new ArgumentNullException("memberName");

            // Falls back to the owner's runtime type when no type is given.
            if (baseType == null)
                if (owner != null)
                    baseType = owner.GetType();
                else
                    throw new ArgumentNullException("baseType");

            #region Finding Field
            string cacheKey;
            MemberInfo fieldInfo;
            // The cache is used only if the dictionary already exists. When it is null, the member
            // is looked up each time and is not stored.
            bool reflect = !(useCaching && reflectionCache != null); //Flag for checking if R# is required.

            if (!reflect) //if caching enabled
            {
                cacheKey = baseType.FullName + "." + memberName;

                if (reflectionCache.TryGetValue(cacheKey, out fieldInfo)) //first search in cache list
                    reflect = false; //No need to R# if found in cache.
                else                 //no answer found in cache
                    reflect = true; //Otherwise we should use R#.
            }
            else
            {
                cacheKey = null;
            }

            if (reflect)
            {
                BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                if (owner == null)
                    Flags |= BindingFlags.Static;

                if (alwaysSearchDeclared)
                    Flags |= BindingFlags.DeclaredOnly; //Exclude inherited members

                if (alwaysIgnoreCasing)
                    Flags |= BindingFlags.IgnoreCase;   //:(

                //Now R#
                fieldInfo = baseType.GetField(memberName, Flags);
                if (fieldInfo == null) //if not found, search in base types recursively
                    fieldInfo = GetMemberInfoFromInheritedBaseType(MemberType.Field, baseType.BaseType, memberName, Flags);

                //Save it to cache for next usage.
                if (cacheKey != null && fieldInfo != null)
                    ReflectionCache[cacheKey] = fieldInfo;
            }
            else //reflect=false; Load from cache.
                fieldInfo = reflectionCache[cacheKey];

            #endregion

            //Exception
            if (fieldInfo == null)
                throw new MissingMemberException("'" + memberName + "' was not found in " + baseType.FullName + " !");

            //There you go, we got it. Return
            (fieldInfo as FieldInfo).SetValue(owner, value);
        }
        //Field setters End

        //Property setters
        /// <summary>
        /// Sets a property's value. Non-primitive version.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="value">Value of the property.</param>
        /// <param name="args">Arguments of the property.</param>
        public static void SetPropertyValue(string memberName, object owner, object value, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            // Uses the owner's runtime type; args are index arguments for indexed properties.
            SetPropertyValueCore(owner.GetType(), memberName, owner, value, false, args);
        }
        /// <summary>
        /// Sets a property's value. Non-primitive version.
        /// </summary>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="value">Value of the property.</param>
        /// <param name="args">Arguments of the property.</param>
        public static void SetPropertyValue(Type baseType, string memberName, object owner, object value, params object[] args)
        {
            SetPropertyValueCore(baseType, memberName, owner, value, false, args);
        }


        /// <summary>
        /// Sets a property's value. Non-primitive version.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="value">Value of the property.</param>
        /// <param name="args">Arguments of the property.</param>
        public static void SetPropertyValueC(string memberName, object owner, object value, params object[] args)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            SetPropertyValueCore(owner.GetType(), memberName, owner, value, true, args);
        }
        /// <summary>
        /// Sets a property's value. Non-primitive version.
        /// </summary>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        /// <param name="value">Value of the property.</param>
        /// <param name="args">Arguments of the property.</param>
        public static void SetPropertyValueC(Type baseType, string memberName, object owner, object value, params object[] args)
        {
            SetPropertyValueCore(baseType, memberName, owner, value, true, args);
        }

        private static void SetPropertyValueCore(Type baseType, string memberName, object owner, object value, bool useCaching, params object[] args)
        {
            if (memberName == null)
                throw new ArgumentNullException("memberName");

            // Falls back to the owner's runtime type when no type is given.
            if (baseType == null)
                if (owner != null)
                    baseType = owner.GetType();
                else
                    throw new ArgumentNullException("baseType");

            #region Finding Field
            string cacheKey;
            MemberInfo propertyInfo;
            // The cache is used only if the dictionary already exists. When it is null, cacheKey
            // is null and nothing is saved.
            bool reflect = !(useCaching && reflectionCache != null); //Flag for checking if R# is required.

            if (!reflect) //if caching enabled
            {
                cacheKey = baseType.FullName + "." + memberName;

                // Index argument type names go into the key, so each set of index types is cached
                // apart. A null index argument throws on GetType.
                if (args != null && args.Length > 0) //if searching for an indexed property, name+[arg_types]
                {
                    cacheKey += "[";
                    foreach (var arg in args)
                        cacheKey += arg.GetType().Name + ",";

                    cacheKey.TrimEnd(new char[] { ',' });
                    cacheKey += "]";
                }

                if (reflectionCache.TryGetValue(cacheKey, out propertyInfo)) //first search in cache list
                    reflect = false; //No need to R# if found in cache.
                else                 //no answer found in cache
                    reflect = true; //Otherwise we should use R#.
            }
            else
            {
                cacheKey = null;
            }

            if (reflect)
            {
                BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                if (owner == null)
                    Flags |= BindingFlags.Static;

                if (alwaysSearchDeclared)
                    Flags |= BindingFlags.DeclaredOnly; //Exclude inherited members

                if (alwaysIgnoreCasing)
                    Flags |= BindingFlags.IgnoreCase;   //:(

                //Now R#
                propertyInfo = baseType.GetProperty(memberName, Flags);

                //Save it to cache for next usage.
                if (cacheKey != null && propertyInfo != null)
                    ReflectionCache[cacheKey] = propertyInfo;
            }
            else //reflect=false; Load from cache.
                propertyInfo = reflectionCache[cacheKey];

            #endregion

            //Exception
            if (propertyInfo == null)
                throw new MissingMemberException("'" + memberName + "' was not found in " + baseType.FullName + " !");

            //There you go, we got it. Return
            (propertyInfo as PropertyInfo).SetValue(owner, value, args);
        }
        //Property setters End
        #endregion

        #region 
        /// <summary>
        /// Cleans entire cache dictionary and loads &amp; searches any reflection reference again into cache dictionary.
        /// Stop storing class reflection info into memory.
        /// </summary>
        public static void CleanCache()
        {
            // Safe to call repeatedly. With no dictionary there is nothing to clear.
            if (reflectionCache != null)
            {
                reflectionCache.Clear();
                // Setting the field to null, not just clearing it, makes the property, method and
                // setter paths skip the cache until a cached field read creates it again.
                reflectionCache = null;
            }
        }

        /// <summary>
        /// Removes the specified member from cache list. Given owner is used to find its base type.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="owner">Instance of the owner object.</param>
        public static void RemoveFromCache(string memberName, object owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            // Uses the owner's runtime type, so the key matches entries made through the
            // owner-only overloads.
            RemoveFromCache(owner.GetType(), memberName);
        }
        /// <summary>
        /// Removes the specified member from cache list.
        /// </summary>
        /// <param name="baseType">Base type that contains the member. (object.GetType())</param>
        /// <param name="memberName">Name of the member.</param>
        public static void RemoveFromCache(Type baseType, string memberName)
        {
            if (memberName == null)
                throw new ArgumentNullException("memberName");

            if (baseType == null)
                throw new ArgumentNullException("baseType");

            // Only the plain "Type.Member" key is removed. Entries keyed with "[..]" for indexed
            // properties or "(..)" for methods stay in the cache.
            string cacheKey = baseType.FullName + "." + memberName;

            // Removing from a missing dictionary does nothing, and a missing key is ignored.
            if (reflectionCache != null)
                reflectionCache.Remove(cacheKey);

        }

        /// <summary>
        /// Gets the MemberInfo instance of an inherited member of an object if only its base type was known.
        /// </summary>
        /// <param name="memberType">Metatype of the member.</param>
        /// <param name="baseType">Base type of the member.</param>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="bindingFlags">BindingFlags instance for reflection.</param>
        /// <returns></returns>
        private static MemberInfo GetMemberInfoFromInheritedBaseType(MemberType memberType, Type baseType, string memberName, BindingFlags bindingFlags)
        {

            MemberInfo returnInfo;
            Type baseTypeRecursive = baseType;

            // One loop per member kind, because GetField, GetProperty and GetMethod share no
            // common call. Returns the first match, walking from the most derived type upward.
            switch (memberType)
            {
                //if we were searching a Field
                case MemberType.Field:
                    while (baseTypeRecursive != null)
                    {
                        returnInfo = baseTypeRecursive.GetField(memberName, bindingFlags);
                        if (returnInfo != null)
                            return returnInfo;

                        // Stops once BaseType is null, past System.Object, so the walk always
                        // ends.
                        baseTypeRecursive = baseTypeRecursive.BaseType; //Otherwise; Go one level upper in inheritance tree.
                    }
                    break;

                //if we were searching a Property
                case MemberType.Property:
                    while (baseTypeRecursive != null)
                    {
                        returnInfo = baseTypeRecursive.GetProperty(memberName, bindingFlags);
                        if (returnInfo != null)
                            return returnInfo;

                        baseTypeRecursive = baseTypeRecursive.BaseType;
                    }
                    break;

                //if we were searching a Method
                case MemberType.Method:
                    while (baseTypeRecursive != null)
                    {
                        returnInfo = baseTypeRecursive.GetMethod(memberName, bindingFlags);
                        if (returnInfo != null)
                            return returnInfo;

                        baseTypeRecursive = baseTypeRecursive.BaseType;
                    }
                    break;

                default:
                    // Reached only for a MemberType value outside the three declared.
                    throw new NotSupportedException();
            }

            return null;
        }

        #endregion
    }
}
