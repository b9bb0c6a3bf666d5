using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A directive block of a file: a #region with its #endregion, or an #if with its #elif/#else and
	/// #endif. The blocks are chained in the order they start (GoToNextFull); the file's root (SourceFile.FullDirectiveRootNode)
	/// starts the chain.
	/// </summary>
	public partial class FullDirective
	{
		public enum FullDirectiveType
		{
			Root,
			FullRegionDirective,
			FullIfDirective
		}

		FullDirective _Next;

		internal FullDirective(FullDirectiveType type, PreprocessorDirective first, PreprocessorDirective last)
		{
			FullType = type;
			FirstSimple = first;
			LastSimple = last;
		}

		public FullDirectiveType FullType { get; private set; }
		/// <summary>The directive that opens the block (#region, #if).</summary>
		public PreprocessorDirective FirstSimple { get; private set; }
		/// <summary>The directive that closes it (#endregion, #endif).</summary>
		public PreprocessorDirective LastSimple { get; private set; }
		public int StartLine { get { return FirstSimple == null ? 0 : FirstSimple.StartLine; } }
		public int EndLine { get { return LastSimple == null ? StartLine : LastSimple.EndLine; } }

		/// <summary>The next block of the file, in the order they start; null after the last.</summary>
		public FullDirective GoToNextFull()
		{
			return _Next;
		}

		/// <summary>
		/// Chains a file's blocks from its compiler directives and regions. A region the parser keeps as one element,
		/// from #region to #endregion, stands for both its ends.
		/// </summary>
		internal static FullDirective BuildRoot(IEnumerable<LanguageElement> directives, IEnumerable<LanguageElement> regionBlocks)
		{
			List<FullDirective> fulls = new List<FullDirective>();
			Stack<List<PreprocessorDirective>> ifs = new Stack<List<PreprocessorDirective>>();
			Stack<PreprocessorDirective> regions = new Stack<PreprocessorDirective>();
			foreach (LanguageElement element in directives)
			{
				PreprocessorDirective directive = element as PreprocessorDirective;
				if (directive is IfDirective)
					ifs.Push(new List<PreprocessorDirective> { directive });
				else if ((directive is ElifDirective || directive is ElseDirective) && ifs.Count > 0)
					ifs.Peek().Add(directive);
				else if (directive is EndIfDirective && ifs.Count > 0)
				{
					List<PreprocessorDirective> chain = ifs.Pop();
					chain.Add(directive);
					fulls.Add(new FullIfDirective(chain));
				}
				else if (directive is RegionDirective)
					regions.Push(directive);
				else if (directive is EndRegionDirective && regions.Count > 0)
					fulls.Add(new FullDirective(FullDirectiveType.FullRegionDirective, regions.Pop(), directive));
			}
			foreach (LanguageElement region in regionBlocks)
				fulls.Add(new FullDirective(FullDirectiveType.FullRegionDirective, (PreprocessorDirective)region, (PreprocessorDirective)region));
			fulls.Sort((a, b) => a.FirstSimple.Range.Start.CompareTo(b.FirstSimple.Range.Start));
			FullDirective root = new FullDirective(FullDirectiveType.Root, null, null);
			FullDirective last = root;
			foreach (FullDirective full in fulls)
			{
				last._Next = full;
				last = full;
			}
			return root;
		}
	}

	/// <summary>An #if block with its branches: the branch taken is the first whose condition holds, else the #else.</summary>
	public class FullIfDirective : FullDirective
	{
		readonly List<PreprocessorDirective> _Chain;

		internal FullIfDirective(List<PreprocessorDirective> chain)
			: base(FullDirectiveType.FullIfDirective, chain[0], chain[chain.Count - 1])
		{
			_Chain = chain;
		}

		int SatisfiedIndex
		{
			get
			{
				for (int i = 0; i < _Chain.Count - 1; i++)
				{
					PreprocessorDirective directive = _Chain[i];
					if (directive is IfDirective && ((IfDirective)directive).ExpressionValue
						|| directive is ElifDirective && ((ElifDirective)directive).ExpressionValue
						|| directive is ElseDirective)
						return i;
				}
				return -1;
			}
		}

		/// <summary>The directive of the branch taken; the #endif where none is.</summary>
		public PreprocessorDirective SimpleIsSatisfied
		{
			get
			{
				int index = SatisfiedIndex;
				return index < 0 ? LastSimple : _Chain[index];
			}
		}

		/// <summary>The directive after the branch taken (the next branch or the #endif); the #endif where none is taken.</summary>
		public PreprocessorDirective SimpleAfterSimpleIsSatisfied
		{
			get
			{
				int index = SatisfiedIndex;
				return index < 0 ? LastSimple : _Chain[index + 1];
			}
		}
	}
}
