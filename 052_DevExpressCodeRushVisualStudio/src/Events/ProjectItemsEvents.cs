/*
 * Listens to one project-items event source, looked up by name through the DTE Events object, and
 * forwards item added, removed and renamed notifications to IVSEvents, passing the old name along
 * on rename. When the services object, its DTE or the named object is missing, or the object is
 * not a ProjectItemsEvents, no handler is attached and the instance stays silent. The nested
 * _DTE_, _Events_ and _Events_2 types declare dual COM interfaces with fixed GUIDs and dispatch
 * IDs. Each of their methods returns the raw HRESULT as an int and hands its value back through an
 * out parameter.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.VisualStudio.Events
{
	class ProjectItemsEvents
	{
		private readonly IVSEvents vsEvents;
		private readonly IVsServices vsServices;
		/// <summary>
		/// Holds the environment's event source object for project items of one language, named by
		/// projectItemsEventsName (e.g. "CSharpProjectItemsEvents").
		/// </summary>
		private EnvDTE.ProjectItemsEvents projectItemsEvents;
		/// <summary>
		/// Stored from the constructor as given; the name of the DTE events object to listen to.
		/// </summary>
		private string projectItemsEventsName;

		public ProjectItemsEvents(IVSEvents vsEvents, IVsServices vsServices, string projectItemsEventsName)
		{
			this.projectItemsEventsName = projectItemsEventsName;
			this.vsEvents = vsEvents;
			this.vsServices = vsServices;
			if (vsServices != null)
			{
				var dte = vsServices.DTE;
				// The null-conditional covers a services object whose DTE is null, and the as cast
				// yields null both for an unknown name and for an object of another type, so both
				// cases fall through to the early return below.
				projectItemsEvents = dte?.Events.GetObject(projectItemsEventsName) as EnvDTE.ProjectItemsEvents;
			}
			if (projectItemsEvents == null)
				return;
			projectItemsEvents.ItemAdded += ProjectItemsObject_ItemAdded;
			projectItemsEvents.ItemRemoved += ProjectItemsObject_ItemRemoved;
			projectItemsEvents.ItemRenamed += ProjectItemsObject_ItemRenamed;
		}

		private void ProjectItemsObject_ItemAdded(ProjectItem projectItem)
		{
			vsEvents.RaiseProjectItemAdded(projectItem);
		}

		private void ProjectItemsObject_ItemRemoved(ProjectItem projectItem)
		{
			vsEvents.RaiseProjectItemRemoved(projectItem);
		}

		/// <summary>
		/// The old name is forwarded unchanged next to the item, so listeners can relate the item
		/// to its previous name.
		/// </summary>
		private void ProjectItemsObject_ItemRenamed(ProjectItem projectItem, string oldName)
		{
			vsEvents.RaiseProjectItemRenamed(projectItem, oldName);
		}


		/// <summary>
		/// Dual interface: callable through IDispatch by DispId and through the vtable, whose slot
		/// order is the declaration order below. Inserting, removing or reordering members shifts
		/// every later slot and misroutes vtable calls, while the fixed GUID pins the interface
		/// identity.
		/// </summary>
		[InterfaceType(ComInterfaceType.InterfaceIsDual)]
		[Guid("04A72314-32E9-48E2-9B87-A63603454F3E")]
		[ComVisible(true)]
		public interface _DTE_
		{
			/// <summary>
			/// PreserveSig keeps the HRESULT as the int return instead of turning failures into
			/// exceptions. A caller must check it before trusting the out value.
			/// </summary>
			[DispId(0)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Name([MarshalAs(UnmanagedType.BStr)] out string lpbstrReturn);
			[DispId(10)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int FileName([MarshalAs(UnmanagedType.BStr)] out string lpbstrReturn);
			[DispId(100)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Version([MarshalAs(UnmanagedType.BStr)] out string lpbstrReturn);
			/// <summary>
			/// Members marshalled as IDispatch come back as late-bound objects the caller must
			/// cast. Members marshalled as Interface come back as the named EnvDTE type.
			/// </summary>
			[DispId(108)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int CommandBars([MarshalAs(UnmanagedType.IDispatch)] out object ppcbs);
			[DispId(110)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Windows([MarshalAs(UnmanagedType.Interface)] out EnvDTE.Windows ppwnsVBWindows);
			/// <summary>
			/// Returns the _Events_ interface declared below, so the event-source getters can be
			/// reached from here without the EnvDTE wrapper types.
			/// </summary>
			[DispId(111)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Events([MarshalAs(UnmanagedType.Interface)] out _Events_ ppevtEvents);
			[DispId(200)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int AddIns([MarshalAs(UnmanagedType.IDispatch)] out object lpppAddIns);
			[DispId(204)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int MainWindow([MarshalAs(UnmanagedType.Interface)] out EnvDTE.Window ppwin);
			[DispId(205)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int ActiveWindow([MarshalAs(UnmanagedType.Interface)] out EnvDTE.Window ppwinActive);
			[DispId(207)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Quit();
			/// <summary>
			/// This and the next declaration share DispId 208: the out form reads the display mode
			/// and the [In] form passes one in, giving two vtable slots for one dispatch member.
			/// </summary>
			[DispId(208)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int DisplayMode(out EnvDTE.vsDisplay lpDispMode);
			[DispId(208)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int DisplayMode([In] EnvDTE.vsDisplay lpDispMode);
			[DispId(209)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Solution([MarshalAs(UnmanagedType.IDispatch)] out object ppSolution);
			[DispId(210)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Commands([MarshalAs(UnmanagedType.Interface)] out object ppCommands);
			/// <summary>
			/// Same name-based lookup shape as _Events_.GetObject: a BStr name in and an IDispatch
			/// object out.
			/// </summary>
			[DispId(211)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int GetObject([In] [MarshalAs(UnmanagedType.BStr)] string Name, [MarshalAs(UnmanagedType.IDispatch)] out object ppObject);
			[DispId(212)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Properties([In] [MarshalAs(UnmanagedType.BStr)] string Category, [In] [MarshalAs(UnmanagedType.BStr)] string Page, [MarshalAs(UnmanagedType.Interface)] out EnvDTE.Properties ppObject);
			[DispId(213)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int SelectedItems([MarshalAs(UnmanagedType.IDispatch)] out object ppSelectedItems);
			[DispId(214)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int CommandLineArguments([MarshalAs(UnmanagedType.BStr)] out string lpbstrReturn);
			[DispId(215)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int OpenFile([In] [MarshalAs(UnmanagedType.BStr)] string ViewKind, [In] [MarshalAs(UnmanagedType.BStr)] string FileName, [MarshalAs(UnmanagedType.IDispatch)] out object ppwin);
			[DispId(216)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int IsOpenFile([In] [MarshalAs(UnmanagedType.BStr)] string ViewKind, [In] [MarshalAs(UnmanagedType.BStr)] string FileName, [MarshalAs(UnmanagedType.VariantBool)] out bool lpfReturn);
			[DispId(217)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int DTE([MarshalAs(UnmanagedType.Interface)] out EnvDTE.DTE lppaReturn);
			[DispId(218)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int LocaleID(out int lpReturn);
			[DispId(219)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int WindowConfigurations([MarshalAs(UnmanagedType.IDispatch)] out object WindowConfigurationsObject);
			[DispId(220)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Documents([MarshalAs(UnmanagedType.IDispatch)] out object ppDocuments);
			[DispId(221)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int ActiveDocument([MarshalAs(UnmanagedType.IDispatch)] out object ppDocument);
			[DispId(222)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int ExecuteCommand([In] [MarshalAs(UnmanagedType.BStr)] string CommandName, [In] [MarshalAs(UnmanagedType.BStr)] string CommandArgs);
			[DispId(223)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Globals([MarshalAs(UnmanagedType.IDispatch)] out object ppGlobals);
			[DispId(225)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int StatusBar([MarshalAs(UnmanagedType.IDispatch)] out object ppStatusBar);
			[DispId(226)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int FullName([MarshalAs(UnmanagedType.BStr)] out string lpbstrReturn);
			/// <summary>
			/// Like DisplayMode, UserControl is declared as a read and a write pair under one
			/// DispId.
			/// </summary>
			[DispId(227)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int UserControl([MarshalAs(UnmanagedType.VariantBool)] out bool UserControl);
			[DispId(227)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int UserControl([In] [MarshalAs(UnmanagedType.VariantBool)] bool HasControl);
			[DispId(228)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int ObjectExtenders([MarshalAs(UnmanagedType.IDispatch)] out object ppObjectExtenders);
			[DispId(229)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Find([MarshalAs(UnmanagedType.IDispatch)] out object ppFind);
			[DispId(230)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Mode(out EnvDTE.vsIDEMode pVal);
			/// <summary>
			/// ContextParams crosses as a SAFEARRAY of VARIANTs and is passed by reference, so the
			/// callee may replace the array seen by the caller.
			/// </summary>
			[DispId(232)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int LaunchWizard([In] [MarshalAs(UnmanagedType.BStr)] string VSZFile, [In] [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
				ref object[] ContextParams, [Out] EnvDTE.wizardResult pResult);
			[DispId(233)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int ItemOperations([MarshalAs(UnmanagedType.IDispatch)] out object ppItemOperations);
			[DispId(235)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int UndoContext([MarshalAs(UnmanagedType.IDispatch)] out object ppUndoContext);
			[DispId(236)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Macros([MarshalAs(UnmanagedType.IDispatch)] out object ppMacros);
			/// <summary>
			/// UnmanagedType.Struct on an object marshals it as a VARIANT, unlike the
			/// IDispatch-typed outs around it, so the result may hold more than an interface
			/// pointer.
			/// </summary>
			[DispId(237)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int ActiveSolutionProjects([MarshalAs(UnmanagedType.Struct)] out object pProjects);
			[DispId(238)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int MacrosIDE([MarshalAs(UnmanagedType.Interface)] out EnvDTE.DTE pDTE);
			[DispId(239)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int RegistryRoot([MarshalAs(UnmanagedType.BStr)] out string pVal);
			[DispId(240)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Application([MarshalAs(UnmanagedType.Interface)] out EnvDTE.DTE pVal);
			[DispId(241)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int ContextAttributes([MarshalAs(UnmanagedType.IDispatch)] out object ppVal);
			[DispId(242)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int SourceControl([MarshalAs(UnmanagedType.IDispatch)] out object ppVal);
			/// <summary>
			/// Read and write pair under DispId 243, matching the DisplayMode and UserControl
			/// pattern.
			/// </summary>
			[DispId(243)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int SuppressUI([MarshalAs(UnmanagedType.VariantBool)] out bool pVal);
			[DispId(243)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int SuppressUI([In] [MarshalAs(UnmanagedType.VariantBool)] bool Suppress);
			[DispId(244)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Debugger([MarshalAs(UnmanagedType.IDispatch)] out object ppDebugger);
			[DispId(245)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int SatelliteDLLPath([In] [MarshalAs(UnmanagedType.BStr)] string Path, [In] [MarshalAs(UnmanagedType.BStr)] string Name, [MarshalAs(UnmanagedType.BStr)] out string pFullPath);
			[DispId(246)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int Edition([MarshalAs(UnmanagedType.BStr)] out string ProductEdition);
		}

		/// <summary>
		/// Dual interface whose members each produce an event-source object as an IDispatch out
		/// parameter. Filter arguments are marked Optional so callers may leave them out, and
		/// vtable order follows declaration order here too.
		/// </summary>
		[InterfaceType(ComInterfaceType.InterfaceIsDual)]
		[Guid("134170F8-93B1-42DD-9F89-A2AC7010BA07")]
		[ComVisible(true)]
		public interface _Events_
		{
			[DispId(205)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int CommandBarEvents([In] [MarshalAs(UnmanagedType.IDispatch)] object CommandBarControl, [MarshalAs(UnmanagedType.IDispatch)] out object prceNew);
			/// <summary>
			/// The Guid and ID pair is the optional filter choosing which commands the returned
			/// event source reports on.
			/// </summary>
			[DispId(300)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int CommandEvents([In] [Optional] [MarshalAs(UnmanagedType.BStr)] string Guid, [In] [Optional] int ID, [MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(301)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int SelectionEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(302)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int SolutionEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(303)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int BuildEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			/// <summary>
			/// The window filter is an optional IDispatch argument, and the same pattern is used by
			/// the document and text-editor event getters.
			/// </summary>
			[DispId(304)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int WindowEvents([In] [Optional] [MarshalAs(UnmanagedType.IDispatch)] object WindowFilter, [MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(305)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int OutputWindowEvents([In] [Optional] [MarshalAs(UnmanagedType.BStr)] string Pane, [MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(306)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int FindEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppFindEvents);
			[DispId(307)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int TaskListEvents([In] [Optional] [MarshalAs(UnmanagedType.BStr)] string Filter, [MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(308)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int DTEEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(309)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int DocumentEvents([In] [Optional] [MarshalAs(UnmanagedType.IDispatch)] object Document, [MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(310)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int SolutionItemsEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppeNew);
			[DispId(311)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int MiscFilesEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppeNew);
			[DispId(312)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int DebuggerEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppeNew);
			[DispId(313)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int TextEditorEvents([In] [Optional] [MarshalAs(UnmanagedType.IDispatch)] object TextDocumentFilter, [MarshalAs(UnmanagedType.IDispatch)] out object ppeNew);
			/// <summary>
			/// Name-based lookup matching the Events.GetObject call made by the constructor above
			/// through the EnvDTE types.
			/// </summary>
			[DispId(314)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int GetObject([In] [MarshalAs(UnmanagedType.BStr)] string Name, [MarshalAs(UnmanagedType.IDispatch)] out object ppObject);
		}

		/// <summary>
		/// Extends _Events_ under its own GUID. In .NET COM interop a derived interface's vtable is
		/// built only from the members it declares. Every inherited member is therefore redeclared
		/// with new, first and in the base order with the same DispIds, so the slots line up with
		/// the base layout.
		/// </summary>
		[InterfaceType(ComInterfaceType.InterfaceIsDual)]
		[Guid("BED31E8C-F845-4397-AF13-6B82A6996C0D")]
		[ComVisible(true)]
		public interface _Events_2 : _Events_
		{
			/// <summary>
			/// Signatures and DispIds must stay identical to those in _Events_; any difference in
			/// order or shape breaks slot alignment for callers using the base layout.
			/// </summary>
			[DispId(205)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int CommandBarEvents([In] [MarshalAs(UnmanagedType.IDispatch)] object CommandBarControl, [MarshalAs(UnmanagedType.IDispatch)] out object prceNew);
			[DispId(300)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int CommandEvents([In] [Optional] [MarshalAs(UnmanagedType.BStr)] string Guid, [In] [Optional] int ID, [MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(301)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int SelectionEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(302)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int SolutionEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(303)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int BuildEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(304)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int WindowEvents([In] [Optional] [MarshalAs(UnmanagedType.IDispatch)] object WindowFilter, [MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(305)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int OutputWindowEvents([In] [Optional] [MarshalAs(UnmanagedType.BStr)] string Pane, [MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(306)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int FindEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppFindEvents);
			[DispId(307)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int TaskListEvents([In] [Optional] [MarshalAs(UnmanagedType.BStr)] string Filter, [MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(308)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int DTEEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(309)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int DocumentEvents([In] [Optional] [MarshalAs(UnmanagedType.IDispatch)] object Document, [MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
			[DispId(310)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int SolutionItemsEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppeNew);
			[DispId(311)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int MiscFilesEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppeNew);
			[DispId(312)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int DebuggerEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppeNew);
			[DispId(313)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int TextEditorEvents([In] [Optional] [MarshalAs(UnmanagedType.IDispatch)] object TextDocumentFilter, [MarshalAs(UnmanagedType.IDispatch)] out object ppeNew);
			[DispId(314)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			new int GetObject([In] [MarshalAs(UnmanagedType.BStr)] string Name, [MarshalAs(UnmanagedType.IDispatch)] out object ppObject);
			/// <summary>
			/// The only member beyond the base set, placed after all the redeclared ones so it
			/// takes the next slot and DispId 400. Its IDispatch result is the project-items event
			/// source.
			/// </summary>
			[DispId(400)]
			[MethodImpl(MethodImplOptions.PreserveSig)]
			int ProjectItemsEvents([MarshalAs(UnmanagedType.IDispatch)] out object ppceNew);
		}
	}
}
