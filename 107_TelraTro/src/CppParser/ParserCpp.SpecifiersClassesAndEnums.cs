/*
 * Recursive-descent routines that read declaration specifiers, class and enum bodies, elaborated
 * type references, using declarations, generic parameter lists and declarators, and turn them into
 * structural parser nodes. Each routine tests the lookahead token la against token kinds or
 * StartOf sets, consumes tokens with Get or Expect so that tToken holds the last one read, and
 * reports unexpected input through SynErr with a numbered code. Specifier routines record tokens
 * and ranges on a shared CppDeclarator passed by ref. TypeSpecifierCore builds TypeDeclaration or
 * Enumeration nodes, opens a context around each body so nested members attach to it, and closes
 * that context before DeclareType runs. Parser-wide state is saved and restored around these
 * nested parses: _GenericModifier, the storage-class string and range, and the visibility stacks.
 */
using System;
using System.Collections;

using DevExpress.CodeRush.StructuralParser;

using TelraTro.VariableParametrs;

namespace TelraTro.CppParser
{
	public partial class ParserCpp: CppParserBase
	{
		/// <summary>
		/// Parses a generic parameter list with any following constraint clauses into a
		/// GenericModifier held in _GenericModifier. _IsGenericContext is true only while the list
		/// and constraints are parsed. If a modifier was already pending, the two are merged into
		/// one ComplexGenericModifier so the older one is not lost. A new list is appended to an
		/// existing complex modifier, while a plain earlier modifier is wrapped together with the
		/// new one.
		/// </summary>
		private void GenericDeclaration()
		{

			GenericModifier returnValue = null;
			GenericModifier old_genericModifier = null;

			// Captured before the opening token is consumed, so the modifier's range starts there
			// and ends at the token after the parameter list.
			Token resultToken = la;
			TypeParameterCollection collTypeParam = null;
		
			_IsGenericContext = true;
			Expect(184);
			Expect(30);
			GenericParameterList(out collTypeParam);
			Expect(29);
		
			returnValue = new GenericModifier(collTypeParam, GetRange(resultToken, tToken));
			// The pending modifier is saved before being replaced, so it can be merged below
			// rather than overwritten.
			old_genericModifier = _GenericModifier;
			_GenericModifier = returnValue;
		
			while (la.Type == 223)
			{
				ConstraintClause();
			}
		
			_IsGenericContext = false;
		
			// need to concatenate multiple GenericModifiers
			if (old_genericModifier != null)
			{
				// Example: a first list yields modifier A, and a second finds A here and wraps A
				// and B in a new complex modifier spanning both. A third list then finds that
				// complex modifier, appends C and widens its range to end at C.
				if (old_genericModifier is ComplexGenericModifier) // we already have a complex modifier
				{
					(old_genericModifier as ComplexGenericModifier).GenericModifiers.Add(_GenericModifier);
					old_genericModifier.AddDetailNode(_GenericModifier);
					old_genericModifier.SetRange(GetRange(old_genericModifier, _GenericModifier));
					_GenericModifier = old_genericModifier;			// restore value
				}
				else	// need to create a ComplexGenericModifier
				{
					ComplexGenericModifier complexModifier = new ComplexGenericModifier();
					complexModifier.GenericModifiers.Add(old_genericModifier);
					complexModifier.GenericModifiers.Add(_GenericModifier);		
					complexModifier.AddDetailNode(old_genericModifier);
					complexModifier.AddDetailNode(_GenericModifier);
					complexModifier.SetRange(GetRange(old_genericModifier, _GenericModifier));
					_GenericModifier = complexModifier;
				}
			}

		}




		/// <summary>
		/// Consumes the first token, an optional token of kind 106 that is not recorded, an
		/// optional kind-170 token, an optional nested qualifier and the unqualified name, then the
		/// terminator. The parts become one element reference wrapped in a UsingDeclaration, which
		/// spans from the first token to the terminator and is added as a node.
		/// </summary>
		private void UsingDeclaration()
		{
		
			Expression nestedNameSpecifier = null;
			Token typenameKeywordToken = null;
			Expression unqualifiedId = null;
		
		
			Expect(116);
			Token usingKeywordToken = tToken;
			if (la.Type == 106) Get();
			if (la.Type == 170) { Get(); typenameKeywordToken = tToken; }
			if (IsNestedNameSpecifier())
			{
				NestedNameSpecifier(out nestedNameSpecifier, false);
			}
			UnqualifiedId(out unqualifiedId);
			Expect(15);
		
			Expression elementReference = GetElementReference(typenameKeywordToken, nestedNameSpecifier, unqualifiedId);
			UsingDeclaration usingDeclaration = GetUsingDeclaration(elementReference);
		
			usingDeclaration.SetRange(GetRange(usingKeywordToken, tToken));
			AddNode(usingDeclaration);
		}





