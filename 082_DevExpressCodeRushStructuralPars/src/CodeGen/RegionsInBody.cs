using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// The #region and #endregion lines of a body (a file's, namespace's, type's or member's nodes). The
	/// regions live in the file's region tree, apart from the elements, so they are written around the
	/// body's elements as these are written: before an element the open regions that don't hold it are
	/// closed and those that do are opened; a region that holds none of the body's elements is written
	/// where it stood among them. Each region is written once (of elements moved apart, the first keeps
	/// it); an element with no range (a new one) stays in the open regions. A region removed from the
	/// tree is not written.
	/// </summary>
	internal class RegionsInBody
	{
		readonly CSharpCodeGen _CodeGen;
		readonly LanguageElement _Parent;
		readonly List<RegionDirective> _Regions = new List<RegionDirective>();
		readonly HashSet<RegionDirective> _Empty = new HashSet<RegionDirective>();
		readonly List<RegionDirective> _Open = new List<RegionDirective>();
		readonly HashSet<RegionDirective> _Written = new HashSet<RegionDirective>();
		RegionsInBody _Outer;
		bool _AnyElement;
		bool _MidLine;
		bool _AnyDirective;

		RegionsInBody(CSharpCodeGen codeGen, LanguageElement parent)
		{
			_CodeGen = codeGen;
			_Parent = parent;
		}

		public LanguageElement Parent { get { return _Parent; } }

		/// <summary>The regions of the parent's body, made current for the generator; null when it has none.</summary>
		public static RegionsInBody Begin(CodeGen codeGen, LanguageElement parent)
		{
			CSharpCodeGen generator = codeGen as CSharpCodeGen;
			if (generator == null || parent == null)
				return null;
			SourceFile file = parent as SourceFile ?? parent.FileNode;
			if (file == null || file.RegionRootNode == null)
				return null;
			RegionsInBody result = new RegionsInBody(generator, parent);
			result.Collect(file.RegionRootNode);
			if (result._Regions.Count == 0)
				return null;
			result._Outer = generator.Regions;
			generator.Regions = result;
			return result;
		}

		void Collect(LanguageElement regions)
		{
			foreach (object node in regions.Nodes)
			{
				RegionDirective region = node as RegionDirective;
				if (region == null)
					continue;
				if (!region.Range.IsEmpty && InBody(region.Range))
				{
					_Regions.Add(region);
					if (!HoldsAnElement(region.Range))
						_Empty.Add(region);
				}
				Collect(region);
			}
		}
		/// <summary>Inside the parent and in none of its nodes.</summary>
		bool InBody(SourceRange range)
		{
			if (!(_Parent is SourceFile) && !_Parent.Range.Contains(range))
				return false;
			foreach (object node in _Parent.Nodes)
			{
				LanguageElement element = node as LanguageElement;
				if (element != null && !element.Range.IsEmpty && element.Range.Contains(range))
					return false;
			}
			return true;
		}
		bool HoldsAnElement(SourceRange range)
		{
			foreach (object node in _Parent.Nodes)
			{
				LanguageElement element = node as LanguageElement;
				if (element != null && !element.Range.IsEmpty && range.Contains(element.Range))
					return true;
			}
			return false;
		}

		/// <summary>Before a node of the body is written, at the start of its line.</summary>
		public void Before(LanguageElement element)
		{
			_AnyElement = true;
			_MidLine = false;
			if (element.Range.IsEmpty)
				return;
			List<RegionDirective> chain = new List<RegionDirective>();
			foreach (RegionDirective region in _Regions)
				if (!_Empty.Contains(region) && region.Range.Contains(element.Range) && (_Open.Contains(region) || !_Written.Contains(region)))
					chain.Add(region);
			MoveTo(chain, element.Range.Start, false);
			if (_MidLine)
				_CodeGen.Code.WriteLine();
		}

		/// <summary>After the body's last node: the regions still open are closed and those left are written.</summary>
		public void End()
		{
			_CodeGen.Regions = _Outer;
			_MidLine = _AnyElement;
			MoveTo(new List<RegionDirective>(), SourcePoint.Empty, true);
			if (_AnyDirective && !_AnyElement && _Parent.NodeCount == 0 && !(_Parent is SourceFile))
				_CodeGen.Code.WriteLine();
		}

		void MoveTo(List<RegionDirective> chain, SourcePoint position, bool atEnd)
		{
			while (true)
			{
				WriteEmptyRegions(position, atEnd);
				if (IsOpenPrefixOf(chain))
					break;
				Close();
			}
			for (int i = _Open.Count; i < chain.Count; i++)
				Open(chain[i]);
		}
		bool IsOpenPrefixOf(List<RegionDirective> chain)
		{
			if (_Open.Count > chain.Count)
				return false;
			for (int i = 0; i < _Open.Count; i++)
				if (_Open[i] != chain[i])
					return false;
			return true;
		}

		/// <summary>The regions holding no element that end before the position, each in the region it stood in.</summary>
		void WriteEmptyRegions(SourcePoint position, bool atEnd)
		{
			foreach (RegionDirective region in _Regions)
				if (_Empty.Contains(region) && !_Written.Contains(region) && (atEnd || region.Range.End <= position) && StandsInOpen(region))
					WriteWhole(region);
		}
		bool StandsInOpen(RegionDirective region)
		{
			RegionDirective parent = region.Parent as RegionDirective;
			if (parent == null || !_Regions.Contains(parent))
				return _Open.Count == 0;
			if (_Open.Contains(parent))
				return _Open[_Open.Count - 1] == parent;
			return _Written.Contains(parent);
		}
		void WriteWhole(RegionDirective region)
		{
			Open(region);
			foreach (object node in region.Nodes)
			{
				RegionDirective nested = node as RegionDirective;
				if (nested != null && !_Written.Contains(nested))
					WriteWhole(nested);
			}
			Close();
		}

		void Open(RegionDirective region)
		{
			WriteLine(string.IsNullOrEmpty(region.Name) ? "#region" : "#region " + region.Name);
			_Open.Add(region);
			_Written.Add(region);
		}
		void Close()
		{
			WriteLine("#endregion");
			_Open.RemoveAt(_Open.Count - 1);
		}
		void WriteLine(string text)
		{
			if (_MidLine)
				_CodeGen.Code.WriteLine();
			_CodeGen.Code.Write(text);
			_MidLine = true;
			_AnyDirective = true;
		}
	}
}
