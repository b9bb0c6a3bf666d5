namespace DevExpress.ZenmeRix.MetaData {
	using System;
	using DevExpress.ZenmeRix.MetaData.Internal.Rows;

	/// <summary>
	/// Raised for each TypeDef row while a scope loads (ScopeOptions.RaiseTypeDefRowLoadedEvent).
	/// </summary>
	public class TypeDefRowLoadedEventArgs : EventArgs {
		readonly string _Name;
		readonly string _Namespace;
		readonly string _ParentTypeName;
		readonly uint _Visibility;
		public TypeDefRowLoadedEventArgs(string name, string ns, string parentTypeName, uint visibility) {
			_Name = name;
			_Namespace = ns;
			_ParentTypeName = parentTypeName;
			_Visibility = visibility;
		}
		/// <summary>
		/// Metadata tokens as signed ints, the form the event's consumers key their maps with.
		/// </summary>
		public static int[] ConvertTokens(uint[] tokens) {
			if(tokens == null)
				return null;
			int[] result = new int[tokens.Length];
			for(int i = 0; i < tokens.Length; i++)
				result[i] = (int)tokens[i];
			return result;
		}
		public string Name { get { return _Name; } }
		public string Namespace { get { return _Namespace; } }
		public string ParentTypeName { get { return _ParentTypeName; } }
		public uint Visiblility { get { return _Visibility; } }
		public int Token { get; set; }
		public int ParentToken { get; set; }
		public int[] Events { get; set; }
		public int[] Properties { get; set; }
	}

	/// <summary>
	/// Raised for each method, field, property or event row while a scope loads
	/// (ScopeOptions.RaiseMemberDefRowLoadedEvent).
	/// </summary>
	public abstract class MemberDefRowLoadedEventArgs : EventArgs {
		readonly string _Name;
		readonly uint _Visibility;
		readonly int _Token;
		readonly int _ParentToken;
		internal MemberDefRowLoadedEventArgs(MetaDataMemberRow row, string name, uint visibility) {
			_Name = name;
			_Visibility = visibility;
			_Token = (int)row.Token;
			_ParentToken = (int)row.Parent;
		}
		public string Name { get { return _Name; } }
		public uint Visibility { get { return _Visibility; } }
		public int Token { get { return _Token; } }
		public int ParentToken { get { return _ParentToken; } }
	}
	public class MethodDefRowLoadedEventArgs : MemberDefRowLoadedEventArgs {
		internal MethodDefRowLoadedEventArgs(MetaDataMemberRow row, string name, uint visibility) : base(row, name, visibility) { }
	}
	public class FieldDefRowLoadedEventArgs : MemberDefRowLoadedEventArgs {
		internal FieldDefRowLoadedEventArgs(MetaDataMemberRow row, string name, uint visibility) : base(row, name, visibility) { }
	}
	public class PropertyDefRowLoadedEventArgs : MemberDefRowLoadedEventArgs {
		internal PropertyDefRowLoadedEventArgs(MetaDataMemberRow row, string name, uint visibility) : base(row, name, visibility) { }
	}
	public class EventDefRowLoadedEventArgs : MemberDefRowLoadedEventArgs {
		internal EventDefRowLoadedEventArgs(MetaDataMemberRow row, string name, uint visibility) : base(row, name, visibility) { }
	}
}
