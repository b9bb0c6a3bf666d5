/*
 * Reads metadata out of Visual Studio completion entries through reflection, because the data it
 * needs sits on members that are not part of the public completion types. It classifies an entry
 * into a CompletionType in one of several ways: by the Id on an icon moniker, by an icon
 * automation string for XAML or HTML, or by the file name of the entry's icon URI. It also fetches
 * rich description parts by invoking a GetDescriptionAsync method and unwrapping the result's
 * tagged parts. Finally, it reads the commit-character rules of the underlying completion item.
 * Lookups that fail return None, null, -1 or an empty array instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.CodeRush.VisualStudio.CodeCompletion {
    public static class CodeCompletionUtils {

        /// <summary>
        /// Reads a public field named Id from the icon moniker object. Returns -1 if there is no
        /// moniker, no such field, or the field is null. The unboxing cast requires the field to
        /// actually hold an int. When GetIconMoniker returns a boxed -1, Int32 has no Id field, so
        /// the result here is also -1.
        /// </summary>
        static int GetCompletionId(Completion3 completion3) {
            object iconMoniker = GetIconMoniker(completion3);
            if (iconMoniker == null)
                return -1;
            FieldInfo info = iconMoniker.GetType().GetField("Id");
            if (info == null)
                return -1;
            object id = info.GetValue(iconMoniker);
            if (id == null)
                return -1;
            return (int)id;
        }
        /// <summary>
        /// Maps an HTML icon automation string to a completion type. The match is exact and
        /// case-sensitive. Several strings can share one type: both "14" and "18" give Enum. Any
        /// string not listed gives None.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static CompletionType GetCompletionTypeForHtml(string typeString) {
            var result = CompletionType.None;
            switch (typeString) {
                case "3":
                    result = CompletionType.Field;
                    break;
                case "8":
                    result = CompletionType.Method;
                    break;
                case "2":
                    result = CompletionType.Delegate;
                    break;
                case "14":
                case "18":
                    result = CompletionType.Enum;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Maps a XAML icon automation string to a type. Matching is exact, so "1", "3" and "13"
        /// all give Attribute, while " 1" or "01" give None.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static CompletionType GetCompletionTypeForXaml(string typeString) {
            switch (typeString) {
                case "0":
                    return CompletionType.Field;
                case "1":
                case "3":
                case "13":
                    return CompletionType.Attribute;
                case "4":
                    return CompletionType.Namespace;
                case "5":
                    return CompletionType.Delegate;
                default:
                    return CompletionType.None;
            }
        }

        /// <summary>
        /// Used for XAML entries that have no automation text. It reads the private _uri field of
        /// the icon's BitmapDecoder and classifies by substring tests on the last URI segment. The
        /// tests run in the order Namespace, Attribute, Event, so a segment containing both
        /// "Namespace" and "Event" gives Namespace. Any break in the chain gives None: an icon that
        /// is not a BitmapFrame, a null decoder, no such field, or a null URI. A segment matching
        /// none of the three words also gives None.
        /// </summary>
        internal static CompletionType GetCompletionTypeForXamarin(Completion completion) {
            if (completion == null)
                return CompletionType.None;
            BitmapFrame frame = completion.IconSource as BitmapFrame;
            if (frame == null)
                return CompletionType.None;
            BitmapDecoder decoder = frame.Decoder;
            if (decoder == null)
                return CompletionType.None;
            FieldInfo info = decoder.GetType().GetField("_uri", BindingFlags.NonPublic | BindingFlags.Instance);
            if (info == null)
                return CompletionType.None;
            Uri uri = info.GetValue(decoder) as Uri;
            if (uri == null)
                return CompletionType.None;
            string descriptor = uri.Segments.LastOrDefault();
            if (descriptor == null)
                return CompletionType.None;
            if (descriptor.Contains("Namespace"))
                return CompletionType.Namespace;
            if (descriptor.Contains("Attribute"))
                return CompletionType.Attribute;
            if (descriptor.Contains("Event"))
                return CompletionType.Delegate;
            return CompletionType.None;
        }

        /// <summary>
        /// Groups icon-moniker ids into categories. Several ids map to each category, and
        /// constructor ids fold into Method. Any id that is not listed, including the -1 sentinel
        /// from GetCompletionId, gives None.
        /// </summary>
        internal static CompletionType GetCompletionType(int id) {
            var result = CompletionType.None;
            switch (id) {
                case 1951: // Namespace
                    result = CompletionType.Namespace;
                    break;
                case 472: // Field
                case 471:
                case 473:
                case 466:
                    result = CompletionType.Field;
                    break;
                case 3335: // Property
                case 3332:
                case 3334:
                case 3333:
                    result = CompletionType.Property;
                    break;
                case 1605: // Class
                case 1606:
                case 1607:
                case 1608:
                    result = CompletionType.Class;
                    break;
                case 1131: // Event
                case 1130:
                case 1121:
                case 1129:
                case 1125:
                    result = CompletionType.Event;
                    break;
                case 910: // Interface
                case 913:
                case 911:
                case 912:
                    result = CompletionType.Interface;
                    break;
                case 1878: // Struct
                case 1876:
                case 1879:
                case 1880:
                    result = CompletionType.Struct;
                    break;
                case 1204: // Using
                    result = CompletionType.Using;
                    break;
                case 2434: // Attribute
                case 2435:
                case 2436:
                case 2431:
                    result = CompletionType.Attribute;
                    break;
                case 1222: // Method
                case 1218:
                case 1221:
                case 1220:
                    result = CompletionType.Method;
                    break;
                case 619: // Constructor
                case 618:
                case 620:
                case 617:
                    result = CompletionType.Method;
                    break;
                case 1151: // Delegate
                case 1152:
                case 1145:
                case 1150:
                    result = CompletionType.Delegate;
                    break;
                case 2852: // Enum
                    result = CompletionType.Enum;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Chooses the detection strategy. Entries that are Completion3 are classified only by
        /// moniker id, and the language is ignored. Other entries use IconAutomationText. If that
        /// text is empty, XAML falls back to icon-URI inspection and every other language gives
        /// None. If the text is present, only the exact strings "XAML" and "HTML" select a mapper;
        /// for example, "xaml" or "CSharp" give None.
        /// </summary>
        internal static CompletionType GetCompletionType(Completion completion, string language) {
            if (completion == null)
                return CompletionType.None;
            Completion3 test = completion as Completion3;
            if (test == null) {
                string typeString = completion.IconAutomationText;
                if (string.IsNullOrEmpty(typeString)) {
                    if (language == "XAML")
                        return GetCompletionTypeForXamarin(completion);
                    return CompletionType.None;
                }
                if (language == "XAML")
                    return GetCompletionTypeForXaml(typeString);
                if (language == "HTML")
                    return GetCompletionTypeForHtml(typeString);
                return CompletionType.None;
            }
            int id = GetCompletionId(test);
            if (id == -1)
                return CompletionType.None;
            return GetCompletionType(id);
        }

        /// <summary>
        /// Reads an IconMoniker property by reflection on the runtime type. Returns null for a null
        /// or non-Completion3 argument. Returns a boxed -1, not null, when the property is missing,
        /// so callers see a non-null object in that case.
        /// </summary>
        internal static object GetIconMoniker(Completion3 completion3) {
            if (completion3 == null)
                return null;
            Type type = completion3.GetType();
            PropertyInfo propertyInfo = type.GetProperty("IconMoniker");
            if (propertyInfo == null)
                return -1;
            return propertyInfo.GetValue(completion3);
        }

        /// <summary>
        /// Calls a GetDescriptionAsync(CancellationToken) method on an arbitrary object. The name
        /// match ignores case and may find a non-public method. The out task is preset to a
        /// completed empty result, so callers always receive a usable task, even on failure.
        /// Returns false when the method is missing or its return value is not exactly
        /// Task&lt;ImmutableArray&lt;SymbolDisplayPart&gt;&gt;. A method whose parameter list does
        /// not accept a single token makes Invoke throw, and that exception is not caught here.
        /// </summary>
        [SuppressMessage("Microsoft.Style", "IDE0019:UseeInsteadOfAsWithTypeCheck")]
        private static bool TryInvokeGetDescriptionAsyncMethod(object item, CancellationToken cancellationToken, out Task<ImmutableArray<SymbolDisplayPart>> task) {
            task = Task.FromResult(ImmutableArray<SymbolDisplayPart>.Empty);

            if (item == null)
                return false;
            MethodInfo method = item.GetType()
                            .GetMethod(
                                "GetDescriptionAsync",
                                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
                                BindingFlags.IgnoreCase);
            if (method == null)
                return false;
            task = method.Invoke(
                item, new object[]
                {
                    cancellationToken
                }) as Task<ImmutableArray<SymbolDisplayPart>>;
            if (task == null) {
                task = Task.FromResult(ImmutableArray<SymbolDisplayPart>.Empty);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Produces description parts in up to two attempts, and returns a completed empty result
        /// whenever it gives up. Entries with a null or empty Description are skipped without any
        /// reflection. First it looks for a CompletionItem field and calls that item's
        /// GetDescriptionAsync. If the field exists but holds null, it stops there. If the field is
        /// missing, or the call fails, it falls back to GetDescriptionAsync on the completion
        /// itself, whose result type is unknown and is unwrapped by the private overload.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        internal static Task<ImmutableArray<SymbolDisplayPart>> GetDescriptionParts(Completion completion, CancellationToken cancellationToken = default(CancellationToken)) {
            Task<ImmutableArray<SymbolDisplayPart>> result = Task.FromResult(ImmutableArray<SymbolDisplayPart>.Empty);

            if (completion == null)
                return result;
            if (string.IsNullOrEmpty(completion.Description))
                return result;

            Type viewType = completion.GetType();
            FieldInfo viewTypeInfo = viewType.GetField("CompletionItem", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
            if (viewTypeInfo != null) {
                object item = viewTypeInfo.GetValue(completion);
                if (item == null)
                    return result;
                if (TryInvokeGetDescriptionAsyncMethod(item, cancellationToken, out result))
                    return result;
            }
            // Fall back on default reflection pattern
            Task completionTask = viewType
                .GetMethod("GetDescriptionAsync", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase)?
                .Invoke(completion, new object[]
                {
                    cancellationToken
                }) as Task;
            // A missing fallback method, or a return value that is not a Task, yields the empty
            // result. Any other Task is handed to the overload that reads its result by
            // reflection.
            return completionTask == null ? result : GetDescriptionParts(completionTask, cancellationToken);
        }

        /// <summary>
        /// Finds the underlying completion item by one of two routes. The first is a CompletionItem
        /// field on the entry. The second is the Item property of a PresentationItem field. A
        /// CompletionItem field wins even when its value is null, so the PresentationItem route is
        /// tried only when that field does not exist. Exceptions are logged and turned into null.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static object GetCompletionItem(Completion completion) {
            try {
                if (completion == null)
                    return null;
                Type viewType = completion.GetType();
                FieldInfo viewTypeInfo = viewType.GetField("CompletionItem", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
                if (viewTypeInfo != null)
                    return viewTypeInfo.GetValue(completion);
                FieldInfo projectionItemInfo = viewType.GetField("PresentationItem", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
                if (projectionItemInfo != null) {
                    object projectionItem = projectionItemInfo.GetValue(completion);
                    if (projectionItem != null) {
                        PropertyInfo completionItemInfo = projectionItem.GetType().GetProperty("Item", BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                        if (completionItemInfo != null)
                            return completionItemInfo.GetValue(projectionItem);
                    }
                }
                return null;
            } catch (Exception ex) {
                Log.SendException(ex);
                return null;
            }
        }

        /// <summary>
        /// Decides whether ch commits the completion, based on the item's
        /// Rules.CommitCharacterRules. handled reports whether any rule made a decision, and result
        /// is meaningful only when handled is true. Both start false, so a null item, missing
        /// properties, or an exception (which is logged) all leave the caller to apply its own
        /// default.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void IsCommitCharacter(object completionItem, char ch, out bool handled, out bool result) {
            handled = false;
            result = false;
            try {
                if (completionItem == null)
                    return;
                PropertyInfo propertyInfo = completionItem.GetType().GetProperty("Rules", BindingFlags.Instance | BindingFlags.Public);
                if (propertyInfo == null)
                    return;
                object rules = propertyInfo.GetValue(completionItem);
                if (rules == null)
                    return;
                PropertyInfo commitPropertyInfo = rules.GetType().GetProperty("CommitCharacterRules", BindingFlags.Instance | BindingFlags.Public);
                if (commitPropertyInfo == null)
                    return;
                IEnumerable ruleSet = commitPropertyInfo.GetValue(rules) as IEnumerable;
                if (ruleSet == null)
                    return;

                // Rules are checked in order and the first decisive one wins. For example, with
                // [Remove {'.'}, Add {'('}] and ch '(', Remove does not contain it, Add does, so
                // handled and result are both true. A Replace rule always decides, committing only
                // if its characters include ch. A null or malformed rule stops the scan instead of
                // skipping it.
                foreach (object item in ruleSet) {
                    if (item == null)
                        return;
                    PropertyInfo characterKindPropertyInfo = item.GetType().GetProperty("Kind");
                    if (characterKindPropertyInfo == null)
                        return;
                    object charKind = characterKindPropertyInfo.GetValue(item);
                    if (charKind == null)
                        return;
                    PropertyInfo characterPropertyInfo = item.GetType().GetProperty("Characters");
                    if (characterPropertyInfo == null)
                        return;
                    ICollection<char> characters = characterPropertyInfo.GetValue(item) as ICollection<char>;
                    if (characters == null)
                        return;
                    switch (charKind.ToString()) {
                        case "Add":
                            if (characters.Contains(ch)) {
                                handled = true;
                                result = true;
                                return;
                            }
                            break;
                        case "Remove":
                            if (characters.Contains(ch)) {
                                handled = true;
                                result = false;
                                return;
                            }
                            break;
                        case "Replace":
                            handled = true;
                            result = characters.Contains(ch);
                            return;
                    }
                }
            } catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Unwraps an untyped description task. It reads Task.Result, then that object's
        /// TaggedParts list, then each part's Text and Tag, and builds SymbolDisplayParts with no
        /// symbol attached. If any part lacks a Text or Tag property, the whole list is discarded
        /// and an empty array is returned. A null element makes GetType throw, and that exception
        /// is logged.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static async Task<ImmutableArray<SymbolDisplayPart>> GetDescriptionParts(Task descriptionTask, CancellationToken cancellationToken) {
            if (descriptionTask == null)
                return ImmutableArray<SymbolDisplayPart>.Empty;
            // The await sits outside the try block, so a faulted or canceled task propagates its
            // exception to the caller instead of being logged. Once awaited, the task is complete,
            // so reading Result cannot block.
            await descriptionTask.ConfigureAwait(false);
            try {
                PropertyInfo resultPropertyInfo = descriptionTask.GetType().GetProperty("Result", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (resultPropertyInfo == null)
                    return ImmutableArray<SymbolDisplayPart>.Empty;
                object result = resultPropertyInfo.GetValue(descriptionTask);
                if (result == null)
                    return ImmutableArray<SymbolDisplayPart>.Empty;
                PropertyInfo taggedPartInfo = result.GetType().GetProperty("TaggedParts", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (taggedPartInfo == null)
                    return ImmutableArray<SymbolDisplayPart>.Empty;
                IList partsList = taggedPartInfo.GetValue(result) as IList;
                if (partsList == null || partsList.Count == 0)
                    return ImmutableArray<SymbolDisplayPart>.Empty;
                List<SymbolDisplayPart> parts = new List<SymbolDisplayPart>();
                int count = partsList.Count;
                // The count is captured once. For example, tags "Keyword", "Space" and "Class"
                // become the parts Keyword, Space and ClassName, each with its own text.
                for (int i = 0; i < count; i++) {
                    object item = partsList[i];
                    Type type = item.GetType();
                    PropertyInfo partTextInfo = type.GetProperty("Text", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (partTextInfo == null)
                        return ImmutableArray<SymbolDisplayPart>.Empty;
                    string text = partTextInfo.GetValue(item) as string;
                    PropertyInfo tagInfo = type.GetProperty("Tag", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (tagInfo == null)
                        return ImmutableArray<SymbolDisplayPart>.Empty;
                    var partKind = GetPartKind(tagInfo.GetValue(item) as string);
                    SymbolDisplayPart part = new SymbolDisplayPart(partKind, null, text);
                    parts.Add(part);
                }
                return ImmutableArray.ToImmutableArray(parts);
            } catch (Exception ex) {
                Log.SendException(ex);
                return ImmutableArray<SymbolDisplayPart>.Empty;
            }
        }

        /// <summary>
        /// Maps a tagged-part tag to a SymbolDisplayPartKind. The match is exact and
        /// case-sensitive. A null, empty or unrecognized tag becomes plain Text, so unknown tags
        /// still show their text.
        /// </summary>
        internal static SymbolDisplayPartKind GetPartKind(string tag) {
            if (string.IsNullOrEmpty(tag))
                return SymbolDisplayPartKind.Text;
            switch (tag) {
                case "Enum":
                    return SymbolDisplayPartKind.EnumName;
                case "Class":
                    return SymbolDisplayPartKind.ClassName;
                case "Space":
                    return SymbolDisplayPartKind.Space;
                case "Punctuation":
                    return SymbolDisplayPartKind.Punctuation;
                case "Property":
                    return SymbolDisplayPartKind.PropertyName;
                case "Alias":
                    return SymbolDisplayPartKind.AliasName;
                case "Assembly":
                    return SymbolDisplayPartKind.AssemblyName;
                case "ErrorType":
                    return SymbolDisplayPartKind.ErrorTypeName;
                case "Event":
                    return SymbolDisplayPartKind.EventName;
                case "Field":
                    return SymbolDisplayPartKind.FieldName;
                case "Label":
                    return SymbolDisplayPartKind.LabelName;
                case "Local":
                    return SymbolDisplayPartKind.LocalName;
                case "Method":
                    return SymbolDisplayPartKind.MethodName;
                case "Namespace":
                    return SymbolDisplayPartKind.NamespaceName;
                case "Parameter":
                    return SymbolDisplayPartKind.ParameterName;
                case "RangeVariable":
                    return SymbolDisplayPartKind.RangeVariableName;
                case "Keyword":
                    return SymbolDisplayPartKind.Keyword;
                case "LineBreak":
                    return SymbolDisplayPartKind.LineBreak;
                case "Struct":
                    return SymbolDisplayPartKind.StructName;
                case "TypeParameter":
                    return SymbolDisplayPartKind.TypeParameterName;
                case "Delegate":
                    return SymbolDisplayPartKind.DelegateName;
                case "Interface":
                    return SymbolDisplayPartKind.InterfaceName;
                case "NumericLiteral":
                    return SymbolDisplayPartKind.NumericLiteral;
                case "StringLiteral":
                    return SymbolDisplayPartKind.StringLiteral;
                case "Module":
                    return SymbolDisplayPartKind.ModuleName;
                case "Operator":
                    return SymbolDisplayPartKind.Operator;
                case "AnonymousTypeIndicator":
                    return SymbolDisplayPartKind.AnonymousTypeIndicator;
                default:
                    return SymbolDisplayPartKind.Text;
            }
        }
    }
}
