/*
 * Formats assembly-name parts as text: a null or nameless culture becomes "neutral", and a null or
 * empty public key token becomes "null".
 */
using System.Globalization;
using System.Text;
namespace DevExpress.ZenmeRix.MetaData.Internal
{
	internal sealed class FormatUtilities
	{
		private FormatUtilities()
		{
		}
		public static string FormatCulture(CultureInfo value)
		{
			if (value == null || value.Name == null || value.Name.Length == 0)
			{
				return "neutral";
			}
			return value.Name;
		}
		public static string FormatPublicKeyToken(byte[] value)
		{
			if (value == null || value.Length == 0)
			{
				return "null";
			}
			int num = value.Length;
			StringBuilder stringBuilder = MemoryHelper.RequestStringBuilder(num * 2);
			string result;
			try
			{
				int num2 = 0;
				while (num2 < num)
				{
					// Each byte becomes two lowercase hex digits, so {0xB7, 0x7A} gives "b77a",
					// matching the num * 2 capacity requested.
					stringBuilder.Append(value[num2].ToString("x2"));
					num2++;
				}
				result = stringBuilder.ToString();
			}
			finally
			{
				// The builder goes back through ReleaseStringBuilder even if an append throws, and
				// only after ToString has produced the result.
				MemoryHelper.ReleaseStringBuilder(stringBuilder);
			}
			return result;
		}
	}
}
