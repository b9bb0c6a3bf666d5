using System;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.Engine {
	/// <summary>
	/// The engine the package starts (the composition exports it as ICodeRushEngine): its
	/// services, its startable parts and the package it runs for.
	/// </summary>
	public interface ICodeRushEngine {
		ICodeRushPackage Package { get; }
		void Start(ICodeRushPackage package);
		void Stop();
		Guid GetPackageGuid();
		Guid GetCommandGroupGuid();
		TService GetService<TService>() where TService : class, IService;
		IStartable GetStartable(Predicate<IStartable> predicate);
	}

	/// <summary>The IDE package that runs the engine: its id and its command group's id.</summary>
	public interface ICodeRushPackage {
		Guid GetPackageGuid();
		Guid GetCommandGroupGuid();
	}
}
