/*
 * Supplies the code issue worker's environment from the running CodeRush host. Suppression tests,
 * cached issues, providers and the active solution come from CodeRush.Issues, CodeRush.Language
 * and CodeRush.Source, and most overrides forward a single call. The options passed in go straight
 * to the base class.
 */
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
	public class CodeIssueWorkerEnvironmentImpl : CodeIssueWorkerEnvironment
	{
		public CodeIssueWorkerEnvironmentImpl(ICodeIssueUIOptions options)
			: base(options)
		{
		}

		public override bool IsSuppressed(CodeIssueProvider provider, ISuppressionScope scope)
		{
			return CodeRush.Issues.IsSuppressed(provider, scope);
		}
		public override bool HasCachedCodeIssues(SourceFile fileNode)
		{
			return CodeRush.Issues.HasCachedCodeIssues(fileNode);
		}
		public override ISuppressionScope GetSuppressionScope(IElement element)
		{
			return CodeRush.Issues.GetSuppressionScope(element);
		}
		/// <summary>
		/// Finds the parser by file extension and returns true only when a parser exists and its
		/// language is not disabled.
		/// </summary>
		public override bool ParsingEnabled(ISourceFile file)
		{
			string ext			= Path.GetExtension(file.Name);
			ParserBase parser	= CodeRush.Language.GetParserFromFileExt(ext);
			return parser != null && !CodeRush.Language.IsLanguageDisabled(parser.Language);
		}

		/// <summary>
		/// Builds a new array on each call, keeping the providers' order and dropping those
		/// switched off in the provider list options.
		/// </summary>
		public override CodeIssueProvider[] GetEnabledProviders()
		{
			// Filter Disabled Code Issue Providers
			List<CodeIssueProvider> result = new List<CodeIssueProvider>();
			foreach (CodeIssueProvider provider in CodeRush.Issues.Providers)
				if (ProvidersListOptions.IsCodeIssueEnabled(provider.ProviderName))
					result.Add(provider);
			return result.ToArray();
		}

		public override SolutionElement GetSolutionInfo()
		{
			return CodeRush.Source.ActiveSolution;
		}
		public override IEnumerable<CodeIssue> GetCachedCodeIssues(SourceFile fileNode)
		{
			return CodeRush.Issues.IssuesCache.GetCachedCodeIssues(fileNode);
		}
	}
}