		/// <summary>
		/// Reads one prefix item: a storage class specifier, a function specifier, or a token of
		/// kind 176 or 98, stored as FriendToken or TypeDefToken. Only the first of each of those
		/// two tokens is kept. When an item is recorded and whichPrefix is not null, RangePrefix
		/// covers it. The first item sets the range and IsPrefix, and later ones extend it to the
		/// newest token, so three items in a row give one range from the first to the third.
		/// </summary>
		private void DeclSpecifierPrefix(ref CppDeclarator whichPrefix)
		{
			bool set_prefixData = false;
			if (StartOf(34))
			{
				StorageClassSpecifier(ref whichPrefix);
				set_prefixData = true;
			}
			else if (la.Type == 62 || la.Type == 108 || la.Type == 124)
			{
				FunctionSpecifier(ref whichPrefix);
				set_prefixData = true;
			}
			else if (la.Type == 176)
			{
				Get();
				if(whichPrefix != null && whichPrefix.FriendToken == null)
					whichPrefix.FriendToken = tToken;
				set_prefixData = true;
			}
			else if (la.Type == 98)
			{
				Get();
				if(whichPrefix != null)
				{
					if(whichPrefix.TypeDefToken == null)
						whichPrefix.TypeDefToken = tToken;
					set_prefixData = true;
				}
			}
			else SynErr(313);
			
			if(set_prefixData && whichPrefix != null)
			{
				if(whichPrefix.IsPrefix)
					whichPrefix.RangePrefix =  GetRange(whichPrefix.RangePrefix, tToken.Range);
				else
				{
					whichPrefix.RangePrefix = GetRange(tToken);
					whichPrefix.IsPrefix = true;
				}
			}
		}

		/// <summary>
		/// Consumes one of three specifier tokens and stores it as InlineToken, VirtualToken or
		/// ExplicitToken. With a null whichPrefix the token is consumed and dropped, and a repeated
		/// kind overwrites the earlier token.
		/// </summary>
		private void FunctionSpecifier(ref CppDeclarator whichPrefix)
		{
			if (la.Type == 108) 
			{
				Get();
				if(whichPrefix != null)
				{
					whichPrefix.InlineToken = tToken;
				}
			}
			else if (la.Type == 124)
			{
				Get();
				if(whichPrefix != null)
				{
					whichPrefix.VirtualToken = tToken;
				}
			}
			else if (la.Type == 62)
			{
				Get();
				if(whichPrefix != null)
				{
					whichPrefix.ExplicitToken = tToken;
				}
			}
			else SynErr(314);
		}
		
		/// <summary>
		/// Sets IsConst or IsVolatile on the caller's qualifier and recurses for each further
		/// qualifier token, so the flags accumulate on one object. The inner call consumes the rest
		/// of the run, so the loop body runs at most once per call. Because the start range is
		/// taken before consuming, the outermost call leaves one range over the whole run; for
		/// example, three qualifier tokens give a single range spanning all three.
		/// </summary>
		private void CvQualifier(ref ConstVolatileQualifier qualifier)
		{
			SourceRange range = la.Range;
			if (la.Type == 107)
			{
				Get();
				qualifier.IsConst = true;
			}
			else if (la.Type == 135)
			{
				Get();
				qualifier.IsVolatile = true;
			}
			else SynErr(315);
			while (la.Type == 107 || la.Type == 135) {
				CvQualifier(ref qualifier);
			}
			qualifier.Range = GetRange(range, tToken.Range);
		}

