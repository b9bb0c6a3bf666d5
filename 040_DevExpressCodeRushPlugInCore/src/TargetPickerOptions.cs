using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;

namespace DevExpress.CodeRush.PlugInCore {
	/// <summary>
	/// Settings for one target picker; full-block coordinates are on by default and no bounds limit
	/// the movement.
	/// </summary>
	public class TargetPickerOptions {
		bool _UseFullBlock;
		bool _AllowSeparateLines;
		bool _StartAfterMember;
		SourceRange _Bounds;

		public TargetPickerOptions()
		{
			_UseFullBlock = true;
			_StartAfterMember = false;
			_Bounds = SourceRange.Empty;
		}

		// Options
		/// <summary>
		/// Gets or sets whether target picker should use full block coordinates.
		/// </summary>
		[Description("Gets or sets whether target picker should use full block coordinates."), Browsable(true)]
		public bool UseFullBlock {
			get { return _UseFullBlock; }
			set { _UseFullBlock = value; }
		}
		/// <summary>
		/// Gets or sets whether target picker could move on separate lines.
		/// </summary>
		[Description("Gets or sets whether target picker could move on separate lines."), Browsable(true)]
		public bool AllowSeparateLines {
			get { return _AllowSeparateLines; }
			set { _AllowSeparateLines = value; }
		}

		// Properties
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool StartAfterMember {
			get { return _StartAfterMember; }
			set { _StartAfterMember = value; }
		}

		/// <summary>
		/// An empty range means no limit; otherwise moves that would leave it are refused.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceRange Bounds {
			get { return _Bounds; }
			set {
				if ( _Bounds == value )
					return;
				_Bounds = value;
			}
		}
	}
}
