/*
 * Plugin that offers an Options command and opens the integrated options form either modally or
 * modelessly, as the stored IsModal setting says. The command's Page and InitStr parameters pass
 * through the DisplayIntegratedOptions overloads to the form. _OptionsFormIsShown tracks at most
 * one open form. A request made while a form is open retargets that form instead of opening
 * another. The modeless form is closed when the host begins shutdown or unloads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Diagnostics.General;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace ValbeTix
{
    public class OptionsPlugIn : StandardPlugIn
    {
        public OptionsPlugIn()
        {
            InitializeComponent();
        }

        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
					EventNexus.ZenmeRixLoaded += EventNexus_ZenmeRixLoaded;
					EventNexus.ZenmeRixUnloading += EventNexus_ZenmeRixUnloading;
        }
        #endregion

        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
					// The Loaded handler removes itself the first time it runs, so only the
					// Unloading handler is removed here.
					EventNexus.ZenmeRixUnloading -= EventNexus_ZenmeRixUnloading;
            base.FinalizePlugIn();
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
		private DevExpress.CodeRush.Core.Action cmdShowOptions = null;

		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
				DevExpress.CodeRush.Core.Parameter parameter1 = new DevExpress.CodeRush.Core.Parameter(((DevExpress.CodeRush.Core.ParameterType)(new DevExpress.CodeRush.Core.StringParameterType())));
				DevExpress.CodeRush.Core.Parameter parameter2 = new DevExpress.CodeRush.Core.Parameter(((DevExpress.CodeRush.Core.ParameterType)(new DevExpress.CodeRush.Core.StringParameterType())));
            this.cmdShowOptions = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdShowOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.cmdShowOptions.ActionName = "Options";
            this.cmdShowOptions.ButtonText = "&Options...";
            this.cmdShowOptions.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.StandardCommonBarMenu;
            this.cmdShowOptions.Description = "Displays the Options dialog";
            this.cmdShowOptions.ImageBackColor = System.Drawing.Color.Empty;
            this.cmdShowOptions.ImageIndex = 149;
            parameter1.DefaultValue = "";
            parameter1.Description = "The path to the options page to display (e.g., \"IDE\\Shortcuts\")";
            parameter1.Name = "Page";
            parameter1.Optional = true;
            parameter2.DefaultValue = "";
            parameter2.Description = "A custom initialization string that is passed to the specified options page.";
            parameter2.Name = "InitStr";
            parameter2.Optional = true;
				this.cmdShowOptions.Parameters.Add(parameter1);
            this.cmdShowOptions.Parameters.Add(parameter2);
            this.cmdShowOptions.Position = 2;
            this.cmdShowOptions.ToolbarItem.ButtonIsPressed = false;
            this.cmdShowOptions.ToolbarItem.Caption = null;
            this.cmdShowOptions.ToolbarItem.Image = null;
				this.cmdShowOptions.UseFeatureUI = false;
				this.cmdShowOptions.Execute += cmdShowOptions_Execute;
				this.BeginShutdown += OptionsPlugIn_BeginShutdown;
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdShowOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion Component Designer generated code

		void cmdShowOptions_Execute(ExecuteEventArgs ea)
		{
			// Both parameters are optional with empty defaults, so running the command with no
			// arguments passes empty strings.
			DisplayIntegratedOptions(this.cmdShowOptions.Parameters["Page"].ValueAsStr, cmdShowOptions.Parameters["InitStr"].ValueAsStr);
		}

		public void DisplayIntegratedOptions()
		{
			DisplayIntegratedOptions(string.Empty);
		}

		public void DisplayIntegratedOptions(string fullName)
		{
			DisplayIntegratedOptions(fullName, string.Empty);
		}
		public void DisplayIntegratedOptions(string fullName, string initStr)
		{
			// While a form is open only its page changes; initStr is not applied to the existing
			// form.
			if (OptionsFormIsShown)
			{
				if (_Form != null)
				{
					_Form.Activate();
					_Form.FullName = fullName;
				}
				if (_ModalForm != null)
				{
					_ModalForm.FullName = fullName;
				}
				return;
			}
			// The setting is read from storage on each call, so a committed change takes effect
			// the next time a form opens.
			if (OptOptionsDialog.IsModal)
				ShowModal(fullName, initStr);
			else
				ShowNotModal(fullName, initStr);
		}

		void ShowNotModal(string fullName, string initStr)
		{
			_Form = new IntegratedOptionsForm(fullName, initStr);
			try
			{
				// The flag is set before Show and cleared by OptionsDialog_FormClosed, or cleared
				// here if showing throws.
				_OptionsFormIsShown = true;
				_Form.Show();
				_Form.FormClosed += new FormClosedEventHandler(OptionsDialog_FormClosed);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
				_OptionsFormIsShown = false;
			}
		}
		void ShowModal(string fullName, string initStr)
		{
			using (IntegratedOptionsForm form = _ModalForm = new IntegratedOptionsForm(fullName, initStr))
			{
				try
				{
					_OptionsFormIsShown = true;

					// ShowDialog blocks until the dialog closes. The finally clears the flag and
					// _ModalForm even when it throws, and the using disposes the form.
					_ModalForm.ShowDialog(CodeRush.IDE);
					_OptionsFormIsShown = false;
				}
				catch (Exception ex)
				{
					Log.SendException(ex);
				}
				finally
				{
					_ModalForm = null;
					_OptionsFormIsShown = false;
				}
			}
		}

		public bool OptionsFormIsShown
		{
			get { return _OptionsFormIsShown; }
		}


		#region Field declarations

		bool _OptionsFormIsShown = false;
		IntegratedOptionsForm _Form = null, _ModalForm = null;

		#endregion

		#region Private Events

		void OptionsDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (_Form != null)
			{
				_Form.FormClosed -= new FormClosedEventHandler(OptionsDialog_FormClosed);
			}
			_Form = null;
			_OptionsFormIsShown = false;
		}
		void OptionsPlugIn_BeginShutdown()
		{
			if (_Form != null)
				_Form.Close();
		}
		void EventNexus_ZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
		{
			if (_Form != null)
				_Form.Close();
		}
		void EventNexus_ZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
		{
			DevExpress.CodeRush.Core.EventNexus.ZenmeRixLoaded -= EventNexus_ZenmeRixLoaded;
		}

		#endregion

	}
}
