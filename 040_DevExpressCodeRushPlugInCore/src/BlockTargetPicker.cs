/*
 * Sets up a target picker whose location depends on IterationMode. In Default mode the base class
 * builds the location. In any other mode it builds a BlockTargetPickerLocation from the start
 * element, the options, the mode and ConstraintRange. It then forwards that location's
 * IterateElement event to this picker's own subscribers, with the picker as sender. IterationMode
 * and ConstraintRange are read only inside InitializeLocation, so they must be set before it is
 * called.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.PlugInCore {
	[System.ComponentModel.ToolboxItem(true)]
	public class BlockTargetPicker:TargetPicker {
		private IterationMode _IterationMode;
		private SourceRange _ConstraintRange;

		public BlockTargetPicker() {
			InitializeFields();
		}
		public BlockTargetPicker(System.ComponentModel.IContainer container)
			: base(container) {
			InitializeFields();
		}
		/// <summary>
		/// Both constructors call this, so every picker starts in Default mode with an empty range,
		/// and PointsInConstraintRange treats an empty range as no limit.
		/// </summary>
		private void InitializeFields() {
			_IterationMode = IterationMode.Default;
			_ConstraintRange = SourceRange.Empty;
		}
		[System.ComponentModel.Category("CodeRush")]
		public event IterateElementEventHandler IterateElement;
		public override void InitializeLocation(LanguageElement start) {
			if(_IterationMode == IterationMode.Default) {
				base.InitializeLocation(start);
				return;
			}
			_Location = new BlockTargetPickerLocation(start, Options, _IterationMode, _ConstraintRange);
			((_Location as BlockTargetPickerLocation)).IterateElement += new IterateElementEventHandler(Location_IterateElement);
		}
		protected void OnIterateElement(IterateElementEventArgs arg) {
			if(IterateElement != null) {
				IterateElement(this, arg);
			}
		}
		private void Location_IterateElement(object sender, IterateElementEventArgs ea) {
			OnIterateElement(ea);
		}

		public IterationMode IterationMode {
			get { return _IterationMode;  }
			set { _IterationMode = value;   }
		}
		[System.ComponentModel.Browsable(false)]
		public SourceRange ConstraintRange {
			get { return _ConstraintRange;  }
			set { _ConstraintRange = value; }
		}
	}
}
