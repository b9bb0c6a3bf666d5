/*
 * Builds, saves and searches a list of the texts shown on an options page. CalcIndex walks the
 * page's control tree, including every node of any tree list, and records the owning assembly's
 * file name and last write time. Write and ReadFrom move that data through a binary stream in a
 * fixed field order. HasValidSignature tells whether the stored timestamp still matches the
 * assembly, and ContainsText does a substring search over the upper-cased texts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.Loader;

namespace ValbeTix
{
	class OptionsPageTextIndex
	{
		#region Fields

		string _PageName;
		string _OptionPageType;
		string _PluginName;
		DateTime _FileLastWriteTime;
		List<string> _TextItems;

		#endregion

		#region Constructors

		/// <summary>
		/// Private, so instances come only from CalcIndex or ReadFrom; the page name is never in
		/// the stream and is supplied separately.
		/// </summary>
		OptionsPageTextIndex(string pageName)
		{
			_PageName = pageName;
			_TextItems = new List<string>();
		}

		#endregion

		#region Private functions

		bool ContainsText(string text, string searchText)
		{
			if(string.IsNullOrEmpty(text))
				return false;
			// Only the item is upper-cased, so searchText must already be upper case: "Save"
			// matches "SAV" but not "Sav".
			return text.ToUpper().IndexOf(searchText) != -1;
		}

		void Read(BinaryReader reader)
		{
			// A null reader leaves the index with only its page name and an empty text list.
			if (reader == null)
				return;

			// Field order must mirror Write: plugin name, page type name, timestamp as a binary
			// Int64, item count, then each item.
			_PluginName = reader.ReadString();
			_OptionPageType = reader.ReadString();
			_FileLastWriteTime = DateTime.FromBinary(reader.ReadInt64());

			_TextItems = new List<string>();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string str = reader.ReadString();
				_TextItems.Add(str);
			}
		}

		#endregion

		#region Static functions

		static DateTime GetPluginLastWriteTime(string pluginName)
		{
			// Returns DateTime.MinValue when no name is given or the loader cannot locate the
			// plugin, and HasValidSignature compares that like any other time.
			if (string.IsNullOrEmpty(pluginName))
				return DateTime.MinValue;

			string pathToAssembly;
			if (LoaderEngine.FindPlugIn(pluginName, out pathToAssembly))
			{
				DevExpress.ZenmeRix.Loader.LoaderEngine engine = (DevExpress.ZenmeRix.Loader.LoaderEngine)CodeRush.LoaderEngine;
				PlugInAssembly plugin = engine.FindPlugInAssembly(pathToAssembly);
				return plugin.FileLastWriteTime;
			}
			return DateTime.MinValue;
		}

		static IEnumerable<string> CollectControlsText(Control control)
		{
			List<string> result = new List<string>();
			if (control == null)
				return result;
			// Empty captions are skipped; a control's own text comes before its children's, depth
			// first.
			if (!string.IsNullOrEmpty(control.Text))
				result.Add(control.Text);

			IEnumerable<string> controlsTexts = CollectControlsText(control.Controls);
			if (controlsTexts != null)
				result.AddRange(controlsTexts);

			// Tree list nodes are not child controls, so their texts need a separate walk.
			IEnumerable<string> nodesText = CollectTreeListNodeTexts(control);
			if (nodesText != null)
				result.AddRange(nodesText);

			return result;
		}

		static IEnumerable<string> CollectTreeListNodeTexts(Control control)
		{
			List<string> result = new List<string>();
			if (control == null)
			{
				return result;
			}
			var tree = control as DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList;
			if (tree == null)
			{
				return result;
			}

			CollectNodesText(result, tree.Nodes);
			return result;
		}

		static string GetNodeDisplayText(DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node, int columnCount)
		{
			if (node == null)
				return null;

			string text = string.Empty;
			for (int i = 0; i < columnCount; i++)
			{
				string columnValueText = node.GetDisplayText(i);
				// Each column value is prefixed by a space, so columns "Name" and "Key" give "
				// Name Key"; GetNodeText trims only to test for emptiness.
				text += " " + columnValueText;
			}
			return text;
		}

		static string GetNodeText(DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node, int columnCount)
		{
			// Text source priority: a tag implementing IWithDisplayText, then the joined column
			// texts, then a string tag; null if none of them yields text.
			IWithDisplayText displayTextOwner = node.Tag as IWithDisplayText;
			if (displayTextOwner != null)
				return displayTextOwner.GetDisplayText();
			string text = GetNodeDisplayText(node, columnCount);
			if (!string.IsNullOrEmpty(text.Trim()))
				return text;
			text = node.Tag as string;
			if (!string.IsNullOrEmpty(text))
				return text;
			return null;
		}

		static void CollectNodesText(List<string> collection, DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNodes nodes)
		{
			if (nodes == null)
				return;

			foreach (DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node in nodes)
			{
				int columnCount = nodes.TreeList.Columns.Count;
				string nodeText = GetNodeText(node, columnCount);
				if (!string.IsNullOrEmpty(nodeText))
					collection.Add(nodeText);

				// Recurses into child nodes right after their parent, so texts come out in tree
				// order.
				CollectNodesText(collection, node.Nodes);
			}
		}

		static IEnumerable<string> CollectControlsText(IEnumerable controls)
		{
			List<string> result = new List<string>();
			if(controls == null)
				return result;
			foreach (Control innerControl in controls)
			{
				IEnumerable<string> innerResult = CollectControlsText(innerControl);
				if (innerResult != null)
					result.AddRange(innerResult);
			}
			return result;
		}

		#endregion

		#region Public functions

		public void Write(BinaryWriter writer)
		{
			if (writer == null)
				return;

			writer.Write(_PluginName);
			writer.Write(_OptionPageType);
			writer.Write(_FileLastWriteTime.ToBinary());

			writer.Write(_TextItems.Count);
			foreach (string str in _TextItems)
				writer.Write(str);
		}

		#endregion

		#region Static functions

		public static OptionsPageTextIndex ReadFrom(string pageName, BinaryReader reader)
		{
			OptionsPageTextIndex result = new OptionsPageTextIndex(pageName);
			result.Read(reader);
			return result;
		}

		public static OptionsPageTextIndex CalcIndex(OptionsPage optionsPage, string pageName)
		{
			OptionsPageTextIndex result = new OptionsPageTextIndex(pageName);
			if (optionsPage == null)
				return result;

			Type optionPageType = optionsPage.GetType();
			// The plugin name is the assembly's simple name plus ".dll", which is the form
			// GetPluginLastWriteTime passes to LoaderEngine.FindPlugIn.
			result._OptionPageType = optionPageType.FullName;
			AssemblyName assemblyName = optionPageType.Assembly.GetName();
			string name = assemblyName.Name;
			name = name + ".dll";
			result._PluginName = name;
			result._FileLastWriteTime = GetPluginLastWriteTime(name);

			IEnumerable<string> controlsText = CollectControlsText(optionsPage.Controls);
			if(controlsText != null)
				result._TextItems.AddRange(controlsText);

			return result;
		}

		public bool ContainsText(string searchText)
		{
			foreach (string str in _TextItems)
			{
				if (ContainsText(str, searchText))
				{
					return true;
				}
			}
			return false;
		}

		public bool HasValidSignature()
		{
			DateTime fileWriteTime = GetPluginLastWriteTime(_PluginName);
			// Valid only when the stored time equals the current one exactly. If the plugin was
			// missing at indexing and is missing now, both times are MinValue and the index still
			// counts as valid.
			return _FileLastWriteTime.CompareTo(fileWriteTime) == 0;
		}

		public string PageName
		{
			get { return _PageName; }
		}
		public string OptionsPageType
		{
			get { return _OptionPageType; }
		}
		public string PluginName
		{
			get { return _PluginName; }
		}
		public DateTime FileLastWriteTime
		{
			get { return _FileLastWriteTime; }
		}
		#endregion
	}
}
