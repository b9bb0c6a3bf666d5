/*
 * Tags a tree-list node with a project file path. The constructor derives a display name and a
 * lowercase extension from that path once. The tag then shows the name as its text and picks a
 * state image from the extension.
 */
using System;
using System.IO;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.CodeRush.UserControls;

namespace CR_DuplicateCodeUI
{
	public class ProjectTreeListNodeTag : ZenmeRixAbstactTreeListNodeTag
	{
		private const string StrUnknown = "Unknown";
		private string _ProjectName;
		private string _ProjectType;
		private string _ProjectPath;

		public ProjectTreeListNodeTag(TreeListNode treeNode, string projectPath)
			: base(treeNode)
		{
			_ProjectPath = projectPath;
			CalcDisplayText();
		}

		/// <summary>
		/// Example: "src\App.CSPROJ" gives name "App" and type ".csproj"; a null or empty path
		/// leaves "Unknown" and an empty type.
		/// </summary>
		private void CalcDisplayText()
		{
			string path = _ProjectPath;
			string type = String.Empty;
			string name = StrUnknown;
			if (!string.IsNullOrEmpty(path))
			{
				type = Path.GetExtension(path);
				name = Path.GetFileNameWithoutExtension(path);
			}

			_ProjectName = name;
			_ProjectType = type;
			if (_ProjectType != null)
				_ProjectType = _ProjectType.ToLower();
		}

		/// <summary>
		/// Because the type is lowercased, ".VBPROJ" also matches; any other extension, or none,
		/// falls back to the unknown image.
		/// </summary>
		private int GetProjectStateImageIndex()
		{
			if (String.IsNullOrEmpty(this._ProjectType))
				return 193; //TreeListStateImages::StateUnknown

			if (_ProjectType == ".csproj")
				return 54; //StateCSharpProject

			if (_ProjectType == ".vbproj")
				return 55; //StateVBProject

			return 193; //StateUnknown
		}

		public override string DisplayText
		{
			get
			{
				return _ProjectName;
			}
		}

		public override int StateImageIndex
		{
			get
			{
				return GetProjectStateImageIndex();
			}
		}

	}
}
