/*
 * Holds the display text for refactorings and related UI in nested sealed classes of UI, one class
 * per feature. Each class exposes public static string fields such as Name, Description and
 * ActionHintText. Many fields pass a numeric key and the English text to
 * DevExpress.ZenmeRix.Localization.Loc.GetString; the rest are plain literals that never go
 * through it. Field initializers run once, when their nested class is initialized, so GetString is
 * called then and not on every read. Several keys are shared by more than one field, and a few
 * strings contain String.Format placeholders that need matching arguments.
 */
namespace DevExpress.Refactor.Core {
    using System;

    /// <summary>
    /// Acts only as a container: besides its private constructor it declares nothing but nested
    /// classes, so every string is reached as UI.Feature.Field, for example UI.Rename.Name.
    /// </summary>
    public sealed class UI {

        /// <summary>
        /// The private constructor means no UI instance can be created from outside; all content is
        /// static, so an instance would carry nothing.
        /// </summary>
        private UI() {
        }

        /// <summary>
        /// Description passes key 1 and Name key 2. The braces quoted inside Description are
        /// literal characters. If this text were ever given to String.Format as its format, the
        /// lone "{" and "}" would make it throw FormatException.
        /// </summary>
        public sealed class AddBlockDelimiters {

            /// <summary>
            /// As in most classes below, the private constructor keeps the holder from being
            /// instantiated, so its fields can only be read statically.
            /// </summary>
            private AddBlockDelimiters() {
            }

            /// <summary>
            /// This value is computed once, during type initialization of AddBlockDelimiters.
            /// Because the field is writable and static, any later assignment replaces it for every
            /// reader. An exception thrown by GetString here would surface as a
            /// TypeInitializationException on first access to the class.
            /// </summary>
            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(1, "Embeds this statement inside block delimiters (e.g., \"{\" & \"}\" in C#).");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(2, "Add Block Delimiters");
        }

        /// <summary>
        /// Uses keys 5 and 6, while keys 3 and 4 belong to ConditionalsToSwitchStatement further
        /// down. Key numbers do not follow class order, so check the whole file for a number before
        /// reusing it.
        /// </summary>
        public sealed class AddContract {

            private AddContract() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(5, "Adds a contract for the current caret position.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(6, "Add Contract");
        }

        /// <summary>
        /// This class and the next three take consecutive key pairs from 731 to 738, with
        /// Description on the odd key and Name on the even one. A new entry in this group needs
        /// keys outside that run.
        /// </summary>
        public sealed class ExitMethodContract {

            private ExitMethodContract() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(731, "Generates exit for the active member.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(732, "Exit Method");
        }

        /// <summary>
        /// Keys 733 and 734 continue the 731 to 738 run started by ExitMethodContract.
        /// </summary>
        public sealed class UseParameterAssertionsContract {

            private UseParameterAssertionsContract() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(733, "Generates assertions for the active member.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(734, "Use Assertions");
        }

        /// <summary>
        /// Keys 735 and 736 continue the same run.
        /// </summary>
        public sealed class ThrowExceptionsContract {

            private ThrowExceptionsContract() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(735, "Generates throw exceptions for the active member.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(736, "Throw Exceptions");
        }
        
        /// <summary>
        /// Keys 737 and 738 close the run; the word "out" in Description refers to C# out
        /// parameters, not to a string key.
        /// </summary>
        public sealed class AddContractOutParameters {

            private AddContractOutParameters() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(737, "Generates initialization for the out parameters.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(738, "Out Parameters");
        }

        /// <summary>
        /// Name and ActionHintText both pass key 701 with the same default, so they start out
        /// identical. The other fields use the distinct keys 700 and 702 to 705.
        /// </summary>
        public sealed class AddParameter {

            private AddParameter() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(700, "Adds a new parameter to a method declaration and updates all calls accordingly.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(701, "Add Parameter");

            /// <summary>
            /// Shares key 701 and its default with Name. Editing the default here but not on Name
            /// would leave one key called with two different default arguments.
            /// </summary>
            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(701, "Add Parameter");

            /// <summary>
            /// Contains a single \n. Where newlines are honoured it shows as two lines: "Add
            /// Parameter" above "Cancelled".
            /// </summary>
            public static string CancelText = DevExpress.ZenmeRix.Localization.Loc.GetString(702, "Add Parameter\nCancelled");

            /// <summary>
            /// Key 703 is a label for the undo step, distinct from Name's key 701, so undo text can
            /// change without touching the menu name.
            /// </summary>
            public static string UndoDescription = DevExpress.ZenmeRix.Localization.Loc.GetString(703, "Start Add Parameter");

            /// <summary>
            /// The step number is written into the text itself. Reordering the two steps in the
            /// caller would also mean editing Step1Message and Step2Message.
            /// </summary>
            public static string Step1Message = DevExpress.ZenmeRix.Localization.Loc.GetString(704, "Step 1 -- specify the object type");

            public static string Step2Message = DevExpress.ZenmeRix.Localization.Loc.GetString(705, "Step 2 -- specify the parameter name");
        }

        /// <summary>
        /// Both fields are plain literals with no key, so neither goes through Loc.GetString.
        /// </summary>
        public sealed class AddToInterface {

            private AddToInterface() {
            }

            public static string Description = "Adds this member declaration to the specified interface.";

            public static string Name = "Add to Interface";
        }

        /// <summary>
        /// All three fields are literals. Name and ActionHintText hold the same text but are
        /// separate fields, so editing one leaves the other unchanged.
        /// </summary>
        public sealed class BooleanToEnum {

            private BooleanToEnum() {
            }

            public static string Description = "Converts a boolean type to an enumeration, updating client code if necessary.";

            public static string Name = "Boolean to Enum";

            public static string ActionHintText = "Boolean to Enum";
        }

        /// <summary>
        /// Uses keys 352 to 354 in the order Description, Name, ActionHintText. The hint has its
        /// own key and a shortened text, unlike classes whose hint reuses the Name key.
        /// </summary>
        public sealed class BreakApartConditional {

            private BreakApartConditional() {
            }

            /// <summary>
            /// The example "if (e1 &amp;&amp; e2)" becomes "if (e1) if (e2)" shows the
            /// refactoring's effect. The escaped quotes are part of the text; the ampersands are
            /// ordinary characters.
            /// </summary>
            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(352, "Converts a conditional with a binary expression performing a logical AND operation into nested conditionals. For example, in C#, \"if (e1 && e2)\" becomes \"if (e1) if (e2)\".");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(353, "Break Apart Conditional");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(354, "Break Conditional");
        }
        
        /// <summary>
        /// This class and BreakApartAttributes use the same literal-only layout: Description, Name
        /// and a shorter ActionHintText, for example "Break Apart Arguments" shortened to "Break
        /// Arguments".
        /// </summary>
        public sealed class BreakApartArguments {

            private BreakApartArguments() {
            }

            public static string Description = "Places each argument on a separate line.";

            public static string Name = "Break Apart Arguments";

            public static string ActionHintText = "Break Arguments";
        }

        /// <summary>
        /// Same layout as BreakApartArguments; its hint "Break Attributes" is the Name with "Apart"
        /// dropped.
        /// </summary>
        public sealed class BreakApartAttributes {

            private BreakApartAttributes() {
            }

            public static string Description = "Places each attribute on a separate line.";

            public static string Name = "Break Apart Attributes";

            public static string ActionHintText = "Break Attributes";
        }

        /// <summary>
        /// Holds a singular form, NameSingle, and a plural form, NameMulti. Name repeats the plural
        /// text in a separate field. Choosing between the forms by count is left to the code that
        /// reads them.
        /// </summary>
        public sealed class CollapseAccessors {

            private CollapseAccessors() {
            }

            public static string Description = "Collapses simple getter or setter code onto a single line.";

            public static string Name = "Collapse Accessors";

            /// <summary>
            /// Singular wording: "Collapse Accessor" versus NameMulti's "Collapse Accessors".
            /// </summary>
            public static string NameSingle = "Collapse Accessor";

            public static string NameMulti = "Collapse Accessors";
        }

        /// <summary>
        /// Literal-only pair; CollapseSetter next to it mirrors it, with "setter" in place of
        /// "getter".
        /// </summary>
        public sealed class CollapseGetter {

            private CollapseGetter() {
            }

            public static string Description = "Collapses simple getter code onto a single line.";

            public static string Name = "Collapse Getter";
        }

        /// <summary>
        /// Literal-only pair matching CollapseGetter.
        /// </summary>
        public sealed class CollapseSetter {

            private CollapseSetter() {
            }

            public static string Description = "Collapses simple setter code onto a single line.";

            public static string Name = "Collapse Setter";
        }

        /// <summary>
        /// Literal-only Description and Name with no key, so these texts are used exactly as
        /// written.
        /// </summary>
        public sealed class CombineLikeStatements {

            private CombineLikeStatements() {
            }

            public static string Description = "Combines like statements into a single statement.";

            public static string Name = "Combine Like Statements";
        }

        /// <summary>
        /// Name and ActionHintText share key 301 and its default text.
        /// </summary>
        public sealed class CombineConditionals {

            private CombineConditionals() {
            }

            /// <summary>
            /// The default contains a typographic apostrophe (’) in "OR’d", so the source file must
            /// be saved in an encoding that preserves it, or the text will change.
            /// </summary>
            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(300, "Combines two or more neighboring conditionals with identical bodies into a single conditional statement where each conditional expression is logically OR’d.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(301, "Combine Conditionals");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(301, "Combine Conditionals");
        }

        /// <summary>
        /// The example converts "a = a + b;" to "a += b;". ExpandAssignment further down describes
        /// the reverse transformation, with its example written the other way round.
        /// </summary>
        public sealed class CompressAssignment {

            private CompressAssignment() {
            }

            public static string Description = "Compresses this assignment to a short form assignment. For example, converts \"a = a + b;\" (in C#) to \"a += b;\".";

            public static string Name = "Compress Assignment";
        }

        /// <summary>
        /// Keys 307, 308 and 309 are all distinct. ActionHintText "Compress to Ternary" is a
        /// shortened Name, not a reuse of the Name key.
        /// </summary>
        public sealed class CompressToTernaryExpression {

            private CompressToTernaryExpression() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(307, "Compresses active if statement to ternary conditional expression.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(308, "Compress to Ternary Expression");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(309, "Compress to Ternary");
        }

        /// <summary>
        /// Literal-only. ExpandNullCoalescingOperation holds the reverse operation's strings, laid
        /// out the same way, with hint "Expand Operation" matching this "Compress to Operation".
        /// </summary>
        public sealed class CompressToNullCoalescingOperation {

            private CompressToNullCoalescingOperation() {
            }

            public static string Description = "Converts a ternary expression to an equivalent null coalescing operation.";

            public static string Name = "Compress to Null Coalescing Operation";

            public static string ActionHintText = "Compress to Operation";
        }

        /// <summary>
        /// Literal-only pair; nothing here is keyed for localization.
        /// </summary>
        public sealed class ConcatenateStrings {

            private ConcatenateStrings() {
            }

            public static string Description = "Combines two or more concatenated string literals into a single string.";

            public static string Name = "Concatenate Strings";
        }

        /// <summary>
        /// Uses key 3 for Description and key 4 for both Name and ActionHintText. The reverse
        /// operation's strings sit in SwitchStatementToConditionals under keys 124 and 125.
        /// </summary>
        public sealed class ConditionalsToSwitchStatement {

            private ConditionalsToSwitchStatement() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(3, "Converts the nested if-else conditionals into a switch (C#) or Select (VB) statement.");

            /// <summary>
            /// Shares key 4 and the "Conditional to Case" default with ActionHintText below, so
            /// both start out equal.
            /// </summary>
            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(4, "Conditional to Case");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(4, "Conditional to Case");
        }

        /// <summary>
        /// A single long literal Description, with no key, so it is never passed to Loc.GetString.
        /// </summary>
        public sealed class ConsolidateConditionalBlocks {

            private ConsolidateConditionalBlocks() {
            }

            public static string Description = "Consolidates a conditional statement containing two for-loops inside each of its if and else blocks into a single for-loop containing the conditional, with the previous contents of the for-loops now moved into the if and else blocks of the conditional.";

            public static string Name = "Consolidate Conditional Blocks";
        }

        /// <summary>
        /// Description passes key 302; Name and ActionHintText share key 303.
        /// </summary>
        public sealed class ConsolidateConditionals {

            private ConsolidateConditionals() {
            }

            /// <summary>
            /// The text refers by name to Split Conditional, whose strings are in SplitConditionals
            /// under key 351. Renaming that refactoring's display name would leave this sentence
            /// naming the old one.
            /// </summary>
            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(302, "Combines nested conditionals to into a binary expression performing a logical AND operation. For example, \"if (e1) if (e2)\" becomes \"if (e1 && e2)\". This refactoring is the opposite of Split Conditional.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(303, "Consolidate Conditionals");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(303, "Consolidate Conditionals");
        }

        /// <summary>
        /// Literal-only. SplitUsingStatement further down holds the strings for splitting a using
        /// statement apart again.
        /// </summary>
        public sealed class ConsolidateUsingStatements {

            private ConsolidateUsingStatements() {
            }

            public static string Description = "Consolidates using statements into a single statement.";

            public static string Name = "Consolidate Using Statements";
        }

        /// <summary>
        /// Name and ActionHintText are the same literal in two fields. The escaped quotes in
        /// Description surround the VB form "expression Is Nothing".
        /// </summary>
        public sealed class ConvertIsNothingCall {

