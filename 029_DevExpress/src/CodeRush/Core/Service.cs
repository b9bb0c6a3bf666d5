/*
 * Defines a base type for services and a registry that keeps them both in insertion order and by
 * unique name, then drives their lifecycle callbacks. Service exposes IService through explicit
 * members that forward to protected internal virtuals, so subclasses override the protected ones.
 * ServiceManager.Add and Remove keep an ordered list and a name-keyed hashtable in step.
 * InitializeAll and LoaderEngineRegistered walk the list front to back, FinalizeAll walks it back
 * to front, and each walk logs and skips a service whose Name or callback throws, so one failure
 * does not stop the rest. ServiceNames holds a set of string constants.
 */
using System;

namespace DevExpress.CodeRush.Core {
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  /// <summary>
	/// Provides base interface implementation for CodeRush manager classes.
	/// Manager classes are those that manage a set of features, or a conceptual service.
	/// </summary>
  public abstract class Service : DevExpress.CodeRush.Common.IService
	{
		/// <summary>
		/// The three callbacks default to doing nothing, so a subclass overrides only the ones it
		/// needs; Name alone must be supplied.
		/// </summary>
		protected internal virtual void InitializeService(DevExpress.CodeRush.Core.InitializeCause cause) { }
		protected internal virtual void FinalizeService(DevExpress.CodeRush.Core.FinalizeCause cause) { }
		protected internal virtual void LoaderEngineRegistered() { }
    protected internal abstract string Name { get; }

    /// <summary>
    /// These explicit members are what ServiceManager reaches through IService; each forwards to
    /// the matching protected member, so overriding that member changes what the manager sees.
    /// </summary>
    void DevExpress.CodeRush.Common.IService.InitializeService(DevExpress.CodeRush.Core.InitializeCause cause) { InitializeService(cause); }
    void DevExpress.CodeRush.Common.IService.FinalizeService(DevExpress.CodeRush.Core.FinalizeCause cause) { FinalizeService(cause); }
    void DevExpress.CodeRush.Common.IService.LoaderEngineRegistered() { LoaderEngineRegistered(); }
    string DevExpress.CodeRush.Common.IService.Name { get { return Name; } }
	}// Service

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  /// <summary>
	/// Tracks CodeRush service and handles the callback methods exposed in the Service base class.
	/// </summary>
  public class ServiceManager
	{
    /// <summary>
    /// Created on first use by the property below; holds services in the order Add received them,
    /// and that order sets the order of the lifecycle walks.
    /// </summary>
    private System.Collections.ArrayList _ServicesByIndex;
    private System.Collections.ArrayList ServicesByIndex
    {
      get
      {
        if (_ServicesByIndex == null)
        {
          _ServicesByIndex = new System.Collections.ArrayList();
        }
        return _ServicesByIndex;
      }
    }

    /// <summary>
    /// Maps each service's Name, read at Add time, to the service; it is what enforces one service
    /// per name.
    /// </summary>
    private System.Collections.Hashtable _ServicesByName;
    private System.Collections.Hashtable ServicesByName
    {
      get
      {
        if (_ServicesByName == null)
        {
          _ServicesByName = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
        }
        return _ServicesByName;
      }
    }

    /// <summary>
    /// Rejects null and a second service whose name is already present: adding A named "Caret" and
    /// then B named "Caret" throws ArgumentException and leaves both collections unchanged. The
    /// name check runs before either insert, so a duplicate never leaves the list and hashtable out
    /// of step.
    /// </summary>
    public void Add(DevExpress.CodeRush.Common.IService value)
    {
      if (value == null)
        throw new System.ArgumentNullException("value");

      if (ServicesByName.ContainsKey(value.Name))
        throw new System.ArgumentException(string.Format("There is already a service with the name, \"{0}\"", value.Name), "value");

      ServicesByIndex.Add(value);
      ServicesByName.Add(value.Name, value);
    }

    /// <summary>
    /// The name must be registered. The list entry is then removed by object equality, first match
    /// only, and the hashtable entry by the name the service reports now, so a Name that changed
    /// after Add is looked up under its new value.
    /// </summary>
    public void Remove(DevExpress.CodeRush.Common.IService value)
    {
      if (value == null)
        throw new System.ArgumentNullException("value");

      if (!ServicesByName.ContainsKey(value.Name))
        throw new System.ArgumentException(string.Format("There is no service with the name, \"{0}\"", value.Name), "value");

      ServicesByIndex.Remove(value);
      ServicesByName.Remove(value.Name);
    }

