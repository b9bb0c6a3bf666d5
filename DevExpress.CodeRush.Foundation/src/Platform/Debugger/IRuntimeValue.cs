using System.Threading.Tasks;

namespace DevExpress.CodeRush.Platform.Debugger {
	/// <summary>
	/// A value of the program being debugged, as the IDE's debugger shows it: its text, its type (as the debugged
	/// language writes it, and as a CLR name), its state, and its children (fields, properties, items).
	/// </summary>
	public interface IRuntimeValue {
		string Name { get; }
		string Value { get; }
		string Type { get; }
		string ClrType { get; }
		string DeclaredType { get; }
		string DeclaredClrType { get; }
		bool IsError { get; }
		bool IsNull { get; }
		Task<IRuntimeValue> GetChildValueAsync(string name, bool exactTypeMatchRequired);
		Task<IRuntimeValue[]> GetChildValuesAsync(int count, bool evaluate);
		Task<IRuntimeValue[]> GetChildValuesAsync(bool evaluate);
		Task<int> GetChildValuesCountAsync();
		byte[] GetMemoryBytes();
	}
}
