namespace DevExpress.CodeRush.Net.Email {
	/// <summary>A file attached to a mail message: the name it is sent under and the file's path.</summary>
	public class Attachment {
		public Attachment(string name, string path) {
			Name = name;
			Path = path;
		}
		public string Name { get; private set; }
		public string Path { get; private set; }
	}
}