		/// <summary>
		/// Parses one type specifier and returns a TypeReferenceExpression for it. The choices are
		/// a simple type, a class head with body, an enum with body, a nested declaration
		/// introduced by a kind-183 or kind-196 token, or an elaborated reference. Defined types
		/// become nodes whose bodies are parsed inside their own context, and result then names the
		/// new type. result stays null when a branch produces nothing, for example when the nested
		/// declaration has no declarator.
		/// </summary>
		private void TypeSpecifierCore(out TypeReferenceExpression result, CppDeclarator prefixInfo)
		{
			result = null;
			Expression templateTemplate = null;
			Expression declarator = null;
			TypeReferenceExpression innerResult = null;
			
			MemberVisibility lastValidVisibility = MemberVisibility.Undefined;
			Token visbilityToken = null;
			TypeDeclaration typeDeclValue = null;
			TemplateExpression templateExp = null;
			// The macro number taken here, before anything is consumed, is attached to the result
			// at the very end.
			uint expMacro = SetMacroNumber();
			InheritanceModel elaborInherModel = InheritanceModel.Undeclared;
			Token abstractToken = null, sealedToken = null;

			if (StartOf(22))
			{
				SimpleTypeSpecifier(out result);
			}
			else if (StartOf(57)) {
				if (la.Type == 8) 
				{
					Attributes();
				}
				if (!IsElaborated())
				{
					Token startOfQualifiedType = la;
					// The storage class string is saved and emptied before the head is parsed. In
					// the class and enum branches, both the string and the range are put back
					// right after SetStorageClassSpecifier runs.
					string storageStr = StorageClassSpecifierString;
					StorageClassSpecifierString = string.Empty;
					SourceRange storageRange = StorageClassRange;
					if (la.Type == 187) 
					{
						Get();
					}
					// Abstract and sealed markers may come both before and after the visibility
					// token, and both loops fill the same two token variables.
					while (StartOf(58)) {
						AbstractSealed(ref abstractToken, ref sealedToken);
					}
					if (la.Type == 93 || la.Type == 109) 
					{
						TopLevelVisibility(out lastValidVisibility, out visbilityToken);
					}
					while (StartOf(58)) {
						AbstractSealed(ref abstractToken, ref sealedToken);
					}
					// Recovery: tokens are reported and skipped until one can start one of the
					// three branches below.
					while (!StartOf(59)) {SynErr(316); Get();}
					if (StartOf(60)) 
					{
						ClassHead(out typeDeclValue, abstractToken, sealedToken);
						// The current access section's visibility is applied first. An explicit
						// visibility token before the head then overrides it and pulls the type's
						// range back to start at that token.
						if (CurrentVisibilityToken != null)
							typeDeclValue.SetVisibility(CurrentMemberVisibility, CurrentVisibilityToken);
						
						if (visbilityToken != null)
						{
							typeDeclValue.SetVisibility(lastValidVisibility, visbilityToken);
							typeDeclValue.SetRange(GetRange(visbilityToken, typeDeclValue));
						}
						SetStorageClassSpecifier(typeDeclValue);
						StorageClassRange = storageRange;
						StorageClassSpecifierString = storageStr;
						// Reports and skips anything up to the body's opening token.
						while (la.Type != 0 && la.Type != 10) {SynErr(317);Get();}
						Expect(10);
						if (typeDeclValue != null)
						{
							// Context is read before OpenContext, so the enclosing element decides
							// the default visibility below.
							LanguageElement old_context = base.Context;
							OpenContext(typeDeclValue);
							// Without an explicit visibility token, a type opened inside a Class
							// or Method gets Public and an empty ValidVisibilities array, and any
							// other type gets Private. This runs after the access-section step
							// above.
							if (lastValidVisibility == MemberVisibility.Undefined)
								if(old_context != null && 
									(old_context is Class ||  old_context  is Method))
								{
									typeDeclValue.SetVisibility(MemberVisibility.Public);
									typeDeclValue.ValidVisibilities = new MemberVisibility[0];
								}
								else
									typeDeclValue.SetVisibility(MemberVisibility.Private);
							ReadBlockStart(tToken.Range);
							AddAttributes(typeDeclValue);
							// A kind-6 token with the text event, found right after the opening,
							// is retyped to kind 181 before the members are parsed.
							if (la.Type == 6 && la.Value=="event") {
								la.Type = 181;
							}
						}
						if (StartOf(61))
						{
							MemberSpecification();
						}
						Expect(11);
						if (typeDeclValue != null) 
						{
							ReadBlockEnd(tToken.Range);						
							// The range is widened back to the token that began the qualified
							// type. It then extends forward to a following kind-15 token if there
							// is one, or else to the closing token.
							typeDeclValue.IsTypeDef = HasTypedefPrefix(prefixInfo);
							typeDeclValue.SetRange(GetRange(typeDeclValue, startOfQualifiedType));
							if (la.Type == 15) 
							{
								typeDeclValue.SetRange(GetRange(typeDeclValue, la));
							}
							else 
							{
								typeDeclValue.SetRange(GetRange(typeDeclValue, tToken));
							}
							// DeclareType runs after CloseContext, so it receives whichever
							// context is current once the type's own context is closed.
							result = new TypeReferenceExpression(typeDeclValue.Name);
							result.SetRange(typeDeclValue.Range);
							CloseContext();
							DeclareType(typeDeclValue.Name, Context);
						
							// Each stack is popped once only when not empty; Stack.Pop would throw
							// on an empty stack.
							if (_MemberVisibilities.Count > 0) _MemberVisibilities.Pop();
							if (_VisibilityTokens.Count > 0) _VisibilityTokens.Pop();

						}
					}
					else if (la.Type == 55) 
					{
						Get();
						// An optional kind-103 token sets IsEnumClass. The enum starts as Private
						// with an empty AccessSpecifiers, then takes the access section's
						// visibility if there is one. Last comes an explicit visibility token,
						// which also widens its range.
						bool enumClass = false;
						if (la.Type == 103) { Get(); enumClass = true; }
						Enumeration enumValue = new Enumeration();
						SetStorageClassSpecifier(enumValue);
						StorageClassSpecifierString = storageStr;
						StorageClassRange = storageRange;
						enumValue.IsEnumClass = enumClass;
						enumValue.SetVisibility(MemberVisibility.Private);
						AccessSpecifiers specifiers = new AccessSpecifiers();
						enumValue.SetAccessSpecifiers(specifiers);
						enumValue.IsTypeDef = HasTypedefPrefix(prefixInfo);
						if (CurrentVisibilityToken != null)
							enumValue.SetVisibility(CurrentMemberVisibility, CurrentVisibilityToken);
						// Stands in for an unnamed enum, with an empty range, until an identifier
						// replaces both name and range.
						result = new TypeReferenceExpression("untagged enum");
						result.SetRange(SourceRange.Empty);
						if (StartOf(8))
						{
							Identifier();
							enumValue.Name = tToken.Value;
							result.Name = tToken.Value;
							result.SetRange(tToken.Range);
							enumValue.NameRange = tToken.Range;
						}
						if (la.Type == 16) 
						{
							TypeReferenceExpression typeExp = null;
							// The type read after the separator supplies the underlying type name
							// and range.
							EnumBase(out typeExp);
							enumValue.UnderlyingType = typeExp.Name;
							enumValue.UnderlyingTypeRange = typeExp.Range;
						}
						Expect(10);
						OpenContext(enumValue);
						ReadBlockStart(tToken.Range);
						AddAttributes(enumValue);
						if (StartOf(62))
						{
							EnumeratorList();
						}
						Expect(11);
						ReadBlockEnd(tToken.Range);
						CloseContext();
						DeclareType(enumValue.Name, Context);
						
						// Unlike the class branch, the enum's range is set after DeclareType, from
						// the start token to the terminator if present or to the closing token.
						if (la.Type == 15) 
						{
							enumValue.SetRange(GetRange(startOfQualifiedType, la));
						}
						else 
						{
							enumValue.SetRange(GetRange(startOfQualifiedType, tToken));
						}
						if (visbilityToken != null)
						{
							enumValue.SetVisibility(lastValidVisibility, visbilityToken);
							enumValue.SetRange(GetRange(visbilityToken, enumValue));
						}
					}
					else if (la.Type == 183 || la.Type == 196) 
					{
						// Both kinds are handled alike, and innerStart keeps whichever token was
						// read so the node's range can begin there.
						if (la.Type == 183) {
							Get();
						}
						else {
							Get();
						}
						Token innerStart = tToken;
						// A fresh declarator collects the inner declaration's parts, and
						// GetFullType folds them into the type before GetDelegate builds the node.
						// That node's range starts at the visibility token if present, else at
						// innerStart, and ends at the lookahead range.
						CppDeclarator decl = new CppDeclarator();
						TypeSpecifierSeq(out innerResult);
						Declarator(ref decl, out declarator);
						innerResult = GetFullType(decl, innerResult);
						if (declarator != null)
						{
							SourceRange delRange = innerStart.Range;
							if(visbilityToken != null)
								delRange = visbilityToken.Range;
							GetDelegate(innerResult, declarator, decl, visbilityToken, lastValidVisibility, delRange, la.Range);
							result = new TypeReferenceExpression(declarator.Name);
							result.SetRange(declarator.Range);
						}
					}
					else SynErr(318);
				}
				else if (StartOf(63)) 
				{
					// Elaborated path: optional leading tokens, a kind keyword, an optional
					// inheritance keyword, an optional kind-170 qualifier and a nested name come
					// before the class name. ElaboratedKind and InheritanceModel record which of
					// them were seen.
					Token elabStart = la;
					Token elabNameSpecQualifier = null;
					ElaboratedKind elKind = ElaboratedKind.Undeclared;
					if (la.Type == 187) 
					{
						Get();
					}
					if (la.Type == 93 || la.Type == 109) 
					{
						TopLevelVisibility(out lastValidVisibility, out visbilityToken);
					}
					// Each case consumes one token and sets elKind. An unmatched token reports
					// error 319 and leaves elKind Undeclared, and parsing goes on.
					switch (la.Type) {
					case 103: 
					{
						Get();
						elKind = ElaboratedKind.Class;
			
						break;
					}
					case 57: 
					{
						Get();
						elKind = ElaboratedKind.Struct;
			
						break;
					}
					case 110: 
					{
						Get();
						elKind = ElaboratedKind.Union;
			
						break;
					}
					case 55: 
					{
						Get();
						elKind = ElaboratedKind.Enum;
			
						break;
					}
					case 219:
						{
							Get();
							elKind = ElaboratedKind.Signed;
							break;
						}
					case 220:
						{
							Get();
							elKind = ElaboratedKind.Unsigned;
							break;
						}
					case 217:
						{
							Get();
							elKind = ElaboratedKind.Short;
							break;
						}
					case 218:
						{
							Get();
							elKind = ElaboratedKind.Long;
							break;
						}
					case 106: 
					{
						Get();
						elKind = ElaboratedKind.Typename;
			
						break;
					}
					default: SynErr(319); break;
					}
					// Kinds 141 and 130 map to Virtual and Private, and the remaining kind 128
					// maps to Public.
					if (la.Type == 128 || la.Type == 130 || la.Type == 141)
					{
						if(la.Type == 141)
						{
							Get();
							elaborInherModel = InheritanceModel.Virtual;
						}
						else if(la.Type == 130)
						{
							Get();
							elaborInherModel = InheritanceModel.Private;
						}
						else 
						{
							Get();
							elaborInherModel = InheritanceModel.Public;
						}
					}
					if (la.Type == 170) 
					{
						Get();
						elabNameSpecQualifier = tToken;
					}
					if (IsNestedNameSpecifier())
					{
						NestedNameSpecifier(out declarator, true);
					}
					if (la.Type == 71) 
					{
						Get();
					}
					ClassName(out templateTemplate, true);
					// With a class name read, its source expression is rewrapped by
					// GetTypeReference with the qualifier token and nested name. The result
					// carries the recorded kind and inheritance model.
					if (templateTemplate != null)
					{
						templateTemplate = SetTemplateExpressionSource(templateExp, templateTemplate);
						result = new ElaboratedTypeReference(templateTemplate.Name);

						templateTemplate = GetTypeReference(elabNameSpecQualifier, declarator, templateTemplate);
						(result as ElaboratedTypeReference).SourceExpression = templateTemplate;
						result.AddDetailNode(templateTemplate);
						result.NameRange = templateTemplate.NameRange;
						(result as ElaboratedTypeReference).ElaboratedKind = elKind;
						(result as ElaboratedTypeReference).InheritanceModel = elaborInherModel;
						// When a kind-15 token follows, the reference stands alone as a statement:
						// it is added as a node and its range includes that token. Otherwise the
						// range ends at the last consumed token.
						if (la.Type == 15)
						{
							result.IsStatement = true;
							AddNode(result);
							result.SetRange(GetRange(elabStart, la));
						}
						else result.SetRange(GetRange(elabStart, tToken));
						DeclareType(templateTemplate.Name, Context);
						AddAttributes(result);
					}
				}
				else SynErr(320);
			}
			else SynErr(321);
			
			// Runs on every path, including those where result is still null.
			AddExpressionMacroName(result, expMacro);
		}

