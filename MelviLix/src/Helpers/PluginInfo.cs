using System;

using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace MelviLix.Helpers
{
    /// <summary>
    /// Stores basic information about a plug-in assembly.
    /// </summary>
    [Serializable]
    public class PluginInfo
    {
        /// <summary>
        /// Keeps the reference to the assembly.
        /// This field is not serialised.
        /// </summary>
        [NonSerialized]
        [ScriptIgnore]
        private readonly Assembly assembly;

        /// <summary>
        /// Initializes a new instance of the PluginInfo class.
        /// </summary>
        public PluginInfo() { }

        /// <summary>
        /// Initializes a new instance of the PluginInfo class.
        /// </summary>
        /// <param name="assembly">Assembly containing the plug-in definition.</param>
        public PluginInfo(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

            this.assembly = assembly;

            this.ProductTitle = this.GetAttributeValue<AssemblyTitleAttribute>((a) => a.Title,
                System.IO.Path.GetFileNameWithoutExtension(assembly.CodeBase));

            Version version = assembly.GetName().Version;
            if (version != null)
            {
                this.Version = version.ToString();
            }
            else
            {
                this.Version = "1.0.0.0";
            }
            // Each of these is null when the assembly lacks the attribute.
            this.Description = this.GetAttributeValue<AssemblyDescriptionAttribute>((a) => a.Description);
            this.Product = this.GetAttributeValue<AssemblyProductAttribute>((a) => a.Product);
            this.Copyright = this.GetAttributeValue<AssemblyCopyrightAttribute>((a) => a.Copyright);
            this.Company = this.GetAttributeValue<AssemblyCompanyAttribute>((a) => a.Company);
            this.WebIncludes = new List<string>();
            // Includes from every PluginWebIncludes attribute are appended in the order returned.
            // With none, the list stays empty rather than null.
            object[] attributes = assembly.GetCustomAttributes(typeof(Attributes.PluginWebIncludes), false);
            if (attributes.Length > 0)
            {
                foreach (Attributes.PluginWebIncludes attr in attributes)
                {
                    this.WebIncludes.AddRange(attr.Includes);
                }
            }
            // Holds the simple assembly name, separate from the private assembly field.
            this.Assembly = assembly.GetName().Name;
        }

        /// <summary>
        /// Matches by class name only, so an attribute named PluginAssemblyAttribute from any
        /// namespace counts. Always false after the parameterless constructor or deserialization,
        /// since the field is not serialised.
        /// </summary>
        public bool IsPlugin
        {
            get
            {
                if (assembly == null)
                {
                    return false;
                }
                object[] attributes = assembly.GetCustomAttributes(false);
                foreach (object item in attributes)
                {
                    if (item.GetType().Name.Equals("PluginAssemblyAttribute"))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the server path of plug-in.
        /// </summary>
        public string ServerPath { get; set; }

        /// <summary>
        /// Gets or sets the full file name of the plug-in.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the name of the assembly.
        /// </summary>
        public string Assembly { get; set; }

        /// <summary>
        /// Gets or sets the title of the assembly.
        /// </summary>
        public string ProductTitle { get; set; }

        /// <summary>
        /// Gets or sets the version of the plugin.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the description of the assembly.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the product of the assembly.
        /// </summary>
        public string Product { get; set; }

        /// <summary>
        /// Gets or sets the copyright from the assembly.
        /// </summary>
        public string Copyright { get; set; }

        /// <summary>
        /// Gets or sets the company for this plugin.
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// Gets or sets the web includes for the web server /web directory.
        /// </summary>
        public List<string> WebIncludes { get; set; }

        /// <summary>
        /// Gets or sets the time this plugin info was created.
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Gets a plugin assembly attribute value.
        /// </summary>
        /// <typeparam name="TAttr">Type of assembly attribute, for example AssemblyCopyrightAttribute.</typeparam>
        /// <param name="resolveFunc">Which property of this attribute to return.</param>
        /// <param name="defaultResult">Default result.</param>
        /// <returns>Value for given plugin attribute if specified, otherwise null (or default expression).</returns>
        protected string GetAttributeValue<TAttr>(Func<TAttr, string> resolveFunc, string defaultResult = null) where TAttr : Attribute
        {
            // Needs the assembly field set. When an attribute occurs several times, only the first
            // one returned is used.
            object[] attributes = this.assembly.GetCustomAttributes(typeof(TAttr), false);
            if (attributes.Length > 0)
            {
                return resolveFunc.Invoke((TAttr)attributes[0]);
            }
            else
            {
                return defaultResult;
            }
        }
    }
}
