using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StaticAnalysisTools;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// The code issue options that the engine plug-in, the issues process engine, the code fix hint and the UI share: the
	/// "Code Issues" options page's values (CodeIssueOptions, read from its storage) behind one instance, reloaded when
	/// that page is committed, with the handlers each plug-in adds called on every change.
	/// </summary>
	public class CodeIssueUIOptionsImpl : ICodeIssueUIOptions
	{
		static CodeIssueUIOptionsImpl _Instance;
		readonly CodeIssueOptions _Options = new CodeIssueOptions();
		EventHandler _Changed;

		CodeIssueUIOptionsImpl()
		{
			_Options.Load();
			EventNexus.OptionsChanged += EventNexus_OptionsChanged;
		}

		public static CodeIssueUIOptionsImpl Instance
		{
			get
			{
				if (_Instance == null)
					_Instance = new CodeIssueUIOptionsImpl();
				return _Instance;
			}
		}

		/// <summary>
		/// Each plug-in that added a handler stops the instance when it is finalized; the next use loads a fresh one.
		/// </summary>
		public static void StopInstance()
		{
			if (_Instance == null)
				return;
			EventNexus.OptionsChanged -= _Instance.EventNexus_OptionsChanged;
			_Instance._Changed = null;
			_Instance = null;
		}

		public void AddChangedHandler(EventHandler handler)
		{
			_Changed += handler;
		}

		void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
		{
			if (ea == null || !ea.OptionsPages.Contains(typeof(OptCodeIssues)))
				return;
			_Options.Load();
			RaiseChanged();
		}

		void RaiseChanged()
		{
			if (_Changed != null)
				_Changed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Turns code issues on or off and saves it to the options page's storage, as the page's own check box does.
		/// </summary>
		public void SetEnabled(bool enabled)
		{
			if (_Options.Enabled == enabled)
				return;
			_Options.Enabled = enabled;
			OptCodeIssues.SaveOptions(_Options);
			RaiseChanged();
		}

		public bool IsEnabled { get { return _Options.Enabled; } }
		public bool IsSolutionWide { get { return _Options.SolutionWide; } }
		public bool ShowProjectBar { get { return _Options.ShowProjectBar; } }
		public bool ShowRightMarginBar { get { return _Options.ShowRightMarginBar; } }
		public bool ShowCodeFixHint { get { return _Options.ShowCodeFixHint; } }
		public bool ShowSummaryHint { get { return _Options.ShowSummaryHint; } }
		public bool CheckDesignerGeneratedFiles { get { return _Options.CheckDesignerGeneratedFiles; } }
		public bool CheckXAMLFiles { get { return _Options.CheckXAMLFiles; } }

		/// <summary>
		/// True when the file's name matches one of the page's skip masks (wildcards: * any run, ? one character).
		/// </summary>
		public bool SkipFileByMask(string fileName)
		{
			List<string> masks = _Options.GetFileSkipMasks();
			if (masks == null || string.IsNullOrEmpty(fileName))
				return false;
			string name = Path.GetFileName(fileName);
			foreach (string mask in masks)
			{
				if (string.IsNullOrEmpty(mask))
					continue;
				string pattern = "^" + Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
				if (Regex.IsMatch(name, pattern, RegexOptions.IgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>
		/// True when code issues are turned off for the file in its project (Solution Explorer's toggles, kept by the
		/// suppression engine).
		/// </summary>
		public bool SkipFileCheck(string fullName, string projectFullName)
		{
			return !IssueSuppressionPlugIn.SuppressionEngine.GetProjectItemCodeIssuesEnabledStatus(projectFullName, fullName);
		}
	}
}