            private ConvertIsNothingCall() {
            }

            public static string Description = "Converts an IsNothing(expression) call to an appropriate \"expression Is Nothing\" check.";

            public static string Name = "Convert to Is Nothing";

            public static string ActionHintText = "Convert to Is Nothing";
        }

        /// <summary>
        /// Uses keys 326 to 328. The display name reads "Expand Lambda Expression" rather than
        /// echoing the class name, so searching by the visible text will not find this class.
        /// </summary>
        public sealed class ConvertToAnonymousMethod {

            private ConvertToAnonymousMethod() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(326, "Converts a lambda expression to an equivalent anonymous method.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(327, "Expand Lambda Expression");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(328, "Expand Lambda");
        }

        /// <summary>
        /// Description, Name and ActionHintText are literals. Description uses typographic quotes
        /// around "int" and "Integer", so the file encoding must preserve them.
        /// </summary>
        public sealed class ConvertToBuiltInType {

            private ConvertToBuiltInType() {
            }

            /// <summary>
            /// The text names "Convert to System Type", the Name of ConvertToSystemType. Renaming
            /// that entry would leave this sentence out of step.
            /// </summary>
            public static string Description = "Converts a system type (e.g., System.Int32) to its matching built-in type for the active language (e.g., “int” in C# or “Integer” in VB). This refactoring is the opposite of Convert to System Type.";

            public static string Name = "Convert to Built-in Type";

            /// <summary>
            /// The same "Convert Type" text is ConvertToSystemType's hint, so the hint alone does
            /// not say which direction the conversion runs.
            /// </summary>
            public static string ActionHintText = "Convert Type";
        }
        
        /// <summary>
        /// Literal-only pair with no key.
        /// </summary>
        public sealed class ConvertToParallel {

            private ConvertToParallel() {
            }

            public static string Description = "Converts the code to run in parallel.";

            public static string Name = "Convert to Parallel";
        }

        /// <summary>
        /// Description passes key 321; Name and ActionHintText share key 322. The display name
        /// "Decompose Initializer" differs from the class name.
        /// </summary>
        public sealed class ConvertToCreateSet {

            private ConvertToCreateSet() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(321, "Converts an object initializer to a default constructor call followed by object initialization.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(322, "Decompose Initializer");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(322, "Decompose Initializer");
        }

        /// <summary>
        /// Description passes key 706; Name and ActionHintText share key 707.
        /// </summary>
        public sealed class ConvertToImplicitLineContinuation {

            private ConvertToImplicitLineContinuation() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(706, "Removes redundant line continuation characters from this file.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(707, "Use Implicit Line Continuation");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(707, "Use Implicit Line Continuation");
        }

        /// <summary>
        /// Description passes key 317; Name and ActionHintText share key 318. ConvertToCreateSet,
        /// under keys 321 and 322, describes the reverse conversion.
        /// </summary>
        public sealed class ConvertToInitializer {

            private ConvertToInitializer() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(317, "Converts a default constructor call immediately followed by object initialization into an object initializer.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(318, "Convert to Initializer");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(318, "Convert to Initializer");
        }

        /// <summary>
        /// Literal-only. Description names Max and Min as the two possible results of the
        /// conversion.
        /// </summary>
        public sealed class ConvertToMathOperation {

            private ConvertToMathOperation() {
            }

            public static string Description = "Converts a construction with condition operator to Math Operation (Max or Min).";

            public static string Name = "Convert to Math Operation";
        }

        /// <summary>
        /// Literals with typographic quotes around "bool" and "Boolean"; Description names Convert
        /// to Built-in Type, the Name of ConvertToBuiltInType, as its opposite.
        /// </summary>
        public sealed class ConvertToSystemType {

            private ConvertToSystemType() {
            }

            public static string Description = "Converts a built-in type (e.g., “bool” in C# or “Boolean” in VB) to its matching system type (e.g., System.Boolean). This refactoring is the opposite of Convert to Built-in Type.";

            public static string Name = "Convert to System Type";

            /// <summary>
            /// Identical to ConvertToBuiltInType.ActionHintText. The two are separate fields, so
            /// changing one leaves the other as it was.
            /// </summary>
            public static string ActionHintText = "Convert Type";
        }
        /// <summary>
        /// Uses keys 304, 305 and 306. The display name "Compress to Lambda Expression" pairs with
        /// "Expand Lambda Expression" in ConvertToAnonymousMethod.
        /// </summary>
        public sealed class ConvertToLambdaExpression {

            private ConvertToLambdaExpression() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(304, "Converts an anonymous method to an equivalent lambda expression.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(305, "Compress to Lambda Expression");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(306, "Compress to Lambda");
        }

        /// <summary>
        /// Uses keys 310 and 311. ActionHintText passes key 312, which
        /// CreateAutoImplementedPropertyConvertAll also uses.
        /// </summary>
        public sealed class CreateAutoImplementedProperty {

            private CreateAutoImplementedProperty() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(310, "Removes the backing store and converts this property to an Auto-implemented Property.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(311, "Convert to Auto-implemented Property");

            /// <summary>
            /// Key 312 with "Convert to Property" also initializes
            /// CreateAutoImplementedPropertyConvertAll.ActionHintText, so both hints start out the
            /// same.
            /// </summary>
            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(312, "Convert to Property");
        }

        /// <summary>
        /// Description and Name use their own keys, 313 and 314. The hint reuses key 312 from
        /// CreateAutoImplementedProperty, so the "convert all" variant shows the same short hint.
        /// </summary>
        public sealed class CreateAutoImplementedPropertyConvertAll {

            private CreateAutoImplementedPropertyConvertAll() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(313, "Converts all properties in the active type to auto-implemented properties, removing the associated backing store fields.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(314, "Convert to Auto-implemented Property (convert all)");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(312, "Convert to Property");
        }

        /// <summary>
        /// Description passes key 319; Name and ActionHintText share key 320.
        /// </summary>
        public sealed class CreateBackingStore {

            private CreateBackingStore() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(319, "Converts an auto-implemented property to a conventional property with a backing store.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(320, "Create Backing Store");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(320, "Create Backing Store");
        }

        /// <summary>
        /// Name is a plain literal while the other fields are keyed. DeclareMethodName and
        /// DeclareMethodDescription repeat keys 475 and 476 and their defaults from DeclareMethod.
        /// </summary>
        public sealed class CreateMethodStub {

            private CreateMethodStub() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(7, "Generates a Method for the selected method call with appropriate parameters.");

            /// <summary>
            /// A literal, so unlike Description (key 7) this name is never passed to Loc.GetString.
            /// </summary>
            public static string Name = "Create Method Stub";

            public static string TargetingTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(9, "Create Method Stub -- Targeting");

            /// <summary>
            /// The &lt;b&gt; tags are part of the string itself. A consumer that shows the text
            /// without interpreting markup displays the tags literally.
            /// </summary>
            public static string DeclareAtTarget = DevExpress.ZenmeRix.Localization.Loc.GetString(10, "<b>Declare Method</b> at target location.");

            public static string SmartPasteHint = "Create Method Stub Intelligent Paste";

            /// <summary>
            /// Same key and default as DeclareMethod.Name; two fields are initialized from one key,
            /// so editing the default in only one place splits them.
            /// </summary>
            public static string DeclareMethodName = DevExpress.ZenmeRix.Localization.Loc.GetString(475, "Declare Method");

            /// <summary>
            /// Same key 476 and default as DeclareMethod.Description.
            /// </summary>
            public static string DeclareMethodDescription = DevExpress.ZenmeRix.Localization.Loc.GetString(476, "Generates a method for the selected method reference with appropriate parameters.");
        }

        /// <summary>
        /// Literal-only. SplitMultivariableDeclaration holds the strings for the reverse split.
        /// </summary>
        public sealed class CreateMultivariableDeclaration {

            private CreateMultivariableDeclaration() {
            }

            public static string Description = "Converts the declarations into a single-line, multi-variable declaration.";

            public static string Name = "Create Multi-variable Declaration";

            public static string ActionHintText = "Create declaration";
        }

        /// <summary>
        /// Uses keys 11 to 15 in field order. ArrayNeedsInitialization is a lowercase literal
        /// without a key.
        /// </summary>
        public sealed class CreateOverload {

            private CreateOverload() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(11, "Creates an overloaded method similar to this one, with fewer parameters.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(12, "Create Overload");

            public static string TargetingTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(13, "Create Overload -- Targeting");

            /// <summary>
            /// Contains &lt;b&gt; markup like the other "at target location" texts, which a
            /// plain-text consumer would display as written.
            /// </summary>
            public static string CreateNewOverloadAtTarget = DevExpress.ZenmeRix.Localization.Loc.GetString(14, "<b>Create a new overload</b> at the target location.");

            /// <summary>
            /// The &lt;b&gt; markup covers "Include/exclude", so one message serves both toggle
            /// directions.
            /// </summary>
            public static string ToggleSelectedParameter = DevExpress.ZenmeRix.Localization.Loc.GetString(15, "<b>Include/exclude</b> the selected parameter.");

            /// <summary>
            /// Starts in lowercase and has no closing period, so it reads as a phrase to embed in
            /// other text.
            /// </summary>
            public static string ArrayNeedsInitialization = "the array should be initialized";
        }

        /// <summary>
        /// Uses keys 16 to 19; TargetingTitle and DeclareAtTarget follow the same pattern as
        /// CreateMethodStub and CreateOverload.
        /// </summary>
        public sealed class CreateSetterMethod {

            private CreateSetterMethod() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(16, "Generates an internal set method for this field.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(17, "Create Setter Method");

            public static string TargetingTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(18, "Create Setter Method -- Targeting");

            public static string DeclareAtTarget = DevExpress.ZenmeRix.Localization.Loc.GetString(19, "<b>Declare Setter Method</b> at target location.");
        }

        /// <summary>
        /// Uses keys 20 and 21; the With statement named here is a VB construct.
        /// </summary>
        public sealed class CreateWithStatement {

            private CreateWithStatement() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(20, "Creates a With statement for the selected object.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(21, "Create With Statement");
        }

        /// <summary>
        /// Uses keys 473 to 476. Keys 475 and 476 are also passed by CreateMethodStub, so two
        /// classes read the same two keys.
        /// </summary>
        public sealed class DeclareMethod {

            private DeclareMethod() {
            }
            
            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(475, "Declare Method");

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(476, "Generates a method for the selected method reference with appropriate parameters.");

            /// <summary>
            /// EventHandlerName and EventHandlerDescription use keys 473 and 474, just below Name's
            /// 475 and Description's 476.
            /// </summary>
            public static string EventHandlerName = DevExpress.ZenmeRix.Localization.Loc.GetString(473, "Declare Event Handler");
            
            public static string EventHandlerDescription = DevExpress.ZenmeRix.Localization.Loc.GetString(474, "Generates an event handler for the selected method reference with appropriate parameters.");
            
            /// <summary>
            /// A literal without a key, unlike the four keyed fields above it.
            /// </summary>
            public static string IntelligentPasteHint = "Declare Method Intelligent Paste";
        }

        /// <summary>
        /// Description passes key 315; Name and ActionHintText share key 316.
        /// </summary>
        public sealed class DecomposeParameter {

            private DecomposeParameter() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(315, "Replaces a single parameter with one or more new parameters, each standing in for a property access on the original parameter.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(316, "Decompose Parameter");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(316, "Decompose Parameter");
        }

        /// <summary>
        /// Uses keys 22 to 25. EncapsulateFieldReadOnly reuses keys 24 and 25 for its targeting
        /// strings.
        /// </summary>
        public sealed class EncapsulateField {

            private EncapsulateField() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(22, "Encapsulates a field into a read-write property and replaces all occurrences of this field throughout the class with the newly declared property.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(23, "Encapsulate Field");

            public static string TargetingTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(24, "Encapsulate Field -- Targeting");

            public static string DeclareAtTarget = DevExpress.ZenmeRix.Localization.Loc.GetString(25, "<b>Declare Property</b> at target location.");
        }

        /// <summary>
        /// Description and Name have their own keys, 708 and 709. TargetingTitle and
        /// DeclareAtTarget reuse keys 24 and 25 from EncapsulateField.
        /// </summary>
        public sealed class EncapsulateFieldReadOnly {

            private EncapsulateFieldReadOnly() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(708, "Encapsulates a field into a read-only property and replaces all occurrences of this field throughout the class with the newly declared property.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(709, "Encapsulate Field (read-only)");

            /// <summary>
            /// Shares key 24 with EncapsulateField, so this title reads "Encapsulate Field --
            /// Targeting" with no mention of read-only.
            /// </summary>
            public static string TargetingTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(24, "Encapsulate Field -- Targeting");
            
            public static string DeclareAtTarget = DevExpress.ZenmeRix.Localization.Loc.GetString(25, "<b>Declare Property</b> at target location.");
        }

        /// <summary>
        /// Literal-only pair; Description speaks of "all callers", so the text assumes a common
        /// downcast type exists.
        /// </summary>
        public sealed class EncapsulateDowncast {
            
            private EncapsulateDowncast() {
            }
            
            public static string Description = "Changes the return type of a method to the type that all callers downcast to, removing typecasting at calling sites.";
            
            public static string Name = "Encapsulate Downcast";
        }
        

        /// <summary>
        /// Literal-only. "BeginXxxx" and "EndXxxx" are placeholders written into the text, not
        /// format items, so String.Format leaves them alone.
        /// </summary>
        public sealed class ExecuteAsynchronouslyFromAsync {

