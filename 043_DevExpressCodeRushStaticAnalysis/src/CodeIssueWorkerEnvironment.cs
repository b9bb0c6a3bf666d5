/*
 * Defines the abstract environment that supplies cache, provider, suppression and solution lookups
 * to the workers, together with the static filter deciding which files may be checked. CanCheck
 * first maps the file to its proxy. CanCheckCodeIssues then requires a SourceFile in a non-misc
 * project with a known language, allowing XAML only by option and other languages only from
 * SupportedLanguages. After that come the option masks, the per-project skip, the designer and
 * generated rejections, and finally the Compile build-action rule, which applies only to files
 * that CanCheckBuildAction selects. The instance overloads bind the stored options, and the
 * TextDocument overload first resolves the document through the solution.
 */
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using System.Linq;

namespace DevExpress.CodeRush.StaticAnalysisTools
{
	#region CodeIssueWorkerEnvironment
	//============================================================================================================
	public abstract class CodeIssueWorkerEnvironment
	{
        public static ParserLanguageID[] SupportedLanguages { get; private set; }
        static CodeIssueWorkerEnvironment()
        {
            // XAML is in the list, but CanCheckCodeIssues decides XAML by the CheckXAMLFiles
            // option before this list is consulted.
            SupportedLanguages = new ParserLanguageID[] { ParserLanguageID.CSharp, ParserLanguageID.VisualBasic, ParserLanguageID.HTML, ParserLanguageID.XAML };
        }
		private ICodeIssueUIOptions _Options;
		public CodeIssueWorkerEnvironment(ICodeIssueUIOptions options)
		{
			_Options = options;
		}
		public ICodeIssueUIOptions Options
		{
			get { return _Options; }
		}
		/// <summary>
		/// HasCachedCodeIssues decides which files a non-forced solution check skips, and
		/// GetSolutionInfo supplies that file list and resolves TextDocuments.
		/// </summary>
		public abstract bool IsSuppressed(CodeIssueProvider provider, ISuppressionScope scope);
		public abstract bool HasCachedCodeIssues(SourceFile fileNode);
		public abstract CodeIssueProvider[] GetEnabledProviders();
		public abstract SolutionElement GetSolutionInfo();
		public abstract ISuppressionScope GetSuppressionScope(IElement element);
		public abstract IEnumerable<CodeIssue> GetCachedCodeIssues(SourceFile fileNode);

		private static bool HasCompileBuildAction(SourceFile fileNode)
		{
			if (fileNode == null)
				return false;
			if(fileNode.LoadBuildAction == SourceFileBuildAction.Compile)
				return true;
			return false;
		}

		private static bool IsAspxPage(SourceFile fileNode)
		{
			return fileNode != null && fileNode.IsAspFile;
		}

		private static bool IsJavaScriptFile(SourceFile document)
		{
			if (document == null)
				return false;
			return string.Compare(System.IO.Path.GetExtension(document.Name), ".js", true) == 0;
		}

		private static bool IsAspxFile(SourceFile document)
		{
			if (document == null)
				return false;
			return string.Compare(System.IO.Path.GetExtension(document.Name), ".aspx", true) == 0;
		}

        private static bool IsXamlFile(SourceFile fileNode)
        {
            if (fileNode == null)
                return false;
            return string.Compare(Path.GetExtension(fileNode.Name), ".xaml", true) == 0;
        }

		/// <summary>
		/// Matches names containing ".aspx.", such as "Default.aspx.cs".
		/// </summary>
		private static bool IsAspxCodeBehind(SourceFile fileNode)
		{
			if (fileNode == null)
				return false;
			string fileName = fileNode.Name;
			return fileName != null && fileName.Contains(".aspx.");
		}

		/// <summary>
		/// Decides whether the Compile build-action requirement applies to a file. It returns false
		/// for null files, files without a ProjectElement, web-site projects, and ASP, .js, .aspx,
		/// code-behind and .xaml files, so those are never rejected for their build action.
		/// </summary>
		private static bool CanCheckBuildAction(SourceFile fileNode)
		{
			if (fileNode == null)
				return false;
			ProjectElement project = fileNode.Project as ProjectElement;
			if (project == null)
				return false;
			if (project.IsWebSite)
				return false;
            return !IsAspxPage(fileNode) && !IsJavaScriptFile(fileNode) && !IsAspxFile(fileNode) && !IsAspxCodeBehind(fileNode) && !IsXamlFile(fileNode);
		}

