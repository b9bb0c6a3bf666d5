/*
 * Implements a plug-in that acts as the editor's multi-document linked identifier engine. It
 * registers itself on initialization, keeps a list of MultiDocumentLidContainer objects and
 * forwards document, text buffer, linked identifier, project and solution events to each of them.
 * The list is created lazily by the Containers property, whose first use also hooks those events.
 * New containers join the MultiLidContainerGroup on top of a group stack. The MultiLink text
 * command drives the main path: BeforeExpand opens a group if none is active, Execute inserts text
 * and links it, and AfterExpand closes the group, which pushes it onto the undo stack as one unit.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Collections;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.Diagnostics;

namespace ElmeLix
{
    public class MultiDocumentLidEnginePlugIn : StandardPlugIn, IMultiDocumentLinkedIdentifierEngine
    {
        private IContainer components;
        private TextCommand txtCmdMultiLink;
        /// <summary>
        /// Set by InitializePlugIn and cleared by FinalizePlugIn, so Instance is null outside the
        /// plug-in's initialized lifetime.
        /// </summary>
        private static MultiDocumentLidEnginePlugIn _Instance;
        /// <summary>
        /// Stays null until the Containers property first runs, and Clear sets it back to null;
        /// every handler and public method checks for null before reading it.
        /// </summary>
        private ArrayList _Containers;
        /// <summary>
        /// Groups nest as a stack: ActiveContainerGroup is the top, OpenMultiLidContainerGroup
        /// pushes and CloseMultiLidContainerGroup pops.
        /// </summary>
        private Stack _MultiLidGroupStack;
        /// <summary>
        /// Guards HookEvents and UnhookEvents so each handler is attached at most once and only
        /// detached if it was attached.
        /// </summary>
        bool _EventsHooked;

        /// <summary>
        /// Counts groups opened by the MultiLink command's BeforeExpand that its AfterExpand has
        /// not yet closed.
        /// </summary>
        int _ExpansionCounter;
        /// <summary>
        /// Links created by the MultiLink command during the current expansion, made end-pushable
        /// and cleared when the expansion ends.
        /// </summary>
        private System.Collections.Generic.List<LinkedIdentifier> _ExpandedLinks = new System.Collections.Generic.List<LinkedIdentifier>();

        /// <summary>
        /// Buffers seen with a size of zero, used as a set (key and value are the same buffer) to
        /// hold back events until the buffer gets content.
        /// </summary>
        Hashtable _EmptyBuffers;

        public MultiDocumentLidEnginePlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            // The table must exist before any text buffer event arrives, since the buffer handlers
            // use it without a null check.
            _EmptyBuffers = new Hashtable();

            // Registering makes this object the engine CodeRush uses for multi-document linked
            // identifiers; FinalizePlugIn undoes it.
            CodeRush.Interfaces.RegisterMultiDocumentLinkedIdentifierEngine(this);
            _Instance = this;
        }

        public override void FinalizePlugIn()
        {
            // Detaching first keeps event handlers from running against the state cleared below.
            UnhookEvents();
            
            _EmptyBuffers = null;

            _Instance = null;

            CodeRush.Interfaces.UnregisterMultiDocumentLinkedIdentifierEngine();

            base.FinalizePlugIn();
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns txtCmdMultiLink, which was constructed with it, so
            // disposing it disposes the command too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup of the MultiLink text command: a single required string parameter
        /// named "Text", read back by name in txtCmdMultiLink_Execute, plus handlers for Execute,
        /// BeforeExpand and AfterExpand.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            Parameter parameter1 = new Parameter((DevExpress.CodeRush.Core.ParameterType)new StringParameterType());
            this.txtCmdMultiLink = new DevExpress.CodeRush.Core.TextCommand(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdMultiLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // txtCmdMultiLink
            // 
            this.txtCmdMultiLink.CommandName = "MultiLink";
            this.txtCmdMultiLink.Description = "Multi document linked identifier.";
            parameter1.DefaultValue = "";
            parameter1.Description = "Text to link.";
            parameter1.Name = "Text";
            parameter1.Optional = false;
            this.txtCmdMultiLink.Parameters.Add(parameter1);
            this.txtCmdMultiLink.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdMultiLink_Execute);
            this.txtCmdMultiLink.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdMultiLink_BeforeExpand);
            this.txtCmdMultiLink.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdMultiLink_AfterExpand);
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdMultiLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// Called only from the Containers getter, so the engine listens to editor events only once
        /// a container exists.
        /// </summary>
        private void HookEvents()
        {
            if (_EventsHooked)
                return;

            EventNexus.DocumentActivated += new DocumentEventHandler(ehDocumentActivated);
            EventNexus.DocumentClosing += new DocumentEventHandler(ehDocumentClosing);

            EventNexus.LinkedIdentifierCommitted += new LinkedIdentifierCommittedEventHandler(ehLinkedIdentifierCommitted);
            EventNexus.LinkedIdentifierDispose += new LinkedIdentifierEventHandler(ehLinkedIdentifierDispose);
            EventNexus.LinkedIdentifierItemActivated += new LinkedIdentifierEventHandler(ehLinkedIdentifierItemActivated);
            EventNexus.LinkedIdentifierItemDeactivated += new LinkedIdentifierEventHandler(ehLinkedIdentifierItemDeactivated);

            EventNexus.BeforeSolutionClosing += new DefaultHandler(ehBeforeSolutionClosing);

            EventNexus.ProjectItemRemoved += new ProjectItemHandler(ehProjectItemRemoved);
            EventNexus.ProjectRemoved += new ProjectHandler(ehProjectRemoved);

            EventNexus.TextBufferAdded += new TextBufferAddedEventHandler(ehTextBufferAdded);
            EventNexus.TextBufferChanged += new TextBufferChangedEventHandler(ehTextBufferChanged);
            EventNexus.TextBufferRemoving += new TextBufferRemovingEventHandler(ehTextBufferRemoving);

            _EventsHooked = true;
        }

        private void UnhookEvents()
        {
            if (!_EventsHooked)
                return;

            EventNexus.LinkedIdentifierCommitted -= new LinkedIdentifierCommittedEventHandler(ehLinkedIdentifierCommitted);
            EventNexus.LinkedIdentifierItemActivated -= new LinkedIdentifierEventHandler(ehLinkedIdentifierItemActivated);
            EventNexus.LinkedIdentifierItemDeactivated -= new LinkedIdentifierEventHandler(ehLinkedIdentifierItemDeactivated);

            EventNexus.DocumentActivated -= new DocumentEventHandler(ehDocumentActivated);
            EventNexus.DocumentClosing -= new DocumentEventHandler(ehDocumentClosing);

            EventNexus.BeforeSolutionClosing -= new DefaultHandler(ehBeforeSolutionClosing);

            EventNexus.LinkedIdentifierDispose -= new LinkedIdentifierEventHandler(ehLinkedIdentifierDispose);

            EventNexus.ProjectItemRemoved -= new ProjectItemHandler(ehProjectItemRemoved);
            EventNexus.ProjectRemoved -= new ProjectHandler(ehProjectRemoved);

            EventNexus.TextBufferAdded -= new TextBufferAddedEventHandler(ehTextBufferAdded);
            EventNexus.TextBufferChanged -= new TextBufferChangedEventHandler(ehTextBufferChanged);
            EventNexus.TextBufferRemoving -= new TextBufferRemovingEventHandler(ehTextBufferRemoving);

            _EventsHooked = false;
        }

        /// <summary>
        /// Returns a snapshot array so callers can loop while containers are added to or removed
        /// from _Containers; an empty array when there is no list.
        /// </summary>
        private MultiDocumentLidContainer[] GetContainers()
        {
            if (_Containers == null)
                return new MultiDocumentLidContainer[0];

            MultiDocumentLidContainer[] containers = (MultiDocumentLidContainer[])_Containers.ToArray(typeof(MultiDocumentLidContainer));
            return containers;
        }

        /// <summary>
        /// Looks up a container by id only inside the active group and creates one there if none
        /// matches; with no active group it returns null, so AddMultiLink makes no link outside a
        /// group.
        /// </summary>
        private IMultiDocumentLinkedIdentifierContainter GetMultiLidContainer(string id)
        {
            IMultiDocumentLinkedIdentifierContainter foundContainer = null;
            if(this.ActiveContainerGroup != null)
                foundContainer = FindMultiLidContainer(this.ActiveContainerGroup.Containers, id);
            else
                return null;

            if (foundContainer != null)
                return foundContainer;

            return NewContainer(id);
        }

        /// <summary>
        /// Compares ids with string equality and returns the first match; a null array gives null.
        /// </summary>
        private IMultiDocumentLinkedIdentifierContainter FindMultiLidContainer(IMultiDocumentLinkedIdentifierContainter[] containers, string id)
        {
            if (containers == null)
                return null;

            foreach (MultiDocumentLidContainer container in containers)
            {
                if (container.ID == id)
                    return container;
            }

            return null;
        }

        /// <summary>
        /// Decides whether a buffer change is passed on to the containers. A null buffer gives
        /// false. A zero-size buffer is recorded as empty and the change passes. When a buffer
        /// recorded as empty now has content, its entry is removed and false is returned, so only
        /// that first change is held back; later changes pass. Example: a buffer added at size 0
        /// and then filled skips the fill and forwards every edit after it.
        /// </summary>
        private bool CanHandleTextBufferChange(ITextBuffer buffer)
        {
            if (buffer == null)
                return false;

            if (buffer.Size > 0)
            {
                if (_EmptyBuffers.ContainsKey(buffer))
                {
                    _EmptyBuffers.Remove(buffer);
                    return false;
                }
            }
            else if (buffer.Size == 0 && !_EmptyBuffers.ContainsKey(buffer))
            {
                _EmptyBuffers.Add(buffer, buffer);
            }
            return true;
        }

        /// <summary>
        /// Calls MakeEndPushable on every collected link; a null list is ignored.
        /// </summary>
        private void MakeLinksPushable(System.Collections.Generic.List<LinkedIdentifier> links)
        {
            if (links == null)
                return;
            for (int i=0;i<links.Count;i++)
            {
                links[i].MakeEndPushable();
            }
        }

        public IMultiDocumentLinkedIdentifierContainter NewContainer()
        {
            return NewContainer(string.Empty);
        }

        /// <summary>
        /// Adding through the Containers property creates the list and hooks events on first use;
        /// the container also joins the active group when there is one.
        /// </summary>
        public IMultiDocumentLinkedIdentifierContainter NewContainer(string id)
        {
            MultiDocumentLidContainer container = new MultiDocumentLidContainer(this, id);
            Containers.Add(container);
            if (ActiveContainerGroup != null)
                ActiveContainerGroup.Add(container);
            return container;
        }

        /// <summary>
        /// Clears each container through a snapshot, then drops the list; the events stay hooked,
        /// and the next NewContainer builds a fresh list without hooking again.
        /// </summary>
        public void Clear()
        {
            if (_Containers == null)
                return;

            MultiDocumentLidContainer[] containers = GetContainers();
            foreach (MultiDocumentLidContainer container in containers)
            {
                container.Clear();
            }

            _Containers.Clear();
            _Containers = null;
        }

        /// <summary>
        /// Removes the container from the engine's list only; its own Clear is not called and it is
        /// not taken out of any group.
        /// </summary>
        public void RemoveContainer(IMultiDocumentLinkedIdentifierContainter container)
        {
            if (container == null || _Containers == null)
                return;

            int index = _Containers.IndexOf(container);
            if (index < 0)
                return;

            _Containers.RemoveAt(index);
        }

        /// <summary>
        /// The interface version discards the link that the public overload returns.
        /// </summary>
        void IMultiDocumentLinkedIdentifierEngine.AddMultiLink(ITextBuffer buffer, SourceRange range, string text)
        {
            AddMultiLink(buffer, range, text);
        }

        /// <summary>
        /// Fails with null at each missing step: no container for the text, no active solution, or
        /// no source file in the solution matching the buffer's full name. Otherwise the range is
        /// tied to that source file and added to the container whose id is the linked text.
        /// </summary>
        public ILinkedIdentifier AddMultiLink(ITextBuffer buffer, SourceRange range, string text)
        {
            MultiDocumentLidContainer id = GetMultiLidContainer(text) as MultiDocumentLidContainer;
            if (id == null)
                return null;

            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null)
                return null;

            SourceFile sourceFile = solution.FindSourceFile(buffer.FullName);
            if (sourceFile == null)
                return null;

            FileSourceRange fileSourceRange = new FileSourceRange(sourceFile, range);
            return id.Add(fileSourceRange);
        }

        /// <summary>
        /// The stack is created on the first call; the new group becomes the active one until it is
        /// closed.
        /// </summary>
        public IMultiLidContainerGroup OpenMultiLidContainerGroup()
        {
            if (_MultiLidGroupStack == null)
                _MultiLidGroupStack = new Stack();

            MultiLidContainerGroup group = new MultiLidContainerGroup(this);
            _MultiLidGroupStack.Push(group);
            return group;
        }

        /// <summary>
        /// Pops the top group and pushes an undo unit for it onto the CodeRush undo stack; with no
        /// stack yet it does nothing.
        /// </summary>
        public void CloseMultiLidContainerGroup()
        {
            if (_MultiLidGroupStack == null)
                return;

            MultiLidContainerGroup group = _MultiLidGroupStack.Pop() as MultiLidContainerGroup;
            if (group == null)
                return;

            MultiLidContainerGroupUndoUnit undo = new MultiLidContainerGroupUndoUnit(group);
            CodeRush.UndoStack.Add(undo);
        }

        /// <summary>
        /// Offers the link to every container with no early exit, and returns true if at least one
        /// of them handled it.
        /// </summary>
        public bool InsertAffix(ILinkedIdentifier id)
        {
            if (id == null)
                return false;

            if (_Containers == null)
                return false;
            bool processed = false;
            foreach (MultiDocumentLidContainer container in _Containers)
            {
                if (container.InsertAffix(id))
                    processed = true;
            }
            return processed;
        }

        /// <summary>
        /// Finds the links in one open document that touch the range, keeping only those whose list
        /// has no MultiDocumentContainer; links that do belong to one are left to the per-container
        /// search in FindLinkRanges. A file with no open text document gives an empty array.
        /// </summary>
        private ILinkedIdentifierInfo[] FindSingleFileLinkRanges(string filePath, SourceRange range)
        {
            TextDocument document = CodeRush.Documents.Find(filePath) as TextDocument;
            if (document == null)
                return new ILinkedIdentifierInfo[0];

            ILinkedIdentifier[] linkedIdentifiers = CodeRush.LinkedIdentifiers.Find(document, range, LinkedIdentifierFindOptions.AllowContactRange);
            if (linkedIdentifiers == null)
                return new ILinkedIdentifierInfo[0];

            System.Collections.Generic.List<ILinkedIdentifierInfo> linkedIdentifierInfo = new System.Collections.Generic.List<ILinkedIdentifierInfo>();
            foreach (ILinkedIdentifier tempinfo in linkedIdentifiers)
            {
                LinkedIdentifier info = tempinfo as LinkedIdentifier;
                if (info != null)
                {
                    LinkedIdentifierList list = info.List as LinkedIdentifierList;
                    if ((list != null) && (list.MultiDocumentContainer == null))
                        linkedIdentifierInfo.Add(info);
                }
            }

            return linkedIdentifierInfo.ToArray();
        }

        private ITextBuffer GetTextBuffer(string path)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(path))
                return null;

            return CodeRush.TextBuffers[path];
        }

        /// <summary>
        /// Combines the single-file links for the range with those each multi-document container
        /// reports for the same file and range, both searches allowing ranges that only touch.
        /// </summary>
        public ILinkedIdentifierInfo[] FindLinkRanges(string filePath, SourceRange range)
        {
            System.Collections.Generic.List<ILinkedIdentifierInfo> infos = new System.Collections.Generic.List<ILinkedIdentifierInfo>();

            ILinkedIdentifierInfo[] singleFileInfos = FindSingleFileLinkRanges(filePath, range);
            if (singleFileInfos != null)
                infos.AddRange(singleFileInfos);

            if (_Containers != null)
            {
                foreach (MultiDocumentLidContainer container in _Containers)
                {
                    ILinkedIdentifierInfo[] multiInfos = container.Find(filePath, range, LinkedIdentifierFindOptions.AllowContactRange);
                    if (multiInfos != null)
                        infos.AddRange(multiInfos);
                }
            }

            return infos.ToArray();
        }

        public void BreakAllLinksInRange(string filePath, SourceRange range)
        {
            BreakAllLinksInRange(filePath, range, LinkedIdentifierFindOptions.None);
        }

        /// <summary>
        /// Breaks links in the file's own linked identifier storage if the document is open, then
        /// asks each multi-document container to break its links in the same range.
        /// </summary>
        public void BreakAllLinksInRange(string filePath, SourceRange range, LinkedIdentifierFindOptions options)
        {
            if (string.IsNullOrEmpty(filePath))
                return;

            TextDocument document = CodeRush.Documents.Find(filePath) as TextDocument;
            if (document != null)
            {
                LinkedIdentifierStorage storage = CodeRush.LinkedIdentifiers.GetStorage(document) as LinkedIdentifierStorage;
                if (storage != null)
                    storage.BreakLinksInRange(range, options);
            }

            if(_Containers != null){
                // Loops over a copy so _Containers can change while the containers break their
                // links without invalidating the enumerator.
                ArrayList containers = new ArrayList(_Containers);

                foreach (MultiDocumentLidContainer container in containers)
                {
                    container.BreakAllLinksInRange(filePath, range, options);
                }
            }
        }

        /// <summary>
        /// Passes a committed edit of one link to every container along with the old and new text.
        /// </summary>
        public void CommitLinkChanges(ILinkedIdentifierInfo link, string oldText, string newText)
        {
            if (_Containers == null)
                return;

            bool unDoing = CodeRush.UndoStack.IsUndoing;
            bool reDoing = CodeRush.UndoStack.IsRedoing;

            // While the undo stack is undoing or redoing, commits are not passed to the containers
            // at all.
            if(unDoing || reDoing)
                return;

            foreach (MultiDocumentLidContainer container in _Containers)
            {
                container.Commit(link, oldText, newText);
            }
        }

        #region EventHandlers

        /// <summary>
        /// Closing the solution drops every container.
        /// </summary>
        void ehBeforeSolutionClosing()
        {
            Clear();
        }

        void ehDocumentActivated(DocumentEventArgs ea)
        {
            if (_Containers == null)
                return;

            foreach (MultiDocumentLidContainer container in _Containers)
            {
                // The document is cast to TextDocument, so a document of another kind reaches the
                // containers as null.
                container.ActivateDocument(ea.Document as DevExpress.CodeRush.Core.TextDocument);
            }
        }

        void ehDocumentClosing(DocumentEventArgs ea)
        {
            if (_Containers == null)
                return;

            foreach (MultiDocumentLidContainer container in _Containers)
            {
                container.CloseDocument(ea.Document as DevExpress.CodeRush.Core.TextDocument);
            }
        }

        void ehTextBufferAdded(TextBufferAddedEventArgs ea)
        {
            ITextBuffer sourceBuffer = ea.TextBuffer;
            if (sourceBuffer == null)
                return;

            // A buffer that arrives empty is recorded and, by the check below, is not offered to
            // the containers; CanHandleTextBufferChange later removes the entry when the buffer
            // gains content.
            if (sourceBuffer.Size == 0)
                _EmptyBuffers.Add(sourceBuffer, sourceBuffer);

            if (_Containers == null)
                return;

            if (_EmptyBuffers.Contains(sourceBuffer))
                return;

            foreach (MultiDocumentLidContainer container in _Containers)
            {
                container.AddTextBuffer(sourceBuffer);
            }
        }

        /// <summary>
        /// Changes are filtered by CanHandleTextBufferChange before the containers check, so the
        /// empty-buffer table is kept current even when no containers exist.
        /// </summary>
        void ehTextBufferChanged(TextBufferChangedEventArgs ea)
        {
            ITextBuffer sourceBuffer = ea.TextBuffer;

            if (!CanHandleTextBufferChange(sourceBuffer))
                return;

            if (_Containers == null)
                return;

            foreach (MultiDocumentLidContainer container in _Containers)
            {
                container.ChangeTextBuffer(ea);
            }
        }

        void ehTextBufferRemoving(TextBufferRemovingEventArgs ea)
        {
            ITextBuffer sourceBuffer = ea.TextBuffer;

            // The buffer leaves the empty-buffer table before the containers are told, keeping the
            // table from holding removed buffers.
            if (sourceBuffer != null)
            {
                if (_EmptyBuffers.ContainsKey(sourceBuffer))
                    _EmptyBuffers.Remove(sourceBuffer);
            }

            if (_Containers == null)
                return;

            foreach (MultiDocumentLidContainer container in _Containers)
            {
                container.RemoveTextBuffer(sourceBuffer);
            }
        }

        void ehLinkedIdentifierCommitted(LinkedIdentifierCommittedEventArgs ea)
        {
            CommitLinkChanges(ea.LinkedIdentifier, ea.OldText, ea.NewText);
        }

        /// <summary>
        /// Uses a snapshot because removing a link may change the container list.
        /// </summary>
        void ehLinkedIdentifierDispose(LinkedIdentifierEventArgs ea)
        {
            if (_Containers == null)
                return;
            MultiDocumentLidContainer[] containers = GetContainers();

            foreach (MultiDocumentLidContainer container in containers)
            {
                container.RemoveLink(ea.LinkedIdentifier);
            }
        }

        void ehLinkedIdentifierItemActivated(LinkedIdentifierEventArgs ea)
        {
            if (_Containers == null)
                return;

            MultiDocumentLidContainer[] containers = GetContainers();

            foreach (MultiDocumentLidContainer container in containers)
            {
                container.ActivateLink(ea.LinkedIdentifier);
            }
        }

        void ehLinkedIdentifierItemDeactivated(LinkedIdentifierEventArgs ea)
        {
            if (_Containers == null)
                return;

            MultiDocumentLidContainer[] containers = GetContainers();

            foreach (MultiDocumentLidContainer container in containers)
            {
                container.DeactivateLink(ea.LinkedIdentifier);
            }
        }

        /// <summary>
        /// For a physical file, reads its path with index 1, since EnvDTE's FileNames is one-based,
        /// and has each container drop storage for that path; any exception is logged and swallowed
        /// so the event source is not disturbed.
        /// </summary>
        void ehProjectItemRemoved(EnvDTE.ProjectItem projectItem)
        {
            if (projectItem == null)
                return;
            try {
                if (DevExpress.CodeRush.StructuralParser.EnvDTEUtils.IsPhysicalFile(projectItem)) {
                    string fullName = projectItem.get_FileNames((short)1);
                    MultiDocumentLidContainer[] containers = GetContainers();
                    foreach (MultiDocumentLidContainer container in containers) {
                        container.RemoveStorage(fullName);
                    }
                }
            } catch (System.Exception err) {

                DevExpress.CodeRush.Diagnostics.Core.Log.SendException(err);
            }
        }

        /// <summary>
        /// The project itself is not inspected; each container is asked to drop storages that are
        /// closed.
        /// </summary>
        void ehProjectRemoved(EnvDTE.Project project)
        {
            if (project == null)
                return;

            MultiDocumentLidContainer[] containers = GetContainers();
            foreach (MultiDocumentLidContainer container in containers)
            {
                container.RemoveClosedStorages();
            }
        }

        #endregion

        #region Command event handlers

        /// <summary>
        /// Opens a group only if none is active and counts it, so that AfterExpand closes only a
        /// group this command opened.
        /// </summary>
        private void txtCmdMultiLink_BeforeExpand(BeforeTextExpansionEventArgs ea)
        {
            if (this.ActiveContainerGroup == null)
            {
                OpenMultiLidContainerGroup();
                _ExpansionCounter++;
            }
        }

        /// <summary>
        /// Inserts the text at the insertion point and links the range between the point before and
        /// after the insert. Example: inserting "Foo" at column 10 gives the range from column 10
        /// to 13, added to the active group's container with id "Foo". Empty text inserts nothing.
        /// </summary>
        private void txtCmdMultiLink_Execute(DevExpress.CodeRush.Core.ExecuteTextCommandEventArgs ea)
        {
            string text = txtCmdMultiLink.Parameters.GetString("Text");
            if (CodeRush.StrUtil.IsNullOrEmpty(text))
                return;
            SourcePoint start = ea.InsertionPoint.ToSourcePoint();
            ea.InsertionPoint.Insert(text);
            SourcePoint end = ea.InsertionPoint.ToSourcePoint();

            SourceRange range = new SourceRange(start, end);
            LinkedIdentifier info = AddMultiLink(ea.TextDocument, range, text) as LinkedIdentifier;
            if(info!=null)
                _ExpandedLinks.Add(info);
        }

        /// <summary>
        /// With a count of 0, the group was opened elsewhere, so it stays open and only the
        /// collected links are finished. Otherwise the count goes down, and at 0 the group is
        /// closed and pushed as an undo unit. Example: BeforeExpand raises 0 to 1, Execute adds
        /// links, and AfterExpand lowers 1 to 0, then closes the group and makes the links
        /// pushable.
        /// </summary>
        private void txtCmdMultiLink_AfterExpand(AfterTextExpansionEventArgs ea)
        {
            if (_ExpansionCounter == 0)
            {
                MakeLinksPushable(_ExpandedLinks);
                _ExpandedLinks.Clear();
                return;
            }

            _ExpansionCounter --;
            if (_ExpansionCounter <= 0)
            {
                _ExpansionCounter = 0;
                CloseMultiLidContainerGroup();
                MakeLinksPushable(_ExpandedLinks);
                _ExpandedLinks.Clear();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Lazily creates the list and hooks events on first use; any code that reads _Containers
        /// directly has to allow for null.
        /// </summary>
        private ArrayList Containers
        {
            get
            {
                if (_Containers == null)
                {
                    _Containers = new ArrayList();
                    HookEvents();
                }
                return _Containers;
            }
        }

        /// <summary>
        /// The group on top of the stack, or null when no group is open.
        /// </summary>
        private MultiLidContainerGroup ActiveContainerGroup
        {
            get
            {
                if (_MultiLidGroupStack == null || _MultiLidGroupStack.Count == 0)
                    return null;
                return _MultiLidGroupStack.Peek() as MultiLidContainerGroup;
            }
        }

        public static MultiDocumentLidEnginePlugIn Instance { get { return _Instance; }}

        #endregion
    }
}