            private ExecuteAsynchronouslyFromAsync() {
            }

            public static string Description = "Passes the appropriate BeginXxxx and EndXxxx methods (corresponding to this statement) to the FromAsync method of Task.Factory, launching an asynchronous operation and returning a handle to the associated Task.";

            public static string Name = "Execute Statement Asynchronously (FromAsync)";
        }

        /// <summary>
        /// Literal-only; its Name differs from ExecuteAsynchronouslyFromAsync only in the
        /// parenthesised suffix, "(StartNew)" versus "(FromAsync)".
        /// </summary>
        public sealed class ExecuteAsynchronouslyStartNew {

            private ExecuteAsynchronouslyStartNew() {
            }

            public static string Description = "Passes this statement to the StartNew method of Task.Factory, launching an asynchronous operation and returning a handle to the associated Task.";

            public static string Name = "Execute Statement Asynchronously (StartNew)";
        }

        /// <summary>
        /// Literal-only. The long Description sets out the preconditions users must meet: no shared
        /// variables, no common locks and no UI-thread access among the selected statements.
        /// </summary>
        public sealed class ExecuteStatementsInParallel {

            private ExecuteStatementsInParallel() {
            }

            public static string Description = "Executes the selected independent statements in parallel. The selected statements should not have any dependencies among them. For example, they should not access the same variables at the same time, nor should they attempt to lock several resources in common, nor should they attempt to access anything in the user interface thread such as properties or methods of controls on a form.";

            public static string Name = "Execute Statements in Parallel";
        }

        /// <summary>
        /// Literal-only; Description names Parallel.Invoke, the call the parallel variant above
        /// produces.
        /// </summary>
        public sealed class ExecuteStatementsInSerial {

            private ExecuteStatementsInSerial() {
            }

            public static string Description = "Moves the child statements out from a Parallel.Invoke call and executes them serial.";

            public static string Name = "Execute Statements in Serial";
        }

        /// <summary>
        /// Mirrors CollapseAccessors: singular NameSingle, plural NameMulti, and a Name equal to
        /// the plural text.
        /// </summary>
        public sealed class ExpandAccessors {

            private ExpandAccessors() {
            }

            public static string Description = "Expands single-line getter or setter code onto multiple lines.";

            public static string Name = "Expand Accessors";

            public static string NameSingle = "Expand Accessor";

            public static string NameMulti = "Expand Accessors";
        }

        /// <summary>
        /// The example converts "a += b;" to "a = a + b;", the reverse of CompressAssignment's
        /// example.
        /// </summary>
        public sealed class ExpandAssignment {

            private ExpandAssignment() {
            }

            public static string Description = "Expands this short form assignment to a full assignment.  For example, converts \"a += b;\" (in C#) to \"a = a + b;\".";

            public static string Name = "Expand Assignment";
        }

        /// <summary>
        /// Literal-only pair; ExpandSetter below mirrors it for setters.
        /// </summary>
        public sealed class ExpandGetter {

            private ExpandGetter() {
            }

            public static string Description = "Expands single-line getter code onto multiple lines.";

            public static string Name = "Expand Getter";
        }

        /// <summary>
        /// Literal-only. Description and hint mirror CompressToNullCoalescingOperation, with
        /// "Expand Operation" against "Compress to Operation".
        /// </summary>
        public sealed class ExpandNullCoalescingOperation {

            private ExpandNullCoalescingOperation() {
            }

            public static string Description = "Converts a null coalescing operation to an equivalent ternary expression.";

            public static string Name = "Expand Null Coalescing Operation";

            public static string ActionHintText = "Expand Operation";
        }

        /// <summary>
        /// Literal-only pair matching ExpandGetter.
        /// </summary>
        public sealed class ExpandSetter {

            private ExpandSetter() {
            }

            public static string Description = "Expands single-line setter code onto multiple lines.";

            public static string Name = "Expand Setter";
        }

        /// <summary>
        /// Uses keys 323 to 325, all distinct. It is the counterpart of CompressToTernaryExpression
        /// under keys 307 to 309.
        /// </summary>
        public sealed class ExpandTernaryExpression {

            private ExpandTernaryExpression() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(323, "Expands active ternary expression to the if statement.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(324, "Expand Ternary Expression");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(325, "Expand Ternary");
        }

        /// <summary>
        /// All three fields are literals, including TargetingTitle, which ExtractMethod reads
        /// through key 28 instead.
        /// </summary>
        public sealed class ExtractFunction {

            private ExtractFunction() {
            }

            public static string Description = "Creates a new function within the enclosing namespace (or outside) from the selected code block. The selection is replaced with appropriate calling code to invoke the newly-declared function.";

            public static string Name = "Extract Function";

            public static string TargetingTitle = "Extract Function -- Targeting";
        }

        /// <summary>
        /// Uses keys 710 and 711 for Description and Name.
        /// </summary>
        public sealed class ExtractInterface {

            private ExtractInterface() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(710, "Generates a new interface from the public members of this class.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(711, "Extract Interface");
        }

        /// <summary>
        /// Keys 26 to 31 cover the main texts. Parameter, Count, Input, Output and ReferenceValue
        /// take keys 183 to 187, and ReturnValue takes key 193.
        /// </summary>
        public sealed class ExtractMethod {

            private ExtractMethod() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(26, "Creates a new method from the selected code block. The selection is replaced with appropriate calling code to invoke the newly-declared method.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(27, "Extract Method");

            public static string TargetingTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(28, "Extract Method -- Targeting");

            public static string DeclareAtTarget = DevExpress.ZenmeRix.Localization.Loc.GetString(29, "<b>Declare new method</b> at target location.");

            /// <summary>
            /// SmartPasteHint and SmartPasteEntry have distinct keys, 30 and 31, so the paste hint
            /// and the paste entry can be worded differently.
            /// </summary>
            public static string SmartPasteHint = DevExpress.ZenmeRix.Localization.Loc.GetString(30, "Extract Method Intelligent Paste");

            public static string SmartPasteEntry = DevExpress.ZenmeRix.Localization.Loc.GetString(31, "Extract Method Refactoring");

            /// <summary>
            /// Parameter, Count, Input, Output, ReferenceValue and ReturnValue are single-word or
            /// short labels with no placeholders, so they need no format arguments.
            /// </summary>
            public static string Parameter = DevExpress.ZenmeRix.Localization.Loc.GetString(183, "Parameter");

            public static string Count = DevExpress.ZenmeRix.Localization.Loc.GetString(184, "Count");

            public static string Input = DevExpress.ZenmeRix.Localization.Loc.GetString(185, "Input");

            public static string Output = DevExpress.ZenmeRix.Localization.Loc.GetString(186, "Output");

            public static string ReferenceValue = DevExpress.ZenmeRix.Localization.Loc.GetString(187, "Reference Value");

            public static string ReturnValue = DevExpress.ZenmeRix.Localization.Loc.GetString(193, "Return Value");
        }

        /// <summary>
        /// Uses keys 329 to 335. SubMenuItem and NameTo carry String.Format placeholders, and
        /// SubMenuItemForStatic is a plain "{0}" with no key.
        /// </summary>
        public sealed class ExtractMethodToType {

            private ExtractMethodToType() {
            }

            public static string TargetingTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(331, "Extract Method to Type -- Targeting");

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(332, "Creates a new method from the selected code block and moves it to the specified type, updating the selected code block appropriately. The selection is replaced with suitable calling code to invoke the newly-declared method through an instance of the target type.");

            /// <summary>
            /// The same text as Description, with the last sentence changed for a static target;
            /// the two share no key.
            /// </summary>
            public static string DescriptionForStatic = DevExpress.ZenmeRix.Localization.Loc.GetString(333, "Creates a new method from the selected code block and moves it to the specified type, updating the selected code block appropriately. The selection is replaced with suitable calling code to invoke the newly-declared static method in the target type.");

            public static string DisplayName = DevExpress.ZenmeRix.Localization.Loc.GetString(330, "Extract Method to Type");

            /// <summary>
            /// Name "Extract Method to" ends without an object, while DisplayName (key 330) is the
            /// full "Extract Method to Type".
            /// </summary>
            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(329, "Extract Method to");

            /// <summary>
            /// Expects two format arguments. For example, formatting with "Parser" and "parser"
            /// gives "Parser called through parser"; passing only one argument makes String.Format
            /// throw FormatException.
            /// </summary>
            public static string SubMenuItem = DevExpress.ZenmeRix.Localization.Loc.GetString(334, "{0} called through {1}");

            /// <summary>
            /// A bare "{0}" literal, so formatting with "Parser" yields just "Parser". It has no
            /// key, so localization cannot change it.
            /// </summary>
            public static string SubMenuItemForStatic = "{0}";

            /// <summary>
            /// One placeholder: formatting with "Parser" gives "Extract Method to Parser".
            /// </summary>
            public static string NameTo = DevExpress.ZenmeRix.Localization.Loc.GetString(335, "Extract Method to {0}");
        }

        /// <summary>
        /// Uses keys 32 to 35, following the same targeting pattern as ExtractMethod.
        /// </summary>
        public sealed class ExtractProperty {

            private ExtractProperty() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(32, "Creates a new property from the selected code block. The selection is replaced with appropriate code to reference the newly-declared property.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(33, "Extract Property");

            public static string TargetingTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(34, "Extract Property -- Targeting");

            public static string DeclareAtTarget = DevExpress.ZenmeRix.Localization.Loc.GetString(35, "<b>Declare new property</b> at target location.");
        }

        /// <summary>
        /// Literal-only; Name is declared before Description here, and field order has no effect on
        /// the values.
        /// </summary>
        public sealed class ExtractScript {
            
            private ExtractScript() {
            }
            
            public static string Name = "Extract Script";

            public static string Description = "Extracts JavaScript code to an external file.";
        }

        /// <summary>
        /// Uses keys 712 and 713. ActionHintText passes key 714, which
        /// ExtractStringToResourceReplaceAll also uses.
        /// </summary>
        public sealed class ExtractStringToResource {

            private ExtractStringToResource() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(712, "Extracts this string to a resource file.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(713, "Extract String to Resource");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(714, "Extract String");
        }

        /// <summary>
        /// Description and Name have their own keys, 715 and 716. The hint reuses key 714, so both
        /// variants show "Extract String".
        /// </summary>
        public sealed class ExtractStringToResourceReplaceAll {

            private ExtractStringToResourceReplaceAll() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(715, "Extracts all matching strings in the file to a resource file.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(716, "Extract String to Resource (replace all)");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(714, "Extract String");
        }

        /// <summary>
        /// Uses keys 720 to 722, all distinct.
        /// </summary>
        public sealed class ExtactXMLLiteralsToResource {

            private ExtactXMLLiteralsToResource() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(720, "Extracts this XML literal to a resource file.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(721, "Extract XML Literal to Resource");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(722, "Extract XML Literal");
        }

        /// <summary>
        /// Uses keys 36 and 37. Description names three other refactorings: the Names of
        /// ReplaceNestedConditional (key 97), RemoveRedundantElse (key 82) and ReverseConditional
        /// (key 109). Renaming any of them would leave this text out of step.
        /// </summary>
        public sealed class FlattenConditional {

            private FlattenConditional() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(36, "Unindents the If or Else statement for this conditional. This will apply one of the following refactorings: Replace Nested Conditional with Guard Clause, Remove Redundant Else, or Reverse Conditional followed by Remove Redundant Else.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(37, "Flatten Conditional");
        }

        public sealed class ForEachToFor {

            private ForEachToFor() {
            }

            /// <summary>
            /// Contains \r\n, so the caution starts on its own line where line breaks are shown.
            /// </summary>
            public static string Description = "Converts a foreach loop into a for loop.\r\nCaution -- In rare cases this refactoring may change a program's external behavior if the IEnumerator implementation includes important side effects, or if any of the IEnumerator members behave in a non-standard manner.";

            public static string Name = "ForEach to For";
        }

        /// <summary>
        /// Literal-only; the reverse of ForEachToFor, without that class's caution paragraph.
        /// </summary>
        public sealed class ForToForEach {

            private ForToForEach() {
            }

            public static string Description = "Converts a for loop into a foreach loop.";

            public static string Name = "For to ForEach";
        }

        /// <summary>
        /// Literal-only. Name and ActionHintText hold the same text in separate fields.
        /// </summary>
        public sealed class MergeDuplicateLocalDeclarations {

            private MergeDuplicateLocalDeclarations() {
            }

            public static string Description = "Merges multiple identical local variable declarations into a single declaration.";

            public static string Name = "Merge Duplicate Local Declarations";


            public static string ActionHintText = "Merge Duplicate Local Declarations";
        }

        /// <summary>
        /// Literal-only; Name and ActionHintText are equal texts.
        /// </summary>
        public sealed class InitializeConditionally {

            private InitializeConditionally() {
            }

            public static string Description = "Moves the variable initialization to an else block of the subsequent conditional expression.";

            public static string Name = "Initialize Conditionally";

            public static string ActionHintText = "Initialize Conditionally";
        }

        /// <summary>
        /// Literal-only, with Name declared before Description; IntroduceAlias and ReplaceWithAlias
        /// hold the related alias strings.
        /// </summary>
        public sealed class InlineAlias {

            private InlineAlias() {
            }

            public static string Name = "Inline Alias";

            public static string Description = "Replaces all references to a type or a namespace alias with the full name that it aliases.";
        }

