/*
 * Collects the text edits for each declaration or reference of a method whose parameters are being
 * reordered, with an optional new name and return-parameter number, for the CodeRush refactoring
 * framework. The constructor works out whether formatting is needed, builds a call replacer from
 * the references and records the ranges of all declarations. CollectChangesForTarget sends method
 * elements to GetChangesForDeclaration, which changes the signature and applies the call edits
 * that fall inside that declaration's own body. Other targets go to GetChangesForReference, which
 * skips calls inside other declarations and renames explicit implementers without rewriting
 * arguments. When formatting is needed, affected ranges are passed to AddFormatRange.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.MethodCallReplacement;

namespace Refactor_ReorderParams {
	public class ParamReorderInstruction : FormatInstruction {
		MethodCallReorderingReplacer _Replacer;
		Method _Method;
		SourceRange _MethodRange;
		string _NewMethodName;
		int _NewReturnParameterNumber;
		/// <summary>
		/// Set by GetFormatNecessity and read in both change paths to decide whether format ranges
		/// are registered.
		/// </summary>
		bool _NeedMakeFormatting = false;
		ArrayList _NewParamsOrder;
		FileSourceRangeCollection _DeclarationRanges;
		/// <summary>
		/// Keyed by the method or accessor that encloses a rewritten call, so its range is
		/// registered for formatting once even when it holds several calls.
		/// </summary>
		Dictionary<LanguageElement, SourceRange> _FormatScopes = new Dictionary<LanguageElement, SourceRange>();
		public ParamReorderInstruction(Method method, string newMethodName, int newReturnParamNumber, ArrayList newParamsOrder, LanguageElementCollection declarations, LanguageElementCollection references, bool forPreview)
			: base(forPreview, true) {
			_Method = method;
			_MethodRange = method.Range;
			_NewMethodName = newMethodName;
			_NewReturnParameterNumber = newReturnParamNumber;
			_NewParamsOrder = newParamsOrder;
			// Must follow the assignments above, since GetFormatNecessity reads _NewParamsOrder
			// and _NewReturnParameterNumber, and GetMethodCallReplacer reads _Method and
			// _NewMethodName.
			_NeedMakeFormatting = GetFormatNecessity();
			_Replacer = GetMethodCallReplacer(references);
			// Used by IsRecursive to tell whether a reference sits inside one of the declarations
			// being changed.
			_DeclarationRanges = GetDeclarationRanges(declarations);
		}
		FileSourceRangeCollection GetDeclarationRanges(LanguageElementCollection declarations) {
			FileSourceRangeCollection result = new FileSourceRangeCollection();
			if(declarations == null)
				return result;
			for(int i = 0; i < declarations.Count; i++) {
				LanguageElement decl = declarations[i];
				// Null entries are skipped, so the result can have fewer items than declarations.
				if(decl != null) {
					FileSourceRange range = new FileSourceRange(decl.FileNode, decl.Range);
					result.Add(range);
				}
			}
			return result;
		}
		bool GetFormatNecessity() {
			if(_NewParamsOrder == null) {
				return false;
			}
			// Any non-negative return-parameter number forces formatting. Otherwise one negative
			// order entry is enough: [1, 0] gives false, [1, -1] gives true. A null order always
			// gives false.
			if(_NewReturnParameterNumber >= 0) {
				return true;
			}
			for(int i = 0; i < _NewParamsOrder.Count; i++) {
				if((int)_NewParamsOrder[i] < 0)
					return true;
			}
			return false;
		}
		MethodCallReorderingReplacer GetMethodCallReplacer(LanguageElementCollection references) {
			// With no references there is no replacer, and GetChangesForReference and
			// GetRecursiveReferenceChanges then return empty collections.
			if(references == null)
				return null;
			MethodCallReorderingReplacer replacer = new MethodCallReorderingReplacer(MethodCallCollection.CreateInstanceFromRerefences(_Method, references));
			string oldMethodName = CodeRush.Language.CheckSimpleName(_Method.Name, CodeRush.Language.MemberAccessOperator); 
			string newMethodName = CodeRush.Language.CheckSimpleName(_NewMethodName, CodeRush.Language.MemberAccessOperator);
			string newMethodNameLinkTagsAdded = RefactorUtils.AddLinkTagsToMethodNameIfNeeded(oldMethodName, newMethodName);
			replacer.Initialize(newMethodNameLinkTagsAdded, _NewReturnParameterNumber, _NewParamsOrder, false, true);
			return replacer;
		}
		void MarkOrder(FileChangeCollection changes) {
			if(changes == null)
				return;
			for(int i = 0, count = changes.Count; i < count; i++) {
				// Stores each change's index before the list is sorted with
				// ReverseFileChangeSorter in GetChangesForDeclaration.
				changes[i].Order = i;
			}
		}
		public FileChangeCollection GetChangesForDeclaration(IMethodElement target) {
			if(target == null)
				return new FileChangeCollection();
			Method method = target.ToLanguageElement() as Method;
			if(method == null)
				return new FileChangeCollection();
			// Falls back to the current name when no new name is given, and reduces it to a simple
			// name only when the target's own name is not complex.
			string newName = _Method.Name;
			if(!String.IsNullOrEmpty(_NewMethodName)) {
				newName = _NewMethodName;
			}
			if(!RefactorUtils.NameIsComplex(target.Name)) {
				newName = CodeRush.Language.CheckSimpleName(newName, CodeRush.Language.MemberAccessOperator);
			}
			MethodChanger changer = new MethodChanger(method, true);
			// These are the replacer's call edits that lie inside this declaration's file and
			// range. They are written into the body text below rather than returned as separate
			// changes.
			FileChangeCollection recursiveChanges = GetRecursiveReferenceChanges(method);
			MarkOrder(recursiveChanges);
			recursiveChanges.Sort(new ReverseFileChangeSorter());
			MethodCode methodCode = changer.MethodCode;
			// The code range is taken before ChangeSignatureOnly, and RestoreState runs right
			// after it, before the recursive edits are written into that range.
			CodeRange codeRange = (methodCode != null) ? methodCode.CodeRange : null;
			changer.ChangeSignatureOnly(newName, _NewReturnParameterNumber, _NewParamsOrder);
			if(methodCode != null) {
				methodCode.RestoreState();
			}
			if(codeRange != null) {
				SourceRange range = codeRange.Range;
				List<bool> initialReferencesInfo = new List<bool>();
				ArrayList references = codeRange.GetReferencesInRange(ref range);
				// Each text reference in the range has OffsetStartPos forced to true while the
				// edits are written. The original flags are saved by index and put back in the
				// loop below.
				foreach(TextReference reference in references) {
					initialReferencesInfo.Add(reference.OffsetStartPos);
					reference.OffsetStartPos = true;
				}
				SourcePoint offset = codeRange.SaveTextRange.Start;
				foreach(FileChange change in recursiveChanges) {
					// Change ranges are in document coordinates; ExtractFromDocument makes them
					// relative to the start of the saved text range. A point range becomes an
					// insertion, any other range a replacement.
					SourceRange extracted = change.Range.ExtractFromDocument(offset);
					if(extracted.IsPoint) {
						codeRange.PasteText(change.Text, extracted.Start);
					}
					else {
						codeRange.SetText(extracted, change.Text);
					}
				}
				for(int i = 0; i < references.Count; i++) {
					((TextReference)references[i]).OffsetStartPos = initialReferencesInfo[i];
				}
			}
			changer.UpdateFromReferences();
			changer.ChangeBlock(false);
			IList<SourceRange> formatRange;
			FileChangeCollection result = changer.GetFileChanges(out formatRange);
			// Format ranges are registered only when formatting is needed, the changer returned
			// some and the target has a file.
			if(_NeedMakeFormatting && (formatRange != null) && (target.FirstFile != null)) {
				for(int i = 0; i < formatRange.Count; i++) {
					AddFormatRange(target.FirstFile.Name, formatRange[i]);
				}
			}
			return result;
		}
		SourceRange GetCommonRange(FileChangeCollection changes) {
			// Returns the union of all change ranges, or SourceRange.Empty for a null or empty
			// collection.
			SourceRange result = SourceRange.Empty;
			if(changes == null)
				return result;
			for(int i = 0; i < changes.Count; i++) {
				SourceRange range = changes[i].Range;
				if(result.IsEmpty) {
					result = range;
				}
				else {
					result = SourceRange.Union(result, range);
				}
			}
			return result;
		}
		bool CanReplaceReference(IElement element) {
			MethodCallAnalyzeInstruction instr = new MethodCallAnalyzeInstruction();
			return instr.CanReplaceReference(element); 
		}
		bool IsRecursive(string file, SourceRange range) {
			for(int i = 0; i < _DeclarationRanges.Count; i++) {
				FileSourceRange declaration = _DeclarationRanges[i];
				// The path match uses String.Compare, so it is case-sensitive. A range counts only
				// if a declaration's range fully contains it.
				if(String.Compare(file, declaration.File.FilePath) == 0) {
					if(declaration.Range.Contains(range)) {
						return true;
					}
				}
			}
			return false;
		}
		bool IsRecursive(IElement element, bool excludeActiveDeclaration) {
			if(element == null)
				return false;
			// A reference inside the method being refactored is reported as not recursive, so it
			// is handled as an ordinary reference.
			if(excludeActiveDeclaration && (_Method != null)) {
				if(String.Compare(_Method.FileNode.FilePath, element.FirstFile.Name) == 0) {
					if(_MethodRange.Contains(element.FirstNameRange)) {
						return false;
					}
				}
			}
			return IsRecursive(element.FirstFile.Name, element.FirstNameRange);
		}
		FileChangeCollection GetRecursiveDeclarationChanges(Method method, FileChangeCollection changes) {
			FileChangeCollection result = new FileChangeCollection();
			// Keeps only changes in the method's file whose range lies wholly inside the method's
			// range.
			if(changes == null || changes.Count == 0)
				return result;
			string filePath = method.FileNode.FilePath;
			SourceRange range = method.Range;
			for(int i = 0; i < changes.Count; i++) {
				FileChange change = changes[i];
				if(String.Compare(filePath, change.File) == 0) {
					if(range.Contains(change.Range))
						result.Add(change);
				}
			}
			return result;
		}
		FileChangeCollection GetRecursiveReferenceChanges(Method method) {
			if(_Replacer == null)
				return new FileChangeCollection();
			FileChangeCollection declarationChanges = _Replacer.GetAllMethodCallChanges();
			return GetRecursiveDeclarationChanges(method, declarationChanges);
		}
		FileChangeCollection GetChangesForImplementor(IReferenceExpression target) {
			// For an explicit implementer only the name at its first name range is replaced with
			// the replacer's new method name; no arguments are touched.
			if(_Replacer.ReplacementInfo == null)
				return new FileChangeCollection();
			return new FileChangeCollection { new FileChange(
				target.FirstFile.Name,
				target.FirstNameRange,
				_Replacer.ReplacementInfo.NewMethodName
				)
			};
		}
		FileChangeCollection GetChangesForReference(IElement target) {
			if(_Replacer == null)
				return new FileChangeCollection();
			// References the analyzer rejects, and those inside another declaration, get no
			// changes here. Calls inside a declaration are applied by GetChangesForDeclaration
			// instead.
			if(!CanReplaceReference(target))
				return new FileChangeCollection();
			if(IsRecursive(target, true))
				return new FileChangeCollection();
			IReferenceExpression exp = target as IReferenceExpression;
			IMemberElement implemetnedMember;
			if((exp != null) && (exp.IsExplicitImplementer(out implemetnedMember))) {
				return GetChangesForImplementor(exp);
			}
			LanguageElement le = target.ToLanguageElement();
			if(le == null)
				return new FileChangeCollection();
			FileChangeCollection result = _Replacer.GetFileChangesForMethodCall(le);
			if(_NeedMakeFormatting) {
				LanguageElement parentMethod = le.GetParentMethodOrAccessor();
				if(parentMethod != null) {
					// Enclosing members with an empty range are not registered for formatting.
					if(!parentMethod.Range.IsEmpty && !_FormatScopes.ContainsKey(parentMethod)) {
						SourceRange range = parentMethod.Range;
						_FormatScopes.Add(parentMethod, range);
						AddFormatRange(target.FirstFile.Name, range);
					}
				}
			}
			return result;
		}
		public override void CollectChangesForTarget(SourceTreeResolver resolver, ReplacementsInfo list, IElement declaration, IElement target) {
			FileChangeCollection changes = null;
			// Method elements take the declaration path; every other target is treated as a
			// reference, and either result is added to the list for that target.
			if(target is IMethodElement) {
				changes = GetChangesForDeclaration(target as IMethodElement);
			}
			else {
				changes = GetChangesForReference(target);
			}
			list.AddReplacements(target, changes);
		}
	}
}
