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

	/// <summary>A numeric value of a preprocessor expression: an integer (IntNum) or a floating point one (FloatNum).</summary>
	[Serializable]
	public abstract class Number
	{
		internal abstract decimal DecimalValue { get; }
		/// <summary>Whether both hold the same number, whatever their kind (1 equals 1.0).</summary>
		public bool IsEqualTo(Number number)
		{
			return number != null && DecimalValue == number.DecimalValue;
		}
	}

	/// <summary>An integer value of a preprocessor expression.</summary>
	[Serializable]
	public class IntNum : Number
	{
		public long Item;
		internal override decimal DecimalValue { get { return Item; } }
		public override string ToString()
		{
			return Item.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	/// <summary>A floating point value of a preprocessor expression.</summary>
	[Serializable]
	public class FloatNum : Number
	{
		public decimal Item;
		internal override decimal DecimalValue { get { return Item; } }
		public override string ToString()
		{
			return Item.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
