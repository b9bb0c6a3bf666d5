/*
 * ActionHintBase is a hint component whose pointing methods all forward to the ActionHint service,
 * passing the component itself so the service can read its text, color, distance and feature data.
 * ActionHintServices turns each target (a screen point, a control, a line and column, a source
 * point or the caret) into a screen position or control. It then asks Arrow for an arrow hint and
 * shows the arrow when one is returned. Appearance settings are read from option storage at
 * initialization, and most of them live as static Arrow members that the service's properties read
 * and write. Calls that take a text and color directly are dropped when the service is disabled,
 * while calls that take an ActionHintBase are filtered by HintIsEnabled.
 */
namespace DevExpress.CodeRush.Core
{
	using DevExpress.CodeRush.Common;
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using Screen = System.Windows.Forms.Screen;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing.Imaging;
	using DevExpress.CodeRush.Diagnostics.Core;
	using DevExpress.CodeRush.StructuralParser;

	/// <summary>
	/// Keeps the component out of the designer toolbox.
	/// </summary>
	[ToolboxItem (false)]
	public class ActionHintBase : HintBase
	{
		/// <summary>
		/// Starts at -1 to match the DefaultValue attribute, so a designer treats an unchanged
		/// distance as the default.
		/// </summary>
		int _Distance = -1;
		public void PointTo(Control control)
		{
			CodeRush.ActionHint.PointTo(control, this);
		}

		public void PointTo(Point screenPos)
		{
			CodeRush.ActionHint.PointTo(screenPos, this);
		}

		/// <summary>
		/// The line and offset are resolved in the active text view. Nothing is shown when no view
		/// is active.
		/// </summary>
		public void PointTo(int lineNumber, int characterOffset)
		{
			CodeRush.ActionHint.PointTo(lineNumber, characterOffset, this);
		}

		/// <summary>
		/// The column is a display column, which the service maps through the view's
		/// column-to-point conversion rather than treating it as a character offset.
		/// </summary>
		public void PointToLineAndDisplayColumn(int lineNumber, int displayColumn)
		{
			CodeRush.ActionHint.PointToLineAndDisplayColumn(lineNumber, displayColumn, this);
		}

		public void PointToCaret()
		{
			CodeRush.ActionHint.PointToCaret(this);
		}

		[DefaultValue (-1)]
		[Description ("The distance from the target location (pointed to by this action hint) to the tip of the arrow. A negative value positions the action hint at a default distance.")]
		public int Distance
		{
			get { return _Distance; }
			set { _Distance = value; }
		}

		/// <summary>
		/// Hidden from code completion and marked obsolete, this method behaves exactly like
		/// PointToCaret.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use PointToCaret")]
		public void PointToCursor()
		{
			PointToCaret();
		}
	}

	public sealed class ActionHintServices : HintServicesBase
	{
		/// <summary>
		/// This font is used for every arrow shown through this service. InitializeService replaces
		/// it with the stored font.
		/// </summary>
		Font _Font;

		internal ActionHintServices()
		{
			_Font = new Font("Impact", 14);
			Enabled = true;
		}

		/// <summary>
		/// Any stored value that is absent takes the default given. If reading fails, the exception
		/// is logged, InitializeHintManager is skipped, and the font is still built from whatever
		/// name and size were read before the failure.
		/// </summary>
		protected internal override void InitializeService(InitializeCause cause)
		{
			string fontName = "Impact";
			int fontSize = 14;
			try
			{
				using (DecoupledStorage storage = CodeRush.Options.GetStorage(@"Hinting", @"Action Hints"))
				{
					fontName = storage.ReadString(@"Preferences", @"FontName", @"Impact");
					fontSize = storage.ReadInt32(@"Preferences", @"FontSize", 14);
					Arrow.DefaultOpacity = storage.ReadInt32(@"Preferences", @"Opacity", 99);
					// A stored opacity of 100 or more is capped at 99.
					if (Arrow.DefaultOpacity >= 100)
						Arrow.DefaultOpacity = 99;
					Enabled = storage.ReadBoolean(@"Preferences", @"Enabled", true);
					Arrow.FadeIn = storage.ReadBoolean(@"Preferences", @"FadeIn", true);
					Arrow.FadeOut = storage.ReadBoolean(@"Preferences", @"FadeOut", true);
					Arrow.StayUpTime = storage.ReadInt32(@"Preferences", @"DisplayTime", 2000);
				}
				InitializeHintManager();
			}
			catch (Exception exc)
			{
				Log.SendException(@"Exception raised reading persistent action hint settings.", exc);
			}
			_Font = new Font(fontName, fontSize);

			Log.SendMsg("ActionHintsServices is initialized.");
		}

		protected internal override void FinalizeService(FinalizeCause cause)
		{
			base.FinalizeService(cause);
			Log.SendMsg("ActionHintsServices is finalized.");
		}

