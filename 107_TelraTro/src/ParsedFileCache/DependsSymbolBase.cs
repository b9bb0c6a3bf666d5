/*
 * Base for dependency symbols: holds a name that starts empty and stays empty when the constructor
 * receives null.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro.ParsedFileCache
{
	public class DependsSymbolBase
	{
		private string _Name;
		protected DependsSymbolBase()
		{
			_Name = string.Empty;
		}

		public DependsSymbolBase(string name) : this()
		{
			if(name != null)
				_Name = name;
		}

		public string Name
		{
			get{ return _Name;}
			set{ _Name = value;}
		}

	}
}
