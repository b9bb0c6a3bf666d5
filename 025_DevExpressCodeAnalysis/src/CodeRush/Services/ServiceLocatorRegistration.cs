using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Naming;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Services {
	/// <summary>
	/// Registers the services that the engine's composition exports with the <see cref="ServiceLocator"/> when the
	/// engine starts, and takes them back when it stops.
	/// </summary>
	[Export(typeof(IService))]
	public class ServiceLocatorRegistration : Service {
		public override string Name => nameof(ServiceLocatorRegistration);
		[Import(AllowDefault = true)]
		public IDispatcherService DispatcherService { get; set; }
		[Import(AllowDefault = true)]
		public INameConventionService NameConventionService { get; set; }
		[Import(AllowDefault = true)]
		public IProjectOperationsService ProjectOperationsService { get; set; }
		[Import(AllowDefault = true)]
		public ITextDocumentServices TextDocumentServices { get; set; }
		[Import(AllowDefault = true)]
		public IControlsProviderService ControlsProviderService { get; set; }

		public override void InitializeService() {
			ServiceLocator.Register(DispatcherService);
			ServiceLocator.Register(NameConventionService);
			ServiceLocator.Register(ProjectOperationsService);
			ServiceLocator.Register(TextDocumentServices);
			ServiceLocator.Register(ControlsProviderService);
		}
		public override void FinalizeService() {
			ServiceLocator.Register<IDispatcherService>(null);
			ServiceLocator.Register<INameConventionService>(null);
			ServiceLocator.Register<IProjectOperationsService>(null);
			ServiceLocator.Register<ITextDocumentServices>(null);
			ServiceLocator.Register<IControlsProviderService>(null);
		}
	}
}
