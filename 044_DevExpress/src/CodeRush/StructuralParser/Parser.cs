/*
 * Routes every parse request to one shared static ParserBase held in ActiveParser, which must be
 * assigned before any Parse call. Each overload first checks that the parser exists, then locks on
 * it so only one parse runs at a time, builds a ParserContext from its arguments and hands it to
 * ActiveParser.Parse. The overloads differ in where the region, text-string and directive contexts
 * come from: the active parser itself, a SourceFile, or nowhere. The two overloads with an out
 * result catch any exception, log it and report false instead of throwing.
 */
using System;
using DevExpress.CodeRush.Diagnostics.Parser;
namespace DevExpress.CodeRush.StructuralParser
{
	public class Parser
	{
		static ParserBase _ActiveParser;

		/// <summary>
		/// Checking first matters because the lock statements below would otherwise fail on a null
		/// parser with a less descriptive error.
		/// </summary>
		static void ValidateActiveParser() {
			if (ActiveParser == null)
				throw new Exception("Parser.Parse: ActiveParser must be created before calling.");
		}
		public static LanguageElement Parse(ISourceReader sourceReader) {
			ValidateActiveParser();
			lock (_ActiveParser) {
				ParserContext context = new ParserContext();
				// With no document given, the contexts are copied from the parser's own current
				// state.
				context.Context = ActiveParser.Context;
				context.RegionContext = ActiveParser.RegionContext;
				context.TextStrings = ActiveParser.TextStrings;
				context.CompilerDirectiveContext = ActiveParser.CompilerDirectiveContext;
				// This call takes the lock already held here again; C# monitor locks are
				// reentrant, so it does not deadlock.
				return Parse(context, sourceReader);
			}
		}
		public static LanguageElement Parse(VisualStudioDocument parentDoc, ISourceReader sourceReader, IDocument document) {
			ValidateActiveParser();
			lock (_ActiveParser) {
				// The Visual Studio document is registered with the project only when the document
				// resolves to a ProjectElement; region, text-string and directive contexts stay
				// unset.
				ProjectElement project = document.GetProjectElement() as ProjectElement;
				if (project != null)
					project.AddVisualStudioDocument(parentDoc);
				ParserContext context = new ParserContext();
				context.Context = parentDoc;
				context.Document = document;
				return Parse(context, sourceReader);
			}
		}
		public static LanguageElement Parse(SourceFile parentDoc, ISourceReader sourceReader, IDocument document) {
			ValidateActiveParser();
			lock (_ActiveParser) {
				ParserContext context = new ParserContext();
				context.Context = parentDoc;
				context.RegionContext = parentDoc.RegionRootNode;
				context.TextStrings = parentDoc.TextStrings;
				context.CompilerDirectiveContext = parentDoc.CompilerDirectiveRootNode;
				context.Document = document;
				return ActiveParser.Parse(context, sourceReader);
			}
		}
		public static LanguageElement Parse(string sourceFileName, ISourceReader sourceReader, ProjectElement projectElement) {
			ValidateActiveParser();
			lock (_ActiveParser) {
				// The source file comes from the active parser and is added to the project before
				// parsing, and it is parsed with no document.
				SourceFile file = ActiveParser.GetSourceFile(sourceFileName);
				projectElement.AddSourceFile(file);
				return Parse(file, sourceReader, null);
			}
		}
		public static LanguageElement Parse(LanguageElement context, ISourceReader reader, out bool result) {
			LanguageElement parsedElement = null;
			try {
				ValidateActiveParser();
				lock (_ActiveParser) {
					ParserContext parserContext = new ParserContext();
					parserContext.Context = context;
					if (context is SourceFile) {
						SourceFile sourceFile = context as SourceFile;
						parserContext.RegionContext = sourceFile.RegionRootNode;
						parserContext.TextStrings = sourceFile.TextStrings;
						parserContext.CompilerDirectiveContext = sourceFile.CompilerDirectiveRootNode;
					}
					parsedElement = ActiveParser.Parse(parserContext, reader);
				}
				// Reached only when parsing returned normally; the catch sets result to false and
				// returns whatever was assigned, which is null when the parser threw.
				result = true;
			}
			catch(Exception ex) {
				Log.SendException(ex);
				result = false;
				return parsedElement;
			}
			return parsedElement;
		}
		public static LanguageElement Parse(ParserContext parserContext, ISourceReader sourceReader) {
			ValidateActiveParser();
			lock (_ActiveParser) {
				return ActiveParser.Parse(parserContext, sourceReader);
			}
		}
		/// <summary>
		/// Same as the overload above without the flag, but a missing parser or a parse exception
		/// is logged and reported through result instead of being thrown.
		/// </summary>
		public static LanguageElement Parse(ParserContext parserContext, ISourceReader sourceReader, out bool result) {
			LanguageElement parsedElement = null;
			try {
				ValidateActiveParser();
				lock (_ActiveParser) {
					parsedElement = ActiveParser.Parse(parserContext, sourceReader);
				}
				result = true;
			}
			catch (Exception ex) {
				Log.SendException(ex);
				result = false;
			}
			return parsedElement;
		}
		public static ParserBase ActiveParser
		{
			get { return _ActiveParser; }
			set
			{
				// Assigning null makes every later Parse call fail validation.
				_ActiveParser = value;
			}
		}
	}
}
