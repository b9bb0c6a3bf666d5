/*
 * Wraps the debugger's live breakpoint collection, reached through the application automation
 * object. It finds breakpoints by file and line or by a saved BreakpointLocation, filters them by
 * a predicate, toggles one on a line of the active file, and disables and re-enables them in bulk.
 * Each method walks Debugger.Breakpoints afresh rather than keeping a copy. DisableAllBreakpoints
 * returns the locations it switched off, so a later EnableBreakpoints call with that result turns
 * back on only breakpoints matching those locations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Diagnostics.Core;
using EnvDTE;
using EnvDTE80;

namespace DevExpress.CodeRush.Core {
	public sealed class BreakpointServices : Service {
		
		#region Breakpoints		
		public BreakpointServices() {
		}
		protected internal override string Name {
			get { return "Breakpoints"; }
		}
		/// <summary>
		/// The file name is compared without regard to case and the line must match exactly; the
		/// first match is returned, or null when none matches.
		/// </summary>
		public Breakpoint2 Get(string fileName, int lineNumber) {
			Breakpoints primaryBreakpoints = CodeRush.ApplicationObject.Debugger.Breakpoints;
			foreach (Breakpoint2 breakpoint in primaryBreakpoints) {
				if (string.Compare(breakpoint.File, fileName, true) == 0 && breakpoint.FileLine == lineNumber)
					return breakpoint;
			}
			return null;
		}
		/// <summary>
		/// A null location gives null; whether a breakpoint matches is decided entirely by
		/// BreakpointLocation.Equals.
		/// </summary>
		public Breakpoint2 Get(BreakpointLocation location) {
			if (location == null)
				return null;
			Breakpoints primaryBreakpoints = CodeRush.ApplicationObject.Debugger.Breakpoints;
			foreach (Breakpoint2 breakpoint in primaryBreakpoints) {
				if (location.Equals(breakpoint))
					return breakpoint;
			}
			return null;
		}
		/// <summary>
		/// This is a lazy iterator: the collection is read only while the caller enumerates, and a
		/// null predicate yields an empty sequence instead of throwing.
		/// </summary>
		public IEnumerable<Breakpoint2> Where(Func<Breakpoint2, bool> predicate) {
			if (predicate == null)
				yield break;
			Breakpoints primaryBreakpoints = CodeRush.ApplicationObject.Debugger.Breakpoints;
			foreach (Breakpoint2 breakpoint in primaryBreakpoints) {
				if (predicate(breakpoint))
					yield return breakpoint;
			}
		}
		public void Toggle() {
			// The caret offset is passed as the column.
			Toggle(CodeRush.Caret.Line, CodeRush.Caret.Offset);
		}
		/// <summary>
		/// If the active file already has a breakpoint on the line, it is deleted and the method
		/// returns, so the options apply only when a new breakpoint is added. Add returns a
		/// collection, and the options are applied to each breakpoint in it. Any exception is
		/// logged and not rethrown.
		/// </summary>
		public void Toggle(int lineNumber, int column = 1, string filter = "", string condition = "", dbgBreakpointConditionType conditionType = dbgBreakpointConditionType.dbgBreakpointConditionTypeWhenTrue, int hitCount = 0, dbgHitCountType hitCountType = dbgHitCountType.dbgHitCountTypeNone, bool breakWhenHit = true, string message = "", string tag = "") {
			Breakpoint targetBreakpoint;
			targetBreakpoint = Get(CodeRush.File.Active, lineNumber);
			if (targetBreakpoint != null) {
				targetBreakpoint.Delete();
				return;
			}
			try {
				Breakpoints primaryBreakpoints = CodeRush.ApplicationObject.Debugger.Breakpoints;
				Breakpoints justAddedBreakpoints = primaryBreakpoints.Add(string.Empty, CodeRush.File.Active, lineNumber, column, condition, conditionType, string.Empty, string.Empty, 0, string.Empty, hitCount, hitCountType);
				foreach (Breakpoint2 breakpoint in justAddedBreakpoints) {
					// Only non-default values are written, so the debugger keeps its own settings
					// for everything left at the defaults.
					if (!breakWhenHit)
						breakpoint.BreakWhenHit = breakWhenHit;
					if (!string.IsNullOrEmpty(filter))
						breakpoint.FilterBy = filter;
					if (!string.IsNullOrEmpty(tag))
						breakpoint.Tag = tag;
					if (!string.IsNullOrEmpty(message))
						breakpoint.Message = message;
				}
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		public IEnumerable<BreakpointLocation> DisableAllBreakpoints() {
			Breakpoints primaryBreakpoints = CodeRush.ApplicationObject.Debugger.Breakpoints;
			List<BreakpointLocation> disabledBreakpoints = new List<BreakpointLocation>();
			foreach (Breakpoint2 breakpoint in primaryBreakpoints) {
				// Already disabled breakpoints are left out of the result, so EnableBreakpoints
				// will not switch them on.
				if (!breakpoint.Enabled)
					continue;
				disabledBreakpoints.Add(new BreakpointLocation(breakpoint));
				breakpoint.Enabled = false;
			}
			return disabledBreakpoints;
		}
		public void EnableBreakpoints(IEnumerable<BreakpointLocation> breakpointLocations) {
			Breakpoints breakpoints = CodeRush.ApplicationObject.Debugger.Breakpoints;
			foreach (Breakpoint2 breakpoint in breakpoints) {
				// Each breakpoint is checked against the whole location list, so the cost grows
				// with breakpoints times locations.
				if(breakpointLocations.Any(l => l.Equals(breakpoint)))
					breakpoint.Enabled = true;
			}
		}
		#endregion
	}
}
