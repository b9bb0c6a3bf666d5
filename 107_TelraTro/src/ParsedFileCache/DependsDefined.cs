/*
 * Pairs a dependency symbol's name with a Defined flag, stored as given.
 */
namespace TelraTro.ParsedFileCache
{
	public class DependsDefined: DependsSymbolBase
	{
		bool _Defined;
		public DependsDefined(string name, bool defined) : base(name)
		{
			this._Defined = defined;
		}

		public bool Defined
		{
			get{ return _Defined;}
			set{ _Defined = value;}
		}
	}
}
