/*
 * Defines the options for a declare-method refactoring, the options page that edits them, and a
 * comparer that sorts code elements by file name. DeclareMethodStubOptions holds where to insert
 * the new method and a smart-paste flag, and reads or writes both in the "General" section of a
 * storage. OptDeclareMethodStub loads those options into its check edits when the page is prepared
 * or options change, and resets the controls to defaults on request. On commit it builds a fresh
 * options object from the controls and saves it.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Extensions;
using DevExpress.Refactor.Core;
using System.Collections.Generic;
using System.IO;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_CreateMethodStub
{

    /// <summary>
    /// Orders LanguageElements by the name of the file holding each, with only the last extension
    /// removed, so "Form1.Designer.cs" compares as "Form1.Designer" against "Form1". Non-elements,
    /// or elements without a file node, compare as equal (0). It uses the culture-sensitive
    /// string.Compare overload.
    /// </summary>
    class FileNameSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            LanguageElement le1 = x as LanguageElement;
            LanguageElement le2 = y as LanguageElement;
            if ((le1 == null) || (le2 == null)) return 0;
            SourceFile sourceFile1 = le1.FileNode;
            SourceFile sourceFile2 = le2.FileNode;
            if ((sourceFile1 == null) || (sourceFile2 == null)) return 0;
            // compare without extensions
            string className = Path.GetFileNameWithoutExtension(sourceFile1.Name);
            string baseName = Path.GetFileNameWithoutExtension(sourceFile2.Name);
            return string.Compare(className, baseName);
        }

    }

    #region DeclareMethodStubOptions
    public class DeclareMethodStubOptions
    {
        #region Private Constants

        private const string STR_General = "General";
        private const string STR_MethodPosition = "MethodPosition";
        private const string STR_SmartPasteIsEnabled = "SmartPasteIsEnabled";

        #endregion

        #region Private Fields

        private MemberPosition _MethodPosition;
        private bool _EnableSmartPaste;

        #region Const fields
        private const MemberPosition ENUM_MethodPositionDefault = MemberPosition.UsePicker;
        private const bool BOOL_EnableSmartPasteDefault = true;

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Every instance starts at UsePicker with smart paste enabled; Load overwrites these only
        /// when a storage is given.
        /// </summary>
        public DeclareMethodStubOptions()
        {
            ResetToDefaults();
        }

        #endregion

        #region Interface

        private void ResetToDefaults()
        {
            this.MethodPosition = MemberPosition.UsePicker;
            this.EnableSmartPaste = DeclareMethodStubOptions.BOOL_EnableSmartPasteDefault;
        }
        public static DeclareMethodStubOptions LoadFrom(DecoupledStorage storage)
        {
            DeclareMethodStubOptions options = new DeclareMethodStubOptions();
            options.Load(storage);
            return options;
        }

        public void Load(DecoupledStorage storage)
        {
            // A null storage leaves the current values in place instead of throwing.
            if (storage == null)
                return;

            // Missing keys fall back to UsePicker and true, matching ResetToDefaults.
            this.MethodPosition = (MemberPosition)storage.ReadEnum(STR_General, STR_MethodPosition, typeof(MemberPosition), MemberPosition.UsePicker);
            this.EnableSmartPaste = storage.ReadBoolean(STR_General, STR_SmartPasteIsEnabled, BOOL_EnableSmartPasteDefault);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            storage.WriteEnum(STR_General, STR_MethodPosition, this.MethodPosition);
            storage.WriteBoolean(STR_General, STR_SmartPasteIsEnabled, this.EnableSmartPaste);
        }

        /// <summary>
        /// Returns a new default instance on every get, so a caller's changes never reach other
        /// callers.
        /// </summary>
        public static DeclareMethodStubOptions Default
        {
            get { return new DeclareMethodStubOptions(); }
        }

        #endregion

        #region Properties

        public MemberPosition MethodPosition
        {
            get { return _MethodPosition; }
            set
            {
                if (_MethodPosition == value)
                    return;

                _MethodPosition = value;
            }
        }

        public bool EnableSmartPaste
        {
            get { return _EnableSmartPaste; }
            set
            {
                if (_EnableSmartPaste == value)
                    return;
                _EnableSmartPaste = value;
            }
        }
        #endregion
    }
    #endregion

    #region OptDeclareMethodStub
    /// <summary>
    /// The static Storage property opens the "Editor\\Refactoring" / "Create Method Stub" storage
    /// used by the public LoadOptions. The page's own event handlers use the storage passed in
    /// their event args.
    /// </summary>
    public class OptDeclareMethodStub : DevExpress.CodeRush.Core.OptionsPage
    {
        #region Class Fields
        private System.ComponentModel.Container components;
        #endregion

        #region Class Constructors
        public OptDeclareMethodStub()
        {
            InitializeComponent();
        }
        #endregion

        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory()
        {
            return "Editor\\Code Modification";
        }

        public static string GetPageName()
        {
            return "Declare Method";
        }

        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage("Editor\\Refactoring", "Create Method Stub"); }
        }

        public override string Category
        {
            get { return GetCategory(); }
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }
        
        #region Component Designer generated code
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbUsePicker;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbAfterSource;
        private System.Windows.Forms.Label lblInsertMethod;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbBeforeSource;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbEnableSmartPaste;

        /// <summary>
        /// The three position check edits share RadioGroupIndex 1, so they act as one radio group.
        /// rbUsePicker starts checked and the smart-paste box is hidden. The page's
        /// RestoreDefaults, PreparePage and CommitChanges events are wired here to the handlers
        /// below.
        /// </summary>
        private void InitializeComponent()
        {
            this.rbUsePicker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbAfterSource = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblInsertMethod = new System.Windows.Forms.Label();
            this.rbBeforeSource = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.cbEnableSmartPaste = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAfterSource.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbBeforeSource.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableSmartPaste.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // rbUsePicker
            // 
            this.rbUsePicker.EditValue = true;
            this.rbUsePicker.Location = new System.Drawing.Point(24, 80);
            this.rbUsePicker.Name = "rbUsePicker";
            this.rbUsePicker.Properties.Caption = "At the location I choose with the target picker";
            this.rbUsePicker.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3D;
            this.rbUsePicker.Properties.RadioGroupIndex = 1;
            this.rbUsePicker.Size = new System.Drawing.Size(336, 18);
            this.rbUsePicker.TabIndex = 16;
            // 
            // rbAfterSource
            // 
            this.rbAfterSource.Location = new System.Drawing.Point(24, 56);
            this.rbAfterSource.Name = "rbAfterSource";
            this.rbAfterSource.Properties.Caption = "After source method/property";
            this.rbAfterSource.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3D;
            this.rbAfterSource.Properties.RadioGroupIndex = 1;
            this.rbAfterSource.Size = new System.Drawing.Size(336, 18);
            this.rbAfterSource.TabIndex = 15;
            this.rbAfterSource.TabStop = false;
            // 
            // lblInsertMethod
            // 
            this.lblInsertMethod.AutoSize = true;
            this.lblInsertMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblInsertMethod.Location = new System.Drawing.Point(8, 8);
            this.lblInsertMethod.Name = "lblInsertMethod";
            this.lblInsertMethod.Size = new System.Drawing.Size(80, 16);
            this.lblInsertMethod.TabIndex = 17;
            this.lblInsertMethod.Text = "Insert method:";
            // 
            // rbBeforeSource
            // 
            this.rbBeforeSource.Location = new System.Drawing.Point(24, 32);
            this.rbBeforeSource.Name = "rbBeforeSource";
            this.rbBeforeSource.Properties.Caption = "Before source method/property";
            this.rbBeforeSource.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3D;
            this.rbBeforeSource.Properties.RadioGroupIndex = 1;
            this.rbBeforeSource.Size = new System.Drawing.Size(336, 18);
            this.rbBeforeSource.TabIndex = 14;
            this.rbBeforeSource.TabStop = false;
            // 
            // cbEnableSmartPaste
            // 
            this.cbEnableSmartPaste.Location = new System.Drawing.Point(24, 112);
            this.cbEnableSmartPaste.Name = "cbEnableSmartPaste";
            this.cbEnableSmartPaste.Properties.Caption = "Enable Smart Paste";
            this.cbEnableSmartPaste.Size = new System.Drawing.Size(336, 18);
            this.cbEnableSmartPaste.TabIndex = 20;
            this.cbEnableSmartPaste.Visible = false;
            // 
            // OptCreateMethodStub
            // 
            this.Controls.Add(this.cbEnableSmartPaste);
            this.Controls.Add(this.rbBeforeSource);
            this.Controls.Add(this.rbUsePicker);
            this.Controls.Add(this.rbAfterSource);
            this.Controls.Add(this.lblInsertMethod);
            this.Name = "OptCreateMethodStub";
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCreateMethodStub_RestoreDefaults);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCreateMethodStub_PreparePage);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCreateMethodStub_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAfterSource.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbBeforeSource.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableSmartPaste.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region CommitChanges
        /// <summary>
        /// Disposes the event's storage after saving the options read from the controls.
        /// </summary>
        private void OptCreateMethodStub_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            using (DecoupledStorage storage = ea.Storage)
            {
                DeclareMethodStubOptions options = GetOptionsFromUI();
                options.Save(storage);
            }
        }
        #endregion

        #region PreparePage
        private void OptCreateMethodStub_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            TransferOptionsToUI(LoadOptions(ea.Storage));
        }
        #endregion

        #region RestoreDefaults
        private void OptCreateMethodStub_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
        {
            TransferOptionsToUI(DeclareMethodStubOptions.Default);
        }
        #endregion

        #region HandleOptionsChanged
        protected override void HandleOptionsChanged(DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            TransferOptionsToUI(LoadOptions(ea.Storage));
        }
        #endregion

        #region TransferOptionsToUI
        /// <summary>
        /// Clears all three position buttons first, so exactly one reflects a handled
        /// MethodPosition. Any other value leaves none checked. Null options throw
        /// ArgumentNullException.
        /// </summary>
        private void TransferOptionsToUI(DeclareMethodStubOptions options)
        {
            if (options == null)
                throw new ArgumentNullException("options");

            rbBeforeSource.Checked = false;
            rbAfterSource.Checked = false;
            rbUsePicker.Checked = false;
            switch (options.MethodPosition)
            {
                case MemberPosition.TopOfType:
                    rbBeforeSource.Checked = true;
                    break;
                case MemberPosition.BelowSource:
                    rbAfterSource.Checked = true;
                    break;
                case MemberPosition.UsePicker:
                    rbUsePicker.Checked = true;
                    break;
            }
            cbEnableSmartPaste.Checked = options.EnableSmartPaste;
        }
        #endregion

        #region GetOptionsFromUI
        /// <summary>
        /// Starts from a default instance, so if no position button is checked the result keeps
        /// UsePicker.
        /// </summary>
        private DeclareMethodStubOptions GetOptionsFromUI()
        {

            DeclareMethodStubOptions options = new DeclareMethodStubOptions();
            if (rbBeforeSource.Checked)
            {
                options.MethodPosition = MemberPosition.TopOfType;
            }
            else if (rbAfterSource.Checked)
            {
                options.MethodPosition = MemberPosition.BelowSource;
            }
            else if (rbUsePicker.Checked)
            {
                options.MethodPosition = MemberPosition.UsePicker;
            }
            options.EnableSmartPaste = cbEnableSmartPaste.Checked;
            return options;
        }
        #endregion
        #region LoadOptions
        /// <summary>
        /// Unlike DeclareMethodStubOptions.Load, this throws ArgumentNullException on a null
        /// storage.
        /// </summary>
        private static DeclareMethodStubOptions LoadOptions(DecoupledStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException("storage");
            }
            return DeclareMethodStubOptions.LoadFrom(storage);
        }

        /// <summary>
        /// Opens the storage, reads the options and disposes the storage when the using block
        /// exits, including on the return.
        /// </summary>
        public static DeclareMethodStubOptions LoadOptions()
        {
            using (DecoupledStorage storage = OptDeclareMethodStub.Storage)
            {
                return LoadOptions(storage);
            }
        }
        #endregion

    }
    #endregion
}
