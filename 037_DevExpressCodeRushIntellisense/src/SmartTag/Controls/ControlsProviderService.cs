/*
 * Builds a smart-tag menu control from a set of suggested actions. The MEF-imported composition
 * service provider is used, on first need, to create a `DefaultSmartTagPresenterProvider` and fill
 * its imports. `GetSmartTagControl` converts its loosely typed arguments and hands them to
 * `CreateMenu`. `CreateMenu` packs them into an `ActionSmartTagSession` and asks the presenter for
 * its surface element.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeAnalysis;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeAnalysis.Refactorings.Actions;
using DevExpress.CodeRush.Foundation;
using System.ComponentModel.Composition.Hosting;
using DevExpress.CodeRush.Intellisense.SmartTag;
using DevExpress.CodeRush.Intellisense;
using DevExpress.CodeRush.Intellisense.SmartTag.UI;
using DevExpress.CodeRush.Intellisense.SmartTag.Options;
using DevExpress.CodeRush.Platform.Options;
using System.Windows.Media;
using DevExpress.CodeRush.Intellisense.SmartTag.UI.FilterEdit;

namespace DevExpress.CodeRush.Intellisense.SmartTag.Controls {
    [Export(typeof(IControlsProviderService))]
    public class ControlsProviderService : IControlsProviderService {
        [Import]
        public ICompositionServiceProvider CompositionServiceProvider { get; set; }
        ISmartTagPresenterProvider provider;
        public ISmartTagPresenterProvider SmartTagPresenterProvider {
            get {
                // The provider is cached only once `CompositionServiceProvider` is set; until then
                // this getter returns null and tries again on the next read.
                if(provider != null)
                    return provider;
                if(CompositionServiceProvider != null) {
                    provider = new DefaultSmartTagPresenterProvider();
                    System.ComponentModel.Composition.ICompositionService compositionService = CompositionServiceProvider.GetCompositionService();
                    if(compositionService != null)
                        AttributedModelServices.SatisfyImportsOnce(compositionService, provider);
                }
                return provider;
            }
        }
        public IHasFilterText GetSmartTagControl(
            IEnumerable<object> suggestedActions,
            string filterText = null,
            object defaultSuggestedAction = null,
            params string[] headerTextLines) {
            // A null action list gives a null control, and no menu is built.
            if(suggestedActions == null)
                return null;
            // Any default action that is not this exact tuple type becomes null, so the menu gets
            // no default action.
            var tuple = defaultSuggestedAction as Tuple<ISuggestedAction, IDefaultRefactoringAction>;
            // The `as` casts can yield null: a sequence that is not of `ISuggestedAction` reaches
            // `CreateMenu` as null, and a surface element that is not a `SmartTagMenu` is returned
            // as null.
            return CreateMenu(
                suggestedActions as IEnumerable<ISuggestedAction>,
                filterText, tuple,
                null,
                headerTextLines) as SmartTagMenu;
        }

        public object CreateMenu(IEnumerable<ISuggestedAction> suggestedActions, string filterText,
            Tuple<ISuggestedAction, IDefaultRefactoringAction> tuple, Visual visualElement, params string[] headerTextLines) {
            // With no tuple, both the default suggested action and the default refactoring action
            // are null.
            var session = new ActionSmartTagSession(suggestedActions, filterText,
                tuple != null ? tuple.Item1 : null,
                tuple != null ? tuple.Item2 : null,
                headerTextLines);
            return SmartTagPresenterProvider.GetSmartTagPresenter(session).GetSurfaceElement(visualElement);
        }


    }
}
