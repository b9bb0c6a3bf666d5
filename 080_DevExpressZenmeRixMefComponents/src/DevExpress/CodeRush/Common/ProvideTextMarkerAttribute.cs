/*
 * Registers an external text marker type when the attributed package is registered, and removes it
 * again on unregistration. The key is named after the marker GUID in braces. The marker name is
 * written both as the default value and as DisplayName, next to the package GUID and a fixed
 * service GUID.
 */
using System.Globalization;
using Microsoft.VisualStudio.Shell;

namespace DevExpress.CodeRush.Common {
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    sealed class ProvideTextMarkerAttribute : RegistrationAttribute {
        string markerGuid;
        string name;

        public ProvideTextMarkerAttribute(string name, string markerGuid) {
            this.markerGuid = markerGuid;
            this.name = name;
        }

        string GetKeyPath() {
            // Doubled braces in the format string become literal braces, so a GUID "abc" gives
            // "Text Editor\External Markers\{abc}".
            return string.Format(CultureInfo.InvariantCulture, "Text Editor\\External Markers\\{{{0}}}", this.markerGuid);
        }

        public override void Register(RegistrationContext context) {
            using(Key key = context.CreateKey(GetKeyPath())) {
                key.SetValue(null, this.name);
                key.SetValue("DisplayName", this.name);
                // The "B" format puts braces around the GUID, which matches the braced form
                // written for Service below.
                key.SetValue("Package", context.ComponentType.GUID.ToString("B"));
                key.SetValue("Service", string.Format("{{{0}}}", "B3752AD7-A9A6-41ec-A9C2-CB0607BA1A49"));
            }
        }

        public override void Unregister(RegistrationContext context) {
            context.RemoveKey(GetKeyPath());
        }
    }
}
