/*
 * Turns a method element into a list of classified text parts for a call hint. BuildSignature
 * clones and strips the method, generates source for it inside a throwaway class and reparses that
 * source. It then classifies each token of the reparsed method with GetPartKind, adding Space
 * parts for leading blanks between tokens. BuildShortForm cuts that signature down to its generic
 * and parameter lists, and BuildCallHintHeader produces the path of the containing type.
 * BuildCallHintDescriptorParts combines these with summary and exception text from a cached XML
 * documentation provider. The code generator, parser and token helper are created lazily for the
 * builder's Language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.IntelliRush.Core.XmlDocumentation;

namespace DevExpress.IntelliRush.Core {

  /// <summary>
  /// A piece of display text paired with its classification; neither value can change after
  /// construction.
  /// </summary>
  public class DisplayPart {
    public DisplayPart(string text, PartKind kind) {
      Text = text;
      PartKind = kind;
    }
    public string Text { get; private set; }
    public PartKind PartKind { get; private set; }

    public override string ToString() {
      return Text;
    }

    /// <summary>
    /// Each static property builds a new instance on every read, so no two callers share one
    /// object.
    /// </summary>
    public static DisplayPart Space { get { return new DisplayPart(" ", PartKind.Space); } }
    public static DisplayPart BraceOpen { get { return new DisplayPart("(", PartKind.Punctuation); } }
    public static DisplayPart BraceClose { get { return new DisplayPart(")", PartKind.Punctuation); } }
    public static DisplayPart Comma { get { return new DisplayPart(",", PartKind.Punctuation); } }
    public static DisplayPart BracketClose { get { return new DisplayPart("]", PartKind.Punctuation); } }
    public static DisplayPart BracketOpen { get { return new DisplayPart("[", PartKind.Punctuation); } }
    public static DisplayPart Const { get { return new DisplayPart("const", PartKind.Keyword); } }
    public static DisplayPart Volatile { get { return new DisplayPart("volatile", PartKind.Keyword); } }
    public static DisplayPart Point { get { return new DisplayPart(".", PartKind.Text); } }

    public static DisplayPart LineEnd { get { return new DisplayPart("\r\n", PartKind.Text); } }

  }

  public class DisplayPartsBuilder {
    /// <summary>
    /// BuildSignature replaces this list on every call and returns it, so a later call leaves an
    /// earlier result untouched.
    /// </summary>
    List<DisplayPart> list;
    ITokenCategoryHelper tokenCategoryHelper;
    CodeGen codeGen;
    ParserBase parser;
    /// <summary>
    /// One cache per builder, reused for every documentation lookup made through it.
    /// </summary>
    XmlDocProviderCache cache = new XmlDocProviderCache();
    public DisplayPartsBuilder(string language) {
      Language = language;
    }

    /// <summary>
    /// Created on first use for Language and then kept; a null from a factory is not stored, so the
    /// next read tries the factory again.
    /// </summary>
    ITokenCategoryHelper TokenCategoryHelper {
      get {
        if(tokenCategoryHelper == null)
          tokenCategoryHelper = TokenCategoryHelperFactory.CreateHelper(ParserLanguage.FromString(Language));
        return tokenCategoryHelper;
      }
    }
    CodeGen CodeGen {
      get {
        if(codeGen == null)
          codeGen = CodeGenFactory.CreateCodeGen(Language);
        return codeGen;
      }
    }
    ParserBase Parser {
      get {
        if(parser == null)
          parser = ParserFactory.CreateParser(Language);
        return parser;
      }
    }
    /// <summary>
    /// Classifies one token of the reparsed method and sets needed to false for tokens that should
    /// be left out. When types are not shown fully qualified, a type reference that is the Source
    /// of its parent and does not resolve from methodElement is dropped as plain text. So is a dot
    /// token inside a reference that does not resolve.
    /// </summary>
    PartKind GetPartKind(ITokenCategoryHelper tokensHelper, Token token, IMethodElement methodElement, LanguageElement element, bool showFullyQualifiedPathToTypes, out bool needed) {
      TypeReferenceExpression reference = element.GetChildAt(token.Range.Start) as TypeReferenceExpression;
      needed = true; 
      ITypeElement t = null;
      if(reference != null)
          t = ParserServices.SourceTreeResolver.ResolveType(methodElement, GetTypeNameToResolve(reference)) as ITypeElement;
      if(reference != null && !showFullyQualifiedPathToTypes) {
        IWithSource iWithSource = reference.Parent as IWithSource;
        if(iWithSource != null && iWithSource.Source == reference && t == null) {
          needed = false;
          return  PartKind.Text;
        }
      }
      switch(tokensHelper.GetTokenCategory(token)) {
        case "Keyword":
          return PartKind.Keyword;
        case "Identifier":
          // An identifier inside a type reference counts as a class name when the reference's
          // parent has no qualifier or the reference resolves to a type; otherwise it stays an
          // Identifier.
          if(reference != null) {
            IHasQualifier iHasQualifier = (reference.Parent as IHasQualifier);
            if(iHasQualifier == null || iHasQualifier.Qualifier == null || t != null)
            return  PartKind.ClassName;
          }
          return PartKind.Identifier;
        case "Number":
          return  PartKind.NumericLiteral;
        case "Operator":
        // Angle brackets become GenericBrace only when the child at their position is a
        // GenericModifier; otherwise they are classed as operators.
        if(token.Value == "<" || token.Value == ">")
        {
          if (element.GetChildAt(token.Range.Start) is GenericModifier)
            return PartKind.GenericBrace;
        }
        if(!showFullyQualifiedPathToTypes && token.Value == "." &&  reference != null && t == null) {
            needed = false;
          }
          return  PartKind.Operator;
        case "Text":
          // Only parentheses inside the method's parameter open or close range become
          // ParametersBracket, which BuildShortForm uses to find the parameter list.
          if(token.Value == "(" || token.Value == ")") {
            Method method = element as Method;
            if(method != null) {
              if(method.ParamOpenRange.Contains(token.Range) || method.ParamCloseRange.Contains(token.Range))
                return PartKind.ParametersBracket;
            }
          }
          if(!showFullyQualifiedPathToTypes && token.Value == "." &&  reference != null && t == null) {
            needed = false;
          }
          return  PartKind.Text;
        case "String":
          return  PartKind.StringLiteral;
        case "Comment":
          return  PartKind.Comment;
      default:
          return  PartKind.Text;

      }
    }
    /// <summary>
    /// Returns the code from index up to the token's start, with each tab turned into two spaces,
    /// and moves index past the token. With index 10 and a token at 13 of length 4, it returns
    /// characters 10 to 12 and sets index to 17. Tokens must come in ascending order, or the
    /// Substring length turns negative.
    /// </summary>
    string GetTextBetweenTokens(ref int index, string code, Token token) {
      string result = code.Substring(index, token.StartPosition - index).Replace("\t", "  ");
      index = token.StartPosition + token.Length;
      return result;
    }
    public string Language { get; private set; }

    /// <summary>
    /// Built-in types get their simple name. For methods from source rather than referenced
    /// assemblies, a reference that resolves against the original method is compared with the
    /// resolved type's full name. If the two differ, the BaseType node is detached and the full
    /// name written in its place.
    /// </summary>
    void SimplifyTypes(Method clone, Method method, bool inReferencedAssembly, bool showFullyQualifiedPathToTypes) {
      TypeReferenceCollector collector = new TypeReferenceCollector();
      foreach(TypeReferenceExpression item in collector.Collect(clone)) {
        if(ParserServices.IsBuiltInType(item)) {
          item.Name = ParserServices.GetSimpleTypeName(item);
        } else if(!inReferencedAssembly) {
          ITypeElement t = ParserServices.SourceTreeResolver.ResolveType(method, GetTypeNameToResolve(item)) as ITypeElement;
          if(t != null) {
            string fullName = GetFullName(t, item);
            string itemFullNamme = GetFullName(item);
            if(string.Compare(fullName, itemFullNamme, StringComparison.Ordinal) != 0) {
              TypeReferenceExpression baseType = item.BaseType;
              if(baseType != null)
                  item.RemoveDetailNode(baseType);
              item.Name = fullName;
            }
          }
        }
      }
    }
    /// <summary>
    /// The qualifier chain followed by the signature text that LiteModelUtils gives for the
    /// reference.
    /// </summary>
    string GetTypeNameToResolve(TypeReferenceExpression typeReference) {
      return GetQualifiersPart(typeReference) + LiteModelUtils.GetSignaturePart(typeReference);
    }
    string GetFullName(TypeReferenceExpression item) {
      return GetQualifiersPart(item) + item.Name;
    }
    /// <summary>
    /// Walks the qualifier chain outward, putting each name and a dot in front. For A.B.C seen from
    /// C this gives "A.B."; for an unqualified reference it gives an empty string.
    /// </summary>
    string GetQualifiersPart(TypeReferenceExpression item) {
      string result = "";
      IHasQualifier current = item as IHasQualifier;
      while(current != null && current.Qualifier != null) {
        result = current.Qualifier.Name + "." + result;
        current = current.Qualifier as IHasQualifier;
      }
      return result;
    }
    /// <summary>
    /// Joins the namespace, the containing types and the reference's own name. For Inner nested in
    /// Outer in namespace N this gives "N.Outer.Inner", and without a namespace "Outer.Inner". The
    /// last segment comes from item.Name, not from type.
    /// </summary>
    string GetFullName(ITypeElement type, TypeReferenceExpression item) {
      string container = "";
      ITypeElement parent = type.ParentType;
      while(parent != null) {
        container = parent.Name + "." + container;
        parent = parent.ParentType;
      }
      string nameSpace = type.ParentNamespace == null ? "" : type.ParentNamespace.FullName;
      if(string.IsNullOrEmpty(nameSpace))
        return container + item.Name;
      return nameSpace + "." + container + item.Name;
    }
    /// <summary>
    /// Drops trailing tokens whose text is empty once spaces, line breaks and semicolons are
    /// removed, so tokens void, M, (, ), ; become void, M, (, ). If every token is like that, the
    /// list comes back unchanged.
    /// </summary>
    List<Token> TrimEnd(List<Token> tokens){
      int count = tokens.Count;
      int last = -1;
      for(int i = count - 1; i >= 0; i--) {
        if(!string.IsNullOrEmpty(tokens[i].Value.TrimEnd(' ', '\r', '\n', ';'))) {
          last = i;
          break;
        }
      }
      if(last >= 0)
        return tokens.Take( last + 1).ToList();
      return tokens;
    }
    /// <summary>
    /// Keeps only the generic argument list and the parameter list. Collection starts at the first
    /// GenericBrace seen before any parameter bracket, or at the first ParametersBracket, and stops
    /// at the next ParametersBracket once parameters have begun. For void M&lt;T&gt;(int a), with
    /// its angle brackets classed as GenericBrace, the parts spell "&lt;T&gt;(int a)".
    /// </summary>
    public IEnumerable<DisplayPart> BuildShortForm(IMethodElement methodElement, bool isExtensionMethod, bool showFullyQualifiedPathToTypes) {
      IEnumerable<DisplayPart> signatureParts = BuildSignature(methodElement, showFullyQualifiedPathToTypes, isExtensionMethod);
      if(!signatureParts.Any())
        return signatureParts;
      bool beforeParams = false;
      bool beforeGenericArguments = false;
      List<DisplayPart> result = new List<DisplayPart>();
      foreach(DisplayPart part in signatureParts) {
        if(!beforeParams && part.PartKind == PartKind.ParametersBracket){
          beforeParams = true;
          result.Add(part);
        } else if(!beforeParams && !beforeGenericArguments && part.PartKind == PartKind.GenericBrace){
          beforeGenericArguments = true;
          result.Add(part);
        } else {
          if(beforeParams || beforeGenericArguments)
            result.Add(part);
          if(beforeParams && part.PartKind == PartKind.ParametersBracket)
            break;
        }
      }
      CorrectDisplayParts(result);
      return result;
    }
    /// <summary>
    /// An empty parameter list made of just the two brackets gets a Space between them, giving "(
    /// )".
    /// </summary>
    void CorrectDisplayParts(List<DisplayPart> list) {
      if(list.Count == 2 && list[0].Text == "(" && list[1].Text == ")") {
        list.Insert(1, new DisplayPart(" ", PartKind.Space));
      }
    }
    /// <summary>
    /// Works on a clone so the source element is not changed, and clears the visibility, static,
    /// virtual and abstract flags, body generation and attributes. For an extension method the
    /// first parameter is removed, so such a method must have at least one.
    /// </summary>
    Method Prepare(Method method, bool showFullyQualifiedPathToTypes, bool inReferencedAssembly, bool isExtensionMethod) {
      Method clone = method.Clone() as Method;
      clone.IsDefaultVisibility = true;
      clone.GenerateCodeBlock = false;
      clone.IsStatic = false;
      clone.IsVirtual = false;
      clone.IsAbstract = false;
      if(isExtensionMethod)
        clone.Parameters.RemoveAt(0);
      clone.AttributeSections.Clear();
      SimplifyTypes(clone, method, inReferencedAssembly, showFullyQualifiedPathToTypes);
      return clone;
    }

    /// <summary>
    /// Uses short type names.
    /// </summary>
    public List<DisplayPart> BuildSignature(IMethodElement methodElement, bool isExtensionMethod = false) {
      return BuildSignature(methodElement, false, isExtensionMethod);
    }
    /// <summary>
    /// Generates code for the prepared clone inside a class named FakeType, reparses it, finds the
    /// method by name and keeps only the tokens inside that method's range. Returns an empty list
    /// if the code generator, the parser or the Method conversion is missing, or if the reparsed
    /// method cannot be found.
    /// </summary>
    public List<DisplayPart> BuildSignature(IMethodElement methodElement, bool showFullyQualifiedPathToTypes, bool isExtensionMethod = false) {
      list = new List<DisplayPart>();
      bool inReferencedAssembly = methodElement.InReferencedAssembly;
      Method method = methodElement.ToLanguageElement() as Method;
      if(CodeGen == null || Parser == null || method == null)
        return new List<DisplayPart>();
      method = Prepare(method, showFullyQualifiedPathToTypes, inReferencedAssembly, isExtensionMethod);
      Class scope = new Class("FakeType");
      scope.AddNode(method);
      string code = CodeGen.GenerateCode(scope);
      LanguageElement root = Parser.ParseString(code);
      root = root.FindChildByName(method.Name);
      if(root == null)
        return list;
      List<Token> tokens = TokenCategoryHelper.GetTokens(code).Cast<Token>().Where(x => root.Range.Contains(x.Range)).ToList();
      tokens = TrimEnd(tokens);
      int i = 0;
      var tokencount = tokens.Count;
      for(int itoken = 0; itoken < tokencount; itoken++) {
        Token token = tokens[itoken];
        string textBetweenTokens = GetTextBetweenTokens(ref i, code, token);
        // Only leading spaces of the gap become Space parts, one per character, so a tab gives
        // two. Whatever follows the first other character, such as a line break, is dropped.
        while(!string.IsNullOrEmpty(textBetweenTokens) && textBetweenTokens.StartsWith(" ")) {
          textBetweenTokens = textBetweenTokens.Remove(0, 1);
          list.Add(DisplayPart.Space);
        }
        bool needed;
        PartKind tokenPartKind = GetPartKind(TokenCategoryHelper, token, methodElement, root, showFullyQualifiedPathToTypes, out needed);
        if(needed) {
          list.Add(new DisplayPart(token.Value, tokenPartKind ));
        }
      }
      return list;
    }
    /// <summary>
    /// Builds the path of the method's containing type, innermost last. Nested types are joined
    /// with "+", and the namespace and a dot go in front only when asked for and present. For Inner
    /// nested in Outer in namespace N the parts are N . Outer + Inner. With no containing type the
    /// result is empty.
    /// </summary>
    public IEnumerable<DisplayPart> BuildCallHintHeader(IMethodElement methodElement, bool showFullyQualifiedPathToTypes = true) {
      ITypeElement containerTypeElement = methodElement.ParentType;
      if(containerTypeElement == null)
        return new DisplayPart[0];
      List<DisplayPart> result = new List<DisplayPart>();
      while(containerTypeElement.IsNestedType && containerTypeElement.ParentType != null) {
        result.Insert(0, new DisplayPart(containerTypeElement.Name, PartKind.ClassName));
        result.Insert(0, new DisplayPart("+", PartKind.Text));
        containerTypeElement = containerTypeElement.ParentType;
      }
      result.Insert(0, new DisplayPart(containerTypeElement.Name, PartKind.ClassName));
      if(containerTypeElement.ParentNamespace != null && showFullyQualifiedPathToTypes) {
        result.Insert(0, new DisplayPart(".", PartKind.NamespaceName));
        result.Insert(0, new DisplayPart(containerTypeElement.ParentNamespace.FullName, PartKind.NamespaceName));
      }
      return result;
    }
    /// <summary>
    /// Header and signature always come from the builders above. Description and exceptions stay
    /// empty unless the cache finds a documentation provider. The exceptions header is set only
    /// when at least one exception exists, and then the exceptions are deduplicated and ordered by
    /// Sort.
    /// </summary>
    public void BuildCallHintDescriptorParts(IMethodElement methodElement, bool showFullyQualifiedPathToTypes, bool isExtensionMethod,
      out IEnumerable<DisplayPart> header,  out IEnumerable<DisplayPart> signature, out IEnumerable<DisplayPart> description, out IEnumerable<DisplayPart> exceptionsHeader, out IEnumerable<IEnumerable<DisplayPart>> exceptions) {
      header = BuildCallHintHeader(methodElement, showFullyQualifiedPathToTypes);
      signature = BuildSignature(methodElement, showFullyQualifiedPathToTypes, isExtensionMethod);
      description = new DisplayPart[0];
      exceptionsHeader = new DisplayPart[0];
      exceptions = (new DisplayPart[0][]);
      XmlDocProviderBase docProvided = cache.GetXmlDocProvider(methodElement);
      if(docProvided == null)
        return;
      description = docProvided.GetSummary(methodElement);
      exceptions = docProvided.GetExceptions(methodElement);
      if(exceptions.Any()) {
        exceptionsHeader = new[]{new DisplayPart("Exceptions:", PartKind.ExcludedCode) };
        exceptions = Sort(exceptions);
      }
    }

    /// <summary>
    /// Drops entries whose joined text repeats an earlier one, keeping the first. The rest are
    /// ordered by text length, then by string.Compare, so "IOException" (11 characters) comes
    /// before "ArgumentException" (17). With zero or one entry the input is returned as is.
    /// </summary>
    IEnumerable<IEnumerable<DisplayPart>> Sort(IEnumerable<IEnumerable<DisplayPart>> exceptions) {
      if(exceptions.Count() <= 1)
        return exceptions;
      Dictionary<string, IEnumerable<DisplayPart>> dict = new Dictionary<string, IEnumerable<DisplayPart>>();
      foreach(IEnumerable<DisplayPart> item in exceptions) {
        string text = ToString(item);
        if(!dict.ContainsKey(text)) {
          dict[text] = item;
        }
      }
      List<string> keys = dict.Keys.ToList();
      keys.Sort((x, y) => {
        if(x == y)
          return 0;
        if(x == null)
          return -1;
        if(y == null)
          return 1;
        if(x.Length != y.Length)
          return x.Length < y.Length ? -1 : 1;
        return string.Compare(x, y);
      });
      List<IEnumerable<DisplayPart>> result = new List<IEnumerable<DisplayPart>>();
      foreach(string key in keys) {
        result.Add(dict[key]);
      }
      return result;
    }
    /// <summary>
    /// Joins the part texts with no separator; null input gives null and an empty sequence an empty
    /// string.
    /// </summary>
    static string ToString(IEnumerable<DisplayPart> parts) {
      if(parts == null)
        return null;
      if(!parts.Any())
        return string.Empty;
      return string.Join("", parts.Select(x => x.Text).ToArray());
    }
    /// <summary>
    /// Gathers each distinct TypeReferenceExpression met while visiting an element. Visit adds a
    /// reference only if it is not yet listed, then calls Accept to continue the walk. Collect
    /// starts a fresh list each time, so one collector can be reused.
    /// </summary>
    class TypeReferenceCollector : IElementVisitor {
      List<TypeReferenceExpression> list;
      public void Visit(IElement element) {
        TypeReferenceExpression item = element as TypeReferenceExpression;
        if(item != null && !list.Contains(item))
          list.Add(item);
        element.Accept(this);
      }
      public IEnumerable<TypeReferenceExpression> Collect(IElement element) {
        list = new List<TypeReferenceExpression>();
        element.Accept(this);
        return list;
      }
    }
  }
}
