/*
 * Registers fourteen CodeRush editor actions for showing debug-time values and hands each one to
 * imported engine and service objects. InitializeComponent creates every Action inside one shared
 * container and attaches an Execute handler and a CheckAvailability handler to each. Availability
 * handlers enable commands based on a running debug session, an active expression visualizer, a
 * value update in progress, or the general display options. The imported members are filled by MEF
 * composition, and handlers use them without null checks, so composition must finish before any
 * action runs.
 */
using System;
using System.ComponentModel;

using DevExpress.CodeRush.Engine;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Actions;
using Action = DevExpress.CodeRush.Engine.Action;

namespace DevExpress.CodeRush.DebugVisualizer
{
    public class DebugVisualizerPlugIn : DevExpress.CodeRush.Engine.StandardPlugIn
    {
        /// <summary>
        /// Owns every Action created in InitializeComponent, so disposing it in Dispose releases
        /// all fourteen together.
        /// </summary>
        private IContainer components;
        private Action cmdOpenExpressionVisualizer;
        private Action cmdMoveCurrentValueTop;
        private Action cmdMoveCurrentValueUp;
        private Action cmdMoveCurrentValueLeft;
        private Action cmdMoveCurrentValueRight;
        private Action cmdMoveCurrentValueDown;
        private Action cmdToggleCurrentValue;
        private Action cmdFocusNextExpression;
        private Action cmdFocusPreviousExpression;
        private Action cmdCloseExpressionVisualizer;
        private Action cmdShowHiddenValues;
        private Action cmdShowDataTip;
        private Action cmdToggleExpressionValuesVisibility;
        private Action cmdEvaluateExpression;

        public static readonly object Tag = new object();

        public DebugVisualizerPlugIn()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // The container is released only on the disposing path, following the standard dispose
            // pattern.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Imports

        [Import]
        internal IActiveContextServices context { get; set; }

        [Import]
        internal IDebugVisualizerEngine debugVisualizerEngine { get; set; }

        [Import]
        internal IExpressionVisualizerEngine expressionVisualizerEngine { get; set; }

        [Import]
        internal IDebugVisualizerService debugVisualizerService { get; set; }

        #endregion

        #region Register Actions

        private void cmdOpenExpressionVisualizer_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            // Both the stored option and the engine's own check must pass, so after
            // ToggleExpressionValuesVisibility hides values, this stays unavailable even during
            // debugging.
            ea.Available = debugVisualizerService.OptionsProvider.GeneralOptions.ShowVariableAndExpressionValues
                && expressionVisualizerEngine.CanActivate();
        }

