/*
 * Pair of start and end keywords for collapsible regions, edited in the property grid through its
 * type converter. Both setters turn null into an empty string and trim whitespace, so "  #region "
 * is stored as "#region". Supported holds only when both keywords are non-empty.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core.Design;

namespace DevExpress.CodeRush.Core {
	[TypeConverter(typeof(RegionKeywordsConverter))]
	public class RegionKeywords {
		string _Start = string.Empty;
		string _End = string.Empty;

		[Category("Keywords"), Description("The keyword(s) that delimit the start of a collapsable region in this language.")]
		public string Start {
			get { return _Start; }
			set {
				if (value == null) value = string.Empty;
				value = value.Trim();
				if (_Start == value) return;
				_Start = value;
			}
		}
		[Category("Keywords"), Description("The keyword(s) that delimit the end of a collapsable region in this language.")]
		public string End {
			get { return _End; }
			set {
				if (value == null) value = string.Empty;
				value = value.Trim();
				if (_End == value) return;
				_End = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Supported {
			get { return (_Start != string.Empty && _End != string.Empty); }
		}
	}
}
