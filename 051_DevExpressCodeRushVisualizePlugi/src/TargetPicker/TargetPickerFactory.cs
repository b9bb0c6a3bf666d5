/*
 * Exported through MEF as the target picker factory. It builds the language-specific parts of a
 * picker session: a language helper, a location provider and a solution change manager. Language
 * is matched by exact string, "C#" or "Visual Basic". Any other value, including a different
 * casing, makes both language-based methods return null, so callers have to check their result.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeAnalysis.TargetPicker;
using DevExpress.CodeAnalysis.VisualBasic;
using DevExpress.CodeRush.VisualizePlugins.TargetPicker.CSharp;
using DevExpress.CodeRush.VisualizePlugins.TargetPicker.VisualBasic;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker {
    [Export(typeof(ITargetPickerFactory))]
    public class TargetPickerFactory : ITargetPickerFactory {
        public ITargetPickerLanguageHelper CreateLanguageHelper(string language) {
            // A new position-info provider is made on every call, even when the language is
            // unmatched and null is returned.
            var positionInfoProvider = new InsertionPositionInfoProvider();
            if(language == "C#")
                return new CSTargetPickerLanguageHelper(positionInfoProvider);
            if(language == "Visual Basic")
                return new VBTargetPickerLanguageHelper(positionInfoProvider);
            return null;
        }
        public ITargetPickerLocationProvider CreateLocationProvider(TargetPickerInfo info, ITargetPickerLanguageHelper languageHelper, bool canMoveBelow) {
            // The location provider does not depend on the language. The helper passed in decides
            // which nodes and trivia yield locations.
            return new TargetPickerLocationProvider(info, languageHelper, canMoveBelow);
        }
        public ITargetPickerSolutionChangeManager CreateChangeManager(string language) {
            if(language == "C#")
                return new TargetPickerSolutionChangeManager(new CSharpChangeCreator());
            if(language == "Visual Basic")
                return new TargetPickerSolutionChangeManager(new VisualBasicChangeCreator());
            return null;
        }
    }
}