        /// <summary>
        /// Literal-only; Description states the rule that the constant's declaration goes only when
        /// no other references remain.
        /// </summary>
        public sealed class InlineConstant {

            private InlineConstant() {
            }

            public static string Name = "Inline Constant";

            public static string Description = "Replaces this constant reference with its defined value, removing the constant declaration if there are no other references to it.";
        }

        /// <summary>
        /// Uses keys 336 and 337, with Name declared first.
        /// </summary>
        public sealed class InlineDelegate {

            private InlineDelegate() {
            }

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(336, "Inline Delegate");

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(337, "Inlines the delegate, creating an anonymous method. If there are no other references to the delegate method, it is removed.");
        }

        /// <summary>
        /// Literal-only. The "{0}" and "{1}" in Description are example text; if this Description
        /// were used as a String.Format format, they would be replaced instead of shown.
        /// </summary>
        public sealed class InlineFormatItem {

            private InlineFormatItem() {
            }

            public static string Name = "Inline Format Item";

            public static string Description = "Inlines an existing String.Format argument into the text string, replacing the format item (e.g., \"{0}\", \"{1}\", etc.) , and creating a concatenated string if necessary. This refactoring will remove the call to String.Format if this is the last remaining argument.";

            public static string ActionHintText = "Inline Format Item";
        }
        
        /// <summary>
        /// Uses keys 38 to 40. ActionHintText "Inline Assignment" is a shortened Name under its own
        /// key.
        /// </summary>
        public sealed class InlineRecentAssignment {

            private InlineRecentAssignment() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(38, "Replaces the identifier with its most-recent assignment (prior to the statement at the caret).");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(39, "Inline Recent Assignment");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(40, "Inline Assignment");
        }

        /// <summary>
        /// Uses keys 41 and 42.
        /// </summary>
        public sealed class InlineResult {

            private InlineResult() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(41, "Replaces final assignments to the temporary variable with a statement that immediately returns the value.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(42, "Inline Result");
        }

        /// <summary>
        /// Uses keys 43 and 44.
        /// </summary>
        public sealed class InlineTemp {

            private InlineTemp() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(43, "Replaces all references to this local variable with its initial value.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(44, "Inline Temp");
        }

        /// <summary>
        /// Uses keys 45 to 47, with a shortened hint "Inline With".
        /// </summary>
        public sealed class InlineWithStatement {

            private InlineWithStatement() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(45, "Inlines the object reference of this With statement into all dot-references.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(46, "Inline With Statement");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(47, "Inline With");
        }

        /// <summary>
        /// Literal-only. TypeAliasHintText repeats Description's text in a separate field, and
        /// NamespaceAliasHintText swaps "type" for "namespace".
        /// </summary>
        public sealed class IntroduceAlias {

            private IntroduceAlias() {
            }

            public static string Name = "Introduce Alias";

            public static string Description = "Introduces a new file-scoped alias for the current type name and replaces it with the newly-created alias.";

            public static string ActionHintText = "Introduce Alias";

            public static string NamespaceAliasHintText = "Introduces a new file-scoped alias for the current namespace name and replaces it with the newly-created alias.";

            public static string TypeAliasHintText = "Introduces a new file-scoped alias for the current type name and replaces it with the newly-created alias.";
        }

        /// <summary>
        /// Literal-only; its hint is the same "Introduce Alias" as IntroduceAlias.ActionHintText.
        /// </summary>
        public sealed class IntroduceAliasReplaceAll {

            private IntroduceAliasReplaceAll() {
            }

            public static string Name = "Introduce Alias (replace all)";

            public static string Description = "Introduces a new file-scoped alias for the current type or namespace and replaces all references to it in the current file with the newly-created alias.";

            public static string ActionHintText = "Introduce Alias";
        }

        /// <summary>
        /// Uses keys 48 to 51. IntroduceConstantLocal also passes key 49.
        /// </summary>
        public sealed class IntroduceConstant {

            private IntroduceConstant() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(48, "Declares a new constant, initialized to the value of the string or number under the caret.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(49, "Introduce Constant");

            public static string TargetingTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(50, "Introduce Constant -- Targeting");

            public static string IntroduceConstantAtTargetLocation = DevExpress.ZenmeRix.Localization.Loc.GetString(51, "<b>Introduce constant</b> at target location.");
        }

        /// <summary>
        /// Description and Name use keys 723 and 724. The hint reuses key 49 from
        /// IntroduceConstant.Name, so the local variant's hint reads "Introduce Constant".
        /// </summary>
        public sealed class IntroduceConstantLocal {

            private IntroduceConstantLocal() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(723, "Declares a new constant in the member, initialized to the value of the string or number under the caret.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(724, "Introduce Constant (local)");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(49, "Introduce Constant");
        }

        /// <summary>
        /// Literal-only. The "List&lt;T&gt;" in Description is ordinary text; angle brackets need
        /// no escaping in a C# string.
        /// </summary>
        public sealed class IntroduceForEachAction {

            private IntroduceForEachAction() {
            }

            public static string Description = "Replaces the contents of the List-iterating loop with an anonymous method, which is passed as the Action delegate to the List<T>.ForEach method.";

            public static string Name = "Introduce ForEach Action";

            public static string ActionHintText = "Introduce ForEach Action";
        }

        /// <summary>
        /// Literal-only. Description contains "{0}", "{1}" and a \r\n, so it breaks across lines
        /// and would be altered if used as a String.Format format.
        /// </summary>
        public sealed class IntroduceFormatItem {

            private IntroduceFormatItem() {
            }

            public static string Name = "Introduce Format Item";

            public static string Description = "Introduces a new format item to the string (e.g., \"{0}\", \"{1}\", \r\netc.) which represents the selected text, and if necessary creates a new String.Format call to surround the string. The selected text is moved out to become an argument to String.Format.";

            public static string ActionHintText = "Introduce Format Item";
        }
        
        /// <summary>
        /// Uses keys 52 to 57, following the same targeting and smart-paste pattern as
        /// ExtractMethod.
        /// </summary>
        public sealed class IntroduceLocal {

            private IntroduceLocal() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(52, "Creates new local variable initialized to the selected expression. Replaces the selection with the new variable.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(53, "Introduce Local");
            
            public static string TargetingTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(54, "Introduce Local -- Targeting");

            public static string DeclareAtTarget = DevExpress.ZenmeRix.Localization.Loc.GetString(55, "<b>Declare new variable</b> at target location.");

            public static string SmartPasteHint = DevExpress.ZenmeRix.Localization.Loc.GetString(56, "Introduce Local Intelligent Paste");

            public static string SmartPasteEntry = DevExpress.ZenmeRix.Localization.Loc.GetString(57, "Introduce Local Refactoring");
        }

        /// <summary>
        /// Description and Name use keys 58 and 59, but HintCaption is a literal with no key.
        /// </summary>
        public sealed class IntroduceLocalReplaceAll {

            private IntroduceLocalReplaceAll() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(58, "Creates a new local variable initialized with the selected expression. Replaces the expression everywhere it appears inside this code block with the new variable.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(59, "Introduce Local (replace all)");

            /// <summary>
            /// Contains \r\n, so where line breaks are shown it displays as "Introduce Local" over
            /// "(replace all)".
            /// </summary>
            public static string HintCaption = "Introduce Local\r\n(replace all)";
        }

        /// <summary>
        /// Literal-only, with Name declared before Description.
        /// </summary>
        public sealed class IntroduceParameterObject {

            private IntroduceParameterObject() {
            }

            public static string Name = "Introduce Parameter Object";
            
            public static string Description = "Consolidates selected parameters into single object.";

            public static string ActionHintText = "Introduce Object";
        }

        /// <summary>
        /// Literal-only; ActionHintText "Introduce Variable" is shorter than Name.
        /// </summary>
        public sealed class IntroduceResultVariable {

            private IntroduceResultVariable() {
            }

            public static string Description = "Introduces a local variable to store the result value for this code block, and returns that local at the end of the end of the block.";

            public static string Name = "Introduce Result Variable";

            public static string ActionHintText = "Introduce Variable";
        }

        /// <summary>
        /// Literal-only. RemoveSetterGuardClause holds the strings for the reverse operation, with
        /// hint "Remove Guard Clause" against "Introduce Guard Clause".
        /// </summary>
        public sealed class IntroduceSetterGuardClause {

            private IntroduceSetterGuardClause() {
            }

            public static string Description = "Introduces a value changed check at the start of a property setter, exiting early if the value matches the backing store.";

            public static string Name = "Introduce Setter Guard Clause";

            public static string ActionHintText = "Introduce Guard Clause";
        }

        /// <summary>
        /// Literal-only; Description ties the refactoring to IDisposable implementors and to
        /// removing an existing Dispose() call.
        /// </summary>
        public sealed class IntroduceUsing {

            private IntroduceUsing() {
            }

            public static string Name = "Introduce Using Statement";

            public static string Description = "Introduces a using statement for this IDisposable implementor, removing the call to Dispose() if one exists.";
        }

        /// <summary>
        /// This class and the next two are literal-only pairs that differ only in what is lined up:
        /// attributes, arguments or parameters.
        /// </summary>
        public sealed class LineUpAttributes {

            private LineUpAttributes() {
            }

            public static string Name = "Line-up Attributes";

            public static string Description = "Moves attributes to this tag up so they all exist on the same line.";
        }

        /// <summary>
        /// Literal-only; the reverse layout is described by BreakApartArguments.
        /// </summary>
        public sealed class LineUpArguments {

            private LineUpArguments() {
            }

            public static string Name = "Line-up Arguments";

            public static string Description = "Moves arguments up so they all exist on the same line.";
        }

        /// <summary>
        /// Literal-only; its counterpart for breaking apart is SplitCallParameters, whose Name is
        /// "Break Apart Parameters".
        /// </summary>
        public sealed class LineUpParameters {

            private LineUpParameters() {
            }

            public static string Name = "Line-up Parameters";

            public static string Description = "Moves parameter declarations up so they all exist on the same line.";
        }

        /// <summary>
        /// Uses keys 60 and 61.
        /// </summary>
        public sealed class LockToTryFinally {

            private LockToTryFinally() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(60, "Converts active Lock statement to Try/Finally.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(61, "Lock to Try/Finally");
        }

        /// <summary>
        /// Uses keys 340 and 341. MakeExplicitAndNameAnonymousType reuses key 341 for its hint.
        /// </summary>
        public sealed class MakeExplicit {

            private MakeExplicit() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(340, "Converts the implicitly-typed local variable to a variable with an explicit type.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(341, "Make Explicit");
        }

        /// <summary>
        /// Description and Name have their own keys, 342 and 343. The hint reuses key 341, so it
        /// shows the plain "Make Explicit".
        /// </summary>
        public sealed class MakeExplicitAndNameAnonymousType {

            private MakeExplicitAndNameAnonymousType() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(342, "Converts the implicitly-typed local variable to a variable with an explicit type, creates a named type to represent the expression on the right, and replaces the anonymous type with a newly-declared type. Other anonymous types in this project having the same shape will also be replaced by the new type.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(343, "Make Explicit (and Name Anonymous Type)");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(341, "Make Explicit");
        }

        /// <summary>
        /// Uses keys 338 and 339, just below MakeExplicit's 340 and 341.
        /// </summary>
        public sealed class MakeImplicit {

            private MakeImplicit() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(338, "Converts an explicitly-typed variable declaration to an implicit one.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(339, "Make Implicit");
        }

        /// <summary>
        /// Literal-only, with VB-specific variants for each text: "static" becomes "shared".
        /// Selecting the VB field is left to the reader.
        /// </summary>
        public sealed class MakeMemberStatic {

            private MakeMemberStatic() {
            }

            public static string Description = "Converts this instance member into a static member, updating references as necessary.";

            public static string DescriptionVB = "Converts this instance member into a shared member, updating references as necessary.";

            public static string Name = "Make Member Static";

            public static string NameVB = "Make Member Shared";

            public static string ActionHintText = "Make Member Static";

            public static string ActionHintTextVB = "Make Member Shared";
        }

        /// <summary>
        /// Literal-only; it mirrors MakeMemberStatic, with a VB "Non-shared" variant for each
        /// field.
        /// </summary>
        public sealed class MakeMemberNonStatic {

            private MakeMemberNonStatic() {
            }

            public static string Description = "Converts this static member into an instance member, updating references as necessary.";

            public static string DescriptionVB = "Converts this shared member into an instance member, updating references as necessary.";

            public static string Name = "Make Member Non-static";

            public static string NameVB = "Make Member Non-shared";

            public static string ActionHintText = "Make Member Non-static";

            public static string ActionHintTextVB = "Make Member Non-shared";
        }

        /// <summary>
        /// Uses keys 62 and 63.
        /// </summary>
        public sealed class MethodToProperty {

            private MethodToProperty() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(62, "Creates a property from the current method.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(63, "Method to Property");
        }

        /// <summary>
        /// Uses keys 64 to 66; ActionHintText "Move Declaration" is a shortened Name.
        /// </summary>
        public sealed class MoveDeclarationNearReference {

            private MoveDeclarationNearReference() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(64, "Moves the declaration statement for this local variable near its first reference.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(65, "Move Declaration Near Reference");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(66, "Move Declaration");
        }
        
        /// <summary>
        /// Literal-only; Name and ActionHintText hold the same text.
        /// </summary>
        public sealed class MoveFileToMatchingFolder {
            
            private MoveFileToMatchingFolder() {
            }
            
