using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.Signatures;

namespace DevExpress.CodeRush.Metadata.Analyze {
	/// <summary>
	/// A method's name and signature, compared with another method's: alike when the names, the
	/// parameter counts and the types named are the same.
	/// </summary>
	public class MethodSignatureInfo {
		public MethodSignatureInfo(string name, IMethodSignature signature) {
			Name = name;
			Signature = signature;
		}
		public MethodSignatureInfo(MethodDefinition method, IAssemblyItem assembly) : this(assembly.Reader.GetString(method.Name), SignatureParser.GetMethodSignature(assembly, method)) {
		}
		public string Name { get; }
		public IMethodSignature Signature { get; }
		public bool Like(MethodSignatureInfo other) {
			return other != null && Name == other.Name && SameTypes(Signature, other.Signature);
		}
		/// <summary>Same return and parameter types, by the names the signatures give them.</summary>
		public static bool SameTypes(IMethodSignature x, IMethodSignature y) {
			var xParams = x.Params.ToArray();
			var yParams = y.Params.ToArray();
			if (xParams.Length != yParams.Length || !TypeSignatureInfo.SameName(x.ReturnType, y.ReturnType))
				return false;
			for (int i = 0; i < xParams.Length; i++)
				if (!TypeSignatureInfo.SameName(xParams[i].Type, yParams[i].Type))
					return false;
			return true;
		}
	}
}
