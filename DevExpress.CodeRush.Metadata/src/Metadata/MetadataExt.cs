using System;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Text;
using System.Security.Cryptography;
using DevExpress.CodeRush.Metadata.MethodBody;
using DevExpress.CodeRush.Metadata.Resolving;

namespace DevExpress.CodeRush.Metadata {
	public static partial class MetadataExt {
		/// <summary>
		/// Opens an assembly file for reading: a copy in memory when asked (the file isn't kept open),
		/// else the file itself, shared with other readers and writers.
		/// </summary>
		public static Stream OpenStream(this string path, bool useMemoryStream) {
			if (useMemoryStream)
				return new MemoryStream(File.ReadAllBytes(path), false);
			return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
		}
		/// <summary>The bytes as lower-case hex digits ("b77a5c561934e089"); empty for none.</summary>
		public static string AsString(this byte[] bytes) {
			if (bytes == null)
				return string.Empty;
			StringBuilder result = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes)
				result.Append(b.ToString("x2"));
			return result.ToString();
		}
		/// <summary>
		/// The public key token of a public key (the last 8 bytes of its SHA-1 hash, reversed); a token
		/// (8 bytes or fewer) is returned as it is.
		/// </summary>
		public static byte[] GetPublicKeyToken(this byte[] publicKeyOrToken) {
			if (publicKeyOrToken == null || publicKeyOrToken.Length <= 8)
				return publicKeyOrToken ?? new byte[0];
			using (SHA1 sha1 = SHA1.Create()) {
				byte[] hash = sha1.ComputeHash(publicKeyOrToken);
				return hash.Skip(hash.Length - 8).Reverse().ToArray();
			}
		}
		/// <summary>
		/// True for a reference assembly (one marked ReferenceAssemblyAttribute, which has no method
		/// bodies): its implementation has to be resolved to show code.
		/// </summary>
		public static bool IsReferencedAssembly(this IAssemblyInfo info) {
			IAssemblyItem assembly = info?.Assembly;
			if (assembly == null || !assembly.HasMetadata)
				return false;
			MetadataReader reader = assembly.Reader;
			foreach (CustomAttributeHandle handle in reader.GetAssemblyDefinition().GetCustomAttributes())
				if (reader.GetCustomAttributeTypeFullName(handle) == "System.Runtime.CompilerServices.ReferenceAssemblyAttribute")
					return true;
			return false;
		}
		/// <summary>The full name of the type of a custom attribute (its constructor's declaring type).</summary>
		public static string GetCustomAttributeTypeFullName(this MetadataReader reader, CustomAttributeHandle handle) {
			CustomAttribute attribute = reader.GetCustomAttribute(handle);
			EntityHandle type;
			if (attribute.Constructor.Kind == HandleKind.MemberReference)
				type = reader.GetMemberReference((MemberReferenceHandle)attribute.Constructor).Parent;
			else if (attribute.Constructor.Kind == HandleKind.MethodDefinition)
				type = reader.GetMethodDefinition((MethodDefinitionHandle)attribute.Constructor).GetDeclaringType();
			else
				return null;
			return reader.GetTypeFullName(type);
		}
		/// <summary>The namespace-qualified name of a type definition or reference (nested types joined with '+'); null for other handles.</summary>
		public static string GetTypeFullName(this MetadataReader reader, EntityHandle handle) {
			switch (handle.Kind) {
				case HandleKind.TypeDefinition: {
					TypeDefinition definition = reader.GetTypeDefinition((TypeDefinitionHandle)handle);
					string name = reader.GetString(definition.Name);
					TypeDefinitionHandle declaring = definition.GetDeclaringType();
					if (!declaring.IsNil)
						return reader.GetTypeFullName(declaring) + "+" + name;
					string ns = reader.GetString(definition.Namespace);
					return string.IsNullOrEmpty(ns) ? name : ns + "." + name;
				}
				case HandleKind.TypeReference: {
					TypeReference reference = reader.GetTypeReference((TypeReferenceHandle)handle);
					string name = reader.GetString(reference.Name);
					if (reference.ResolutionScope.Kind == HandleKind.TypeReference)
						return reader.GetTypeFullName(reference.ResolutionScope) + "+" + name;
					string ns = reader.GetString(reference.Namespace);
					return string.IsNullOrEmpty(ns) ? name : ns + "." + name;
				}
			}
			return null;
		}
		/// <summary>The binary operator an operator method is named for (op_Addition, op_Equality, ...).</summary>
		public static BinaryOperatorKind GetBinaryOperatorKind(this MethodDefinition definition, string name) {
			switch (name) {
				case "op_Addition": return BinaryOperatorKind.Add;
				case "op_Subtraction": return BinaryOperatorKind.Subtract;
				case "op_Multiply": return BinaryOperatorKind.Multiply;
				case "op_Division": return BinaryOperatorKind.Divide;
				case "op_Modulus": return BinaryOperatorKind.Modulo;
				case "op_BitwiseAnd": return BinaryOperatorKind.BitwiseAnd;
				case "op_BitwiseOr": return BinaryOperatorKind.BitwiseOr;
				case "op_ExclusiveOr": return BinaryOperatorKind.ExclusiveOr;
				case "op_LeftShift": return BinaryOperatorKind.LeftShift;
				case "op_RightShift": return BinaryOperatorKind.RightShift;
				case "op_Equality": return BinaryOperatorKind.Equal;
				case "op_Inequality": return BinaryOperatorKind.NotEqual;
				case "op_LessThan": return BinaryOperatorKind.LessThan;
				case "op_LessThanOrEqual": return BinaryOperatorKind.LessThanOrEqual;
				case "op_GreaterThan": return BinaryOperatorKind.GreaterThan;
				case "op_GreaterThanOrEqual": return BinaryOperatorKind.GreaterThanOrEqual;
			}
			return BinaryOperatorKind.None;
		}
		/// <summary>The unary operator an operator method is named for (op_UnaryPlus, op_LogicalNot, op_True, ...).</summary>
		public static UnaryOperatorKind GetUnaryOperatorKind(this MethodDefinition definition, string name) {
			switch (name) {
				case "op_UnaryPlus": return UnaryOperatorKind.Addition;
				case "op_UnaryNegation": return UnaryOperatorKind.Subtraction;
				case "op_LogicalNot": return UnaryOperatorKind.Not;
				case "op_True": return UnaryOperatorKind.True;
				case "op_False": return UnaryOperatorKind.False;
			}
			return UnaryOperatorKind.None;
		}
	}
}
