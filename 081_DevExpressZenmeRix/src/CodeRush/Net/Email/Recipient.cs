namespace DevExpress.CodeRush.Net.Email {
	/// <summary>An addressee of a mail message: the name shown and the mail address.</summary>
	public class Recipient {
		public Recipient(string name, string address) {
			Name = name;
			Address = address;
		}
		public string Name { get; private set; }
		public string Address { get; private set; }
	}
}