            public static string Description = "Moves the file to the folder wich corresponds to the active namespace.";

            public static string Name = "Move File to Matching Folder";

            public static string ActionHintText = "Move File to Matching Folder";
        }
        
        /// <summary>
        /// Uses keys 67 to 69.
        /// </summary>
        public sealed class MoveInitializationToDeclaration {

            private MoveInitializationToDeclaration() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(67, "Combines this local variable's declaration with its first initialization.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(68, "Move Initialization To Declaration");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(69, "Move Initialization");
        }

        /// <summary>
        /// Literal-only. Its hint "Move Method" is identical to MoveMethodToSourceFile's, so the
        /// hint alone does not give the direction.
        /// </summary>
        public sealed class MoveMethodToHeader {

            private MoveMethodToHeader() {
            }

            public static string Description = "Removes this method from the source file and inlines its implementation into the class declaration (in the header file).";

            public static string Name = "Move Method to Header";

            public static string ActionHintText = "Move Method";
        }

        /// <summary>
        /// Literal-only; the reverse of MoveMethodToHeader, sharing the same "Move Method" hint
        /// text.
        /// </summary>
        public sealed class MoveMethodToSourceFile {

            private MoveMethodToSourceFile() {
            }

            public static string Description = "Moves this method's implementation to the corresponding source file, leaving only a method declaration in the header file.";

            public static string Name = "Move Method to Source File";

            public static string ActionHintText = "Move Method";
        }

        /// <summary>
        /// Description passes key 344; Name and ActionHintText share key 345.
        /// </summary>
        public sealed class MoveTypeToFile {

            private MoveTypeToFile() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(344, "Moves this type declaration to a separate file with the same name as the class.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(345, "Move Type to File");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(345, "Move Type to File");
        }

        /// <summary>
        /// Literal-only; Name and ActionHintText are equal.
        /// </summary>
        public sealed class MoveTypeToNamespace {

            private MoveTypeToNamespace() {
            }

            public static string Description = "Moves this type to the specified target namespace, updating references as necessary.";

            public static string Name = "Move Type to Namespace";

            public static string ActionHintText = "Move Type to Namespace";
        }

        /// <summary>
        /// Description passes key 346; Name and ActionHintText share key 347.
        /// </summary>
        public sealed class NameAnonymousMethod {

            private NameAnonymousMethod() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(346, "Creates a new delegate method from an anonymous method that does not access any local variables from the parenting method body.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(347, "Name Anonymous Method");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(347, "Name Anonymous Method");
        }

        /// <summary>
        /// Description passes key 348; Name and ActionHintText share key 349.
        /// </summary>
        public sealed class NameAnonymousType {

            private NameAnonymousType() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(348, "Replaces the anonymous type with a newly-declared type. Other anonymous types in this project having the same shape will also be replaced by the new type.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(349, "Name Anonymous Type");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(349, "Name Anonymous Type");
        }

        /// <summary>
        /// Description and Name use keys 70 and 71, but ActionHintText is a literal, so only the
        /// hint bypasses Loc.GetString.
        /// </summary>
        public sealed class OptimizeReferences {

            private OptimizeReferences() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(70, "Removes unused namespace references from the current file.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(71, "Optimize Namespace References");
            
            public static string ActionHintText = "Optimize References";
        }

        /// <summary>
        /// Description and Name use keys 729 and 730. The hint reuses key 726, which is also
        /// WidenScope.Name.
        /// </summary>
        public sealed class PromoteConstantToClass {

            private PromoteConstantToClass() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(729, "Moves the local constant declaration out of the member and up to the type, replacing all matching values in the type with a reference to the constant.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(730, "Widen Scope (promote constant)");

            /// <summary>
            /// Key 726 with "Widen Scope" also initializes WidenScope.Name and
            /// WidenScopePromoteToField.ActionHintText, so three fields start from one key.
            /// </summary>
            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(726, "Widen Scope");
        }

        /// <summary>
        /// Literal-only pair.
        /// </summary>
        public sealed class PromoteToGeneric {

            private PromoteToGeneric() {
            }

            public static string Description = "Promotes active type to generic.";

            public static string Name = "Promote to Generic";
        }

        /// <summary>
        /// Name uses the lower key 603 and Description the higher 604, the reverse of the usual
        /// order; the number carries no meaning beyond the lookup.
        /// </summary>
        public sealed class PromoteToParameter {

            private PromoteToParameter() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(604, "Removes all references to the field or a local declaration from the method, replacing it with a parameter. Calling code is adjusted to now pass in the field or expression of the local declaration as the argument for the new parameter.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(603, "Promote to Parameter");
        }

        /// <summary>
        /// Description passes key 72, but Name is a literal "Property to Method", the same text as
        /// PropertySetterToMethod.Name.
        /// </summary>
        public sealed class PropertyGetterToMethod {

            private PropertyGetterToMethod() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(72, "Converts this property into a function.");

            public static string Name = "Property to Method";
        }

        /// <summary>
        /// Description passes key 74, while Name is the same literal as
        /// PropertyGetterToMethod.Name. The getter and setter variants therefore differ only by
        /// Description.
        /// </summary>
        public sealed class PropertySetterToMethod {

            private PropertySetterToMethod() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(74, "Converts this property into a method.");

            public static string Name = "Property to Method";
        }

        /// <summary>
        /// Uses keys 73, 75, 76 and 77. Key 73 sits between the getter's 72 and the setter's 74.
        /// </summary>
        public sealed class PropertyToMethods {

            private PropertyToMethods() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(75, "Converts this property into two methods, creating a new function for the getter, and a new method for the setter.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(73, "Property to Method(s)");

            public static string DeclareAtTargetLocation = DevExpress.ZenmeRix.Localization.Loc.GetString(76, "<b>Declare Method(s)</b> at the target location.");

            public static string TargetingTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(77, "Property to Method(s) -- Targeting");
        }
        
        /// <summary>
        /// Literal-only; Description gives the rule that visibility drops to the highest visibility
        /// among callers.
        /// </summary>
        public sealed class ReduceVisibility {
            private ReduceVisibility() {
            }
            
            public static string Description = "Reduces the visibility of a method or property to match the highest calling visibility.";
            
            public static string Name = "Reduce Visibility";
        }
        
        /// <summary>
        /// Uses keys 194 to 196; Description says a new local is declared at the first assignment.
        /// </summary>
        public sealed class RemoveAssignmentsToParameters {

            private RemoveAssignmentsToParameters() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(194, "Removes assignments to value parameters, declaring a new local at the first assignment.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(195, "Remove Assignments to Parameter");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(196, "Remove Assignments");
        }
        
        /// <summary>
        /// Literal-only; ActionHintText "Remove Handler" is a shortened Name.
        /// </summary>
        public sealed class RemoveEmptyEventHandler {
            private RemoveEmptyEventHandler() {
            }
            
            public static string Description = "Removes an empty event handler along with the event handler assignment.";
            
            public static string Name = "Remove Empty Handler";

            public static string ActionHintText = "Remove Handler";

        }
        
        /// <summary>
        /// Literal-only; Name "Remove Redundant Assignment" is shortened to "Remove Assignment" in
        /// the hint.
        /// </summary>
        public sealed class RemoveRedundantAssignment {

            private RemoveRedundantAssignment() {
            }

            public static string Description = "Removes redundant initialization of a variable.";

            public static string Name = "Remove Redundant Assignment";

            public static string ActionHintText = "Remove Assignment";
        }

        /// <summary>
        /// Uses keys 78 to 80; the opposite action's strings are in AddBlockDelimiters under keys 1
        /// and 2.
        /// </summary>
        public sealed class RemoveRedundantBlockDelimiters {

            private RemoveRedundantBlockDelimiters() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(78, "Removes these extra block delimiters.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(79, "Remove Redundant Block Delimiters");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(80, "Remove Block Delimiters");
        }

        /// <summary>
        /// Description passes key 355; Name and ActionHintText share key 356.
        /// </summary>
        public sealed class RemoveRedundantConditional {

            private RemoveRedundantConditional() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(355, "Replaces conditional with a single statement.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(356, "Remove Conditional");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(356, "Remove Conditional");
        }

        /// <summary>
        /// Uses keys 81 and 82. Key 82's text is also named inside FlattenConditional's
        /// Description.
        /// </summary>
        public sealed class RemoveRedundantElse {

            private RemoveRedundantElse() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(81, "Removes the Else block delimiters and unindents the block.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(82, "Remove Redundant Else");
        }

        /// <summary>
        /// Literal-only. Name adds "Private" to "Remove Setter", while the hint keeps the short
        /// form.
        /// </summary>
        public sealed class RemoveSetter {

            private RemoveSetter() {
            }

            public static string Description = "Removes a private property setter that simply assigns a value to a field without any side-effects.";

            public static string Name = "Remove Private Setter";

            public static string ActionHintText = "Remove Setter";
        }

        /// <summary>
        /// Literal-only; the reverse of IntroduceSetterGuardClause.
        /// </summary>
        public sealed class RemoveSetterGuardClause {

            private RemoveSetterGuardClause() {
            }

            public static string Description = "Removes the value-changed check at the start of a property setter.";

            public static string Name = "Remove Setter Guard Clause";

            public static string ActionHintText = "Remove Guard Clause";
        }

        /// <summary>
        /// Literal-only. Description uses typographic quotes around "this", while Name and
        /// ActionHintText use escaped straight quotes, so the two styles differ within one class.
        /// </summary>
        public sealed class RemoveSuspiciousThisQualifier {

            private RemoveSuspiciousThisQualifier() {
            }

            public static string Description = "Replaces the suspicious use of the “this” qualifier in the inner function with a new local variable declared (and assigned) in the outer scope.";

            public static string Name = "Replace \"this\" qualifier with Local Variable";

            public static string ActionHintText = "Replace \"this\" qualifier with Local Variable";
        }

        /// <summary>
        /// Literal-only. RemoveTypeQualifierRemoveAll shares its hint text "Remove Qualifier".
        /// </summary>
        public sealed class RemoveTypeQualifier {

            private RemoveTypeQualifier() {
            }

            public static string Description = "Removes this type qualifier, adding an appropriate using/imports namespace reference if needed.";

            public static string Name = "Remove Type Qualifier";

            public static string ActionHintText = "Remove Qualifier";
        }

        /// <summary>
        /// Literal-only; it differs from RemoveTypeQualifier by covering all matching qualifiers in
        /// the file, yet shows the same hint.
        /// </summary>
        public sealed class RemoveTypeQualifierRemoveAll {

            private RemoveTypeQualifierRemoveAll() {
            }

            public static string Description = "Removes this and all matching type qualifiers in this file, adding an appropriate using/imports namespace reference if needed.";

            public static string Name = "Remove Type Qualifier (remove all)";

            public static string ActionHintText = "Remove Qualifier";
        }

        /// <summary>
        /// Uses keys 600 to 602, with Name on 600, ActionHintText on 601 and Description on 602.
        /// </summary>
        public sealed class RemoveUnusedParameter {

            private RemoveUnusedParameter() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(602, "Removes an unused parameter from a method declaration and updates all calls accordingly.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(600, "Remove Parameter");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(601, "Remove Parameter(s)");
        }
        /// <summary>
        /// Uses keys 86 and 87.
        /// </summary>
        public sealed class Rename {

            private Rename() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(86, "Renames the current element and updates references to it.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(87, "Rename");
        }

        /// <summary>
        /// Uses keys 88 and 89, immediately after Rename's keys.
        /// </summary>
        public sealed class RenameLocal {

            private RenameLocal() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(88, "Renames the current local variable and updates references to it.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(89, "Rename Local");
        }
        
        /// <summary>
        /// Literal-only. This class and the next two are about matching file, folder, namespace and
        /// type names; each has a short hint.
        /// </summary>
        public sealed class RenameFileToMatchType {
            
            private RenameFileToMatchType() {
            }
            
            public static string Description = "Renames the file and updates the project appropriately.";

            public static string Name = "Rename File to Match Type";

            public static string ActionHintText = "Rename File";
        }

        /// <summary>
        /// Literal-only; the hint "Rename Namespace" drops the folder-structure part of Name.
        /// </summary>
        public sealed class RenameNamespaceToMatchFolderStructure {
            
            private RenameNamespaceToMatchFolderStructure() {
            }
            
            public static string Description = "Renames the namespace to match the folder structure, references are updated as required.";

            public static string Name = "Rename Namespace to Match Folder Structure";

            public static string ActionHintText = "Rename Namespace";
        }

        /// <summary>
        /// Literal-only; the reverse direction of RenameFileToMatchType.
        /// </summary>
        public sealed class RenameTypeToMatchFile {
            
            private RenameTypeToMatchFile() {
            }

            public static string Description = "Renames the type to match the file name, updating references as necessary.";

            public static string Name = "Rename Type to Match File";

            public static string ActionHintText = "Rename Type";
        }
    
        /// <summary>
        /// Uses keys 90 to 95. MoveParameterRight and MoveParameterLeft carry &lt;b&gt; markup
        /// around the direction word.
        /// </summary>
        public sealed class ReorderParameters {

