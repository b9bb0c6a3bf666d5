/*
 * A dependency on a named symbol with definition text; the constructor stores a null definition as
 * an empty string.
 */
namespace TelraTro.ParsedFileCache
{
	public class DependsConst: DependsSymbolBase
	{
		string _Definition;
		public DependsConst(string name, string definition) : base(name)
		{
			if(definition != null)
				_Definition = definition;
			else
				_Definition = string.Empty;
		}

		public string Definition
		{
			get{ return _Definition;}
			set{ _Definition = value;}
		}
	}
}
