/*
 * Finds string-provider plug-ins and expands provider references embedded in text. A reference is
 * the text-command begin character, a question mark, the provider name with an optional
 * parenthesised parameter list, and the matching end character. Format builds such references, and
 * Expand replaces each one with the provider's StringValue. Expand finds each end with a
 * nesting-aware scan and expands parameters recursively first. It then calls Get through
 * CodeRush.Strings, which assigns the parameters to the provider and throws when no provider has
 * the name.
 */
using DevExpress.CodeRush.Common;
using System.Text;
using System;

namespace DevExpress.CodeRush.Core
{
    public sealed class StringProviderServices : Service
    {
        /// <summary>
        /// Prefix that marks the start of a provider reference; Expand searches for it.
        /// </summary>
        public readonly string StringProviderBegin;

        internal StringProviderServices() { StringProviderBegin = CodeRush.Constants.TextCommandBegin + "?"; }

        protected internal override string Name { get { return "Strings"; } }

        private string FormatStringProvider(string contents)
        {
            return string.Format("{0}{1}{2}{3}", CodeRush.Constants.TextCommandBegin, '?', contents, CodeRush.Constants.TextCommandEnd);
        }

        private string ToParamList(params string[] param)
        {
            StringBuilder sb = new StringBuilder("");
            string separator = "";
            for (int i = 0; i < param.Length; i++)
            {
                // The separator is empty on the first pass, so ("a", "b", "c") becomes "a, b, c".
                sb.AppendFormat("{0}{1}", separator, param[i]);
                separator = ", ";
            }
            return sb.ToString();
        }

        public StringProviderBase[] Providers
        {
            get
            {
                // Each extension in the String category is copied into the typed array, so every
                // one must be a StringProviderBase.
                PlugInExtension[] extns = CodeRush.PlugInExtensions["String"];
                StringProviderBase[] result = new StringProviderBase[extns.Length];
                extns.CopyTo(result, 0);
                return result;
            }
        }

        public StringProviderBase[] ProvidersByLanguage(string languageID)
        {
            PlugInExtension[] extns = CodeRush.PlugInExtensions["String", languageID];
            StringProviderBase[] result = new StringProviderBase[extns.Length];
            extns.CopyTo(result, 0);
            return result;
        }

        internal StringProviderBase GetProvider(string aStringProviderName)
        {
            // When several providers share the name, the first one found is used.
            PlugInExtension[] extns = CodeRush.PlugInExtensions.Find("String", aStringProviderName);
            if (extns.Length > 0)
                return (StringProviderBase)extns[0];
            else
                return null;
        }

        public string Get(string aStringProviderName, string aParameters)
        {
            StringProviderBase provider = GetProvider(aStringProviderName);
            if (provider == null)
                throw new Exception(string.Format("StringProvider {0} not found", aStringProviderName));
            // Parameters are stored on the shared provider instance before StringValue is read, so
            // a later Get with other parameters overwrites them.
            provider.Parameters.AssignValues(aParameters);
            string result = provider.StringValue;
            return result;
        }

        /// <summary>
        /// Scans from the character after begin. Each further begin character raises the depth and
        /// each end character lowers it, and the first end at depth zero is the match. Returns -1
        /// when the text ends first.
        /// </summary>
        private int GetProviderEndAfter(string expansion, int beginIndex)
        {
            int openBracketCounter = 0;
            for (int i = beginIndex + 1; i < expansion.Length; i++)
            {
                if (expansion[i] == CodeRush.Constants.TextCommandBegin)
                    openBracketCounter++;
                else if (expansion[i] == CodeRush.Constants.TextCommandEnd)
                    if (openBracketCounter == 0)
                        return i;
                    else
                        openBracketCounter--;

            }
            return -1;
        }

        public string Expand(string expansion)
        {
            // Text with no reference comes back unchanged, and so does null.
            if (expansion == null || expansion.IndexOf(StringProviderBegin) < 0)
                return expansion;
            StringBuilder sb = new StringBuilder();
            int begin;
            // Each pass consumes the text up to one reference's end, so the loop stops once no
            // prefix is left in the remainder.
            while ((begin = expansion.IndexOf(StringProviderBegin)) > -1)
            {
                int end = GetProviderEndAfter(expansion, begin);
                if (end > -1)
                {
                    sb.Append(expansion.Substring(0, begin));
                    // Skips the begin character and the question mark: with begin at 4 and end at
                    // 12, this takes the six characters at indexes 6 to 11.
                    string stringProviderName = expansion.Substring(begin + 2, end - begin - 2);
                    expansion = expansion.Substring(end + 1);
                    int indexOfParams = stringProviderName.IndexOf("(");
                    string parameters = "";
                    // Only a name that ends in ")" is split, so "Date(x)" gives the name "Date"
                    // and the parameters "x". The parameters are expanded first, so references
                    // nested inside them resolve before the outer call.
                    if (indexOfParams > -1 && stringProviderName.EndsWith(")"))
                    {
                        parameters = stringProviderName.Substring(indexOfParams + 1);
                        parameters = parameters.Substring(0, parameters.Length - 1);
                        if (parameters.Length > 0)
                            parameters = Expand(parameters);
                        stringProviderName = stringProviderName.Substring(0, indexOfParams);
                    }
                    string toInsert = CodeRush.Strings.Get(stringProviderName, parameters);
                    // When an empty result sits between two line breaks, the line break already
                    // written before it is dropped instead of the empty text being appended.
                    if (toInsert == "" && expansion.Length > 0 && sb.Length > 0 && CodeRush.StrUtil.CharIn(sb[sb.Length - 1], "\r\n") && CodeRush.StrUtil.CharIn(expansion[0], "\r\n"))
                    {
                        if (sb.ToString().EndsWith("\r\n"))
                            sb.Remove(sb.Length - 2, 2);
                        else
                            sb.Remove(sb.Length - 1, 1);
                        if (expansion.StartsWith("\r\n"))
                            expansion.Remove(0, 2);
                        else
                            expansion.Remove(0, 1);
                    }
                    else
                        sb.Append(toInsert);
                }
                else
                {
                    // With no matching end, the rest of the text, prefix included, is copied
                    // verbatim and the loop ends.
                    sb.Append(expansion);
                    expansion = "";
                }
            }
            if (expansion != "")
                sb.Append(expansion);
            return sb.ToString();
        }

        public string Format(string name)
        {
            if (name == null) throw new ArgumentNullException("name");

            return FormatStringProvider(name);
        }

        public string Format(string name, params string[] args)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (args == null) throw new ArgumentNullException("args");

            string fmt = name;
            // With no arguments no parentheses are added, so an empty args array gives the same
            // text as Format(name).
            if (args.Length > 0)
                fmt += string.Format("({0})", ToParamList(args));

            return FormatStringProvider(fmt);
        }

        public string Format(StringProviderBase provider)
        {
            if (provider == null) throw new ArgumentNullException("provider");

            // Uses the provider's ProviderName, producing the same reference as formatting that
            // name directly.
            return Format(provider.ProviderName);
        }

        public string Format(StringProviderBase provider, params string[] args)
        {
            if (provider == null) throw new ArgumentNullException("provider");

            return Format(provider.ProviderName, args);
        }
    }
}
