/*
 * Holds what is known about one extraction of a XAML attribute into a resource: its key, the
 * attribute, and a set of extra source ranges. LinkedKey passes Key through the MultiLink text
 * command, and StaticLinkedKey wraps that result in "{StaticResource …}" markup. Replace-all is
 * offered only when DoubleRanges holds at least one range.
 */
using System;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix;

namespace Refactor_ExtractionsXAML {
	class ExtractToResourceTarget {
		public ExtractToResourceTarget() {
			_DoubleRanges = new SourceRangeCollection();
		}
		private string _Key;
		public string Key {
			get { return _Key; }
			set { _Key = value; }
		}
		public string LinkedKey {
			get { return DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(Key); }
		}
		public string StaticLinkedKey {
			get { return "{StaticResource " + LinkedKey + "}"; }
		}
		private HtmlAttribute _Attribute;
		public HtmlAttribute Attribute {
			get { return _Attribute; }
			set { _Attribute = value; }
		}
		private SourceRangeCollection _DoubleRanges;
		public SourceRangeCollection DoubleRanges {
			get { return _DoubleRanges; }
		}
		public bool IsReplaceAllAvailable {
			get { return DoubleRanges.Count > 0; }
		}
		private ITypeElement _AttributeResolvedType;
		public ITypeElement AttributeResolvedType {
			get { 
				// The type lookup runs on the first read and its result is kept, so Attribute must
				// already be set by then.
				if(_AttributeResolvedType == null) 
					_AttributeResolvedType = XamlHelper.GetTypeForAttribute(_Attribute);
				return _AttributeResolvedType; 
			}
		}
	}
}
