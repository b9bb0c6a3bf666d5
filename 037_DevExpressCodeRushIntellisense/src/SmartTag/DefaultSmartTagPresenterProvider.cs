using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Foundation.Shortcuts;
using DevExpress.CodeRush.Foundation.SmartTag.UI;
using DevExpress.CodeRush.Intellisense.SmartTag.UI;

namespace DevExpress.CodeRush.Intellisense.SmartTag {
    /// <summary>
    /// Shows a session in the smart-tag menu: its presenter makes the menu once, hands the menu's view model the
    /// engine's services (measurements, key commands, mouse wheel, shortcuts, keys, the menu's dispatcher, default text
    /// properties) and the session, and gives the menu as the surface element.
    /// </summary>
    public class DefaultSmartTagPresenterProvider : ISmartTagPresenterProvider {
        [Import(AllowDefault = true)]
        public IUIMeasurements UIMeasurements { get; set; }
        [Import(AllowDefault = true)]
        public ISmartTagCommandFactory CommandFactory { get; set; }
        [Import(AllowDefault = true)]
        public IMouseEventsProvider MouseEventsProvider { get; set; }
        [Import(AllowDefault = true)]
        public IShortcutsServices ShortcutsServices { get; set; }
        [Import(AllowDefault = true)]
        public IKeyHandler KeyHandler { get; set; }

        public ISmartTagPresenter GetSmartTagPresenter(ISmartTagSession session) {
            return new SmartTagMenuPresenter(this, session);
        }

        class SmartTagMenuPresenter : ISmartTagPresenter {
            readonly DefaultSmartTagPresenterProvider provider;
            readonly ISmartTagSession session;
            SmartTagMenu menu;
            public SmartTagMenuPresenter(DefaultSmartTagPresenterProvider provider, ISmartTagSession session) {
                this.provider = provider;
                this.session = session;
            }
            public UIElement GetSurfaceElement(Visual visualElement) {
                if (menu != null) {
                    if (visualElement != null)
                        menu.ViewModel.VisualParent = visualElement;
                    return menu;
                }
                menu = new SmartTagMenu();
                SmartTagMenuViewModel viewModel = menu.ViewModel;
                viewModel.VisualParent = visualElement;
                viewModel.RegisterService(new MenuDispatcherService(menu.Dispatcher));
                viewModel.RegisterService(new DefaultPresenterPropertiesProvider());
                viewModel.RegisterService(provider.UIMeasurements);
                viewModel.RegisterService(provider.CommandFactory);
                viewModel.RegisterService(provider.MouseEventsProvider);
                viewModel.RegisterService(provider.ShortcutsServices);
                viewModel.RegisterService(provider.KeyHandler);
                viewModel.Session = session;
                return menu;
            }
        }

        /// <summary>Runs the menu's view models' deferred work on the menu's thread.</summary>
        class MenuDispatcherService : DevExpress.Mvvm.IDispatcherService {
            readonly Dispatcher dispatcher;
            public MenuDispatcherService(Dispatcher dispatcher) {
                this.dispatcher = dispatcher;
            }
            public void BeginInvoke(Action action) {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}
