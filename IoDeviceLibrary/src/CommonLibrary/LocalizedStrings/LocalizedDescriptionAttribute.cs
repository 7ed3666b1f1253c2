using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

namespace CommonLibrary.LocalizedStrings
{
    /// <summary>
    /// A Description taken from a resource: the key is looked up in the ResourceManager of the
    /// given resource class (a generated Resources class) in the current UI culture. A key the
    /// resources don't hold is given back as the description.
    /// </summary>
    [ComVisible(false)]
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string resourceKey;
        private readonly ResourceManager resourceManager;

        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            this.resourceKey = resourceKey;
            if (resourceType != null)
            {
                PropertyInfo property = resourceType.GetProperty("ResourceManager",
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (property != null)
                {
                    resourceManager = property.GetValue(null, null) as ResourceManager;
                }
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager(resourceType);
                }
            }
        }

        public override string Description
        {
            get
            {
                string description = null;
                try
                {
                    if (resourceManager != null)
                    {
                        description = resourceManager.GetString(resourceKey);
                    }
                }
                catch (MissingManifestResourceException)
                {
                    description = null;
                }
                return (string.IsNullOrEmpty(description) ? resourceKey : description);
            }
        }
    }
}
