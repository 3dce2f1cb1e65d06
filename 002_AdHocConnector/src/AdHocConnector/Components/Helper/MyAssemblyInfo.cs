using System;
using System.IO;
using System.Windows;
using System.Reflection;
using AdHocConnector.Components.Data;

namespace AdHocConnector.Components.Helper
{
    /// <summary>
    /// Holds some info, get from properties of this assembly
    /// </summary>
    static class MyAssemblyInfo
    {
        #region public
        /// <summary>
        /// Get the product name
        /// </summary>
        /// <returns></returns>
        public static string ProductName()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            Type type = typeof(AssemblyProductAttribute);
            object[] customAttributes = assembly.GetCustomAttributes(type, false);
            AssemblyProductAttribute productAttribute = customAttributes[0] as AssemblyProductAttribute;
            if (productAttribute != null)
                return productAttribute.Product;
            throw new InvalidOperationException("productAttribute");
        }
        /// <summary>
        /// Get the folder where the current user application data are stored
        /// </summary>
        /// <returns></returns>
        public static string ApplicationDataPath()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            AssemblyName assemblyName = assembly.GetName();

            Type type = typeof(AssemblyCompanyAttribute);
            object[] customAttributes = assembly.GetCustomAttributes(type, false);
            AssemblyCompanyAttribute companyAttribute = customAttributes[0] as AssemblyCompanyAttribute;

            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            path += "\\" + companyAttribute.Company;
            path += "\\" + assemblyName.Name;
            path += "\\" + assemblyName.Version.ToString();
            return path;
        }
        /// <summary>
        /// Get the folder where the current user application and all other assemblys/exe in our product is stored
        /// </summary>
        /// <returns></returns>
        public static string ProductDataPath()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            AssemblyName assemblyName = assembly.GetName();

            Type type = typeof(AssemblyCompanyAttribute);
            object[] customAttributes = assembly.GetCustomAttributes(type, false);
            AssemblyCompanyAttribute companyAttribute = customAttributes[0] as AssemblyCompanyAttribute;

            type = typeof(AssemblyProductAttribute);
            customAttributes = assembly.GetCustomAttributes(type, false);
            AssemblyProductAttribute productAttribute = customAttributes[0] as AssemblyProductAttribute;

            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            path += "\\" + companyAttribute.Company;
            path += "\\" + productAttribute.Product;
            path += "\\" + assemblyName.Version.ToString();
            return path;
        }
        /// <summary>
        /// Get the execution path of our main window
        /// </summary>
        /// <returns></returns>
        public static string ExecutionPath()
        {
            return Path.GetDirectoryName(Application.ResourceAssembly.Location);
        }
        #endregion public
    }
}