    public void InitializeAll(DevExpress.CodeRush.Core.InitializeCause cause)
		{
      // Count is read once, so services added by an InitializeService call during this walk are
      // not visited in this pass.
      int svcCount = Count;
      if (svcCount == 0)
        return;
      DevExpress.CodeRush.Diagnostics.Core.Log.Send("Initializing services...");

      for (int index = 0; index < svcCount; index++)
      {
        DevExpress.CodeRush.Common.IService service = this[index];
        if (service == null)
        {
          DevExpress.CodeRush.Diagnostics.Core.Log.SendWarningWithStackTrace("Null service encountered at index {0}.", index);
          continue;
        }

        // Name is read inside its own try because it calls into the service; if it throws, the
        // service is logged and skipped without being initialized.
        string svcName;
        try
        {
          svcName = service.Name;
        }
        catch (Exception svcNamEx)
        {
          DevExpress.CodeRush.Diagnostics.Core.Log.SendException(string.Format("An exception occurred while attempting to call IService.Name for the service at index {0}.", index), svcNamEx);
          continue;
        }

        DevExpress.CodeRush.Diagnostics.Core.Log.Send("Initializing '{0}'...", svcName);
        // A throwing InitializeService is logged as a failure and the loop moves on, so later
        // services still get initialized.
        try
        {
          service.InitializeService(cause);
          DevExpress.CodeRush.Diagnostics.Core.Log.SendMsg(DevExpress.CodeRush.Diagnostics.ImageTypeClass.Success, "'{0}' successfully initialized.", svcName);
        }
        catch (Exception InitEx)
        {
          DevExpress.CodeRush.Diagnostics.Core.Log.SendException(string.Format("An exception occured while attempting to call IService.InitializeService() for the '{0}' service.", svcName), InitEx);
          DevExpress.CodeRush.Diagnostics.Core.Log.SendMsg(DevExpress.CodeRush.Diagnostics.ImageTypeClass.Failure, "'{0}' *NOT* initialized properly.", svcName);
        }
      }
    }

    /// <summary>
    /// Same front-to-back walk as InitializeAll but without progress or success messages; only
    /// exceptions are logged, and the name is read so the log can mention it.
    /// </summary>
    public void LoaderEngineRegistered()
    {
      int svcCount = Count;
      if (svcCount == 0)
        return;
      for (int index = 0; index < svcCount; index++)
      {
        DevExpress.CodeRush.Common.IService service = this[index];
        if (service == null)
        {
          DevExpress.CodeRush.Diagnostics.Core.Log.SendWarningWithStackTrace("Null service encountered at index {0}.", index);
          continue;
        }

        string svcName;
        try
        {
          svcName = service.Name;
        }
        catch (Exception svcNamEx)
        {
          DevExpress.CodeRush.Diagnostics.Core.Log.SendException(string.Format("An exception occurred while attempting to call IService.Name for the service at index {0}.", index), svcNamEx);
          continue;
        }

        try
        {
          service.LoaderEngineRegistered();
        }
        catch (Exception LoaderEngEx)
        {
          DevExpress.CodeRush.Diagnostics.Core.Log.SendException(string.Format("An exception occured while attempting to call IService.LoaderEngineRegistered() for the '{0}' service.", svcName), LoaderEngEx);
        }
      }
    }

    public void FinalizeAll(DevExpress.CodeRush.Core.FinalizeCause cause)
		{
      int svcCount = Count;
      if (svcCount == 0)
        return;
      DevExpress.CodeRush.Diagnostics.Core.Log.Send("Finalizing services...");

      // Walks back to front, the reverse of InitializeAll: with A, B and C added in that order,
      // finalization runs C, B, A, so each service is finalized before those added ahead of it.
      for (int index = svcCount - 1; index >= 0; index--)
      {
        DevExpress.CodeRush.Common.IService service = this[index];
        if (service == null)
        {
          DevExpress.CodeRush.Diagnostics.Core.Log.SendWarningWithStackTrace("Null service encountered at index {0}.", index);
          continue;
        }

        string svcName;
        try
        {
          svcName = service.Name;
        }
        catch (Exception svcNamEx)
        {
          DevExpress.CodeRush.Diagnostics.Core.Log.SendException(string.Format("An exception occurred while attempting to call IService.Name for the service at index {0}.", index), svcNamEx);
          continue;
        }

        DevExpress.CodeRush.Diagnostics.Core.Log.Send("Finalizing '{0}'...", svcName);
        // A throwing FinalizeService is logged and the walk goes on to the services added earlier.
        try
        {
          service.FinalizeService(cause);
          DevExpress.CodeRush.Diagnostics.Core.Log.SendMsg(DevExpress.CodeRush.Diagnostics.ImageTypeClass.Success, "'{0}' successfully finalized.", svcName);
        }
        catch (Exception FinalizeEx)
        {
          DevExpress.CodeRush.Diagnostics.Core.Log.SendException(string.Format("An exception occured while attempting to call IService.FinalizeService() for the '{0}' service.", svcName), FinalizeEx);
          DevExpress.CodeRush.Diagnostics.Core.Log.SendMsg(DevExpress.CodeRush.Diagnostics.ImageTypeClass.Failure, "'{0}' *NOT* finalized properly.", svcName);
        }
      }
    }

