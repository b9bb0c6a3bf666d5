/*
 * Stores a uint type code and a byte array, keeping the caller's array reference.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal
{
	internal class ConstantValue
	{
		private uint m_Type;
		private byte[] m_Value;
		public ConstantValue(uint type, byte[] value)
		{
			this.m_Type = type;
			this.m_Value = value;
		}
	}
}
