/*
 * Acts as the host's shortcut engine: it loads key and mouse bindings from the shortcuts options
 * page into a folder tree and a flat collection, then sends editor key presses and mouse events to
 * the matching bindings. A key press passes a pre-filter and is then resolved to a group of
 * bindings, with two-key chords tracked in _NextFirstKey across calls, and each binding runs only
 * if it is available and passes the feature check. The query methods report which keys are bound
 * to a command, filtered by enabled state, context and signature. InitializePlugIn must run before
 * any lookup because it creates _Shortcuts and _RootFolder, and a change to the shortcuts page
 * reloads both and raises Updated. It also answers documentation content requests for all
 * shortcuts, a single shortcut or one folder.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.UserControls;
using EnvDTE;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using static DevExpress.CodeRush.Interop.Services;
using DevExpress.ZenmeRix.Win32;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Extensions;

namespace ZenvoFen
{
	public class ShortcutEnginePlugIn : StandardPlugIn, IShortcutEngine
	{
		public ShortcutEnginePlugIn()
			: base()
		{
			// Hooks up the three content providers and the mouse, key and options handlers; the
			// handlers read _Shortcuts, which InitializePlugIn fills.
			InitializeComponent();
		}

		#region ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			// The flag is static, so every instance shares it; it starts enabled here.
			_EnableActionExecuting = true;

			// Init Shortcut Engine
			_Shortcuts = new CommandKeyBindingCollection();
			CodeRush.Interfaces.RegisterShortcutEngine(this);
			LoadShortcuts();
			
			
			_Docs = new ShortcutsDoc();
			// A one-shot 200 ms timer, created disabled; its tick handler stops it and blanks the
			// status bar.
			_ClearStatusBarTimer = new Timer();
			_ClearStatusBarTimer.Interval = 200;
			_ClearStatusBarTimer.Enabled = false;
			_ClearStatusBarTimer.Tick += new EventHandler(ehClearStatusBarTimerTick);
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			// The timer is disabled and its handler detached before the reference is dropped, then
			// the engine is unregistered from the host.
			_ClearStatusBarTimer.Enabled = false;
			_ClearStatusBarTimer.Tick -= new EventHandler(ehClearStatusBarTimerTick);
			_ClearStatusBarTimer = null;

			CodeRush.Interfaces.UnregisterShortcutEngine();
			base.FinalizePlugIn();
		}
		#endregion
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.contentAllShortcutsDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			this.contentShortcutDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			this.cntShortcutsFolderDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			((System.ComponentModel.ISupportInitialize)(this.contentAllShortcutsDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.contentShortcutDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cntShortcutsFolderDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// contentAllShortcutsDoc
			// 
			this.contentAllShortcutsDoc.ContentName = "AllShortcuts";
			this.contentAllShortcutsDoc.Register = true;
			this.contentAllShortcutsDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.contentAllShortcutsDoc_GetContent);
			// 
			// contentShortcutDoc
			// 
			this.contentShortcutDoc.ContentName = "ShortcutDoc";
			this.contentShortcutDoc.Register = true;
			this.contentShortcutDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.contentShortcutDoc_GetContent);
			// 
			// cntShortcutsFolderDoc
			// 
			this.cntShortcutsFolderDoc.ContentName = "ShortcutsFolderDoc";
			this.cntShortcutsFolderDoc.Register = true;
			this.cntShortcutsFolderDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntShortcutsFolderDoc_GetContent);
            // Events
            this.EditorMouseWheel += new DevExpress.CodeRush.Core.EditorMouseEventHandler(this.ShortcutsPlugIn_EditorMouseWheel);
            this.EditorMouseDown += new DevExpress.CodeRush.Core.EditorMouseEventHandler(this.ShortcutsPlugIn_EditorMouseDown);
            this.KeyPressed += new DevExpress.CodeRush.Core.KeyPressedEventHandler(this.ShortcutsPlugIn_KeyPressed);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ShortcutsPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.contentAllShortcutsDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.contentShortcutDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cntShortcutsFolderDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		private DevExpress.CodeRush.Extensions.TutorialContentProvider contentAllShortcutsDoc;
		private DevExpress.CodeRush.Extensions.TutorialContentProvider contentShortcutDoc;
		#endregion

		private void ShortcutsPlugIn_EditorMouseDown(DevExpress.CodeRush.Core.EditorMouseEventArgs e)
		{
			HandleMouseEvent(e);
		}

		private void ShortcutsPlugIn_EditorMouseWheel(DevExpress.CodeRush.Core.EditorMouseEventArgs e)
		{
			HandleMouseEvent(e);
		}

		/// <summary>
		/// Control path: global switch, pre-filter, chord-aware group lookup, then execution with
		/// each named action group run at most once.
		/// </summary>
		private void ShortcutsPlugIn_KeyPressed(DevExpress.CodeRush.Core.KeyPressedEventArgs e)
		{
			DevExpress.CodeRush.Core.KeyboardServices.LogShortcutMessage("Searching action for the shortcut {0}", e.DisplayName);

			if (!_EnableActionExecuting)
			{
				DevExpress.CodeRush.Core.KeyboardServices.LogShortcutMessage("!_EnableActionExecuting");
				return;
			}
			
			// When the pre-filter clears SendToZenmeRix, the method returns without eating the
			// key, so the host handles it normally.
			bool lSendToZenmeRix = PreFilterKeyPressedEvent(e);

			if (!lSendToZenmeRix)
			{
				DevExpress.CodeRush.Core.KeyboardServices.LogShortcutMessage("!lSendToZenmeRix");
				return;
			}
			
			// FindGroup eats the first key of a chord and returns no bindings for it, so that case
			// ends here while the chord waits for its second key.
			CommandKeyBindingCollection lShortcuts = FindGroup(e);
			if ((lShortcuts == null) || (lShortcuts.Count == 0))
			{
				DevExpress.CodeRush.Core.KeyboardServices.LogShortcutMessage("!FindGroup");
				return;
			}

			// Records the action group names already handled during this key press.
			List<String> lGroups = new List<string>();

			DevExpress.CodeRush.Core.KeyboardServices.LogShortcutMessage("FindGroup returns {0} bindings", lShortcuts.Count);
			for (int i = 0; i < lShortcuts.Count; i++)
			{
				CommandKeyBinding lBinding = lShortcuts[i];

				if (lBinding == null)
				{
					DevExpress.CodeRush.Core.KeyboardServices.LogShortcutMessage("lBinding == null");
					continue;
				}

				DevExpress.CodeRush.Core.Action action = lBinding.GetAction();
				if ((action != null) && (!string.IsNullOrEmpty(action.GroupName)))
				{
					string groupName = action.GroupName;
					DevExpress.CodeRush.Core.KeyboardServices.LogShortcutMessage("groupName = {0}", action.GroupName);

					// Example: bindings A and B both have group "Nav" and C has no group; A runs,
					// B is skipped and C runs, since bindings without a group are never
					// deduplicated.
					if (lGroups.Contains(groupName))
						continue;

					lGroups.Add(groupName);
				}
				else
				{
					DevExpress.CodeRush.Core.KeyboardServices.LogShortcutMessage("!(action != null && !string.IsNullOrEmpty(action.GroupName)");
				}

				// Reached both for the first binding of a new group and for bindings with no
				// action or no group name.
				ExecuteKeyboardAction(e, lBinding);
			}

			lGroups.Clear();
		}

		private void ShortcutsPlugIn_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs e)
		{
			// Reloads only when the shortcuts page is among the changed pages; errors are logged
			// and not rethrown into the host's event.
			if (e.OptionsPages.Contains(typeof(OptShortcuts)))
			{
				try
				{
					LoadShortcuts();
					OnUpdated();
				}
				catch (Exception ex)
				{
					DevExpress.CodeRush.Diagnostics.LogBase<Log>.SendException(ex);
				}
			}
		}

		/// <summary>
		/// Setting this to false stops KeyPressed before any lookup, but mouse bindings still run
		/// because HandleMouseEvent does not check it.
		/// </summary>
		public static bool EnableActionExecuting
		{
			get { return _EnableActionExecuting; }
			set { _EnableActionExecuting = value; }
		}

		/// <summary>
		/// Raised by OnUpdated after an options change reloads the bindings.
		/// </summary>
		public event EventHandler Updated;

		private void contentAllShortcutsDoc_GetContent(object aSender, DevExpress.CodeRush.Extensions.TutorialContentEventArgs ea)
		{
			// Before loading, or with no docs generator, ea.Result is left as it was.
			if (_Docs != null && _RootFolder != null)
			{
				ea.Result = _Docs.GetShortcutRootFolderDoc(_RootFolder);
			}
		}

		private void contentShortcutDoc_GetContent(object aSender, DevExpress.CodeRush.Extensions.TutorialContentEventArgs ea)
		{
			// The key name from the "shortcut" parameter is looked up in the flat collection, and
			// the result is passed to the docs generator along with that name.
			string shortcut = ea.Params["shortcut"];
			CommandKeyBinding binding = _Shortcuts.Find(shortcut);
			if (_Docs != null)
			{
				ea.Result = _Docs.GetShortcutDoc(shortcut, binding);
			}
		}

		private void cntShortcutsFolderDoc_GetContent(object aSender, DevExpress.CodeRush.Extensions.TutorialContentEventArgs ea)
		{
			string lFolderName = ea.Params["folder"];
			string sortOrder = ea.Params["sortorder"];
			// A missing or empty folder parameter documents the whole flat collection under an
			// empty folder name.
			if (lFolderName == null || lFolderName == String.Empty)
			{
				if (_Docs != null)
				{
					ea.Result = _Docs.GetShortcutsDoc("", this._Shortcuts, sortOrder);
					return;
				}
			}

			if (_Docs != null && _RootFolder != null)
			{
				// Otherwise the path is resolved in the folder tree, and an unknown path leaves
				// ea.Result unset.
				CommandKeyFolder lFolder = _RootFolder.FindFolderByPath(lFolderName);
				if (lFolder != null)
					ea.Result = _Docs.GetShortcutsDoc(lFolderName, lFolder.CommandBindings, sortOrder);
			}
		}

		#region Replaced By Obsolete and New
		[Obsolete("Use ShortcutsPlugIn.ActionToKeyNames")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public System.Collections.Specialized.StringCollection CommandToKeyNames(string commandName)
		{
			// Wraps the array result in a StringCollection for older callers.
			string[] lActionKeyNames = ActionToKeyNames(commandName);
			StringCollection lKeyNames = new StringCollection();
			lKeyNames.AddRange(lActionKeyNames);
			return lKeyNames;
		}
		#endregion
		/// <summary>
		/// Returns the key names of completely enabled bindings whose command matches, compared
		/// case-sensitively; a null name gives an empty array.
		/// </summary>
		public string[] ActionToKeyNames(string actionName)
		{
			if (actionName == null)
				return new string[0];

			System.Collections.Specialized.StringCollection result = new System.Collections.Specialized.StringCollection();

			// We need to know if a param list was passed in, so we get the correct action signature
			if (actionName.IndexOf("(") >= 0)
			{
				// We were passed a signature, so we need to look for an exact match
				foreach (CommandKeyBinding binding in _Shortcuts)
				{
					// Example: "Foo(x)" matches Command "Foo" with Parameters "x", and "Foo()"
					// matches Command "Foo" with empty Parameters.
					if ((binding.IsCompletelyEnabled) && (binding.Command + "(" + binding.Parameters + ")" == actionName))
						result.Add(binding.KeyName);
				}
			}
			else
			{
				foreach (CommandKeyBinding binding in _Shortcuts)
				{
					// Without a parenthesis only the command is compared, so bindings with any
					// parameters all match.
					if ((binding.IsCompletelyEnabled) && (binding.Command == actionName))
						result.Add(binding.KeyName);
				}
			}

			string[] keyArray = new string[result.Count];
			result.CopyTo(keyArray, 0);
			return keyArray;
		}

		public NameValueCollection GetAllBindings(string command)
		{
			NameValueCollection coll = new NameValueCollection();
			if (command == null || command == String.Empty)
				return coll;

			foreach (KeyValuePair<CommandKeyBinding, string> kvp in GetBindings(command))
			{
				// Keyed by key name; NameValueCollection adds several bindings on one key name as
				// several values under that key, and each value is the binding's signature.
				coll.Add(kvp.Key.KeyName, kvp.Value);
			}
			return coll;
		}

		/// <summary>
		/// Lazily yields completely enabled bindings matching command, each paired with its
		/// signature, which is the command plus "(parameters)" only when the parameters are
		/// non-empty.
		/// </summary>
		IEnumerable<KeyValuePair<CommandKeyBinding, string>> GetBindings(string command)
		{
			if (command == null || command == String.Empty)
				yield break;
			bool lHasSignature = command.IndexOf("(") >= 0;
			foreach (CommandKeyBinding binding in _Shortcuts)
			{
					if (binding.IsCompletelyEnabled)
					{
						string lSignature = binding.Command;
						if (binding.Parameters != null && binding.Parameters != string.Empty)
							lSignature = lSignature + "(" + binding.Parameters + ")";
						// && binds tighter than ||, so a binding is skipped when a signature query
						// differs from its signature, or a plain query differs from its command.
						// Example: query "Foo" with binding "Foo" and parameters "x" gives
						// signature "Foo(x)" and is yielded.
						if (lHasSignature && lSignature != command || !lHasSignature && binding.Command != command)
							continue;
						yield return new KeyValuePair<CommandKeyBinding, string>(binding, lSignature);
					}
			}
		}

		public IEnumerable<ICommandKeyBinding> GetAllContextAvailableBindings(string command)
		{
			if (command == null || command == String.Empty)
				yield break;
			foreach (KeyValuePair<CommandKeyBinding, string> kvp in GetBindings(command))
			{
				// Also needs the binding's context to match and the binding to be available, both
				// checked lazily as the caller enumerates.
				if (!kvp.Key.ContextMatches() || !kvp.Key.IsAvailable) continue;
				yield return kvp.Key;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public List<ICommandKeyBinding> GetByCommandName(string name)
		{
			// Returns null, not an empty list, for an empty name or a null collection; the command
			// must match exactly and parameters are ignored.
			if (String.IsNullOrEmpty(name) || _Shortcuts == null) return null;
			List<ICommandKeyBinding> list = new List<ICommandKeyBinding>();
			foreach (CommandKeyBinding binding in _Shortcuts)
			{
				if (binding.IsCompletelyEnabled && binding.Command == name && binding.ContextMatches())
					list.Add(binding);
			}
			return list;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public List<ICommandKeyBinding> GetByDisplayCommandName(string name)
		{
			// Same filter as GetByCommandName, but compared against DisplayCommand.
			if (String.IsNullOrEmpty(name) || _Shortcuts == null) return null;
			List<ICommandKeyBinding> list = new List<ICommandKeyBinding>();
			foreach (CommandKeyBinding binding in _Shortcuts)
			{
				if (binding.IsCompletelyEnabled && binding.DisplayCommand == name && binding.ContextMatches())
					list.Add(binding);
			}
			return list;
		}

		public NameValueCollection GetAllContextMatchBindings(string command)
		{
			NameValueCollection coll = new NameValueCollection();
			if (command == null || command == String.Empty)
				return coll;
			foreach (KeyValuePair<CommandKeyBinding, string> kvp in GetBindings(command))
			{
				// Filters on context only; availability is not checked here, unlike
				// GetAllContextAvailableBindings.
				if (kvp.Key.ContextMatches())
					coll.Add(kvp.Key.KeyName, kvp.Value);
			}
			return coll;
		}

		public IEnumerable<ICommandKeyBinding> GetAllBindings(Predicate<ICommandKeyBinding> check)
		{
			// A null predicate yields nothing, and the predicate only ever sees completely enabled
			// bindings.
			if (check == null)
				yield break;
			foreach (CommandKeyBinding binding in _Shortcuts)
			{
				if (!binding.IsCompletelyEnabled || !check(binding))
					continue;
				yield return binding;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public List<ICommandKeyBinding> GetAllBindingsInContext()
		{
			// Null before loading; otherwise every completely enabled binding whose context
			// currently matches.
			if (_Shortcuts == null)
				return null;
			List<ICommandKeyBinding> result = new List<ICommandKeyBinding>();
			foreach (CommandKeyBinding binding in _Shortcuts)
			{
				if (!binding.IsCompletelyEnabled || !binding.ContextMatches())
					continue;
				result.Add(binding);
			}
			return result;
		}

		/// <summary>
		/// Returns array of all ICommandKeyBinding objects in the shortcut collection.
		/// </summary>
		public ICommandKeyBinding[] GetAllBindings()
		{
			// Includes disabled bindings; the array is new, but the binding objects in it are
			// shared with the collection.
			ArrayList list = new ArrayList();
			list.AddRange(_Shortcuts);
			return (ICommandKeyBinding[])list.ToArray(typeof(ICommandKeyBinding));
		}

		public bool HasEnabledShortcut(string command, string parameters, bool ignoreCase)
		{
			// Null and empty command names are rejected by throwing rather than returning false.
			if (command == null)
				throw new ArgumentNullException("command");
			if (command == String.Empty)
				throw new ArgumentException("command cannot be empty", "command");

			bool lHasParameters = parameters != null && parameters != String.Empty;
			foreach (CommandKeyBinding binding in _Shortcuts)
			{
				string lCommand = binding.Command;
				string lParameters = binding.Parameters;
				// A command stored with inline parameters is split and those parameters replace
				// binding.Parameters. Example: "Foo(bar)" gives command "Foo" and parameters
				// "bar".
				int lParenPos = lCommand.IndexOf('(');
				if (lParenPos >= 0)
				{
					lParameters = lCommand.Substring(lParenPos + 1);
					lParameters = lParameters.Trim();
					if (lParameters.EndsWith(")"))
						lParameters = lParameters.Remove(lParameters.Length - 1, 1);
					lCommand = lCommand.Substring(0, lParenPos);
					lCommand = lCommand.Trim();
				}

				if (String.Compare(lCommand, command, ignoreCase) != 0)
					continue;

				// With no parameters requested, any enabled binding with a matching command
				// counts, whatever its parameters.
				if (lHasParameters)
				{
					if (String.Compare(lParameters, parameters, ignoreCase) == 0 && BindingIsEnabled(binding))
						return true;
				}
				else if (BindingIsEnabled(binding))
					return true;
			}
			return false;
		}

		#region Status bar and lookup
		private void SetStatusBarText(string text)
		{
			try
			{
				// Null becomes empty; a failed HRESULT is logged as a warning, and exceptions are
				// logged instead of thrown.
				if (text == null)
					text = String.Empty;
				int hr = VsStatusbar.SetText(text);
				if (HResult.Failed(hr))
					LogBase<Log>.SendWarningWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsStatusbar.SetText().",
						hr);
			}
			catch (Exception ex)
			{
				LogBase<Log>.SendException("Exception thrown while setting the text on the status bar.", ex);
			}
		}

		/// <summary>
		/// Resolves a single binding with chord state: with no pending first key, it looks the key
		/// up alone and remembers it if it can start a chord; with a pending key, it looks up the
		/// pair, reports a miss on the status bar and always clears the pending key.
		/// </summary>
		private CommandKeyBinding Find(KeyPressedEventArgs e)
		{
			CommandKeyBinding lBinding;
			bool lCanBeChord;

			Shortcut lKey2 = new Shortcut(e);
			if (_NextFirstKey == null)
			{
				lBinding = _Shortcuts.Find(lKey2, new Shortcut(), out lCanBeChord);

				if (lBinding == null && lCanBeChord)
					_NextFirstKey = lKey2;
				else
					_NextFirstKey = null;
			}
			else
			{
				lBinding = _Shortcuts.Find(_NextFirstKey, lKey2, out lCanBeChord);
				if (lBinding == null)
					CodeRush.ApplicationObject.StatusBar.Text = String.Format("No CodeRush binding found for {0}, {1}", _NextFirstKey.DisplayName, lKey2.DisplayName);
				_NextFirstKey = null;
			}

			return lBinding;
		}

		/// <summary>
		/// Group version of Find. Example: a chord-prefix key with no direct binding is eaten,
		/// stored and shown as waiting; the next key is looked up as the pair, the status bar is
		/// cleared or shows the miss, and the pending key is reset either way.
		/// </summary>
		private CommandKeyBindingCollection FindGroup(KeyPressedEventArgs e)
		{
			CommandKeyBindingCollection lBinding;
			bool lCanBeChord;

			Shortcut lKey2 = new Shortcut(e);
			if (_NextFirstKey == null)
			{
				lBinding = _Shortcuts.FindGroup(lKey2, new Shortcut(), out lCanBeChord);

				if ((lBinding == null || lBinding.Count == 0) && lCanBeChord)
				{
					e.EatKey();
					_NextFirstKey = lKey2;
					CodeRush.ApplicationObject.StatusBar.Text = String.Format("CodeRush waiting for second key ({0}, ...)", _NextFirstKey.DisplayName);
				}
				else
					_NextFirstKey = null;
			}
			else
			{
				lBinding = _Shortcuts.FindGroup(_NextFirstKey, lKey2, out lCanBeChord);
				if (lBinding == null || lBinding.Count == 0)
					CodeRush.ApplicationObject.StatusBar.Text = String.Format("No CodeRush binding found for {0}, {1}", _NextFirstKey.DisplayName, lKey2.DisplayName);
				else
					CodeRush.ApplicationObject.StatusBar.Text = String.Empty;


				_NextFirstKey = null;
			}

			return lBinding;
		}
		#endregion

		#region Key handling

		private bool PreFilterKeyPressedEvent(KeyPressedEventArgs e)
		{
			// While the host itself waits for the second key of a chord, the key is left to the
			// host.
			if (CodeRush.Key.WaitingForSecondKeyOfChord)
				return false;

			EventNexus.OnPreFilterKeyPressedEvent(e);
			// Pre-filter listeners may clear SendToZenmeRix to keep the key from reaching any
			// binding.
			return e.SendToZenmeRix;
		}

		private void ExecuteKeyboardAction(KeyPressedEventArgs e, CommandKeyBinding binding)
		{
			if (binding == null)
			{
				KeyboardServices.LogShortcutMessage("binding == null");
				return;
			}
			
			if (!binding.IsAvailable)
			{
				KeyboardServices.LogShortcutMessage("!binding.IsAvailable");
				return;
			}

			string command = binding.Command;
			string comment = binding.Comments;
			bool useFeature = true;
			// When the binding has an action, the action's name, description and UseFeatureUI
			// replace the binding's command and comments for the feature check.
			DevExpress.CodeRush.Core.Action action = binding.GetAction();
			if (action != null)
			{
				useFeature = action.UseFeatureUI;
				command = action.ActionName;
				comment = action.Description;
				KeyboardServices.LogShortcutMessage("useFeature {0} command {1} description {2}", useFeature,
					command, comment);
			}

			// The feature check is skipped only when an action turns off UseFeatureUI; when it
			// fails, nothing runs and the key is not eaten.
			if (useFeature && !CodeRush.Feature.CanExecuteShortcut(binding.Key1, binding.Key2, command, comment, CodeRush.Options.GetFullName(typeof(OptShortcuts))))
			{
				KeyboardServices.LogShortcutMessage("!CodeRush.Feature.CanExecuteShortcut");
				return;
			}

			ExecuteBinding(e, binding);
		}

		private void ExecuteBinding(KeyPressedEventArgs e, CommandKeyBinding binding)
		{
			// The flag is set from the binding before Execute and read again afterwards, so the
			// value current after execution decides whether the key is eaten.
			CodeRush.Key.SendShortcutToIDE = binding.SendKeyToIDEAfterHandling;
			if (!binding.Execute())
			{
				KeyboardServices.LogShortcutMessage("!binding.Execute()");
				return;
			}
			// A binding whose second key is assigned always eats the key that completed it.
			if ((binding.Key2 != null) && (binding.Key2.Assigned))
			{
				e.EatKey();
				return;
			}
			// A single-key binding eats the key only when it is not passed on to the IDE and no
			// new chord is pending.
			if (!CodeRush.Key.SendShortcutToIDE && !CodeRush.Key.WaitingForSecondKeyOfChord)
				e.EatKey();
		}

		private void ExecuteMouseAction(EditorMouseEventArgs ea, CommandKeyBinding binding)
		{
			if (binding == null)
				return;

			CodeRush.Key.SendShortcutToIDE = binding.SendKeyToIDEAfterHandling;
			binding.Execute();
			// The cancel decision uses only the SendShortcutToIDE flag, not Execute's return
			// value.
			if (!CodeRush.Key.SendShortcutToIDE)
				ea.Cancel = true;
		}

		private void ehClearStatusBarTimerTick(object sender, EventArgs e)
		{
			// Stopped first so it fires once per start.
			_ClearStatusBarTimer.Stop();
			SetStatusBarText(String.Empty);
		}
		#endregion

		#region Common helpers
		private void HandleMouseEvent(EditorMouseEventArgs ea)
		{
			// Mouse events are matched against the flat collection only; with no match the event
			// is left untouched.
			CommandKeyBinding lBinding = _Shortcuts.Find(ea);

			if (lBinding == null) return;

			ExecuteMouseAction(ea, lBinding);
		}

		private void LoadShortcuts()
		{
			// Builds a new tree each time and replaces the old one, then flattens it into the
			// collection that all lookups use.
			_RootFolder = new CommandKeyFolder();
			CommandKeyBinding binding = _RootFolder.Load(OptShortcuts.GetCategory(), OptShortcuts.GetPageName());

			_Shortcuts = _RootFolder.ToPlainCollection();
		}


		private void OnUpdated()
		{
			// The null check covers the case with no subscribers.
			if (Updated != null)
				Updated(this, EventArgs.Empty);
		}

		private bool BindingIsEnabled(CommandKeyBinding binding)
		{
			if (binding == null) 
				throw new ArgumentNullException("binding");
			return binding.IsCompletelyEnabled;
		}
		#endregion

		/// <summary>
		/// The folder tree, used for folder lookups and the root documentation page.
		/// </summary>
		private CommandKeyFolder _RootFolder;

		/// <summary>
		/// The flat list of every loaded binding; key, mouse and query lookups all read it.
		/// </summary>
		private CommandKeyBindingCollection _Shortcuts;

		/// <summary>
		/// First key of a pending chord, or null when no chord is in progress.
		/// </summary>
		Shortcut _NextFirstKey;

		private DevExpress.CodeRush.Extensions.TutorialContentProvider cntShortcutsFolderDoc;

		/// <summary>
		/// Created after the shortcuts load, so content requests that arrive earlier find it null
		/// and return nothing.
		/// </summary>
		ShortcutsDoc _Docs;

		private static bool _EnableActionExecuting;

		private System.Windows.Forms.Timer _ClearStatusBarTimer;
	}
}