    public int Count
    {
      get { return ServicesByIndex.Count; }
    }

    /// <summary>
    /// Positional access follows Add order; the as-cast yields null for any entry that is not an
    /// IService.
    /// </summary>
    public DevExpress.CodeRush.Common.IService this[int index]
    {
      get
      {
        return ServicesByIndex[index] as DevExpress.CodeRush.Common.IService;
      }
    }

    /// <summary>
    /// Looks up by the key stored at Add, so the exact name string is needed; the as-cast turns a
    /// non-IService value into null.
    /// </summary>
    public DevExpress.CodeRush.Common.IService this[string name]
    {
      get
      {
        return ServicesByName[name] as DevExpress.CodeRush.Common.IService;
      }
    }
	}

	internal static class ServiceNames
	{
		/// <summary>
		/// Wherever these are compared, the string values count, not the field names, and several
		/// differ: ProgressService holds "Progress", UnitTests holds "UnitTestService" and Searcher
		/// holds "Searchers".
		/// </summary>
		public const string
      Adornments = "Adornments",
      Achievements = "Achievements",
			Assembly = "Assembly",
      BigHints = "BigHints",
      Builds = "Builds",
      Breakpoints = "Breakpoints",
			Caret = "Caret",
			Clipboard = "Clipboard",
			CodeDom = "CodeDom",
			CodeEditor = "CodeEditor",
			CodeMod = "CodeMod",
			CodeModel = "CodeModel",
			CodeStyle = "CodeStyle",
			CodeIssue = "CodeIssue",
			Commands = "Commands",
			Context = "Context",
			Content = "Content",
			Contract = "Contract",
			Criteria = "Criteria",
			Debugger = "Debugger",
			DebugVisualizer = "DebugVisualizer",
			Decompiler = "Decompiler",
			Designer = "Designer",
			Dialogs = "Dialogs",
			Difference = "Difference",
      DynamicList = "DynamicList",
			Documents = "Documents",
			EditPoints = "EditPoints",
			Editor = "Editor",
      Expansions = "Expansions",
			Files = "Files",
			TextFields = "TextFields",
			Graphics = "Graphics",
			Hinting = "Hinting",
			History = "History",
      IDE = "IDE",
			NamespaceImport = "NamespaceImport",
			IncrementalParser = "IncrementalParser",
			Intellisense = "Intellisense",
			Intellassist = "Intellassist",
      Interfaces = "Interfaces",
			Key = "Key",
			Language = "Language",
			LinkedIdentifiers = "LinkedIdentifiers",
			Margins = "Margins",
			MultiDocumentLinkedIdentifiers = "MultiDocumentLinkedIdentifiers",
			MultiSelect = "MultiSelect",
			Location = "Location",
      Markers = "Markers",
			Menu = "Menu",
			Options = "Options",
			Outlining = "Outlining",
			PlugInExtensions = "PlugInExtensions",
			Profiling = "Profiling",
			Projects = "Projects",
			ProjectItems = "ProjectItems",
			ProgressService = "Progress",
			Refactoring = "Refactoring",
			Reflection = "Reflection",
			RegEx = "RegEx",
			ConfirmChanges = "ConfirmChanges",
			Selection = "Selection",
			Serialization = "Serialization",
			Sharing = "Sharing",
			SmartTags = "SmartTags",
			Solution = "Solution",
			Source = "Source",
			States = "States",
      StatusBar = "StatusBar",
			Strings = "Strings",
      StrUtils = "StrUtils",
			Synchronization = "Synchronization",
			Templates = "Templates",
      Tests = "Tests",
      TestRunner = "TestRunner",
      TextBuffers = "TextBuffers",
      TextCommands = "TextCommands",
      TextLinks = "TextLinks",
      TextViews = "TextViews",
      ThirdPartyExtensions = "ThirdPartyExtensions",
			ToolWindows = "ToolWindows",
			TypeInitializers = "TypeInitializers",
			UndoStack = "UndoStack",
			Version = "Version",
			ViewPane = "ViewPane",
			VSSettings = "VSSettings",
			Windows = "Windows",
			Wizards = "Wizards",
			XPO = "XPO",
      Navigation = "Navigation",
      FeatureUI = "FeatureUI",
      UnitTests = "UnitTestService",
      TextClassification = "TextClassification",
      Searcher = "Searchers",
      ColorSchemes = "ColorSchemes",
      QuickLaunchIntegration = "QuickLaunchIntegration",
      IntelliRush = "IntelliRush",
      NuGet = "NuGet";
  }// ServiceNames
}
