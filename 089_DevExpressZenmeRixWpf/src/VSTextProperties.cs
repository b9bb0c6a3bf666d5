/*
 * Supplies editor font and color settings for named classification types by reading the "text"
 * classification format map through Visual Studio services imported with MEF. Initialize has to
 * run first: it gets the component model from the application object and satisfies the imports,
 * and until then the service fields are null. Each result is wrapped in TextProperties, which
 * copies boldness and the solid brush colors into System.Drawing colors. Results are cached by
 * name until ResetTextPropertiesCache drops the cache.
 */
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Microsoft.VisualStudio.OLE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;

using ComponentModel = System.ComponentModel;
using Windows = System.Windows;
using DevExpress.CodeRush.Core;
using System.Drawing;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.ComponentModelHost;
using System.ComponentModel.Composition;
using DevExpress.ZenmeRix.TextClassification;


namespace DevExpress.ZenmeRix.Wpf {
    /// <summary>
    /// Copies values once at construction, so later changes to the run properties are not
    /// reflected. Both brushes must be SolidColorBrush, as GetTextProperties checks before
    /// constructing.
    /// </summary>
    class TextProperties : IFontAndColorSetting {
        Microsoft.VisualStudio.Text.Formatting.TextFormattingRunProperties textProperties;
        public TextProperties(Microsoft.VisualStudio.Text.Formatting.TextFormattingRunProperties textProperties) {
            this.textProperties = textProperties;
            IsBold = textProperties.Bold;
            var color = (textProperties.BackgroundBrush as SolidColorBrush).Color;
            // Copies the WPF color channel by channel, alpha included, into a GDI color.
            BackgroundColor =  System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            color = (textProperties.ForegroundBrush as SolidColorBrush).Color;
            ForegroundColor = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        public System.Drawing.Color BackgroundColor { get; private set; }
        public System.Drawing.Color ForegroundColor { get; private set; }
        public bool IsBold { get; private set; }
    }

    public class VSFontAndColorSettingsProvider : IFontAndColorSettingsProvider {
        [Import]
        internal IClassificationTypeRegistryService _ClassificationRegistryService;        

        [Import]
        internal IClassificationFormatMapService _ClassificationFormatService;

        /// <summary>
        /// Keyed by classification type name. It is created lazily on the first successful lookup
        /// and set back to null by ResetTextPropertiesCache.
        /// </summary>
        Dictionary<string, IFontAndColorSetting> textPropertiesCache;
        /// <summary>
        /// Returns silently on a null application object or a missing component model, leaving the
        /// imported fields unset.
        /// </summary>
        public void Initialize(object applicationObject) {
            if(applicationObject == null)
                return;
            var componentModel = GetComponentModel(applicationObject);
            if(componentModel == null)
                return;

            if(componentModel != null) //activates Import-ed members
                componentModel.DefaultCompositionService.SatisfyImportsOnce(this);

        }
        IComponentModel GetComponentModel(object applicationObject) {
            // The application object is cast to the OLE IServiceProvider and wrapped, and the
            // SComponentModel service is then requested as IComponentModel.
            var serviceProvider = new ServiceProvider(applicationObject as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            var result = serviceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
            return result;
        }
        /// <summary>
        /// Checks the cache first, then the format map. Returns null for an empty name, an unknown
        /// classification type or non-solid brushes, and null results are never cached, so those
        /// names are looked up again on every call.
        /// </summary>
        public IFontAndColorSetting GetTextProperties(string classificationTypeName) {
            if(String.IsNullOrEmpty(classificationTypeName))
                return null;
            if(textPropertiesCache != null && textPropertiesCache.ContainsKey(classificationTypeName))
                return textPropertiesCache[classificationTypeName];
            var classificationFormatMap = _ClassificationFormatService.GetClassificationFormatMap("text");
            var classificationType = _ClassificationRegistryService.GetClassificationType(classificationTypeName);
            if(classificationType == null)
                return null;
            Microsoft.VisualStudio.Text.Formatting.TextFormattingRunProperties properties = classificationFormatMap.GetTextProperties(classificationType);
            if(properties != null && properties.BackgroundBrush is SolidColorBrush && properties.ForegroundBrush is SolidColorBrush) {
                TextProperties result = new TextProperties(properties);
                if(textPropertiesCache == null)
                    textPropertiesCache = new Dictionary<string, IFontAndColorSetting>();
                textPropertiesCache[classificationTypeName] = result;
                return result;
            }

            return null;
        }
        /// <summary>
        /// The next lookups re-read the format map and rebuild the cache.
        /// </summary>
        public void ResetTextPropertiesCache() {
            textPropertiesCache = null;
        }
    }
}
