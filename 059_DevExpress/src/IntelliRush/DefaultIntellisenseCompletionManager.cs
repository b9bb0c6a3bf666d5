/*
 * Sorts Visual Studio IntelliSense completions into CompletionType categories and pulls out their
 * descriptions. Classification first checks a "CompletionType" property. It then reads a numeric
 * icon moniker id by reflection for Completion3 items, and otherwise maps the icon automation text
 * per language. Descriptions come straight from Completion.Description, except for Roslyn's
 * CustomCommitCompletion. For that type the description is fetched by reflectively invoking
 * GetDescriptionAsync, blocking on the task, and joining the text of the resulting parts. Failures
 * are logged rather than thrown.
 */
namespace DevExpress.IntelliRush {
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.Diagnostics;
	using DevExpress.CodeRush.Diagnostics.Core;
	using DevExpress.IntelliRush.Core;
	using Microsoft.CodeAnalysis;
	using Microsoft.VisualStudio.Language.Intellisense;
	using Completion = Microsoft.VisualStudio.Language.Intellisense.Completion;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;

	public class DefaultIntellisenseCompletionManager : IIntellisenseCompletionManager {
		/// <summary>
		/// Reads completion3.IconMoniker and then that value's public Id field by reflection. It
		/// returns -1 when the completion, the property, its value, the field or the field value is
		/// missing, and the caller treats -1 as Unknown.
		/// </summary>
		private int GetCompletionId(Completion3 completion3) {
			if (completion3 == null)
				return -1;
			PropertyInfo iconMonikerProperty = completion3.GetType().GetProperty("IconMoniker");
			if (iconMonikerProperty == null)
				return -1;
			object iconMonike = iconMonikerProperty.GetValue(completion3);
			if (iconMonike == null)
				return -1;
			FieldInfo idField = iconMonike.GetType().GetField("Id");
			if (idField == null)
				return -1;
			object id = idField.GetValue(iconMonike);
			if (id == null)
				return -1;
			return (int)id;
		}

		/// <summary>
		/// Maps the icon automation text of HTML completions. "14" and "18" both give Snippet, and
		/// any string not listed stays Unknown.
		/// </summary>
		private CompletionType GetCompletionTypeForHtml(string typeString) {
			CompletionType completionType = CompletionType.Unknown;
			switch (typeString) {
				case "3":
					completionType = CompletionType.Class;
					break;
				case "8":
					completionType = CompletionType.Field;
					break;
				case "2":
					completionType = CompletionType.Event;
					break;
				case "14":
				case "18":
					completionType = CompletionType.Snippet;
					break;
			}
			return completionType;
		}

		/// <summary>
		/// Uses the same scheme for XAML but with different codes. "1" and "13" both give Property,
		/// while "3", which means Class for HTML, gives Unknown here.
		/// </summary>
		private CompletionType GetCompletionTypeForXaml(string typeString) {
			CompletionType completionType = CompletionType.Unknown;
			switch (typeString) {
				case "0":
					completionType = CompletionType.Class;
					break;
				case "1":
				case "13":
					completionType = CompletionType.Property;
					break;
				case "4":
					completionType = CompletionType.Namespace;
					break;
				case "5":
					completionType = CompletionType.Event;
					break;
			}
			return completionType;
		}

		/// <summary>
		/// Maps a moniker id to a category by fixed groups of four ids each, except 1204, 1951 and
		/// 2852, which stand alone. The two groups 617–620 and 1218, 1220–1222 both map to Field,
		/// and any id not listed returns Unknown.
		/// </summary>
		private CompletionType GetCompletionType(int id) {
			CompletionType completionType = CompletionType.Unknown;
			switch (id) {
				case 466:
				case 471:
				case 472:
				case 473:
					completionType = CompletionType.Class;
					break;
				case 617:
				case 618:
				case 619:
				case 620:
					completionType = CompletionType.Field;
					break;
				case 910:
				case 911:
				case 912:
				case 913:
					completionType = CompletionType.Delegate;
					break;
				case 1121:
				case 1129:
				case 1130:
				case 1131:
					completionType = CompletionType.Enum;
					break;
				case 1145:
				case 1150:
				case 1151:
				case 1152:
					completionType = CompletionType.Event;
					break;
				case 1204:
					completionType = CompletionType.ExtensionMethod;
					break;
				case 1218:
				case 1220:
				case 1221:
				case 1222:
					completionType = CompletionType.Field;
					break;
				case 1605:
				case 1606:
				case 1607:
				case 1608:
					completionType = CompletionType.Interface;
					break;
				case 1876:
				case 1878:
				case 1879:
				case 1880:
					completionType = CompletionType.Method;
					break;
				case 1951:
					completionType = CompletionType.Namespace;
					break;
				case 2431:
				case 2434:
				case 2435:
				case 2436:
					completionType = CompletionType.Property;
					break;
				case 2852:
					completionType = CompletionType.Snippet;
					break;
				case 3332:
				case 3333:
				case 3334:
				case 3335:
					completionType = CompletionType.Struct;
					break;
			}
			return completionType;
		}