            private ReorderParameters() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(90, "Reorders parameters in the current method, and then updates calling code to reflect the new order.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(91, "Reorder Parameters");

            public static string MoveParameterRight = DevExpress.ZenmeRix.Localization.Loc.GetString(92, "Move the parameter <b>right</b>.");

            public static string MoveParameterLeft = DevExpress.ZenmeRix.Localization.Loc.GetString(93, "Move the parameter <b>left</b>.");

            public static string LegendText = DevExpress.ZenmeRix.Localization.Loc.GetString(94, "Legend:");

            /// <summary>
            /// Key 95's title "Method Body Changed" sits with the reorder strings, not in a
            /// separate class.
            /// </summary>
            public static string TitleText = DevExpress.ZenmeRix.Localization.Loc.GetString(95, "Method Body Changed");
        }

        /// <summary>
        /// Uses keys 96 to 98. Key 97's Name is one of the three refactorings listed in
        /// FlattenConditional's Description.
        /// </summary>
        public sealed class ReplaceNestedConditional {

            private ReplaceNestedConditional() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(96, "Replaces this nested conditional with a guard clause, inverting the If-clause expression and exiting the code block if the new expression is satisfied.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(97, "Replace Nested Conditional with Guard Clause");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(98, "Replace Nested Conditional");
        }

        /// <summary>
        /// Uses keys 99 to 103. The two "Declarate" fields differ only in whether a method or a
        /// property is declared.
        /// </summary>
        public sealed class ReplaceTempWithQuery {

            private ReplaceTempWithQuery() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(99, "Replaces each reference to this local variable with a call to an extracted method, which returns the initial value assigned to this local.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(100, "Replace Temp with Query");

            /// <summary>
            /// Names Enter and Escape as the keys to press, so the text must change if those
            /// bindings change.
            /// </summary>
            public static string BigHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(101, "Select a target location and press Enter to create a new query, or press Escape to cancel.");

            public static string DeclarateMethodAtTargetLocation = DevExpress.ZenmeRix.Localization.Loc.GetString(102, "<b>Declare a new method</b> at the target location.");

            public static string DeclaratePropertyAtTargetLocation = DevExpress.ZenmeRix.Localization.Loc.GetString(103, "<b>Declare a new property</b> at the target location.");
        }
        
        /// <summary>
        /// Literal-only; Name and ActionHintText are equal.
        /// </summary>
        public sealed class ReplaceWithAlias {

            private ReplaceWithAlias() {
            }

            public static string Name = "Replace with Alias";

            public static string Description = "Replaces the type at the caret position with an existing type or namespace alias.";

            public static string ActionHintText = "Replace with Alias";
        }

        /// <summary>
        /// Uses keys 104 and 105.
        /// </summary>
        public sealed class ReplaceWithConstant {

            private ReplaceWithConstant() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(104, "Replaces this expression with a reference to a constant with the same value.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(105, "Replace with Constant");
        }

        /// <summary>
        /// Uses keys 106 and 107.
        /// </summary>
        public sealed class ReplaceWithLocal {

            private ReplaceWithLocal() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(106, "Replaces the selected expression with a reference to a local variable which was previously assigned this value.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(107, "Replace with Local");
        }

        /// <summary>
        /// Uses keys 108 and 109. Key 109's text is quoted by name in FlattenConditional's
        /// Description.
        /// </summary>
        public sealed class ReverseConditional {

            private ReverseConditional() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(108, "Inverts the logic in this conditional statement and swaps the If and Else blocks.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(109, "Reverse Conditional");
        }

        /// <summary>
        /// Literal-only pair.
        /// </summary>
        public sealed class ReverseForLoop {

            private ReverseForLoop() {
            }

            public static string Description = "Changes the for-loop parameters so the iteration direction is reversed.";

            public static string Name = "Reverse For Loop";
        }

        /// <summary>
        /// Uses keys 110 and 111.
        /// </summary>
        public sealed class SafeRename {

            private SafeRename() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(110, "Safely renames non-private methods and properties. The old member marked as obsolete.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(111, "Safe Rename");
        }

        /// <summary>
        /// Uses keys 112 to 114. Name reads "Simplify Expression" while the hint reads "Simplify
        /// Conditional", so the two visible labels differ.
        /// </summary>
        public sealed class SimplifyConditional {

            private SimplifyConditional() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(112, "Resolves this expression to its simplest form.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(113, "Simplify Expression");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(114, "Simplify Conditional");
        }

        /// <summary>
        /// Literal-only pair.
        /// </summary>
        public sealed class SortSelection {

            private SortSelection() {
            }

            public static string Description = "Sorts a selected elements.";

            public static string Name = "Sort Selection";
        }

        /// <summary>
        /// Literal-only. The display name "Break Apart Parameters" matches BreakApartArguments'
        /// wording, not the class name.
        /// </summary>
        public sealed class SplitCallParameters {

            private SplitCallParameters() {
            }

            public static string Description = "Places each parameter on a separate line.";

            public static string Name = "Break Apart Parameters";

            public static string ActionHintText = "Break Parameters";
        }

        /// <summary>
        /// Description passes key 350; Name and ActionHintText share key 351.
        /// ConsolidateConditionals' Description names this refactoring as its opposite.
        /// </summary>
        public sealed class SplitConditionals {

            private SplitConditionals() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(350, "Converts a conditional with a binary expression performing a logical OR operation into neighboring conditionals.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(351, "Split Conditional");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(351, "Split Conditional");
        }

        /// <summary>
        /// Uses keys 115 to 117; the reverse is MoveInitializationToDeclaration under keys 67 to
        /// 69.
        /// </summary>
        public sealed class SplitInitializationFromDeclaration {

            private SplitInitializationFromDeclaration() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(115, "Breaks an initialized declaration for a local variable into a declaration and a separate initialization statement.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(116, "Split Initialization From Declaration");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(117, "Split Initialization");
        }

        /// <summary>
        /// Uses keys 118 to 120; the reverse is CreateMultivariableDeclaration, which has no keys.
        /// </summary>
        public sealed class SplitMultivariableDeclaration {

            private SplitMultivariableDeclaration() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(118, "Splits multi-variable declarations into multiple lines, with a separate declaration for each variable on each line.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(119, "Split Multi-variable Declaration");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(120, "Split Declaration");
        }

        /// <summary>
        /// Literal-only. Description states the result: two strings for a caret, three for a
        /// selection.
        /// </summary>
        public sealed class SplitString {

            private SplitString() {
            }

            public static string Name = "Split String";

            public static string Description = "Splits a string at the caret into two or three strings, based on the caret position (or a selection) contained within the string.";
        }

        /// <summary>
        /// Uses keys 121 to 123.
        /// </summary>
        public sealed class SplitTemporaryVariable {

            private SplitTemporaryVariable() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(121, "Splits a local variable which has too many assignments, declaring a new local at the first new assignment following the first reference.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(122, "Split Temporary Variable");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(123, "Split Variable");
        }

        /// <summary>
        /// Literal-only pair; the reverse is ConsolidateUsingStatements.
        /// </summary>
        public sealed class SplitUsingStatement {

            private SplitUsingStatement() {
            }

            public static string Description = "Splits this multi-declaration using statement into two or more neighboring using statements.";

            public static string Name = "Split Using Statement";
        }

        /// <summary>
        /// Literal-only; Name and ActionHintText are equal.
        /// </summary>
        public sealed class SplitWithStatement {

            private SplitWithStatement() {
            }

            public static string Name = "Split With Statement";

            public static string Description = "Splits this With statement into two, one nested inside the other.";

            public static string ActionHintText = "Split With Statement";
        }

        
        /// <summary>
        /// Uses keys 124 and 125; the reverse is ConditionalsToSwitchStatement under keys 3 and 4.
        /// </summary>
        public sealed class SwitchStatementToConditionals {

            private SwitchStatementToConditionals() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(124, "Converts the switch (C#) or Select (VB) statement to a series of nested if-else conditionals.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(125, "Case to Conditional");
        }

        /// <summary>
        /// Uses keys 126 and 127.
        /// </summary>
        public sealed class SymbolicRename {

            private SymbolicRename() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(126, "Renames this member and updates all references to it.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(127, "Symbolic Rename");
        }

        /// <summary>
        /// Literal-only. It pairs with UseEquals, and each Description's example is the other's
        /// written in reverse.
        /// </summary>
        public sealed class UseEqualityOperator {

            private UseEqualityOperator() {
            }

            public static string Name = "Use Equality Operator";

            public static string Description = "Converts a call to Equals (e.g., \"x.Equals( y )\") to an equivalent comparison using the equality operator (e.g., \"x == y\").";
        }

        /// <summary>
        /// Literal-only; it converts "x == y" to "x.Equals( y )", the reverse of
        /// UseEqualityOperator.
        /// </summary>
        public sealed class UseEquals {

            private UseEquals() {
            }

            public static string Name = "Use Equals";

            public static string Description = "Converts a equality operator (e.g., \"x == y\") to an equivalent comparison using the call to Equals (e.g., \"x.Equals( y )\").";
        }

        /// <summary>
        /// Literal-only. It pairs with UseShortNotation: "int?" becomes "Nullable&lt;int&gt;" here
        /// and the reverse there.
        /// </summary>
        public sealed class UseExplicitNotation {

            private UseExplicitNotation() {
            }

            public static string Name = "Use Explicit Notation";

            public static string Description = "Converts a nullable type declaration in short form (e.g. \"int?\") to its more explicit form (e.g., \"Nullable<int>\").";
        }

        /// <summary>
        /// Literal-only; it names String.IsNullOrEmpty as the single call the tests collapse into.
        /// </summary>
        public sealed class UseIsNullOrEmpty {

            private UseIsNullOrEmpty() {
            }

            public static string Name = "Use IsNullOrEmpty";

            public static string Description = "Converts expressions that test a string for null and empty values into a single call to String.IsNullOrEmpty.";
        }

        /// <summary>
        /// Literal-only; the reverse of UseExplicitNotation.
        /// </summary>
        public sealed class UseShortNotation {

            private UseShortNotation() {
            }

            public static string Name = "Use Short Notation";

            public static string Description = "Converts a nullable type declaration in explicit form (e.g., \"Nullable<int>\") into its shorter form (e.g. \"int?\").";
        }

        /// <summary>
        /// Uses keys 128 and 129, with Name declared first.
        /// </summary>
        public sealed class UseStringBuilder {

            private UseStringBuilder() {
            }

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(128, "Use StringBuilder");

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(129, "Replaces these string concatenation operations with method calls on a local StringBuilder instance to improve performance (working with a StringBuilder is faster than concatenating strings).");
        }

        /// <summary>
        /// Literal-only. Its example turns str == "" into str.Length == 0.
        /// </summary>
        public sealed class UseStringLength {

            private UseStringLength() {
            }

            public static string Name = "Use String.Length";

            public static string Description = "Replaces a conditional with empty string(e.g. str == \"\") to conditional of length string with zero(e.g. str.Length == 0).";
        }

        /// <summary>
        /// Uses keys 130 and 131.
        /// </summary>
        public sealed class UseStringFormat {

            private UseStringFormat() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(130, "Converts a composed string expression into a single String.Format call.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(131, "Use String.Format");
        }

        /// <summary>
        /// Uses keys 132 and 133.
        /// </summary>
        public sealed class UseStringCompare {

            private UseStringCompare() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(132, "Replaces the equality expression with a call to String.Compare.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(133, "Use String.Compare");
        }

        /// <summary>
        /// Literal-only. It and UseTypedef both deal with macros, for values and for types
        /// respectively.
        /// </summary>
        public sealed class UseConst {

            private UseConst() {
            }

            public static string Name = "Use Const";

            public static string Description = "Converts macros that declare an alias for a primitive expression into a const declaration.";
        }

        /// <summary>
        /// Literal-only; Name uses lowercase "typedef" to match the keyword.
        /// </summary>
        public sealed class UseTypedef {

            private UseTypedef() {
            }

            public static string Name = "Use typedef";

            public static string Description = "Converts macros that declare an alias for a type into a typedef declaration.";
        }

        /// <summary>
        /// Uses keys 134 and 135; LockToTryFinally under keys 60 and 61 follows the same pattern
        /// for lock.
        /// </summary>
        public sealed class UsingToTryFinally {

            private UsingToTryFinally() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(134, "Converts active Using statement to Try/Finally.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(135, "Using to Try/Finally");
        }

        /// <summary>
        /// Uses keys 725 and 726. Key 726 for Name also initializes
        /// PromoteConstantToClass.ActionHintText and WidenScopePromoteToField.ActionHintText.
        /// </summary>
        public sealed class WidenScope {

            private WidenScope() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(725, "Moves the declaration for this variable outside the current scope block.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(726, "Widen Scope");
        }

        /// <summary>
        /// Description and Name use keys 727 and 728; the hint reuses Name key 726 from WidenScope.
        /// </summary>
        public sealed class WidenScopePromoteToField {

            private WidenScopePromoteToField() {
            }

            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(727, "Converts a local variable to a field variable.");

            public static string Name = DevExpress.ZenmeRix.Localization.Loc.GetString(728, "Widen Scope (promote to field)");

            public static string ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(726, "Widen Scope");
        }

        /// <summary>
        /// Holds suffix-style texts for refactorings that come with Visual Studio. Description and
        /// VSAbbreviation are keyed, while DescriptionNoCS is a literal.
        /// </summary>
        public sealed class VisualStudioCSRefactoring {

            private VisualStudioCSRefactoring() {
            }

            /// <summary>
            /// Description uses key 563. DescriptionNoCS is a plain literal, so it is never replaced
            /// by the C#-specific text stored under that key.
            /// </summary>
            public static string Description = DevExpress.ZenmeRix.Localization.Loc.GetString(563, " This C# refactoring is part of Visual Studio.");

