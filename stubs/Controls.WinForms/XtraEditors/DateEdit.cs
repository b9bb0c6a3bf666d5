// Stand-in for the control suite's date editor, which no registry serves: a Windows Forms date
// picker inside the editor, its date the edit value (called members only). The time part's
// settings (VistaTimeProperties) are kept but the picker edits the date alone.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	/// <summary>The settings of a time editor.</summary>
	public class RepositoryItemTimeEdit : RepositoryItemButtonEdit {
		public RepositoryItemTimeEdit() {
			Buttons.Clear();
		}
	}

	/// <summary>The settings of a date editor: its drop-down button, and those of its time part.</summary>
	public class RepositoryItemDateEdit : RepositoryItemButtonEdit {
		public RepositoryItemDateEdit() {
			Buttons.Clear();
			VistaTimeProperties = new RepositoryItemTimeEdit();
		}
		public RepositoryItemTimeEdit VistaTimeProperties { get; private set; }
		protected override BaseEdit CreateEditorCore() { return new DateEdit(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>An editor of a date: the picker's date is the edit value; no value shows no text.</summary>
	public class DateEdit : BaseEdit {
		readonly DateTimePicker picker = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Short, ShowCheckBox = false };
		bool syncing;
		public DateEdit() {
			Controls.Add(picker);
			Size = new Size(100, 20);
			picker.ValueChanged += delegate { if(!syncing) EditValue = picker.Value; };
			picker.KeyDown += delegate(object s, KeyEventArgs e) { OnKeyDown(e); };
			picker.Enter += delegate { OnEnter(EventArgs.Empty); };
		}
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemDateEdit(); }
		public new RepositoryItemDateEdit Properties { get { return (RepositoryItemDateEdit)base.Properties; } }
		/// <summary>The date edited; DateTime.MinValue while there is none.</summary>
		public DateTime DateTime {
			get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
			set { EditValue = value; }
		}
		public override string Text {
			get { return EditValue is DateTime ? ((DateTime)EditValue).ToShortDateString() : string.Empty; }
			set { DateTime date; if(DateTime.TryParse(value, out date)) EditValue = date; else EditValue = null; }
		}
		protected override void OnEditValueChanged() {
			SyncPicker();
			base.OnEditValueChanged();
		}
		protected override void OnEditValueRejected() { SyncPicker(); }
		void SyncPicker() {
			if(!(EditValue is DateTime)) return;
			DateTime date = (DateTime)EditValue;
			if(date < picker.MinDate || date > picker.MaxDate || picker.Value == date) return;
			syncing = true;
			try { picker.Value = date; } finally { syncing = false; }
		}
	}
}