		protected internal override string Name
		{ get { return "ActionHint"; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string GetStatsSectionName()
		{
			return "Action Hint Stats";
		}

		/// <summary>
		/// Arrow.PointTo can return null, in which case nothing is shown.
		/// </summary>
		public void PointTo(Point screenPos, int distance, string hint, Color color)
		{
			if (!Enabled)
				return;
			Arrow arrow = Arrow.PointTo(screenPos, distance, hint, _Font, color);
			if (arrow != null)
				arrow.Show();
		}

		public void PointTo(Point screenPos, string hint, Color color)
		{
			PointTo(screenPos, 0, hint, color);
		}

		public void PointTo(Control control, string hint, Color color)
		{
			PointTo(control, 0, hint, color);
		}

		public void PointTo(Control control, int distance, string hint, Color color)
		{
			if (!Enabled)
				return;
			Arrow arrow = Arrow.PointTo(control, distance, hint, _Font, color);
			if (arrow != null)
				arrow.Show();
		}

		public void PointToCaret(string hint, Color color)
		{
			PointToCaret(hint, 0, color);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void PointToCaret(string hint, int distance, Color color)
		{
			PointTo(CodeRush.Caret.ScreenPosition, hint, color);
		}

		public void PointTo(int line, int column, string hint, Color color)
		{
			// Needs an active view to convert the line and column into a screen point. Otherwise
			// the call does nothing.
			TextView view = CodeRush.TextViews.Active;
			if (view == null)
				return;
			PointTo(view.GetScreenPoint(line, column), hint, color);
		}

		public void PointTo(SourcePoint sourcePoint, string hint, Color color)
		{
			TextView view = CodeRush.TextViews.Active;
			if (view == null)
				return;
			PointTo(view.GetScreenPoint(sourcePoint), hint, color);
		}

		/// <summary>
		/// The feature-invoked event is raised before the enabled check, so it fires even when the
		/// hint is then suppressed.
		/// </summary>
		private bool OKToShowHint(ActionHintBase actionHint)
		{
			EventNexus.OnFeatureInvoked(new FeatureInvokedEventArgs(actionHint.Feature, actionHint.Text, actionHint.Color, actionHint.OptionsPath));
			return HintIsEnabled(actionHint);
		}

		public void PointTo(Point screenPos, ActionHintBase actionHint)
		{
			if (!OKToShowHint(actionHint))
				return;
			Arrow arrow = Arrow.PointTo(screenPos, actionHint.Distance, actionHint.Text, _Font, actionHint.Color);
			if (arrow != null)
				arrow.Show();
		}

		/// <summary>
		/// Checks HintIsEnabled directly, so no feature-invoked event is raised for control
		/// targets.
		/// </summary>
		public void PointTo(Control control, ActionHintBase actionHint)
		{
			if (!HintIsEnabled(actionHint))
				return;
			Arrow arrow = Arrow.PointTo(control, actionHint.Distance, actionHint.Text, _Font, actionHint.Color);
			if (arrow != null)
				arrow.Show();
		}

		public void PointTo(int line, int characterOffset, ActionHintBase actionHint)
		{
			TextView view = CodeRush.TextViews.Active;
			if (view == null)
				return;
			PointTo(view.GetScreenPoint(line, characterOffset), actionHint);
		}

		public void PointTo(SourcePoint sourcePoint, ActionHintBase actionHint)
		{
			TextView view = CodeRush.TextViews.Active;
			if (view == null)
				return;
			PointTo(view.GetScreenPoint(sourcePoint), actionHint);
		}

		public void PointToLineAndDisplayColumn(int line, int displayColumn, ActionHintBase actionHint)
		{
			TextView view = CodeRush.TextViews.Active;
			if (view == null)
				return;
			// The line and display column become a point in the view and then a screen point.
			Point pt = view.GetPointFromLineAndColumn(line, displayColumn);
			Point p = view.ToScreenPoint(pt);
			PointTo(p, actionHint);
		}

		public void PointToCaret(ActionHintBase actionHint)
		{
			PointTo(CodeRush.Caret.ScreenPosition, actionHint);
		}

		public Font Font
		{
			get { return _Font; }
			set { _Font = value; }
		}

		/// <summary>
		/// Reads and writes a static Arrow value that every arrow shares. This setter does not
		/// apply the 99 cap used at initialization.
		/// </summary>
		public int Opacity
		{
			get { return Arrow.DefaultOpacity; }
			set { Arrow.DefaultOpacity = value; }
		}

		public bool FadeIn
		{
			get { return Arrow.FadeIn; }
			set { Arrow.FadeIn = value; }
		}

		public bool FadeOut
		{
			get { return Arrow.FadeOut; }
			set { Arrow.FadeOut = value; }
		}

		/// <summary>
		/// Maps to Arrow.StayUpTime, which is loaded from the "DisplayTime" setting with a default
		/// of 2000.
		/// </summary>
		public int DisplayTime
		{
			get { return Arrow.StayUpTime; }
			set { Arrow.StayUpTime = value; }
		}
	}
}
