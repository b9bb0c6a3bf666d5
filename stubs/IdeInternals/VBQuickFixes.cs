// Stand-in for the IDE's Visual Basic language service (its quick-fix interfaces, the service and its
// source files), which no registry serves: the types the VB quick-fix aggregators of 057 and 058 name,
// with the members they use. This IDE stand-in runs no VB language service, so asking for it throws.
using System;

namespace Microsoft.VisualBasic.QuickFixes
{
	/// <summary>The language service's source of quick fixes for an error span of a file.</summary>
	public interface IQuickFixAggregator
	{
		object[] GetFixes(IntPtr fileHandle, int startLine, int startColumn, int endLine, int endColumn, int errorId);
	}

	/// <summary>One quick fix the language service offers.</summary>
	public interface IQuickFixInfo
	{
		string DisplayName { get; }
		void Apply();
	}

	/// <summary>A quick fix that is applied through a hook, with or without message boxes.</summary>
	public interface IQuickFixInfoApplyHook
	{
		void ApplyHook();
		bool ShowMessageBoxes { get; set; }
	}
}

namespace Microsoft.VisualBasic
{
	/// <summary>Marks a quick fix whose UI the language service's tests turn off.</summary>
	public interface INeedUIDisabledForTestHook
	{
	}

	/// <summary>The VB language service of the running IDE.</summary>
	public class LanguageService
	{
		LanguageService() { }

		public static LanguageService Instance
		{
			get { throw new InvalidOperationException("The IDE stand-in runs no VB language service."); }
		}

		public object Host { get { return null; } }
	}

	/// <summary>A file of the VB language service, found by its handle.</summary>
	public class SourceFile
	{
		public SourceFile(object host, IntPtr fileHandle)
		{
			throw new InvalidOperationException("The IDE stand-in runs no VB language service.");
		}

		public string FileName { get { return null; } }
	}
}
