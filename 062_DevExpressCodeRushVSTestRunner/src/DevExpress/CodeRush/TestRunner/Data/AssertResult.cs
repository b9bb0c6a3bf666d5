namespace DevExpress.CodeRush.TestRunner.Data {
	/// <summary>The failed assertion of a test: the values it expected and got, and its message.</summary>
	public class AssertResult {
		public string ValueExpected { get; set; }
		public string ValueActual { get; set; }
		public string Message { get; set; }
	}
}
