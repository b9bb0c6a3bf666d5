/*
 * Wraps one plug-in assembly as a grid row. Read-only properties pass through the assembly's
 * details and fall back to defaults when it is null, while the load type and the two disable flags
 * are held as local edits. Setting one of these raises an ItemChanged notification on the owning
 * record list. The IEditableObject methods snapshot and restore those edits, and SaveChanges
 * writes them back to the assembly.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using System.ComponentModel;

namespace DX_PlugInManager
{
	public class GridIBindingListRecord : IEditableObject
	{
		IPlugInAssembly _Assembly;
		/// <summary>
		/// Stays FirstUse unless it is set or copied; the LoadType getter reports Immediate instead
		/// whenever there is no assembly.
		/// </summary>
		private PlugInLoadType _LoadType = PlugInLoadType.FirstUse;
		private bool _LoadDisable;
		private bool _LoadDisableAfterRestart;
		private bool _CommunityAssembly;

		/// <summary>
		/// Owning list, set only by the list constructor; without it, change notifications and the
		/// removal in CancelEdit are skipped.
		/// </summary>
		GridIBindingListRecords fRecords;
		/// <summary>
		/// False until EndEdit is called; CancelEdit removes an uncommitted record from its list.
		/// </summary>
		bool committed;

		public GridIBindingListRecord()
		{
			_Assembly = null;
		}

		public GridIBindingListRecord(IPlugInAssembly assembly, bool communityAssembly)
		{
			_Assembly = assembly;

			// With no assembly the flags keep their defaults and the community flag stays false.
			if (assembly == null)
				return;

			_LoadDisable = (_Assembly.LoadAbility == LoadAbilityType.Disable);
			_LoadDisableAfterRestart = (_Assembly.LoadAbilityAfterRestart == LoadAbilityType.Disable);
			_LoadType = _Assembly.LoadType;
			_CommunityAssembly = communityAssembly;
		}

		/// <summary>
		/// Rows created with this constructor have no assembly, so their pass-through properties
		/// return the defaults.
		/// </summary>
		public GridIBindingListRecord(GridIBindingListRecords fRecords)
		{
			this.fRecords = fRecords;
			this.committed = false;
		}

		public IPlugInAssembly lPlugInAssembly
		{
			get { return _Assembly; }
		}

		public string AssemblyDescription
		{
			get
			{
				if (_Assembly == null)
					return String.Empty;

				return _Assembly.AssemblyDescription;
			}
		}

		public string AssemblyName
		{
			get
			{
				if (_Assembly == null)
					return String.Empty;

				return _Assembly.AssemblyName;
			}
		}

		public string AssemblyTitle
		{
			get
			{
				if (_Assembly == null)
					return String.Empty;

				return _Assembly.AssemblyTitle;
			}
		}

		public ZenmeRixAssemblyType AssemblyType
		{
			get
			{
				if (_Assembly == null)
					return ZenmeRixAssemblyType.DevExpress;

				return _Assembly.AssemblyType;
			}
		}

		public string FileName
		{
			get
			{
				if (_Assembly == null)
					return String.Empty;

				return _Assembly.FileName;
			}
		}

		public bool Loaded
		{
			get
			{
				if (_Assembly == null)
					return false;

				return _Assembly.Loaded;
			}
		}

		public string LoadTime
		{
			get
			{
				// Formatted with six decimals, so 0.25 becomes "0.250000"; no assembly gives
				// "0.0".
				if (_Assembly == null)
					return "0.0";

				return _Assembly.LoadTime.ToString("F6");
			}
		}

		public PlugInLoadType LoadType
		{
			get
			{
				if (_Assembly == null)
					return PlugInLoadType.Immediate;

				return _LoadType;
			}

			set
			{
				_LoadType = value;

				OnListChanged();
			}
		}

		public string Name
		{
			get
			{
				if (_Assembly == null)
					return String.Empty;

				return _Assembly.ToString();
			}
		}

		public PlugInState State
		{
			get
			{
				if (_Assembly == null)
					return PlugInState.NotLoaded;

				return _Assembly.State;
			}
		}

		public bool LoadDisable
		{
			get { return _LoadDisable; }

			set
			{
				_LoadDisable = value;

				OnListChanged();
			}

		}

		public bool LoadDisableAfterRestart
		{
			get { return _LoadDisableAfterRestart; }

			set
			{
				_LoadDisableAfterRestart = value;

				OnListChanged();
			}
		}

		public EvaluationStatus EvalStatus
		{
			get
			{
				if (_Assembly == null)
					return EvaluationStatus.NotEvaluated;

				// An assembly that is not loaded is reported as NotEvaluated whatever status it
				// holds.
				if (_Assembly.Loaded)
					return _Assembly.EvaluationStatus;
				else
					return EvaluationStatus.NotEvaluated;
			}
		}

		public string AssemblyVersion
		{
			get
			{
				if (_Assembly == null)
					return String.Empty;

				return _Assembly.AssemblyVersion;
			}
		}

		public string Community
		{
			get
			{
				// DevExpress assemblies, including the default returned when there is no assembly,
				// are never community; other assemblies follow the flag given to the constructor.
				if (AssemblyType == ZenmeRixAssemblyType.DevExpress)
					return "No";

				if (_CommunityAssembly)
					return "Yes";

				return "No";
			}
		}
		//end of properties

		private void OnListChanged()
		{
			if (fRecords == null)
				return;

			// The record's current position in the list tells listeners which item changed.
			int index = fRecords.IndexOf(this);

			fRecords.OnListChanged(new System.ComponentModel.ListChangedEventArgs(ListChangedType.ItemChanged, index));
		}

		//IEditableObject methods
		public void Assign(GridIBindingListRecord rec)
		{
			// Copies the assembly together with the load type and disable flags.
			this._Assembly = rec._Assembly;
			// The community flag, the list link and the edit state are left unchanged.
			this._LoadType = rec._LoadType;
			this._LoadDisable = rec._LoadDisable;
			this._LoadDisableAfterRestart = rec._LoadDisableAfterRestart;
		}

		private GridIBindingListRecord fRecordCache;

		/// <summary>
		/// Created on the first BeginEdit and reused for every later edit session of this record.
		/// </summary>
		GridIBindingListRecord RecordCache
		{
			get
			{
				if (fRecordCache == null)
					fRecordCache = new GridIBindingListRecord();
				return fRecordCache;
			}
		}

		bool editing = false;

		public void BeginEdit()
		{
			// Snapshots the editable fields so that CancelEdit can restore them.
			this.editing = true;
			RecordCache.Assign(this);
		}

		public void CancelEdit()
		{
			// An uncommitted record is removed first; then, if an edit was begun, its fields are
			// restored from the snapshot without raising a change notification.
			if (!this.committed && fRecords != null)
				((System.Collections.IList)fRecords).Remove(this);
			if (this.editing)
				this.Assign(RecordCache);
		}

		public void EndEdit()
		{
			// EndEdit keeps the edits in memory only; they reach the assembly through SaveChanges.
			this.committed = true;
			this.editing = false;
		}

		public void SaveChanges()
		{
			if (_Assembly == null)
				return;

			// Each flag maps true to Disable and false to Enable, so saving writes all three
			// settings whether or not they changed.
			if (_LoadDisable)
				_Assembly.LoadAbility = LoadAbilityType.Disable;
			else
				_Assembly.LoadAbility = LoadAbilityType.Enable;

			if (_LoadDisableAfterRestart)
				_Assembly.LoadAbilityAfterRestart = LoadAbilityType.Disable;
			else
				_Assembly.LoadAbilityAfterRestart = LoadAbilityType.Enable;

			_Assembly.LoadType = _LoadType;
		}
	}
}
