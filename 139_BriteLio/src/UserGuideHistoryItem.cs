/*
 * Records a visited tree node with a text and an optional file name. These records are stacked in
 * a Stack subclass whose Last returns null on an empty stack instead of letting Pop throw.
 */
using System.Collections;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel.Design;
using Microsoft.Win32;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace BriteLio
{
	public class UserGuideHistoryItem
	{
		public UserGuideHistoryItem(TreeListNode aNode, string aText)
		{
			_Node = aNode;
			_Text = aText;
		}
		private TreeListNode _Node;
		/// <summary>
		/// FileName is not set by the constructor and stays null until assigned.
		/// </summary>
		private string _Text, _FileName;

    public TreeListNode Node
	{
	  get{return _Node;}
	  set{_Node = value;}
	}
    public string Text
	{
	  get{return _Text;}
	  set{_Text = value;}
	}
		public string FileName
		{
			get{return _FileName;}
			set{_FileName = value;}
		}
  }

  public class UserGuideHistoryList : Stack
  {
    public UserGuideHistoryItem Last()
    {
      if (Count == 0)
        return null;
      // This pops the item, so each call removes the newest record from the stack.
      return (UserGuideHistoryItem)base.Pop();
    }
  }
}
