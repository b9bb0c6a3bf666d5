using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A file node that collects its #region directives under one root.</summary>
	public interface IRegions
	{
		RegionDirective RegionRootNode { get; }
		RegionDirectiveCollection Regions { get; }
	}

	/// <summary>A file node that collects its compiler directives under one root.</summary>
	public interface ICompilerDirectives
	{
		CompilerDirective CompilerDirectiveRootNode { get; }
		CompilerDirectiveCollection CompilerDirectives { get; }
	}

	/// <summary>A file node that collects its string literals.</summary>
	public interface ITextStrings
	{
		TextStringCollection TextStrings { get; }
	}

	public partial class SourceFile : IRegions, ICompilerDirectives, ITextStrings
	{
		/// <summary>Every region of the file, nested ones included, in the order they start.</summary>
		public RegionDirectiveCollection Regions
		{
			get
			{
				RegionDirectiveCollection result = new RegionDirectiveCollection();
				AddDescendants<RegionDirective>(RegionRootNode, result);
				return result;
			}
		}
		/// <summary>Every compiler directive of the file, nested ones included, in the order they start.</summary>
		public CompilerDirectiveCollection CompilerDirectives
		{
			get
			{
				CompilerDirectiveCollection result = new CompilerDirectiveCollection();
				AddDescendants<CompilerDirective>(CompilerDirectiveRootNode, result);
				return result;
			}
		}
		static void AddDescendants<T>(LanguageElement root, LanguageElementCollection result) where T : LanguageElement
		{
			if (root == null)
				return;
			foreach (object node in root.Nodes)
			{
				T element = node as T;
				if (element == null)
					continue;
				result.Add(element);
				AddDescendants<T>(element, result);
			}
		}
	}
}