            public static string DescriptionNoCS = " This refactoring is part of Visual Studio.";
            
            /// <summary>
            /// Begins with a space, so appending it directly after a name reads well: "Rename" +
            /// VSAbbreviation gives "Rename (VS)".
            /// </summary>
            public static string VSAbbreviation = DevExpress.ZenmeRix.Localization.Loc.GetString(718, " (VS)");
            
        }


        /// <summary>
        /// Literal-only. Description mentions &lt;asp:Label&gt;; the angle brackets are plain text
        /// in a C# string.
        /// </summary>
        public sealed class AddAssociatedControlID {
            private AddAssociatedControlID() {
            }

            public static string Description = "Adds an AssociatedControlID attribute to an <asp:Label>, which sets focus to the associated control when the label is clicked.";

            public static string Name = "Add AssociatedControlID Attribute";

            public static string ActionHintText = "Add AssociatedControlID";
        }

        /// <summary>
        /// Literal-only. The runat="server" quotes are escaped, so the stored text contains
        /// ordinary double quotes.
        /// </summary>
        public sealed class AddRunAt {
            private AddRunAt() {
            }

            public static string ActionHintText = "Add RunAt";
            
            public static string Description = "Adds a runat=\"server\" attribute to the active control or tag.";
            
            public static string Name = "Add RunAt Attribute";
        }

        /// <summary>
        /// Literal-only; RemoveEndTag holds the strings for the reverse change.
        /// </summary>
        public sealed class AddEndTag {

            private AddEndTag() {
            }

            public static string Description = "Adds the end tag and removes terminator from the start tag.";

            public static string Name = "Add End Tag";
        }

        /// <summary>
        /// Literal-only. Description and Name are followed by one hint text per validator kind:
        /// compare, custom, range, regular expression and required field.
        /// </summary>
        public sealed class AddValidator {

            private AddValidator() {
            }

            public static string Description = "Adds a selected Validator to the active input control.";

            public static string Name = "Add Validator";

            public static string CompareValidatorHintText = "Adds a validator to compare the value entered to the value of another input control or to a fixed value using a specified comparison operator (<, =, >, etc.).";

            public static string CustomValidatorHintText = "Adds a validator to check the value entered using custom validation code placed in a callback method.";

            public static string RangeValidatorHintText = "Adds a validator to ensure the value entered falls between the specified lower and upper bounds (of numbers, characters, or dates).";

            public static string RegularExpressionValidatorHintText = "Adds a validator to ensure the value entered matches the specified regular expression pattern.";

            public static string RequiredFieldValidatorHintText = "Adds a validator to prevent the user from skipping over this control.";
        }
        
        /// <summary>
        /// Literal-only; "&lt;tag&gt;&lt;/tag&gt;" is example markup written into the text.
        /// </summary>
        public sealed class ChangeTag {

            private ChangeTag() {
            }

            public static string Description = "Changes a <tag></tag> pair to a user-specified tag.";

            public static string Name = "Change Tag";
        }

        /// <summary>
        /// This class and the next two are literal-only conversions of a color into HEX, named or
        /// RGB form, each with a short hint.
        /// </summary>
        public sealed class ConvertColorToHEX {
            private ConvertColorToHEX() {
            }
            
            public static string Description = "Converts a color to the equivalent hexadecimal representation.";
            
            public static string Name = "Convert Color to HEX";

            public static string ActionHintText = "Color to HEX";
        }

        /// <summary>
        /// Literal-only; the hint "Color to Named Color" drops the leading "Convert".
        /// </summary>
        public sealed class ConvertColorToName {
            private ConvertColorToName() {
            }
            
            public static string Description = "Converts a color to the equivalent named color representation.";
            
            public static string Name = "Convert Color to Named Color";

            public static string ActionHintText = "Color to Named Color";
        }

        /// <summary>
        /// Literal-only; here, unlike its siblings, the hint repeats Name in full.
        /// </summary>
        public sealed class ConvertColorToRGB {
            private ConvertColorToRGB() {
            }
            
            public static string Description = "Converts a color to the equivalent RGB representation.";
            
            public static string Name = "Convert Color to RGB";

            public static string ActionHintText = "Convert Color to RGB";
        }

        /// <summary>
        /// Literal-only. It pairs with ConvertToPoints, which converts the same kind of length into
        /// points.
        /// </summary>
        public sealed class ConvertToPixels {
            private ConvertToPixels() {
            }
            
            public static string Description = "Converts to the equivalent pixel amount.";
            
            public static string Name = "Convert Length to Pixels";
            
            public static string ActionHintText = "Convert to Pixels";
        }

        /// <summary>
        /// Literal-only; the points counterpart of ConvertToPixels.
        /// </summary>
        public sealed class ConvertToPoints {
            private ConvertToPoints() {
            }
            
            public static string Description = "Converts to the equivalent points amount.";
            
            public static string Name = "Convert Length to Points";
            
            public static string ActionHintText = "Convert to Points";
        }

        /// <summary>
        /// Literal-only; Description says a SkinId is assigned to controls that used the old class
        /// style.
        /// </summary>
        public sealed class ConvertToSkin {
            private ConvertToSkin() {
            }

            public static string Description = "Creates a skin based on the style, copying the styling and assigning a SkinId to controls using the old class style.";

            public static string Name = "Convert CSS Class to Skin";

            public static string ActionHintText = "Convert to Skin";
        }

        /// <summary>
        /// Literal-only. It and ExtractContentPlaceHolderMaster share the hint "Extract
        /// ContentPlaceHolder" but move opposite parts of the page.
        /// </summary>
        public sealed class ExtractContentPlaceHolder {
            private ExtractContentPlaceHolder() {
            }
            
            public static string Description = "Moves the selected content from a .master page to a new .aspx file, placing it inside <asp:content> tags, and inserts a new <asp:contentplaceholder> tag at the extraction point inside the master page.";
            
            public static string Name = "Extract ContentPlaceHolder";

            public static string ActionHintText = "Extract ContentPlaceHolder";
        }

        /// <summary>
        /// Literal-only; Description spells out that content outside the selection moves to a new
        /// master page, the reverse of ExtractContentPlaceHolder.
        /// </summary>
        public sealed class ExtractContentPlaceHolderMaster {
            private ExtractContentPlaceHolderMaster() {
            }
            
            public static string Description = "Moves the content that is *outside* of the selection (in the active .aspx page) to a new master page, inserting a <asp:contentplaceholder> tag to reference the extracted content, and then wraps the selection in the aspx page with <asp:content> tags and adds a MasterPageFile attribute to link to the new master page.";

            public static string Name = "Extract ContentPlaceHolder (and create master page)";

            public static string ActionHintText = "Extract ContentPlaceHolder";
        }

        /// <summary>
        /// Literal-only. It differs from ExtractStyleID only in producing a class style instead of
        /// an ID style.
        /// </summary>
        public sealed class ExtractStyleClass {
            private ExtractStyleClass() {
            }

            public static string Description = "Converts an inline style to a named class style.";

            public static string Name = "Extract Style (class)";
        }

        /// <summary>
        /// Literal-only; the ID-style counterpart of ExtractStyleClass.
        /// </summary>
        public sealed class ExtractStyleID {
            private ExtractStyleID() {
            }

            public static string Description = "Converts an inline style to a named ID style.";

            public static string Name = "Extract Style (id)";
        }

        /// <summary>
        /// Literal-only pair.
        /// </summary>
        public sealed class ExtractToUserControl {
            private ExtractToUserControl() {
            }
            
            public static string Description = "Creates a UserControl for the selected block including content and dependent code.";
            
            public static string Name = "Extract UserControl";
        }

        /// <summary>
        /// Literal-only. CreateNew takes one argument and UseClass two: formatting UseClass with
        /// "Ext" and "s" gives "to Ext based on "s" param".
        /// </summary>
        public sealed class MakeExtensionMethod {

            public MakeExtensionMethod() {
            }

            public static string Name = "Make Extension";

            /// <summary>
            /// One placeholder: formatting with "s" gives "Create new class for "s" param".
            /// </summary>
            public static string CreateNew = "Create new class for \"{0}\" param";

            public static string UseClass = "to {0} based on \"{1}\" param";

            public static string Description = "Converts this method into an extension method for the type represented inside.";
        }

        /// <summary>
        /// Literal-only. Description limits availability to tags whose IDs conflict with other tag
        /// IDs.
        /// </summary>
        public sealed class MakeIdUnique {

            private MakeIdUnique() {
            }

            public static string ActionHintText = "Make ID Unique";

            public static string Description = "Makes an ID unique. Available on tags with IDs that conflict with other tag IDs.";

            public static string Name = "Make ID Unique";
        }

        /// <summary>
        /// Literal-only; Name and ActionHintText are equal.
        /// </summary>
        public sealed class MergeStyles {

            private MergeStyles() {
            }

            public static string ActionHintText = "Merge Styles";

            public static string Description = "Combines the selected styles into a single style.";

            public static string Name = "Merge Styles";
        }

        /// <summary>
        /// Literal-only. It differs from MoveStyleAttributesToThemeSID only by that class's SkinId
        /// wording, and both share the hint "Move Style to Theme".
        /// </summary>
        public sealed class MoveStyleAttributesToTheme {
            private MoveStyleAttributesToTheme() {
            }

            public static string ActionHintText = "Move Style to Theme";

            public static string Description = "Moves styling attributes from the active control to a theme.";

            public static string Name = "Move Style Attributes to Theme";
        }

        /// <summary>
        /// Literal-only; Name adds "(use SkinId)" to tell it apart from MoveStyleAttributesToTheme.
        /// </summary>
        public sealed class MoveStyleAttributesToThemeSID {
            private MoveStyleAttributesToThemeSID() {
            }

            public static string ActionHintText = "Move Style to Theme";
            
            public static string Description = "Moves styling attributes from the active control to a theme (using the SkinId attribute).";
            
            public static string Name = "Move Style Attributes to Theme (use SkinId)";
        }

        /// <summary>
        /// Literal-only. Description covers selected attributes and DescriptionAll covers all of
        /// them, while both share one Name and hint.
        /// </summary>
        public sealed class MoveStyleToCss {
            private MoveStyleToCss() {
            }

            public static string Description = "Moves selected styling attributes from the active control to a new CSS class and applies the class to the control.";

            public static string DescriptionAll = "Moves all styling attributes from the active control to a new CSS class and applies the class to the control.";

            public static string Name = "Move Style Attributes to CSS";

            public static string ActionHintText = "Move Attributes to CSS";
        }

        /// <summary>
        /// Literal-only; its hint "Move Attributes to CSS" is the same as MoveStyleToCss's.
        /// </summary>
        public sealed class MoveStyleToExternalCss {
            private MoveStyleToExternalCss() {
            }

            public static string Description = "Moves all styling attributes from the active control to a new CSS class in an external CSS file and applies the class to the control.";

            public static string Name = "Move Style Attributes to External CSS File";

            public static string ActionHintText = "Move Attributes to CSS";
        }

        /// <summary>
        /// Literal-only, including DeclareAtTarget with &lt;b&gt; markup and a TargetingTitle, the
        /// targeting pair that other classes load through keys.
        /// </summary>
        public sealed class MoveToCodeBehind {

            private MoveToCodeBehind() {
            }

            public static string Description = "Moves code located in <script> tags to the code-behind file.";

            public static string Name = "Move to Code-behind";

            public static string ActionHintText = "Move to Code-behind";
            
            public static string DeclareAtTarget = "<b>Move code</b> at target location.";
            public static string TargetingTitle = "Move to Code-behind -- Targeting";
            
        }

        /// <summary>
        /// Literal-only pair.
        /// </summary>
        public sealed class RemoveAttribute {
            private RemoveAttribute() {
            }
            
            public static string Description = "Removes this attribute.";
            
            public static string Name = "Remove Attribute";
        }

        /// <summary>
        /// Literal-only; the reverse of AddEndTag.
        /// </summary>
        public sealed class RemoveEndTag {

            private RemoveEndTag() {
            }

            public static string Description = "Removes the end tag and adds a terminator to the start tag.";

            public static string Name = "Remove End Tag";
        }

        /// <summary>
        /// Literal-only. The display name "Use Identity Operator" differs from the class name.
        /// Description maps "==" to "===" and "!=" to "!==".
        /// </summary>
        public sealed class RemoveValueComparisonOperator {

            private RemoveValueComparisonOperator() {
            }

            public static string Description = "Replaces the \"==\" operator with the \"===\" operator and the \"!=\" operator with the \"!==\" operator.";

            public static string Name = "Use Identity Operator";

            public static string ActionHintText = "Use Identity Operator";
        }
        
        /// <summary>
        /// Literal-only; the display name is "Remove Outer Tag", and the inner content is kept.
        /// </summary>
        public sealed class RemoveTag {

            private RemoveTag() {
            }

            public static string Description = "Removes a tag pair while preserving inner content.";

            public static string Name = "Remove Outer Tag";
        }

        /// <summary>
        /// Has no Name or Description field. MenuCaption and HintCaption both hold "Rename Style",
        /// and the two Description fields explain qualified versus universal selector matching.
        /// </summary>
        public sealed class RenameStyle {

            private RenameStyle() {
            }

            public static string MenuCaption = "Rename Style";

            public static string HintCaption = "Rename Style";

            public static string HintText = "Renames the active CSS style and all references.";

