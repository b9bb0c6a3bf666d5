/*
 * Registers editor actions that open a navigation form over a cached list of the solution's
 * elements and files, and keeps that list in step with solution events. Construction builds the
 * actions and starts loading the list if a solution is already open. A finished parse sets a flag
 * and loads, closing clears the list, and each text-buffer change drops the edited file from it.
 * The two open actions dispose any earlier form, refresh the list and show a new form. The select,
 * preview, filter, accept and cancel actions touch only that form, and accept and cancel dispose
 * it afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;
using DevExpress.ZenmeRix.TextBuffers;

namespace CR_QuickNav
{
    public class QuickNav : StandardPlugIn
    {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Captured on the thread that initializes the plug-in and handed to every form through
            // Start; FinalizePlugIn clears it.
            _Context = SynchronizationContext.Current;

            EventNexus.SolutionParsed += ehSolutionParsed;
            EventNexus.AfterSolutionClosing += ehAfterSolutionClosing;
            EventNexus.TextBufferChanged += EventNexus_TextBufferChanged;
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            // Removes exactly the handlers added in InitializePlugIn, so a finalized plug-in gets
            // no further solution or buffer events.
            EventNexus.SolutionParsed -= ehSolutionParsed;
            EventNexus.AfterSolutionClosing -= ehAfterSolutionClosing;
            EventNexus.TextBufferChanged -= EventNexus_TextBufferChanged;
            _Context = null;

            base.FinalizePlugIn();
        }
        #endregion

        public QuickNav()
        {
            // Required by the DevExpress Plugin Framework
            InitializeComponent();
            LoadUserInterfaceText();
            // Runs before any solution event; with no active solution it does nothing, and loading
            // waits for ehSolutionParsed.
            LoadElementsIfNeeded();
        }

        private void LoadUserInterfaceText()
        {
            _ActionQuickNav.Description = Loc.GetString(LocId.QuickNav_Somewhere, "Navigation in current file");
            actQuickFileNav.Description = Loc.GetString(LocId.QuickFileNav, "Quick File Navigation");
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.CodeRush.Core.Parameter parameter1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickNav));
            DevExpress.CodeRush.Core.Parameter parameter2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter3 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter4 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter5 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter6 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter7 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter8 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter9 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            this._ActionQuickNav = new DevExpress.CodeRush.Core.Action(this.components);
            this.actQuickFileNav = new DevExpress.CodeRush.Core.Action(this.components);
            this.actQuickNavItemPrevious = new DevExpress.CodeRush.Core.Action(this.components);
            this.actQuickNavItemNext = new DevExpress.CodeRush.Core.Action(this.components);
            this.actQuickNavCancel = new DevExpress.CodeRush.Core.Action(this.components);
            this.actQuickNavShowPreview = new DevExpress.CodeRush.Core.Action(this.components);
            this.actQuickNavAccept = new DevExpress.CodeRush.Core.Action(this.components);
            this.actQuickNavSetFilter = new DevExpress.CodeRush.Core.Action(this.components);
            this.ctxQuickNavActive = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._ActionQuickNav)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickFileNav)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickNavItemPrevious)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickNavItemNext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickNavCancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickNavShowPreview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickNavAccept)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickNavSetFilter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxQuickNavActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // _ActionQuickNav
            // 
            this._ActionQuickNav.ActionName = "QuickNav";
            this._ActionQuickNav.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this._ActionQuickNav.Description = "Navigation in current file";
            this._ActionQuickNav.ImageBackColor = System.Drawing.Color.Empty;
            parameter1.DefaultValue = ((object)(""));
            parameter1.Description = resources.GetString("parameter1.Description");
            parameter1.Name = "TypeFilter";
            parameter1.Optional = true;
            parameter2.DefaultValue = ((object)(""));
            parameter2.Description = resources.GetString("parameter2.Description");
            parameter2.Name = "MemberFilter";
            parameter2.Optional = true;
            parameter3.DefaultValue = ((object)(""));
            parameter3.Description = resources.GetString("parameter3.Description");
            parameter3.Name = "AccessFilter";
            parameter3.Optional = true;
            parameter4.DefaultValue = ((object)(""));
            parameter4.Description = resources.GetString("parameter4.Description");
            parameter4.Name = "LocationFilter";
            parameter4.Optional = true;
            this._ActionQuickNav.Parameters.Add(parameter1);
            this._ActionQuickNav.Parameters.Add(parameter2);
            this._ActionQuickNav.Parameters.Add(parameter3);
            this._ActionQuickNav.Parameters.Add(parameter4);
            this._ActionQuickNav.ToolbarItem.ButtonIsPressed = false;
            this._ActionQuickNav.ToolbarItem.Caption = null;
            this._ActionQuickNav.ToolbarItem.Image = null;
            this._ActionQuickNav.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this._ActionQuickNav_Execute);

            // 
            // actQuickFileNav
            // 
            this.actQuickFileNav.ActionName = "QuickFileNav";
            this.actQuickFileNav.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actQuickFileNav.Description = "Quick File Navigation";
            this.actQuickFileNav.ImageBackColor = System.Drawing.Color.Empty;
            parameter5.DefaultValue = ((object)(""));
            parameter5.Description = resources.GetString("parameter5.Description");
            parameter5.Name = "TypeFilter";
            parameter5.Optional = true;
            parameter6.DefaultValue = ((object)(""));
            parameter6.Description = resources.GetString("parameter6.Description");
            parameter6.Name = "MemberFilter";
            parameter6.Optional = true;
            parameter7.DefaultValue = ((object)(""));
            parameter7.Description = resources.GetString("parameter7.Description");
            parameter7.Name = "AccessFilter";
            parameter7.Optional = true;
            parameter8.DefaultValue = ((object)(""));
            parameter8.Description = resources.GetString("parameter8.Description");
            parameter8.Name = "LocationFilter";
            parameter8.Optional = true;
            this.actQuickFileNav.Parameters.Add(parameter5);
            this.actQuickFileNav.Parameters.Add(parameter6);
            this.actQuickFileNav.Parameters.Add(parameter7);
            this.actQuickFileNav.Parameters.Add(parameter8);
            this.actQuickFileNav.ToolbarItem.ButtonIsPressed = false;
            this.actQuickFileNav.ToolbarItem.Caption = null;
            this.actQuickFileNav.ToolbarItem.Image = null;
            this.actQuickFileNav.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actQuickFileNav_Execute);

            // 
            // actQuickNavItemPrevious
            // 
            this.actQuickNavItemPrevious.ActionName = "QuickNavItemPrevious";
            this.actQuickNavItemPrevious.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actQuickNavItemPrevious.Description = "Highlights the previous suggestion in the QuickNav or QuickFileNav dialogs. This" +
    " is similar to pressing the Up arrow key.";
            this.actQuickNavItemPrevious.ImageBackColor = System.Drawing.Color.Empty;
            this.actQuickNavItemPrevious.ToolbarItem.ButtonIsPressed = false;
            this.actQuickNavItemPrevious.ToolbarItem.Caption = null;
            this.actQuickNavItemPrevious.ToolbarItem.Image = null;
            this.actQuickNavItemPrevious.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actQuickNavItemPrevious_Execute);

            // 
            // actQuickNavItemNext
            // 
            this.actQuickNavItemNext.ActionName = "QuickNavItemNext";
            this.actQuickNavItemNext.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actQuickNavItemNext.Description = "Highlights the next suggestion in the QuickNav or QuickFileNav dialogs. This is " +
    "similar to pressing the Down arrow key.";
            this.actQuickNavItemNext.ImageBackColor = System.Drawing.Color.Empty;
            this.actQuickNavItemNext.ToolbarItem.ButtonIsPressed = false;
            this.actQuickNavItemNext.ToolbarItem.Caption = null;
            this.actQuickNavItemNext.ToolbarItem.Image = null;
            this.actQuickNavItemNext.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actQuickNavItemNext_Execute);

            // 
            // actQuickNavCancel
            // 
            this.actQuickNavCancel.ActionName = "QuickNavCancel";
            this.actQuickNavCancel.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actQuickNavCancel.Description = "Drops the QuickNav or QuickFileNav dialog. This is similar to pressing the Escap" +
    "e key when one of these dialogs is up.";
            this.actQuickNavCancel.ImageBackColor = System.Drawing.Color.Empty;
            this.actQuickNavCancel.ToolbarItem.ButtonIsPressed = false;
            this.actQuickNavCancel.ToolbarItem.Caption = null;
            this.actQuickNavCancel.ToolbarItem.Image = null;
            this.actQuickNavCancel.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actQuickNavCancel_Execute);

            // 
            // actQuickNavShowPreview
            // 
            this.actQuickNavShowPreview.ActionName = "QuickNavShowPreview";
            this.actQuickNavShowPreview.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actQuickNavShowPreview.Description = "Shows the target location for the highlighted suggestion in the QuickNav dialog." +
    "";
            this.actQuickNavShowPreview.ImageBackColor = System.Drawing.Color.Empty;
            this.actQuickNavShowPreview.ToolbarItem.ButtonIsPressed = false;
            this.actQuickNavShowPreview.ToolbarItem.Caption = null;
            this.actQuickNavShowPreview.ToolbarItem.Image = null;
            this.actQuickNavShowPreview.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actQuickNavShowPreview_Execute);

            // 
            // actQuickNavAccept
            // 
            this.actQuickNavAccept.ActionName = "QuickNavAccept";
            this.actQuickNavAccept.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actQuickNavAccept.Description = "Accepts the highlighted suggestion in the QuickNav or QuickFileNav dialog. This " +
    "is similar to pressing the Enter key when one of these dialogs is up.";
            this.actQuickNavAccept.ImageBackColor = System.Drawing.Color.Empty;
            this.actQuickNavAccept.ToolbarItem.ButtonIsPressed = false;
            this.actQuickNavAccept.ToolbarItem.Caption = null;
            this.actQuickNavAccept.ToolbarItem.Image = null;
            this.actQuickNavAccept.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actQuickNavAccept_Execute);

            // 
            // actQuickNavSetFilter
            // 
            this.actQuickNavSetFilter.ActionName = "QuickNavSetFilter";
            this.actQuickNavSetFilter.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actQuickNavSetFilter.Description = "Sets the filter text for the QuickNav or QuickFileNav dialog.";
            this.actQuickNavSetFilter.ImageBackColor = System.Drawing.Color.Empty;
            parameter9.DefaultValue = ((object)(""));
            parameter9.Description = "Filter text for the QuickNav or QuickFileNav dialog.";
            parameter9.Name = "filterText";
            parameter9.Optional = true;
            this.actQuickNavSetFilter.Parameters.Add(parameter9);
            this.actQuickNavSetFilter.ToolbarItem.ButtonIsPressed = false;
            this.actQuickNavSetFilter.ToolbarItem.Caption = null;
            this.actQuickNavSetFilter.ToolbarItem.Image = null;
            this.actQuickNavSetFilter.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actQuickNavSetFilter_Execute);

            // 
            // ctxQuickNavActive
            // 
            this.ctxQuickNavActive.Description = "Satisfied if the QuickNav or QuickFileNav windows are active.";
            this.ctxQuickNavActive.ProviderName = "System\\QuickNav Active";
            this.ctxQuickNavActive.Register = true;
            this.ctxQuickNavActive.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxQuickNavActive_ContextSatisfied);
            ((System.ComponentModel.ISupportInitialize)(this._ActionQuickNav)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickFileNav)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickNavItemPrevious)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickNavItemNext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickNavCancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickNavShowPreview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickNavAccept)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actQuickNavSetFilter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxQuickNavActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        private void LoadElementsIfNeeded()
        {
            // With no active solution the list is never created, and ShowQuickNav then returns
            // without showing anything.
            if (CodeRush.Solution.Active == null)
                return;
            // The list is created once and reused, so each later parse loads into the same
            // instance.
            if (_ElementWrappers == null)
                _ElementWrappers = new ElementWrapperList();
            _ElementWrappers.LoadAsync();
        }
        private string[] ReadFilters(ParameterCollection parameters)
        {
            // When parameters is null or its combined text is empty, the result is an empty array
            // rather than blank strings. Otherwise there is one value per parameter in declaration
            // order, e.g. TypeFilter, MemberFilter, AccessFilter, LocationFilter for QuickNav.
            if (parameters == null || CodeRush.StrUtil.IsNullOrEmpty(parameters.All))
                return new string[] { };
            int limit = parameters.Count;
            string[] returnValue = new string[limit];
            for (int i = 0; i < limit; i++)
                returnValue[i] = parameters[i].ValueAsStr;
            return returnValue;
        }
        private void ShowQuickNav(string[] filters, string caption)
        {
            if (_ElementWrappers == null)
                return;

            // UpdateData runs on the shared list every time, just before the new form receives it.
            _ElementWrappers.UpdateData();
            _NavForm = new frmNavigation();
            _NavForm.Text = caption;
            _NavForm.Start(_Context, _ElementWrappers, filters);
            // Under VS2015 the form is modal with the IDE as owner, and the active window is
            // reactivated even if ShowDialog throws. Elsewhere Show returns at once and the form
            // stays in _NavForm for the follow-up actions.
            if (CodeRush.VSSettings.VisualStudioVersion == VisualStudioVersion.VS2015)
            {
                try
                {
                    _NavForm.ShowDialog(CodeRush.IDE);
                }
                finally
                {
                    CodeRush.Windows.Active.Activate();
                }
            }
            else
                _NavForm.Show();
        }
        /// <summary>
        /// Afterwards _NavForm is null, so the follow-up actions return early and the context
        /// provider reports false.
        /// </summary>
        private void DisposeQuickNavForm()
        {
            if (_NavForm != null)
            {
                if (!_NavForm.IsDisposed)
                    _NavForm.Dispose();
                _NavForm = null;
            }
        }

        /// <summary>
        /// Set only by ehSolutionParsed and cleared when the solution closes.
        /// </summary>
        private bool _SolutionParsed;
        private frmNavigation _NavForm;
        private SynchronizationContext _Context;

        private ElementWrapperList _ElementWrappers;

        private DevExpress.CodeRush.Core.Action _ActionQuickNav;
        private DevExpress.CodeRush.Core.Action actQuickFileNav;
        private DevExpress.CodeRush.Core.Action actQuickNavItemPrevious;
        private DevExpress.CodeRush.Core.Action actQuickNavItemNext;
        private DevExpress.CodeRush.Core.Action actQuickNavCancel;
        private DevExpress.CodeRush.Core.Action actQuickNavShowPreview;
        private DevExpress.CodeRush.Core.Action actQuickNavAccept;
        private DevExpress.CodeRush.Core.Action actQuickNavSetFilter;
        private DevExpress.CodeRush.Extensions.ContextProvider ctxQuickNavActive;
        private IContainer components = null;

        #region Actions

        private void _ActionQuickNav_Execute(ExecuteEventArgs ea)
        {
            // Any earlier form is dropped first, so at most one form is tracked.
            DisposeQuickNavForm();

            // Opens before parsing finishes only for a solution holding exactly one miscellaneous
            // project; the file action has no such check.
            if (HasSingleMiscProject == false && _SolutionParsed == false)
                return;
            string[] filters = ReadFilters(ea.Action.Parameters);
            ShowQuickNav(filters, Loc.GetString(LocId.QuickNav, "Quick Navigation"));
            EventNexus.OnFeatureInvoked("Navigation", "Quick Nav");
            CodeRush.Criteria.IncrementCriteriaValue("QuickNav");
        }
        private void actQuickFileNav_Execute(ExecuteEventArgs ea)
        {
            DisposeQuickNavForm();

            // Always starts with the single filter "Files" and ignores the action's own
            // parameters.
            ShowQuickNav(new string[] { "Files" }, Loc.GetString(LocId.QuickFileNav, "Quick File Navigation"));
            EventNexus.OnFeatureInvoked("Navigation", "Quick File Nav");
        }

        private void actQuickNavItemPrevious_Execute(ExecuteEventArgs ea)
        {
            if (_NavForm == null)
                return;
            _NavForm.SelectPreviousItem();
        }

        private void actQuickNavItemNext_Execute(ExecuteEventArgs ea)
        {
            if (_NavForm == null)
                return;
            _NavForm.SelectNextItem();
        }

        private void actQuickNavShowPreview_Execute(ExecuteEventArgs ea)
        {
            if (_NavForm == null)
                return;
            _NavForm.ShowQuickPreview();
        }

        private void actQuickNavCancel_Execute(ExecuteEventArgs ea)
        {
            if (_NavForm == null)
                return;
            // The form handles the cancel before it is disposed; reversing these two calls would
            // act on a disposed form.
            _NavForm.CancelQuickNav();
            DisposeQuickNavForm();
        }

        private void actQuickNavAccept_Execute(ExecuteEventArgs ea)
        {
            if (_NavForm == null)
                return;
            _NavForm.AcceptQuickNav();
            DisposeQuickNavForm();
        }

        private void actQuickNavSetFilter_Execute(ExecuteEventArgs ea)
        {
            if (_NavForm == null)
                return;
            string filterText = ea.Action.Parameters.GetString("filterText");
            // A missing parameter becomes an empty filter instead of null.
            if (filterText == null)
                filterText = String.Empty;
            _NavForm.SetFilterString(filterText);
        }
        #endregion

        #region SolutionParsed
        private void ehSolutionParsed(object sender, EventArgs e)
        {
            _SolutionParsed = true;
            LoadElementsIfNeeded();
        }
        #endregion
        #region AfterSolutionClosing
        private void ehAfterSolutionClosing()
        {
            _SolutionParsed = false;
            // The list is emptied but kept, so the next parse reloads into the same object.
            if (_ElementWrappers != null)
                _ElementWrappers.Clear();
        }
        #endregion
        private void EventNexus_TextBufferChanged(TextBufferChangedEventArgs ea)
        {
            // Any edit removes that buffer's file, looked up by full path, from the cached list.
            if (_ElementWrappers != null)
                _ElementWrappers.ExcludeFile(ea.TextBuffer.FullName);
        }
        private bool HasSingleMiscProject
        {
            get
            {
                SolutionElement solution = CodeRush.Source.ActiveSolution;
                if (solution == null)
                    return false;
                // Exactly one project is required; zero or several give false.
                if(solution.ProjectElements == null || solution.ProjectElements.Count != 1)
                    return false;
                ProjectElement project = solution.ProjectElements[0] as ProjectElement;
                return (project != null && project.IsMiscProject == true);
            }
        }
        private void ctxQuickNavActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // True only while a form exists and is visible; once DisposeQuickNavForm runs,
            // _NavForm is null and the context fails.
            ea.Satisfied = (_NavForm != null && _NavForm.Visible == true);
        }
    }
}