        /// <summary>
        /// Shared by the move, focus and close actions, which are enabled only while the visualizer
        /// is active in the current view and are disabled while the service reports it is updating
        /// values.
        /// </summary>
        private void cmdExpressionVisualizerActive_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            ea.Available = expressionVisualizerEngine.IsActiveInCurrentView
                && !debugVisualizerService.IsUpdatingValues;
        }

        private void cmdToggleCurrentValue_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            // Unlike the shared check, this ignores IsUpdatingValues, so toggling stays available
            // during a value update.
            ea.Available = expressionVisualizerEngine.IsActiveInCurrentView;
        }

        private void cmdExpressionVisualizerOpen_Execute(ExecuteEventArgs ea)
        {
            expressionVisualizerEngine.Activate(context.GetActiveTextView());
        }

        private void cmdCloseExpressionVisualizer_Execute(ExecuteEventArgs ea)
        {
            expressionVisualizerEngine.Deactivate(false, true, true);
            // Once the visualizer closes, overlapping values that ToggleHiddenValues made visible
            // are hidden again.
            debugVisualizerService.HideOverlappingValues();
        }

        private void cmdMoveCurrentValueTop_Execute(ExecuteEventArgs ea)
        {
            expressionVisualizerEngine.MoveTop();
        }

        private void cmdMoveCurrentValueUp_Execute(ExecuteEventArgs ea)
        {
            expressionVisualizerEngine.MoveUp();
        }

        private void cmdMoveCurrentValueDown_Execute(ExecuteEventArgs ea)
        {
            expressionVisualizerEngine.MoveDown();
        }

        private void cmdMoveCurrentValueLeft_Execute(ExecuteEventArgs ea)
        {
            expressionVisualizerEngine.MoveLeft();
        }

        private void cmdMoveCurrentValueRight_Execute(ExecuteEventArgs ea)
        {
            expressionVisualizerEngine.MoveRight();
        }

        private void cmdToggleCurrentValue_Execute(ExecuteEventArgs ea)
        {
            expressionVisualizerEngine.Toggle();
        }

        private void cmdFocusNextExpression_Execute(ExecuteEventArgs ea)
        {
            expressionVisualizerEngine.FocusNextExpression();
        }

        private void cmdFocusPreviousExpression_Execute(ExecuteEventArgs ea)
        {
            expressionVisualizerEngine.FocusPreviousExpression();
        }

        private void cmdShowHiddenValues_Execute(ExecuteEventArgs ea)
        {
            debugVisualizerService.ShowOverlappingValues();
        }

        private void cmdShowHiddenValues_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            // Requires a running session with values shown and a display mode other than
            // UseLineTransformation.
            ea.Available = debugVisualizerEngine.IsRunning &&
                debugVisualizerService.OptionsProvider.GeneralOptions.ShowVariableAndExpressionValues &&
                debugVisualizerService.OptionsProvider.GeneralOptions.ShowVariableAndExpressionValuesMode != ShowExpressionValues.UseLineTransformation;
        }

        private void cmdShowDataTip_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            ea.Available = debugVisualizerEngine.IsRunning &&
                context.GetActiveTextDocument() != null;
        }

        private async void cmdShowDataTip_Execute(ExecuteEventArgs ea)
        {
            // Nothing follows the await, so ConfigureAwait(false) only decides where the method
            // finishes; as async void, control returns to the action host at the first await.
            await debugVisualizerService.ShowDataTipAsync().ConfigureAwait(false);
        }

        private void cmdToggleExpressionValuesVisibility_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            // Checks IsActive rather than IsActiveInCurrentView, so an active visualizer in any
            // view disables this toggle.
            ea.Available = debugVisualizerEngine.IsRunning && !expressionVisualizerEngine.IsActive;
        }

        private void cmdToggleExpressionValuesVisibility_Execute(ExecuteEventArgs ea)
        {
            var options = debugVisualizerService.OptionsProvider.GeneralOptions;
            // The option is flipped and saved before ToggleExpressionValues runs; for example,
            // true becomes false, is persisted, and only then is the display updated.
            options.ShowVariableAndExpressionValues = !options.ShowVariableAndExpressionValues;
            debugVisualizerService.OptionsProvider.SaveGeneralOptions();
            debugVisualizerService.ToggleExpressionValues();
        }

        private async void cmdEvaluateExpression_Execute(ExecuteEventArgs ea)
        {
            // Like ShowDataTip, this is a fire-and-forget handler with no work after the await.
            await debugVisualizerService.EvaluateActiveExpressionAsync().ConfigureAwait(false);
        }

        private void cmdEvaluateExpression_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            // Uses the same updating guard as navigation, but requires a running debug session
            // instead of an active visualizer.
            ea.Available = debugVisualizerEngine.IsRunning && !debugVisualizerService.IsUpdatingValues;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Every action enters BeginInit before any property is set and gets EndInit only after all
        /// of them are configured. Each action gets a name, a description, Register true and
        /// RegisterMenuButton false.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.cmdOpenExpressionVisualizer = new Action(this.components);
            this.cmdMoveCurrentValueTop = new Action(this.components);
            this.cmdMoveCurrentValueUp = new Action(this.components);
            this.cmdMoveCurrentValueLeft = new Action(this.components);
            this.cmdMoveCurrentValueRight = new Action(this.components);
            this.cmdMoveCurrentValueDown = new Action(this.components);
            this.cmdToggleCurrentValue = new Action(this.components);
            this.cmdFocusNextExpression = new Action(this.components);
            this.cmdFocusPreviousExpression = new Action(this.components);
            this.cmdCloseExpressionVisualizer = new Action(this.components);
            this.cmdShowHiddenValues = new Action(this.components);
            this.cmdShowDataTip = new Action(this.components);
            this.cmdToggleExpressionValuesVisibility = new Action(this.components);
            this.cmdEvaluateExpression = new Action(this.components);
            ((ISupportInitialize)(this.cmdOpenExpressionVisualizer)).BeginInit();
            ((ISupportInitialize)(this.cmdMoveCurrentValueTop)).BeginInit();
            ((ISupportInitialize)(this.cmdMoveCurrentValueUp)).BeginInit();
            ((ISupportInitialize)(this.cmdMoveCurrentValueLeft)).BeginInit();
            ((ISupportInitialize)(this.cmdMoveCurrentValueRight)).BeginInit();
            ((ISupportInitialize)(this.cmdMoveCurrentValueDown)).BeginInit();
            ((ISupportInitialize)(this.cmdToggleCurrentValue)).BeginInit();
            ((ISupportInitialize)(this.cmdFocusNextExpression)).BeginInit();
            ((ISupportInitialize)(this.cmdFocusPreviousExpression)).BeginInit();
            ((ISupportInitialize)(this.cmdCloseExpressionVisualizer)).BeginInit();
            ((ISupportInitialize)(this.cmdShowHiddenValues)).BeginInit();
            ((ISupportInitialize)(this.cmdShowDataTip)).BeginInit();
            ((ISupportInitialize)(this.cmdToggleExpressionValuesVisibility)).BeginInit();
            ((ISupportInitialize)(this.cmdEvaluateExpression)).BeginInit();
            // 
            // cmdOpenExpressionVisualizer
            // 
            this.cmdOpenExpressionVisualizer.ActionName = "ExpressionVisualizerOpen";
            this.cmdOpenExpressionVisualizer.CommonMenu = null;
            this.cmdOpenExpressionVisualizer.Description = "Opens the expression visualizer.";
            this.cmdOpenExpressionVisualizer.Register = true;
            this.cmdOpenExpressionVisualizer.RegisterMenuButton = false;
            this.cmdOpenExpressionVisualizer.Execute += new CommandExecuteEventHandler(this.cmdExpressionVisualizerOpen_Execute);
            this.cmdOpenExpressionVisualizer.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdOpenExpressionVisualizer_CheckAvailability);
            // 
            // cmdMoveCurrentValueTop
            // 
            this.cmdMoveCurrentValueTop.ActionName = "ExpressionVisualizerMoveTop";
            this.cmdMoveCurrentValueTop.CommonMenu = null;
            this.cmdMoveCurrentValueTop.Description = "Activates the top expression.";
            this.cmdMoveCurrentValueTop.Register = true;
            this.cmdMoveCurrentValueTop.RegisterMenuButton = false;
            this.cmdMoveCurrentValueTop.Execute += new CommandExecuteEventHandler(this.cmdMoveCurrentValueTop_Execute);
            this.cmdMoveCurrentValueTop.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdExpressionVisualizerActive_CheckAvailability);
            // 
            // cmdMoveCurrentValueUp
            // 
            this.cmdMoveCurrentValueUp.ActionName = "ExpressionVisualizerMoveUp";
            this.cmdMoveCurrentValueUp.CommonMenu = null;
            this.cmdMoveCurrentValueUp.Description = "Activates the parent expression.";
            this.cmdMoveCurrentValueUp.Register = true;
            this.cmdMoveCurrentValueUp.RegisterMenuButton = false;
            this.cmdMoveCurrentValueUp.Execute += new CommandExecuteEventHandler(this.cmdMoveCurrentValueUp_Execute);
            this.cmdMoveCurrentValueUp.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdExpressionVisualizerActive_CheckAvailability);
            // 
            // cmdMoveCurrentValueLeft
            // 
            this.cmdMoveCurrentValueLeft.ActionName = "ExpressionVisualizerMoveLeft";
            this.cmdMoveCurrentValueLeft.CommonMenu = null;
            this.cmdMoveCurrentValueLeft.Description = "Activates the expression to the left.";
            this.cmdMoveCurrentValueLeft.Register = true;
            this.cmdMoveCurrentValueLeft.RegisterMenuButton = false;
            this.cmdMoveCurrentValueLeft.Execute += new CommandExecuteEventHandler(this.cmdMoveCurrentValueLeft_Execute);
            this.cmdMoveCurrentValueLeft.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdExpressionVisualizerActive_CheckAvailability);
            // 
            // cmdMoveCurrentValueRight
            // 
            this.cmdMoveCurrentValueRight.ActionName = "ExpressionVisualizerMoveRight";
            this.cmdMoveCurrentValueRight.CommonMenu = null;
            this.cmdMoveCurrentValueRight.Description = "Activates the expression to the right.";
            this.cmdMoveCurrentValueRight.Register = true;
            this.cmdMoveCurrentValueRight.RegisterMenuButton = false;
            this.cmdMoveCurrentValueRight.Execute += new CommandExecuteEventHandler(this.cmdMoveCurrentValueRight_Execute);
            this.cmdMoveCurrentValueRight.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdExpressionVisualizerActive_CheckAvailability);
            // 
            // cmdMoveCurrentValueDown
            // 
            this.cmdMoveCurrentValueDown.ActionName = "ExpressionVisualizerMoveDown";
            this.cmdMoveCurrentValueDown.CommonMenu = null;
            this.cmdMoveCurrentValueDown.Description = "Activates the first child expression.";
            this.cmdMoveCurrentValueDown.Register = true;
            this.cmdMoveCurrentValueDown.RegisterMenuButton = false;
            this.cmdMoveCurrentValueDown.Execute += new CommandExecuteEventHandler(this.cmdMoveCurrentValueDown_Execute);
            this.cmdMoveCurrentValueDown.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdExpressionVisualizerActive_CheckAvailability);
            // 
            // cmdToggleCurrentValue
            // 
            this.cmdToggleCurrentValue.ActionName = "ExpressionVisualizerToggleCurrentValue";
            this.cmdToggleCurrentValue.CommonMenu = null;
            this.cmdToggleCurrentValue.Description = "Expands/collapses all child expressions.";
            this.cmdToggleCurrentValue.Register = true;
            this.cmdToggleCurrentValue.RegisterMenuButton = false;
            this.cmdToggleCurrentValue.Execute += new CommandExecuteEventHandler(this.cmdToggleCurrentValue_Execute);
            this.cmdToggleCurrentValue.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdToggleCurrentValue_CheckAvailability);
            // 
            // cmdFocusNextExpression
            // 
            this.cmdFocusNextExpression.ActionName = "ExpressionVisualizerFocusNextExpression";
            this.cmdFocusNextExpression.CommonMenu = null;
            this.cmdFocusNextExpression.Description = "Activates next expression in the current statement.";
            this.cmdFocusNextExpression.Register = true;
            this.cmdFocusNextExpression.RegisterMenuButton = false;
            this.cmdFocusNextExpression.Execute += new CommandExecuteEventHandler(this.cmdFocusNextExpression_Execute);
            this.cmdFocusNextExpression.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdExpressionVisualizerActive_CheckAvailability);
            // 
            // cmdFocusPreviousExpression
            // 
            this.cmdFocusPreviousExpression.ActionName = "ExpressionVisualizerFocusPreviousExpression";
            this.cmdFocusPreviousExpression.CommonMenu = null;
            this.cmdFocusPreviousExpression.Description = "Activates previous expression in the current statement.";
            this.cmdFocusPreviousExpression.Register = true;
            this.cmdFocusPreviousExpression.RegisterMenuButton = false;
            this.cmdFocusPreviousExpression.Execute += new CommandExecuteEventHandler(this.cmdFocusPreviousExpression_Execute);
            this.cmdFocusPreviousExpression.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdExpressionVisualizerActive_CheckAvailability);
            // 
            // cmdCloseExpressionVisualizer
            // 
            this.cmdCloseExpressionVisualizer.ActionName = "ExpressionVisualizerClose";
            this.cmdCloseExpressionVisualizer.CommonMenu = null;
            this.cmdCloseExpressionVisualizer.Description = "Closes the expression visualizer.";
            this.cmdCloseExpressionVisualizer.Register = true;
            this.cmdCloseExpressionVisualizer.RegisterMenuButton = false;
            this.cmdCloseExpressionVisualizer.Execute += new CommandExecuteEventHandler(this.cmdCloseExpressionVisualizer_Execute);
            this.cmdCloseExpressionVisualizer.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdExpressionVisualizerActive_CheckAvailability);
            // 
            // cmdShowHiddenValues
            // 
            this.cmdShowHiddenValues.ActionName = "ToggleHiddenValues";
            this.cmdShowHiddenValues.CommonMenu = null;
            this.cmdShowHiddenValues.Description = "Shows/hides expression values which are hidden because require line transformation.";
            this.cmdShowHiddenValues.Register = true;
            this.cmdShowHiddenValues.RegisterMenuButton = false;
            this.cmdShowHiddenValues.Execute += new CommandExecuteEventHandler(this.cmdShowHiddenValues_Execute);
            this.cmdShowHiddenValues.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdShowHiddenValues_CheckAvailability);
            // 
            // cmdShowDataTip
            // 
            this.cmdShowDataTip.ActionName = "ShowDataTip";
            this.cmdShowDataTip.CommonMenu = null;
            this.cmdShowDataTip.Description = "Shows data tip for active value or caret position.";
            this.cmdShowDataTip.Register = true;
            this.cmdShowDataTip.RegisterMenuButton = false;
            this.cmdShowDataTip.Execute += new CommandExecuteEventHandler(this.cmdShowDataTip_Execute);
            this.cmdShowDataTip.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdShowDataTip_CheckAvailability);
            // 
            // cmdToggleExpressionValuesVisibility
            // 
            this.cmdToggleExpressionValuesVisibility.ActionName = "ToggleExpressionValuesVisibility";
            this.cmdToggleExpressionValuesVisibility.CommonMenu = null;
            this.cmdToggleExpressionValuesVisibility.Description = "Shows/hides values of expressions and variables.";
            this.cmdToggleExpressionValuesVisibility.Register = true;
            this.cmdToggleExpressionValuesVisibility.RegisterMenuButton = false;
            this.cmdToggleExpressionValuesVisibility.Execute += new CommandExecuteEventHandler(this.cmdToggleExpressionValuesVisibility_Execute);
            this.cmdToggleExpressionValuesVisibility.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdToggleExpressionValuesVisibility_CheckAvailability);
            // 
            // cmdEvaluateExpression
            // 
            this.cmdEvaluateExpression.ActionName = "ExpressionVisualizerEvaluateCurrentValue";
            this.cmdEvaluateExpression.CommonMenu = null;
            this.cmdEvaluateExpression.Description = "Evaluates calls with potential side effects.";
            this.cmdEvaluateExpression.Register = true;
            this.cmdEvaluateExpression.RegisterMenuButton = false;
            this.cmdEvaluateExpression.Execute += new CommandExecuteEventHandler(this.cmdEvaluateExpression_Execute);
            this.cmdEvaluateExpression.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdEvaluateExpression_CheckAvailability);
            ((ISupportInitialize)(this.cmdOpenExpressionVisualizer)).EndInit();
            ((ISupportInitialize)(this.cmdMoveCurrentValueTop)).EndInit();
            ((ISupportInitialize)(this.cmdMoveCurrentValueUp)).EndInit();
            ((ISupportInitialize)(this.cmdMoveCurrentValueLeft)).EndInit();
            ((ISupportInitialize)(this.cmdMoveCurrentValueRight)).EndInit();
            ((ISupportInitialize)(this.cmdMoveCurrentValueDown)).EndInit();
            ((ISupportInitialize)(this.cmdToggleCurrentValue)).EndInit();
            ((ISupportInitialize)(this.cmdFocusNextExpression)).EndInit();
            ((ISupportInitialize)(this.cmdFocusPreviousExpression)).EndInit();
            ((ISupportInitialize)(this.cmdCloseExpressionVisualizer)).EndInit();
            ((ISupportInitialize)(this.cmdShowHiddenValues)).EndInit();
            ((ISupportInitialize)(this.cmdShowDataTip)).EndInit();
            ((ISupportInitialize)(this.cmdToggleExpressionValuesVisibility)).EndInit();
            ((ISupportInitialize)(this.cmdEvaluateExpression)).EndInit();
        }

        #endregion
    }
}
