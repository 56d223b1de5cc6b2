// Stand-in for the front (point-of-sale) program's API, which no package registry serves: the
// types the plug-in names, with the members it calls.

using System;

namespace Resto.Front.Api.Attributes
{
    /// <summary>
    /// The licence module a plug-in needs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}
