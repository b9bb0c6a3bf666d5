using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DevExpress.CodeRush.Platform.CallStack {
	/// <summary>
	/// Reads the debugger's names of a frame: "Module.dll!Shop.Order.Add&lt;T&gt;(T item) Line 12" gives the module,
	/// the type Shop.Order, the member Add with its generic argument T; an anonymous method
	/// ("Shop.Order.Add.AnonymousMethod__0" or the compiler's "&lt;Add&gt;b__0") is a call of its enclosing member with
	/// its counter. The arguments "(int count, string name)" give their types and names.
	/// </summary>
	public static class CallStackParser {
		static readonly Regex AnonymousMethod = new Regex(@"^(?<member>.+)\.AnonymousMethod__(?<counter>[\da-fA-F_]+)$");
		static readonly Regex CompilerAnonymousMethod = new Regex(@"^<(?<member>[^>]+)>b__(?<counter>[\da-fA-F_]+)$");

		public static StackLineInfo ParseStackFrameName(string name, string language) {
			if (string.IsNullOrWhiteSpace(name))
				return null;
			string text = name.Trim();
			string module = null;
			int bang = text.IndexOf('!');
			int parenthesis = IndexAtDepthZero(text, '(', 0, text.Length);
			if (bang > 0 && (parenthesis < 0 || bang < parenthesis)) {
				module = text.Substring(0, bang);
				text = text.Substring(bang + 1);
			}
			int arguments = IndexAtDepthZero(text, '(', 0, text.Length);
			if (arguments >= 0)
				text = text.Substring(0, arguments);
			text = text.Trim();
			string counter = null;
			Match anonymous = AnonymousMethod.Match(text);
			if (anonymous.Success) {
				text = anonymous.Groups["member"].Value;
				counter = anonymous.Groups["counter"].Value;
			}
			int lastDot = LastIndexAtDepthZero(text, '.');
			string typeName = lastDot > 0 ? text.Substring(0, lastDot) : string.Empty;
			string member = lastDot > 0 ? text.Substring(lastDot + 1) : text;
			Match compilerAnonymous = CompilerAnonymousMethod.Match(member);
			if (compilerAnonymous.Success) {
				member = compilerAnonymous.Groups["member"].Value;
				counter = compilerAnonymous.Groups["counter"].Value;
			}
			SplitGenericArguments(member, out string memberName, out IList<TypeInfo> memberGenericArguments);
			return new StackLineInfo {
				Method = name.Trim(),
				Module = module,
				Language = language,
				Type = typeName.Length == 0 ? null : ParseType(typeName),
				MemberName = memberName,
				MemberGenericArguments = memberGenericArguments,
				AnonymousMethodCounter = counter,
			};
		}

		public static IEnumerable<ParameterInfo> ParseStackFrameArguments(string arguments) {
			if (string.IsNullOrWhiteSpace(arguments))
				yield break;
			string text = arguments.Trim();
			if (text.StartsWith("(") && text.EndsWith(")"))
				text = text.Substring(1, text.Length - 2);
			foreach (string argument in SplitAtDepthZero(text, ',')) {
				string declaration = argument.Trim();
				int value = declaration.IndexOf(" = ");
				if (value >= 0)
					declaration = declaration.Substring(0, value).TrimEnd();
				if (declaration.Length == 0)
					continue;
				int space = LastIndexAtDepthZero(declaration, ' ');
				if (space < 0)
					yield return new ParameterInfo(declaration, string.Empty);
				else
					yield return new ParameterInfo(declaration.Substring(0, space).Trim(), declaration.Substring(space + 1));
			}
		}

		static TypeInfo ParseType(string text) {
			SplitGenericArguments(text.Trim(), out string name, out IList<TypeInfo> genericArguments);
			int lastDot = LastIndexAtDepthZero(name, '.');
			return lastDot > 0
				? new TypeInfo(name.Substring(0, lastDot), name.Substring(lastDot + 1), genericArguments)
				: new TypeInfo(string.Empty, name, genericArguments);
		}

		static void SplitGenericArguments(string text, out string name, out IList<TypeInfo> genericArguments) {
			genericArguments = null;
			name = text;
			if (!text.EndsWith(">"))
				return;
			int open = IndexAtDepthZero(text, '<', 0, text.Length);
			if (open <= 0)
				return;
			name = text.Substring(0, open);
			genericArguments = SplitAtDepthZero(text.Substring(open + 1, text.Length - open - 2), ',').Select(ParseType).ToList();
		}

		static IEnumerable<string> SplitAtDepthZero(string text, char separator) {
			int start = 0;
			while (start <= text.Length) {
				int index = IndexAtDepthZero(text, separator, start, text.Length);
				if (index < 0) {
					yield return text.Substring(start);
					yield break;
				}
				yield return text.Substring(start, index - start);
				start = index + 1;
			}
		}

		static int IndexAtDepthZero(string text, char character, int start, int end) {
			int depth = 0;
			for (int i = start; i < end; i++) {
				char c = text[i];
				if (depth == 0 && c == character)
					return i;
				if (c == '<' || c == '[' || c == '(' || c == '{')
					depth++;
				else if (c == '>' || c == ']' || c == ')' || c == '}')
					depth--;
			}
			return -1;
		}

		static int LastIndexAtDepthZero(string text, char character) {
			int depth = 0;
			for (int i = text.Length - 1; i >= 0; i--) {
				char c = text[i];
				if (depth == 0 && c == character)
					return i;
				if (c == '>' || c == ']' || c == ')' || c == '}')
					depth++;
				else if (c == '<' || c == '[' || c == '(' || c == '{')
					depth--;
			}
			return -1;
		}
	}
}
