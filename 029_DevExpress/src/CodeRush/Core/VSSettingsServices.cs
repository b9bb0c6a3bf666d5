using System;
using VisualStudioServices = DevExpress.ZenmeRix.Interop.VisualStudioServices;
using HResult = DevExpress.CodeRush.Win32.HResult;
using SVsColorThemeService = Microsoft.Internal.VisualStudio.Shell.Interop.SVsColorThemeService;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Common.Timers;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using EnvDTE;
using Property = EnvDTE.Property;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.Core {
	public sealed partial class VSSettingsServices : Service, IVSSettingsService {
		const string STR_Core = "Core";
		const string STR_FontsAndColors = "Fonts And Colors";
		const string STR_OutputWindow = "Output Window";

		private ITimer _Timer = null;
		private string _CurrentThemeName;
		private bool _VBProjectContextWasActivated = false;
		private Stack _VBPrettyListingSetting;
		private Font _Font = null;
		private EnvironmentSettings _EnvironmentSettings = null;
		private TextEditorSettings _TextEditorSettings = null;
		private FontAndColorCategories _FontAndColorCategories = null;
		private TextManagerEventSink _TextManagerSink = null;
		private IntPtr _RegularViewFont;
		private IntPtr _BoldViewFont;
		private int _FontsPropogating = 0;
		private VBInstallationState _VBInstallationState = VBInstallationState.Undetermined;

		private bool _ClosingFontAndColorStorage;

		internal VSSettingsServices() {
		}

		protected internal override void InitializeService(InitializeCause cause) {
			_VBPrettyListingSetting = new Stack();

			HighResolutionTimer timer = HighResolutionTimer.StartNew();
			InitializeCachedCategories();
			timer.Stop();
			Log.SendMsg(ImageTypeClass.Clock, "Text Editor font and colors loaded in {0}.", timer);

			EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
			// The VB context may already be active before the event is hooked up, so its current
			// state is read first.
			_VBProjectContextWasActivated = VsProjectUIContextCheck.IsVBProjectContextActive();
			EventNexus.VBProjectContextActivated += new SimpleEventHandler(ehVBProjectContextActivated);
			ParserServices.RegisterVSSettingsService(this);
		}

		protected internal override void FinalizeService(FinalizeCause cause) {
			if (_TextManagerSink != null) {
				_TextManagerSink.Dispose();
				_TextManagerSink = null;
			}

			_FontAndColorCategories = null;
			_VBPrettyListingSetting = null;

			EventNexus.VBProjectContextActivated -= new SimpleEventHandler(ehVBProjectContextActivated);
			ParserServices.UnregisterVSSettingsService();
		}

		protected internal override string Name { get { return "VSSettings"; } }

		private void ehVBProjectContextActivated(EventArgs ea) {
			_VBProjectContextWasActivated = true;
		}

		/// <summary>
		/// Runs once: it unhooks itself, then records the starting theme and starts listening for
		/// text manager preference changes.
		/// </summary>
		void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea) {
			EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);

			_CurrentThemeName = GetCurrentVSThemeName();
			_TextManagerSink = new TextManagerEventSink(this);
		}

		private void InitializeCachedCategories() {
			InitializeCachedCategory(this.FontAndColorCategories.TextEditor as FontAndColorCategoryImpl, STR_FontsAndColors);
			InitializeCachedCategory(this.FontAndColorCategories[STR_OutputWindow] as FontAndColorCategoryImpl, STR_OutputWindow);
		}

		/// <summary>
		/// A category that cannot be loaded from its storage page is invalidated so it reloads when
		/// first used.
		/// </summary>
		private void InitializeCachedCategory(FontAndColorCategoryImpl category, string storagePageName) {
			if (category == null || string.IsNullOrEmpty(storagePageName))
				return;
			category.SetStorageName(STR_Core, storagePageName);
			if (!category.LoadFromStorage())
				category.Invalidate();
		}

		public string GetCurrentVSThemeName() {
			VsThemeHelper helper = new VsThemeHelper();
			return helper.GetCurrentThemeName(new Microsoft.VisualStudio.Shell.ServiceProvider(CodeRush.ApplicationObject as Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
		}

		/// <summary>
		/// Null on a missing page or on an exception; both cases are logged and nothing is thrown
		/// to the caller.
		/// </summary>
		private Properties GetVSProperties(string category, string page) {
			try {
				Properties vsProperties = CodeRush.ApplicationObject.get_Properties(category, page);
				if (vsProperties == null)
					Log.SendErrorWithStackTrace("Could not find EnvDTE.Properties object '{0}.{1}'", category, page);
				return vsProperties;
			}
			catch (Exception ex) {
				Log.SendException(string.Format("Exception occurred while retrieving EnvDTE.Properties object {0}.{1}", category, page), ex);
				return null;
			}
		}

		private Property GetVSProperty(string category, string page, string name) {
			Properties properties = GetVSProperties(category, page);
			if (properties == null)
				return null;
			try {
				Property property = properties.Item(name);
				if (property == null)
					Log.SendErrorWithStackTrace("Could not find property, '{0}', in EnvDTE.Properties object '{1}.{2}'", name, category, page);
				return property;
			}
			catch (Exception ex) {
				Log.SendException(string.Format("Exception occurred while retrieving EnvDTE.Property object '{0}' from EnvDTE.Properties object '{1}.{2}'", name, category, page), ex);
				return null;
			}
		}

		private object GetVSPropertyValue(string category, string page, string name) {
			Property property = GetVSProperty(category, page, name);
			if (property == null)
				return null;
			try {
				return property.Value;
			}
			catch (Exception ex) {
				Log.SendException(string.Format("Exception occurred while getting value for EnvDTE.Property '{0}'.", name), ex);
				return null;
			}
		}

		/// <summary>
		/// Missing properties and failed sets are logged and ignored, so callers cannot tell
		/// whether the value was stored.
		/// </summary>
		private void SetVSPropertyValue(string category, string page, string name, object value) {
			Property property = GetVSProperty(category, page, name);
			if (property == null)
				return;
			try {
				property.Value = value;
			}
			catch (Exception ex) {
				Log.SendException(string.Format("Exception occurred while setting value for EnvDTE.Property '{0}' to '{1}'.", name, value), ex);
			}
		}

		/// <summary>
		/// Builds the editor Font from the cached font name, size and charset. A name not found as
		/// an installed family has a style suffix stripped, for example "Consolas Bold" becomes
		/// family "Consolas" with FontStyle.Bold.
		/// </summary>
		private void CalculateFont() {
			string name = this.FontName;
			bool found = false;
			FontFamily[] fontFamilies = FontFamily.Families;
			FontStyle fontStyle = FontStyle.Regular;
			// The exact name is tried first so a family whose real name ends in a word like "
			// Bold" keeps its full name.
			for (int index = 0; index < fontFamilies.Length; index++) {
				FontFamily family = fontFamilies[index];
				if ((family != null) && (family.Name == name)) {
					found = true;
					break;
				}
			}
			if (!found && (name != null)) {
				int nameSuffixLength = 0;
				// Suffix lengths include the leading space: " Regular" is 8 characters, " Bold
				// Italic" is 12.
				if (name.EndsWith(" Regular"))
					nameSuffixLength = 8;
				else if (name.EndsWith(" Bold Italic")) {
					nameSuffixLength = 12;
					fontStyle = FontStyle.Bold | FontStyle.Italic;
				} else if (name.EndsWith(" Bold Oblique")) {
					nameSuffixLength = 13;
					fontStyle = FontStyle.Bold | FontStyle.Italic;
				} else if (name.EndsWith(" Bold")) {
					nameSuffixLength = 5;
					fontStyle = FontStyle.Bold;
				} else if (name.EndsWith(" Italic")) {
					nameSuffixLength = 7;
					fontStyle = FontStyle.Italic;
				} else if (name.EndsWith(" Oblique")) {
					nameSuffixLength = 8;
					fontStyle = FontStyle.Italic;
				} else if (name.EndsWith(" Book")) {
					nameSuffixLength = 5;
				}
				if (nameSuffixLength > 0)
					name = name.Substring(0, name.Length - nameSuffixLength);
			}

			FontFamily fontFamily = null;
			for (int index = 0; index < fontFamilies.Length; index++) {
				FontFamily family = fontFamilies[index];
				if ((family != null) && (family.Name == name)) {
					fontFamily = family;
					break;
				}
			}
			// When no family matches, the Font is still created from the name; what GDI+
			// substitutes then is up to System.Drawing.
			if (fontFamily == null)
				Log.SendWarning("Could not find font family for " + name);
			else {
				// Walks the cycle Bold, Italic, Regular, Strikeout, Underline for at most five
				// tries until the family supports a style. A combined Bold|Italic style matches no
				// case and is never changed, so it is kept even if unsupported.
				for (int index = 0; index < 5; index++) {
					if (fontFamily.IsStyleAvailable(fontStyle))
						break;
					switch (fontStyle) {
						case FontStyle.Bold:
							fontStyle = FontStyle.Italic;
							break;
						case FontStyle.Italic:
							fontStyle = FontStyle.Regular;
							break;
						case FontStyle.Regular:
							fontStyle = FontStyle.Strikeout;
							break;
						case FontStyle.Strikeout:
							fontStyle = FontStyle.Underline;
							break;
						case FontStyle.Underline:
							fontStyle = FontStyle.Bold;
							break;
						default:
							break;
					}
				}
			}
			_Font = new Font(name, FontSize, fontStyle, GraphicsUnit.Point, (byte)FontCharSet);
		}

		/// <summary>
		/// Logs the new font's name and size only when the handle really changes to a non-zero
		/// value; zero just clears the cache.
		/// </summary>
		private void SetRegularViewFont(IntPtr newRegularViewFont) {
			if (_RegularViewFont == newRegularViewFont)
				return;
			if (newRegularViewFont != IntPtr.Zero) {
				string fontName;
				double pointSize;
				NativeMethods.GetFontNameAndPointSize(newRegularViewFont, out fontName, out pointSize);
				Log.SendMsg("Text Editor font changed to '{0}, {1} pts'.", fontName, pointSize);
			}
			_RegularViewFont = newRegularViewFont;
		}

		/// <summary>
		/// Unlike the regular font, a bold font change is not logged.
		/// </summary>
		private void SetBoldViewFont(IntPtr newBoldViewFont) {
			if (_BoldViewFont == newBoldViewFont)
				return;
			_BoldViewFont = newBoldViewFont;
		}

		private void HandleLangPrefChange(LANGPREFERENCES2 langPrefs) {
			TextEditor.Invalidate();
			EventNexus.OnLanguageOptionsChanged(new LanguageOptionsChangedEventArgs(new LanguageSettings(langPrefs)));
		}

		private void HandleFontColorPrefChange(FONTCOLORPREFERENCES2 pColorPrefs) {
			// The theme name is checked on every font and colour change, and VSThemeChanged is
			// raised only when the name differs from the one last seen.
			var currentThemeName = GetCurrentVSThemeName();
			if (_CurrentThemeName != currentThemeName) {
				_CurrentThemeName = currentThemeName;
				if (VSThemeChanged != null) {
					VSThemeChanged(this, EventArgs.Empty);
				}
			}

			// The category is looked up by the GUID the preferences point to; preferences for a
			// category that is not cached are ignored, and then no change events are raised at
			// all.
			var storageCategory = this.FontAndColorCategories[MarshalEx.PtrToStructure<Guid>(pColorPrefs.pguidFontCategory)];
			if (storageCategory == null)
				return;
			// While CloseStorage is closing the category the storage raises its own change
			// notification; the cached category is not invalidated then, so values just written
			// are not thrown away.
			if (!_ClosingFontAndColorStorage) {
				var storageCategoryImpl = storageCategory as FontAndColorCategoryImpl;
				// On VS2010 and earlier the implementation is invalidated through the
				// Invalidate(false) overload; later versions and other category types use the
				// plain Invalidate().
				if (storageCategoryImpl != null && VersionAtMost(VisualStudioVersion.VS2010))
					storageCategoryImpl.Invalidate(false);
				else
					storageCategory.Invalidate();
			}
			if (storageCategory.Name == "Text Editor") {
				// Handles are compared before the setters run, because the setters update the
				// cached fields and would make this test false afterwards.
				if ((_RegularViewFont != pColorPrefs.hRegularViewFont) || (_BoldViewFont != pColorPrefs.hBoldViewFont)) {
					SetRegularViewFont(pColorPrefs.hRegularViewFont);
					SetBoldViewFont(pColorPrefs.hBoldViewFont);
					// Clearing the cached Font makes the next Font read rebuild it from the new
					// editor font name and size.
					_Font = null;
					EventNexus.OnInternalEditorFontChanged(EventArgs.Empty);
				}
			}

			PostPrefsChanged();
			EventNexus.OnFontAndColorPrefsChanged(EventArgs.Empty);
		}

		private bool _IsPosted;

		/// <summary>
		/// Collapses repeated preference changes into one deferred OnAfterFontAndColorPrefsChanged
		/// per message-loop turn; a burst of changes before the posted callback runs adds nothing
		/// further.
		/// </summary>
		private void PostPrefsChanged() {
			if (_IsPosted)
				return;
			_IsPosted = true;
			// The flag is cleared before raising the event so a handler that triggers another
			// preference change can post a fresh notification.
			SendOrPostCallback callback = delegate {
				_IsPosted = false;
				EventNexus.OnAfterFontAndColorPrefsChanged(EventArgs.Empty);
			};
			// Without a synchronization context nothing can be posted, so the flag is cleared at
			// once and the after-change event is skipped for that call rather than left blocking
			// later posts.
			SynchronizationContext synchronizationContext = SynchronizationContext.Current;
			if (synchronizationContext != null)
				synchronizationContext.Post(callback, null);
			else
				_IsPosted = false;
		}

		/// <summary>
		/// Asks the text manager for font and colour preferences of the editor colour service. The
		/// GUID buffer must stay allocated until the structure is read back, which is why the inner
		/// using is nested inside the outer one.
		/// </summary>
		private FONTCOLORPREFERENCES GetFontColorPreferences() {
			Interop.VSIP.FONTCOLORPREFERENCES vsFontColor = new Interop.VSIP.FONTCOLORPREFERENCES();
			using (SmartPtr vsColorServicePtr = MarshalEx.SmartAllocCoTaskMem<Guid>()) {
				vsFontColor.pguidColorService = vsColorServicePtr.Value;
				vsFontColor.SetColorService(new Guid("8239BEC4-EE87-11d0-8C98-00C04FC2AB22")); // Editor's GUID
				using (SmartPtr vsFontColorPtr = MarshalEx.SmartAllocCoTaskMem<Interop.VSIP.FONTCOLORPREFERENCES>()) {
					// false: the freshly allocated buffer holds no earlier structure whose fields
					// would need freeing first.
					System.Runtime.InteropServices.Marshal.StructureToPtr(vsFontColor, vsFontColorPtr.Value, false);
					Interop.VSIP.IVsTextManager textManager = VisualStudioServices.VsTextManager as Interop.VSIP.IVsTextManager;
					int hr = textManager.GetUserPreferences(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, vsFontColorPtr.Value);
					// On failure an all-default structure is returned, so callers see zero font
					// handles rather than an exception.
					if (HResult.Failed(hr)) {
						Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) return from IVsTextManager.GetUserPreferences().", hr);
						return new FONTCOLORPREFERENCES();
					}
					return MarshalEx.PtrToStructure<FONTCOLORPREFERENCES>(vsFontColorPtr.Value);
				}
			}
		}

		/// <summary>
		/// guidLang must be set before the call so the text manager knows which language to fill
		/// in.
		/// </summary>
		private LANGPREFERENCES2 GetLangPreferences(Guid languageServiceId) {
			LANGPREFERENCES2[] tLangPreferences = new LANGPREFERENCES2[1];
			tLangPreferences[0].guidLang = languageServiceId;

			int hr = VisualStudioServices.VsTextManager2.GetUserPreferences2(null, null, tLangPreferences, null);
			if (HResult.Failed(hr)) {
				Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) return from IVsTextManager.GetUserPreferences().", hr);
				return new LANGPREFERENCES2();
			}
			return tLangPreferences[0];
		}


		/// <summary>
		/// On failure an all-default VIEWPREFERENCES is returned, so every view flag built on it
		/// reads as false.
		/// </summary>
		private VIEWPREFERENCES GetViewPreferences() {
			VIEWPREFERENCES[] viewPreferences = new VIEWPREFERENCES[1];
			int hr = VisualStudioServices.VsTextManager.GetUserPreferences(viewPreferences, null, null, null);
			if (HResult.Failed(hr)) {
				Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) return from IVsTextManager.GetUserPreferences().", hr);
				return new VIEWPREFERENCES();
			}
			return viewPreferences[0];
		}

		private FontAndColorCategories FontAndColorCategories {
			get {
				if (_FontAndColorCategories == null)
					_FontAndColorCategories = new FontAndColorCategories();
				return _FontAndColorCategories;
			}
		}

		/// <summary>
		/// Must pair with a successful OpenStorage; the counter drops by one even if CloseCategory
		/// throws, and going below zero is only logged.
		/// </summary>
		internal void CloseStorage() {
			// The flag stays set only for the duration of CloseCategory, so preference
			// notifications raised from inside it skip the cache invalidation.
			_ClosingFontAndColorStorage = true;
			try {
				VisualStudioServices.VsFontAndColorStorage.CloseCategory();
			}
			finally {
				_ClosingFontAndColorStorage = false;
			}
			_FontsPropogating--;
			if (_FontsPropogating < 0)
				Log.SendErrorWithStackTrace("Calls to OpenStorage() must have a matching call to CloseStorage().");
		}

		/// <summary>
		/// Each successful open raises the FontsPropogating count, which stays raised until the
		/// matching CloseStorage; a failed open undoes its own increment and returns null.
		/// </summary>
		internal Microsoft.VisualStudio.Shell.Interop.IVsFontAndColorStorage OpenStorage(Guid categoryId) {
			Microsoft.VisualStudio.Shell.Interop.IVsFontAndColorStorage storage = VisualStudioServices.VsFontAndColorStorage;
			_FontsPropogating++;
			// Opens the category with a fixed set of storage flags passed as 11u.
			int hr = storage.OpenCategory(ref categoryId, 11u);
			if (HResult.Failed(hr)) {
				Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) return from IVsFontAndColorStorage.OpenCategory({1:b}).", hr, categoryId);
				_FontsPropogating--;
				return null;
			}
			return storage;
		}

		/// <summary>
		/// True while at least one OpenStorage call has not yet been matched by CloseStorage.
		/// </summary>
		internal bool FontsPropogating {
			get { return _FontsPropogating > 0; }
		}

		#region IVSSettingsService Members
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsDarkThemeEnabled() {
			// Compares the theme name exactly with "Dark"; a null name, meaning no theme service,
			// gives false.
			return GetCurrentVSThemeName() == "Dark";
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsAutoBraceCompletion(string language) {
			// Brace completion is reported as off, and never changed, before VS2013.
			if (!this.VersionAtLeast(VisualStudioVersion.VS2013))
				return false;
			return this.TextEditor[language].BraceCompletion;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetAutoBraceCompletion(string language, bool value) {
			if (!this.VersionAtLeast(VisualStudioVersion.VS2013))
				return;
			if (this.TextEditor[language].BraceCompletion == value)
				return;
			this.TextEditor[language].BraceCompletion = value;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ChangeAutoBraceCompletion(bool value) {
			SetAutoBraceCompletion("CSharp", value);
			SetAutoBraceCompletion("Basic", value);
		}
		/// <summary>
		/// Drops the cached Font and both HFONTs, then reloads the Text Editor category and writes
		/// it back to storage before telling listeners.
		/// </summary>
		public void ReloadEditorFont() {
			_Font = null;
			this.SetRegularViewFont(IntPtr.Zero);
			this.SetBoldViewFont(IntPtr.Zero);
			this.FontAndColorCategories.TextEditor.Invalidate();
			var textEditorImpl = this.FontAndColorCategories.TextEditor as FontAndColorCategoryImpl;
			if (textEditorImpl != null)
				textEditorImpl.StoreToStorage(false);
			EventNexus.OnFontAndColorPrefsChanged(EventArgs.Empty);
		}

		public bool VersionAtLeast(VisualStudioVersion version) {
			return VisualStudioManager.VersionAtLeast((DevExpress.ZenmeRix.Common.VisualStudioVersion)version);
		}
		public bool VersionAtMost(VisualStudioVersion version) {
			return VisualStudioManager.VersionAtMost((DevExpress.ZenmeRix.Common.VisualStudioVersion)version);
		}
		public bool VersionLessThan(VisualStudioVersion version) {
			return VisualStudioManager.VersionLessThan((DevExpress.ZenmeRix.Common.VisualStudioVersion)version);
		}

		public bool VersionGreaterThan(VisualStudioVersion version) {
			return VisualStudioManager.VersionGreaterThan((DevExpress.ZenmeRix.Common.VisualStudioVersion)version);
		}
		public bool VersionIs(VisualStudioVersion version) {
			return VisualStudioManager.VersionIs((DevExpress.ZenmeRix.Common.VisualStudioVersion)version);
		}

		#region Old Stuff
		public bool HasBreakingFormatting { get { return false; } }
		public bool HasTextChangedEventsQueue { get { return VersionAtLeast(VisualStudioVersion.VS2010); } }
		public bool HasInstantLineChangesCommittedEvent { get { return VersionAtLeast(VisualStudioVersion.VS2010); } }
		public bool HasRestorableLineMarkers { get { return VersionAtLeast(VisualStudioVersion.VS2010); } }
		#endregion
		#endregion
		#region Environment settings
		/// <summary>
		/// Get the Environment properties
		/// </summary>
		public EnvironmentSettings Environment {
			get {
				if (_EnvironmentSettings == null)
					_EnvironmentSettings = new EnvironmentSettings();
				return _EnvironmentSettings;
			}
		}
		#endregion Environment settings
		#region TextEditor settings
		/// <summary>
		/// Get the Text Editor properties
		/// </summary>
		public TextEditorSettings TextEditor {
			get {
				if (_TextEditorSettings == null)
					_TextEditorSettings = new TextEditorSettings();
				return _TextEditorSettings;
			}
		}
		#endregion
		/// <summary>
		/// Get the Visual Studio version string
		/// </summary>
		public string Version {
			// Drops one trailing '0' from the DTE version string, for example "14.0" becomes
			// "14.". Strings without a trailing zero are returned unchanged.
			get {
				string version = CodeRush.ApplicationObject.Version;
				if ((version.Length > 0) && (version[version.Length - 1] == '0'))
					version = version.Remove(version.Length - 1, 1);
				return version;
			}
		}
		/// <summary>
		/// Get the current Visual Studio version
		/// </summary>
		public VisualStudioVersion VisualStudioVersion { get { return (VisualStudioVersion)VisualStudioManager.Version; } }
		/// <summary>
		/// Get the background color for the rendering Text Editor
		/// </summary>
		public Color BackgroundColor { get { return PlainText.BackgroundColor; } }

		/// <summary>
		/// Get the font name.
		/// </summary>
		public string FontName {
			// An empty name means the category has not loaded; one reload is tried, and the result
			// may still be empty.
			get {
				string result = FontAndColorCategories.TextEditor.FontName;
				if (string.IsNullOrEmpty(result)) {
					ReloadEditorFont();
					result = FontAndColorCategories.TextEditor.FontName;
				}
				return result;
			}
		}
		/// <summary>
		/// Get the font size.
		/// </summary>
		public float FontSize {
			// A size of zero is treated as "not loaded" and triggers one reload, as with FontName.
			get {
				float result = FontAndColorCategories.TextEditor.FontSize;
				if (result == 0) {
					ReloadEditorFont();
					result = FontAndColorCategories.TextEditor.FontSize;
				}
				return result;
			}
		}
		/// <summary>
		/// Get the font charset.
		/// </summary>
		public CharSet FontCharSet { get { return FontAndColorCategories.TextEditor.FontCharSet; } }
		/// <summary>
		/// Get the editor font.
		/// </summary>
		public Font Font {
			// Built lazily and cached until a font change or ReloadEditorFont sets the field back
			// to null.
			get {
				if (_Font == null)
					CalculateFont();
				return _Font;
			}
		}
		/// <summary>
		/// Get the environment's font category.
		/// </summary>
		public FontAndColorCategory EnvironmentFontCategory {
            get
            {
                // The Dialogs and Tool Windows category is invalidated on every read, so callers
                // always get freshly loaded values; the result may be null.
                FontAndColorCategory environmentFont = GetFontAndColorCategory("Dialogs and Tool Windows");
                if (environmentFont != null)
                    environmentFont.Invalidate();
                return environmentFont;
			}
		}
		/// <summary>
		/// Get a value indicating the HFONT for the regular view of the Text Editor.
		/// </summary>
		public IntPtr RegularFontHandle {
			// A zero handle triggers a fresh query of the editor preferences; if that fails too,
			// zero is returned and the query is repeated next time.
			get {
				if (_RegularViewFont == IntPtr.Zero) {
					FONTCOLORPREFERENCES fontColorPreferences = GetFontColorPreferences();
					SetRegularViewFont(fontColorPreferences.hRegularViewFont);
				}
				return _RegularViewFont;
			}
		}
		/// <summary>
		/// Get a value indicating the HFONT for the bold view of the Text Editor.
		/// </summary>
		public IntPtr BoldFontHandle {
			get {
				if (_BoldViewFont == IntPtr.Zero) {
					FONTCOLORPREFERENCES fontColorPreferences = GetFontColorPreferences();
					SetBoldViewFont(fontColorPreferences.hBoldViewFont);
				}
				return _BoldViewFont;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the selection margin is visible in the code editor.
		/// </summary>
		public bool SelectionMarginVisible {
			get {
				VIEWPREFERENCES vp = GetViewPreferences();
				return Unmanaged.UInt32ToBool(vp.fSelectionMargin);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the indicator margin is visible in the code editor.
		/// </summary>
		public bool IndicatorMarginVisible {
			get {
				VIEWPREFERENCES viewPreferences = GetViewPreferences();
				return Unmanaged.UInt32ToBool(viewPreferences.fWidgetMargin);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the code editor undoes caret movements when undoing actions.
		/// </summary>
		public bool UndoCaretMovements {
			get {
				VIEWPREFERENCES viewPreferences = GetViewPreferences();
				return Unmanaged.UInt32ToBool(viewPreferences.fUndoCaretMovements);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the code editor is in overtype mode.
		/// </summary>
		public bool OverType {
			get {
				VIEWPREFERENCES viewPreferences = GetViewPreferences();
				return Unmanaged.UInt32ToBool(viewPreferences.fOvertype);
			}
		}

		/// <summary>
		/// Gets the tab size for the language specified by <paramref name="languageServiceId"/>.
		/// </summary>
		public int GetTabSize(Guid languageServiceId) {
			return GetLanguageSettings(languageServiceId).TabSize;
		}

		/// <summary>
		/// Gets whether virtual whitespace is enabled for the language specified by <paramref name="languageServiceId"/>.
		/// </summary>
		public bool GetVirtualSize(Guid languageServiceId) {
			return GetLanguageSettings(languageServiceId).VirtualSpace;
		}

		/// <summary>
		/// Gets whether word wrap is enabled for the language specified by <paramref name="languageServiceId"/>.
		/// </summary>
		public bool GetWordWrap(Guid languageServiceId) {
			return GetLanguageSettings(languageServiceId).WordWrap;
		}

		/// <summary>
		/// Gets the at startup value.
		/// </summary>
		public AtStartUp GetAtStartUpValue() {
			// Before VS2005 the OnStartUp setting sits in the General page; from VS2005 on it
			// moves to Startup.
			const string cStrEnvPropertyGroupName = "Environment";
			string lEnvPropertyCategoryName;
			if (VersionAtLeast(VisualStudioVersion.VS2005))
				lEnvPropertyCategoryName = "Startup";
			else
				lEnvPropertyCategoryName = "General";
			const string lEnvPropertyPageName = "OnStartUp";


			object lOnStartUpValue = GetVSPropertyValue(cStrEnvPropertyGroupName, lEnvPropertyCategoryName, lEnvPropertyPageName);

			if (lOnStartUpValue != null && (lOnStartUpValue is int)) {
				switch ((int)lOnStartUpValue) {
					// Value 0 means the home page from VS2005 on and the start page before it; 5
					// means the start page only from VS2005 on. Any other value, or a non-int
					// value, is logged and reported as Unknown.
					case 0: return VersionAtLeast(VisualStudioVersion.VS2005) ? AtStartUp.OpenHomePage : AtStartUp.ShowStartPage;
					case 1: return AtStartUp.LoadLastSolution;
					case 2: return AtStartUp.ShowOpenProjectDialog;
					case 3: return AtStartUp.ShowNewProjectDialog;
					case 4: return AtStartUp.EmptyEnvironment;
					case 5:
						if (VersionAtLeast(VisualStudioVersion.VS2005))
							return AtStartUp.ShowStartPage;
						break;
				}
			}

			Log.SendErrorWithStackTrace("OnStartUp property has invalid value: {0}", lOnStartUpValue != null ? lOnStartUpValue : "<NULL>");
			return AtStartUp.Unknown;
		}

		/// <summary>
		/// Sets the at startup value.
		/// </summary>
		public void SetAtStartUpValue(AtStartUp value) {
			// -1 marks "no mapping"; OpenHomePage before VS2005 and any unlisted enum value leave
			// it at -1 and nothing is written.
			int newValue = -1;
			switch (value) {
				case AtStartUp.ShowStartPage:
					// Mirrors GetAtStartUpValue: the start page is 5 from VS2005 on and 0 before
					// it.
					newValue = VersionAtLeast(VisualStudioVersion.VS2005) ? 5 : 0;
					break;
				case AtStartUp.LoadLastSolution:
					newValue = 1;
					break;
				case AtStartUp.ShowOpenProjectDialog:
					newValue = 2;
					break;
				case AtStartUp.ShowNewProjectDialog:
					newValue = 3;
					break;
				case AtStartUp.EmptyEnvironment:
					newValue = 4;
					break;
				case AtStartUp.OpenHomePage:
					if (VersionAtLeast(VisualStudioVersion.VS2005))
						newValue = 0;
					break;
			}

			if (newValue < 0) {
				Log.SendErrorWithStackTrace("SetAtStartUpValue() called with invalid value: '{0}'", value);
				return;
			}

			const string cStrEnvPropertyGroupName = "Environment";
			string lEnvPropertyCategoryName = VersionAtLeast(VisualStudioVersion.VS2005) ? "Startup" : "General";
			const string lEnvPropertyPageName = "OnStartUp";

			SetVSPropertyValue(cStrEnvPropertyGroupName, lEnvPropertyCategoryName, lEnvPropertyPageName, newValue);
		}

		/// <summary>
		/// Gets the language settings object for the language specified by <paramref name="languageServiceId"/>.
		/// </summary>
		internal LanguageSettings GetLanguageSettings(Guid languageServiceId) {
			LANGPREFERENCES2 languagePreference = GetLangPreferences(languageServiceId);
			return new LanguageSettings(languagePreference);
		}

		/// <summary>
		/// Gets the language settings object for the language specified by <paramref name="languageName"/>.
		/// </summary>
		public LanguageSettings GetLanguageSettings(string languageName) {
			// Returns null for a language with no registered service id instead of querying with
			// an empty GUID.
			Guid languageServiceId = CodeRush.Language.GetLanguageServiceId(languageName);
			if (languageServiceId == Guid.Empty)
				return null;
			LANGPREFERENCES2 languagePreference = GetLangPreferences(languageServiceId);
			return new LanguageSettings(languagePreference);
		}

		/// <summary>
		/// Determines if the Visual Basic language package is installed.
		/// </summary>
		private bool IsVBInstalled() {
			// The result is cached after the first successful check; an exception leaves the state
			// undetermined so the check runs again next time.
			if (_VBInstallationState == VBInstallationState.Undetermined) {
				try {
					Interop.EnvDTE.DTE ide = (Interop.EnvDTE.DTE)CodeRush.ApplicationObject;
					Interop.EnvDTE.Events events;
					int hr = ide.Events(out events);
					if (HResult.Failed(hr)) {
						_VBInstallationState = VBInstallationState.NotInstalled;
						return false;
					}

					object obj;
					// The VB project-items events object exists only when the VB package is
					// present, so failing to get it means VB is not installed.
					hr = events.GetObject("VBProjectItemsEvents", out obj);
					if (HResult.Failed(hr)) {
						_VBInstallationState = VBInstallationState.NotInstalled;
						return false;
					}

					_VBInstallationState = VBInstallationState.Installed;
					return true;
				}
				catch (Exception ex) {
					Log.SendException("Exception occurred while determining if VB is installed or not.", ex);
					return false;
				}
			}

			return _VBInstallationState == VBInstallationState.Installed;
		}

		/// <summary>
		/// Gets the Visual Studio Version
		/// </summary>
		/// <returns>Visual Studio Version</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		DevExpress.ZenmeRix.Common.VisualStudioVersion IVSSettingsService.GetVersion() {
			return VisualStudioManager.Version;
		}

		/// <summary>
		/// Gets the Visual Basic text editor properties.
		/// </summary>
		/// <param name="propName">The name of the prop to get.</param>
		/// <returns>Property value.</returns>
		public Property GetVBProperty(string propName) {
			// Returns null until a VB project context has been active at least once and VB is
			// installed, so the PrettyListing methods below do nothing outside VB use.
			if (CodeRush.ApplicationObject == null) return null; // Not installed in VS IDE
			if (!_VBProjectContextWasActivated) return null; // VB project context not active yet
			if (!IsVBInstalled()) return null;

			Properties lProperties = null;
			try {
                lProperties = CodeRush.ApplicationObject.get_Properties("TextEditor", "Basic-Specific");
			}
			catch (Exception ex) {
				Log.SendException("Exception thrown while trying to access ApplicationObject.get_Properties from GetVBProperty.", ex);
			}
			if (lProperties == null) return null; // Property not found

			Property lProperty = null;
			try {
				lProperty = lProperties.Item(propName);
			}
			catch (Exception ex) {
				Log.SendException(string.Format("Exception thrown while trying to access lProperties.Item(\"{0}\") from GetVBProperty.", propName), ex);
				lProperty = null; // Property not found
			}
			return lProperty;
		}
		/// <summary>
		/// Forces VB Pretty Listing to be OFF. This call must be protected by 
		/// a subsequent call to RestoreVBPrettyListing().
		/// </summary>
		public void SuppressVBPrettyListing() {
			Property lProperty = GetVBProperty("PrettyListing");
			if (lProperty == null) return; // Property not found

			_VBPrettyListingSetting.Push(lProperty.Value);
			lProperty.Value = false;
		}
		/// <summary>
		/// Forces VB Pretty Listing to be ON. This call must be protected by 
		/// a subsequent call to RestoreVBPrettyListing().
		/// </summary>
		public void EngageVBPrettyListing() {
			Property lProperty = GetVBProperty("PrettyListing");
			if (lProperty == null) return; // Property not found

			_VBPrettyListingSetting.Push(lProperty.Value);
			lProperty.Value = true;

		}
		/// <summary>
		/// Restores the VB Pretty Listing to the value that was in use prior to the 
		/// last call to SuppressVBPrettyListing() or EngageVBPrettyListing().
		/// </summary>
		public void RestoreVBPrettyListing() {
			// A restore without a matching push does nothing. If the property cannot be found now,
			// the saved value is left on the stack.
			if (_VBPrettyListingSetting.Count < 1) return;

			Property lProperty = GetVBProperty("PrettyListing");
			if (lProperty == null) return; // Property not found


			object result = _VBPrettyListingSetting.Pop();
			// Only bool values are written back; anything else is popped and discarded.
			if (!(result is bool)) return; // impossible case: stack held bad value

			lProperty.Value = (bool)result;
		}
		/// <summary>
		/// Gets the FontAndColorCategory object for the specified category.
		/// </summary>
		/// <param name="name">The name of the category. This is not to be taken as, necessarily, the same name as displayed in Tools.Options.FontsAndColors.displayedCategories dialog.</param>
		/// <returns>FontAndColorCategory object.</returns>
		public FontAndColorCategory GetFontAndColorCategory(string name) {
			if ((name == null) || (name.Length == 0))
				return null;
			if (!FontAndColorCategories.Contains(name))
				return null;
			return FontAndColorCategories[name];
		}
		/// <summary>
		/// Gets the FontAndColorSettings object for the specified setting in the Text Editor category.
		/// </summary>
		/// <param name="name">The name of the setting.</param>
		/// <returns>FontAndColorSetting object.</returns>
		public FontAndColorSetting GetFontAndColorSetting(string name) {
			return FontAndColorCategories.TextEditor[name];
		}
		/// <summary>
		/// Gets the FontAndColorSettings object for the specified setting in the specified category.
		/// </summary>
		/// <param name="category">The name of the category.</param>
		/// <param name="name">The name of the setting.</param>
		/// <returns>FontAndColorSetting object.</returns>
		public FontAndColorSetting GetFontAndColorSetting(string category, string name) {
			// Unlike the one-argument overload, this one throws on null or empty input but returns
			// null for an unknown category.
			if (category == null)
				throw new ArgumentNullException("category");
			if (name == null)
				throw new ArgumentNullException("name");
			if (category.Length == 0)
				throw new ArgumentException("Category name cannot be an empty string.", "category");
			if (name.Length == 0)
				throw new ArgumentException("Name cannot be an empty string.", "name");
			FontAndColorCategory fontAndColorCategory = FontAndColorCategories[category];
			if (fontAndColorCategory == null)
				return null;
			return fontAndColorCategory[name];
		}
		/// <summary>
		/// Gets the tab settings for the specified source code language.
		/// </summary>
		public ITabSettings GetTabSettings(ParserLanguageID language) {
			TextEditorLanguageSettings langSettings = null;
			switch (language) {
				case ParserLanguageID.CSharp: langSettings = TextEditor.CSharp; break;
				case ParserLanguageID.VisualBasic: langSettings = TextEditor.Basic; break;
				case ParserLanguageID.C_Cpp: langSettings = TextEditor.CPlusPlus; break;
			}
			// Languages other than C#, VB and C++ get DefaultTabSettings. The first TabSettings
			// argument is the inverse of InsertTabs.
			if (langSettings == null)
				return new DefaultTabSettings();
			return new TabSettings(!langSettings.InsertTabs, (int)langSettings.TabSize);
		}
		/// <returns>XML Tag name.</returns>
		public string GetXMLTagName() {
			return XMLTag.Name;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetDefaultTimer(ITimer timer) {
			_Timer = timer;
		}

		/// <summary>
		/// When a default timer has been set through SetDefaultTimer, it creates the timers;
		/// otherwise a Windows Forms timer is used.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ITimer CreateTimer(int interval) {

			if (_Timer == null)
				return new WinFormTimer(interval);
			return _Timer.CreateTimer(interval); 
		}
		/// <summary>
		/// Gets the Plain Text font settings.
		/// </summary>
		public FontAndColorSetting PlainText {
			get { return FontAndColorCategories.TextEditor["Plain Text"]; }
		}
		/// <summary>
		/// Gets the Selected Text font settings.
		/// </summary>
		public FontAndColorSetting SelectedText {
			get { return FontAndColorCategories.TextEditor["Selected Text"]; }
		}
		/// <summary>
		/// Gets the Inactive Selected Text font settings.
		/// </summary>
		public FontAndColorSetting InactiveSelectedText {
			get { return FontAndColorCategories.TextEditor["Inactive Selected Text"]; }
		}
		/// <summary>
		/// Gets the Indicator Margin font settings.
		/// </summary>
		public FontAndColorSetting IndicatorMargin {
			get { return FontAndColorCategories.TextEditor["Indicator Margin"]; }
		}
		/// <summary>
		/// Gets the Line Numbers font settings.
		/// </summary>
		public FontAndColorSetting LineNumbers {
			get { return FontAndColorCategories.TextEditor["Line Numbers"]; }
		}
		/// <summary>
		/// Gets the Visible White Space font settings.
		/// </summary>
		public FontAndColorSetting VisibleWhiteSpace {
			get { return FontAndColorCategories.TextEditor["Visible White Space"]; }
		}
		/// <summary>
		/// Gets the Brace Matching font settings.
		/// </summary>
		public FontAndColorSetting BraceMatching {
			get { return FontAndColorCategories.TextEditor["Brace Matching"]; }
		}
		/// <summary>
		/// Gets the Bookmark font settings.
		/// </summary>
		public FontAndColorSetting Bookmark {
			get { return FontAndColorCategories.TextEditor["Bookmark"]; }
		}
		/// <summary>
		/// Gets the Breakpoint Disabled font settings.
		/// </summary>
		public FontAndColorSetting BreakpointDisabled {
			get { return FontAndColorCategories.TextEditor["Breakpoint Disabled"]; }
		}
		/// <summary>
		/// Gets the Breakpoint Enabled font settings.
		/// </summary>
		public FontAndColorSetting BreakpointEnabled {
			get { return FontAndColorCategories.TextEditor["Breakpoint Enabled"]; }
		}
		/// <summary>
		/// Gets the Breakpoint Error font settings.
		/// </summary>
		public FontAndColorSetting BreakpointError {
			get { return FontAndColorCategories.TextEditor["Breakpoint Error"]; }
		}
		/// <summary>
		/// Gets the Breakpoint Warning font settings.
		/// </summary>
		public FontAndColorSetting BreakpointWarning {
			get { return FontAndColorCategories.TextEditor["Breakpoint Warning"]; }
		}
		/// <summary>
		/// Gets the Call Return font settings.
		/// </summary>
		public FontAndColorSetting CallReturn {
			get { return FontAndColorCategories.TextEditor["Call Return"]; }
		}
		/// <summary>
		/// Gets the Collapsible Text font settings.
		/// </summary>
		public FontAndColorSetting CollapsibleText {
			get { return FontAndColorCategories.TextEditor["Collapsible Text"]; }
		}
		/// <summary>
		/// Gets the Comment font settings.
		/// </summary>
		public FontAndColorSetting Comment {
			get { return FontAndColorCategories.TextEditor["Comment"]; }
		}
		/// <summary>
		/// Gets the Compiler Error font settings.
		/// </summary>
		public FontAndColorSetting CompilerError {
			get { return FontAndColorCategories.TextEditor["Compiler Error"]; }
		}
		/// <summary>
		/// Gets the CSS Property Name font settings.
		/// </summary>
		public FontAndColorSetting CSSPropertyName {
			get { return FontAndColorCategories.TextEditor["CSS Property Name"]; }
		}
		/// <summary>
		/// Gets the CSS Property Value font settings.
		/// </summary>
		public FontAndColorSetting CSSPropertyValue {
			get { return FontAndColorCategories.TextEditor["CSS Property Value"]; }
		}
		/// <summary>
		/// Gets the CSS Selector font settings.
		/// </summary>
		public FontAndColorSetting CSSSelector {
			get { return FontAndColorCategories.TextEditor["CSS Selector"]; }
		}
		/// <summary>
		/// Gets the CSS String Value font settings.
		/// </summary>
		public FontAndColorSetting CSSStringValue {
			get { return FontAndColorCategories.TextEditor["CSS String Value"]; }
		}

		/// <summary>
		/// Gets the CSS Comment font settings.
		/// </summary>
		public FontAndColorSetting CSSComment {
			get { return FontAndColorCategories.TextEditor["CSS Comment"]; }
		}

		/// <summary>
		/// Gets the CSS Keyword font settings.
		/// </summary>
		public FontAndColorSetting CSSKeyword {
			get { return FontAndColorCategories.TextEditor["CSS Keyword"]; }
		}

		/// <summary>
		/// Gets the Current List Location font settings.
		/// </summary>
		public FontAndColorSetting CurrentListLocation {
			get { return FontAndColorCategories.TextEditor["Current list location"]; }
		}
		/// <summary>
		/// Gets the Current Statement font settings.
		/// </summary>
		public FontAndColorSetting CurrentStatement {
			get { return FontAndColorCategories.TextEditor["Current Statement"]; }
		}
		/// <summary>
		/// Gets the Debugger Data Changed font settings.
		/// </summary>
		public FontAndColorSetting DebuggerDataChanged {
			get { return FontAndColorCategories.TextEditor["Debugger Data Changed"]; }
		}
		/// <summary>
		/// Gets the Disassembly File Name font settings.
		/// </summary>
		public FontAndColorSetting DisassemblyFileName {
			get { return FontAndColorCategories.TextEditor["Disassembly File Name"]; }
		}
		/// <summary>
		/// Gets the Disassembly Source font settings.
		/// </summary>
		public FontAndColorSetting DisassemblySource {
			get { return FontAndColorCategories.TextEditor["Disassembly Source"]; }
		}
		/// <summary>
		/// Gets the Disassembly Symbol font settings.
		/// </summary>
		public FontAndColorSetting DisassemblySymbol {
			get { return FontAndColorCategories.TextEditor["Disassembly Symbol"]; }
		}
		/// <summary>
		/// Gets the Disassembly Text font settings.
		/// </summary>
		public FontAndColorSetting DisassemblyText {
			get { return FontAndColorCategories.TextEditor["Disassembly Text"]; }
		}
		/// <summary>
		/// Gets the Excluded Code font settings.
		/// </summary>
		public FontAndColorSetting ExcludedCode {
			get { return FontAndColorCategories.TextEditor["Excluded Code"]; }
		}
		/// <summary>
		/// Gets the Function Block Start font settings.
		/// </summary>
		public FontAndColorSetting FunctionBlockStart {
			get { return FontAndColorCategories.TextEditor["Function Block Start"]; }
		}
		/// <summary>
		/// Gets the HTML Attribute (HTML Attribute Name in VS2003) font settings.
		/// </summary>
		public FontAndColorSetting HTMLAttributeName {
			get {
				// Before VS2005 the category was named "HTML Attribute Name".
				string category = "HTML Attribute";
				if (VersionLessThan(VisualStudioVersion.VS2005))
					category = "HTML Attribute Name";
				return FontAndColorCategories.TextEditor[category];
			}
		}
		/// <summary>
		/// Gets the HTML Attribute Value font settings.
		/// </summary>
		public FontAndColorSetting HTMLAttributeValue {
			get { return FontAndColorCategories.TextEditor["HTML Attribute Value"]; }
		}
		/// <summary>
		/// Gets the HTML Comment font settings.
		/// </summary>
		public FontAndColorSetting HTMLComment {
			get { return FontAndColorCategories.TextEditor["HTML Comment"]; }
		}
		/// <summary>
		/// Gets the HTML Element Name font settings.
		/// </summary>
		public FontAndColorSetting HTMLElementName {
			get { return FontAndColorCategories.TextEditor["HTML Element Name"]; }
		}
		/// <summary>
		/// Gets the HTML Entity font settings.
		/// </summary>
		public FontAndColorSetting HTMLEntity {
			get { return FontAndColorCategories.TextEditor["HTML Entity"]; }
		}
		/// <summary>
		/// Gets the HTML Operator font settings.
		/// </summary>
		public FontAndColorSetting HTMLOperator {
			get { return FontAndColorCategories.TextEditor["HTML Operator"]; }
		}
		/// <summary>
		/// Gets the HTML Server-Side Script font settings.
		/// </summary>
		public FontAndColorSetting HTMLServerSideScript {
			get { return FontAndColorCategories.TextEditor["HTML Server-Side Script"]; }
		}
		/// <summary>
		/// Gets the HTML String font settings.
		/// </summary>
		public FontAndColorSetting HTMLString {
			get { return FontAndColorCategories.TextEditor["HTML String"]; }
		}
		/// <summary>
		/// Gets the HTML Tag Delimiter font settings.
		/// </summary>
		public FontAndColorSetting HTMLTagDelimiter {
			get { return FontAndColorCategories.TextEditor["HTML Tag Delimiter"]; }
		}
		/// <summary>
		/// Gets the HTML Tag Text font settings.
		/// </summary>
		public FontAndColorSetting HTMLTagText {
			get { return FontAndColorCategories.TextEditor["HTML Tag Text"]; }
		}
		/// <summary>
		/// Gets the Identifier font settings.
		/// </summary>
		public FontAndColorSetting Identifier {
			get { return FontAndColorCategories.TextEditor["Identifier"]; }
		}
		/// <summary>
		/// Gets the Keyword font settings.
		/// </summary>
		public FontAndColorSetting Keyword {
			get { return FontAndColorCategories.TextEditor["Keyword"]; }
		}
		/// <summary>
		/// Gets the Memory Address font settings.
		/// </summary>
		public FontAndColorSetting MemoryAddress {
			get { return FontAndColorCategories.TextEditor["Memory Address"]; }
		}
		/// <summary>
		/// Gets the Memory Changed font settings.
		/// </summary>
		public FontAndColorSetting MemoryChanged {
			get { return FontAndColorCategories.TextEditor["Memory Changed"]; }
		}
		/// <summary>
		/// Gets the Memory Data font settings.
		/// </summary>
		public FontAndColorSetting MemoryData {
			get { return FontAndColorCategories.TextEditor["Memory Data"]; }
		}
		/// <summary>
		/// Gets the Memory Unreadable font settings.
		/// </summary>
		public FontAndColorSetting MemoryUnreadable {
			get { return FontAndColorCategories.TextEditor["Memory Unreadable"]; }
		}
		/// <summary>
		/// Gets the Number font settings.
		/// </summary>
		public FontAndColorSetting Number {
			get { return FontAndColorCategories.TextEditor["Number"]; }
		}
		/// <summary>
		/// Gets the Operator font settings.
		/// </summary>
		public FontAndColorSetting Operator {
			get { return FontAndColorCategories.TextEditor["Operator"]; }
		}
		/// <summary>
		/// Gets the Other Error font settings.
		/// </summary>
		public FontAndColorSetting OtherError {
			get { return FontAndColorCategories.TextEditor["Other Error"]; }
		}
		/// <summary>
		/// Gets the Preprocessor Keyword font settings.
		/// </summary>
		public FontAndColorSetting PreprocessorKeyword {
			get { return FontAndColorCategories.TextEditor["Preprocessor Keyword"]; }
		}
		/// <summary>
		/// Gets the Read-Only Region font settings.
		/// </summary>
		public FontAndColorSetting ReadOnlyRegion {
			get { return FontAndColorCategories.TextEditor["Read-Only Region"]; }
		}
		/// <summary>
		/// Gets the Register Data font settings.
		/// </summary>
		public FontAndColorSetting RegisterData {
			get { return FontAndColorCategories.TextEditor["Register Data"]; }
		}
		/// <summary>
		/// Gets the Register NAT font settings.
		/// </summary>
		public FontAndColorSetting RegisterNAT {
			get { return FontAndColorCategories.TextEditor["Register NAT"]; }
		}
		/// <summary>
		/// Gets the Shortcut font settings.
		/// </summary>
		public FontAndColorSetting Shortcut {
			get { return FontAndColorCategories.TextEditor["Shortcut"]; }
		}
		/// <summary>
		/// Gets the Smart Editor Error font settings.
		/// </summary>
		public FontAndColorSetting SmartEditorError {
			get { return FontAndColorCategories.TextEditor["Smart Editor Error"]; }
		}
		/// <summary>
		/// Gets the Stale Code font settings.
		/// </summary>
		public FontAndColorSetting StaleCode {
			get { return FontAndColorCategories.TextEditor["Stale Code"]; }
		}
		/// <summary>
		/// Gets the String font settings.
		/// </summary>
		public FontAndColorSetting String {
			get { return FontAndColorCategories.TextEditor["String"]; }
		}
		/// <summary>
		/// Gets the User Keyword font settings.
		/// </summary>
		public FontAndColorSetting UserKeyword {
			get { return FontAndColorCategories.TextEditor["Use Keyword"]; }
		}
		/// <summary>
		/// Gets the User Types font settings.
		/// </summary>
		public FontAndColorSetting UserTypes {
			get { return FontAndColorCategories.TextEditor["User Types"]; }
		}
		/// <summary>
		/// Gets the User Types(Delegates) font settings.
		/// </summary>
		public FontAndColorSetting UserTypesDelegates {
			get { return FontAndColorCategories.TextEditor["User Types (Delegates)"]; }
		}
		/// <summary>
		/// Gets the User Types(Enums) font settings.
		/// </summary>
		public FontAndColorSetting UserTypesEnums {
			get { return FontAndColorCategories.TextEditor["User Types (Enums)"]; }
		}
		/// <summary>
		/// Gets the User Types(Interfaces) font settings.
		/// </summary>
		public FontAndColorSetting UserTypesInterfaces {
			get { return FontAndColorCategories.TextEditor["User Types (Interfaces)"]; }
		}
		/// <summary>
		/// Gets the User Types(Value Types) font settings.
		/// </summary>
		public FontAndColorSetting UserTypesValueTypes {
			get { return FontAndColorCategories.TextEditor["User Types (Value types)"]; }
		}
		/// <summary>
		/// Gets the Wizard Code font settings.
		/// </summary>
		public FontAndColorSetting WizardCode {
			get { return FontAndColorCategories.TextEditor["Wizard Code"]; }
		}
		/// <summary>
		/// Gets the XML Doc Comment font settings.
		/// </summary>
		public FontAndColorSetting XMLDocComment {
			get { return FontAndColorCategories.TextEditor["XML Doc Comment"]; }
		}
		/// <summary>
		/// Gets the XML Tag font settings.
		/// </summary>
		public FontAndColorSetting XMLTag {
			get {
				// From VS2005 on the tag colour lives under "XML Doc Tag"; GetXMLTagName returns
				// whichever name applies.
				string category = "XML Tag";
				if (VersionAtLeast(VisualStudioVersion.VS2005))
					category = "XML Doc Tag";
				return FontAndColorCategories.TextEditor[category];
			}
		}

		bool IVSSettingsService.VersionAtLeast(DevExpress.ZenmeRix.Common.VisualStudioVersion version) {
			return VersionAtLeast((VisualStudioVersion)version);
		}

		bool IVSSettingsService.VersionAtMost(DevExpress.ZenmeRix.Common.VisualStudioVersion version) {
			return VersionAtMost((VisualStudioVersion)version);
		}

		bool IVSSettingsService.VersionLessThan(DevExpress.ZenmeRix.Common.VisualStudioVersion version) {
			return VersionLessThan((VisualStudioVersion)version);
		}

		bool IVSSettingsService.VersionGreaterThan(DevExpress.ZenmeRix.Common.VisualStudioVersion version) {
			return VersionGreaterThan((VisualStudioVersion)version);
		}

		#region IVSSettingsService Members

		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler VSThemeChanged;

		#endregion


		/// <summary>
		/// Connects to the text manager's connection point; Dispose unadvises it so no more
		/// preference callbacks reach the service.
		/// </summary>
		private class TextManagerEventSink : DisposableObject, IVsTextManagerEvents2 {
			private VSSettingsServices m_Service;
			private IComConnectionPoint m_TextManagerEventsConnection;

			public TextManagerEventSink(VSSettingsServices service) {
				if (service == null)
					throw new ArgumentNullException("service");
				m_Service = service;

				m_TextManagerEventsConnection = ComUtilities.GetConnectionPoint<IVsTextManagerEvents2>(VisualStudioServices.VsTextManager2);
				if (m_TextManagerEventsConnection != null)
					m_TextManagerEventsConnection.Advise(this);
			}

			protected override void Dispose(bool disposing) {
				if (disposing && (m_TextManagerEventsConnection != null)) {
					m_TextManagerEventsConnection.Unadvise();
					m_TextManagerEventsConnection = null;
				}
			}

			#region IVsTextManagerEvents2 Members

			int IVsTextManagerEvents2.OnRegisterMarkerType(int iMarkerType) {
				return VSConstants.S_OK;
			}

			int IVsTextManagerEvents2.OnRegisterView(IVsTextView pView) {
				return VSConstants.S_OK;
			}

			int IVsTextManagerEvents2.OnReplaceAllInFilesBegin() {
				return VSConstants.S_OK;
			}

			int IVsTextManagerEvents2.OnReplaceAllInFilesEnd() {
				return VSConstants.S_OK;
			}

			int IVsTextManagerEvents2.OnUnregisterView(IVsTextView pView) {
				return VSConstants.S_OK;
			}

			/// <summary>
			/// Only the first element of the language and colour arrays is used; view and frame
			/// preferences are ignored.
			/// </summary>
			int IVsTextManagerEvents2.OnUserPreferencesChanged2(VIEWPREFERENCES2[] pViewPrefs, FRAMEPREFERENCES2[] pFramePrefs, LANGPREFERENCES2[] pLangPrefs, FONTCOLORPREFERENCES2[] pColorPrefs) {
				if ((pLangPrefs != null) && (pLangPrefs.Length > 0))
					m_Service.HandleLangPrefChange(pLangPrefs[0]);
				if ((pColorPrefs != null) && (pColorPrefs.Length > 0))
					m_Service.HandleFontColorPrefChange(pColorPrefs[0]);
				return VSConstants.S_OK;
			}

			#endregion
		}

		private partial class VsThemeHelper {

			public VsThemeHelper() {
			}

			/// <summary>
			/// Reads CurrentTheme.Name by reflection and returns null if the service, either
			/// property or the value is missing.
			/// </summary>
			public string GetCurrentThemeName(IServiceProvider serviceProvider) {
				// Use reflection to get the current theme name
				// More info http://msdn.microsoft.com/en-us/library/assemblies.colors.currenttheme(v=vs.90).aspx
				object svsColorThemeService = serviceProvider.GetService(typeof(SVsColorThemeService));
				if (svsColorThemeService == null) {
					return null;
				}
				Type type = svsColorThemeService.GetType();
				var propertyInfo = type.GetProperty("CurrentTheme");
				if (propertyInfo == null) {
					return null;
				}
				object currentTheme = propertyInfo.GetValue(svsColorThemeService, null);
				if (currentTheme == null) {
					return null;
				}
				var currentThemeType = currentTheme.GetType();
				propertyInfo = currentThemeType.GetProperty("Name");
				if (propertyInfo == null) {
					return null;
				}
				return propertyInfo.GetValue(currentTheme, null) as string;
			}
		}

		private enum VBInstallationState {
			Undetermined,
			Installed,
			NotInstalled
		}
	}
}
