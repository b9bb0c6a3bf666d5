namespace DevExpress.CodeRush.Core {
	public partial class TextField {
		/// <summary>Takes the field's adornment off its document (Add Parameter), leaving the field itself.</summary>
		public void RemoveFieldAdornment() {
			RemoveAdornment();
		}
	}
}
