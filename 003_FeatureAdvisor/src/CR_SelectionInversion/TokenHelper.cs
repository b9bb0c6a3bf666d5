using System;
using System.Collections.Generic;
using System.Text;

namespace CR_SelectionInversion {
/// <summary>
/// A list of Delphi (Pascal) tokens for the Delphi to C# translation: tokenizes the selected text,
/// turns the tokens into their C# spelling, and builds C# text back from them.
/// </summary>
public class TokenHelper {
  public const int ttOther = 0;
  public const int ttKeyword = 1;

  static readonly HashSet<string> _Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
    "begin", "end", "if", "then", "else", "while", "do", "for", "to", "downto", "procedure",
    "function", "var", "const", "out", "repeat", "until", "inc", "dec", "case", "of"
  };
  static readonly Dictionary<string, string> _CSharpForms = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
    { ":=", "=" }, { "=", "==" }, { "<>", "!=" }, { "and", "&&" }, { "or", "||" }, { "not", "!" },
    { "nil", "null" }, { "mod", "%" }, { "div", "/" }, { "self", "this" }, { "xor", "^" }
  };

  readonly List<string> _Tokens = new List<string>();
  readonly List<int> _Types = new List<int>();

  public int Count {
    get { return _Tokens.Count; }
  }
  public string this[int index] {
    get { return _Tokens[index]; }
  }

  public void Add(string token) {
    Add(token, ttOther);
  }
  public void Add(string token, int tokenType) {
    _Tokens.Add(token);
    _Types.Add(tokenType);
  }
  public void Insert(int index, string token, int tokenType) {
    _Tokens.Insert(index, token);
    _Types.Insert(index, tokenType);
  }
  public void RemoveAt(int index) {
    _Tokens.RemoveAt(index);
    _Types.RemoveAt(index);
  }
  public void Clear() {
    _Tokens.Clear();
    _Types.Clear();
  }

  /// <summary>The index of the first token equal to value at or after start, or -1.</summary>
  public int IndexOf(string value, int start) {
    if (start < 0 || start >= _Tokens.Count)
      return -1;
    return _Tokens.IndexOf(value, start);
  }
  /// <summary>The index of the ")" closing the "(" at index, or -1.</summary>
  public int MatchingParenIndex(int index) {
    return MatchingCloseIndex(index, "(", ")");
  }
  /// <summary>The index of the close token pairing the open token at index, counting nested pairs, or -1.</summary>
  public int MatchingCloseIndex(int index, string open, string close) {
    int depth = 0;
    for (int i = index; i < _Tokens.Count; i++) {
      if (_Tokens[i] == open)
        depth++;
      else if (_Tokens[i] == close) {
        depth--;
        if (depth == 0)
          return i;
      }
    }
    return -1;
  }
  /// <summary>The tokens from first to last, both included.</summary>
  public TokenHelper SubList(int first, int last) {
    TokenHelper result = new TokenHelper();
    for (int i = Math.Max(first, 0); i <= last && i < _Tokens.Count; i++)
      result.Add(_Tokens[i], _Types[i]);
    return result;
  }
  /// <summary>The tokens from first to last joined into text; a statement's ";" ends its line.</summary>
  public string BuildSubString(int first, int last) {
    StringBuilder builder = new StringBuilder();
    string previous = null;
    for (int i = Math.Max(first, 0); i <= last && i < _Tokens.Count; i++) {
      string token = _Tokens[i];
      if (previous != null && NeedsSpace(previous, token))
        builder.Append(' ');
      builder.Append(token);
      if (token == ";" || token.StartsWith("//")) {
        builder.Append("\r\n");
        previous = null;
      }
      else
        previous = token;
    }
    return builder.ToString();
  }
  public string BuildLine() {
    return BuildSubString(0, _Tokens.Count - 1);
  }
  static bool NeedsSpace(string previous, string token) {
    if (previous == "(" || previous == "[" || previous == "!")
      return false;
    return token != ")" && token != "," && token != ";" && token != "[" && token != "]" && token != "(" || previous == "=" || previous == "==" || previous == "if";
  }

  /// <summary>Splits Delphi text into tokens: words and numbers, 'strings', comments and operators.</summary>
  public void TokenizeDelphiText(string text) {
    Clear();
    int i = 0;
    while (i < text.Length) {
      char c = text[i];
      int start = i;
      if (char.IsWhiteSpace(c)) {
        i++;
        continue;
      }
      if (c == '/' && i + 1 < text.Length && text[i + 1] == '/') {
        while (i < text.Length && text[i] != '\r' && text[i] != '\n')
          i++;
      }
      else if (c == '{') {
        i = text.IndexOf('}', i);
        i = i == -1 ? text.Length : i + 1;
      }
      else if (c == '(' && i + 1 < text.Length && text[i + 1] == '*') {
        i = text.IndexOf("*)", i + 2, StringComparison.Ordinal);
        i = i == -1 ? text.Length : i + 2;
      }
      else if (c == '\'') {
        i++;
        while (i < text.Length) {
          if (text[i] == '\'') {
            if (i + 1 < text.Length && text[i + 1] == '\'')
              i += 2;
            else {
              i++;
              break;
            }
          }
          else
            i++;
        }
      }
      else if (char.IsLetterOrDigit(c) || c == '_' || c == '$') {
        i++;
        while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.'))
          i++;
      }
      else if (i + 1 < text.Length && Array.IndexOf(new[] { ":=", "<>", "<=", ">=" }, text.Substring(i, 2)) >= 0)
        i += 2;
      else
        i++;
      string token = text.Substring(start, i - start);
      Add(token, _Keywords.Contains(token) ? ttKeyword : ttOther);
    }
  }

  /// <summary>Gives each token its C# spelling: keywords in lower case, operators, strings and comments.</summary>
  public void ConvertTokensToCS() {
    for (int i = 0; i < _Tokens.Count; i++) {
      string token = _Tokens[i];
      string csharp;
      if (_Types[i] == ttKeyword)
        _Tokens[i] = token.ToLower();
      else if (_CSharpForms.TryGetValue(token, out csharp))
        _Tokens[i] = csharp;
      else if (token.StartsWith("'"))
        _Tokens[i] = "\"" + token.Substring(1, Math.Max(token.Length - 2, 0)).Replace("''", "'").Replace("\"", "\\\"") + "\"";
      else if (token.StartsWith("{"))
        _Tokens[i] = "/*" + token.Substring(1, Math.Max(token.Length - 2, 0)) + "*/";
      else if (token.StartsWith("(*"))
        _Tokens[i] = "/*" + token.Substring(2, Math.Max(token.Length - 4, 0)) + "*/";
    }
  }
}
}
