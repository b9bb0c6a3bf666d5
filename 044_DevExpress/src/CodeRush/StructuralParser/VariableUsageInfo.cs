/*
 * Describes how one variable is declared, read, modified and assigned relative to a selected
 * source range, split into before, inside and after that range. Calculate is the only way to build
 * an instance. It fills in name and type data and compares the declaration's range with the
 * selection. It then runs assignment analysis on the selection and its before and after parts, and
 * finally walks the variable's references to set the used and modified flags. Results are read
 * through the properties; only ResolvedType and IsValueType can be changed afterwards.
 */
using DevExpress.ZenmeRix.MetaData;
using System;
using System.Collections.Generic;
using System.Collections;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.CodeRush.StructuralParser {
    public class VariableUsageInfo {
		private string _Name;
		private string _FullTypeName;
		private string _TypeName;
		private BaseVariable _Variable;
		private SourceRange _Range;

		/// <summary>
		/// True when the variable is an InitializedVariable.
		/// </summary>
		private bool _IsInitialized;

		/// <summary>
		/// Where the declaration lies relative to the selected range.
		/// </summary>
		private bool _IsDeclaredBeforeRange;
		private bool _IsDeclaredInsideRange;
		private bool _IsDeclaredAfterRange;

		/// <summary>
		/// Set by SetUseOptions when any reference falls in that part; once set they stay true.
		/// </summary>
		private bool _IsUsedBeforeRange;
		private bool _IsUsedInsideRange;
		private bool _IsUsedAfterRange;

		/// <summary>
		/// True when a reference in that part modifies the variable, or when that part has any
		/// assignment; stays true once set.
		/// </summary>
		private bool _IsModifiedBeforeRange;
		private bool _IsModifiedInsideRange;
		private bool _IsModifiedAfterRange;

        /// <summary>
        /// True when assignment analysis of that part gives one of the results accepted by
        /// IsFirstAssignmentInside.
        /// </summary>
        private bool _FirstReferenceInsideIsReassignment;
        private bool _FirstReferenceAfterIsReassignment;
        private bool _FirstReferenceBeforeIsReassignment;

		/// <summary>
		/// Like the reassignment flags, but also true when the variable is read before it is
		/// assigned in that part. SetUseOptions reads them, so Calculate sets them first.
		/// </summary>
		private bool _HasAssignmentBefore;
		private bool _HasAssignmentInside;
		private bool _HasAssignmentAfter;

        /// <summary>
        /// Copied from the selection.
        /// </summary>
        private bool _IsRangeEnclosedInLoop;
        private bool _HasReturnFlowBreaks;
        private bool _IsValueType;

        private VariableUsageInfo()
        {
        }

		/// <summary>
		/// Parameters report their declared parameter type, and other variables their member type;
		/// null gives an empty string.
		/// </summary>
		private static string GetTypeName(BaseVariable local)
		{
			if (local == null)
				return string.Empty;
			else if (local is Param)
				return ((Param)local).ParamType;
			else
				return local.MemberType;
		}
        private static bool IsFirstAssignmentInside(BaseVariable local, NodesSelection selection, ISourceTreeResolver resolver)
        {
            if ((local == null) || (selection == null))
                return false;
            // True only for the FirstUseIsAssignment, AssignedBeforeReferenced and AssignedOnly
            // results. ReferencedBeforeAssigned and every other result give false, which is where
            // this differs from HasAssignmentInside.
            AssignmentAnalysisResult analysisResult = selection.AnalyseAssignments(local, false, resolver);
            switch (analysisResult)
            {
                case AssignmentAnalysisResult.FirstUseIsAssignment:
                case AssignmentAnalysisResult.AssignedBeforeReferenced:
                case AssignmentAnalysisResult.AssignedOnly:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// This method and the next run the same test on the selection's after and before parts.
        /// </summary>
        private static bool IsFirstAssignmentAfter(BaseVariable local, NodesSelection selection, ISourceTreeResolver resolver)
        {
            if ((local == null) || (selection == null))
                return false;
            return IsFirstAssignmentInside(local, selection.SelectionAfter, resolver);
        }

        private static bool IsFirstAssignmentBefore(BaseVariable local, NodesSelection selection, ISourceTreeResolver resolver)
        {
            if ((local == null) || (selection == null))
                return false;
            return IsFirstAssignmentInside(local, selection.SelectionBefore, resolver);
        }

		private static bool HasAssignmentInside(BaseVariable local, NodesSelection selection, ISourceTreeResolver resolver)
		{
			if ((local == null) || (selection == null))
				return false;
			// Also accepts ReferencedBeforeAssigned, so an assignment anywhere in the part counts,
			// whether or not a read comes first.
			AssignmentAnalysisResult analysisResult = selection.AnalyseAssignments(local, false, resolver);
			switch (analysisResult)
			{
                case AssignmentAnalysisResult.FirstUseIsAssignment:
                case AssignmentAnalysisResult.AssignedBeforeReferenced:
                case AssignmentAnalysisResult.AssignedOnly:
                case AssignmentAnalysisResult.ReferencedBeforeAssigned:
                    return true;
                default:
                    return false;
			}
		}

        private static bool HasAssignmentAfter(BaseVariable local, NodesSelection selection, ISourceTreeResolver resolver)
        {
            if ((local == null) || (selection == null))
                return false;
            return HasAssignmentInside(local, selection.SelectionAfter, resolver);
        }
        private static bool HasAssignmentBefore(BaseVariable local, NodesSelection selection, ISourceTreeResolver resolver)
        {
            if ((local == null) || (selection == null))
                return false;
            return HasAssignmentInside(local, selection.SelectionBefore, resolver);
        }

		/// <summary>
		/// Matches a reference that is the right operand of a binary operator whose left operand is
		/// a reference named cin and whose parent is a statement, and treats it as input written
		/// into the variable. The operator itself is not checked.
		/// </summary>
		private bool IsCinInput(ElementReferenceExpression expression)
		{
			if (expression == null)
				return false;

			LanguageElement binaryOperatorExpressionCandidate = expression.Parent;
			if (binaryOperatorExpressionCandidate == null)
				return false;

			BinaryOperatorExpression binaryOperatorExpression = binaryOperatorExpressionCandidate as BinaryOperatorExpression;
			if (binaryOperatorExpression == null)
				return false;

			Statement statement = binaryOperatorExpression.Parent as Statement;
			if (statement == null)
				return false;

			ElementReferenceExpression left = binaryOperatorExpression.LeftSide as ElementReferenceExpression;
			if (left == null)
				return false;

			if (binaryOperatorExpression.RightSide != expression)
				return false;

			if (left.Name != "cin")
				return false;

			return true;
		}

        private bool IsInModifiedArgumentDirection(ElementReferenceExpression expression)
        {
            if (expression == null)
                return false;
            // Only a direct parent counts: an out or in-out argument direction around the
            // reference means the call may write to it.
            ArgumentDirectionExpression argumentDirectionExpression = expression.Parent as ArgumentDirectionExpression;
            if (argumentDirectionExpression == null)
                return false;
            return (argumentDirectionExpression.Direction == ArgumentDirection.Out) ||
              (argumentDirectionExpression.Direction == ArgumentDirection.InOut);
        }

		/// <summary>
		/// Checks in order: a direct modification flagged on the reference, an out or in-out
		/// argument, cin input, and, for value types only, indirect modification.
		/// </summary>
		private bool IsModified(ElementReferenceExpression expression, bool isValueType)
		{
			if (expression == null)
				return false;

			if (expression.IsModified == true)
				return true;

            if (IsInModifiedArgumentDirection(expression))
                return true;

            if (IsCinInput(expression))
                return true;

            if (isValueType && expression.IsIndirectlyModified)
                return true;

			return false;
		}
		/// <summary>
		/// Sorts each reference by its position against the range; a reference starting exactly at
		/// the range end counts as after. A reference that only overlaps the range matches none of
		/// the three tests and is skipped. An empty range or a null variable leaves every flag
		/// false.
		/// </summary>
		private void SetUseOptions(BaseVariable local, LanguageElementCollection references, SourceRange range, bool isValueType)
		{
			if ((local == null) || (range == SourceRange.Empty))
				return;

            // When no references are given, the variable's own reference list is copied in; if
            // that is also null, nothing is classified.
            if (references == null)
            {
                ArrayList localReferences = local.References;
                if (localReferences != null)
                {
                    references = new LanguageElementCollection();
                    references.AddRange(localReferences);
                }
            }
				
			if (references != null)
			{
				int count = references.Count;
				for (int i = 0; i < count; i++)
				{
					// Entries that are not expressions are skipped. Expressions that are not
					// element references still count as uses but never as modifications, since
					// IsModified returns false for null.
					Expression expression = references[i] as Expression;
                    if (expression != null)
					{
						ElementReferenceExpression elementReferenceExpression = expression as ElementReferenceExpression;

						SourceRange expressionRange = expression.Range;

                        bool isModified = IsModified(elementReferenceExpression, isValueType);

						if (expressionRange.EndsBefore(range))
						{
							_IsUsedBeforeRange = true;

							// The modified flag is never cleared once true. Any use in a part that
							// has an assignment also sets it, so a part with one assignment and
							// one plain read reports modified even when that read is not a write.
							if (_IsModifiedBeforeRange == false)
                                _IsModifiedBeforeRange = isModified || _HasAssignmentBefore;
						}
						else if (range.Contains(expressionRange))
						{
							_IsUsedInsideRange = true;

							if (_IsModifiedInsideRange == false)
                                _IsModifiedInsideRange = isModified || _HasAssignmentInside;
						}
                        else if (expressionRange.StartsAfter(range) ||
                            (expressionRange.Start == range.End))
						{
							_IsUsedAfterRange = true;

							if (_IsModifiedAfterRange == false)
                                _IsModifiedAfterRange = isModified || _HasAssignmentAfter;
						}
					}
				}
			}
		}
		public static VariableUsageInfo Calculate(BaseVariable local, NodesSelection selection)
		{
            return Calculate(local, null, selection);
		}
        public static VariableUsageInfo Calculate(BaseVariable local, LanguageElementCollection references, NodesSelection selection)
        {
            return Calculate(null, local, references, selection, false);
        }
        public static VariableUsageInfo Calculate(BaseVariable local, LanguageElementCollection references, NodesSelection selection, bool isValueType)
        {
            ISourceTreeResolver resolver = null;
            return Calculate(resolver, local, references, selection, isValueType);
        }

        /// <summary>
        /// Overloads without a resolver pass null, and the shortest ones also pass isValueType as
        /// false.
        /// </summary>
        public static VariableUsageInfo Calculate(ISourceTreeResolver resolver, BaseVariable local, LanguageElementCollection references, NodesSelection selection, bool isValueType)
        {
            VariableUsageInfo result = new VariableUsageInfo();

            // A null variable or selection yields an instance with null names and every flag
            // false.
            if ((local == null) || (selection == null))
                return result;

            LanguageElement parent = local.GetParentMethodOrPropertyAccessor();
            if (parent == null)
                parent = local.GetParentMethodOrEventAccessor();

            SourceRange selectionRange = selection.Range;

            result._Name = local.Name;
            result._TypeName = VariableUsageInfo.GetTypeName(local);
            result._FullTypeName = local.FullTypeName;
            result._Variable = local;
            result._Range = selectionRange;

            result._IsInitialized = local is InitializedVariable;

            // Uses the declaration's own range: ending before the selection start means before,
            // and starting after its end means after. A declaration that overlaps a boundary sets
            // none of the three.
            result._IsDeclaredBeforeRange = ((LanguageElement)local).Range.EndsBefore(selectionRange.Start);
            result._IsDeclaredInsideRange = selectionRange.Contains(((LanguageElement)local).Range);
            result._IsDeclaredAfterRange = ((LanguageElement)local).Range.StartsAfter(selectionRange.End);


            result._IsValueType = isValueType;

            result._FirstReferenceInsideIsReassignment = VariableUsageInfo.IsFirstAssignmentInside(local, selection, resolver);
            result._FirstReferenceAfterIsReassignment = VariableUsageInfo.IsFirstAssignmentAfter(local, selection, resolver);
            result._FirstReferenceBeforeIsReassignment = VariableUsageInfo.IsFirstAssignmentBefore(local, selection, resolver);

            // Must come before SetUseOptions, which folds these assignment flags into the modified
            // flags.
            result._HasAssignmentBefore = VariableUsageInfo.HasAssignmentBefore(local, selection, resolver);
            result._HasAssignmentInside = VariableUsageInfo.HasAssignmentInside(local, selection, resolver);
            result._HasAssignmentAfter = VariableUsageInfo.HasAssignmentAfter(local, selection, resolver);

            result.SetUseOptions(local, references, selectionRange, isValueType);

            result._IsRangeEnclosedInLoop = selection.IsRangeEnclosedInLoop;
            result._HasReturnFlowBreaks = selection.HasReturnFlowBreaks;

            return result;
        }


        #region Public Properties

        public string Name { get { return _Name; } }
        public string FullTypeName { get { return _FullTypeName; } }
        public string TypeName { get { return _TypeName; } }
        public BaseVariable Variable { 
			get { 
				return _Variable; 
			} 
		}
		public SourceRange Range { 
			get { 
				return _Range; 
			} 
		}

		public bool IsInitialized { 
			get { 
				return _IsInitialized; 
			} 
		}

		public bool IsDeclaredBeforeRange { 
			get { 
				return _IsDeclaredBeforeRange; 
			} 
		}
		public bool IsDeclaredInsideRange { 
			get { 
				return _IsDeclaredInsideRange; 
			} 
		}
		public bool IsDeclaredAfterRange { 
			get { 
				return _IsDeclaredAfterRange; 
			} 
		}

		public bool IsUsedBeforeRange { 
			get { 
				return _IsUsedBeforeRange; 
			} 
		}
		public bool IsUsedInsideRange { 
			get { 
				return _IsUsedInsideRange; 
			} 
		}
		public bool IsUsedAfterRange { 
			get { 
				return _IsUsedAfterRange; 
			} 
		}

        public bool IsRangeEnclosedInLoop
        {
            get { return _IsRangeEnclosedInLoop; }
        }

        public bool HasReturnFlowBreaks
        {
            get { return _HasReturnFlowBreaks; }
        }

        public bool IsModifiedBeforeRange { 
			get { 
				return _IsModifiedBeforeRange; 
			} 
		}
		public bool IsModifiedInsideRange { 
			get { 
				return _IsModifiedInsideRange; 
			} 
		}
		public bool IsModifiedAfterRange { 
			get { 
				return _IsModifiedAfterRange; 
			} 
		}

        public bool FirstReferenceInsideIsReassignment
        {
            get
            {
                return _FirstReferenceInsideIsReassignment;
            }
        }

        public bool FirstReferenceAfterIsReassignment
        {
            get
            {
                return _FirstReferenceAfterIsReassignment;
            }
        }

        public bool FirstReferenceBeforeIsReassignment
        {
            get
            {
                return _FirstReferenceBeforeIsReassignment;
            }
        }

        #endregion
        /// <summary>
        /// Not set by Calculate; it stays null until a caller assigns it.
        /// </summary>
        public IElement ResolvedType { get; set; }
        public bool IsValueType { get => _IsValueType; set => _IsValueType = value; }
    }
 }
