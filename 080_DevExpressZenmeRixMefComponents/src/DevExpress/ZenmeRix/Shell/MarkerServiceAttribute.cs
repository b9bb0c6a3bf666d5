/*
 * Registers a fixed service GUID under Services, pointing at the attributed package's GUID with a
 * display name, and removes that key on unregistration. ProvideTextMarkerAttribute writes the same
 * GUID as each marker's Service value.
 */
using System.Globalization;
using Microsoft.VisualStudio.Shell;

namespace DevExpress.ZenmeRix.Shell {
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    internal sealed class MarkerServiceAttribute : RegistrationAttribute {
        public MarkerServiceAttribute() { }

        string GetKeyPath() {
            return string.Format(CultureInfo.InvariantCulture, @"Services\{{{0}}}", "B3752AD7-A9A6-41ec-A9C2-CB0607BA1A49");
        }

        public override void Register(RegistrationContext context) {
            using(Key key = context.CreateKey(GetKeyPath())) {
                key.SetValue(null, context.ComponentType.GUID.ToString("B"));
                key.SetValue("Name", "CodeRush Marker Service");
            }
        }

        public override void Unregister(RegistrationContext context) {
            context.RemoveKey(GetKeyPath());
        }
    }
}
