/*
 * Defines a fixed set of public string constants in which every value is identical to its own
 * identifier; for example, AddEmptyLine equals "AddEmptyLine". Since C# requires distinct member
 * names in one type, no two constants share a value. Callers read them as StorageKey.Name, and the
 * class has no state or behavior beyond these literals.
 */
namespace DevExpress.Refactor.Core
{
    /// <summary>
    /// Sealed with a private constructor, so it cannot be instantiated or derived from and acts
    /// only as a holder of constants.
    /// </summary>
    public sealed class StorageKey
    {
        private StorageKey() { }

        /// <summary>
        /// Being const, each value is copied into the compiled code of every caller; a caller in
        /// another assembly keeps the old text until it is rebuilt, so a changed value can leave
        /// two sides using different strings.
        /// </summary>
        public const string AddEmptyLine = "AddEmptyLine";
        /// <summary>
        /// Renaming an identifier affects only source that names it, while editing the quoted text
        /// changes the string at runtime; keeping the two equal is the convention every entry here
        /// follows.
        /// </summary>
        public const string AllowFunctions = "AllowFunctions";
        public const string AllowReturns = "AllowReturns";
        public const string BelowDeclaration = "BelowDeclaration";
        public const string BorderColor = "BorderColor";
        /// <summary>
        /// The ForRecommended variants are separate keys from their plain counterparts; the plain
        /// string is a prefix of the longer one, so only exact comparison keeps them apart.
        /// </summary>
        public const string BorderColorForRecommended = "BorderColorForRecommended";
        public const string CallArrowColor = "CallArrowColor";
        public const string CallBackgroundColor = "CallBackgroundColor";
        public const string CallCrossLineColor = "CallCrossLineColor";
        public const string CallFrameColor = "CallFrameColor";
        public const string ChangeFieldVisibility = "ChangeFieldVisibility";
        public const string Config = "Config";
        public const string CreateReadonly = "CreateReadonly";
        public const string CrossLineColor = "CrossLineColor";
        public const string CrossLineOpacity = "CrossLineOpacity";
        public const string DebugMessage = "DebugMessage";
        public const string DefaultConstantName = "DefaultConstantName";
        public const string Enabled = "Enabled";
        public const string EnableSmartTags = "EnableSmartTags";
        /// <summary>
        /// EnableSmartTags is a prefix of EnableSmartTagsWhileDebugging, another pair that only
        /// exact comparison separates.
        /// </summary>
        public const string EnableSmartTagsWhileDebugging = "EnableSmartTagsWhileDebugging";
        public const string ExecuteWhenSingleRefactoring = "ExecuteWhenSingleRefactoring";
        public const string ExitMethod = "ExitMethod";
        public const string FieldVisibility = "FieldVisibility";
        public const string General = "General";
        public const string GenerateGetter = "GenerateGetter";
        public const string GenerateSetter = "GenerateSetter";
        public const string GetterMethodPrefix = "GetterMethodPrefix";
        public const string GetterMethodVisibility = "GetterMethodVisibility";
        public const string InsertCode = "InsertCode";
        public const string InsertLine = "InsertLine";
        public const string Language = "Language";
        public const string LastRefactoringName = "LastRefactoringName";
        public const string LeaveChanges = "LeaveChanges";
        public const string LimitAvailabilityToSingleChild = "LimitAvailabilityToSingleChild";
        public const string MaxConstantNameLength = "MaxConstantNameLength";
        public const string MaxNameLength = "MaxNameLength";
        public const string MethodPosition = "MethodPosition";
        /// <summary>
        /// MethodPosition and MethodsPosition differ by one letter and are distinct keys, so
        /// picking the wrong one compiles without complaint and yields the other string.
        /// </summary>
        public const string MethodsPosition = "MethodsPosition";
        public const string MethodPrefix = "MethodPrefix";
        public const string MethodVisibility = "MethodVisibility";
        public const string NamePrefix = "NamePrefix";
        public const string NamespaceReferencesSortMode = "NamespaceReferencesSortMode";
        public const string NearReference = "NearReference";
        public const string NestParameterObject = "NestParameterObject";
        public const string NewLineIconOpacity = "NewLineIconOpacity";
        public const string NoReturnValue = "NoReturnValue";
        public const string OnDeclarations = "OnDeclarations";
        /// <summary>
        /// OnDeclarations is a prefix of OnDeclarationsAndReferences, so prefix or StartsWith
        /// matching would treat the two as the same.
        /// </summary>
        public const string OnDeclarationsAndReferences = "OnDeclarationsAndReferences";
        public const string Options = "Options";
        public const string ParameterAlignment = "ParameterAlignment";
        public const string ParameterObjectAccess = "ParameterObjectAccess";
        public const string ParameterObjectType = "ParameterObjectType";
        public const string ParamFrameColor = "ParamFrameColor";
        public const string PasteMarkerColor = "PasteMarkerColor";
        public const string PictureColor = "PictureColor";
        public const string PictureColorForRecommended = "PictureColorForRecommended";
        public const string PictureOpacity = "PictureOpacity";
        public const string PictureOpacityForRecommended = "PictureOpacityForRecommended";
        /// <summary>
        /// The Position entries share a prefix, and PositionRegion is itself a prefix of
        /// PositionRegionName, so they need exact matching.
        /// </summary>
        public const string PositionAbove = "PositionAbove";
        public const string PositionClass = "PositionClass";
        public const string PositionMethod = "PositionMethod";
        public const string PositionPicker = "PositionPicker";
        public const string PositionRegion = "PositionRegion";
        public const string PositionRegionName = "PositionRegionName";
        public const string PromoteTypes = "PromoteTypes";
        public const string PropertyPosition = "PropertyPosition";
        public const string PropertyVisibility = "PropertyVisibility";
        /// <summary>
        /// Prefix, PrefixesCount and PrefixValue sit after PropertyVisibility rather than in strict
        /// alphabetical order; declaration order has no effect on any value.
        /// </summary>
        public const string Prefix = "Prefix";
        public const string PrefixesCount = "PrefixesCount";
        public const string PrefixValue = "PrefixValue";
        public const string RemoveDeclaration = "RemoveDeclaration";
        public const string RemoveLines = "RemoveLines";
        public const string RemoveTypeMethod = "RemoveTypeMethod";
        public const string RemoveSourceProperty = "RemoveSourceProperty";
        public const string ReplaceAutomatic = "ReplaceAutomatic";
        public const string ReplaceGetterMethod = "ReplaceGetterMethod";
        public const string ReplaceMethod = "ReplaceMethod";
        public const string ReplaceOnce = "ReplaceOnce";
        public const string ReplaceSetterMethod = "ReplaceSetterMethod";
        public const string ReplaceWithDialog = "ReplaceWithDialog";
        public const string ReturnFlagName = "ReturnFlagName";
        public const string ReturnIfMoreThanOneOutParam = "ReturnIfMoreThanOneOutParam";
        public const string ReturnIfOneOutParam = "ReturnIfOneOutParam";
        public const string ReturnParam = "ReturnParam";
        public const string SetterMethodPrefix = "SetterMethodPrefix";
        public const string SetterMethodVisibility = "SetterMethodVisibility";
        public const string ShortestNames = "ShortestNames";
        public const string ShowNotification = "ShowNotification";
        public const string SmartPasteIsEnabled = "SmartPasteIsEnabled";
        public const string SmartTag = "SmartTag";
        public const string SmartTagWaitTime = "SmartTagWaitTime";
        public const string SortSystemReferences = "SortSystemReferences";
        public const string StoreSystemReference = "StoreSystemReference";
        public const string Suffix = "Suffix";
        public const string ThrowExceptions = "ThrowExceptions";
        public const string TypeName = "TypeName";
        public const string Types = "Types";
        public const string UnderlineColor = "UnderlineColor";
        public const string UnderlineOpacity = "UnderlineOpacity";
        public const string UseAdvancedChecks = "UseAdvancedChecks";
        public const string UseAnimation = "UseAnimation";
        public const string UseAssertions = "UseAssertions";
        public const string UseCodeHint = "UseCodeHint";
        public const string UseForMethodCall = "UseForMethodCall";
        public const string UseSourceVisibility = "UseSourceVisibility";
        public const string UseSuffix = "UseSuffix";
        public const string VariableScope = "VariableScope";
        public const string VisibilityScope = "VisibilityScope";
        /// <summary>
        /// UseTreeDotsSmartTag, WarningMessage, InsertNewLine and IsStaticMethod follow the
        /// alphabetical run out of order; lookups depend only on the string, not on position.
        /// </summary>
        public const string UseTreeDotsSmartTag = "UseTreeDotsSmartTag";
        public const string WarningMessage = "WarningMessage";
        /// <summary>
        /// InsertNewLine is distinct from InsertLine and InsertCode despite the similar wording,
        /// and each is its own string.
        /// </summary>
        public const string InsertNewLine = "InsertNewLine";
        public const string IsStaticMethod = "IsStaticMethod";

        /// <summary>
        /// Flags and Colors are set apart by a blank line but are ordinary constants like the rest,
        /// with values equal to their names.
        /// </summary>
        public const string Flags = "Flags";
        public const string Colors = "Colors";
    }
}