		/// <summary>
		/// There are two reflection paths. If the completion has a non-public instance field named
		/// CompletionItem, GetDescriptionAsync is called on that item and the task's Result goes
		/// straight to GetDescriptionFromParts as a sequence. Otherwise GetDescriptionAsync is
		/// called on the completion itself, and GetDescriptionParts unwraps its TaggedParts. Both
		/// calls pass a default CancellationToken and block the caller until the task finishes.
		/// </summary>
		private string GetCompletionDescriptionForRoslyn(Completion completion) {
			if (completion == null) {
				return null;
			}
			// An empty Description returns null before any reflective lookup is tried.
			if (string.IsNullOrEmpty(completion.Description)) {
				return null;
			}
			Type completionType = completion.GetType();
			FieldInfo completionItemField = completionType.GetField("CompletionItem",
				BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.NonPublic);
			if (completionItemField != null) {
				object completionItem = completionItemField.GetValue(completion);
				if (completionItem == null) {
					return null;
				}
				MethodInfo getDescriptionAsyncMethodReflective = completionItem.GetType().GetMethod("GetDescriptionAsync",
					BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (getDescriptionAsyncMethodReflective == null) {
					return null;
				}
				Task descriptionTask = getDescriptionAsyncMethodReflective.Invoke(completionItem, new object[] { default(CancellationToken) }) as Task;
				// Wait blocks synchronously, and a faulted task throws here. The exception reaches
				// GetCompletionDescription, which logs it and returns an empty string.
				descriptionTask.Wait();
				PropertyInfo resultProperty = descriptionTask.GetType().GetProperty("Result");
				if (resultProperty == null) {
					return null;
				}
				// If Result is not an IEnumerable, the as-cast gives null, and so does the
				// description.
				return GetDescriptionFromParts(resultProperty.GetValue(descriptionTask) as IEnumerable);
			}
			MethodInfo GetDescriptionAsyncMethod = completionType.GetMethod("GetDescriptionAsync",
				BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (GetDescriptionAsyncMethod == null) {
				return null;
			}
			Task task = GetDescriptionAsyncMethod.Invoke(completion, new object[] { default(CancellationToken) }) as Task;
			if (task == null) {
				return null;
			}
			// Blocking on Result here works together with GetDescriptionParts awaiting with
			// ConfigureAwait(false). Its continuation therefore does not need the blocked caller's
			// synchronization context to resume.
			return GetDescriptionFromParts(GetDescriptionParts(task).Result);
		}

		/// <summary>
		/// Awaits the description task, then reads Result, its TaggedParts list and each part's
		/// Text and Tag by reflection. Every tagged part becomes a SymbolDisplayPart with no
		/// symbol. A null result, an empty list or a missing property on any part makes the whole
		/// result null rather than partial. Exceptions from the reflection steps are logged and
		/// give null, but a fault of the awaited task itself is outside the try and propagates.
		/// </summary>
		static async Task<IEnumerable> GetDescriptionParts(Task descriptionTask, CancellationToken cancellationToken = default(CancellationToken)) {
			if (descriptionTask == null) {
				return null;
			}
			await descriptionTask.ConfigureAwait(false);
			try {
				PropertyInfo resultProperty = descriptionTask.GetType().GetProperty("Result",
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (resultProperty == null) {
					return null;
				}
				object descriptionInfo = resultProperty.GetValue(descriptionTask);
				if (descriptionInfo == null) {
					return null;
				}
				PropertyInfo taggedPartsProperty = descriptionInfo.GetType().GetProperty("TaggedParts",
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (taggedPartsProperty == null) {
					return null;
				}
				IList taggedParts = taggedPartsProperty.GetValue(descriptionInfo) as IList;
				if (taggedParts == null || taggedParts.Count == 0) {
					return null;
				}
				List<SymbolDisplayPart> parts = new List<SymbolDisplayPart>();
				int count = taggedParts.Count;
				for (int i = 0; i < count; i++) {
					object taggedPart = taggedParts[i];
					Type taggedPartType = taggedPart.GetType();
					PropertyInfo textProperty = taggedPartType.GetProperty("Text",
						BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (textProperty == null) {
						return null;
					}
					string text = textProperty.GetValue(taggedPart) as string;
					PropertyInfo tagProperty = taggedPartType.GetProperty("Tag",
						BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (tagProperty == null) {
						return null;
					}
					// A Tag value that is null or not a string becomes null here, which
					// GetPartKind maps to Text.
					string strTag = tagProperty.GetValue(taggedPart) as string;
					SymbolDisplayPartKind tag = GetPartKind(strTag);
					SymbolDisplayPart part = new SymbolDisplayPart(tag, null, text);
					parts.Add(part);
				}
				return parts;
			} catch (System.Exception e) {
				LogBase<Log>.SendException(e);
				return null;
			}
		}

		/// <summary>
		/// Turns a tag name into the matching SymbolDisplayPartKind by exact, case-sensitive match,
		/// for example "Keyword" to Keyword and "Class" to ClassName. Null, empty or unknown tags
		/// fall back to Text.
		/// </summary>
		internal static SymbolDisplayPartKind GetPartKind(string tag) {
			if (string.IsNullOrEmpty(tag)) {
				return SymbolDisplayPartKind.Text;
			}
			switch (tag) {
				case "Enum": return SymbolDisplayPartKind.EnumName;
				case "Class": return SymbolDisplayPartKind.ClassName;
				case "Space": return SymbolDisplayPartKind.Space;
				case "Punctuation": return SymbolDisplayPartKind.Punctuation;
				case "Property": return SymbolDisplayPartKind.PropertyName;
				case "Alias": return SymbolDisplayPartKind.AliasName;
				case "Assembly": return SymbolDisplayPartKind.AssemblyName;
				case "ErrorType": return SymbolDisplayPartKind.ErrorTypeName;
				case "Event": return SymbolDisplayPartKind.EventName;
				case "Field": return SymbolDisplayPartKind.FieldName;
				case "Label": return SymbolDisplayPartKind.LabelName;
				case "Local": return SymbolDisplayPartKind.LocalName;
				case "Method": return SymbolDisplayPartKind.MethodName;
				case "Namespace": return SymbolDisplayPartKind.NamespaceName;
				case "Parameter": return SymbolDisplayPartKind.ParameterName;
				case "RangeVariable": return SymbolDisplayPartKind.RangeVariableName;
				case "Keyword": return SymbolDisplayPartKind.Keyword;
				case "LineBreak": return SymbolDisplayPartKind.LineBreak;
				case "Struct": return SymbolDisplayPartKind.StructName;
				case "TypeParameter": return SymbolDisplayPartKind.TypeParameterName;
				case "Delegate": return SymbolDisplayPartKind.DelegateName;
				case "Interface": return SymbolDisplayPartKind.InterfaceName;
				case "NumericLiteral": return SymbolDisplayPartKind.NumericLiteral;
				case "StringLiteral": return SymbolDisplayPartKind.StringLiteral;
				case "Module": return SymbolDisplayPartKind.ModuleName;
				case "Operator": return SymbolDisplayPartKind.Operator;
				case "AnonymousTypeIndicator": return SymbolDisplayPartKind.AnonymousTypeIndicator;
				default: return SymbolDisplayPartKind.Text;
			}
		}

		/// <summary>
		/// Joins each part's ToString with no separator. For SymbolDisplayPart that is its text, so
		/// the parts "int", " ", "x" give "int x". A null input gives null, and an empty sequence
		/// gives an empty string.
		/// </summary>
		static string GetDescriptionFromParts(IEnumerable parts) {
			if (parts == null) {
				return null;
			}
			StringBuilder text = new StringBuilder();
			foreach (var part in parts) {
				text.Append(part.ToString());
			}
			return text.ToString();
		}

		/// <summary>
		/// The checks run in a fixed order, and the "Variable Initializers" property wins over
		/// everything. A Completion3 is classified only by its moniker id and never falls back to
		/// icon text, even when the id lookup gives -1. Other completions use IconAutomationText.
		/// Only the exact language strings "XAML" and "HTML" are recognised, and any other language
		/// gives Unknown.
		/// </summary>
		public CompletionType GetCompletionType(Completion completion, string language) {
			if (completion == null) {
				return CompletionType.Unknown;
			}
			string type;
			if (completion.Properties.TryGetProperty<string>("CompletionType", out type) && type == "Variable Initializers") {
				return CompletionType.VariableInitializers;
			}
			Completion3 completion3 = completion as Completion3;
			if (completion3 != null) {
				int id = GetCompletionId(completion3);
				if (id == -1)
					return CompletionType.Unknown;
				else
					return GetCompletionType(id);
			} else {
				string iconAutomationText = completion.IconAutomationText;
				if (String.IsNullOrEmpty(iconAutomationText)) {
					return CompletionType.Unknown;
				}
				if (language == "XAML") {
					return GetCompletionTypeForXaml(iconAutomationText);
				}
				if (language == "HTML") {
					return GetCompletionTypeForHtml(iconAutomationText);
				}
			}
			return CompletionType.Unknown;
		}

		public string GetCompletionDescription(Completion completion) {
			if (completion == null) {
				return null;
			}
			try {
				Type completionType = completion.GetType();
				// Only Roslyn's CustomCommitCompletion, matched by full type name, takes the
				// reflective path. Every other completion type returns its Description property as
				// it is.
				if (completionType.FullName == "Microsoft.CodeAnalysis.Editor.Implementation.IntelliSense.Completion.Presentation.CustomCommitCompletion") {
					return GetCompletionDescriptionForRoslyn(completion);
				} else {
					return completion.Description;
				}
			} catch (System.Exception e) {
				LogBase<Log>.SendException(e);
				// A thrown exception gives an empty string, whereas the null checks above and in
				// the Roslyn path return null.
				return string.Empty;
			}
		}
	}
}
