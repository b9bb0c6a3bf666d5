namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting
{
	/// <summary>The general formatting rules: whether the spacing and line breaks already there are kept. The defaults follow the usual C# layout.</summary>
	public class GeneralFormattingOptions
	{
		public GeneralFormattingOptions()
		{
		}
		public bool KeepExistingLineBreaks { get; set; }
		public bool KeepExistingWhiteSpace { get; set; }
	}

	/// <summary>Where the formatter puts a blank line. The defaults follow the usual C# layout.</summary>
	public class BlankLineOptions
	{
		public BlankLineOptions()
		{
			AfterImportedNamespacesSection = true;
			AfterMultiLineMembers = true;
			AfterNamespaces = true;
			AfterTypeDeclarations = true;
			AroundRegionDirectives = true;
			InsideRegionDirectives = true;
		}
		public bool AfterConstants { get; set; }
		public bool AfterFields { get; set; }
		public bool AfterImportedNamespacesSection { get; set; }
		public bool AfterMultiLineMembers { get; set; }
		public bool AfterNamespaces { get; set; }
		public bool AfterSingleLineMembers { get; set; }
		public bool AfterTypeDeclarations { get; set; }
		public bool AroundRegionDirectives { get; set; }
		public bool InsideRegionDirectives { get; set; }
	}

	/// <summary>Where the formatter breaks lines: braces, statements, members and attributes. The defaults follow the usual C# layout.</summary>
	public class LineBreakOptions
	{
		public LineBreakOptions()
		{
			PlaceAbstractInterfaceMemberOnSingleLine = true;
			PlaceAutoImplementedPropertyOnSingleLine = true;
			PlaceCatchStatementOnNewLine = true;
			PlaceCloseBraceOnNewLineForAnonymousMethods = true;
			PlaceCloseBraceOnNewLineForBlocksUnderCaseStatement = true;
			PlaceCloseBraceOnNewLineForCodeBlocks = true;
			PlaceCloseBraceOnNewLineForLambdaExpressions = true;
			PlaceCloseBraceOnNewLineForMethods = true;
			PlaceCloseBraceOnNewLineForNamespaces = true;
			PlaceCloseBraceOnNewLineForProperties = true;
			PlaceCloseBraceOnNewLineForTypeDeclarations = true;
			PlaceConstructorInitializerOnSameLine = true;
			PlaceElseStatementOnNewLine = true;
			PlaceEnumElementAttributeOnSeparateLine = true;
			PlaceEventAttributeOnSeparateLine = true;
			PlaceFieldConstantAttributeOnSeparateLine = true;
			PlaceFinallyStatementOnNewLine = true;
			PlaceMethodAttributeOnSeparateLine = true;
			PlaceMultipleAttributesOnTheirOwnLine = true;
			PlaceOpenBraceOnNewLineForAnonymousMethods = true;
			PlaceOpenBraceOnNewLineForBlocksUnderCaseStatement = true;
			PlaceOpenBraceOnNewLineForCodeBlocks = true;
			PlaceOpenBraceOnNewLineForLambdaExpressions = true;
			PlaceOpenBraceOnNewLineForMethods = true;
			PlaceOpenBraceOnNewLineForNamespaces = true;
			PlaceOpenBraceOnNewLineForProperties = true;
			PlaceOpenBraceOnNewLineForTypeDeclarations = true;
			PlacePropertyAttributeOnSeparateLine = true;
			PlaceSimpleAccessorOnSingleLine = true;
			PlaceTypeAttributeOnSeparateLine = true;
		}
		public bool PlaceAbstractInterfaceMemberOnSingleLine { get; set; }
		public bool PlaceAutoImplementedPropertyOnSingleLine { get; set; }
		public bool PlaceCatchStatementOnNewLine { get; set; }
		public bool PlaceCloseBraceOnNewLineForAnonymousMethods { get; set; }
		public bool PlaceCloseBraceOnNewLineForAnonymousTypes { get; set; }
		public bool PlaceCloseBraceOnNewLineForArrayObjectAndCollInitializers { get; set; }
		public bool PlaceCloseBraceOnNewLineForBlocksUnderCaseStatement { get; set; }
		public bool PlaceCloseBraceOnNewLineForCodeBlocks { get; set; }
		public bool PlaceCloseBraceOnNewLineForLambdaExpressions { get; set; }
		public bool PlaceCloseBraceOnNewLineForMethods { get; set; }
		public bool PlaceCloseBraceOnNewLineForNamespaces { get; set; }
		public bool PlaceCloseBraceOnNewLineForProperties { get; set; }
		public bool PlaceCloseBraceOnNewLineForTypeDeclarations { get; set; }
		public bool PlaceConstructorInitializerOnSameLine { get; set; }
		public bool PlaceElseStatementOnNewLine { get; set; }
		public bool PlaceEnumElementAttributeOnSeparateLine { get; set; }
		public bool PlaceEventAttributeOnSeparateLine { get; set; }
		public bool PlaceFieldConstantAttributeOnSeparateLine { get; set; }
		public bool PlaceFinallyStatementOnNewLine { get; set; }
		public bool PlaceIfStatementFollowedByElseOnNewLine { get; set; }
		public bool PlaceMethodAttributeOnSeparateLine { get; set; }
		public bool PlaceMultipleAttributesOnTheirOwnLine { get; set; }
		public bool PlaceOpenBraceOnNewLineForAnonymousMethods { get; set; }
		public bool PlaceOpenBraceOnNewLineForAnonymousTypes { get; set; }
		public bool PlaceOpenBraceOnNewLineForArrayObjectAndCollInitializers { get; set; }
		public bool PlaceOpenBraceOnNewLineForBlocksUnderCaseStatement { get; set; }
		public bool PlaceOpenBraceOnNewLineForCodeBlocks { get; set; }
		public bool PlaceOpenBraceOnNewLineForLambdaExpressions { get; set; }
		public bool PlaceOpenBraceOnNewLineForMethods { get; set; }
		public bool PlaceOpenBraceOnNewLineForNamespaces { get; set; }
		public bool PlaceOpenBraceOnNewLineForProperties { get; set; }
		public bool PlaceOpenBraceOnNewLineForTypeDeclarations { get; set; }
		public bool PlacePropertyAttributeOnSeparateLine { get; set; }
		public bool PlaceSimpleAccessorOnSingleLine { get; set; }
		public bool PlaceSimpleAnonymousMethodOnSingleLine { get; set; }
		public bool PlaceSimpleEmbeddedStatementOnSingleLine { get; set; }
		public bool PlaceSimpleMemberOnSingleLine { get; set; }
		public bool PlaceTypeAttributeOnSeparateLine { get; set; }
		public bool PlaceWhileStatementOnNewLine { get; set; }
	}

	/// <summary>Where the formatter puts a space: around operators, before and within parentheses, brackets and braces. The defaults follow the usual C# layout.</summary>
	public class SpacingOptions
	{
		public SpacingOptions()
		{
			AfterAttributeTargetColon = true;
			AfterColon = true;
			AfterColonForAncestorsListInTypeDeclaration = true;
			AfterComma = true;
			AfterSemicolon = true;
			AfterSemicolonInForStatement = true;
			AfterTypeParameterConstraintColon = true;
			AroundEqualsInNamespaceAliasDeclaration = true;
			AroundLambdaExpressionOperator = true;
			AroundOneCharOperators = true;
			AroundTernaryColonOperator = true;
			AroundTernaryQuestionOperator = true;
			AroundTwoCharOperators = true;
			BeforeCatchParentheses = true;
			BeforeColonForAncestorsListInTypeDeclaration = true;
			BeforeFixedParentheses = true;
			BeforeForForeachParentheses = true;
			BeforeIfParentheses = true;
			BeforeOpenCurlyBraceOnTheSameLine = true;
			BeforeSwitchParentheses = true;
			BeforeTypeParameterConstraintColon = true;
			BeforeUsingLockParentheses = true;
			BeforeWhileParentheses = true;
			WithinArrayInitializerBraces = true;
			WithinSingleLineAccessor = true;
			WithinSingleLineAnonymousMethod = true;
			WithinSingleLineMethod = true;
		}
		public bool AfterAttributeTargetColon { get; set; }
		public bool AfterColon { get; set; }
		public bool AfterColonForAncestorsListInTypeDeclaration { get; set; }
		public bool AfterComma { get; set; }
		public bool AfterDot { get; set; }
		public bool AfterSemicolon { get; set; }
		public bool AfterSemicolonInForStatement { get; set; }
		public bool AfterTypeCastParentheses { get; set; }
		public bool AfterTypeParameterConstraintColon { get; set; }
		public bool AroundEqualsInNamespaceAliasDeclaration { get; set; }
		public bool AroundLambdaExpressionOperator { get; set; }
		public bool AroundOneCharOperators { get; set; }
		public bool AroundTernaryColonOperator { get; set; }
		public bool AroundTernaryQuestionOperator { get; set; }
		public bool AroundTwoCharOperators { get; set; }
		public bool AroundUnsafeOperators { get; set; }
		public bool BeforeArrayRankBrackets { get; set; }
		public bool BeforeAttributeTargetColon { get; set; }
		public bool BeforeCatchParentheses { get; set; }
		public bool BeforeCheckedUncheckedParentheses { get; set; }
		public bool BeforeColon { get; set; }
		public bool BeforeColonForAncestorsListInTypeDeclaration { get; set; }
		public bool BeforeColonInCaseStatement { get; set; }
		public bool BeforeColonInLabels { get; set; }
		public bool BeforeComma { get; set; }
		public bool BeforeDefaultParentheses { get; set; }
		public bool BeforeDot { get; set; }
		public bool BeforeFixedParentheses { get; set; }
		public bool BeforeForForeachParentheses { get; set; }
		public bool BeforeIfParentheses { get; set; }
		public bool BeforeNullableTypeOperator { get; set; }
		public bool BeforeOpenCurlyBraceOnTheSameLine { get; set; }
		public bool BeforeOpenSquareBracket { get; set; }
		public bool BeforeOpeningParenthesisOfAMethodCallWithArguments { get; set; }
		public bool BeforeOpeningParenthesisOfAMethodCallWithoutArguments { get; set; }
		public bool BeforeOpeningParenthesisOfAMethodWithParameters { get; set; }
		public bool BeforeOpeningParenthesisOfAMethodWithoutParameters { get; set; }
		public bool BeforeSemicolon { get; set; }
		public bool BeforeSemicolonInForStatement { get; set; }
		public bool BeforeSwitchParentheses { get; set; }
		public bool BeforeTypeArgumentAngles { get; set; }
		public bool BeforeTypeParameterAngles { get; set; }
		public bool BeforeTypeParameterConstraintColon { get; set; }
		public bool BeforeTypeofSizeofParentheses { get; set; }
		public bool BeforeUnsafePointerDeclarationOperator { get; set; }
		public bool BeforeUsingLockParentheses { get; set; }
		public bool BeforeWhileParentheses { get; set; }
		public bool WithinArgumentsListParentheses { get; set; }
		public bool WithinArrayInitializerBraces { get; set; }
		public bool WithinArrayRankBrackets { get; set; }
		public bool WithinArrayRankEmptyBrackets { get; set; }
		public bool WithinAttributeBrackets { get; set; }
		public bool WithinCatchParentheses { get; set; }
		public bool WithinCheckedUncheckedParentheses { get; set; }
		public bool WithinDefaultParentheses { get; set; }
		public bool WithinEmptyArgumentsListParentheses { get; set; }
		public bool WithinEmptyMethodDeclarationParentheses { get; set; }
		public bool WithinExpressionParentheses { get; set; }
		public bool WithinFixedParentheses { get; set; }
		public bool WithinForForeachParentheses { get; set; }
		public bool WithinIfParentheses { get; set; }
		public bool WithinMethodDeclarationParentheses { get; set; }
		public bool WithinSingleLineAccessor { get; set; }
		public bool WithinSingleLineAnonymousMethod { get; set; }
		public bool WithinSingleLineMethod { get; set; }
		public bool WithinSquareBrackets { get; set; }
		public bool WithinSwitchParentheses { get; set; }
		public bool WithinTypeArgumentAngles { get; set; }
		public bool WithinTypeCastParentheses { get; set; }
		public bool WithinTypeParameterAngles { get; set; }
		public bool WithinTypeofSizeofParentheses { get; set; }
		public bool WithinUsingLockParentheses { get; set; }
		public bool WithinWhileParentheses { get; set; }
	}
}
