/*
 * Provides shared UI pieces: event arguments that carry a selected item, a modal dialog that asks
 * for a new options scheme name, and a back/forward history list. GetSchemeName shows the dialog.
 * Its text-changed handler keeps OK disabled and the error label visible while the name is empty
 * or already in SchemesHelper's list. HistoryList keeps its items with a cursor, drops the forward
 * items when a new item is added after going back, and raises ItemSelected on every move.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace ValbeTix {
    #region ItemSelectedEventArgs
    public class ItemSelectedEventArgs : EventArgs {
        private object _Item;

        public ItemSelectedEventArgs(object item) {
            _Item = item;
        }

        public object Item {
            get { return _Item; }
        }
    }

    public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);
    #endregion

    #region GetSchemeNameForm
    public class GetSchemeNameForm : XtraForm {
        private IContainer components;
        private LabelControl labelControl1;
        private LabelControl lblError;
        private TextEdit tbSchemeName;
        private SimpleButton btnOk;
        private SimpleButton btnCancel;

        public GetSchemeNameForm() {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the entered text only when the dialog closes with OK, and null otherwise. The
        /// using block disposes the form on either path.
        /// </summary>
        public static string GetSchemeName(string initialName) {
            using(GetSchemeNameForm form = new GetSchemeNameForm()) {
                form.tbSchemeName.Text = initialName;
                form.tbSchemeName.Focus();
                var result = form.ShowDialog();
                if(result == DialogResult.OK) {
                    return form.tbSchemeName.Text;
                }
                return null;
            }
        }

        private void btnOk_Click(object sender, EventArgs e) {
        }

        /// <summary>
        /// Runs on each text change. An empty name, or one the schemes list already contains,
        /// disables OK and shows the error label. Only a new, non-empty name enables OK.
        /// </summary>
        private void tbSchemeName_TextChanged(object sender, EventArgs e) {
            string schemeName = tbSchemeName.Text;
            if(string.IsNullOrEmpty(schemeName)) {
                btnOk.Enabled = false;
                lblError.Visible = true;
                return;
            }
            // The list is fetched again on every change, so a scheme created while the dialog is
            // open still counts as taken.
            var schemeList = SchemesHelper.GetSchemesList();

            if(schemeList.Contains(schemeName)) {
                btnOk.Enabled = false;
                lblError.Visible = true;
                return;
            }

            btnOk.Enabled = true;
            lblError.Visible = false;
        }

        #region IDisposable Members
        protected override void Dispose(bool disposing) {
            if(disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent() {
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblError = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.tbSchemeName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.btnOk = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.tbSchemeName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(13, 9);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(70, 13);
            this.labelControl1.TabIndex = 5;
            this.labelControl1.Text = "Scheme name:";
            // 
            // lblError
            // 
            this.lblError.Appearance.ForeColor = System.Drawing.Color.Red;
            this.lblError.Location = new System.Drawing.Point(12, 48);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(273, 13);
            this.lblError.TabIndex = 6;
            this.lblError.Text = "Scheme name can\'t be empty or match existing schemes.";
            // 
            // tbSchemeName
            // 
            this.tbSchemeName.Location = new System.Drawing.Point(12, 25);
            this.tbSchemeName.Name = "tbSchemeName";
            this.tbSchemeName.Size = new System.Drawing.Size(303, 20);
            this.tbSchemeName.TabIndex = 0;
            this.tbSchemeName.TextChanged += new System.EventHandler(this.tbSchemeName_TextChanged);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(159, 64);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(240, 64);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // GetSchemeNameForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(327, 96);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.tbSchemeName);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.labelControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "GetSchemeNameForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Enter name for the new options scheme";
            ((System.ComponentModel.ISupportInitialize)(this.tbSchemeName.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
    #endregion

    #region HistoryList
    public class HistoryList {
        private ArrayList _Items = new ArrayList();
        /// <summary>
        /// Index of the current item in _Items, or -1 when the list is empty. Items before it are
        /// reached by GoBack and items after it by GoForward.
        /// </summary>
        private int _Cursor = -1;

        protected virtual void OnCleared(EventArgs e) {
            if(Cleared != null)
                Cleared(this, e);
        }

        protected virtual void OnItemSelected(ItemSelectedEventArgs e) {
            if(ItemSelected != null)
                ItemSelected(this, e);
        }


        #region Public properties and methods
        public void Add(object item) {
            // Drops the forward branch. With items A, B, C and the cursor at 0 after two GoBack
            // calls, adding D removes B and C and leaves A, D.
            if(_Cursor < _Items.Count - 1) {
                _Items.RemoveRange(_Cursor + 1, _Items.Count - _Cursor - 1);
            }
            // ArrayList.Add returns the index of the appended item, so the cursor lands on D at
            // index 1 in the example above.
            _Cursor = _Items.Add(item);
            OnItemSelected(new ItemSelectedEventArgs(item));
        }

        public void Clear() {
            _Items.Clear();
            _Cursor = -1;
            OnCleared(EventArgs.Empty);
        }

        /// <summary>
        /// At the first item, or on an empty list, this throws IndexOutOfRangeException instead of
        /// returning null, so callers should check CanGoBack. ItemSelected is raised after the
        /// cursor moves, so handlers already see the new CurrentItem.
        /// </summary>
        public object GoBack() {
            if(_Cursor <= 0)
                throw new IndexOutOfRangeException("History list: Cannot go back.");
            --_Cursor;
            object item = _Items[_Cursor];
            OnItemSelected(new ItemSelectedEventArgs(item));
            return item;
        }

        /// <summary>
        /// Mirrors GoBack: it throws at the last item or on an empty list, so callers should check
        /// CanGoForward.
        /// </summary>
        public object GoForward() {
            if(_Cursor >= _Items.Count - 1)
                throw new IndexOutOfRangeException("History list: Cannot go forward.");
            ++_Cursor;
            object item = _Items[_Cursor];
            OnItemSelected(new ItemSelectedEventArgs(item));

            return item;
        }

        public bool CanGoBack {
            get { return _Cursor > 0; }
        }

        public bool CanGoForward {
            get { return _Cursor < _Items.Count - 1; }
        }

        public object CurrentItem {
            get {
                // The bounds check makes this return null rather than throw when the list is empty
                // or the cursor is -1.
                if(_Cursor >= 0 && _Cursor<_Items.Count)
                    return _Items[_Cursor];
                return null;
            }
        }
        #endregion

        #region Events
        public event EventHandler Cleared;
        public event ItemSelectedEventHandler ItemSelected;
        #endregion
    }
    #endregion
}
