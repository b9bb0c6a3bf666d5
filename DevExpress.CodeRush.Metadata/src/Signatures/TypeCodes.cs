using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.Signatures.Types;

namespace DevExpress.CodeRush.Metadata.Signatures {
	/// <summary>
	/// The primitive types' signature codes and the full names of their System types.
	/// </summary>
	public static class TypeCodes {
		static readonly Dictionary<SignatureTypeCode, string> fullNames = new Dictionary<SignatureTypeCode, string> {
			{ SignatureTypeCode.Void, "System.Void" },
			{ SignatureTypeCode.Boolean, "System.Boolean" },
			{ SignatureTypeCode.Char, "System.Char" },
			{ SignatureTypeCode.SByte, "System.SByte" },
			{ SignatureTypeCode.Byte, "System.Byte" },
			{ SignatureTypeCode.Int16, "System.Int16" },
			{ SignatureTypeCode.UInt16, "System.UInt16" },
			{ SignatureTypeCode.Int32, "System.Int32" },
			{ SignatureTypeCode.UInt32, "System.UInt32" },
			{ SignatureTypeCode.Int64, "System.Int64" },
			{ SignatureTypeCode.UInt64, "System.UInt64" },
			{ SignatureTypeCode.Single, "System.Single" },
			{ SignatureTypeCode.Double, "System.Double" },
			{ SignatureTypeCode.String, "System.String" },
			{ SignatureTypeCode.Object, "System.Object" },
			{ SignatureTypeCode.IntPtr, "System.IntPtr" },
			{ SignatureTypeCode.UIntPtr, "System.UIntPtr" },
			{ SignatureTypeCode.TypedReference, "System.TypedReference" },
		};
		static readonly Dictionary<string, SignatureTypeCode> codes = fullNames.ToDictionary(p => p.Value, p => p.Key);
		/// <summary>The code of a primitive type's full name; TypeHandle for any other type.</summary>
		public static SignatureTypeCode GetTypeCode(string fullName) {
			SignatureTypeCode code;
			return fullName != null && codes.TryGetValue(fullName, out code) ? code : SignatureTypeCode.TypeHandle;
		}
		/// <summary>The full name of a primitive type's code; null for any other code.</summary>
		public static string GetFullName(SignatureTypeCode code) {
			string fullName;
			return fullNames.TryGetValue(code, out fullName) ? fullName : null;
		}
		/// <summary>The primitive value types (a type named by handle can't be told from its code).</summary>
		public static bool IsValueType(this SignatureTypeCode code) {
			switch (code) {
				case SignatureTypeCode.Boolean: case SignatureTypeCode.Char:
				case SignatureTypeCode.SByte: case SignatureTypeCode.Byte:
				case SignatureTypeCode.Int16: case SignatureTypeCode.UInt16:
				case SignatureTypeCode.Int32: case SignatureTypeCode.UInt32:
				case SignatureTypeCode.Int64: case SignatureTypeCode.UInt64:
				case SignatureTypeCode.Single: case SignatureTypeCode.Double:
				case SignatureTypeCode.IntPtr: case SignatureTypeCode.UIntPtr:
				case SignatureTypeCode.TypedReference:
					return true;
			}
			return false;
		}
	}
}
