/*
 * Exposes descriptive attributes of the assembly that contains this class as static string
 * properties. Each property reads its attribute by reflection on first access, stores the result
 * in a matching static field, and returns that field on later reads. Reflection therefore runs
 * once per property, as long as the stored value is not null. The properties are independent of
 * each other, so they can be read in any order.
 */
using System.Reflection;

namespace NorvaVan.Utilities
{
    public static class AssemblyInfoUtil
    {
        /// <summary>
        /// These are cache fields, one per property. Null means the value has not been read yet, so
        /// a property whose attribute value is itself null repeats the lookup on every access.
        /// </summary>
        private static string m_company;
        private static string m_product;
        private static string m_copyrite;
        private static string m_trademark;
        private static string m_title;
        private static string m_configuration;
        private static string m_description;
        private static string m_fileversion;
        private static string m_guid;

        /// <summary>
        /// The first read in the process performs the lookup, and later reads return the string
        /// kept in m_company.
        /// </summary>
        public static string Company
        {
            get
            {
                if (m_company == null)
                {
                    // GetExecutingAssembly returns the assembly that holds this code. If this
                    // class is compiled into a library, the values describe that library rather
                    // than the launching executable.
                    AssemblyCompanyAttribute result = (AssemblyCompanyAttribute)Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(AssemblyCompanyAttribute));
                    m_company = result.Company;
                }
                return m_company;
            }
        }
        public static string Product
        {
            get
            {
                if (m_product == null)
                {
                    AssemblyProductAttribute result = (AssemblyProductAttribute)Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(AssemblyProductAttribute));
                    m_product = result.Product;
                }
                return m_product;
            }
        }
        public static string Copyright
        {
            get
            {
                if (m_copyrite == null)
                {
                    AssemblyCopyrightAttribute result = (AssemblyCopyrightAttribute)Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(AssemblyCopyrightAttribute));
                    m_copyrite = result.Copyright;
                }
                return m_copyrite;
            }
        }
        public static string Trademark
        {
            get
            {
                if (m_trademark == null)
                {
                    AssemblyTrademarkAttribute result = (AssemblyTrademarkAttribute)Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(AssemblyTrademarkAttribute));
                    m_trademark = result.Trademark;
                }
                return m_trademark;
            }
        }
        public static string Title
        {
            get
            {
                if (m_title == null)
                {
                    AssemblyTitleAttribute result = (AssemblyTitleAttribute)Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(AssemblyTitleAttribute));
                    m_title = result.Title;
                }
                return m_title;
            }
        }
        public static string Configuration
        {
            get
            {
                if (m_configuration == null)
                {
                    AssemblyConfigurationAttribute result = (AssemblyConfigurationAttribute)Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(AssemblyConfigurationAttribute));
                    m_configuration = result.Configuration;
                }
                return m_configuration;
            }
        }
        public static string Description
        {
            get
            {
                if (m_description == null)
                {
                    AssemblyDescriptionAttribute result = (AssemblyDescriptionAttribute)Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(AssemblyDescriptionAttribute));
                    m_description = result.Description;
                }
                return m_description;
            }
        }
        /// <summary>
        /// This property reads AssemblyFileVersionAttribute, the file version string, not the
        /// assembly version from AssemblyName. The two can differ when a project sets them
        /// separately.
        /// </summary>
        public static string Version
        {
            get
            {
                if (m_fileversion == null)
                {
                    AssemblyFileVersionAttribute result = (AssemblyFileVersionAttribute)Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(AssemblyFileVersionAttribute));
                    m_fileversion = result.Version;
                }
                return m_fileversion;
            }
        }
        public static string Guid
        {
            get
            {
                if (m_guid == null)
                {
                    // GuidAttribute.Value is the GUID string exactly as it was written in the
                    // attribute; it is returned without parsing.
                    System.Runtime.InteropServices.GuidAttribute result = (System.Runtime.InteropServices.GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(System.Runtime.InteropServices.GuidAttribute));
                    m_guid = result.Value;
                }
                return m_guid;
            }
        }
    }
}
