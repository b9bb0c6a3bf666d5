/*
 * Holds a grid view's print settings as sixteen boolean flags plus an integer limit for merged
 * cell height, each exposed as a serializable property with a declared default. Every setter
 * returns early when the new value equals the current one. Otherwise it stores the value and calls
 * OnChanged with the property name and the old and new values. Assign copies all of these settings
 * from another instance in one pass, between BeginUpdate and EndUpdate, writing the fields
 * directly so no setter and no OnChanged call runs for them.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Controls;
using DevExpress.ZenmeRix.Controls.XtraGrid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid {
	/// <summary>
	/// Inherits from ViewPrintOptionsBase, so Assign first lets the base class copy its own options
	/// before copying the ones declared here.
	/// </summary>
	public class GridOptionsPrint : ViewPrintOptionsBase {
		/// <summary>
		/// Each field backs the property of the same name and is only written by that property's
		/// setter, the constructor or Assign.
		/// </summary>
		bool autoWidth, expandAllDetails, expandAllGroups, printDetails, printFilterInfo, printFooter, printGroupFooter,
		printHeader, printHorzLines, printPreview, printVertLines, usePrintStyles, enableAppearanceEvenRow, enableAppearanceOddRow, splitCellPreviewAcrossPages, printSelectedRowsOnly;
		/// <summary>
		/// Initialised here rather than in the constructor; the 600 must stay equal to the
		/// DefaultValue(600) on MaxMergedCellHeight.
		/// </summary>
		int maxMergedCellHeight = 600;
		/// <summary>
		/// Each value set here must equal the DefaultValue attribute on the matching property,
		/// because designers and property grids compare against that attribute to decide whether a
		/// value counts as changed and what a reset restores.
		/// </summary>
		public GridOptionsPrint() {
			this.printSelectedRowsOnly = false;
			this.enableAppearanceEvenRow = false;
			this.enableAppearanceOddRow = false;
			this.autoWidth = true;
			this.expandAllDetails = false;
			this.expandAllGroups = true;
			this.printDetails = false;
			this.printFilterInfo = false;
			this.printFooter = true;
			this.printGroupFooter = true;
			this.printHeader = true;
			this.printHorzLines = true;
			this.printPreview = false;
			this.printVertLines = true;
			this.usePrintStyles = true;
			this.splitCellPreviewAcrossPages = false;
		}
		[DefaultValue(600), XtraSerializableProperty]
		public virtual int MaxMergedCellHeight {
			get { return maxMergedCellHeight; }
			// No range check is made, so zero, negative or very large values are stored and
			// reported as given.
			set {
				// The comparison reads through the virtual getter, so an override of the getter
				// decides whether the assignment counts as a change.
				if(MaxMergedCellHeight == value) return;
				// The old value is taken from the field here, while most boolean setters below
				// read it through the property, which can differ when a subclass overrides the
				// getter.
				int prevValue = maxMergedCellHeight;
				maxMergedCellHeight = value;
				// The name string is a literal copy of the property name, so renaming the property
				// means updating this argument as well.
				OnChanged(new BaseOptionChangedEventArgs("MaxMergedCellHeight", prevValue, MaxMergedCellHeight));
			}
		}
		[DefaultValue(false), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,SplitCellPreviewAcrossPages")]
		public virtual bool SplitCellPreviewAcrossPages {
			get { return splitCellPreviewAcrossPages; }
			set {
				// For example, assigning false while the value is already false returns here and
				// raises no OnChanged call.
				if(SplitCellPreviewAcrossPages == value) return;
				bool prevValue = splitCellPreviewAcrossPages;
				splitCellPreviewAcrossPages = value;
				// The new value is read back through the getter, so listeners see whatever an
				// overriding getter returns.
				OnChanged(new BaseOptionChangedEventArgs("SplitCellPreviewAcrossPages", prevValue, SplitCellPreviewAcrossPages));
			}
		}
		[DefaultValue(false), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,EnableAppearanceOddRow")]
		public virtual bool EnableAppearanceOddRow {
			get { return enableAppearanceOddRow; }
			set {
				if(EnableAppearanceOddRow == value) return;
				// EnableAppearanceOddRow and EnableAppearanceEvenRow are independent flags;
				// setting one never touches the other.
				bool prevValue = this.EnableAppearanceOddRow;
				this.enableAppearanceOddRow = value;
				OnChanged(new BaseOptionChangedEventArgs("EnableAppearanceOddRow", prevValue, this.EnableAppearanceOddRow));
			}
		}
		[DefaultValue(false), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,EnableAppearanceEvenRow")]
		public virtual bool EnableAppearanceEvenRow {
			get { return enableAppearanceEvenRow; }
			set {
				if(EnableAppearanceEvenRow == value) return;
				bool prevValue = this.EnableAppearanceEvenRow;
				this.enableAppearanceEvenRow = value;
				OnChanged(new BaseOptionChangedEventArgs("EnableAppearanceEvenRow", prevValue, this.EnableAppearanceEvenRow));
			}
		}
		[DefaultValue(true), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,AutoWidth")]
		public virtual bool AutoWidth {
			get { return autoWidth; }
			set {
				// AutoWidth defaults to true, so the first assignment of true on a new instance
				// returns here without calling OnChanged.
				if(AutoWidth == value) return;
				bool prevValue = this.AutoWidth;
				this.autoWidth = value;
				OnChanged(new BaseOptionChangedEventArgs("AutoWidth", prevValue, this.AutoWidth));
			}
		}
		[DefaultValue(false), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,ExpandAllDetails")]
		public virtual bool ExpandAllDetails {
			get { return expandAllDetails; }
			set {
				if(ExpandAllDetails == value) return;
				bool prevValue = this.ExpandAllDetails;
				this.expandAllDetails = value;
				OnChanged(new BaseOptionChangedEventArgs("ExpandAllDetails", prevValue, this.ExpandAllDetails));
			}
		}
		[DefaultValue(true), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,ExpandAllGroups")]
		public virtual bool ExpandAllGroups {
			get { return expandAllGroups; }
			set {
				// ExpandAllGroups defaults to true, while ExpandAllDetails above defaults to
				// false.
				if(ExpandAllGroups == value) return;
				bool prevValue = this.ExpandAllGroups;
				this.expandAllGroups = value;
				OnChanged(new BaseOptionChangedEventArgs("ExpandAllGroups", prevValue, this.ExpandAllGroups));
			}
		}
		[DefaultValue(false), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,PrintDetails")]
		public virtual bool PrintDetails {
			get { return printDetails; }
			set {
				// Same early-return pattern: only a real change from false to true or back reaches
				// OnChanged.
				if(PrintDetails == value) return;
				bool prevValue = this.PrintDetails;
				this.printDetails = value;
				OnChanged(new BaseOptionChangedEventArgs("PrintDetails", prevValue, this.PrintDetails));
			}
		}
		[DefaultValue(false), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,PrintFilterInfo")]
		public virtual bool PrintFilterInfo {
			get { return printFilterInfo; }
			set {
				if(PrintFilterInfo == value) return;
				bool prevValue = this.PrintFilterInfo;
				this.printFilterInfo = value;
				OnChanged(new BaseOptionChangedEventArgs("PrintFilterInfo", prevValue, this.PrintFilterInfo));
			}
		}
		[DefaultValue(true), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,PrintFooter")]
		public virtual bool PrintFooter {
			get { return printFooter; }
			set {
				// PrintFooter and PrintGroupFooter are stored separately; turning one off leaves
				// the other as it was.
				if(PrintFooter == value) return;
				bool prevValue = this.PrintFooter;
				this.printFooter = value;
				OnChanged(new BaseOptionChangedEventArgs("PrintFooter", prevValue, this.PrintFooter));
			}
		}
		[DefaultValue(true), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,PrintGroupFooter")]
		public virtual bool PrintGroupFooter {
			get { return printGroupFooter; }
			set {
				if(PrintGroupFooter == value) return;
				bool prevValue = this.PrintGroupFooter;
				this.printGroupFooter = value;
				OnChanged(new BaseOptionChangedEventArgs("PrintGroupFooter", prevValue, this.PrintGroupFooter));
			}
		}
		[DefaultValue(true), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,PrintHeader")]
		public virtual bool PrintHeader {
			get { return printHeader; }
			set {
				if(PrintHeader == value) return;
				bool prevValue = this.PrintHeader;
				this.printHeader = value;
				OnChanged(new BaseOptionChangedEventArgs("PrintHeader", prevValue, this.PrintHeader));
			}
		}
		[DefaultValue(true), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,PrintHorzLines")]
		public virtual bool PrintHorzLines {
			get { return printHorzLines; }
			set {
				// PrintHorzLines and PrintVertLines are separate flags and are never derived from
				// each other.
				if(PrintHorzLines == value) return;
				bool prevValue = this.PrintHorzLines;
				this.printHorzLines = value;
				OnChanged(new BaseOptionChangedEventArgs("PrintHorzLines", prevValue, this.PrintHorzLines));
			}
		}
		[DefaultValue(false), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,PrintPreview")]
		public virtual bool PrintPreview {
			get { return printPreview; }
			set {
				if(PrintPreview == value) return;
				bool prevValue = this.PrintPreview;
				this.printPreview = value;
				OnChanged(new BaseOptionChangedEventArgs("PrintPreview", prevValue, this.PrintPreview));
			}
		}
		[DefaultValue(false), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,PrintSelectedRowsOnly")]
		public virtual bool PrintSelectedRowsOnly {
			get { return printSelectedRowsOnly; }
			set {
				// Defaults to false.
				if(PrintSelectedRowsOnly == value) return;
				bool prevValue = this.PrintSelectedRowsOnly;
				this.printSelectedRowsOnly = value;
				OnChanged(new BaseOptionChangedEventArgs("PrintSelectedRowsOnly", prevValue, this.PrintSelectedRowsOnly));
			}
		}
		[DefaultValue(true), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,PrintVertLines")]
		public virtual bool PrintVertLines {
			get { return printVertLines; }
			set {
				if(PrintVertLines == value) return;
				bool prevValue = this.PrintVertLines;
				this.printVertLines = value;
				OnChanged(new BaseOptionChangedEventArgs("PrintVertLines", prevValue, this.PrintVertLines));
			}
		}
		[DefaultValue(true), XtraSerializableProperty]
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridOptionsPrint,UsePrintStyles")]
		public virtual bool UsePrintStyles {
			get { return usePrintStyles; }
			set {
				if(UsePrintStyles == value) return;
				// The old value is read without the this qualifier, but it still goes through the
				// virtual getter like the other boolean setters.
				bool prevValue = UsePrintStyles;
				this.usePrintStyles = value;
				OnChanged(new BaseOptionChangedEventArgs("UsePrintStyles", prevValue, this.UsePrintStyles));
			}
		}
		/// <summary>
		/// Copies every setting declared in this class from another GridOptionsPrint; any field
		/// added to the class has to be added here too, or it will not be copied.
		/// </summary>
		public override void Assign(BaseOptions options) {
			// BeginUpdate comes before base.Assign so the inherited copy and the copy below fall
			// inside the same update bracket.
			BeginUpdate();
			try {
				// The base options are always copied first, even when options turns out not to be
				// a GridOptionsPrint.
				base.Assign(options);
				GridOptionsPrint opt = options as GridOptionsPrint;
				// When options is not a GridOptionsPrint, the as cast yields null and only the
				// base part is copied; the return still passes through the finally block.
				if(opt == null) return;
				// Fields are written directly, skipping the setters, so none of their equality
				// checks or OnChanged calls happen during the copy.
				this.printSelectedRowsOnly = opt.PrintSelectedRowsOnly;
				this.enableAppearanceOddRow = opt.EnableAppearanceOddRow;
				this.enableAppearanceEvenRow = opt.EnableAppearanceEvenRow;
				this.autoWidth = opt.AutoWidth;
				this.expandAllDetails = opt.ExpandAllDetails;
				this.expandAllGroups = opt.ExpandAllGroups;
				this.printDetails = opt.PrintDetails;
				this.printFilterInfo = opt.PrintFilterInfo;
				this.printFooter = opt.PrintFooter;
				this.printGroupFooter = opt.PrintGroupFooter;
				this.printHeader = opt.PrintHeader;
				this.printHorzLines = opt.PrintHorzLines;
				this.printPreview = opt.PrintPreview;
				this.printVertLines = opt.PrintVertLines;
				this.usePrintStyles = opt.UsePrintStyles;
				// The integer limit is copied like the flags, without any range check.
				this.maxMergedCellHeight = opt.MaxMergedCellHeight;
				this.splitCellPreviewAcrossPages = opt.SplitCellPreviewAcrossPages;
			} finally {
				// Runs on every exit path, whether that is the early return, normal completion or
				// an exception, so each BeginUpdate is always matched.
				EndUpdate();
			}
		}
	}
}
