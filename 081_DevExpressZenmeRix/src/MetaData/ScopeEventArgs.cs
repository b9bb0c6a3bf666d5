namespace DevExpress.ZenmeRix.MetaData {
	using System;

	/// <summary>
	/// Carries the scope that a ScopeManager lifecycle notification is about.
	/// </summary>
	public abstract class ScopeEventArgs : EventArgs {
		readonly IMetaDataScope _Scope;
		protected ScopeEventArgs(IMetaDataScope scope) {
			_Scope = scope;
		}
		public IMetaDataScope Scope {
			get { return _Scope; }
		}
	}
	public class ScopeOpenedEventArgs : ScopeEventArgs {
		public ScopeOpenedEventArgs(IMetaDataScope scope) : base(scope) { }
	}
	public class ScopeClosedEventArgs : ScopeEventArgs {
		public ScopeClosedEventArgs(IMetaDataScope scope) : base(scope) { }
	}
	public class ScopeLoadedEventArgs : ScopeEventArgs {
		public ScopeLoadedEventArgs(IMetaDataScope scope) : base(scope) { }
	}
	public class ScopeUnloadedEventArgs : ScopeEventArgs {
		public ScopeUnloadedEventArgs(IMetaDataScope scope) : base(scope) { }
	}
}
