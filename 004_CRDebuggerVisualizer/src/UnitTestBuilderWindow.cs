/*
 * A CodeRush tool window lists queued unit tests in a grid bound to an externally supplied
 * BindingList of TestToGenerate rows. Per-cell editors are picked from the row's test builder,
 * depending on whether it supports several tests per fixture. Edits cascade in a fixed order: a
 * project change refreshes provider, test type, file and method; a provider change refreshes type,
 * file and method; a type change refreshes file and method. Generated rows are read-only, and
 * double-clicking a row navigates to its test class or method. A hidden action, reached from the
 * row context menu, clears either all rows or only the generated ones.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.ToolWindows;
using DevExpress.ZenmeRix.PlugInCore;

using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraGrid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Mask;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Menu;

using System.Runtime.InteropServices;

#endregion

namespace CR_DebuggerVisualizer
{
    [Title("Unit Test Builder")]
    [Guid("887699ef-7b59-4d2f-b79f-d025104edb13")]
    public class UnitTestBuilderWindow : ToolWindowPlugIn
    {
        /// <summary>
        /// UpdateDescriptionLabel shows this text unless the bound list is non-empty and every row
        /// in it is generated.
        /// </summary>
        private const string STR_TestsToGenerate = "The following tests will be generated when the debug session ends:";
        private const string STR_TestsReady = "The following tests have been generated:";
        /// <summary>
        /// Set by InitializePlugIn and cleared in FinalizePlugIn; a second load only logs an error
        /// and then overwrites this reference.
        /// </summary>
        internal static UnitTestBuilderWindow Instance;
        /// <summary>
        /// Both comparers sort lookup dropdown lists by Name, ignoring case under the current
        /// culture.
        /// </summary>
        private readonly IComparer<TestItem<ProjectElement>> _ProjectNameComparer = new NameComparer<ProjectElement>();
        private readonly IComparer<TestItem<TypeDeclaration>> _TypeNameComparer = new NameComparer<TypeDeclaration>();
        /// <summary>
        /// The list shown in the grid, supplied through BindTests; ListChanged is subscribed only
        /// while this field holds the list.
        /// </summary>
        private BindingList<TestToGenerate> _Tests;

        private System.ComponentModel.IContainer components;
        private ZenmeRixEvents events;
        private GridControl gridTests;
        private GridView viewTests;
        private GridColumn colMethodCalled;
        private GridColumn colTestProject;
        private GridColumn colTestType;
        private GridColumn colTestMethod;
        private GridColumn colRemarks;
        private RepositoryItemLookUpEdit repProjects;
        private RepositoryItemMemoEdit repRemarks;
        private RepositoryItemLookUpEdit repProviders;
        private RepositoryItemLookUpEdit repTestTypes;
        private RepositoryItemButtonEdit repClassMethodName;
        private GridColumn colProvider;
        private RepositoryItemButtonEdit repUnavailable;
        private ToolTipController toolTipController;
        private LabelControl lblCreateTests;
        private GridColumn colIsGenerated;
        private RepositoryItemCheckEdit repIsGenerated;
        private ContextMenuStrip ctxGrid;
        private DevExpress.CodeRush.Core.Action actClearTests;

        public UnitTestBuilderWindow()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            // Logging does not stop the load; the newer window still replaces Instance below.
            if (Instance != null)
                Log.SendErrorWithStackTrace("Double loading toolwindow plugin");

            Instance = this;
            // Closes open cell editors before debugger commands; the handler is removed again in
            // FinalizePlugIn.
            EventNexus.CommandExecuting += EventNexus_CommandExecuting;
        }

        public override void FinalizePlugIn()
        {
            // The finally block clears Instance even if unsubscribing or base finalization throws.
            try
            {
                EventNexus.CommandExecuting -= EventNexus_CommandExecuting;
                base.FinalizePlugIn();
            }
            finally
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Binding the same list again returns early, so its handler is never attached twice. The
        /// old list is unhooked before the switch. Passing null unbinds the grid, and the label
        /// falls back to the to-generate text.
        /// </summary>
        internal void BindTests(BindingList<TestToGenerate> tests)
        {
            if (_Tests == tests)
                return;

            if (_Tests != null)
                _Tests.ListChanged -= TestsListChanged;

            _Tests = tests;
            gridTests.DataSource = tests;
            UpdateDescriptionLabel();

            if (_Tests != null)
                _Tests.ListChanged += TestsListChanged;
        }

        /// <summary>
        /// Newly added rows get empty placeholder project, type and file objects built from null.
        /// Later code can then read Existing, Name or DisplayName on them without finding a null.
        /// </summary>
        private void TestsListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                TestToGenerate testToGenerate = _Tests[e.NewIndex];
                if (testToGenerate.TestProject == null)
                    testToGenerate.TestProject = new TestProject(null);

                if (testToGenerate.TestType == null)
                    testToGenerate.TestType = new TestType(null);

                if (testToGenerate.TestFile == null)
                    testToGenerate.TestFile = new TestFile(null);

                // A count of one after an add means this is the only row, so columns are
                // best-fitted once, when the list goes from empty to one row.
                if (_Tests.Count == 1)
                    viewTests.BestFitColumns();
            }

            // Runs for every change type, including removals and resets, so the label tracks
            // IsGenerated flips too.
            UpdateDescriptionLabel();
        }

        /// <summary>
        /// Materialized into a list so callers can use Contains, FirstOrDefault and Count on it.
        /// </summary>
        private List<UnitTestProvider> GetProvidersFor(ProjectElement project)
        {
            IEnumerable<UnitTestProvider> providers = UnitTestsHelper.GetProviders(project);
            return providers.ToList();
        }

        private void EventNexus_CommandExecuting(CommandExecutingEventArgs ea)
        {
            if (string.IsNullOrEmpty(ea.CommandName))
                return;

            // Any command whose name starts with "Debug." closes the grid's active editor, so a
            // cell edit in progress does not stay open while the debugger command runs.
            if (ea.CommandName.StartsWith("Debug."))
                viewTests.CloseEditor();
        }

        /// <summary>
        /// Display-time editor for the generated column: generated rows use the check editor with
        /// its image, and every other row uses repUnavailable, which shows the "n/a" prompt for
        /// empty values.
        /// </summary>
        private void viewTests_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.Column != colIsGenerated)
                return;

            TestToGenerate testToGenerate = viewTests.GetRow(e.RowHandle) as TestToGenerate;
            if (testToGenerate != null && testToGenerate.IsGenerated)
                e.RepositoryItem = repIsGenerated;
            else
                e.RepositoryItem = repUnavailable;
        }

        /// <summary>
        /// Editing-time editors. For the type and method columns, a row whose provider yields no
        /// builder gets repUnavailable for both. With several tests per fixture, type becomes a
        /// lookup and method a typed name; otherwise type becomes a typed name and method is
        /// unavailable.
        /// </summary>
        private void viewTests_CustomRowCellEditForEditing(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.Column == colTestProject)
            {
                e.RepositoryItem = repProjects;
            }
            else if (e.Column == colProvider)
            {
                e.RepositoryItem = repProviders;
            }
            else if (e.Column == colTestType || e.Column == colTestMethod)
            {
                UnitTestProvider provider = viewTests.GetRowCellValue(e.RowHandle, colProvider) as UnitTestProvider;
                ITestBuilder builder = UnitTestsHelper.GetTestBuilder(provider);
                if (builder == null)
                    e.RepositoryItem = repUnavailable;
                else if (e.Column == colTestType)
                {
                    if (builder.SupportsMultipleTestsPerFixture)
                        e.RepositoryItem = repTestTypes;
                    else
                        e.RepositoryItem = repClassMethodName;

                }
                else if (e.Column == colTestMethod)
                {
                    if (builder.SupportsMultipleTestsPerFixture)
                        e.RepositoryItem = repClassMethodName;
                    else
                        e.RepositoryItem = repUnavailable;
                }
            }
        }

        private void viewTests_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // The generated column shows no text, so only the check image appears.
            if (e.Column == colIsGenerated)
            {
                e.DisplayText = string.Empty;
                return;
            }

            if (e.Column == colTestProject)
            {
                // The remaining columns hold objects, so each one shows its display name, or empty
                // text when the value is null.
                TestProject testProject = e.Value as TestProject;
                if (testProject == null)
                    e.DisplayText = string.Empty;
                else
                    e.DisplayText = testProject.DisplayName;
            }
            else if (e.Column == colProvider)
            {
                UnitTestProvider provider = e.Value as UnitTestProvider;
                if (provider == null)
                    e.DisplayText = string.Empty;
                else
                    e.DisplayText = provider.ProviderName;
            }
            else if (e.Column == colTestType)
            {
                TestType testType = e.Value as TestType;
                if (testType == null)
                    e.DisplayText = string.Empty;
                else
                    e.DisplayText = testType.DisplayName;
            }
        }

        /// <summary>
        /// Editing is refused for generated rows and for focused rows that are not TestToGenerate
        /// items.
        /// </summary>
        private void viewTests_ShowingEditor(object sender, CancelEventArgs e)
        {
            TestToGenerate testToGenerate = viewTests.GetFocusedRow() as TestToGenerate;
            if (testToGenerate == null || testToGenerate.IsGenerated)
                e.Cancel = true;
        }

        /// <summary>
        /// Lookup data sources are filled only when an editor opens, from the focused row's own
        /// candidates. The active editor's Properties are matched to the repository items by Name.
        /// </summary>
        private void viewTests_ShownEditor(object sender, EventArgs e)
        {
            GridColumn column = viewTests.FocusedColumn;
            if (column != colTestProject && column != colProvider && column != colTestType)
                return;

            LookUpEdit lookupEditor = viewTests.ActiveEditor as LookUpEdit;
            if (lookupEditor == null)
                return;

            TestToGenerate testToGenerate = viewTests.GetFocusedRow() as TestToGenerate;
            if (testToGenerate == null)
                return;

            if (lookupEditor.Properties.Name == repProjects.Name)
            {
                List<TestProject> projects = new List<TestProject>(testToGenerate.PossibleTestProjects);
                projects.Sort(_ProjectNameComparer);
                lookupEditor.Properties.DataSource = projects;
                // The dropdown height is capped at ten rows: 3 projects show 3 rows, 25 show 10.
                lookupEditor.Properties.DropDownRows = Math.Min(10, projects.Count);
            }
            else if (lookupEditor.Properties.Name == repProviders.Name)
            {
                List<UnitTestProvider> providers = GetProvidersFor(testToGenerate.TestProject.Existing);
                lookupEditor.Properties.DataSource = providers;
                lookupEditor.Properties.DropDownRows = Math.Min(10, providers.Count);
            }
            else if (lookupEditor.Properties.Name == repTestTypes.Name)
            {
                // The sorted copy gets one extra entry at the end: the row's current
                // not-yet-existing type if it has one, else a fresh empty type. For example,
                // possible [B, A] becomes [A, B, new].
                List<TestType> testTypes = new List<TestType>(testToGenerate.PossibleTestTypes);
                testTypes.Sort(_TypeNameComparer);
                if (testToGenerate.TestType != null && testToGenerate.TestType.Existing == null)
                    testTypes.Add(testToGenerate.TestType);
                else
                    testTypes.Add(new TestType(null));

                lookupEditor.Properties.DataSource = testTypes;
                lookupEditor.Properties.DropDownRows = Math.Min(10, testTypes.Count);

                // Typing is allowed only while the row's type is a new one; existing types can
                // only be picked from the list.
                if (testToGenerate.TestType == null || testToGenerate.TestType.Existing != null)
                    lookupEditor.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
                else
                    lookupEditor.Properties.TextEditStyle = TextEditStyles.Standard;
            }
        }


        private void repProjects_EditValueChanged(object sender, EventArgs e)
        {
            // PostEditor pushes the chosen value into the row first, so the update methods read
            // the new selection.
            viewTests.PostEditor();

            TestToGenerate testToGenerate = viewTests.GetFocusedRow() as TestToGenerate;
            if (testToGenerate == null)
                return;

            // Order matters: the provider decides the builder that type and method use, and the
            // file is derived from the chosen type.
            UpdateTestProvider(testToGenerate);
            UpdateTestType(testToGenerate);
            UpdateTestFile(testToGenerate);
            UpdateTestMethod(testToGenerate);
        }

        private void repProviders_EditValueChanged(object sender, EventArgs e)
        {
            viewTests.PostEditor();

            TestToGenerate testToGenerate = viewTests.GetFocusedRow() as TestToGenerate;
            if (testToGenerate == null)
                return;

            // The project is unchanged here, so only the provider-dependent values are recomputed.
            UpdateTestType(testToGenerate);
            UpdateTestFile(testToGenerate);
            UpdateTestMethod(testToGenerate);
        }

        private void repTestTypes_EditValueChanged(object sender, EventArgs e)
        {
            viewTests.PostEditor();

            TestToGenerate testToGenerate = viewTests.GetFocusedRow() as TestToGenerate;
            if (testToGenerate == null)
                return;

            UpdateTestFile(testToGenerate);
            UpdateTestMethod(testToGenerate);

            // Choosing the new-type entry switches to free text and reopens the editor, so its
            // name can be typed at once.
            if (testToGenerate.TestType != null && testToGenerate.TestType.Existing == null)
            {
                repTestTypes.TextEditStyle = TextEditStyles.Standard;
                viewTests.ShowEditor();
            }
            else
            {
                repTestTypes.TextEditStyle = TextEditStyles.DisableTextEditor;
            }
        }

        /// <summary>
        /// Handles text typed into the type lookup that matches no list item. It renames the
        /// focused row's TestType: spaces are removed and the naming convention is applied, so "my
        /// test" becomes "mytest" before FormatName. Handled lets the lookup accept the value.
        /// </summary>
        private void repTestTypes_ProcessNewValue(object sender, ProcessNewValueEventArgs e)
        {
            TestToGenerate testToGenerate = viewTests.GetFocusedRow() as TestToGenerate;
            if (testToGenerate == null)
                return;

            ITestBuilder builder = UnitTestsHelper.GetTestBuilder(testToGenerate.Provider);
            if (builder == null)
                return;

            TestType testType = (TestType)viewTests.GetFocusedRowCellValue(colTestType);
            testType.DisplayName = builder.NamingConvention.FormatName((e.DisplayValue ?? string.Empty).ToString().Replace(" ", string.Empty));
            e.DisplayValue = testType.DisplayName;
            e.Handled = true;
        }

        /// <summary>
        /// Keeps the current provider if the project still offers it; otherwise it takes the first
        /// offered one, or null when there are none. Rows without an existing project are left
        /// untouched.
        /// </summary>
        private void UpdateTestProvider(TestToGenerate testToGenerate)
        {
            if (testToGenerate.TestProject == null || testToGenerate.TestProject.Existing == null)
                return;

            List<UnitTestProvider> providers = GetProvidersFor(testToGenerate.TestProject.Existing);
            if (providers.Contains(testToGenerate.Provider))
                return;

            testToGenerate.Provider = providers.FirstOrDefault();
        }

        /// <summary>
        /// Two paths. Without an existing project, or for a one-test-per-fixture builder, no
        /// existing types are searched: an existing or invalidly named type is replaced by a new
        /// type named by the builder, and the candidates are cleared. A null TestType stays null on
        /// that path. Otherwise, the project's matching test types become the candidates, and the
        /// best one is used, or a new named type if none is found.
        /// </summary>
        private void UpdateTestType(TestToGenerate testToGenerate)
        {
            ITestBuilder builder = UnitTestsHelper.GetTestBuilder(testToGenerate.Provider);
            if (builder == null)
                return;

            if (testToGenerate.TestProject == null || testToGenerate.TestProject.Existing == null || !builder.SupportsMultipleTestsPerFixture)
            {
                if (testToGenerate.TestType != null)
                {
                    if (testToGenerate.TestType.Existing != null || !builder.NamingConvention.IsValid(testToGenerate.TestType.Name))
                    {
                        testToGenerate.TestType = new TestType(null);
                        testToGenerate.TestType.Name = builder.GetTestTypeName(testToGenerate.TestedTypeName, testToGenerate.MethodName);
                        testToGenerate.PossibleTestTypes.Clear();
                    }
                }
                return;
            }

            IEnumerable<TestType> possibleTestTypes = UnitTestsHelper.FindTestTypes(testToGenerate.TestProject.Existing, testToGenerate.Provider, testToGenerate.TestedTypeFullName);
            testToGenerate.PossibleTestTypes = possibleTestTypes.ToList();
            TestType testType = UnitTestsHelper.FindProjectBestTestType(possibleTestTypes);

            if (testType == null)
            {
                testType = new TestType(null);
                testType.Name = builder.GetTestTypeName(testToGenerate.TestedTypeName, testToGenerate.MethodName);
            }
            testToGenerate.TestType = testType;
        }

        /// <summary>
        /// The file follows the type: an existing type supplies its FileNode, and a new or missing
        /// type gets an empty placeholder file.
        /// </summary>
        private void UpdateTestFile(TestToGenerate testToGenerate)
        {
            if (testToGenerate.TestType == null || testToGenerate.TestType.Existing == null)
                testToGenerate.TestFile = new TestFile(null);
            else
                testToGenerate.TestFile = new TestFile(testToGenerate.TestType.Existing.FileNode);
        }

        /// <summary>
        /// One-test-per-fixture builders get a null method name, matching the unavailable editor.
        /// Otherwise the builder derives the name from the tested type and method, replacing any
        /// name typed earlier.
        /// </summary>
        private void UpdateTestMethod(TestToGenerate testToGenerate)
        {
            ITestBuilder builder = UnitTestsHelper.GetTestBuilder(testToGenerate.Provider);
            if (builder == null)
                return;

            if (!builder.SupportsMultipleTestsPerFixture)
            {
                testToGenerate.TestMethodName = null;
                return;
            }

            testToGenerate.TestMethodName = builder.GetTestMethodName(testToGenerate.TestedTypeName, testToGenerate.MethodName);
        }

        /// <summary>
        /// The type cell holds a TestType object; the text editor shows its Name instead.
        /// </summary>
        private void repClassMethodName_FormatEditValue(object sender, ConvertEditValueEventArgs e)
        {
            TestType testType = e.Value as TestType;
            if (testType != null)
            {
                e.Value = testType.Name;
                e.Handled = true;
            }
        }

        /// <summary>
        /// The reverse of FormatEditValue. In the type column, typed text becomes the Name of the
        /// row's new TestType, and that object is returned so the cell keeps an object rather than
        /// a string. Existing types and values that are already TestType objects pass through. In
        /// the method column, the value becomes a formatted string with spaces removed.
        /// </summary>
        private void repClassMethodName_ParseEditValue(object sender, ConvertEditValueEventArgs e)
        {
            TestToGenerate testToGenerate = viewTests.GetFocusedRow() as TestToGenerate;
            if (testToGenerate == null)
                return;

            ITestBuilder builder = UnitTestsHelper.GetTestBuilder(testToGenerate.Provider);
            if (builder == null)
                return;

            if (viewTests.FocusedColumn == colTestType)
            {
                TestType testType = viewTests.GetFocusedRowCellValue(colTestType) as TestType;
                if (testType == null || testType.Existing != null)
                    return;

                if (e.Value is TestType)
                    return;

                testType.Name = builder.NamingConvention.FormatName((e.Value ?? string.Empty).ToString().Replace(" ", string.Empty));
                e.Value = testType;
                e.Handled = true;
            }
            else if (viewTests.FocusedColumn == colTestMethod)
            {
                e.Value = builder.NamingConvention.FormatName((e.Value ?? string.Empty).ToString().Replace(" ", string.Empty));
            }
        }

        /// <summary>
        /// New types display their Name; existing ones fall through to the lookup's DisplayName
        /// member.
        /// </summary>
        private void repTestTypes_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            TestType testType = e.Value as TestType;
            if (testType == null || testType.Existing != null)
                return;

            e.DisplayText = testType.Name;
        }

        /// <summary>
        /// Fills the unbound read-only column; tested type "Parser" with method "Parse" shows
        /// "Parser.Parse". Writes back to the column are ignored.
        /// </summary>
        private void viewTests_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            if (e.Column != colMethodCalled || e.IsSetData)
                return;

            TestToGenerate testToGenerate = e.Row as TestToGenerate;
            if (testToGenerate == null)
                return;

            e.Value = testToGenerate.TestedTypeName + "." + testToGenerate.MethodName;
        }

        /// <summary>
        /// Tooltip ids join a column prefix and the row handle, so each cell counts as a distinct
        /// object; for example, row 3 gives "called3".
        /// </summary>
        private void toolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl != gridTests)
                return;

            ToolTipControlInfo info = null;
            GridHitInfo hi = viewTests.CalcHitInfo(e.ControlMousePosition);
            if (hi.InRowCell)
            {
                if (hi.Column == colMethodCalled)
                {
                    object id = "called" + hi.RowHandle.ToString();
                    TestToGenerate testToGenerate = viewTests.GetRow(hi.RowHandle) as TestToGenerate;
                    if (testToGenerate != null)
                    {
                        // The tooltip has two lines: the full type and method name with the
                        // runtime arguments, then the tested type's file name.
                        string tooltip = testToGenerate.TestedTypeFullName +
                                         "." +
                                         testToGenerate.MethodName +
                                         testToGenerate.FormatRuntimeArguments() +
                                         Environment.NewLine +
                                         testToGenerate.TestedTypeFileName;
                        info = new ToolTipControlInfo(id, tooltip);
                    }
                }
                else if (hi.Column == colIsGenerated)
                {
                    object id = "generated" + hi.RowHandle.ToString();
                    TestToGenerate testToGenerate = viewTests.GetRow(hi.RowHandle) as TestToGenerate;
                    // The generated column only gets a tooltip on rows whose test is already
                    // generated.
                    if (testToGenerate != null && testToGenerate.IsGenerated)
                        info = new ToolTipControlInfo(id, "This test is already generated");
                }
            }

            if (info != null)
                e.Info = info;
        }

        /// <summary>
        /// Acts only on double clicks. The project comes from Existing, or by name from the active
        /// solution; the type is the first project type with a matching name. Any missing piece
        /// ends the method without navigating.
        /// </summary>
        private void viewTests_RowClick(object sender, RowClickEventArgs e)
        {
            if (e.Clicks != 2)
                return;

            TestToGenerate testToGenerate = viewTests.GetRow(e.RowHandle) as TestToGenerate;
            if (testToGenerate == null)
                return;

            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null)
                return;

            ProjectElement project = testToGenerate.TestProject.Existing;
            if (project == null)
                project = solution.GetProject(testToGenerate.TestProject.Name);
            if (project == null)
                return;

            TypeDeclaration typeDecl = null;
            foreach (TypeDeclaration decl in project.AllTypes)
            {
                if (decl.Name == testToGenerate.TestType.Name)
                {
                    typeDecl = decl;
                    break;
                }
            }

            if (typeDecl == null)
                return;

            ITestBuilder builder = UnitTestsHelper.GetTestBuilder(testToGenerate.Provider);
            if (builder == null)
                return;

            // One-test-per-fixture builders have no method name, so navigation goes to the class
            // itself.
            if (!builder.SupportsMultipleTestsPerFixture)
            {
                CodeRush.Navigation.Navigate(typeDecl, true);
                return;
            }

            LanguageElement methodDecl = typeDecl.FindChildByName(testToGenerate.TestMethodName);
            if (methodDecl == null)
                return;

            CodeRush.Navigation.Navigate(methodDecl, true);
        }

        /// <summary>
        /// Row menus are replaced with two entries: Clear All is enabled when any rows exist, and
        /// Clear All Generated when any row is generated. Other menu types are left unchanged.
        /// </summary>
        private void viewTests_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            if (_Tests == null)
                return;

            if (e.MenuType == GridMenuType.Row)
            {
                e.Menu.Items.Clear();
                DXMenuItem clearItem = new DXMenuItem("Clear All", ClearAllTests);
                clearItem.Enabled = _Tests.Count > 0;
                e.Menu.Items.Add(clearItem);

                DXMenuItem clearGUtItem = new DXMenuItem("Clear All Generated", ClearGeneratedTests);
                clearGUtItem.Enabled = _Tests.Any(t => t.IsGenerated);
                e.Menu.Items.Add(clearGUtItem);
            }
        }

        private void ClearAllTests(object sender, EventArgs e)
        {
            try
            {
                // Both menu entries run the action with a parameter string, so menu and action
                // share one clearing path; exceptions are logged rather than rethrown.
                actClearTests.DoExecute("All");
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        private void ClearGeneratedTests(object sender, EventArgs e)
        {
            try
            {
                actClearTests.DoExecute("Generated");
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        private void actClearTests_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            // The action is available only while a bound list has at least one row.
            ea.Available = _Tests != null && _Tests.Any();
        }

        private void actClearTests_Execute(ExecuteEventArgs ea)
        {
            Parameter clearParameter = ea.Action.Parameters["clear"];
            // A missing or non-string parameter value means "All"; any value other than "All", not
            // only "Generated", removes generated rows only.
            string clear = clearParameter != null ? clearParameter.Value as string : "All";
            if (clear == null)
                clear = "All";
            var tests = _Tests;

            if (tests == null)
                return;

            // List events are suppressed for the bulk removal, so the grid and the ListChanged
            // handler are not triggered per row.
            tests.RaiseListChangedEvents = false;
            try
            {
                if (clear == "All")
                    tests.Clear();
                else
                {
                    // The loop runs backwards, so RemoveAt does not shift rows that are not yet
                    // visited.
                    for (int i = tests.Count - 1; i >= 0; i--)
                        if (tests[i].IsGenerated)
                            tests.RemoveAt(i);
                }
            }
            finally
            {
                // Because ListChanged handlers did not fire, the grid and label are refreshed
                // explicitly, even if removal throws.
                tests.RaiseListChangedEvents = true;
                viewTests.RefreshData();
                UpdateDescriptionLabel();
            }
        }

        private void UpdateDescriptionLabel()
        {
            BindingList<TestToGenerate> tests = _Tests;
            // A null or empty list keeps the to-generate text; the ready text needs at least one
            // row, with every row generated.
            if (tests != null && tests.Any() && tests.All(t => t.IsGenerated))
                lblCreateTests.Text = STR_TestsReady;
            else
                lblCreateTests.Text = STR_TestsToGenerate;
        }

        /// <summary>
        /// Disposes the component container that owns events, tooltips, the context menu and the
        /// action.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: every component is wrapped in BeginInit and EndInit. Project, type
        /// and method editors are mostly chosen per row by the CustomRowCellEdit handlers. The
        /// optional "clear" parameter, default "All", is what actClearTests_Execute reads.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            Parameter clearParameter = new Parameter(new StringParameterType());
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UnitTestBuilderWindow));
            events = new ZenmeRixEvents(components);
            gridTests = new GridControl();
            viewTests = new GridView();
            colIsGenerated = new GridColumn();
            colMethodCalled = new GridColumn();
            colTestProject = new GridColumn();
            colProvider = new GridColumn();
            repProviders = new RepositoryItemLookUpEdit();
            colTestType = new GridColumn();
            colTestMethod = new GridColumn();
            repUnavailable = new RepositoryItemButtonEdit();
            colRemarks = new GridColumn();
            repRemarks = new RepositoryItemMemoEdit();
            repProjects = new RepositoryItemLookUpEdit();
            repTestTypes = new RepositoryItemLookUpEdit();
            repClassMethodName = new RepositoryItemButtonEdit();
            repIsGenerated = new RepositoryItemCheckEdit();
            toolTipController = new ToolTipController(components);
            lblCreateTests = new LabelControl();
            ctxGrid = new ContextMenuStrip(components);
            actClearTests = new DevExpress.CodeRush.Core.Action(components);
            ((ISupportInitialize)Images16x16).BeginInit();
            ((ISupportInitialize)events).BeginInit();
            ((ISupportInitialize)gridTests).BeginInit();
            ((ISupportInitialize)viewTests).BeginInit();
            ((ISupportInitialize)repProviders).BeginInit();
            ((ISupportInitialize)repUnavailable).BeginInit();
            ((ISupportInitialize)repRemarks).BeginInit();
            ((ISupportInitialize)repProjects).BeginInit();
            ((ISupportInitialize)repTestTypes).BeginInit();
            ((ISupportInitialize)repClassMethodName).BeginInit();
            ((ISupportInitialize)repIsGenerated).BeginInit();
            ((ISupportInitialize)actClearTests).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            SuspendLayout();

            // gridTests
            gridTests.Dock = DockStyle.Fill;
            gridTests.Location = new Point(0, 23);
            gridTests.MainView = viewTests;
            gridTests.Name = "gridTests";
            gridTests.RepositoryItems.AddRange(new RepositoryItem[] { repProjects, repProviders, repTestTypes, repClassMethodName, repRemarks, repUnavailable, repIsGenerated });
            gridTests.Size = new Size(566, 335);
            gridTests.TabIndex = 0;
            gridTests.ToolTipController = toolTipController;
            gridTests.ViewCollection.AddRange(new BaseView[] { viewTests });

            // viewTests
            viewTests.Columns.AddRange(new GridColumn[] { colIsGenerated, colMethodCalled, colTestProject, colProvider, colTestType, colTestMethod, colRemarks });
            viewTests.GridControl = gridTests;
            viewTests.Images = Images16x16;
            viewTests.Name = "viewTests";
            viewTests.OptionsCustomization.AllowQuickHideColumns = false;
            viewTests.OptionsMenu.EnableFooterMenu = false;
            viewTests.OptionsMenu.EnableGroupPanelMenu = false;
            viewTests.OptionsMenu.ShowAddNewSummaryItem = DefaultBoolean.False;
            viewTests.OptionsMenu.ShowAutoFilterRowItem = false;
            viewTests.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
            viewTests.OptionsMenu.ShowGroupSortSummaryItems = false;
            viewTests.OptionsMenu.ShowSplitItem = false;
            viewTests.OptionsNavigation.AutoFocusNewRow = true;
            viewTests.OptionsView.ShowDetailButtons = false;
            viewTests.OptionsView.ShowGroupPanel = false;
            viewTests.RowClick += viewTests_RowClick;
            viewTests.CustomRowCellEdit += viewTests_CustomRowCellEdit;
            viewTests.CustomRowCellEditForEditing += viewTests_CustomRowCellEditForEditing;
            viewTests.PopupMenuShowing += viewTests_PopupMenuShowing;
            viewTests.ShowingEditor += viewTests_ShowingEditor;
            viewTests.ShownEditor += viewTests_ShownEditor;
            viewTests.CustomUnboundColumnData += viewTests_CustomUnboundColumnData;
            viewTests.CustomColumnDisplayText += viewTests_CustomColumnDisplayText;

            // colIsGenerated
            colIsGenerated.FieldName = "IsGenerated";
            colIsGenerated.MaxWidth = 20;
            colIsGenerated.Name = "colIsGenerated";
            colIsGenerated.OptionsColumn.AllowEdit = false;
            colIsGenerated.OptionsColumn.FixedWidth = true;
            colIsGenerated.OptionsColumn.ReadOnly = true;
            colIsGenerated.OptionsColumn.ShowCaption = false;
            colIsGenerated.Visible = true;
            colIsGenerated.VisibleIndex = 0;
            colIsGenerated.Width = 20;

            // colMethodCalled
            colMethodCalled.Caption = "Method Called";
            colMethodCalled.FieldName = "MethodCalled";
            colMethodCalled.Name = "colMethodCalled";
            colMethodCalled.OptionsColumn.AllowEdit = false;
            colMethodCalled.OptionsColumn.ReadOnly = true;
            colMethodCalled.UnboundType = UnboundColumnType.String;
            colMethodCalled.Visible = true;
            colMethodCalled.VisibleIndex = 1;
            colMethodCalled.Width = 102;

            // colTestProject
            colTestProject.Caption = "Test Project";
            colTestProject.FieldName = "TestProject";
            colTestProject.Name = "colTestProject";
            colTestProject.Visible = true;
            colTestProject.VisibleIndex = 5;
            colTestProject.Width = 109;

            // colProvider
            colProvider.Caption = "Framework";
            colProvider.ColumnEdit = repProviders;
            colProvider.FieldName = "Provider";
            colProvider.Name = "colProvider";

            // repProviders
            repProviders.AutoHeight = false;
            repProviders.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            repProviders.Columns.AddRange(new LookUpColumnInfo[] { new LookUpColumnInfo("ProviderName", "Name", 20, FormatType.None, "", true, HorzAlignment.Default, ColumnSortOrder.Ascending) });
            repProviders.DisplayMember = "ProviderName";
            repProviders.Name = "repProviders";
            repProviders.ShowFooter = false;
            repProviders.ShowHeader = false;
            repProviders.EditValueChanged += repProviders_EditValueChanged;

            // colTestType
            colTestType.Caption = "Test Class";
            colTestType.FieldName = "TestType";
            colTestType.Name = "colTestType";
            colTestType.Visible = true;
            colTestType.VisibleIndex = 3;
            colTestType.Width = 102;

            // colTestMethod
            colTestMethod.Caption = "Test Method";
            colTestMethod.ColumnEdit = repUnavailable;
            colTestMethod.FieldName = "TestMethodName";
            colTestMethod.Name = "colTestMethod";
            colTestMethod.Visible = true;
            colTestMethod.VisibleIndex = 2;
            colTestMethod.Width = 102;

            // repUnavailable
            repUnavailable.AutoHeight = false;
            repUnavailable.Name = "repUnavailable";
            repUnavailable.NullValuePrompt = "n/a";
            repUnavailable.NullValuePromptShowForEmptyValue = true;
            repUnavailable.TextEditStyle = TextEditStyles.DisableTextEditor;

            // colRemarks
            colRemarks.Caption = "Remarks";
            colRemarks.ColumnEdit = repRemarks;
            colRemarks.FieldName = "Remarks";
            colRemarks.Name = "colRemarks";
            colRemarks.Visible = true;
            colRemarks.VisibleIndex = 4;
            colRemarks.Width = 102;

            // repRemarks
            repRemarks.Name = "repRemarks";

            // repProjects
            repProjects.AutoHeight = false;
            repProjects.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            repProjects.Columns.AddRange(new LookUpColumnInfo[] { new LookUpColumnInfo("DisplayName", "Name") });
            repProjects.DisplayMember = "DisplayName";
            repProjects.Name = "repProjects";
            repProjects.ShowFooter = false;
            repProjects.ShowHeader = false;
            repProjects.EditValueChanged += repProjects_EditValueChanged;

            // repTestTypes
            repTestTypes.AutoHeight = false;
            repTestTypes.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            repTestTypes.Columns.AddRange(new LookUpColumnInfo[] { new LookUpColumnInfo("DisplayName", "Name") });
            repTestTypes.DisplayMember = "DisplayName";
            repTestTypes.Name = "repTestTypes";
            repTestTypes.ShowFooter = false;
            repTestTypes.ShowHeader = false;
            repTestTypes.ProcessNewValue += repTestTypes_ProcessNewValue;
            repTestTypes.EditValueChanged += repTestTypes_EditValueChanged;
            repTestTypes.CustomDisplayText += repTestTypes_CustomDisplayText;

            // repClassMethodName
            repClassMethodName.AutoHeight = false;
            repClassMethodName.Mask.EditMask = "\\w*";
            repClassMethodName.Mask.MaskType = MaskType.RegEx;
            repClassMethodName.Mask.ShowPlaceHolders = false;
            repClassMethodName.Name = "repClassMethodName";
            repClassMethodName.ParseEditValue += repClassMethodName_ParseEditValue;
            repClassMethodName.FormatEditValue += repClassMethodName_FormatEditValue;

            // repIsGenerated
            repIsGenerated.AutoHeight = false;
            repIsGenerated.Caption = "";
            repIsGenerated.CheckStyle = CheckStyles.UserDefined;
            repIsGenerated.ImageIndexChecked = 459;
            repIsGenerated.Images = Images16x16;
            repIsGenerated.Name = "repIsGenerated";

            // toolTipController
            toolTipController.GetActiveObjectInfo += toolTipController_GetActiveObjectInfo;

            // lblCreateTests
            lblCreateTests.Dock = DockStyle.Top;
            lblCreateTests.Location = new Point(0, 0);
            lblCreateTests.Name = "lblCreateTests";
            lblCreateTests.Padding = new Padding(5, 5, 0, 5);
            lblCreateTests.Size = new Size(329, 23);
            lblCreateTests.TabIndex = 1;
            lblCreateTests.Text = STR_TestsToGenerate;

            // ctxGrid
            ctxGrid.Name = "ctxGrid";
            ctxGrid.Size = new Size(61, 4);

            // actClearTests
            actClearTests.ActionName = "UnitTestBuilderClearTests";
            actClearTests.ButtonText = "Clear UTB";
            actClearTests.CommonMenu = VsCommonBar.None;
            actClearTests.Description = "Clears tests from Unit Test Builder tool window";
            actClearTests.ImageBackColor = Color.Empty;
            clearParameter.DefaultValue = "All";
            clearParameter.Description = "All or Generated";
            clearParameter.Name = "clear";
            clearParameter.Optional = true;
            actClearTests.Parameters.Add(clearParameter);
            actClearTests.ToolbarItem.ButtonIsPressed = false;
            actClearTests.ToolbarItem.Caption = null;
            actClearTests.ToolbarItem.Image = null;
            actClearTests.UseFeatureUI = false;
            actClearTests.VisibleToUsers = false;
            actClearTests.Execute += actClearTests_Execute;
            actClearTests.CheckAvailability += actClearTests_CheckAvailability;

            // UnitTestBuilderWindow
            Controls.Add(gridTests);
            Controls.Add(lblCreateTests);
            ImageIndex = (IntSerializedObject)resources.GetObject("$this.ImageIndex");
            Name = "UnitTestBuilderWindow";
            Size = new Size(566, 358);
            ((ISupportInitialize)Images16x16).EndInit();
            ((ISupportInitialize)events).EndInit();
            ((ISupportInitialize)gridTests).EndInit();
            ((ISupportInitialize)viewTests).EndInit();
            ((ISupportInitialize)repProviders).EndInit();
            ((ISupportInitialize)repUnavailable).EndInit();
            ((ISupportInitialize)repRemarks).EndInit();
            ((ISupportInitialize)repProjects).EndInit();
            ((ISupportInitialize)repTestTypes).EndInit();
            ((ISupportInitialize)repClassMethodName).EndInit();
            ((ISupportInitialize)repIsGenerated).EndInit();
            ((ISupportInitialize)actClearTests).EndInit();
            ((ISupportInitialize)this).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Null items sort before non-null ones, two nulls are equal, and names compare
        /// case-insensitively under the current culture.
        /// </summary>
        private sealed class NameComparer<T> : IComparer<TestItem<T>>
            where T : LanguageElement
        {
            #region IComparer<TestItem> Members

            public int Compare(TestItem<T> x, TestItem<T> y)
            {
                if (x == null && y == null)
                    return 0;

                if (x == null) return -1;
                if (y == null) return 1;

                return StringComparer.CurrentCultureIgnoreCase.Compare(x.Name, y.Name);
            }

            #endregion
        }

        /// <summary>
        /// Shows the window through the Guid attribute on this class, the same id HideWindow uses.
        /// </summary>
        public static EnvDTE.Window ShowWindow()
        {
            return CodeRush.ToolWindows.Show(typeof(UnitTestBuilderWindow).GUID);
        }

        public static EnvDTE.Window HideWindow()
        {
            return CodeRush.ToolWindows.Hide(typeof(UnitTestBuilderWindow).GUID);
        }
    }
}
