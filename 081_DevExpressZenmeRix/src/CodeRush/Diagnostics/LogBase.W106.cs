namespace DevExpress.CodeRush.Diagnostics {
	public abstract partial class LogBase<T> {
		/// <summary>A named boolean value, tagged with the image it is shown with: "Green: name: True".</summary>
		public static void SendBool(ImageTypeClass imageType, string name, bool value) {
			SendMsg(imageType, "{0}: {1}", name, value);
		}
	}
}
