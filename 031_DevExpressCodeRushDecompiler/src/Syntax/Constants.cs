namespace DevExpress.CodeRush.Decompiler.Syntax {
	/// <summary>The texts the decompiler writes into the code it shows.</summary>
	public static class Constants {
		/// <summary>The header line of decompiled code (when the view options ask for it).</summary>
		public const string STR_DecompiledByCodeRush = "Decompiled by CodeRush";
	}
}
