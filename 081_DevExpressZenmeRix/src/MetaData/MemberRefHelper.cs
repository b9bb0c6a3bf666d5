using System;
using DevExpress.ZenmeRix.Diagnostics.MetaData;
#if !DX_CHART_OMIT_DESIGN_SUPPORT
using DevExpress.ZenmeRix.MetaData.Signatures;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
#endif
using DevExpress.ZenmeRix.MetaData.Internal;
namespace DevExpress.ZenmeRix.MetaData {
	#region MemberRefHelper
	public class MemberRefHelper {
#if !DX_CHART_OMIT_DESIGN_SUPPORT
		public static IMethodInfo GetMethodByMethodRef(IMemberRefInfo methodRef, ITypeInfo parentType) {
			if(methodRef == null || parentType == null)
				return null;
			if(parentType.IsUnresolved)
				parentType = parentType.Resolve();
			if(parentType == null)
				return null;
			parentType.LoadMethodsForced();
			IMethodInfo[] methods = parentType.Methods;
			if(methods != null && methods.Length > 0) {
				for(int i = 0; i < methods.Length; ++i) {
					IMethodInfo method = methods[i];
					if(MethodCorrespondsToMethodRef(method, methodRef))
						return method;
				}
			}
			IPropertyInfo[] properties = parentType.Properties;
			if(properties != null && properties.Length > 0) {
				for(int i = 0; i < properties.Length; ++i) {
					IPropertyInfo property = properties[i];
					if(property != null) {
						if(MethodCorrespondsToMethodRef(property.GetMethod, methodRef))
							return property.GetMethod;
						if(MethodCorrespondsToMethodRef(property.SetMethod, methodRef))
							return property.SetMethod;
					}
				}
			}
			return null;
		}
		public static IFieldInfo GetFieldByFieldRef(IMemberRefInfo fieldRef, ITypeInfo parentType) {
			if(fieldRef == null || parentType == null)
				return null;
			parentType.LoadFieldsForced();
			IFieldInfo[] fields = parentType.Fields;
			if(fields == null || fields.Length == 0)
				return null;
			for(int i = 0; i < fields.Length; ++i) {
				IFieldInfo field = fields[i];
				if(field != null && field.Name == fieldRef.Name)
					return field;
			}
			return null;
		}
		public static IMetaDataInfo GetMemberByMemberRef(IMemberRefInfo memberRef, ITypeInfo parentType) {
			if(memberRef == null)
				return null;
			IMetaDataSignature signature = memberRef.Signature;
			if(signature == null)
				return null;
			if(signature is IMethodSignature)
				return GetMethodByMethodRef(memberRef, parentType);
			if(signature is IFieldSignature)
				return GetFieldByFieldRef(memberRef, parentType);
			return null;
		}
		public static bool MethodCorrespondsToMethodRef(IMethodInfo method, IMemberRefInfo methodRef) {
			if(method == null)
				return false;
			if(method.Name != methodRef.Name)
				return false;
			IMethodSignature methodSig = method.Signature;
			IMethodSignature methodRefSig = methodRef.Signature as IMethodSignature;
			return MethodSignaturesAreEqual(methodSig, methodRefSig, method);
		}
		public static bool MethodSignaturesAreEqual(IMethodSignature methodSig, IMethodSignature methodRefSig) {
			return MethodSignaturesAreEqual(methodSig, methodRefSig, null);
		}
		public static bool MethodSignaturesAreEqual(IMethodSignature methodSig, IMethodSignature methodRefSig, IMethodInfo method) {
			if(methodSig == null || methodRefSig == null)
				return false;
			return SignaturesAreEqual(methodSig.Parameters, methodRefSig.Parameters, method);
		}
		public static bool SignaturesAreEqual(IParameterSignature[] firstSignatureParameters, IParameterSignature[] secondSignatureParameters) {
			return SignaturesAreEqual(firstSignatureParameters, secondSignatureParameters, null);
		}
		public static bool SignaturesAreEqual(IParameterSignature[] firstSignatureParameters, IParameterSignature[] secondSignatureParameters, IMethodInfo method) {
			if(firstSignatureParameters == null || secondSignatureParameters == null || firstSignatureParameters.Length != secondSignatureParameters.Length)
				return false;
			for(int i = 0; i < firstSignatureParameters.Length; ++i) {
				IParameterSignature firstSigParam = firstSignatureParameters[i];
				IParameterSignature secondSigParam = secondSignatureParameters[i];
				if(firstSigParam == null || secondSigParam == null)
					return false;
				ITypeInfo firstSigParamType = firstSigParam.Type;
				ITypeInfo secondSigParamType = secondSigParam.Type;
				if(firstSigParamType == null || secondSigParamType == null)
					return false;
				if(!TypesAreEqual(firstSigParamType, secondSigParamType, method))
					return false;
			}
			return true;
		}
		public static bool MatchTypes(ITypeInfo firstType, ITypeInfo secondType) {
			return MatchTypes(firstType, secondType, null);
		}
		public static bool MatchTypes(ITypeInfo firstType, ITypeInfo secondType, IMethodInfo method) {
			if(firstType == null || secondType == null)
				return false;
			if(firstType == secondType)
				return true;
			if(firstType.IsByRef != secondType.IsByRef ||
				firstType.IsArray != secondType.IsArray)
				return false;
			if(firstType.IsByRef || firstType.IsArray)
				return MatchTypes(firstType.BaseType, secondType.BaseType, method);
			IMethodInfo oldMethod = null;
			GenericMVarTypeElement genMVarTypeElement = secondType as GenericMVarTypeElement;
			try {
				if(genMVarTypeElement != null) {
					oldMethod = genMVarTypeElement.MethodOwner;
					genMVarTypeElement.SetMethodOwner(method);
				}
				string firstTypeName = firstType.FullyQualifiedName;
				string secondTypeName = secondType.FullyQualifiedName;
				return firstTypeName == secondTypeName || string.IsNullOrEmpty(firstTypeName) || string.IsNullOrEmpty(secondTypeName);
			}
			finally {
				if(genMVarTypeElement != null) {
					genMVarTypeElement.SetMethodOwner(oldMethod);
				}
			}
		}
		public static bool TypesAreEqual(ITypeInfo firstType, ITypeInfo secondType) {
			return TypesAreEqual(firstType, secondType, null);
		}
		public static bool TypesAreEqual(ITypeInfo firstType, ITypeInfo secondType, IMethodInfo method) {
			if(firstType == null || secondType == null)
				return false;
			if(!MatchTypes(firstType, secondType, method))
				return false;
			ITypeInfo[] firstTypeGenericArgs = firstType.GenericArguments;
			ITypeInfo[] secondTypeGenericArgs = secondType.GenericArguments;
			if(firstTypeGenericArgs != null && secondTypeGenericArgs != null) {
				if(firstTypeGenericArgs.Length != secondTypeGenericArgs.Length)
					return false;
				for(int i = 0; i < firstTypeGenericArgs.Length; ++i) {
					if(!TypesAreEqual(firstTypeGenericArgs[i], secondTypeGenericArgs[i], method))
						return false;
				}
			}
			return true;
		}
#endif
	}
	#endregion

}
