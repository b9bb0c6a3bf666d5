using System;
using System.Runtime.Serialization;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial struct SourceRange : ISerializable
	{
		// The ends are public fields now; a serialized range (the pickers' constraint ranges in the designer resources)
		// keeps naming them _Start and _End.
		SourceRange(SerializationInfo info, StreamingContext context)
		{
			Start = (SourcePoint)info.GetValue("_Start", typeof(SourcePoint));
			End = (SourcePoint)info.GetValue("_End", typeof(SourcePoint));
		}
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("_Start", Start);
			info.AddValue("_End", End);
		}

		/// <summary>
		/// Whether the range ends after the point at line and offset (the feature advisor's binding bounds).
		/// </summary>
		public bool EndsAfter(int line, int offset) { return EndsAfter(new SourcePoint(line, offset)); }
	}
}
