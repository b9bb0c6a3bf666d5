using DevExpress.CodeRush.StructuralParser;

namespace RallaTo {
	public partial class CSharpLanguage {
		/// <summary>
		/// Ends at the initializer when there is one, otherwise at the name, so that removing the
		/// last variable of "int a = 1, b = 2;" takes ", b = 2" and not only ", b".
		/// </summary>
		SourcePoint GetVariableEndPoint(Variable variable) {
			InitializedVariable initialized = variable as InitializedVariable;
			if (initialized == null || initialized.Expression == null)
				return variable.NameRange.End;
			return initialized.Expression.Range.End;
		}
	}
}
