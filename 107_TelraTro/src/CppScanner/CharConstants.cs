namespace TelraTro.Constants
{
	/// <summary>The characters the C++ scanner tests by name.</summary>
	public class CharConstants
	{
		public const char Space = ' ';
		public const char Tab = '\t';
		public const char Quote = '"';
		public const char Divide = '/';
		public const char Star = '*';
	}
}
