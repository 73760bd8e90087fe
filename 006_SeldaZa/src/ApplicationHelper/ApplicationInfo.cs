using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace SeldaZa.ApplicationHelper
{
    public class ApplicationInfo
    {
        private static ApplicationInfo _instance;
        private Assembly _appAssembly;
        private List<SupportLink> _supportLinks;

        /// <summary>
        /// The lazy init is not thread-safe. The first caller's assembly becomes the instance for
        /// everyone after it.
        /// </summary>
        public static ApplicationInfo Instance
        {
            get
            {
                if (_instance == null)
                {
                    // GetCallingAssembly returns the assembly of whoever first calls this getter,
                    // which need not be the application's entry assembly.
                    _instance = new ApplicationInfo(Assembly.GetCallingAssembly());
                }
                return _instance;
            }
        }

        public ApplicationInfo(Assembly appAssembly)
        {
            if (appAssembly == null)
                throw new ArgumentNullException("appAssembly");
            _appAssembly = appAssembly;
        }

        /// <summary>
        /// A null params array leaves the list unset. SupportLinks then creates an empty list on
        /// first read.
        /// </summary>
        public ApplicationInfo(Assembly appAssembly, params SupportLink[] supportLinks)
            : this(appAssembly)
        {
            if (supportLinks != null)
                _supportLinks = new List<SupportLink>(supportLinks);
        }

        /// <summary>
        /// Gets the title of the assembly 'as specified in the <see cref="AssemblyTitleAttribute" />'.
        /// </summary>
        public string Title
        {
            get { return AssemblyTitle; }
        }

        /// <summary>
        /// Gets the product name of the assembly 'as specified in the <see cref="AssemblyProductAttribute" />'.
        /// </summary>
        public string ProductName
        {
            get { return AssemblyProduct; }
        }

        /// <summary>
        /// Gets the version of the assembly 'as specified in the AssemblyName.Version property.'
        /// </summary>
        public string Version
        {
            get { return AssemblyVersion; }
        }

        /// <summary>
        /// Gets the copyright of the assembly 'as specified in the <see cref="AssemblyCopyrightAttribute" />'.
        /// </summary>
        public string Copyright
        {
            get { return AssemblyCopyright; }
        }

        /// <summary>
        /// Gets the company name of the assembly 'as specified in the <see cref="AssemblyCompanyAttribute" />'.
        /// </summary>
        public string CompanyName
        {
            get { return AssemblyCompany; }
        }

        /// <summary>
        /// Gets the description of the assembly 'as specified in the <see cref="AssemblyDescriptionAttribute" />'.
        /// </summary>
        public string Description
        {
            get { return AssemblyDescription; }
        }

        /// <summary>
        /// Gets the File Version of the assembly 'as specified in the <see cref="AssemblyFileVersionAttribute" />'.
        /// </summary>
        public string FileVersion
        {
            get { return AssemblyFileVersion; }
        }

        /// <summary>
        /// Gets the Product Version of the assembly 'as specified in the <see cref="AssemblyInformationalVersionAttribute" />'.
        /// </summary>
        public string ProductVersion
        {
            get { return AssemblyInformationalVersion; }
        }

        protected string AssemblyTitle
        {
            get
            {
                // Get all Title attributes on this assembly
                object[] attributes = _appAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it
                    if (titleAttribute.Title != "")
                        return titleAttribute.Title;
                }
                // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
                return Path.GetFileNameWithoutExtension(_appAssembly.CodeBase);
            }
        }

        protected string AssemblyVersion
        {
            get
            {
                // This is the assembly identity version from AssemblyName. It can differ from
                // FileVersion and ProductVersion, which are read from the file's version resource.
                return _appAssembly.GetName().Version.ToString();
            }
        }

        protected string AssemblyDescription
        {
            get
            {
                // Get all Description attributes on this assembly
                object[] attributes = _appAssembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                // If there aren't any Description attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Description attribute, return its value
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        protected string AssemblyProduct
        {
            get
            {
                // Get all Product attributes on this assembly
                object[] attributes = _appAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                // If there aren't any Product attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Product attribute, return its value
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        protected string AssemblyCopyright
        {
            get
            {
                // Get all Copyright attributes on this assembly
                object[] attributes = _appAssembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                // If there aren't any Copyright attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Copyright attribute, return its value
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        protected string AssemblyCompany
        {
            get
            {
                // Get all Company attributes on this assembly
                object[] attributes = _appAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                // If there aren't any Company attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Company attribute, return its value
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }

        protected string AssemblyFileVersion
        {
            get
            {
                // Location is empty for assemblies loaded from bytes, so this read needs an
                // assembly loaded from a file on disk.
                return FileVersionInfo.GetVersionInfo(_appAssembly.Location).FileVersion;
            }
        }

        protected string AssemblyInformationalVersion
        {
            get
            {
                return FileVersionInfo.GetVersionInfo(_appAssembly.Location).ProductVersion;
            }
        }

        /// <summary>
        /// AsReadOnly wraps the live list, so later changes made through InternalSupportLinks show
        /// through this view.
        /// </summary>
        public IReadOnlyCollection<SupportLink> SupportLinks
        {
            get
            {
                if (_supportLinks == null)
                {
                    _supportLinks = new List<SupportLink>();
                }
                return _supportLinks.AsReadOnly();
            }
        }

        /// <summary>
        /// Unlike SupportLinks, this can return null when no links were ever supplied.
        /// </summary>
        protected List<SupportLink> InternalSupportLinks
        {
            get
            {
                return _supportLinks;
            }
        }

        public class SupportLink
        {
            public SupportLink(string name, string url)
            {
                Name = name;
                Url = url;
            }

            public string Name { get; private set; }

            public string Url { get; private set; }
        }
    }
}
