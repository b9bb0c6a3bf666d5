/*
 * Defines a read-only named alias with a value, a description and extra strings.
 */
namespace DevExpress.CodeRush.Core {
	public interface IAlias {
		string Name { get; }
		string Value { get; }
		string Description { get;}
		#pragma warning disable 1591
		string[] Extras { get; }
		#pragma warning restore 1591
	}
}
