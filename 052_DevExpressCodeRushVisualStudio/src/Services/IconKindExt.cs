/*
 * Maps each IconKind to a Visual Studio IntelliSense glyph group and access item, and to a string
 * icon name. GetGlyphGroup picks the glyph group from the kind. GetGlyphItem picks the access
 * item, which covers protected, private or friend and defaults to public. GetIconName runs both
 * and looks up their results in the static groups and items tables, joining them into names such
 * as "members/method_private". The tables are filled once by static initialization and are only
 * read afterwards, so the methods can be called in any order.
 */
using System.Collections.Generic;
using DevExpress.CodeAnalysis;
using Microsoft.VisualStudio.Language.Intellisense;

// ReSharper disable once CheckNamespace
namespace DevExpress.CodeRush.VisualStudio.Services {
	public static class IconKindExt {
		private const string members = "members/";
		private const string xml = "xml/";
		/// <summary>
		/// Gives the icon name prefix for each glyph group. Several extension-method groups share
		/// "members/extensionmethod", and GlyphReference shares "members/property" with
		/// GlyphGroupProperty. Groups that GetGlyphGroup can return but are absent here get no name
		/// from GetIconName. These are GlyphGroupError, GlyphGroupIntrinsic, GlyphGroupVariable,
		/// GlyphGroupType, GlyphCSharpExpansion and GlyphWarning.
		/// </summary>
		static Dictionary<StandardGlyphGroup, string> groups = new Dictionary<StandardGlyphGroup, string>() {
			{StandardGlyphGroup.GlyphAssembly, members + "assembly"},
			{StandardGlyphGroup.GlyphGroupClass, members + "class" },
			{StandardGlyphGroup.GlyphCompletionWarning, members + "competition warning" },
			{StandardGlyphGroup.GlyphGroupConstant, members + "constant" },
			{StandardGlyphGroup.GlyphGroupDelegate, members + "delegate" },
			{StandardGlyphGroup.GlyphGroupEnum, members + "enum" },
			{StandardGlyphGroup.GlyphGroupEnumMember, members + "enum member"},
			{StandardGlyphGroup.GlyphGroupEvent, members + "event" },
			{StandardGlyphGroup.GlyphExtensionMethod, members + "extensionmethod" },
			{StandardGlyphGroup.GlyphExtensionMethodFriend, members + "extensionmethod" },
			{StandardGlyphGroup.GlyphExtensionMethodInternal, members + "extensionmethod" },
			{StandardGlyphGroup.GlyphExtensionMethodPrivate, members + "extensionmethod" },
			{StandardGlyphGroup.GlyphExtensionMethodProtected, members + "extensionmethod" },
			{StandardGlyphGroup.GlyphExtensionMethodShortcut, members + "extensionmethod" },
			{StandardGlyphGroup.GlyphGroupField, members + "field" },
			{StandardGlyphGroup.GlyphGroupInterface, members + "interface" },
			{StandardGlyphGroup.GlyphKeyword, members + "keyword" },
			{StandardGlyphGroup.GlyphGroupMethod, members + "method" },
			{StandardGlyphGroup.GlyphGroupModule, members + "module" },
			{StandardGlyphGroup.GlyphGroupNamespace, members + "namespace" },
			{StandardGlyphGroup.GlyphOpenFolder, members + "open folder" },
			{StandardGlyphGroup.GlyphGroupOperator, members + "operator" },
			{StandardGlyphGroup.GlyphGroupProperty, members + "property" },
			{StandardGlyphGroup.GlyphReference, members + "property" },
			{StandardGlyphGroup.GlyphGroupStruct, members + "struct" },
			{StandardGlyphGroup.GlyphCSharpFile, members + "csharpfile" },
			{StandardGlyphGroup.GlyphCoolProject, members + "csharpproject" },
			{StandardGlyphGroup.GlyphVBProject, members + "basicproject" },
			{StandardGlyphGroup.GlyphXmlNamespace, xml + "tag" }
		};
		/// <summary>
		/// Gives the access suffix for each glyph item. Public and Shortcut map to null, so names
		/// for them carry no suffix. Friend and Internal both map to "internal", which lets the
		/// GlyphItemFriend value from GetGlyphItem produce "_internal".
		/// </summary>
		static Dictionary<StandardGlyphItem, string> items = new Dictionary<StandardGlyphItem, string>() {
			{StandardGlyphItem.GlyphItemPublic, null},
			{StandardGlyphItem.GlyphItemShortcut, null},
			{StandardGlyphItem.GlyphItemProtected, "protected"},
			{StandardGlyphItem.GlyphItemPrivate, "private"},
			{StandardGlyphItem.GlyphItemInternal, "internal"},
			{StandardGlyphItem.GlyphItemFriend, "internal"},
		};
		private const string ExtensionMethod = "members/extensionmethod";
		/// <summary>
		/// The protected, private and internal variants of a member kind collapse into the same
		/// group here, and the access level is carried separately by GetGlyphItem. Extension
		/// methods are handled differently: each access level has its own group. Kinds without a
		/// case return null, which GetIconName replaces with GlyphGroupUnknown.
		/// </summary>
		public static StandardGlyphGroup? GetGlyphGroup(this IconKind kind) {
			switch (kind) {
				case IconKind.Assembly:
					return StandardGlyphGroup.GlyphAssembly;
				// A Visual Basic file and a Visual Basic project both map to the project glyph, so
				// they get the same icon name.
				case IconKind.BasicFile:
				case IconKind.BasicProject:
					return StandardGlyphGroup.GlyphVBProject;
				case IconKind.Class:
				case IconKind.Protected_Class:
				case IconKind.Private_Class:
				case IconKind.Internal_Class:
					return StandardGlyphGroup.GlyphGroupClass;
				case IconKind.CSharpFile:
					return StandardGlyphGroup.GlyphCSharpFile;
				case IconKind.CSharpProject:
					return StandardGlyphGroup.GlyphCoolProject;
				case IconKind.Constant:
				case IconKind.Protected_Constant:
				case IconKind.Private_Constant:
				case IconKind.Internal_Constant:
					return StandardGlyphGroup.GlyphGroupConstant;
				case IconKind.Delegate:
				case IconKind.Protected_Delegate:
				case IconKind.Private_Delegate:
				case IconKind.Internal_Delegate:
					return StandardGlyphGroup.GlyphGroupDelegate;
				case IconKind.Enum:
				case IconKind.Protected_Enum:
				case IconKind.Private_Enum:
				case IconKind.Internal_Enum:
					return StandardGlyphGroup.GlyphGroupEnum;
				case IconKind.EnumMember:
					return StandardGlyphGroup.GlyphGroupEnumMember;
				case IconKind.Error:
					return StandardGlyphGroup.GlyphGroupError;
				case IconKind.Event:
				case IconKind.Protected_Event:
				case IconKind.Private_Event:
				case IconKind.Internal_Event:
					return StandardGlyphGroup.GlyphGroupEvent;
				// Extension-method access is encoded only in the group. GetGlyphItem has no case
				// for these kinds, so it returns GlyphItemPublic and GetIconName adds no suffix.
				// For example, ProtectedExtensionMethod becomes GlyphExtensionMethodProtected,
				// which names to "members/extensionmethod".
				case IconKind.ExtensionMethod:
					return StandardGlyphGroup.GlyphExtensionMethod;
				case IconKind.ProtectedExtensionMethod:
					return StandardGlyphGroup.GlyphExtensionMethodProtected;
				case IconKind.PrivateExtensionMethod:
					return StandardGlyphGroup.GlyphExtensionMethodPrivate;
				case IconKind.InternalExtensionMethod:
					return StandardGlyphGroup.GlyphExtensionMethodInternal;
				case IconKind.Field:
				case IconKind.Protected_Field:
				case IconKind.Private_Field:
				case IconKind.Internal_Field:
					return StandardGlyphGroup.GlyphGroupField;
				case IconKind.Interface:
				case IconKind.Protected_Interface:
				case IconKind.Private_Interface:
				case IconKind.Internal_Interface:
					return StandardGlyphGroup.GlyphGroupInterface;
				case IconKind.Intrinsic:
					return StandardGlyphGroup.GlyphGroupIntrinsic;
				case IconKind.Keyword:
					return StandardGlyphGroup.GlyphKeyword;
				case IconKind.PrimitiveType:
					return StandardGlyphGroup.GlyphGroupIntrinsic;
				// Local, Parameter and Variable all map to GlyphGroupVariable. That group is
				// missing from the groups table, so GetIconName returns null for all three.
				case IconKind.Local:
					return StandardGlyphGroup.GlyphGroupVariable;
				case IconKind.Namespace:
					return StandardGlyphGroup.GlyphGroupNamespace;
				case IconKind.Method:
				case IconKind.Protected_Method:
				case IconKind.Private_Method:
				case IconKind.Internal_Method:
					return StandardGlyphGroup.GlyphGroupMethod;
				case IconKind.Module:
				case IconKind.Protected_Module:
				case IconKind.Private_Module:
				case IconKind.Internal_Module:
					return StandardGlyphGroup.GlyphGroupModule;
				case IconKind.Folder:
					return StandardGlyphGroup.GlyphOpenFolder;
				case IconKind.Operator:
					return StandardGlyphGroup.GlyphGroupOperator;
				case IconKind.Parameter:
					return StandardGlyphGroup.GlyphGroupVariable;
				case IconKind.Property:
				case IconKind.Protected_Property:
				case IconKind.Private_Property:
				case IconKind.Internal_Property:
					return StandardGlyphGroup.GlyphGroupProperty;
				case IconKind.Variable:
					return StandardGlyphGroup.GlyphGroupVariable;
				case IconKind.Reference:
					return StandardGlyphGroup.GlyphReference;
				case IconKind.Structure:
				case IconKind.Protected_Structure:
				case IconKind.Private_Structure:
				case IconKind.Internal_Structure:
					return StandardGlyphGroup.GlyphGroupStruct;
				case IconKind.Type:
					return StandardGlyphGroup.GlyphGroupType;
				case IconKind.Snippet:
					return StandardGlyphGroup.GlyphCSharpExpansion;
				case IconKind.Warning:
					return StandardGlyphGroup.GlyphWarning;
				case IconKind.CompletionWarning:
					return StandardGlyphGroup.GlyphCompletionWarning;
				case IconKind.XmlTag:
					return StandardGlyphGroup.GlyphXmlNamespace;
			}
			return null;
		}

