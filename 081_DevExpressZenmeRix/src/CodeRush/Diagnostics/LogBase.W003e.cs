namespace DevExpress.CodeRush.Diagnostics {
	public abstract partial class LogBase<T> {
		/// <summary>A named integer value: "name: 3".</summary>
		public static void SendInt(string name, int value) {
			SendMsg("{0}: {1}", name, value);
		}
	}
}
