/*
 * Records the package's folder, optionally extended by SubPath, under a BindingPaths key named
 * after the package GUID, and deletes that key on unregistration. Both methods throw
 * ArgumentNullException when the context is null.
 */
using System;
using System.Text;
using Microsoft.VisualStudio.Shell;

namespace DevExpress.ZenmeRix.Shell {
    /// <summary>
    /// Registers the package so that Visual Studio will look in that package for assemblies that do not exist.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ProvideBindingPathAttribute : RegistrationAttribute {
        /// <summary>
        /// Several instances of this attribute write separate values into the same key, one for
        /// each SubPath.
        /// </summary>
        public string SubPath { get; set; }

        private static string GetPathToKey(RegistrationContext context) {
            // Register and Unregister both build the key name here, as an upper-case braced GUID,
            // so they always address the same key.
            return @"BindingPaths\" + context.ComponentType.GUID.ToString("B").ToUpperInvariant();
        }

        public override void Register(RegistrationContext context) {
            if (context == null)
                throw new ArgumentNullException("context");

            using (Key childKey = context.CreateKey(GetPathToKey(context))) {

                StringBuilder componentPath = new StringBuilder(context.ComponentPath);
                // SubPath is joined with a backslash, so "C:\Pkg" with "Bin" becomes "C:\Pkg\Bin".
                if (!String.IsNullOrEmpty(SubPath)) {
                    componentPath.Append("\\");
                    componentPath.Append(SubPath);
                }
                // The path is stored as the value name and the value data is an empty string.
                childKey.SetValue(componentPath.ToString(), String.Empty);
            }
        }

        public override void Unregister(RegistrationContext context) {
            if (context == null)
                throw new ArgumentNullException("context");
            // This removes the whole key, including the paths written by every instance of the
            // attribute.
            context.RemoveKey(GetPathToKey(context));
        }
    }
}
