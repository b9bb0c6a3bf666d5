/*
 * Contract between a package install dialog and its caller: package and project inputs, a result
 * setter, and closing and apply events.
 */
using System;

namespace DevExpress.CodeRush.VisualStudio.PackageInstallerUI {

	public interface IDialogContext {
        string PackageId { get; }
        string ProjectFilePath { get; }
		void SetResult(string packagePath, DevExpress.CodeRush.Services.IPackageInstallerProvider provider);
		event EventHandler DialogClosing;
		event EventHandler<ApplyEventArgs> Apply;
	}
}
