namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Parse into given roots: the element parsed into, the roots of its regions, strings and
	/// compiler directives (as extract method parses the code it moves, apart from any file).
	/// </summary>
	public abstract partial class ParserBase {
		public LanguageElement Parse(LanguageElement context, LanguageElement regionContext, TextStringCollection textStrings, LanguageElement compilerDirectiveContext, ISourceReader reader) {
			ParserContext parserContext = new ParserContext();
			parserContext.Context = context;
			parserContext.RegionContext = regionContext;
			parserContext.TextStrings = textStrings;
			parserContext.CompilerDirectiveContext = compilerDirectiveContext;
			parserContext.SourceFile = context as SourceFile;
			parserContext.SourceReader = reader;
			return Parse(parserContext, reader);
		}
	}
}
