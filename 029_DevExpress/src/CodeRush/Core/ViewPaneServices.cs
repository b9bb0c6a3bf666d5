/*
 * Registers view pane types by ID and creates one instance of each on first use. Registration
 * fills a lazily created ID-to-type table. The first read of All or ByID instantiates every
 * registered type and caches the panes in both forms. FinalizeService drops all three tables, so
 * later access starts empty.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.Core
{
	public class ViewPaneServices : Service
	{
		/// <summary>
		/// The registration table, created on first access through ViewPaneTypesByID.
		/// </summary>
		private Hashtable _ViewPaneTypesByID;
		private Hashtable _ViewPanesByID;
		private ViewPaneCollection _AllPanes;

		protected internal override void InitializeService(InitializeCause cause)
		{
		}

		protected internal override void FinalizeService(FinalizeCause cause)
		{
			_ViewPaneTypesByID = null;
			_ViewPanesByID = null;
			_AllPanes = null;
		}

		protected internal override string Name { get { return "ViewPane"; } }

		private void AddViewPaneType(string paneID)
		{
			AddViewPaneType(new ViewPaneType(paneID));
		}

		/// <summary>
		/// Hashtable.Add throws on a duplicate ID, so callers check for an existing entry first.
		/// </summary>
		private void AddViewPaneType(ViewPaneType paneType)
		{
			if (paneType == null)
				throw new ArgumentNullException("paneType");
			ViewPaneTypesByID.Add(paneType.PaneID, paneType);
		}

		private bool ContainsPane(string paneID)
		{
			if (paneID == null)
				throw new ArgumentNullException("paneID");
			return ViewPaneTypesByID.ContainsKey(paneID);
		}

		/// <summary>
		/// Both caches are assigned only after every pane has been built. If a constructor throws,
		/// the fields stay null and the next access tries again. Types registered after the caches
		/// exist do not get panes until the caches are cleared.
		/// </summary>
		private void CreateViewPanes()
		{
			Hashtable panesByID = DictionaryFactory.CreateAdaptiveHash();
			ViewPaneCollection allPanes = new ViewPaneCollection();
			// create new instance of each pane type
			foreach (ViewPaneType paneType in ViewPaneTypesByID.Values)
			{
				ViewPaneBase pane = (ViewPaneBase)Activator.CreateInstance(paneType.RealType);
				allPanes.Add(pane);
				panesByID.Add(paneType.PaneID, pane);
			}
			_ViewPanesByID = panesByID;
			_AllPanes = allPanes;
		}

		/// <summary>
		/// Building a ViewPaneType checks the type, so this throws for a class that does not derive
		/// from ViewPaneBase or lacks ViewPaneIDAttribute.
		/// </summary>
		private string GetID(Type paneType)
		{
			ViewPaneType type = new ViewPaneType(paneType);
			return type.PaneID;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Register(Type paneType)
		{
			// There are three cases. An unknown ID is added and passed to the loader engine. An
			// existing entry for which IsProxy is true is given its real type. Anything else is
			// logged as a duplicate.
			ViewPaneType pType = (ViewPaneType)ViewPaneTypesByID[GetID(paneType)];
			if (pType == null)
			{
				ViewPaneType newPaneType = new ViewPaneType(paneType);
				AddViewPaneType(newPaneType);
				CodeRush.LoaderEngine.RegisterViewPane(newPaneType);
			}
			else if (pType.IsProxy())
				pType.SetRealType(paneType);
			else
				LogBase<Log>.SendWarning("ViewPane \"{0}\" already registered.", GetID(paneType));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Register(string paneID)
		{
			// Registering by ID alone adds a placeholder type, which a later Register(Type) with
			// the same ID can complete.
			ViewPaneType paneType = (ViewPaneType)ViewPaneTypesByID[paneID];
			if (paneType == null)
				AddViewPaneType(paneID);
			else
				LogBase<Log>.SendWarning("ViewPane \"{0}\" already registered.", paneID);
		}

		private Hashtable ViewPaneTypesByID
		{
			get
			{
				if (_ViewPaneTypesByID == null)
					_ViewPaneTypesByID = DictionaryFactory.CreateAdaptiveHash();
				return _ViewPaneTypesByID;
			}
		}

		public ViewPaneCollection All
		{
			get
			{
				if (_AllPanes == null)
					CreateViewPanes();
				return _AllPanes;
			}
		}

		public Hashtable ByID
		{
			get
			{
				if (_ViewPanesByID == null)
					CreateViewPanes();
				return _ViewPanesByID;
			}
		}
	}
}
