using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Decompiler;

namespace CR_DecompilerUI {
	public abstract class MemberTreeNode : TreeNode {
		protected IMetaDataInfo _Info;
		string _Name;
		string _FullName;
		MemberDescriptor _Descriptor;

		public MemberTreeNode(MemberDescriptor descriptor, IMetaDataInfo info) {
			_Descriptor = descriptor;
			_Info = info;
		}
		/// <summary>
		/// Yields null when there is no processor or no processor cache; a declaration that is not
		/// an IMetaDataInfo is stored as null through the 'as' cast.
		/// </summary>
		protected ElementsCache GetCacheFromInstructionProcessor(InstructionProcessor processor) {
			if(processor == null) return null;
			var cache = processor.Cache;
			if(cache == null) return null;
			var resultCache = new ElementsCache();
			foreach(LanguageElement le in cache.Keys) {
				resultCache.Add(le, cache.GetDeclaration(le) as IMetaDataInfo);
			}
			return resultCache;
		}
		public override void Clear() {
			base.Clear();
			_Info = null;
		}
		public override IMetaDataInfo Info {
			get { return _Info; }
		}
		public override string Name {
			get {
				if(_Name == null)
					_Name = _Info.GetDisplayText(DisplayTextOptions.USE_VISIBLITY_PREFIX | DisplayTextOptions.USE_CSHARP);
				return _Name;
			}
		}
		public override string FullName {
			get {
				if(_FullName == null)
					_FullName = _Info.GetDisplayText(DisplayTextOptions.USE_VISIBLITY_PREFIX | DisplayTextOptions.USE_CLASS_KIND_PREFIX | DisplayTextOptions.USE_CSHARP);
				return _FullName;
			}
		}
		public MemberDescriptor Descriptor {
			get { return _Descriptor; }
			protected set { _Descriptor = value; }
		}
	}

	class MethodTreeNode : MemberTreeNode {
		IMethodInfo _Method;

		public MethodTreeNode(MemberDescriptor descriptor, IMethodInfo method)
			: base(descriptor, method) {
			this._Method = method;
		}
		/// <summary>
		/// Builds "Name(T1, T2)" from parameter type full names; for example, a method Foo taking
		/// an int and a string gives "Foo(System.Int32, System.String)".
		/// </summary>
		string GetSignature() {
			var res = _Method.Name;
			res += "(";
			IParameterInfo[] parameters = _Method.Parameters;
			if(parameters != null) {
				int parLen = parameters.Length;
				for(int i = 0; i < parLen; i++) {
					IParameterInfo par = parameters[i];
					if(par != null && par.Type != null) {
						res += par.Type.FullName;
						if(i != parLen - 1)
							res += ", ";
					}
				}
			}
			res += ")";
			return res;
		}

		/// <summary>
		/// Collects every constructor that the method's IL creates objects with, resolving member
		/// references to their definitions, and keeps them in instruction order.
		/// </summary>
		void AddConstructorInfoToCache(IMethodInfo methodInfo, LanguageElement method, ElementsCache cache) {
			if(methodInfo == null || methodInfo.Instructions == null || methodInfo.Instructions.Count == 0) return;
			var newsList = new List<IMethodInfo>();
			var variableList = new List<LanguageElement>();
			foreach(var instr in methodInfo.Instructions) {
				if(instr.InstructionType == InstructionType.Newobj) {
					IMethodInfo ctor = null;
					var mi = instr.Argument as IMetaDataInfo;
					if(mi is IMethodInfo) {
						ctor = (IMethodInfo)mi;
					} else if(mi is IMemberRefInfo) {
						ctor = ((IMemberRefInfo)mi).GetMemberInfo() as IMethodInfo;
					}
					if(ctor != null && ctor.IsConstructor) {
						newsList.Add(ctor);
					}
				}
			}
			if(newsList.Count == 0) 
				return;
			// Only direct child nodes of the method element are scanned for variables.
			foreach(LanguageElement node in method.Nodes) {
				if(node.ElementType == LanguageElementType.Variable) {
					variableList.Add(node);
				}
			}
			// Pairing is purely positional and only done when the counts agree: two constructors
			// and two variables map the first variable to the first constructor, but three
			// constructors against two variables add nothing.
			if(newsList.Count == variableList.Count) {
				for(int i = 0; i < newsList.Count; i++)
					cache.Add(variableList[i], newsList[i]);
			}
		}
		protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache) {
			var methodElement = processor.GetMethod(_Method, languageID, AssemblyPath);
			// The cache must exist before the constructor step, because that step writes its pairs
			// into it.
			cache = GetCacheFromInstructionProcessor(processor);
			AddConstructorInfoToCache(_Method, methodElement, cache);
			return methodElement;
		}
		public override IEnumerable<TreeNode> Children {
			// A method node never has children; a new empty list is returned on each read.
			get { return new List<TreeNode>(); }
		}
		public override int ImageIndex {
			get { return IconHelper.GetMethodIconIndex(_Method); }
		}
	}

}
