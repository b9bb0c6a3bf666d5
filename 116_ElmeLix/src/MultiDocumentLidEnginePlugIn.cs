/*
 * Keeps groups of linked text ranges that can span several documents, one container per linked
 * text, and forwards IDE events to those containers. The container list is created on first use,
 * and creating it subscribes every event handler; after that, each handler passes its event to all
 * containers. A stack of container groups brackets a batch of links: the MultiLink text command
 * opens a group before it expands and closes it afterwards, which pushes an undo unit for that
 * group. Buffers first seen empty are tracked so that the change which first fills them is not
 * passed on. Closing the solution clears all containers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using EnvDTE;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;

namespace ElmeLix
{
  /// <summary>
  /// Registers itself with CodeRush as the multi-document linked identifier engine on
  /// initialization and unregisters on finalization.
  /// </summary>
  public class MultiDocumentLidEnginePlugIn : StandardPlugIn, IMultiDocumentLinkedIdentifierEngine
  {
    public MultiDocumentLidEnginePlugIn()
    {
      // Required by the Visual Studio .NET Designer
      InitializeComponent();
    }

    private IContainer components = null;
    /// <summary>
    /// The "MultiLink" text command built in InitializeComponent, with one required "Text"
    /// parameter.
    /// </summary>
    private DevExpress.CodeRush.Core.TextCommand txtCmdMultiLink;

    #region InitializePlugIn/FinalizePlugIn
    /// <summary>
    /// Event handlers are not hooked here; that happens when the first container is created through
    /// the Containers property.
    /// </summary>
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
      // The buffer handlers dereference this table without a null check, so it must exist before
      // any event can arrive.
      _EmptyBuffers = new Hashtable();
      CodeRush.Interfaces.RegisterMultiDocumentLinkedIdentifierEngine(this);
      _Instance = this;
    }
    public override void FinalizePlugIn()
    {
      // Unhooking comes before the table is nulled so no buffer handler can run against a null
      // _EmptyBuffers.
      UnhookEvents();
      _EmptyBuffers = null;

      _Instance = null;
      CodeRush.Interfaces.UnregisterMultiDocumentLinkedIdentifierEngine();

      base.FinalizePlugIn();
    }
    #endregion

    /// <summary>
    /// Set only between InitializePlugIn and FinalizePlugIn; Instance returns null outside that
    /// window.
    /// </summary>
    static MultiDocumentLidEnginePlugIn _Instance;

    #region Override Dispose to clean-up unmanaged resources
    protected override void Dispose( bool disposing )
    {
      if( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }
    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      DevExpress.CodeRush.Core.Parameter param_txtCmdMultiLink_0 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      txtCmdMultiLink = new DevExpress.CodeRush.Core.TextCommand(components);
      ((System.ComponentModel.ISupportInitialize)(txtCmdMultiLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      txtCmdMultiLink.CommandName = "MultiLink";
      txtCmdMultiLink.Description = "Multi document linked identifier.";
      param_txtCmdMultiLink_0.DefaultValue = "";
      param_txtCmdMultiLink_0.Description = "Text to link.";
      param_txtCmdMultiLink_0.Name = "Text";
      param_txtCmdMultiLink_0.Optional = false;
      txtCmdMultiLink.Parameters.Add(param_txtCmdMultiLink_0);
      txtCmdMultiLink.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(txtCmdMultiLink_Execute);
      txtCmdMultiLink.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(txtCmdMultiLink_BeforeExpand);
      txtCmdMultiLink.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(txtCmdMultiLink_AfterExpand);
      ((System.ComponentModel.ISupportInitialize)(txtCmdMultiLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion

    #region IMultiDocumentLinkedIdentifierEngine containers
    /// <summary>
    /// Returns a snapshot array, so loops over it are not disturbed if _Containers changes while
    /// containers handle the call; returns an empty array when there is no list.
    /// </summary>
    private MultiDocumentLidContainer[] GetContainers()
    {
      if(_Containers == null)
        return new MultiDocumentLidContainer[0];
      return (MultiDocumentLidContainer[])_Containers.ToArray(typeof(MultiDocumentLidContainer));
    }
    /// <summary>
    /// Works only inside an open group: with no active group it returns null. Otherwise it reuses
    /// the active group's container with the same id or creates one. Example: two MultiLink
    /// expansions of "Foo" within one group share one container.
    /// </summary>
    private IMultiDocumentLinkedIdentifierContainter GetMultiLidContainer(string id)
    {
      IMultiDocumentLinkedIdentifierContainter containter = null;
      if(ActiveContainerGroup != null)
        containter = FindMultiLidContainer(ActiveContainerGroup.Containers, id);
      else
        return null;
      if(containter != null)
        return containter;
      return NewContainer(id);
    }
    /// <summary>
    /// Linear search by ordinal string equality; returns the first match or null.
    /// </summary>
    private IMultiDocumentLinkedIdentifierContainter FindMultiLidContainer(IMultiDocumentLinkedIdentifierContainter[] containers, string id)
    {
      if(containers == null)
        return null;
      foreach(MultiDocumentLidContainer container in containers)
      {
        if(container.ID == id)
          return container;
      }
      return null;
    }
    /// <summary>
    /// Returns false exactly once for a buffer that was recorded as empty and now has content, and
    /// forgets it then. Example: buffer added with Size 0 is recorded; the change that loads 500
    /// characters is skipped and the record removed; the next edit returns true. A change that
    /// leaves a buffer empty records it and still returns true.
    /// </summary>
    bool CanHandleTextBufferChange(ITextBuffer buffer)
    {
      if(buffer == null)
        return false;
      if(buffer.Size > 0)
      {
        if(_EmptyBuffers.ContainsKey(buffer))
        {
          _EmptyBuffers.Remove(buffer);
          return false;
        }
      }
      else if((buffer.Size == 0) && (!_EmptyBuffers.ContainsKey(buffer)))
        _EmptyBuffers.Add(buffer, buffer);
      return true;
    }
    #endregion

    #region IMultiDocumentLinkedIdentifierEngine API
    public IMultiDocumentLinkedIdentifierContainter NewContainer()
    {
      return NewContainer(String.Empty);
    }
    /// <summary>
    /// Going through Containers creates the list and hooks events if this is the first container;
    /// the container also joins the active group when one is open.
    /// </summary>
    public IMultiDocumentLinkedIdentifierContainter NewContainer(string id)
    {
      MultiDocumentLidContainer container = new MultiDocumentLidContainer(this, id);
      Containers.Add(container);
      if(ActiveContainerGroup != null)
      {
        ActiveContainerGroup.Add(container);
      }
      return container;
    }
    /// <summary>
    /// Each container is cleared before the list is dropped, so the next NewContainer starts a
    /// fresh list. Handlers stay hooked; _EventsHooked stops a second subscription.
    /// </summary>
    public void Clear()
    {
      if(_Containers == null)
        return;
      MultiDocumentLidContainer[] containers = GetContainers();
      foreach(MultiDocumentLidContainer container in containers)
        container.Clear();
      _Containers.Clear();
      _Containers = null;
    }
    /// <summary>
    /// Only removes the container from the engine's list; it is not cleared or removed from any
    /// group. Unknown containers are ignored.
    /// </summary>
    public void RemoveContainer(IMultiDocumentLinkedIdentifierContainter container)
    {
      if(container == null)
        return;
      if(_Containers == null)
        return;
      int iIndex = _Containers.IndexOf(container);
      if(iIndex < 0)
        return;
      _Containers.RemoveAt(iIndex);
    }
    /// <summary>
    /// The interface form discards the created link.
    /// </summary>
    void IMultiDocumentLinkedIdentifierEngine.AddMultiLink(ITextBuffer buffer, SourceRange range, string text)
    {
      AddMultiLink(buffer, range, text);
    }

    /// <summary>
    /// Returns null when no group is open, no solution is active, or the buffer's path is not a
    /// source file of the solution; otherwise the range is bound to that source file and added to
    /// the container for this text.
    /// </summary>
    public ILinkedIdentifier AddMultiLink(ITextBuffer buffer, SourceRange range, string text)
    {
      MultiDocumentLidContainer container = GetMultiLidContainer(text) as MultiDocumentLidContainer;
      if(container == null)
        return null;
      SolutionElement solution = CodeRush.Source.ActiveSolution;
      if(solution == null)
        return null;

      SourceFile sourceFile = solution.FindSourceFile(buffer.FullName);
      if(sourceFile == null)
        return null;

      FileSourceRange linkRange = new FileSourceRange(sourceFile, range);
      var link = container.Add(linkRange);
      return link;
    }
    /// <summary>
    /// Groups nest; the top of the stack is the active group that new containers join.
    /// </summary>
    Stack _MultiLidGroupStack;
    public IMultiLidContainerGroup OpenMultiLidContainerGroup()
    {
      if(_MultiLidGroupStack == null)
        _MultiLidGroupStack = new Stack();

      MultiLidContainerGroup group = new MultiLidContainerGroup(this);
      _MultiLidGroupStack.Push(group);
      return group;
    }
    /// <summary>
    /// Must be paired with OpenMultiLidContainerGroup, since Stack.Pop throws when the stack is
    /// empty. The popped group is recorded on CodeRush's undo stack as one unit.
    /// </summary>
    public void CloseMultiLidContainerGroup()
    {
      if(_MultiLidGroupStack == null)
        return;
      MultiLidContainerGroup group = (_MultiLidGroupStack.Pop() as MultiLidContainerGroup);
      if(group == null)
        return;
      MultiLidContainerGroupUndoUnit undoUnit = new MultiLidContainerGroupUndoUnit(group);
      CodeRush.UndoStack.Add(undoUnit);
    }
    /// <summary>
    /// Every container is asked, without stopping at the first success; the result is true if any
    /// container inserted an affix.
    /// </summary>
    public bool InsertAffix(ILinkedIdentifier id)
    {
      if(id == null)
        return false;
      if(_Containers == null)
        return false;
      bool bInsertedAffix = false;
      foreach(MultiDocumentLidContainer container in _Containers)
      {
        if(container.InsertAffix(id))
          bInsertedAffix = true;
      }
      return bInsertedAffix;
    }
    /// <summary>
    /// Returns the ordinary single-document links in the range, dropping any whose list belongs to
    /// a multi-document container so they are not reported twice by FindLinkRanges. Returns an
    /// empty array when the document is not open.
    /// </summary>
    private ILinkedIdentifierInfo[] FindSingleFileLinkRanges(string filePath, SourceRange range)
    {
      TextDocument document = CodeRush.Documents.Find(filePath) as TextDocument;
      if(document == null)
        return new ILinkedIdentifierInfo[0];
      var ids = CodeRush.LinkedIdentifiers.Find(document, range, LinkedIdentifierFindOptions.IgnoreMultiDocumentLids);
      if(ids == null)
        return new ILinkedIdentifierInfo[0];
      var result = new List<ILinkedIdentifierInfo>();
      foreach(var id in ids)
      {
        var identifier = id as LinkedIdentifier;
        if(identifier == null)
          continue;
        LinkedIdentifierList list = identifier.List as LinkedIdentifierList;
        if(list == null)
          continue;
        if(list.MultiDocumentContainer == null)
          result.Add(identifier);
      }
      return result.ToArray();
    }
    /// <summary>
    /// Combines the single-document links with each container's matches for the same file and
    /// range.
    /// </summary>
    public ILinkedIdentifierInfo[] FindLinkRanges(string filePath, SourceRange range)
    {
      var result = new List<ILinkedIdentifierInfo>();
      ILinkedIdentifierInfo[] single = FindSingleFileLinkRanges(filePath, range);
      if(single != null)
        result.AddRange(single);
      if(_Containers != null)
      {
        foreach(MultiDocumentLidContainer container in _Containers)
        {
          var found = container.Find(filePath, range, LinkedIdentifierFindOptions.IgnoreMultiDocumentLids);
          if(found != null)
            result.AddRange(found);
        }
      }
      return result.ToArray();
    }
    public void BreakAllLinksInRange(string filePath, SourceRange range)
    {
      BreakAllLinksInRange(filePath, range, LinkedIdentifierFindOptions.None);
    }
    /// <summary>
    /// Breaks links in the open document's own storage first, then in every container. It iterates
    /// a copy because an ArrayList enumerator throws if the list changes during the loop.
    /// </summary>
    public void BreakAllLinksInRange(string filePath, SourceRange range, LinkedIdentifierFindOptions options)
    {
      if(String.IsNullOrEmpty(filePath))
        return;
      TextDocument document = CodeRush.Documents.Find(filePath) as TextDocument;
      if(document != null)
      {
        LinkedIdentifierStorage storage = CodeRush.LinkedIdentifiers.GetStorage(document) as LinkedIdentifierStorage;
        if(storage != null)
          storage.BreakLinksInRange(range, options);
      }
      if(_Containers != null)
      {
        ArrayList containers = new ArrayList(_Containers);
        foreach(MultiDocumentLidContainer container in containers)
          container.BreakAllLinksInRange(filePath, range, options);
      }
    }
    /// <summary>
    /// Changes that arrive while the undo stack is undoing or redoing are not forwarded to the
    /// containers.
    /// </summary>
    public void CommitLinkChanges(ILinkedIdentifierInfo link, string oldText, string newText)
    {
      if(_Containers == null)
        return;
      bool isUndoing = CodeRush.UndoStack.IsUndoing;
      bool isRedoing = CodeRush.UndoStack.IsRedoing;
      if(isUndoing || isRedoing)
        return;
      foreach(MultiDocumentLidContainer container in _Containers)
        container.Commit(link, oldText, newText);
    }
    #endregion

    #region CodeRush events
    private void ehBeforeSolutionClosing()
    {
      Clear();
    }
    /// <summary>
    /// Non-text documents arrive as null after the cast, and containers receive them unchanged.
    /// </summary>
    private void ehDocumentActivated(DocumentEventArgs ea)
    {
      if(_Containers == null)
        return;
      foreach(MultiDocumentLidContainer container in _Containers)
        container.ActivateDocument(ea.Document as TextDocument);
    }
    private void ehDocumentClosing(DocumentEventArgs ea)
    {
      if(_Containers == null)
        return;
      foreach(MultiDocumentLidContainer container in _Containers)
        container.CloseDocument(ea.Document as TextDocument);
    }
    /// <summary>
    /// Set of buffers last seen with Size 0, keyed and valued by the buffer itself.
    /// </summary>
    Hashtable _EmptyBuffers;
    private void ehTextBufferAdded(TextBufferAddedEventArgs ea)
    {
      ITextBuffer buffer = ea.TextBuffer;
      if(buffer == null)
        return;
      if(buffer.Size == 0)
        _EmptyBuffers.Add(buffer, buffer);
    }
    /// <summary>
    /// The empty-buffer check runs before the null list check, so the bookkeeping continues after
    /// Clear while handlers are still hooked.
    /// </summary>
    private void ehTextBufferChanged(TextBufferChangedEventArgs ea)
    {
      ITextBuffer buffer = ea.TextBuffer;
      if(!CanHandleTextBufferChange(buffer))
        return;
      if(_Containers == null)
        return;
      foreach(MultiDocumentLidContainer container in _Containers)
        container.ChangeTextBuffer(ea);
    }
    /// <summary>
    /// Forgets the buffer so the table does not keep removed buffers.
    /// </summary>
    private void ehTextBufferRemoved(TextBufferRemovedEventArgs ea)
    {
      ITextBuffer buffer = ea.TextBuffer;
      if(buffer != null)
      {
        if(_EmptyBuffers.ContainsKey(buffer))
          _EmptyBuffers.Remove(buffer);
      }
      if(_Containers == null)
        return;
      foreach(MultiDocumentLidContainer container in _Containers)
        container.RemoveTextBuffer(ea);
    }
    private void ehLinkedIdentifierCommitted(LinkedIdentifierCommittedEventArgs ea)
    {
      CommitLinkChanges(ea.LinkedIdentifier, ea.OldText, ea.NewText);
    }
    /// <summary>
    /// The snapshot lets containers react to the disposal even if the list changes during the loop.
    /// </summary>
    private void ehLinkedIdentifierDispose(LinkedIdentifierEventArgs ea)
    {
      if(_Containers == null)
        return;
      MultiDocumentLidContainer[] containers = GetContainers();
      foreach(MultiDocumentLidContainer container in containers)
        container.RemoveLink(ea.LinkedIdentifier);
    }
    private void ehLinkedIdentifierItemActivated(LinkedIdentifierEventArgs ea)
    {
      if(_Containers == null)
        return;
      MultiDocumentLidContainer[] containers = GetContainers();
      foreach(MultiDocumentLidContainer container in containers)
        container.ActivateLink(ea.LinkedIdentifier);
    }
    private void ehLinkedIdentifierItemDeactivated(LinkedIdentifierEventArgs ea)
    {
      if(_Containers == null)
        return;
      MultiDocumentLidContainer[] containers = GetContainers();
      foreach(MultiDocumentLidContainer container in containers)
        container.DeactivateLink(ea.LinkedIdentifier);
    }
    /// <summary>
    /// Only physical files have a path to match. DTE file name indices start at 1, so this is the
    /// item's first file. COM failures are logged instead of propagated into the IDE event.
    /// </summary>
    private void ehProjectItemRemoved(ProjectItem projectItem)
    {
      if(projectItem == null)
        return;
      try
      {
        if(!EnvDTEUtils.IsPhysicalFile(projectItem))
          return;
        string filePath = projectItem.get_FileNames(1);
        MultiDocumentLidContainer[] containers = GetContainers();
        foreach(MultiDocumentLidContainer container in containers)
          container.RemoveStorage(filePath);
      }
      catch(Exception e)
      {
        Log.SendException(e);
      }
    }
    /// <summary>
    /// No file path is available for a removed project, so containers instead drop storages whose
    /// documents are closed.
    /// </summary>
    private void ehProjectRemoved(EnvDTE.Project project)
    {
      if(project == null)
        return;
      MultiDocumentLidContainer[] containers = GetContainers();
      foreach(MultiDocumentLidContainer container in containers)
        container.RemoveClosedStorages();
    }
    #endregion

    #region MultiLink text command
    /// <summary>
    /// Counts groups this command opened. BeforeExpand opens a group only when none is active, so
    /// an expansion inside an already open group adds to that group; AfterExpand closes the group
    /// when the count returns to zero.
    /// </summary>
    private int _ExpansionCounter;
    private void txtCmdMultiLink_BeforeExpand(BeforeTextExpansionEventArgs ea)
    {
      if(ActiveContainerGroup == null)
      {
        OpenMultiLidContainerGroup();
        _ExpansionCounter++;
      }
    }
    private void txtCmdMultiLink_Execute(ExecuteTextCommandEventArgs ea)
    {
      string text = txtCmdMultiLink.Parameters.GetString("Text");
      if(CodeRush.StrUtil.IsNullOrEmpty(text))
        return;
      SourcePoint start = ea.InsertionPoint.ToSourcePoint();
      ea.InsertionPoint.Insert(text);
      SourcePoint end = ea.InsertionPoint.ToSourcePoint();
      SourceRange range = new SourceRange(start, end);
      AddMultiLink(ea.TextDocument, range, text);
    }
    private void txtCmdMultiLink_AfterExpand(AfterTextExpansionEventArgs ea)
    {
      if(_ExpansionCounter == 0)
        return;
      _ExpansionCounter -= 1;
      if(_ExpansionCounter > 0)
        return;
      _ExpansionCounter = 0;
      CloseMultiLidContainerGroup();
    }
    #endregion

    #region Utility properties
    /// <summary>
    /// Creating the list is what hooks the event handlers, so containers are always added through
    /// this property.
    /// </summary>
    private ArrayList Containers
    {
      get
      {
        if(_Containers == null)
        {
          _Containers = new ArrayList();
          HookEvents();
        }
        return _Containers;
      }
    }
    /// <summary>
    /// The top group of the stack, or null when none is open.
    /// </summary>
    private MultiLidContainerGroup ActiveContainerGroup
    {
      get 
      { 
        if(_MultiLidGroupStack == null)
          return null;
        if(_MultiLidGroupStack.Count == 0)
          return null;
        return _MultiLidGroupStack.Peek() as MultiLidContainerGroup;
      }
    }
    #endregion

    #region Utility methods
    /// <summary>
    /// Guards against subscribing twice; hooks persist across Clear until UnhookEvents runs in
    /// FinalizePlugIn.
    /// </summary>
    bool _EventsHooked;
    void HookEvents()
    {
      if(_EventsHooked)
        return;
      EventNexus.DocumentActivated += ehDocumentActivated;
      EventNexus.DocumentClosing += ehDocumentClosing;
      EventNexus.LinkedIdentifierCommitted += ehLinkedIdentifierCommitted;
      EventNexus.LinkedIdentifierDispose += ehLinkedIdentifierDispose;
      EventNexus.LinkedIdentifierItemActivated += ehLinkedIdentifierItemActivated;
      EventNexus.LinkedIdentifierItemDeactivated += ehLinkedIdentifierItemDeactivated;
      EventNexus.BeforeSolutionClosing += ehBeforeSolutionClosing;
      EventNexus.ProjectItemRemoved += ehProjectItemRemoved;
      EventNexus.ProjectRemoved += ehProjectRemoved;
      EventNexus.TextBufferAdded += ehTextBufferAdded;
      EventNexus.TextBufferChanged += ehTextBufferChanged;
      EventNexus.TextBufferRemoved += ehTextBufferRemoved;

      _EventsHooked = true;
    }
    void UnhookEvents()
    {
      if(!_EventsHooked)
        return;
      EventNexus.LinkedIdentifierCommitted -= ehLinkedIdentifierCommitted;
      EventNexus.LinkedIdentifierItemActivated -= ehLinkedIdentifierItemActivated;
      EventNexus.LinkedIdentifierItemDeactivated -= ehLinkedIdentifierItemDeactivated;
      EventNexus.DocumentActivated -= ehDocumentActivated;
      EventNexus.DocumentClosing -= ehDocumentClosing;
      EventNexus.BeforeSolutionClosing -= ehBeforeSolutionClosing;
      EventNexus.LinkedIdentifierDispose -= ehLinkedIdentifierDispose;
      EventNexus.ProjectItemRemoved -= ehProjectItemRemoved;
      EventNexus.ProjectRemoved -= ehProjectRemoved;
      EventNexus.TextBufferAdded -= ehTextBufferAdded;
      EventNexus.TextBufferChanged -= ehTextBufferChanged;
      EventNexus.TextBufferRemoved -= ehTextBufferRemoved;
      _EventsHooked = false;

    }
    /// <summary>
    /// Null when there has been no container since startup or since the last Clear; most handlers
    /// treat null as nothing to do.
    /// </summary>
    ArrayList _Containers;

    #endregion

    #region Properties
    public static MultiDocumentLidEnginePlugIn Instance
    {
      get { return _Instance; }
    }
    #endregion
  }
}
