using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The tag byte written before a preprocessor value in the source cache (see SourceCacheManager.WriteValue).</summary>
	public enum PreprocessingValueType : byte
	{
		None,
		Nothing,
		String,
		Int,
		FloatNum,
		Boolean
	}

	/// <summary>The value of an undefined preprocessor symbol (VB's Nothing).</summary>
	[Serializable]
	public class Nothing
	{
		public override bool Equals(object obj)
		{
			return obj is Nothing;
		}
		public override int GetHashCode()
		{
			return 0;
		}
		public override string ToString()
		{
			return "Nothing";
		}
	}

	/// <summary>An integer value of a preprocessor expression.</summary>
	[Serializable]
	public class IntNum
	{
		public long Item;
		public override string ToString()
		{
			return Item.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	/// <summary>A floating point value of a preprocessor expression.</summary>
	[Serializable]
	public class FloatNum
	{
		public decimal Item;
		public override string ToString()
		{
			return Item.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