		/// <summary>
		/// Only the token of the kind read is set, so a loop of calls keeps both kinds.
		/// </summary>
		private void AbstractSealed(ref Token abstractToken, ref Token sealedToken)
		{
			// Kinds 171 and 189 both feed abstractToken, and kinds 172 and 197 both feed
			// sealedToken. A repeat of the same kind keeps the later token.
			if (la.Type == 171 || la.Type == 189) 
			{
				if(la.Type == 171)
				{
					Get();
				}
				else 
				{
					Get();
				}
				abstractToken = tToken;
			}
			else if (la.Type == 172 || la.Type == 197) 
			{
				if(la.Type == 172)
				{
					Get();
				}
				else 
				{
					Get();
				}
				sealedToken = tToken;
			}
			else SynErr(322);
		}

		
		/// <summary>
		/// ClassKey creates the TypeDeclaration. An optional nested qualifier and an optional
		/// kind-71 token follow, then the name unless the body's opening token comes at once.
		/// Abstract and sealed tokens passed in are combined with any found after the name, and a
		/// kind-16 token starts the base clause.
		/// </summary>
		private void ClassHead(out TypeDeclaration result, Token abstractToken, Token sealedToken)
		{
			result = null;
			Expression nestedQualifier = null;
			string className = string.Empty;
			Expression qualifiedClassName = null;
			Token visToken = null;
			ClassKey(out result);
			if (IsNestedNameSpecifier())
			{
				NestedNameSpecifier(out nestedQualifier, false);
			}
			if (la.Type == 71) 
			{
				Get();
				visToken = tToken;
			}
			if (la.Type != 10)
			{
				ClassName(out qualifiedClassName, true);
			}
			if (qualifiedClassName != null) 
			{
				// NameRange is taken before the widening below, so it covers only the name.
				result.NameRange = qualifiedClassName.Range;
				// With the token before the name present, the name's range is widened to start
				// at that token.
				if (visToken != null)
				{
					qualifiedClassName.SetRange(GetRange(visToken, qualifiedClassName));
				}
				className = qualifiedClassName.Name;
				
			}
			// The nested qualifier is stored only for a named type, and an anonymous type drops
			// it.
			if (className != string.Empty) 
			{
				if (nestedQualifier != null) 
				{
					result.NameQualifier = nestedQualifier;
				}
				result.Name = className;
			}
			else // anonymous type;
			{
				result.Name = string.Empty; 
				result.NameRange = SourceRange.Empty;
			}
			// Abstract and sealed may also follow the name, next to those passed in from before
			// the key.
			while (StartOf(58)) {
				AbstractSealed(ref abstractToken, ref sealedToken);
			}
			// A token from either position, before the key or after the name, sets the flag and
			// records that token's range.
			if (abstractToken != null) 
			{
				result.IsAbstract = true;
				result.SetVirtualOverrideAbstractRange(abstractToken);
			}
			if (sealedToken != null) 
			{
				result.IsSealed = true;
				result.SetSealedRange(sealedToken);
			}
			
			if (la.Type == 16) 
			{
				BaseClause(result);
			}
		}
		
