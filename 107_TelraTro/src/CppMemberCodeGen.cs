/*
 * Writes class members as C++/CLI-style text into the shared Code writer: variables, methods,
 * properties, events, delegates, enum elements, parameters and generic constraints. A function
 * pointer type is found by walking each type reference's Qualifier chain, and such members are
 * written in declarator form with the name inside the parentheses. Variables declared together are
 * linked through PreviousVariable and NextVariable. The first writes the type, each later one
 * writes a comma, and the last writes the semicolon. Methods are written as a prototype, then
 * either a semicolon or their nodes as the body.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using System.Collections.Generic;
using System.Collections;
using DevExpress.CodeRush.Core;
namespace TelraTro {
	public class CppMemberCodeGen : MemberCodeGenBase {
		public CppMemberCodeGen( CodeGen codeGen ) :
			base( codeGen ) {
		}
		/// <summary>
		/// Writes a method whose type contains a function pointer in declarator form. The output is
		/// the prototype type, then "(Qualifier::*name(method params))", then the pointer type's
		/// own parameter list. The method's parameters therefore sit beside its name inside the
		/// parentheses, giving a shape such as R (*f(int))(char).
		/// </summary>
		private void GenerateFunctionTypeReferenceMethodHeader( Method method ) {
			if ( method == null )
				return;
			// Returns without output when no function pointer appears anywhere on the type's
			// qualifier chain. Callers test this first through IsFunctionTypeReferenceMember.
			FunctionPointerTypeReference functionTypeReference = GetFunctionPointerTypeReference( method );
			if ( functionTypeReference == null )
				return;
			GenerateMethodPrototypeType( method );
			Code.Write( "(" );
			if ( functionTypeReference.NameQualifier != null ) {
				CodeGen.GenerateElement( functionTypeReference.NameQualifier );
				Code.Write( "::" );
			}
			Code.Write( "*{0}", method.Name );
			GenerateParameters( ( ICollection )method.Parameters );
			Code.Write( ")" );
			// A null parameter list on the pointer type still writes empty parentheses through
			// LanguageElementCollection.Empty, so the declarator always ends in a call signature,
			// e.g. (*f(int))().
			if ( functionTypeReference.Parameters != null )
				GenerateParameters( functionTypeReference.Parameters as ICollection );
			else
				GenerateParameters( LanguageElementCollection.Empty );

			if ( !method.IsMemberFunctionConst )
				CppHelperCodeGen.GenerateConstVolatileAccessSpecifiers( Code, functionTypeReference.AccessSpecifiers );

		}
		/// <summary>
		/// Writes the prefix of one variable declaration. The first variable of a list
		/// (PreviousVariable null) gets access specifiers and its source type. Each later one gets
		/// a comma instead, so "int a, b" shares one type.
		/// </summary>
		private void GenerateBaseVariable( BaseVariable var, bool isFixedSizeBuffer ) {
			if ( var.IsInitOnly )
				Code.WriteLine( "initonly" );
			if ( var.IsLiteral )
				Code.Write( "literal " );
			Variable visibleVariable = var as Variable;
			if ( visibleVariable != null && visibleVariable.PreviousVariable == null ) {
				CppHelperCodeGen.GenerateAccessSpecifiers( Code, var.AccessSpecifiers );
				CppHelperCodeGen.GetSourceType( this.CodeGen, var );
			}
			else
				Code.Write( "," );
			Code.Write( " " );
			GenerateTypeAndName( var );
		}

		private bool IsFunctionTypeReferenceMember( Member member ) {
			return ( GetFunctionPointerTypeReference( member ) ) != null;
		}
		/// <summary>
		/// Starts at the member's type and follows each Qualifier link, returning the first
		/// FunctionPointerTypeReference it meets. A pointer or reference wrapped around a function
		/// pointer therefore still counts. Returns null when the chain ends or a qualifier is not a
		/// TypeReferenceExpression.
		/// </summary>
		private FunctionPointerTypeReference GetFunctionPointerTypeReference( Member member ) {
			if ( ( member == null ) || ( member.MemberTypeReference == null ) )
				return null;
			TypeReferenceExpression tempRef = member.MemberTypeReference;
			while ( tempRef != null ) {
				FunctionPointerTypeReference functionTypeReference = tempRef as FunctionPointerTypeReference;
				if ( functionTypeReference != null )
					return functionTypeReference;
				tempRef = tempRef.Qualifier as TypeReferenceExpression;
			}
			return null;
		}
		/// <summary>
		/// Collects the type references that wrap the function pointer on the qualifier chain, then
		/// writes them in reverse order. Example: the chain A -&gt; B -&gt; function pointer
		/// collects [A, B] and writes B, then A.
		/// </summary>
		private void GenerateTypeModifiersIfNeeded( TypeReferenceExpression memberType ) {
			// A bare function pointer type has no wrapping modifiers to write here.
			if ( ( memberType == null ) || ( memberType is FunctionPointerTypeReference ) )
				return;
			TypeReferenceExpressionCollection refCollection = new TypeReferenceExpressionCollection();
			TypeReferenceExpression refExpression = memberType;
			while ( refExpression != null && !( refExpression is FunctionPointerTypeReference ) ) {
				refCollection.Add( refExpression );
				refExpression = refExpression.Qualifier as TypeReferenceExpression;
			}
			for ( int i = refCollection.Count - 1; i >= 0; i-- ) {
				CppHelperCodeGen.GenerateWithoutSourceType( this.CodeGen, refCollection[ i ] as TypeReferenceExpression );
			}

		}
		/// <summary>
		/// Writes a function pointer variable as "Ret (Qualifier::*name modifiers)(params)",
		/// followed by the pointer's const/volatile specifiers.
		/// </summary>
		private void GenerateTypeAndVarNameForFunctionTypeReference( BaseVariable baseVariable ) {
			if ( baseVariable == null )
				return;
			FunctionPointerTypeReference functionPointerTypeReference = GetFunctionPointerTypeReference( baseVariable );
			if ( functionPointerTypeReference == null )
				return;
			CppHelperCodeGen.GenerateWithoutSourceType( this.CodeGen, functionPointerTypeReference.ReturnType as TypeReferenceExpression );
			Code.Write( "(" );
			Expression nameQualifier = null;
			// The pointer type's own name qualifier takes precedence, and the variable type's
			// qualifier is the fallback. With neither, no "::" prefix is written.
			if ( functionPointerTypeReference.NameQualifier != null )
				nameQualifier = functionPointerTypeReference.NameQualifier;
			else if ( baseVariable.MemberTypeReference.NameQualifier != null )
				nameQualifier = baseVariable.MemberTypeReference.NameQualifier;
			if ( nameQualifier != null ) {
				CodeGen.GenerateElement( nameQualifier );
				Code.Write( "::" );
			}
			Code.Write( "*{0}", baseVariable.Name );
			// Modifiers wrapping the function pointer go after the name, inside the parentheses.
			GenerateTypeModifiersIfNeeded( baseVariable.MemberTypeReference );
			Code.Write( ")" );
			if ( functionPointerTypeReference.Parameters != null )
				GenerateParameters( functionPointerTypeReference.Parameters as ICollection );
			else
				GenerateParameters( LanguageElementCollection.Empty );
			CppHelperCodeGen.GenerateConstVolatileAccessSpecifiers( Code, functionPointerTypeReference.AccessSpecifiers );
		}
		/// <summary>
		/// Chooses one of three spellings: the function pointer declarator, the helper's
		/// type-and-name output for a type reference, or only the name when there is just a
		/// non-empty type string. With none of these, nothing is written.
		/// </summary>
		private void GenerateTypeAndName( BaseVariable bv ) {
			if ( IsFunctionTypeReferenceMember( bv ) )
				GenerateTypeAndVarNameForFunctionTypeReference( bv );
			else if ( bv.MemberTypeReference != null )
				CppHelperCodeGen.GenerateWithoutSourceType( this.CodeGen, bv );
			else if ( bv.MemberType != null && bv.MemberType != string.Empty )
				Code.Write( bv.Name );
		}
		private void GenerateBaseVariable( BaseVariable var ) {
			GenerateBaseVariable( var, false );
		}
		/// <summary>
		/// Ends a declaration. Only a last variable that is not a detail node writes the semicolon.
		/// Otherwise the next variable is passed to AddSkiped and generated at once, which writes
		/// ", name". This recursion continues until the last variable of the list.
		/// </summary>
		private void GenerateVariableEnd( Variable var ) {
			Variable nextVar = var.NextVariable as Variable;
			if ( !var.IsDetailNode && nextVar == null ) {
				Code.Write( ";" );
				return;
			}
			if ( nextVar != null ) {
				AddSkiped( nextVar );
				CodeGen.GenerateCode( Code, nextVar );
			}
		}
		/// <summary>
		/// Writes only the parameter types, separated by delimiter, and skips elements that are not
		/// Param. An indexed property uses it to write something like "[int, int]".
		/// </summary>
		private void GenerateParameterTypes( LanguageElementCollection parameters, string delimiter ) {
			if ( parameters == null )
				return;
			int count = parameters.Count;
			for ( int i = 0; i < count; i++ ) {
				Param param = parameters[ i ] as Param;
				if ( param == null )
					continue;
				GenerateMemberType( param, false );
				if ( i < count - 1 )
					Code.Write( delimiter );
			}
		}

		protected override void GenerateVariable( Variable var ) {
			GenerateBaseVariable( var, var.IsFixedSizeBuffer );
			GenerateVariableEnd( var );
		}
		protected override void GenerateInitializedVariable( InitializedVariable var ) {
			if ( var == null )
				return;
			GenerateBaseVariable( var );
			// For a short initialization no " = " is written, so the expression follows the name
			// directly.
			bool isShortInitialize = var.IsShortInitialize;
			if ( !isShortInitialize )
				Code.Write( " = " );
			CodeGen.GenerateCode( Code, var.Expression );
			GenerateVariableEnd( var );
		}
		/// <summary>
		/// Value is optional. Without it the declaration ends right after the name.
		/// </summary>
		protected override void GenerateConst( Const var ) {
			GenerateBaseVariable( var );
			if ( var.Value != null ) {
				Code.Write( " = " );
				CodeGen.GenerateCode( Code, var.Value );
			}
			GenerateVariableEnd( var );
		}
		protected override void GenerateInitializedVolatile( InitializedVolatile var ) {
			GenerateBaseVariable( var );
			if ( var.Value != null ) {
				Code.Write( " = " );
				CodeGen.GenerateCode( Code, var.Value );
			}
			GenerateVariableEnd( var );
		}
		/// <summary>
		/// Written exactly as a const. No extra keyword is added here.
		/// </summary>
		protected override void GenerateConstVolatile( ConstVolatile var ) {
			GenerateConst( var );
		}
		/// <summary>
		/// Written exactly as a plain variable.
		/// </summary>
		protected override void GenerateVolatile( Volatile var ) {
			GenerateVariable( var );
		}




		protected void GenerateMemberType( Member member ) {
			GenerateMemberType( member, true );
		}
		/// <summary>
		/// A delegate's return type, written as a member's type is: the element type, its pointer
		/// text, then a space.
		/// </summary>
		protected void GenerateMemberType( DelegateDefinition member ) {
			TypeReferenceExpression type = member.MemberTypeReference;
			CppHelperCodeGen.GetSourceType( CodeGen, type );
			Code.Write( CppHelperCodeGen.GetSimpleTypeWithoutPriority( CodeGen, type ) );
			Code.Write( " " );
		}
		protected void GenerateMemberType( Member member, bool addSpace ) {
			GenerateMemberType( member, addSpace, CodeGen );
		}
		protected void GenerateMemberType( Member member, bool addSpace, CodeGen codeGen ) {
			CppHelperCodeGen.GenerateMemberType( codeGen, member, addSpace );
		}




		/// <summary>
		/// Writes the type part of a prototype: the member type for functions and "void " for
		/// procedures. Other method kinds, such as constructors, get no type. The prototype type
		/// ends with "const " when set and the calling convention name when one exists.
		/// </summary>
		protected virtual void GenerateMethodPrototypeType( Method method ) {
			if ( method == null )
				return;
			if ( method.MethodType == MethodTypeEnum.Function )
				GenerateMemberType( method );
			else if ( method.MethodType == MethodTypeEnum.Procedure )
				Code.Write( "void " );
			if ( method.IsConst )
				Code.Write( "const " );
			string callingConvention = CppHelperCodeGen.GetCallingConventionSpecifierName( method.CallingConvention );
			if ( ( callingConvention != null ) && ( callingConvention != string.Empty ) )
				Code.Write( callingConvention );
		}

		protected override void GenerateMethodPrototype( MethodPrototype member ) {
			GenerateMethodPrototype( member, true );
		}
		/// <summary>
		/// Access prefix flags and function modifiers surround the signature unless the parent is a
		/// union. The array part taken from the return type follows the signature. GenerateMethod
		/// passes false for endWithSemicolon when a body follows.
		/// </summary>
		protected void GenerateMethodPrototype( Method method, bool endWithSemicolon ) {
			if ( method.Parent == null || method.Parent.ElementType != LanguageElementType.Union )
				if ( method.AccessSpecifiers != null )
					CppHelperCodeGen.WritePrefixFlags( Code, method.AccessSpecifiers );
			// Function pointer return types need the declarator form. Other methods write the
			// type, the qualified name and the parameters in that order.
			if ( IsFunctionTypeReferenceMember( method ) )
				GenerateFunctionTypeReferenceMethodHeader( method );
			else {
				GenerateMethodPrototypeType( method );
				CppHelperCodeGen.GenerateQualifiedName( this.CodeGen, method );
				CppHelperCodeGen.GenerateParameters( this, method.Parameters );
			}
			if ( method.IsMemberFunctionConst )
				Code.Write( " const" );
			ArrayList info = CppHelperCodeGen.GetInfoForTypeGeneration( this.CodeGen, method.MemberTypeReference );
			Code.Write( CppHelperCodeGen.GetArrayTypeWithoutPriority( info ) );
			if ( method.Parent == null || method.Parent.ElementType != LanguageElementType.Union )
				if ( method.AccessSpecifiers != null )
					CppHelperCodeGen.WriteFunctionModifier( Code, method.AccessSpecifiers );
			if ( endWithSemicolon )
				Code.Write( ";" );
		}


		/// <summary>
		/// Interface members, abstract methods and methods with GenerateCodeBlock off become
		/// prototypes ending in ";". All other methods get the signature, then their nodes as the
		/// body.
		/// </summary>
		protected override void GenerateMethod( Method method ) {
			if ( method == null )
				return;
			if ( CppHelperCodeGen.IsInterfaceParent( method.Parent ) || method.IsAbstract || !method.GenerateCodeBlock )
				GenerateMethodPrototype( method, true );
			else {
				GenerateMethodPrototype( method, false );
				// A constructor's initializer is taken from its first node and generated before
				// the node list.
				if ( method.MethodType == MethodTypeEnum.Constructor && method.HasInitializer )
					CodeGen.GenerateElement( method.Nodes[ 0 ]  as LanguageElement );
				CppHelperCodeGen.GenerateNodeList( this, method.Nodes );
			}
		}
		/// <summary>
		/// Writes "property", the access specifiers and the type. Next comes either the name or an
		/// indexer, "default[...]" or "Name[...]", which lists only the parameter types. The
		/// accessor nodes follow.
		/// </summary>
		protected override void GenerateProperty( DevExpress.CodeRush.StructuralParser.Property property ) {
			if ( property == null )
				return;
			Code.Write( "property " );
			CppHelperCodeGen.GenerateAccessSpecifiers( Code, property.AccessSpecifiers );
			GenerateMemberType( property );
			if ( property.IsIndexed ) {
				if ( property.IsDefault ) {
					Code.Write( "default" );
				}
				else
					CppHelperCodeGen.GenerateQualifiedName( this.CodeGen, property );
				Code.Write( "[" );
				GenerateParameterTypes( property.Parameters, ", " );
				Code.Write( "]" );
			}
			else
				CppHelperCodeGen.GenerateQualifiedName( this.CodeGen, property );
			CppHelperCodeGen.GenerateNodeList( this, property.Nodes );
		}
		/// <summary>
		/// Events with an adder or remover get a braced block of their nodes. Abstract events and
		/// events in a union end with ";" instead, as do events without accessors.
		/// </summary>
		protected override void GenerateEvent( Event member ) {
			if ( member.Parent == null || member.Parent.ElementType != LanguageElementType.Union )
				CppHelperCodeGen.GenerateAccessSpecifiers( Code, member.AccessSpecifiers );
			Code.Write( "event " );
			GenerateMemberType( member );
			Code.Write( member.Name );
			if ( member.Adder != null || member.Remover != null ) {
				if ( member.IsAbstract || ( member.Parent != null && member.Parent.ElementType == LanguageElementType.Union ) ) {
					Code.Write( ";" );
					return;
				}
				Code.WriteLine();
				Code.WriteLine( "{" );
				Code.IncreaseIndent();
				GenerateElementCollection( member.Nodes, string.Empty, true );
				Code.DecreaseIndent();
				// The line break before the closing brace is written only when there are nodes.
				if ( member.NodeCount > 0 )
					Code.WriteLine();
				Code.Write( "}" );
			}
			else
				Code.Write( ";" );
		}
		protected override void GenerateDelegate( DelegateDefinition member ) {
			CppHelperCodeGen.GenerateMemberVisibility( Code, member.Visibility );
			CppHelperCodeGen.GenerateAccessSpecifiers( Code, member.AccessSpecifiers );
			Code.Write( "delegate " );
			GenerateMemberType( member );
			Code.Write( member.Name );
			Code.Write( "(" );
			GenerateParameters( member.Parameters as ICollection, ", " );
			Code.Write( ")" );
			Code.Write( ";" );
		}
		protected override void GenerateEnumElement( EnumElement element ) {
			Code.Write( element.Name );
			// A parsed value expression takes precedence over the value's text.
			if ( element.ValueExpression != null ) {
				Code.Write( " = " );
				CodeGen.GenerateCode( Code, element.ValueExpression );
			}
			else if ( element.Value != null && element.Value.Length > 0 ) {
				Code.Write( " = " );
				Code.Write( element.Value );
			}
			// A comma follows each element that has a next sibling, so the last enum member has
			// none.
			if ( element.NextSibling != null )
				Code.Write( "," );
		}
		/// <summary>
		/// A parameter named "..." is written as the ellipsis alone, with no type or default.
		/// Otherwise the space before the type and name is written only when there is a name or a
		/// base type.
		/// </summary>
		protected override void GenerateParameter( Param param ) {
			if ( param == null )
				return;
			if ( param.Name == "..." ) {
				Code.Write( "..." );
				return;
			}
			CppHelperCodeGen.GenerateAccessSpecifiers( Code, param.AccessSpecifiers );
			CppHelperCodeGen.GetSourceType( this.CodeGen, param as Member );
			if ( ( ( param.Name != null ) && ( param.Name != string.Empty ) )
				|| ( ( param.MemberTypeReference != null )
				&& ( param.MemberTypeReference.BaseType != null ) ) )
				Code.Write( " " );
			GenerateTypeAndName( param );
			// The parsed default expression is preferred over the default value text. With
			// neither, no " = " is written.
			if ( ( param.DefaultValueExpression != null )
				|| ( ( param.DefaultValue != null )
				&& ( param.DefaultValue != string.Empty ) ) ) {
				Code.Write( " = " );
				if ( param.DefaultValueExpression != null )
					CodeGen.GenerateCode( Code, param.DefaultValueExpression );
				else if ( ( param.DefaultValue != null ) && ( param.DefaultValue != string.Empty ) ) {
					Code.Write( param.DefaultValue );
				}
			}
		}
		protected LanguageElementCollection GetParameters( LanguageElement element ) {
			return CppHelperCodeGen.GetParameters( element );
		}
		/// <summary>
		/// These element kinds produce no output from this generator.
		/// </summary>
		protected override void GenerateImplicitVariable( ImplicitVariable member ) {
		}
		protected override void GenerateExtensionMethodParam( ExtensionMethodParam member ) {
		}
		protected override void GenerateLambdaImplicitlyTypedParam( LambdaImplicitlyTypedParam member ) {
		}
		protected override void GenerateQueryIdent( QueryIdent expression ) {
		}
		public override void GenerateParameters( ICollection parameters ) {
			Code.Write( "(" );
			GenerateElementCollection( parameters, ", " );
			Code.Write( ")" );
		}
		protected override void Write( string text ) {
			Code.Write( text );
		}
		/// <summary>
		/// Writes nothing. Type parameters and constraints are written through the separate methods
		/// below.
		/// </summary>
		public override void GenerateGenericModifier( GenericModifier generic ) {
		}
		public override void GenerateTypeParameter( TypeParameter parameter ) {
			if ( parameter == null )
				return;
			Code.Write( parameter.Name );
		}
		public override void GenerateTypeParameterConstraints( GenericModifier generic, bool addLastNewLine ) {
			if ( generic == null )
				return;
			Code.IncreaseIndent();
			GenerateTypeParameterConstraints( generic.TypeParameters, addLastNewLine );
			Code.DecreaseIndent();
		}
		public override void GenerateTypeParameters( GenericModifier generic ) {
			if ( generic == null )
				return;
			Code.Write( "<" );
			GenerateTypeParameterCollection( generic.TypeParameters );
			Code.Write( ">" );
		}
		/// <summary>
		/// Writes one where clause per type parameter that has constraints, and skips unconstrained
		/// parameters. A line break follows each clause except the one at the last index, unless
		/// addLastNewLine is set.
		/// </summary>
		public override void GenerateTypeParameterConstraints( TypeParameterCollection collection, bool addLastNewLine ) {
			if ( collection == null )
				return;
			int count = collection.Count;
			for ( int i = 0; i < count; i++ ) {
				TypeParameter parameter = collection[ i ];
				if ( !CppHelperCodeGen.HasTypeParameterConstraints( parameter ) )
					continue;
				Code.Write( "where " );
				Code.Write( parameter.Name );
				Code.Write( " : " );
				GenerateTypeParameterConstraintCollection( parameter.Constraints );
				if ( ( i < count - 1 ) | addLastNewLine )
					Code.WriteLine();
			}
		}
		/// <summary>
		/// Maps constraint kinds to C++/CLI spellings: class becomes "ref class", struct becomes
		/// "value class" and the constructor constraint becomes "gcnew()". Named constraints go
		/// through the code generator, and any other kind writes its name.
		/// </summary>
		public override void GenerateTypeParameterConstraint( TypeParameterConstraint constraint ) {
			if ( constraint == null )
				return;
			switch ( constraint.ElementType ) {
				case LanguageElementType.ClassConstraint:
					Code.Write( "ref class" );
					break;
				case LanguageElementType.StructConstraint:
					Code.Write( "value class" );
					break;
				case LanguageElementType.ConstructorConstraint:
					Code.Write( "gcnew()" );
					break;
				case LanguageElementType.NamedTypeParameterConstraint:
					CodeGen.GenerateCode( Code, ( constraint as NamedTypeParameterConstraint ).TypeReference );
					break;
				default:
					Code.Write( constraint.Name );
					break;
			}
		}
	}
}