		public bool CanCheck(SourceFile fileNode)
		{
			return CanCheck(_Options, fileNode);
		}
		public bool CanCheckCodeIssues(ISourceFile file)
		{
			return CanCheckCodeIssues(_Options, file);
		}
		/// <summary>
		/// This is a virtual default that allows parsing for every file. Nothing shown here calls
		/// it.
		/// </summary>
		public virtual bool ParsingEnabled(ISourceFile file)
		{
			return true;
		}
		public bool CanCheck(TextDocument document)
		{
			SolutionElement solution = GetSolutionInfo();
			return CanCheck(_Options, solution, document);
		}

		/// <summary>
		/// The type test also rejects null. Misc or missing projects and unknown extensions return
		/// false. ".xaml" returns CheckXAMLFiles, and any other language must be in
		/// SupportedLanguages. For example, ".cs" maps to CSharp, which is listed, so it returns
		/// true.
		/// </summary>
		public static bool CanCheckCodeIssues(ICodeIssueUIOptions options, ISourceFile file)
		{
			if (file is SourceFile == false)
				return false;
			IProjectElement project = file.Project;
			if (project == null || project.IsMiscProject)
			{
				if (project == null)
					CodeIssuesDiskLog.SendLine("project == null");
				if (project != null && project.IsMiscProject)
					CodeIssuesDiskLog.SendLine("project.IsMiscProject return true");
				return false;
			}
			ParserLanguageID languageID = ParserLanguage.FromFileExtension(Path.GetExtension(file.Name));
			if(languageID == ParserLanguageID.Unknown)
			{
				CodeIssuesDiskLog.SendLine("languageID is null");
				return false;
			}
			if (languageID == ParserLanguageID.XAML)
			{
				CodeIssuesDiskLog.SendLine("IsXAMLLanguage returned true");
				CodeIssuesDiskLog.SendLine("Options.CheckXAMLFiles: {0}", options.CheckXAMLFiles);
				return options.CheckXAMLFiles;
			}
			return SupportedLanguages.Contains(languageID);
		}

		public static bool CanCheck(ICodeIssueUIOptions options, SourceFile fileNode)
		{
			if (fileNode == null)
				return false;
			// All later checks run on the proxy returned by GetSourceFileProxy, not on the node
			// that was passed in.
			if (fileNode != null)
				fileNode = fileNode.GetSourceFileProxy();
			if (CanCheckCodeIssues(options, fileNode) == false)
			{
				CodeIssuesDiskLog.SendLine("Issues.CanCheckCodeIssues returned false");
				return false;
			}
			if (options.SkipFileByMask(fileNode.Name))
			{
				CodeIssuesDiskLog.SendLine(string.Format("{0} - file check skipped by mask", fileNode.Name));
				return false;
			}
			ProjectElement project = fileNode.Project as ProjectElement;
			if(project != null && options.SkipFileCheck(fileNode.Name, project.FullName))
			{
				CodeIssuesDiskLog.SendLine(string.Format("{0} - file check skipped", fileNode.Name));
				return false;
			}
			// Designer files are rejected only when CheckDesignerGeneratedFiles is off. Files
			// marked IsGenerated are rejected regardless of options.
			if (!options.CheckDesignerGeneratedFiles && SourceModelUtils.IsDesignerFile(fileNode))
			{
				CodeIssuesDiskLog.SendLine("IsDesignerFile returned false");
				CodeIssuesDiskLog.SendLine("CheckDesignerGeneratedFiles: {0}", options.CheckDesignerGeneratedFiles);
				return false;
			}
			if (fileNode.IsGenerated)
			{
				CodeIssuesDiskLog.SendLine("IsGenerated returned {0}", fileNode.IsGenerated);
				return false;
			}
			// For example, a .cs file in a class-library project whose build action is not Compile
			// is rejected. A .xaml file skips this test.
			if(CanCheckBuildAction(fileNode))
			{
				CodeIssuesDiskLog.SendLine("CanCheckBuildAction");
				if (!HasCompileBuildAction(fileNode))
				{
					CodeIssuesDiskLog.SendLine("!HasCompileBuildAction");
					CodeIssuesDiskLog.SendLine("LoadBuildAction: {0}", fileNode.LoadBuildAction);
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// When the solution or the document is null, or the document's path is not found, fileNode
		/// stays null and the result is false.
		/// </summary>
		public static bool CanCheck(ICodeIssueUIOptions options, SolutionElement solution, TextDocument document)
		{
			SourceFile fileNode = null;
			if(document != null && solution != null)
				fileNode = solution.FindSourceFile(document.FullName);
			return CanCheck(options, fileNode);
		}
	}
	//============================================================================================================
	#endregion
}
