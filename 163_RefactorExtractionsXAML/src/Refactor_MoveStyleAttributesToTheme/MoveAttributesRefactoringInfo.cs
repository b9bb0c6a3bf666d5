/*
 * Describes one of four ways to move an element's style attributes into a skin: a new or existing
 * common skin, or a new or existing skin keyed by a SkinID. The static factory methods pair each
 * Name constant with its fixed caption and pass the attributes info and existing skin control
 * through unchanged. All of them end in the private six-argument constructor. Only the SkinID
 * factories store a skin ID, and every field stays writable through its property after creation.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_MoveStyleAttributesToTheme {
        class MoveAttributesRefactoringInfo {
                /// <summary>
                /// Leaves every field null, including ActiveSkinID, whereas the other constructors
                /// set ActiveSkinID to at least an empty string.
                /// </summary>
                internal MoveAttributesRefactoringInfo() {
            }
            /// <summary>
            /// Chains to the five-argument constructor with no attributes info or skin control, so
            /// both start null.
            /// </summary>
            internal MoveAttributesRefactoringInfo(string name, string caption, string hintText) : this(name, caption, hintText, (HtmlElementStyleAttributesInfo)null, (HtmlElement)null) {
            }
            /// <summary>
            /// Chains on with an empty skin ID, so the common-skin factories produce an
            /// ActiveSkinID that is empty rather than null.
            /// </summary>
            internal MoveAttributesRefactoringInfo(string name, string caption, string hintText, HtmlElementStyleAttributesInfo attributesInfo, HtmlElement existingSkinControl) : this(name, caption, hintText, attributesInfo, existingSkinControl, string.Empty) {
            }

            /// <summary>
            /// These four values are the only Names the factories assign, so comparing Name against
            /// them tells which kind of move an object describes.
            /// </summary>
            internal const string STR_NewCommonSkin = "NewCommonSkin";
            internal const string STR_ExistingCommonSkin = "ExistingCommonSkin";
            internal const string STR_UseNewSkinID = "UseNewSkinID";
            internal const string STR_UseExistingSkinID = "UseExistingSkinID";

            private string _Name;
            private string _Caption;
            private string _HintText;
            private string _ActiveSkinID;
            private HtmlElementStyleAttributesInfo _AttributesInfo;
            private HtmlElement _ExistingSkinControl;

            /// <summary>
            /// Every non-default constructor ends here, and it only copies its arguments without
            /// checks, so null or empty values are kept as given.
            /// </summary>
            private MoveAttributesRefactoringInfo(string name, string caption, string hintText, HtmlElementStyleAttributesInfo attributesInfo, HtmlElement existingSkinControl, string skinID) {
            _Name = name;
            _Caption = caption;
            _HintText = hintText;
            _AttributesInfo = attributesInfo;
            _ExistingSkinControl = existingSkinControl;
            _ActiveSkinID = skinID;
        }

            /// <summary>
            /// Overload for when no attributes or skin control are known yet; both can still be
            /// assigned later through the properties.
            /// </summary>
            internal static MoveAttributesRefactoringInfo GetNewCommonSkinInfo() {
            return GetNewCommonSkinInfo((HtmlElementStyleAttributesInfo)null, (HtmlElement)null);
        }

            internal static MoveAttributesRefactoringInfo GetNewCommonSkinInfo(HtmlElementStyleAttributesInfo attributesInfo, HtmlElement existingSkinControl) {
            return new MoveAttributesRefactoringInfo(STR_NewCommonSkin, "Use new common skin", string.Empty, attributesInfo, existingSkinControl);
        }

            internal static MoveAttributesRefactoringInfo GetExistingCommonSkinInfo() {
            return GetExistingCommonSkinInfo((HtmlElementStyleAttributesInfo)null, (HtmlElement)null);
        }

            internal static MoveAttributesRefactoringInfo GetExistingCommonSkinInfo(HtmlElementStyleAttributesInfo attributesInfo, HtmlElement existingSkinControl) {
            return new MoveAttributesRefactoringInfo(STR_ExistingCommonSkin, "Use existing common skin", string.Empty, attributesInfo, existingSkinControl);
        }

            internal static MoveAttributesRefactoringInfo GetNewSkinIDInfo(string skinId) {
            return GetNewSkinIDInfo(skinId, (HtmlElementStyleAttributesInfo)null, (HtmlElement)null);
        }

            internal static MoveAttributesRefactoringInfo GetNewSkinIDInfo(string skinId, HtmlElementStyleAttributesInfo attributesInfo, HtmlElement existingSkinControl) {
            // The caption embeds the ID verbatim, so skinId "Header" gives "Use new skin with
            // SkinID = Header attribute", and a null skinId formats as an empty string.
            string text1 = string.Format("Use new skin with SkinID = {0} attribute", skinId);
            // Unlike the common-skin factories, this one keeps skinId in ActiveSkinID, while
            // HintText is still empty.
            return new MoveAttributesRefactoringInfo(STR_UseNewSkinID, text1, string.Empty, attributesInfo, existingSkinControl, skinId);
        }

            internal static MoveAttributesRefactoringInfo GetExistingSkinIDInfo(string skinId) {
            return GetExistingSkinIDInfo(skinId, (HtmlElementStyleAttributesInfo)null, (HtmlElement)null);
        }

            internal static MoveAttributesRefactoringInfo GetExistingSkinIDInfo(string skinId, HtmlElementStyleAttributesInfo attributesInfo, HtmlElement existingSkinControl) {
            // Uses the same caption format as the new-SkinID case with different leading wording,
            // and stores the same skinId as ActiveSkinID.
            string text1 = string.Format("Use existing skin with SkinID = {0} attribute", skinId);
            return new MoveAttributesRefactoringInfo(STR_UseExistingSkinID, text1, string.Empty, attributesInfo, existingSkinControl, skinId);
        }

            internal string Caption {
            get { return _Caption; }
            set { _Caption = value; }
        }

            internal string HintText {
            get { return _HintText; }
            set { _HintText = value; }
        }

            internal string Name {
            get { return _Name; }
            set { _Name = value; }
        }

            internal HtmlElementStyleAttributesInfo AttributesInfo {
            get { return _AttributesInfo; }
            set { _AttributesInfo = value; }
        }

            /// <summary>
            /// Holds an empty string for factory-made common-skin objects, null after the
            /// parameterless constructor, and the given ID for the SkinID variants.
            /// </summary>
            internal string ActiveSkinID {
            get { return _ActiveSkinID; }
            set { _ActiveSkinID = value; }
        }

            /// <summary>
            /// Every factory passes this through unchanged, and it is null when an overload without
            /// it is used.
            /// </summary>
            internal HtmlElement ExistingSkinControl {
            get { return _ExistingSkinControl; }
            set { _ExistingSkinControl = value; }
        }
    }

}
