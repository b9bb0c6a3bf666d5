/*
 * Exposes intellisense operations by forwarding them to one static engine, which is registered
 * through the internal Engine property. While no engine is set, forwarded actions do nothing and
 * queries report false or Rect.Empty. Options live in one static instance that is loaded lazily
 * from storage and reloaded when an options-changed event covers the intellisense page. Completion
 * providers are drawn from plug-in extensions registered under "Intellisense". The available list
 * further filters them by requested name, active language, enabled state and each provider's own
 * check.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

#endregion


namespace DevExpress.CodeRush.Core {
	public sealed class IntellisenseServices : Service, IIntellisenseEngine {
		public const string ExtensionName = "Intellisense";
		/// <summary>
		/// Shared by every instance, so whichever instance is queried forwards to the same engine.
		/// </summary>
		static IIntellisenseEngine _Engine;
		bool EngineValid { get { return _Engine != null; } }

		/// <summary>
		/// Static, so LoadOptions and reloads on any instance change the options that every
		/// instance reads.
		/// </summary>
		static IntellisenseOptions _Options;
		public IntellisenseOptions Options {
			get {
				if (_Options == null) {
					_Options = new IntellisenseOptions();
					_Options.LoadFrom(IntellisenseOptions.Storage);
				}
				return _Options;
			}
		}
		void EventNexus_OptionsChanged(OptionsChangedEventArgs ea) {
			// A null page list is treated as a change to every page, so the options are reloaded
			// then too.
			if (ea.OptionsPages == null || ea.OptionsPages.Contains(IntellisenseOptions.OptionPageFullName)) {
				if (_Options == null)
					_Options = new IntellisenseOptions();
				_Options.LoadFrom(IntellisenseOptions.Storage);
			}
		}
		#region Class Members
		internal static IIntellisenseEngine Engine {
			get { return _Engine; }
			set {
				// Only a second non-null engine is rejected; assigning null clears the slot so
				// another engine can be registered afterwards.
				if (_Engine != null && value != null)
					throw new InvalidOperationException("IntellisenseEngine.Engine is already set.");
				_Engine = value;
			}
		}
		#endregion

		#region Instance Members
		internal IntellisenseServices() {
			// Each instance subscribes, but all of them reload into the same static options.
			EventNexus.OptionsChanged += EventNexus_OptionsChanged;
		}
		~IntellisenseServices() {
			EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
		}
		protected internal override string Name { get { return ExtensionName; } }
		#endregion

		#region IIntellisenseEngine Members

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadOptions(IntellisenseOptions options) {
			// Copies into the existing shared options object rather than replacing it, so
			// references already handed out see the new values.
			Options.CopyFrom(options);
		}

		public bool HasSelectedCompletionSet(TextView textView) {
			return EngineValid && _Engine.HasSelectedCompletionSet(textView);
		}

		public void RegisterSpaceRaservationAgent(TextView view, IDXSpaceReservationAgent agent) {
			if (EngineValid)
				_Engine.RegisterSpaceRaservationAgent(view, agent);
		}

		public void CommitCompletionSession() {
			if (EngineValid)
				_Engine.CommitCompletionSession();
		}

		public void CreateIntellisenseSession(string providerName) {
			if (EngineValid)
				_Engine.CreateIntellisenseSession(providerName);
		}

		public void CollapseAllSessions() {
			if (EngineValid)
				_Engine.CollapseAllSessions();
		}

		public bool HasSelectedCompletion() {
			return EngineValid && _Engine.HasSelectedCompletion();
		}

		public IntellisenseCompletionProvider Get(string name) {
			foreach (IntellisenseCompletionProvider provider in GetCompletionProviders()) {
				// Case-sensitive comparison; the first match wins, and null is returned when no
				// provider has that name.
				if (string.Compare(provider.ProviderName, name, false) == 0)
					return provider;
			}
			return null;
		}

		/// <summary>
		/// Lazy iterator: the extension lookup runs on first enumeration, and a null lookup result
		/// yields an empty sequence.
		/// </summary>
		public IEnumerable<IntellisenseCompletionProvider> GetCompletionProviders() {
			PlugInExtension[] extensions = CodeRush.PlugInExtensions["Intellisense"];
			if (extensions == null)
				yield break;
			foreach (PlugInExtension extension in extensions) {
				if (extension is IntellisenseCompletionProvider)
					yield return (IntellisenseCompletionProvider)extension;
			}
		}
		public IEnumerable<IntellisenseCompletionProvider> GetAvailableCompletionProviders() {
			CheckCompletionProviderAvailabilityEventArgs ea = IntellisenseCompletionProvider.GetAvailabilityEventArgs();
			return GetAvailableCompletionProviders(ea);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IntellisenseCompletionProvider> GetAvailableCompletionProviders(CheckCompletionProviderAvailabilityEventArgs ea) {
			// Because this method is an iterator, the profiling task starts on the first MoveNext.
			// The finally block ends it when enumeration completes or the enumerator is disposed.
			IProfilingTask task = null;
			if (ParserServices.HasProfilingService && ParserServices.ProfilingService.LogToDisk)
				task = ParserServices.ProfilingService.StartTask("IntellisenseServices.GetAvailableCompletionProviders");
            try {
                foreach (IntellisenseCompletionProvider provider in GetCompletionProviders()) {
                    if (provider == null)
                        continue;
                    // A non-empty requested name restricts the result to providers with exactly
                    // that name. An empty or null name lets every provider through this check.
                    if (!string.IsNullOrEmpty(ea.ProviderName) && (string.IsNullOrEmpty(ea.ProviderName) || (ea.ProviderName != provider.ProviderName)))
                        continue;
                    if (!provider.IsLanguageSupported(CodeRush.Language.Active))
                        continue;
                    if (!ProvidersListOptions.IsIntellisenseProviderEnabled(provider.ProviderName))
                        continue;
                    // Runs last, after the cheaper language and enabled checks have already
                    // rejected other providers.
                    if (!provider.Available(ea))
                        continue;
                    yield return provider;
                }
            } finally {
                if (task != null)
                    ParserServices.ProfilingService.EndTask(task);
            }
		}
		public bool IsIntellisenseActive { get { return EngineValid && _Engine.IsIntellisenseActive; } }
		public bool IsTipWindowActive { get { return EngineValid && _Engine.IsTipWindowActive; } }
		public Rect ActiveTipWindowRect { get { return EngineValid ? _Engine.ActiveTipWindowRect : Rect.Empty; } }
		public Rect IntellisenseRect { get { return EngineValid ? _Engine.IntellisenseRect : Rect.Empty; } }
		public bool SmartTagSessionActive { get { return EngineValid && _Engine.SmartTagSessionActive; } }
		public bool IsAnyIntellisenseSessionActive { get { return EngineValid && _Engine.IsAnyIntellisenseSessionActive; } }
		public bool AddMethodCallParentheses { get { return Options.AddMethodCallParentheses; } }
		public bool SupressIntellisenseDot { get { return Options.SupressIntellisenseDot; } }
		#endregion
	}
}
