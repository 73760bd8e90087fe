/*
 * Looks up localized resources held by the non-public SR class of the Windows Forms assembly,
 * using reflection. GetClass finds that type, and InitMethod resolves a static method on it by
 * name and parameter types. Each public lookup caches its own MethodInfo on first use. When the
 * type or method can't be found, the string lookups return the given default or else the key
 * itself, and GetObject returns null. The two attribute classes send their category and
 * description text through these lookups.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SeldaZa.Utils
{
    /// <summary>
    /// SR.cs内部类了 无法访问 只能使用反射
    /// </summary>
    public sealed class SR
    {
        /// <summary>
        /// Set only when the assembly scan finds the type, so while it stays null each resolution
        /// searches again.
        /// </summary>
        private static Type srType;
        /// <summary>
        /// These stay null until resolved, and a failed resolution is tried again on the next call
        /// because the null check runs each time.
        /// </summary>
        private static MethodInfo getObject;
        private static MethodInfo getString;
        private static MethodInfo getStringFormat;

        private static Type GetClass()
        {
            // Type.GetType with a name that has no assembly qualifier searches only the calling
            // assembly and mscorlib, so a type living in another assembly is found by the scan
            // below.
            Type type = (srType ?? Type.GetType("System.Windows.Forms.SR", false));
            if (type == (Type)null)
            {
                Assembly assembly = Assembly.GetAssembly(typeof(System.Windows.Forms.Form));
                if (assembly != (Assembly)null)
                {
                    // Takes the first non-public type whose simple name is SR, in any namespace; a
                    // miss leaves both type and srType null.
                    type = assembly.GetTypes().FirstOrDefault((Type k) => k.Name == "SR" && k.IsNotPublic);
                    srType = type;
                }
            }
            return type;
        }

        public static object GetObject(string name)
        {
            if (getObject == (MethodInfo)null)
            {
                getObject = InitMethod("GetObject", typeof(string));
            }
            if (getObject != (MethodInfo)null)
            {
                return getObject.Invoke(null, new object[1] { name });
            }
            return null;
        }

        public static string GetString(string name, string devaultValue)
        {
            if (getString == (MethodInfo)null)
            {
                getString = InitMethod("GetString", typeof(string));
            }
            if (getString != (MethodInfo)null)
            {
                return (string)getString.Invoke(null, new object[1] { name });
            }
            // For example, GetString("X", null) with no resolved method returns "X".
            return devaultValue ?? name;
        }

        public static string GetString(string name)
        {
            return GetString(name, null);
        }

        /// <summary>
        /// usedFallback is always reported false, even when the default or the key is returned.
        /// </summary>
        public static string GetString(string name, out bool usedFallback)
        {
            usedFallback = false;
            return GetString(name, null);
        }

        public static string GetString(string name, string devaultValue, out bool usedFallback)
        {
            usedFallback = false;
            return GetString(name, devaultValue);
        }

        public static string GetStringFormat(string name, params object[] args)
        {
            return GetStringFormat(name, null, args);
        }

        public static string GetStringFormat(string name, string devaultValue, params object[] args)
        {
            if (getStringFormat == (MethodInfo)null)
            {
                // Resolves the overload taking a string and an object array, apart from the
                // single-string one cached in getString.
                getStringFormat = InitMethod("GetString", typeof(string), typeof(object[]));
            }
            if (getStringFormat != (MethodInfo)null)
            {
                // args goes in as one element so it binds to the object[] parameter.
                return (string)getStringFormat.Invoke(null, new object[2] { name, args });
            }
            return devaultValue ?? name;
        }

        private static MethodInfo InitMethod(string methodName, params Type[] argTypes)
        {
            //得到SR的Type对象
            Type type = (srType ?? GetClass());
            if (type == (Type)null)
            {
                return null;
            }

            //得到方法的信息
            MethodInfo result = type.GetMethod(methodName, argTypes);
            return result;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SRCategoryAttribute : CategoryAttribute
    {
        public SRCategoryAttribute(string category)
            : base(category)
        {

        }

        /// <summary>
        /// The constructor's text serves as the resource key.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return SR.GetString(value);
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        private bool replaced;

        public override string Description
        {
            get
            {
                // The flag runs the lookup once, after which DescriptionValue holds the looked-up
                // text that base.Description returns.
                if (!replaced)
                {
                    replaced = true;
                    DescriptionValue = SR.GetString(base.Description);
                }
                return base.Description;
            }
        }

        public SRDescriptionAttribute(string description)
            : base(description)
        {
        }
    }
}