            /// <summary>
            /// States the qualified rule: element selectors must match exactly, and a bare class
            /// selector is renamed too.
            /// </summary>
            public static string DescriptionQualified = "The element selectors must match exactly. When there is only a class selector, it will be renamed as well.";
            
            public static string DescriptionUniversal = "All selectors are renamed, even if they have an element selector.";
        }

        /// <summary>
        /// Literal-only; its scope is all referenced files, while RenameStyleProject covers project
        /// files.
        /// </summary>
        public sealed class RenameStyleAll {

            private RenameStyleAll() {
            }

            public static string Description = "Renames the active CSS style and its references in all referenced files.";

            public static string Name = "Rename Style (in all referenced files)";
        }

        /// <summary>
        /// Literal-only; it is scoped to project files.
        /// </summary>
        public sealed class RenameStyleProject {

            private RenameStyleProject() {
            }

            public static string Description = "Renames the active CSS style and its references in project files.";

            public static string Name = "Rename Style (in project files)";
        }

        /// <summary>
        /// Literal-only; Name and ActionHintText are equal.
        /// </summary>
        public sealed class ReorderAttributes {

            private ReorderAttributes() {
            }

            public static string ActionHintText = "Reorder Attributes";

            public static string Description = "Rearranges the order of attributes for the active tag.";

            public static string Name = "Reorder Attributes";
        }

        /// <summary>
        /// Literal-only; Name and ActionHintText are equal.
        /// </summary>
        public sealed class SetCssClass {

            private SetCssClass() {
            }

            public static string ActionHintText = "Set CssClass";

            public static string Description = "Adds the CssClass attribute to selected controls.";

            public static string Name = "Set CssClass";
        }
        
        /// <summary>
        /// Literal-only; Description says the break happens at the caret, producing two styles.
        /// </summary>
        public sealed class SplitStyle {

            private SplitStyle() {
            }

            public static string ActionHintText = "Split Style";

            public static string Description = "Breaks an existing style at the caret into two styles.";

            public static string Name = "Split Style";
        }

        /// <summary>
        /// Literal-only pair.
        /// </summary>
        public sealed class SurroundWithTag {

            private SurroundWithTag() {
            }

            public static string Description = "Surrounds the active element with a new tag pair.";

            public static string Name = "Surround with Tag";
        }

        /// <summary>
        /// Literal-only. Description and DescriptionActiveElement hold the same text in separate
        /// fields, and DescriptionSelection swaps in "the selection".
        /// </summary>
        public sealed class SurroundWithUpdatePanel {

            private SurroundWithUpdatePanel() {
            }

            public static string Description = "Surrounds the active element with an ASP.NET Ajax UpdatePanel.";

            public static string Name = "Surround with UpdatePanel";

            public static string DescriptionSelection = "Surrounds the selection with an ASP.NET Ajax UpdatePanel.";

            public static string DescriptionActiveElement = "Surrounds the active element with an ASP.NET Ajax UpdatePanel.";
        }

        public sealed class ToggleViewState {

            private ToggleViewState() {
            }

            public static string ActionHintText = "Toggle ViewState";

            public static string Description = "Adds an EnableViewState attribute or inverts the value of the existing attribute.";

            public static string Name = "Toggle ViewState";
        }

        public sealed class ToggleViewStateForAllControls {

            private ToggleViewStateForAllControls() {
            }

            public static string ActionHintText = "Toggle ViewState";

            public static string Description = "Adds an EnableViewState attribute or inverts the value of the existing attribute for all controls on the Web Form.";

            public static string Name = "Toggle ViewState (all Controls)";
        }

        /// <summary>
        /// Holds two HTML comment literals. Because they are wrapped in &lt;!-- and --&gt;,
        /// inserting either into markup adds a comment and no visible content.
        /// </summary>
        public sealed class AspStrings {

            private AspStrings() {
            }

            public static string SelectionGoesHere = "<!-- Selection goes here -->";

            public static string ActiveElementGoesHere = "<!-- Active element goes here -->";
        }
        
        /// <summary>
        /// Literal-only pair.
        /// </summary>
        public sealed class ExtractToXamlTemplate {

            private ExtractToXamlTemplate() {
            }
            
            public static string Description = "Moves this template to the resource section of the file.";
            
            public static string Name = "Extract to XAML Template";
        }

        /// <summary>
        /// Literal-only. PrefixWord ends in an underscore and PrefixSymbol does not, so "Word_" +
        /// "Hello" gives "Word_Hello" but "Symbol" + "1" gives "Symbol1".
        /// </summary>
        public sealed class ExtractToXamlResource {
            private ExtractToXamlResource() {
            }
            
            public static string Description = "Extracts this string to a XAML resource file.";
            
            public static string Name = "Extract to XAML Resource";

            public static string CreateNewFile = "Create new file...";

            public static string CreateNewFileDescription = "Create new resource file.";

            public static string UseExistsFile = "Create resource tag in this file.";

            public static string ActionHintText = "Extract to XAML";

            /// <summary>
            /// Contains a double space before the literal; spacing inside source has no effect on
            /// the value "Word_".
            /// </summary>
            public static string PrefixWord =  "Word_";

            public static string PrefixSymbol = "Symbol";
        }

        /// <summary>
        /// Literal-only; the replace-all counterpart of ExtractToXamlResource.
        /// </summary>
        public sealed class ExtractToXamlResourceReplaceAll {
            private ExtractToXamlResourceReplaceAll() {
            }
            
            public static string Description = "Extracts all matching strings in the file to a XAML resource file.";
            
            public static string Name = "Extract to XAML Resource (replace all)";
        }

        /// <summary>
        /// Literal-only. UseKeyFrom takes two arguments: formatting with "Title" and "App.xaml"
        /// gives "Use key "Title" from App.xaml".
        /// </summary>
        public sealed class ReplaceWithXamlResource {
            private ReplaceWithXamlResource() {
            }

            public static string Description = "Replaces this string with an existing XAML resource.";

            public static string Name = "Replace with XAML Resource";

            public static string UseKeyFrom = "Use key \"{0}\" from {1}";

            public static string ActionHintText = "Replace with XAML";
        }
        
        /// <summary>
        /// Uses keys 136 and 137 for the two labels.
        /// </summary>
        public sealed class CodeDifference {

            private CodeDifference() {
            }

            public static string NewLinesLabelText = DevExpress.ZenmeRix.Localization.Loc.GetString(136, "New Lines");

            public static string DeletedLinesLabelText = DevExpress.ZenmeRix.Localization.Loc.GetString(137, "Deleted Lines");
        }

        /// <summary>
        /// Uses keys 138 to 153 and 190. CanNotBeCheckedOutMessage joins two keyed strings, and
        /// ProgressBarTemplate takes two format arguments.
        /// </summary>
        public sealed class TextReplacer {
            private TextReplacer() {
            }

            public static string LockedFilesTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(138, "This File is Locked");

            public static string LockedFileShortInformation = DevExpress.ZenmeRix.Localization.Loc.GetString(139, "This file is locked (click icon for more information)");

            public static string SourceControlTitle = DevExpress.ZenmeRix.Localization.Loc.GetString(140, "This file is under SourceControl");

            /// <summary>
            /// Built from two GetString calls, keys 141 and 143, joined by "\r\n\r\n", which leaves
            /// one blank line between them. Each part can be translated separately, but the
            /// separator stays fixed.
            /// </summary>
            public static string CanNotBeCheckedOutMessage = DevExpress.ZenmeRix.Localization.Loc.GetString(141, "Changes will be made to the local copy and should be merged into version control at a later time.") + "\r\n\r\n" +
                                                    DevExpress.ZenmeRix.Localization.Loc.GetString(143, "You may also continue to wait until unavailable documents are checked-in by team members (or otherwise become available through version control)");

            public static string CheckOutMessage = DevExpress.ZenmeRix.Localization.Loc.GetString(144, "This document will be checked out");

            public static string WrongLocationMessage = DevExpress.ZenmeRix.Localization.Loc.GetString(145, "Location of this replacement was corrupted");

            /// <summary>
            /// Two placeholders: formatting with 3 and 10 gives "Target: 3 of 10". Fewer than two
            /// arguments makes String.Format throw FormatException.
            /// </summary>
            public static string ProgressBarTemplate = DevExpress.ZenmeRix.Localization.Loc.GetString(190, "Target: {0} of {1}");

            public static string Title = DevExpress.ZenmeRix.Localization.Loc.GetString(146, "Replace call");

            public static string ShowNextDescription = DevExpress.ZenmeRix.Localization.Loc.GetString(147, "Show next call.");

            public static string ShowPreviousDescription = DevExpress.ZenmeRix.Localization.Loc.GetString(148, "Show previous call.");

            /// <summary>
            /// Accept, AcceptAll, Stop, Suspend and Resume each have their own key, from 149 to
            /// 153, paired with ShowNext and ShowPrevious on 147 and 148.
            /// </summary>
            public static string AcceptDescription = DevExpress.ZenmeRix.Localization.Loc.GetString(149, "Replace this call.");

            public static string AcceptAllDescription = DevExpress.ZenmeRix.Localization.Loc.GetString(150, "Replace all calls.");

            public static string StopDescription = DevExpress.ZenmeRix.Localization.Loc.GetString(151, "Stop replace.");

            public static string SuspendDescription = DevExpress.ZenmeRix.Localization.Loc.GetString(152, "Suspend replace.");

            public static string ResumeDescription = DevExpress.ZenmeRix.Localization.Loc.GetString(153, "Resume replace.");
        }

        /// <summary>
        /// Uses keys 188, 189, 191 and 192.
        /// </summary>
        public sealed class ShortCutHint {

            private ShortCutHint() {
            }

            public static string Key = DevExpress.ZenmeRix.Localization.Loc.GetString(188, "Key");

            public static string Behavior = DevExpress.ZenmeRix.Localization.Loc.GetString(189, "Behavior");

            /// <summary>
            /// The braces do not form a numbered format item, so String.Format would throw
            /// FormatException if given this text as its format.
            /// </summary>
            public static string UndefinedText = DevExpress.ZenmeRix.Localization.Loc.GetString(191, "{undefined}");

            /// <summary>
            /// Padded with spaces on both sides, so "Ctrl+A" + OrText + "Ctrl+B" reads "Ctrl+A or
            /// Ctrl+B".
            /// </summary>
            public static string OrText = DevExpress.ZenmeRix.Localization.Loc.GetString(192, " or ");
        }

        /// <summary>
        /// Uses keys 154 to 156, one caption each for the checked, unchecked and disabled row
        /// states.
        /// </summary>
        public sealed class SCCDialogLegend {

            private SCCDialogLegend() {
            }

            public static string CheckedRowCaption = DevExpress.ZenmeRix.Localization.Loc.GetString(154, "Check out");

            public static string UnCheckedRowCaption = DevExpress.ZenmeRix.Localization.Loc.GetString(155, "Leave in source control (work on local copy)");

            public static string DisabledRowCaption = DevExpress.ZenmeRix.Localization.Loc.GetString(156, "Unavailable (checked out to another developer)");
        }

        /// <summary>
        /// Uses keys 157 to 167. FilesSoFar and the Num fields take one format argument each.
        /// </summary>
        public sealed class ReferencesWindow {

            private ReferencesWindow() {
            }

            public static string Title = DevExpress.ZenmeRix.Localization.Loc.GetString(157, "References");

            public static string StatusFindingReferences = DevExpress.ZenmeRix.Localization.Loc.GetString(158, "Finding references...");

            public static string StatusReplacingReferences = DevExpress.ZenmeRix.Localization.Loc.GetString(159, "Replacing references...");

            public static string StatusWaitingForUnavailableFiles = DevExpress.ZenmeRix.Localization.Loc.GetString(160, "Waiting for unavailable files...");

            public static string StatusCheckingOutLockedFiles = DevExpress.ZenmeRix.Localization.Loc.GetString(161, "Checking out locked files...");

            /// <summary>
            /// One placeholder: formatting with 4 gives "(4 files)". A count of 1 would read "(1
            /// files)", which is why OneFileSoFar exists.
            /// </summary>
            public static string FilesSoFar = DevExpress.ZenmeRix.Localization.Loc.GetString(162, "({0} files)");

            /// <summary>
            /// Has no placeholder, so it must be used as-is and not passed format arguments
            /// expecting a number.
            /// </summary>
            public static string OneFileSoFar = DevExpress.ZenmeRix.Localization.Loc.GetString(163, "(1 file)");

            /// <summary>
            /// NumUnavailable, NumLocked, NumReady and NumChanged each take one argument:
            /// formatting with 2 gives "2 unavailable".
            /// </summary>
            public static string NumUnavailable = DevExpress.ZenmeRix.Localization.Loc.GetString(164, "{0} unavailable");

            public static string NumLocked = DevExpress.ZenmeRix.Localization.Loc.GetString(165, "{0} locked");

            public static string NumReady = DevExpress.ZenmeRix.Localization.Loc.GetString(166, "{0} ready");

            public static string NumChanged = DevExpress.ZenmeRix.Localization.Loc.GetString(167, "{0} changed");
        }

        /// <summary>
        /// Uses keys 168 and 169: one text for breaking every link, one for breaking only the
        /// current link.
        /// </summary>
        public sealed class LinkedIdentifiers {

            private LinkedIdentifiers() {
            }

            public static string BreakAllLinks = DevExpress.ZenmeRix.Localization.Loc.GetString(168, "Break all Links");

            public static string BreakThisLink = DevExpress.ZenmeRix.Localization.Loc.GetString(169, "Break this Link");
        }
    }
}