		/// <summary>
		/// Reads the body as a sequence of items, each either an access specifier closed by a
		/// kind-16 token or a member declaration. At least one item is required, otherwise error
		/// 325 is reported. Before each expected kind-16 token, stray tokens are reported and
		/// skipped up to it or to a kind-0 token.
		/// </summary>
		private void MemberSpecification()
		{
			if (StartOf(45)) 
			{
				MemberVisibilityAccessSpecifier();
				while (la.Type != 0 && la.Type != 16) {SynErr(324);Get();}
				Expect(16);
			}
			else if (StartOf(64)) 
			{
				MemberDeclaration();
			}
			else SynErr(325);
			while (StartOf(61)) {
				if (StartOf(45)) 
				{
					MemberVisibilityAccessSpecifier();
					while (la.Type != 0 && la.Type != 16) {SynErr(326);Get();}
					Expect(16);
				}
				else 
				{
					MemberDeclaration();
				}
			}
		}
		
		/// <summary>
		/// Consumes the separator, then reads the underlying type as a type specifier sequence.
		/// </summary>
		private void EnumBase(out TypeReferenceExpression result)
		{
			result = null;
			Expect(16);
			TypeSpecifierSeq(out result);
		}
		
		/// <summary>
		/// Reads one or more enumerators, each after the first preceded by a kind-7 token.
		/// </summary>
		private void EnumeratorList()
		{
			EnumeratorDefinition();
			while (la.Type == 7) {
				Get();
				EnumeratorDefinition();
			}
		}

