/*
 * Opens streams for resources embedded in an assembly, building each name from a namespace, an
 * optional path and the resource name joined by dots. Every public overload ends in
 * GetManifestResourcesCore and differs only in how the assembly is chosen: the caller's assembly,
 * one picked by AssemblySource, or one passed in. The core returns an array aligned with the
 * requested names, with null in each slot not found, after trying case-insensitive and suffix
 * matches. Failures inside the core are swallowed and give an empty array, which the
 * single-resource overloads turn into null.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;

namespace SeldaZa.Utils
{
    /// <summary>
    /// 内置资源读取助手
    /// </summary>
    public static class ManifestResourceHelper
    {
        #region 读取资源方式

        /// <summary>
        /// 程序集来源选择
        /// </summary>
        public enum AssemblySource
        {
            /// <summary>
            /// 默认
            /// </summary>
            Default,
            /// <summary>
            /// 执行来源
            /// </summary>
            Executing,
            /// <summary>
            /// 调用来源
            /// </summary>
            Calling,
            /// <summary>
            /// 入口来源
            /// </summary>
            Entry,
            /// <summary>
            /// 自动查询可用来源
            /// </summary>
            Find
        }

        #endregion

        #region 获取资源流方式1

        /// <summary>
        /// 获取指定路径的资源流，资源所在的程序集是调用此函数的程序集，如果不存在返回null
        /// </summary>
        /// <param name="path">资源所在位置</param>
        /// <param name="resourceName">资源名字</param>
        public static Stream GetManifestResource(string path, string resourceName)
        {
            // GetCallingAssembly is read here, so it names the assembly of the code that called
            // this method; the namespace then defaults to that assembly's simple name.
            return GetManifestResourcesCore(Assembly.GetCallingAssembly(), null, path, resourceName).FirstOrDefault();
        }

        /// <summary>
        /// 获取指定路径的资源流集，资源所在的程序集是调用此函数的程序集，如果不存在返回null
        /// </summary>
        /// <param name="path">资源所在位置</param>
        /// <param name="resourceNames">资源名字</param>
        public static Stream[] GetManifestResources(string path, params string[] resourceNames)
        {
            // Returns every slot, so names not found appear as null entries in the array.
            return GetManifestResourcesCore(Assembly.GetCallingAssembly(), null, path, resourceNames);
        }

        #endregion

        #region 获取资源流方式2
        /// <summary>
        /// 获取指定路径的资源流，并且可以指定某程序集寻找资源
        /// </summary>
        /// <param name="source">程序集来源</param>
        /// <param name="namespace">命名空间</param>
        /// <param name="path">资源实际存储路径</param>
        /// <param name="resourceName">资源名字</param>
        public static Stream GetManifestResource(AssemblySource source, string @namespace, string path, string resourceName)
        {
            // Find walks the values 2 and 3 of AssemblySource, which are Calling and then Entry;
            // the other switch branches are not reached from this loop.
            if (source == AssemblySource.Find)
            {
                for (int i = 2; i < 4; i++)
                {
                    Assembly from;
                    switch ((AssemblySource)i)
                    {
                        case AssemblySource.Default:
                        case AssemblySource.Calling:
                            from = Assembly.GetCallingAssembly();
                            break;
                        case AssemblySource.Executing:
                            from = Assembly.GetExecutingAssembly();
                            break;
                        case AssemblySource.Entry:
                            // GetEntryAssembly can return null, for instance when no managed entry
                            // point exists; the core then fails inside its try block and yields an
                            // empty array, so the result here is null.
                            from = Assembly.GetEntryAssembly();
                            break;
                        default:
                            from = Assembly.GetCallingAssembly();
                            break;
                    }
                    Stream s = GetManifestResourcesCore(from, @namespace, path, resourceName).FirstOrDefault();
                    // A stream of length zero is treated as not found, so an empty resource in the
                    // calling assembly lets the entry assembly be tried.
                    if (s != null && s.Length > 0)
                        return s;
                }
                return null;
            }
            else
            {
                Assembly from;
                // Default maps to Calling, and any value outside the enum also falls back to the
                // calling assembly.
                switch (source)
                {
                    case AssemblySource.Default:
                    case AssemblySource.Calling:
                        from = Assembly.GetCallingAssembly();
                        break;
                    case AssemblySource.Executing:
                        from = Assembly.GetExecutingAssembly();
                        break;
                    case AssemblySource.Entry:
                        from = Assembly.GetEntryAssembly();
                        break;
                    default:
                        from = Assembly.GetCallingAssembly();
                        break;
                }
                return GetManifestResourcesCore(from, @namespace, path, resourceName).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取指定路径的资源流集，并且可以指定某程序集寻找资源
        /// </summary>
        /// <param name="source">程序集来源</param>
        /// <param name="namespace">命名空间</param>
        /// <param name="path">资源实际存储路径</param>
        /// <param name="resourceNames">资源名字</param>
        public static Stream[] GetManifestResources(AssemblySource source, string @namespace, string path, params string[] resourceNames)
        {
            // Here a result counts as found when the array holds at least one stream. An array
            // whose slots are all null does not count, so Entry is tried next.
            if (source == AssemblySource.Find)
            {
                for (int i = 2; i < 4; i++)
                {
                    Assembly from;
                    switch ((AssemblySource)i)
                    {
                        case AssemblySource.Default:
                        case AssemblySource.Calling:
                            from = Assembly.GetCallingAssembly();
                            break;
                        case AssemblySource.Executing:
                            from = Assembly.GetExecutingAssembly();
                            break;
                        case AssemblySource.Entry:
                            from = Assembly.GetEntryAssembly();
                            break;
                        default:
                            from = Assembly.GetCallingAssembly();
                            break;
                    }
                    Stream[] s = GetManifestResourcesCore(from, @namespace, path, resourceNames);
                    if (s != null && s.Length > 0 && s.Any(k => k != null))
                        return s;
                }
                // Find returns an empty array, not one of nulls sized to resourceNames, when
                // neither assembly has any of the names.
                return new Stream[0];
            }
            else
            {
                Assembly from;
                switch (source)
                {
                    case AssemblySource.Default:
                    case AssemblySource.Calling:
                        from = Assembly.GetCallingAssembly();
                        break;
                    case AssemblySource.Executing:
                        from = Assembly.GetExecutingAssembly();
                        break;
                    case AssemblySource.Entry:
                        from = Assembly.GetEntryAssembly();
                        break;
                    default:
                        from = Assembly.GetCallingAssembly();
                        break;
                }
                // Outside Find the core's array is returned as is, including null slots for names
                // not found.
                return GetManifestResourcesCore(from, @namespace, path, resourceNames);
            }
        }

        #endregion

        #region 获取资源流方式3

        /// <summary>
        /// 获取指定路径的资源流，并且可以指定某程序集寻找资源
        /// </summary>
        /// <param name="assembly">指定程序集</param>
        /// <param name="namespace">命名空间</param>
        /// <param name="path">资源实际存储路径</param>
        /// <param name="resourceName">资源名字</param>
        public static Stream GetManifestResource(Assembly assembly, string @namespace, string path, string resourceName)
        {
            return GetManifestResourcesCore(assembly, @namespace, path, resourceName).FirstOrDefault();
        }

        /// <summary>
        /// 获取指定路径的资源流，并且可以指定某程序集寻找资源
        /// </summary>
        /// <param name="assembly">指定程序集</param>
        /// <param name="namespace">命名空间</param>
        /// <param name="path">资源实际存储路径</param>
        /// <param name="resourceNames">资源名字</param>
        public static Stream[] GetManifestResources(Assembly assembly, string @namespace, string path, params string[] resourceNames)
        {
            return GetManifestResourcesCore(assembly, @namespace, path, resourceNames);
        }
        #endregion

        /// <summary>
        /// Returns one slot per resourceNames entry, in the same order. A null or empty
        /// resourceNames gives an empty array, as does any exception thrown inside the try.
        /// </summary>
        private static Stream[] GetManifestResourcesCore(Assembly assembly, string @namespace, string path, params string[] resourceNames)
        {
            try
            {
                string _namespace;
                // A blank namespace argument falls back to the assembly's simple name, e.g.
                // "MyApp" for MyApp.dll.
                if (!string.IsNullOrWhiteSpace(@namespace))
                    _namespace = @namespace;
                else
                    _namespace = assembly.GetName().Name;

                if (resourceNames != null && resourceNames.Length > 0)
                {
                    int getResourceCount = 0;
                    Stream[] resources = new Stream[resourceNames.Length];
                    // With namespace "App", path "Images" and name "logo.png" the exact name tried
                    // is "App.Images.logo.png"; a blank path gives "App.logo.png".
                    string fullpath = _namespace + ".";
                    if (!string.IsNullOrWhiteSpace(path))
                        fullpath += path + ".";
                    for (int i = 0; i < resourceNames.Length; i++)
                    {
                        resources[i] = assembly.GetManifestResourceStream(fullpath + resourceNames[i]);
                        if (resources[i] != null)
                            getResourceCount++;
                    }
                    // The fallbacks run only when some name is missing, and they only fill slots
                    // still null, so exact matches are never replaced.
                    if (getResourceCount != resourceNames.Length)
                    {
                        //如果读取到的资源数量不够，就尝试穷举资源名字是否缺失大小字母问题，再读取
                        string[] manifestResourceNames = assembly.GetManifestResourceNames();
                        for (int i = 0; i < resourceNames.Length; i++)
                        {
                            if (resources[i] == null)
                            {
                                // First fallback: the same full name compared case-insensitively,
                                // so "app.images.LOGO.png" matches a request for
                                // "App.Images.logo.png".
                                string manifestResourceName = manifestResourceNames.FirstOrDefault(k => k.Equals(fullpath + resourceNames[i], StringComparison.InvariantCultureIgnoreCase));
                                // Second fallback, only when the namespace argument is null (a
                                // blank string does not qualify) and path is not null: any
                                // resource ending in ".Images.logo.png" matches whatever its
                                // leading namespace, e.g. "Other.Images.logo.png"; a blank path
                                // shrinks the suffix to ".logo.png". The first match in the
                                // assembly's name list wins.
                                if (manifestResourceName == null && @namespace == null && path != null)
                                    manifestResourceName = manifestResourceNames.FirstOrDefault(k => k.EndsWith((string.IsNullOrWhiteSpace(path) == false ? "." + path : "") + "." + resourceNames[i], StringComparison.InvariantCultureIgnoreCase));
                                // Third fallback, only when path is null: any resource ending in
                                // "." plus the name, whatever namespace or folder precedes it.
                                if (manifestResourceName == null && path == null)
                                    manifestResourceName = manifestResourceNames.FirstOrDefault(k => k.EndsWith("." + resourceNames[i], StringComparison.InvariantCultureIgnoreCase));
                                // A match is opened only when it differs from the bare requested
                                // name; otherwise the slot stays null.
                                if (manifestResourceName != null && manifestResourceName != resourceNames[i])
                                    resources[i] = assembly.GetManifestResourceStream(manifestResourceName);
                            }
                        }
                    }
                    return resources;
                }
            }
            catch (Exception)
            { }
            return new Stream[0];
        }
    }
}
