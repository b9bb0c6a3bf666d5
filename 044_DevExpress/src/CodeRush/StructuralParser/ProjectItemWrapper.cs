/*
 * Wraps an EnvDTE ProjectItem and forwards every member to it unchanged, except Properties.
 * Properties is handed out as a PropertiesWrapper built lazily over the item's own properties.
 * Wrap is the entry point and maps null to null. The setters on IsDirty, Name and Saved write
 * straight through to the wrapped item.
 */
using EnvDTE;
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	class ProjectItemWrapper : ProjectItem
	{
		/// <summary>
		/// Each forwarding member reads this field without a check, and Wrap never passes null to
		/// the constructor.
		/// </summary>
		private ProjectItem _ProjectItem;
		public ProjectItemWrapper(ProjectItem projectItem)
		{
			_ProjectItem = projectItem;
		}

		public ProjectItems Collection
		{
			get { return _ProjectItem.Collection; }
		}

		public ConfigurationManager ConfigurationManager
		{
			get { return _ProjectItem.ConfigurationManager; }
		}

		public Project ContainingProject
		{
			get { return _ProjectItem.ContainingProject; }
		}

		public DTE DTE
		{
			get { return _ProjectItem.DTE; }
		}

		public Document Document
		{
			get { return _ProjectItem.Document; }
		}

		public string ExtenderCATID
		{ 
			get { return _ProjectItem.ExtenderCATID; }
		}

		public object ExtenderNames
		{
			get { return _ProjectItem.ExtenderNames; }
		}

		public FileCodeModel FileCodeModel
		{
			get { return _ProjectItem.FileCodeModel; }
		}

		public short FileCount
		{
			get { return _ProjectItem.FileCount; }
		}

		public bool IsDirty
		{
			get { return _ProjectItem.IsDirty; }
			set { _ProjectItem.IsDirty = value; }
		}

		public string Kind
		{
			get { return _ProjectItem.Kind; }
		}

		public string Name
		{
			get { return _ProjectItem.Name; }
			set { _ProjectItem.Name = value; }
		}

		public object Object
		{
			get { return _ProjectItem.Object; }
		}

		public ProjectItems ProjectItems
		{
			get { return _ProjectItem.ProjectItems; }
		}

		/// <summary>
		/// Created on first access and reused afterward; while the wrapped item's Properties is
		/// null, the getter returns null and tries again on the next call.
		/// </summary>
		PropertiesWrapper _PropertiesWrapper;
		public Properties Properties
		{
			get {
				if (_PropertiesWrapper == null && _ProjectItem.Properties != null)
				{
					_PropertiesWrapper = new PropertiesWrapper(_ProjectItem.Properties);
				}
				return _PropertiesWrapper;
			}
		}

		public bool Saved
		{
			get { return _ProjectItem.Saved; }
			set { _ProjectItem.Saved = value; }
		}

		public Project SubProject
		{
			get { return _ProjectItem.SubProject; }
		}

		public object get_Extender(string ExtenderName)
		{
			return _ProjectItem.get_Extender(ExtenderName);
		}

		public string get_FileNames(short index)
		{
			return _ProjectItem.get_FileNames(index);
		}

		/// <summary>
		/// Default view kinds are handed unchanged to the wrapped item.
		/// </summary>
		public bool get_IsOpen(string ViewKind = "{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}")
		{
			return _ProjectItem.get_IsOpen(ViewKind);
		}

		public void Delete()
		{
			_ProjectItem.Delete();
		}

		public void ExpandView()
		{
			_ProjectItem.ExpandView();
		}

		public Window Open(string ViewKind = "{00000000-0000-0000-0000-000000000000}")
		{
			return _ProjectItem.Open(ViewKind);
		}

		public void Remove()
		{
			_ProjectItem.Remove();
		}

		public void Save(string FileName = "")
		{
			_ProjectItem.Save(FileName);
		}

		public bool SaveAs(string NewFileName)
		{
			return _ProjectItem.SaveAs(NewFileName);
		}

		public static ProjectItem Wrap(ProjectItem projectItem)
		{
			if (projectItem == null)
				return null;

			return new ProjectItemWrapper(projectItem);
		}
	}
}