		/// <summary>
		/// Only the Protected_, Private_ and Internal_ kinds are listed. Every other kind,
		/// including plain member kinds and kinds that GetGlyphGroup does not map, falls through to
		/// GlyphItemPublic.
		/// </summary>
		public static StandardGlyphItem GetGlyphItem(this IconKind kind) {
			switch (kind) {
				case IconKind.Protected_Class:
				case IconKind.Protected_Delegate:
				case IconKind.Protected_Enum:
				case IconKind.Protected_Event:
				case IconKind.Protected_Field:
				case IconKind.Protected_Interface:
				case IconKind.Protected_Method:
				case IconKind.Protected_Property:
				case IconKind.Protected_Structure:
				case IconKind.Protected_Module:
				case IconKind.Protected_Constant:
					return StandardGlyphItem.GlyphItemProtected;
				case IconKind.Private_Class:
				case IconKind.Private_Delegate:
				case IconKind.Private_Enum:
				case IconKind.Private_Event:
				case IconKind.Private_Field:
				case IconKind.Private_Interface:
				case IconKind.Private_Method:
				case IconKind.Private_Property:
				case IconKind.Private_Structure:
				case IconKind.Private_Module:
				case IconKind.Private_Constant:
					return StandardGlyphItem.GlyphItemPrivate;
				// Internal kinds map to GlyphItemFriend rather than GlyphItemInternal. The items
				// table translates GlyphItemFriend to "internal".
				case IconKind.Internal_Class:
				case IconKind.Internal_Delegate:
				case IconKind.Internal_Enum:
				case IconKind.Internal_Event:
				case IconKind.Internal_Field:
				case IconKind.Internal_Interface:
				case IconKind.Internal_Method:
				case IconKind.Internal_Property:
				case IconKind.Internal_Structure:
				case IconKind.Internal_Module:
				case IconKind.Internal_Constant:
					return StandardGlyphItem.GlyphItemFriend;
			}
			return StandardGlyphItem.GlyphItemPublic;
		}

		/// <summary>
		/// Builds the name from the group's path and the item's suffix, joined by an underscore.
		/// For example, Private_Method gives GlyphGroupMethod, named "members/method", and
		/// GlyphItemPrivate, named "private", so the result is "members/method_private". Plain
		/// Method gives "members/method" because the public suffix is null. Internal_Field gives
		/// "members/field_internal".
		/// </summary>
		public static string GetIconName(this IconKind kind) {
			// Substituting GlyphGroupUnknown keeps the lookup key non-nullable. That group is not
			// in the groups table, so unmapped kinds end up with a null name.
			var gr = GetGlyphGroup(kind) ?? StandardGlyphGroup.GlyphGroupUnknown;
			var it = GetGlyphItem(kind);
			// A missing key yields null instead of throwing, and the null then controls which
			// branch below is taken.
			var grs = groups.ContainsKey(gr) ? groups[gr] : null;
			var its = items.ContainsKey(it) ? items[it] : null;
			// A suffix is appended only when the group has a name and the item has a non-null
			// suffix. A private-access kind whose group has no name still returns null.
			if (grs != null && its != null)
				return $"{grs}_{its}";
			else if (grs != null)
				return grs;
			return null;

		}
	}

}
