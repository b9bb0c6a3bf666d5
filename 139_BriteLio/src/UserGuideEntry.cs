/*
 * Holds a user guide entry's display name, file and optional product as plain mutable strings. The
 * tree helpers read Product to group nodes and to pick a documentation folder.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.IO;
using Microsoft.Win32;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace BriteLio
{
	public class UserGuideEntry
	{
		public UserGuideEntry (string name, string file, string product)
		{
			_Name = name;
			_File = file;
      _Product = product;
		}
    /// <summary>
    /// Product stays null here. IsPathTopic checks for null before comparing, so such an entry is
    /// never a path topic.
    /// </summary>
    public UserGuideEntry (string name, string file)
    {
      _Name = name;
      _File = file;
      _Product = null;
    }
		private string _Name, _File, _Product;
		
    public string File
    {
      get{return _File;}
      set{_File = value;}
    }
    public string Name
    {
      get{return _Name;}
      set{_Name = value;}
    }
    public string Product
    {
      get{return _Product;}
      set{_Product = value;}
    }
  }
}