		/// <summary>
		/// Reads optional attributes, an identifier and an optional value after a kind-27 token,
		/// then adds an EnumElement. A name is taken only when the consumed token is of kind 6;
		/// otherwise nothing is added, though the value is still parsed. With a value, the
		/// element's range runs from the name to the end of the value, and without one it is the
		/// name alone.
		/// </summary>
		private void EnumeratorDefinition()
		{
			Expression val = null;
			string name = string.Empty;
			Token visTok = null;
			EnumElement e = null;
			SourceRange nameRange = SourceRange.Empty;
			if (la.Type == 8) 
			{
				Attributes();
			}
			Identifier();
			if (tToken.Type == 6) 
			{
				name = tToken.Value;
				visTok = tToken;
				nameRange = tToken.Range;
			}
			
			if (la.Type == 27) 
			{
				Get();
				ConstantExpression(out val);
			}
			if (name != string.Empty) 
			{
				if (val != null)
				{
					e = new EnumElement(name, val); 
					e.SetRange(GetRange(visTok, val));
					e.NameRange = nameRange;
					
				}
				else
				{
					e = new EnumElement(name, val);
					e.SetRange(visTok.Range);
					e.NameRange = nameRange;
					
				}
				if (e != null)
				{
					AddNode(e);
				}
				AddAttributes(e);
			}
		}

