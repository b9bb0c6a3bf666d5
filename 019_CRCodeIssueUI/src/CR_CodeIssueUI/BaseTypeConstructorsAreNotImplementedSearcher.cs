/*
 * Flags classes whose ancestor has only instance constructors with parameters while the class
 * still relies on a parameterless base constructor, either implicitly or explicitly. TypeHasIssue
 * passes the class to WantsToCallDefaultConstructor. That method gathers the ancestor's non-static
 * constructors, then checks how each of the class's own constructors chains. It uses
 * GetConstructorInitializer for initializer syntax and GetBasicConstructorCall for a leading New
 * call. A hit is reported as an error with a fixed message.
 */
using System;
using DevExpress.CodeRush.Core; 
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
	public class BaseTypeConstructorsAreNotImplementedSearcher : BaseTypesCodeIssueSearcher
	{
		private bool WantsToCallDefaultConstructor(ITypeElement type)
		{
			ITypeElement ancestorType = SourceModelUtils.GetAncestorType(type);
			if (ancestorType == null)
			{
				return false;
			}
			IElementCollection constructors = SourceModelUtils.GetConstructors(ancestorType, false);
			if (constructors == null || constructors.Count == 0)
			{
				return false;
			}
			// Static constructors are dropped, so a static one never counts as something a
			// subclass can chain to or as a parameterless base constructor.
			IElementCollection constructorsWithoutStatic = new IElementCollection();
			foreach(IElement constructor in constructors)
			{
				IMethodElement method = constructor as IMethodElement;
				if (method != null && !method.IsStatic)
				{
					constructorsWithoutStatic.Add(constructor);
				}
			}
			constructors = constructorsWithoutStatic;
			if (constructors.Count == 0)
			{
				return false;
			}
			// If the ancestor has any instance constructor that IsDefaultConstructor accepts, the
			// implicit base call can succeed, so nothing is flagged.
			foreach(IElement constructor in constructors)
			{
				if (SourceModelUtils.IsDefaultConstructor(constructor))
				{
					return false;
				}
			}
			IElementCollection typeConstructors = SourceModelUtils.GetConstructors(type, false);
			if (typeConstructors == null)
			{
				return false;
			}
			// A class with no declared constructors relies on the parameterless base constructor.
			// For example, an ancestor with only Foo(int) and an empty subclass reach this branch
			// and return true.
			if (typeConstructors.Count == 0)
			{
				if (constructors.Count == 1)
				{
					IMethodElement method = constructors[0] as IMethodElement;
					if (method != null && method.IsStatic)
					{
						return false;
					}
				}
				return true;
			}
			// The first non-static constructor that chains to base with no arguments, or chains to
			// nothing, decides the result. Constructors that delegate through this or pass base
			// arguments are skipped.
			foreach(IElement constructor in typeConstructors)
			{
				IMethodElement method = constructor as IMethodElement;
				if (method == null || method.IsStatic)
				{
					continue;
				}
				IConstructorInitializerElement constructorInitializer = GetConstructorInitializer(method);
				if (constructorInitializer != null)
				{
					if (constructorInitializer.Target != InitializerTarget.Base)
					{
						continue;
					}
					if (constructorInitializer.Arguments != null && constructorInitializer.Arguments.Count > 0)
					{
						continue;
					}
					return true;
				}
				bool baseClassConstrucorCall;
				IMethodCallStatement basicConstructorCall = GetBasicConstructorCall(method, out baseClassConstrucorCall);
				if (basicConstructorCall != null)
				{
					if (!baseClassConstrucorCall)
					{
						continue;
					}
					if (basicConstructorCall.Arguments != null && basicConstructorCall.Arguments.Count > 0)
					{
						continue;
					}
					return true;
				}
				// With no initializer and no leading New call, the constructor falls back on the
				// implicit parameterless base call.
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the first child of the constructor that is an initializer element, or null if
		/// there is none.
		/// </summary>
		private IConstructorInitializerElement GetConstructorInitializer(IMethodElement constructor)
		{
			if (constructor == null)
			{
				return null;
			}
			foreach(IElement child in constructor.Children)
			{
				IConstructorInitializerElement initializer = child as IConstructorInitializerElement;
				if (initializer != null)
				{
					return initializer;
				}
			}
			return null;
		}
		/// <summary>
		/// Recognises a constructor whose first statement is a call named New (compared
		/// case-insensitively) on a this or base reference, and the out flag tells which of the
		/// two. An empty body or any other first statement yields null with the flag false.
		/// </summary>
		private IMethodCallStatement GetBasicConstructorCall(IMethodElement constructor, out bool baseClassConstrucorCall)
		{
			baseClassConstrucorCall = false;
			if (constructor == null)
			{
				return null;
			}
			IElementCollection statements = constructor.CodeChildren;
			if (statements == null || statements.Count == 0)
			{
				return null;
			}
			IMethodCallStatement methodCallStatement = statements[0] as IMethodCallStatement;
			if (methodCallStatement == null)
			{
				return null;
			}
			if (String.Compare(methodCallStatement.Name, "New", true) != 0)
			{
				return null;
			}
			IMethodReferenceExpression methodReferenceExpression = methodCallStatement.Source as IMethodReferenceExpression;
			if (methodReferenceExpression == null)
			{
				return null;
			}
			IExpression source = methodReferenceExpression.Source;
			if (source == null || (source as IThisReferenceExpression == null && source as IBaseReferenceExpression == null))
			{
				return null;
			}
			baseClassConstrucorCall = source as IBaseReferenceExpression != null;
			return methodCallStatement;
		}
		protected override bool TypeHasIssue(ITypeElement type)
		{
			if (type == null)
			{			
				return false;
			}
			return WantsToCallDefaultConstructor(type);
		}
		protected override bool TypeIsAppropriate(ITypeElement type)
		{
			// Only IClassElement types are searched.
			return type as IClassElement != null;
		}
		protected override string IssueMessage
		{
			get
			{
				return "Base type constructors are not implemented";
			}
		}
		protected override CodeIssueType IssueType
		{
			get
			{
				return CodeIssueType.Error;
			}
		}
	}
}
