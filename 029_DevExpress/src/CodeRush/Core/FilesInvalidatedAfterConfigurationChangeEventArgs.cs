/*
 * Declares a callback that receives the source files a configuration change invalidated, as an
 * enumerable.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core {
	#region FilesInvalidatedAfterConfigurationChangeEventHandler Event Arguments
	public delegate void FilesInvalidatedAfterConfigurationChangeEventHandler(IEnumerable<DevExpress.CodeRush.StructuralParser.SourceFile> files);
	#endregion
}