		/// <summary>
		/// Reads leading calling convention specifiers, then either the declarator name or a nested
		/// declarator between kind-12 and kind-13 tokens, then a run of suffixes. Kind-12 suffixes
		/// mark a function, or a function pointer after a nested declarator, and carry parameters,
		/// qualifiers and an exception specification. Bracket suffixes append an array descriptor
		/// to BranchTree, which is finally added to NestedList.
		/// </summary>
		void DirectDeclarator(ref CppDeclarator whichVariable, ArrayList BranchTree, out Expression nameVariable)
		{
			
			Expression constExpression = null;
			nameVariable = null;
			LanguageElementCollection colVariable = null;
			Token leftSquareToken = null;
			ConstVolatileQualifier qual = new ConstVolatileQualifier();
			TypeReferenceExpressionCollection exceptionSpec = null;
			bool infiniteArray;
			GCReferenceType gcModifier = GCReferenceType.None;
			
			int arrayRank = 0;

			arrayRank = 1;

			Token callConventionToken = null;
			CallingConventionSpecifier collConvSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.None;
			
			// NestedList's length on entry, used to trim entries added by the nested Declarator
			// once a function pointer is found.
			int callingListCount = whichVariable.NestedList.Count;
			bool isFunctionPointer = false;
			uint expDeclMacro = SetMacroNumber();
			while (StartOf(4))
			{
				CallingConventionSpecifier(out callConventionToken, out collConvSpecifier);
			}
			whichVariable.CallingToken = callConventionToken;
			whichVariable.CallingSpecifier = collConvSpecifier;

			if (StartOf(13))
			{
				// With ParseWithoutVarName set, no name is read and nameVariable stays null.
				// Otherwise each further DeclaratorId replaces it, so the last one wins.
				if(whichVariable.ParseWithoutVarName == false)
				{
					DeclaratorId(out nameVariable);
					while (StartOf(13)) 
					{
						DeclaratorId(out nameVariable);
					}
				}
			}
			else if (la.Type == 12) 
			{
				Get();
				// Calling convention specifiers inside the nested declarator replace those read
				// before it.
				isFunctionPointer = true;
				while (StartOf(4)) 
				{
					CallingConventionSpecifier(out callConventionToken, out collConvSpecifier);
				}
				whichVariable.CallingToken = callConventionToken;
				whichVariable.CallingSpecifier = collConvSpecifier;

				Declarator(ref whichVariable, out nameVariable);
				Expect(13);
				whichVariable.RangeVariable = GetRange(whichVariable.RangeVariable, tToken.Range);
			}
			else SynErr(327);
			// An early return skips both adding BranchTree to NestedList and attaching the macro
			// name.
			if(!isFunctionPointer && IsConstructorCall())
			{
				return;
			}
			// Recovery: tokens are reported and skipped until one can follow the declarator's name
			// part.
			while (!(StartOf(65))) { SynErr(328); Get(); }
			while (StartOf(66))
			{
				if (la.Type == 12) 
				{
					Get();
					whichVariable.ParamOpenRange = tToken.Range;
					if(isFunctionPointer)
					{
						whichVariable.IsFunctionPointer = true;
						// RemoveRange starts at callingListCount - 1 and drops Count -
						// callingListCount entries; for example, 2 on entry and 4 now removes 2
						// entries from index 1. With nothing on entry, the entries become
						// FunctionPointerModifiers and the list is cleared.
						if(callingListCount > 0)
							whichVariable.NestedList.RemoveRange(callingListCount-1,(whichVariable.NestedList.Count - callingListCount));
						else
						{
							whichVariable.FunctionPointerModifiers = GetFunctionPointerModifiers(whichVariable.NestedList);
							whichVariable.NestedList.Clear();
						}
					}
					else whichVariable.IsFunction = true;
					
					if (StartOf(67))
					{
						ParameterDeclarationClause(out colVariable);
						whichVariable.ParameterCollection = colVariable;
					}
					Expect(13);
					whichVariable.ParamCloseRange = tToken.Range;
					// Qualifiers after the closing token accumulate into qual, which is stored on
					// the declarator. A const flag sets IsMemberFunctionConst, and ConstRange
					// takes the last qualifier token's range.
					while (la.Type == 107 || la.Type == 135) 
					{
						CvQualifier(ref qual);
						if(qual != null)
						{
							whichVariable.ConstVolatileQualifier = qual;
						}
						if(qual.IsConst)
						{
							whichVariable.IsMemberFunctionConst = true;
							whichVariable.ConstRange = tToken.Range;
						}
					}
					if (la.Type == 82) 
					{
						ExceptionSpecification(out exceptionSpec);
						whichVariable.ExceptionSpecification = exceptionSpec;
					}
				}
				else
				{
					// An optional kind-187 or kind-188 token sets the reference kind that is
					// passed into the array descriptor.
					if (la.Type == 187 || la.Type == 188)
					{
						if(la.Type == 187)
						{
							Get();
							gcModifier = GCReferenceType.Ref;
						}
						else
						{
							Get();
							gcModifier = GCReferenceType.Dereference;
						}

					}
					Expect(8);
					leftSquareToken = tToken;
					// infiniteArray stays true unless a constant size expression is parsed.
					// arrayRank starts at 1 and grows by one for a non-expression token and for
					// each kind-7 token after it, so in a first suffix holding that token and two
					// kind-7 tokens the rank is 4.
					infiniteArray = true;
					if (StartOf(68))
					{
						if (StartOf(20))
						{
							ConstantExpression(out constExpression);
							if(constExpression != null)
								infiniteArray=false;
						}
						else
						{
							Get();
							arrayRank++;
							while (la.Type == 7) 
							{
								Get();
								arrayRank++;
							}
						}
					}
					Expect(9);
					BranchTree.Add(CreatePostfixDeclarator(gcModifier, arrayRank, leftSquareToken, constExpression, infiniteArray));
				}
			}
			whichVariable.NestedList.Add(BranchTree);
			AddExpressionMacroName(nameVariable, expDeclMacro);
		}

		/// <summary>
		/// Collects pointer operators into a fresh list, prefix items onto variableEnum, then the
		/// name. The pointer list is appended to NestedList as one entry, and the macro number
		/// taken on entry is attached to the name.
		/// </summary>
		private void PropertyDeclarator(ref CppDeclarator variableEnum, out Expression nameVariable)
		{
			nameVariable = null;
			ArrayList branchTreePAta = new ArrayList();
			uint expDeclMacro = SetMacroNumber();
			while (StartOf(19))
			{
				PtrOperator(ref branchTreePAta);
			}
			while (StartOf(53))
			{
				DeclSpecifierPrefix(ref variableEnum);
			}
			DeclaratorId(out nameVariable);
			variableEnum.NestedList.Add(branchTreePAta);
			AddExpressionMacroName(nameVariable, expDeclMacro);
		}

		/// <summary>
		/// The declarator name is whatever IdExpression reads.
		/// </summary>
		private void DeclaratorId(out Expression nameVariable)
		{
			nameVariable = null;
			IdExpression(out nameVariable);
		}
	}
}
