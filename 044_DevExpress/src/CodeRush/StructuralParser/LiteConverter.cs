/*
 * Converts parsed CSS elements into their Lite CSS counterparts. Convert is the entry point: it
 * hands the element to ConvertData, which picks a per-kind converter from ElementType, and then
 * stamps the source Name and location onto the result. The per-kind converters copy scalar fields
 * such as value, unit, delimiter and sign. They call back into Convert for nested parts:
 * expression values, function parameters, property values, the selectors and properties of rules,
 * stylesheet nodes and child selectors. A whole stylesheet therefore converts recursively. The
 * class also holds the one-entry source-file cache used by GetSourceFileProxy.
 */
using System;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public partial class LiteConverter
    {
        private const char CHAR_Separator = '.';

        private const int MAX_ConvertExpressionCount = 1000;

        private int _ConvertExpressionCounter;

        /// <summary>
        /// Holds the last SourceFile passed to GetSourceFileProxy together with its proxy; both are
        /// replaced whenever a different file is requested.
        /// </summary>
        private SourceFile _CachedFileNode;
        private SourceFile _CachedFileNodeProxy;

        /// <summary>
        /// Picks the converter by ElementType, not by runtime type, and casts with as. Unlisted
        /// element types return null, which Convert passes on. The charset case is built inline
        /// through its constructor. Name and location are not set here; Convert adds them
        /// afterwards.
        /// </summary>
        private LiteCssElement ConvertData(BaseCssElement element)
        {
            switch (element.ElementType)
            {
                case LanguageElementType.CssAngleLiteral:
                    return ConvertCssAngleLiteral(element as CssAngleLiteral);
                case LanguageElementType.CssAttributeSelector:
                    return ConvertCssAttributeSelector(element as CssAttributeSelector);
                case LanguageElementType.CssCharsetDeclaration:
                    CssCharsetDeclaration cssCharsetDeclaration = element as CssCharsetDeclaration;
                    LiteCssCharsetDeclaration liteCssCharsetDeclaration = new LiteCssCharsetDeclaration(
                        cssCharsetDeclaration.Charset);
                    return liteCssCharsetDeclaration;
                case LanguageElementType.CssColorReference:
                    return ConvertCssColorReference(element as CssColorReference);
                case LanguageElementType.CssCommentTag:
                    return ConvertCssCommentTag(element as CssCommentTag);
                case LanguageElementType.CssExpression:
                    return ConvertCssExpression(element as CssExpression);
                case LanguageElementType.CssFrequencyLiteral:
                    return ConvertCssFrequencyLiteral(element as CssFrequencyLiteral);
                case LanguageElementType.CssFunctionReference:
                    return ConvertCssFunctionReference(element as CssFunctionReference);
                case LanguageElementType.CssIdentifierReference:
                    return ConvertCssIdentifierReference(element as CssIdentifierReference);
                case LanguageElementType.CssImportDirective:
                    return ConvertCssImportDirective(element as CssImportDirective);
                case LanguageElementType.CssLengthLiteral:
                    return ConvertCssLengthLiteral(element as CssLengthLiteral);
                case LanguageElementType.CssMediaDirective:
                    return ConvertCssMediaDirective(element as CssMediaDirective);
                case LanguageElementType.CssNumberLiteral:
                    return ConvertCssNumberLiteral(element as CssNumberLiteral);
                case LanguageElementType.CssPageStyle:
                    return ConvertCssPageStyle(element as CssPageStyle);
                case LanguageElementType.CssPercentLiteral:
                    return ConvertCssPercentLiteral(element as CssPercentLiteral);
                case LanguageElementType.CssPropertyDeclaration:
                    return ConvertCssPropertyDeclaration(element as CssPropertyDeclaration);
                case LanguageElementType.CssPseudoFunctionSelector:
                    return ConvertCssPseudoFunctionSelector(element as CssPseudoFunctionSelector);
                case LanguageElementType.CssPseudoSelector:
                    return ConvertCssPseudoSelector(element as CssPseudoSelector);
                case LanguageElementType.CssSelector:
                    return ConvertCssSelector(element as CssSelector);
                case LanguageElementType.CssStringLiteral:
                    return ConvertCssStringLiteral(element as CssStringLiteral);
                case LanguageElementType.CssStyleRule:
                    return ConvertCssStyleRule(element as CssStyleRule);
                case LanguageElementType.CssStyleSheet:
                    return ConvertCssStyleSheet(element as CssStyleSheet);
                case LanguageElementType.CssTimeLiteral:
                    return ConvertCssTimeLiteral(element as CssTimeLiteral);
                case LanguageElementType.CssURI:
                    return ConvertCssURI(element as CssURIReference);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Null input and unsupported kinds both yield null. Name is copied and the location
        /// recorded for every converted kind, so the per-kind converters leave both alone. The
        /// location uses the element's NameRange through ConvertLocation.
        /// </summary>
        private IElement Convert(BaseCssElement element)
        {
            if (element == null)
                return null;

            LiteCssElement result = ConvertData(element);
            if (result == null)
                return null;

            result.Name = element.Name;

            ConvertLocation(result, element);

            return result;
        }

        /// <summary>
        /// Copies only the comment tag's Kind.
        /// </summary>
        private LiteCssCommentTag ConvertCssCommentTag(CssCommentTag cssAngleLiteral)
        {
            LiteCssCommentTag liteCssAngleLiteral = new LiteCssCommentTag();
            liteCssAngleLiteral.Kind = cssAngleLiteral.Kind;

            return liteCssAngleLiteral;
        }

        /// <summary>
        /// The literal converters for angle, frequency, length, percent and time all copy the same
        /// four fields: unit, value, delimiter and sign.
        /// </summary>
        private LiteCssAngleLiteral ConvertCssAngleLiteral(CssAngleLiteral cssAngleLiteral)
        {
            LiteCssAngleLiteral liteCssAngleLiteral = new LiteCssAngleLiteral();
            liteCssAngleLiteral.Unit = cssAngleLiteral.Unit;
            liteCssAngleLiteral.Value = cssAngleLiteral.Value;
            liteCssAngleLiteral.Delimiter = cssAngleLiteral.Delimiter;
            liteCssAngleLiteral.Sign = cssAngleLiteral.Sign;

            return liteCssAngleLiteral;
        }

        /// <summary>
        /// Copies the attribute-specific value, equality type and string flag, then the shared
        /// selector data, including any child selector chain.
        /// </summary>
        private LiteCssAttributeSelector ConvertCssAttributeSelector(CssAttributeSelector cssAttributeSelector)
        {
            LiteCssAttributeSelector liteCssAttributeSelector = new LiteCssAttributeSelector();
            liteCssAttributeSelector.Value = cssAttributeSelector.Value;
            liteCssAttributeSelector.EqualityType = cssAttributeSelector.EqualityType;
            liteCssAttributeSelector.IsStringValue = cssAttributeSelector.IsStringValue;

            GetDataFromCssSelector(cssAttributeSelector, liteCssAttributeSelector);
            return liteCssAttributeSelector;
        }

        /// <summary>
        /// Only delimiter and sign are copied; Name is supplied by Convert.
        /// </summary>
        private LiteCssColorReference ConvertCssColorReference(CssColorReference cssColorReference)
        {
            LiteCssColorReference liteCssColorReference = new LiteCssColorReference();
            liteCssColorReference.Delimiter = cssColorReference.Delimiter;
            liteCssColorReference.Sign = cssColorReference.Sign;
            return liteCssColorReference;
        }

        /// <summary>
        /// When a primitive value is present, it is converted recursively and its Lite result is
        /// parented to the new expression. Without one, the expression carries only its delimiter.
        /// </summary>
        private LiteCssExpression ConvertCssExpression(CssExpression cssExpression)
        {
            LiteCssExpression liteCssExpression = new LiteCssExpression();
            liteCssExpression.Delimiter = cssExpression.Delimiter;
            if (cssExpression.PrimitiveValue == null)
                return liteCssExpression;
            liteCssExpression.PrimitiveValue = Convert(cssExpression.PrimitiveValue) as LiteCssTerm;
            if (liteCssExpression.PrimitiveValue != null)
                liteCssExpression.PrimitiveValue.SetParent(liteCssExpression);
            return liteCssExpression;
        }

        private LiteCssFrequencyLiteral ConvertCssFrequencyLiteral(CssFrequencyLiteral cssFrequencyLiteral)
        {
            LiteCssFrequencyLiteral liteCssFrequencyLiteral = new LiteCssFrequencyLiteral();
            liteCssFrequencyLiteral.Unit = cssFrequencyLiteral.Unit;
            liteCssFrequencyLiteral.Value = cssFrequencyLiteral.Value;
            liteCssFrequencyLiteral.Delimiter = cssFrequencyLiteral.Delimiter;
            liteCssFrequencyLiteral.Sign = cssFrequencyLiteral.Sign;

            return liteCssFrequencyLiteral;
        }

        /// <summary>
        /// Converts the parameters recursively, in order; the count check skips the enumeration
        /// when there are none.
        /// </summary>
        private LiteCssFunctionReference ConvertCssFunctionReference(CssFunctionReference cssFunctionReference)
        {
            LiteCssFunctionReference liteCssFunctionReference = new LiteCssFunctionReference();
            if (cssFunctionReference.ParametersCount > 0)
            {
                foreach (BaseCssElement prmValue in cssFunctionReference.Parameters)
                    liteCssFunctionReference.AddParameter(Convert(prmValue) as LiteCssTerm);
            }
            liteCssFunctionReference.Delimiter = cssFunctionReference.Delimiter;
            liteCssFunctionReference.Sign = cssFunctionReference.Sign;
            return liteCssFunctionReference;
        }

        private LiteCssIdentifierReference ConvertCssIdentifierReference(CssIdentifierReference cssIdentifierReference)
        {
            LiteCssIdentifierReference liteCssIdentifierReference = new LiteCssIdentifierReference();
            liteCssIdentifierReference.Delimiter = cssIdentifierReference.Delimiter;
            liteCssIdentifierReference.Sign = cssIdentifierReference.Sign;

            return liteCssIdentifierReference;
        }

        /// <summary>
        /// Copies the media types as strings into the Lite directive's own list, after the source.
        /// </summary>
        private LiteCssImportDirective ConvertCssImportDirective(CssImportDirective cssImportDirective)
        {
            LiteCssImportDirective liteCssImportDirective = new LiteCssImportDirective();
            liteCssImportDirective.Source = cssImportDirective.Source;
            if (cssImportDirective.SupportedMediaTypesCount > 0)
            {
                foreach (string mediaType in cssImportDirective.SupportedMediaTypes)
                    liteCssImportDirective.SupportedMediaTypes.Add(mediaType);
            }

            return liteCssImportDirective;
        }

        private LiteCssLengthLiteral ConvertCssLengthLiteral(CssLengthLiteral cssLengthLiteral)
        {
            LiteCssLengthLiteral liteCssLengthLiteral = new LiteCssLengthLiteral();
            liteCssLengthLiteral.Unit = cssLengthLiteral.Unit;
            liteCssLengthLiteral.Value = cssLengthLiteral.Value;
            liteCssLengthLiteral.Delimiter = cssLengthLiteral.Delimiter;
            liteCssLengthLiteral.Sign = cssLengthLiteral.Sign;

            return liteCssLengthLiteral;
        }

        /// <summary>
        /// Without media types, the directive comes back with an empty list.
        /// </summary>
        private LiteCssMediaDirective ConvertCssMediaDirective(CssMediaDirective cssMediaDirective)
        {
            LiteCssMediaDirective liteCssMediaDirective = new LiteCssMediaDirective();
            if (cssMediaDirective.MediaTypesCount == 0)
                return liteCssMediaDirective;
            foreach (string mediaType in cssMediaDirective.MediaTypes)
                liteCssMediaDirective.MediaTypes.Add(mediaType);

            return liteCssMediaDirective;
        }

        /// <summary>
        /// Unlike the other literals, a number literal has no unit to copy.
        /// </summary>
        private LiteCssNumberLiteral ConvertCssNumberLiteral(CssNumberLiteral cssNumberLiteral)
        {
            LiteCssNumberLiteral liteCssNumberLiteral = new LiteCssNumberLiteral();
            liteCssNumberLiteral.Value = cssNumberLiteral.Value;
            liteCssNumberLiteral.Delimiter = cssNumberLiteral.Delimiter;
            liteCssNumberLiteral.Sign = cssNumberLiteral.Sign;

            return liteCssNumberLiteral;
        }

        /// <summary>
        /// Converts each property recursively and adds it after an as-cast to
        /// LiteCssPropertyDeclaration.
        /// </summary>
        private LiteCssPageStyle ConvertCssPageStyle(CssPageStyle cssPageStyle)
        {
            LiteCssPageStyle liteCssPageStyle = new LiteCssPageStyle();
            if (cssPageStyle.PropertyCount > 0)
            {
                foreach (BaseCssElement property in cssPageStyle.Properties)
                    liteCssPageStyle.AddProperty(Convert(property) as LiteCssPropertyDeclaration);
            }

            return liteCssPageStyle;
        }

        private LiteCssPercentLiteral ConvertCssPercentLiteral(CssPercentLiteral cssPercentLiteral)
        {
            LiteCssPercentLiteral liteCssPercentLiteral = new LiteCssPercentLiteral();
            liteCssPercentLiteral.Unit = cssPercentLiteral.Unit;
            liteCssPercentLiteral.Value = cssPercentLiteral.Value;
            liteCssPercentLiteral.Delimiter = cssPercentLiteral.Delimiter;
            liteCssPercentLiteral.Sign = cssPercentLiteral.Sign;

            return liteCssPercentLiteral;
        }

        /// <summary>
        /// Copies IsEqual and IsImportant, then converts each value recursively in order. A count
        /// below one returns before any enumeration.
        /// </summary>
        private LiteCssPropertyDeclaration ConvertCssPropertyDeclaration(CssPropertyDeclaration cssPropertyDeclaration)
        {
            LiteCssPropertyDeclaration liteCssPropertyDeclaration = new LiteCssPropertyDeclaration();
            liteCssPropertyDeclaration.IsEqual = cssPropertyDeclaration.IsEqual;
            liteCssPropertyDeclaration.IsImportant = cssPropertyDeclaration.IsImportant;

            if (cssPropertyDeclaration.ValuesCount < 1)
                return liteCssPropertyDeclaration;
            foreach (BaseCssElement prmValue in cssPropertyDeclaration.Values)
                liteCssPropertyDeclaration.AddValue(Convert(prmValue) as LiteCssTerm);

            return liteCssPropertyDeclaration;
        }

        /// <summary>
        /// Keeps the parameter and pseudo-class type on top of the shared selector data.
        /// </summary>
        private LiteCssPseudoFunctionSelector ConvertCssPseudoFunctionSelector(
            CssPseudoFunctionSelector cssPseudoFunctionSelector)
        {
            LiteCssPseudoFunctionSelector liteCssPseudoFunctionSelector = new LiteCssPseudoFunctionSelector();
            liteCssPseudoFunctionSelector.Param = cssPseudoFunctionSelector.Param;
            liteCssPseudoFunctionSelector.PseudoClassType = cssPseudoFunctionSelector.PseudoClassType;

            GetDataFromCssSelector(cssPseudoFunctionSelector, liteCssPseudoFunctionSelector);
            return liteCssPseudoFunctionSelector;
        }

        private LiteCssPseudoSelector ConvertCssPseudoSelector(CssPseudoSelector cssPseudoSelector)
        {
            LiteCssPseudoSelector liteCssPseudoSelector = new LiteCssPseudoSelector();
            GetDataFromCssSelector(cssPseudoSelector, liteCssPseudoSelector);
            liteCssPseudoSelector.PseudoClassType = cssPseudoSelector.PseudoClassType;

            return liteCssPseudoSelector;
        }

        private LiteCssSelector ConvertCssSelector(CssSelector cssSelector)
        {
            LiteCssSelector liteCssSelector = new LiteCssSelector();
            GetDataFromCssSelector(cssSelector, liteCssSelector);

            return liteCssSelector;
        }

        /// <summary>
        /// Shared by every selector converter: copies SelectorType and, when a child selector
        /// exists, converts it through Convert. That call reaches this method again, so the whole
        /// chain is converted; a chain A, B, C converts three selectors.
        /// </summary>
        private void GetDataFromCssSelector(CssSelector cssSelector, LiteCssSelector liteCssSelector)
        {
            liteCssSelector.SelectorType = cssSelector.SelectorType;
            if (cssSelector.ChildSelector != null)
            {
                LiteCssSelector liteSelector = Convert(cssSelector.ChildSelector) as LiteCssSelector;
                liteCssSelector.SetChildSelector(liteSelector);
            }
        }

        private LiteCssStringLiteral ConvertCssStringLiteral(CssStringLiteral cssStringLiteral)
        {
            LiteCssStringLiteral liteCssStringLiteral = new LiteCssStringLiteral();
            liteCssStringLiteral.Value = cssStringLiteral.Value;
            liteCssStringLiteral.Delimiter = cssStringLiteral.Delimiter;
            liteCssStringLiteral.Sign = cssStringLiteral.Sign;

            return liteCssStringLiteral;
        }

        /// <summary>
        /// Converts selectors before properties, each through Convert; either list can be empty.
        /// </summary>
        private LiteCssStyleRule ConvertCssStyleRule(CssStyleRule cssStyleRule)
        {
            LiteCssStyleRule liteCssStyleRule = new LiteCssStyleRule();
            if (cssStyleRule.SelectorCount > 0)
            {
                foreach (BaseCssElement selector in cssStyleRule.Selectors)
                    liteCssStyleRule.AddSelector(Convert(selector) as LiteCssSelector);
            }

            if (cssStyleRule.PropertyCount > 0)
            {
                foreach (BaseCssElement property in cssStyleRule.Properties)
                    liteCssStyleRule.AddProperty(Convert(property) as LiteCssPropertyDeclaration);
            }

            return liteCssStyleRule;

        }

        /// <summary>
        /// Converts the stylesheet's top-level nodes in order. Nodes that are not BaseCssElement
        /// are skipped, and an empty stylesheet returns at once.
        /// </summary>
        private LiteCssStyleSheet ConvertCssStyleSheet(CssStyleSheet cssStyleSheet)
        {
            LiteCssStyleSheet liteCssStyleSheet = new LiteCssStyleSheet();

            if (cssStyleSheet.NodeCount == 0)
                return liteCssStyleSheet;
            BaseCssElement baseCssElement;
            foreach (object element in cssStyleSheet.Nodes)
            {
                baseCssElement = element as BaseCssElement;
                if (baseCssElement != null)
                    liteCssStyleSheet.AddCssElement(Convert(baseCssElement) as LiteCssElement);
            }
            return liteCssStyleSheet;
        }
        
        private LiteCssTimeLiteral ConvertCssTimeLiteral(CssTimeLiteral cssTimeLiteral)
        {
            LiteCssTimeLiteral liteCssTimeLiteral = new LiteCssTimeLiteral();
            liteCssTimeLiteral.Unit = cssTimeLiteral.Unit;
            liteCssTimeLiteral.Value = cssTimeLiteral.Value;
            liteCssTimeLiteral.Delimiter = cssTimeLiteral.Delimiter;
            liteCssTimeLiteral.Sign = cssTimeLiteral.Sign;

            return liteCssTimeLiteral;

        }
        
        /// <summary>
        /// Copies the URI, delimiter and sign; Name and location come from Convert.
        /// </summary>
        private LiteCssURIReference ConvertCssURI(CssURIReference cssURIReference)
        {
            LiteCssURIReference liteCssURIReference = new LiteCssURIReference();
            liteCssURIReference.URI = cssURIReference.URI;
            liteCssURIReference.Delimiter = cssURIReference.Delimiter;
            liteCssURIReference.Sign = cssURIReference.Sign;

            return liteCssURIReference;
        }        
    }
}
