/*
 * Pairs a dependency symbol's name with definition text, stored as given, null included.
 */
namespace TelraTro.ParsedFileCache
{
	public class DependsMacro: DependsSymbolBase
	{
		string _Definition;
		public DependsMacro(string name, string definition) : base(name)
		{
			this._Definition = definition;
		}

		public string Definition
		{
			get{ return _Definition;}
			set{ _Definition = value;}
		}
	}
}
