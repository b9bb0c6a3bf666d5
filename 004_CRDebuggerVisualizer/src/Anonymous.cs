/*
 * Declares the shared types of a debugger visualizer: enums for debug events, evaluation and
 * attribute flags, processing stages and statement entry points; interfaces for adornments, the
 * debugger context, call stacks, expression processing and results, and rendering strategies; and,
 * in the Options namespace, constant color names with their descriptions. No member here has a
 * body, so all behavior lives in implementers, but the signatures fix how the parts connect.
 * IDebuggerVisualizerEngine.ProcessContext and
 * IDebuggerContextProcessorsProvider.ExecuteProcessors take the same context, scope flag and
 * ContextProcessingReason, and both expose a ContextProcessed event with the same argument type.
 * Each IDebuggerContextProcessor receives a ProcessingStage with the context. Expression results
 * are evaluated through an IExpressionEvaluator, which every IStackFrame is, and rendered through
 * IColorOptions.
 */
using System;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.CallStack;
using DevExpress.CodeRush.StructuralParser;
namespace CR_DebuggerVisualizer {
  /// <summary>
  /// Members have no explicit values, so they number from 0 in declaration order (ActivateDocument
  /// = 0, BreakEvent = 2). Inserting or reordering a member shifts every later value, which matters
  /// wherever these values are stored or compared as integers.
  /// </summary>
  public enum DebugEventType {
    ActivateDocument,
    BeforeSymbolSearch,
    BreakEvent,
    BreakpointBound,
    BreakpointError,
    BreakpointEvent,
    BreakpointUnbound,
    CanStop,
    CurrentThreadChanged,
    DocumentText,
    EngineCreate,
    EntryPoint,
    Error,
    Event,
    EventCallback,
    Exception,
    ExpressionDirty,
    ExpressionEvaluationComplete,
    FindSymbol,
    InterceptExceptionComplete,
    LoadComplete,
    Message,
    ModuleLoad,
    NoSymbols,
    OutputString,
    Port,
    ProcessCreate,
    ProcessDestroy,
    ProgramCreate,
    ProgramDestroy,
    ProgramDestroyFlags,
    ProgramNameChanged,
    PropertyCreate,
    PropertyDestroy,
    ReturnValue,
    SettingsCallback,
    StepComplete,
    SymbolSearch,
    ThreadCreate,
    ThreadDestroy,
    ThreadNameChanged,
    StatementChanged,
    AfterStatement,
    ProcessContinue,
    /// <summary>
    /// Unknown is 44, not 0, so a default-initialized DebugEventType reads as ActivateDocument
    /// rather than Unknown.
    /// </summary>
    Unknown,
    EnterBreakMode,
    ExitBreakMode,
  }
  /// <summary>
  /// The default value is Started (0), so an unassigned field of this type reads as Started, not
  /// Stopped.
  /// </summary>
  public enum EngineState {
    Started,
    Stopped,
  }
  /// <summary>
  /// Passed as the reason argument of IExpressionResult.Evaluate.
  /// </summary>
  public enum EvaluateExpressionReason {
    CurrentStatementEnter,
    CurrentStatementLeave,
    VariableValueChanged,
    ManualRefresh,
    RestoreOriginalValue,
  }
  /// <summary>
  /// Each option is its own bit, so options combine with OR: AllowSideEffects | NoQuotes is 9. None
  /// is 0, and HasFlag(None) is true for every value, so "no options" must be tested with equality.
  /// </summary>
  [Flags()] public enum EvaluationOptions {
    None = 0,
    AllowSideEffects = 1,
    CanCallToString = 2,
    UseClrTypeNames = 4,
    NoQuotes = 8,
    DereferenceForString = 16,
  }
  /// <summary>
  /// Returned by IFocusableAdornment.Focus; NotFocused is 0 and so is the default.
  /// </summary>
  public enum ExpressionTreeNodeFocus {
    NotFocused,
    Focused,
    ChildFocused,
  }
  /// <summary>
  /// CreatesValueAdornments reports a capability of the factory as a property, so callers can check
  /// it without calling Create.
  /// </summary>
  public interface IAdornmentFactory {
    bool CreatesValueAdornments {get;}
    DevExpress.ZenmeRix.Adornments.TextDocumentAdornment Create();
  }
  public interface IBooleanAdornment {
    SourceRange Range {get;}
    bool Value {get;}
  }
  /// <summary>
  /// Both the stack and each IStackFrame it yields are IDisposable. The indexer, FrameCount and
  /// FirstFrame give random access next to enumeration. UnwindTo returns an ICallStack, so callers
  /// must use the returned value for the unwound stack.
  /// </summary>
  public interface ICallStack : IDisposable, System.Collections.Generic.IEnumerable<IStackFrame> {
    IStackFrame FirstFrame {get;}
    int FrameCount {get;}
    IStackFrame this[int index] {get;}
    ICallStack UnwindTo(int frameNumber);
  }
  /// <summary>
  /// Every method returns code as a string and takes an IDeclarationCache. Parenthesize and Negate
  /// take code that is already generated, so they can be applied to the output of GenerateValue or
  /// GenerateExpression.
  /// </summary>
  interface ICodeGenerator {
    string GenerateValue(IRuntimeValue value, IDeclarationCache declarationCache);
    string GenerateExpression<TExpression>(TExpression expression, IDeclarationCache cache);
    string Parenthesize(string templatedCode, IDeclarationCache cache);
    string Negate(string templatedCode, IDeclarationCache cache);
  }
  interface ICodeSubstitution {
    string Code {get;}
  }
  /// <summary>
  /// Level and IsConclusive are read together with Range; the same Range and Level pair appears on
  /// IFocusableAdornment and IValueAdornment.
  /// </summary>
  public interface IConclusiveBooleanAdornment {
    SourceRange Range {get;}
    int Level {get;}
    bool IsConclusive {get;}
  }
  /// <summary>
  /// Equality comes through IEquatable&lt;IDebugScope&gt;, so implementers decide what makes two
  /// scopes equal. The start and end trace line and column pairs are separate values next to Range
  /// and FileName. IsSentinel and SentinelId sit beside Id.
  /// </summary>
  public interface IDebugScope : IEquatable<IDebugScope> {
    int Id {get;}
    int SentinelId {get;}
    string Name {get;}
    SourceRange Range {get;}
    int StartTraceLine {get;}
    int StartTraceColumn {get;}
    int EndTraceLine {get;}
    int EndTraceColumn {get;}
    string FileName {get;}
    bool IsSentinel {get;}
  }
  /// <summary>
  /// Bundles editor state (file, document, active element and member, script and markup contexts)
  /// with debugger state (scope, call stack, frame, locals, expression trees) for one stop. Clone
  /// returns another IDebuggerContext, and both the original and the clone are IDisposable.
  /// </summary>
  interface IDebuggerContext : IDisposable {
    IVSDebuggerEngine VSDebugger {get;}
    SourceFile File {get;}
    TextDocument TextDocument {get;}
    LanguageElement ActiveElement {get;}
    Member ActiveMember {get;}
    AspCodeEmbedding ActiveAspCode {get;}
    AnonymousMethodExpression ActiveAnonymousMethod {get;}
    HtmlScriptDefinition ActiveHtmlScript {get;}
    HtmlElement ActiveHtmlElement {get;}
    SourceFile ActiveScriptFile {get;}
    MarkupExtensionExpression ActiveXamlBinding {get;}
    IDebugScope Scope {get;}
    SourceRange StatementRange {get;}
    SourceRange ArgumentsRange {get;}
    int ActiveLine {get;}
    ICallStack CallStack {get;}
    IStackFrame StackFrame {get;}
    bool CanProcessPreviousFrame {get;}
    System.Collections.Generic.IEnumerable<LanguageElement> GetElements(SourceRange range);
    /// <summary>
    /// The cached argument and local getters sit beside GetVariableValue; all three look up an
    /// IRuntimeValue by name.
    /// </summary>
    IRuntimeValue GetCachedArgumentValue(string name);
    IRuntimeValue GetCachedLocalValue(string name);
    IRuntimeValue GetVariableValue(string name);
    DebugExceptionInfo GetExceptionInfo();
    System.Collections.Generic.IEnumerable<DebugLocalInfo> GetArgumentsInfo();
    System.Collections.Generic.IEnumerable<DebugLocalInfo> GetLocalsInfo();
    System.Collections.Generic.IEnumerable<DebugLocalInfo> GetActiveLocalsInfo();
    /// <summary>
    /// This overload takes a previous result of GetActiveLocalsInfo or GetLocalsInfo, so the caller
    /// can supply the locals it already holds.
    /// </summary>
    System.Collections.Generic.IEnumerable<DebugLocalInfo> GetActiveLocalsInfo(System.Collections.Generic.IEnumerable<DebugLocalInfo> previousLocals);
    System.Collections.Generic.IEnumerable<ExpressionTree> GetExpressionTrees();
    System.Collections.Generic.IEnumerable<ExpressionTree> GetActiveExpressionTrees();
    /// <summary>
    /// Like the locals overload, this takes a previous set of expression trees supplied by the
    /// caller.
    /// </summary>
    System.Collections.Generic.IEnumerable<ExpressionTree> GetActiveExpressionTrees(System.Collections.Generic.IEnumerable<ExpressionTree> previousExpressionTrees);
    IEvaluationResult EvaluateExpression(string expression, EvaluationOptions options);
    /// <summary>
    /// The IExpressionResultFactory lets the caller choose how results for the tree's expressions
    /// are created.
    /// </summary>
    ExpressionTree GetKnownTopExpressionTree(SourceRange expressionRange, IExpressionResultFactory resultFactory);
    IDeclarationCache GetDeclarationCache();
    /// <summary>
    /// The overload with a statement range saves the state against an explicit range instead of the
    /// context's own.
    /// </summary>
    void SaveExpansionState(ExpressionTree tree, TextDocument document);
    void SaveExpansionState(ExpressionTree tree, TextDocument document, SourceRange statementRange);
    /// <summary>
    /// Pairs with SaveExpansionState for the same tree and document.
    /// </summary>
    void RestoreExpansionState(ExpressionTree tree, TextDocument document);
    IDebuggerContext Clone();
  }
  /// <summary>
  /// ProcessContext receives the stage, the context and two change flags, and returns a
  /// DebugContextProcessorResult. NeedRefresh carries only EventArgs, so handlers learn that a
  /// refresh is wanted but not why. CleanUp is also reachable for all processors through
  /// IDebuggerContextProcessorsProvider.CleanUpProcessors.
  /// </summary>
  interface IDebuggerContextProcessor {
    string Name {get;}
    DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged);
    void CleanUp();
    event EventHandler NeedRefresh;
  }
  /// <summary>
  /// Processors exposes the processors as a read-only sequence; ContextProcessed uses the same
  /// argument type as the engine's event.
  /// </summary>
  interface IDebuggerContextProcessorsProvider {
    void CleanUpProcessors();
    void ExecuteProcessors(IDebuggerContext context, bool scopeChanged, ContextProcessingReason reason);
    System.Collections.Generic.IEnumerable<IDebuggerContextProcessor> Processors {get;}
    event EventHandler<DebuggerContextProcessedEventArgs> ContextProcessed;
  }
  /// <summary>
  /// Extends IDebugVisualizerEngine. The provider is supplied through
  /// SetDebuggerContextProcessorsProvider instead of a constructor, so callers that depend on it
  /// must set it before calling ProcessContext.
  /// </summary>
  interface IDebuggerVisualizerEngine : IDebugVisualizerEngine {
    event EventHandler<DebuggerContextProcessedEventArgs> ContextProcessed;
    void ProcessContext(IDebuggerContext context, bool scopeChanged, ContextProcessingReason reason);
    void ResetState();
    void SetDebuggerContextProcessorsProvider(IDebuggerContextProcessorsProvider provider);
  }
  /// <summary>
  /// FindDeclaration maps an element to its declaration; nearly every code generation and
  /// expression method here takes this cache.
  /// </summary>
  public interface IDeclarationCache {
    IElement FindDeclaration(IElement element);
  }
  /// <summary>
  /// BindToCode ties the location to the code through the given edit point factory, and
  /// UnbindFromCode is its counterpart; Range is read while bound.
  /// </summary>
  public interface IElementLocation {
    SourceRange Range {get;}
    void BindToCode(IDisposableEditPointFactory editPointFactory);
    void UnbindFromCode();
  }
  /// <summary>
  /// Range is the only member.
  /// </summary>
  public interface IEpseAdornment {
    SourceRange Range {get;}
  }
  /// <summary>
  /// EvaluateExpression takes both the code to evaluate and the source code. These match
  /// IExpressionResult.GetCodeToEvaluate and SourceCode, so the evaluator can tell what ran from
  /// what the user wrote.
  /// </summary>
  public interface IExpressionEvaluator {
    IEvaluationResult EvaluateExpression(string codeToEvaluate, string sourceCode, EvaluationOptions options);
    IEvaluationResult EvaluateVariable(string variable, EvaluationOptions options);
  }
  /// <summary>
  /// Each method is generic per call, so one instance can accept any expression type.
  /// IExpressionProcessor&lt;TExpression&gt; fixes the type once for the whole interface.
  /// </summary>
  interface IExpressionProcessor {
    void Expand<T>(ExpressionInfo info, T expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger);
    /// <summary>
    /// Takes the engine as well as the cache, unlike CanBeVisualized, so whether an expression is a
    /// valid top expression may depend on the debugger engine.
    /// </summary>
    bool IsValidTopExpression<T>(T expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger);
    bool CanBeVisualized<T>(T expression, IDeclarationCache cache);
    ExpressionInfo GetExpressionInfo<T>(T expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger);
  }
  interface IExpressionProcessor<TExpression> {
    void Expand(ExpressionInfo info, TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger);
    bool IsValidTopExpression(TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger);
    bool CanBeVisualized(TExpression expression, IDeclarationCache cache);
    ExpressionInfo GetExpressionInfo(TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger);
  }
  /// <summary>
  /// Registration keys on the type argument T and lookup on a runtime Type, so a processor
  /// registered for T is the one expected from GetExpressionProcessor(typeof(T)).
  /// </summary>
  interface IExpressionProcessorsProvider {
    void RegisterExpressionProcessor<T>(IExpressionProcessor processor);
    IExpressionProcessor GetExpressionProcessor(Type expressionType);
  }
  /// <summary>
  /// Holds one expression's evaluation state. Initialize copies from another result, Evaluate fills
  /// the value using the evaluator, engine, cache, reason and options, Clear resets it, and Changed
  /// is raised with plain EventArgs. The Is and Evaluated flags are separate booleans, so several
  /// can be true together, for example IsEvaluated with EvaluatedWithSideEffects.
  /// </summary>
  interface IExpressionResult {
    event EventHandler Changed;
    void Initialize(IExpressionResult result);
    void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, EvaluationOptions options);
    string GetValueAsCode(IVSDebuggerEngine vsDebugger, IDeclarationCache cache);
    string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache);
    string SourceCode {get;}
    System.Collections.Generic.IEnumerable<FormattedString> Format(IColorOptions options);
    /// <summary>
    /// The isConclusiveBoolean overload lets the same result be formatted differently when shown as
    /// a conclusive boolean.
    /// </summary>
    System.Collections.Generic.IEnumerable<FormattedString> Format(IColorOptions options, bool isConclusiveBoolean);
    void Clear();
    IRuntimeValue GetRuntimeValue();
    string Value {get;}
    string Type {get;}
    string ClrType {get;}
    bool IsEvaluated {get;}
    bool IsModified {get;}
    bool EvaluatedWithSideEffects {get;}
    bool EvaluationThrewException {get;}
    bool EvaluatedWithError {get;}
    bool IsNullValue {get;}
    bool IsBooleanTrueValue {get;}
    bool IsBooleanFalseValue {get;}
    bool IsMeaningfulValue {get;}
    bool IsMeaningful(string value);
    /// <summary>
    /// EvaluationWaitingForSecondPhase and EvaluationDependsOnParent report that the value is not
    /// final after one Evaluate call.
    /// </summary>
    bool EvaluationWaitingForSecondPhase {get;}
    bool EvaluationDependsOnParent {get;}
    bool ReferencesVariable {get;}
  }
  interface IExpressionResultFactory {
    /// <summary>
    /// canAutomaticallyEvaluateWithDebugger is chosen per result when it is created.
    /// </summary>
    IExpressionResult CreateResult(ExpressionInfo expressionInfo, bool canAutomaticallyEvaluateWithDebugger);
  }
  /// <summary>
  /// Adds three ranges on top of IElementLocation: preferred, safe and variable declaration.
  /// </summary>
  interface IExpressionValueLocation : IElementLocation {
    SourceRange PreferredRange {get;}
    SourceRange SafeRange {get;}
    SourceRange VariableDeclarationRange {get;}
  }
  public interface IFocusableAdornment {
    SourceRange Range {get;}
    int Level {get;}
    ExpressionTreeNodeFocus Focus {get;}
  }
  /// <summary>
  /// Extends IExpressionResult with separate current and future values, each with its own modified
  /// flag and runtime value; DrawCurrentAndFutureValues says whether both are shown.
  /// </summary>
  interface IHaveCurrentAndFutureValues : IExpressionResult {
    bool DrawCurrentAndFutureValues {get;}
    string CurrentValue {get;}
    string FutureValue {get;}
    bool IsModifiedCurrentValue {get;}
    bool IsModifiedFutureValue {get;}
    IRuntimeValue GetCurrentRuntimeValue();
    IRuntimeValue GetFutureRuntimeValue();
  }
  /// <summary>
  /// Merge takes another location and folds it into this one. IElementLocation is also reached
  /// through IExpressionValueLocation, so naming it again adds no members.
  /// </summary>
  interface IMergeableExpressionValueLocation : IExpressionValueLocation, IElementLocation {
    void Merge(IExpressionValueLocation other);
  }
  interface INextStatementVisitor {
    /// <summary>
    /// firstCheck and entryPoint tell the visitor how it was reached (for example FailedCondition
    /// or CloseBrace) when searching from startElement.
    /// </summary>
    NextStatementResult FindNextStatement(LanguageElement startElement, LanguageElement visitedElement, StatementEntryPoint entryPoint, bool firstCheck);
  }
  /// <summary>
  /// Location gives the adornment's rectangle; the three flags control placement on a transformed
  /// line.
  /// </summary>
  interface IRequireLineTransformation {
    bool ShowOnTransformedLine {get;}
    bool ArrangeHorizontally {get;}
    bool NeedsAdditionalBottomGap {get;}
    AdornmentRect Location {get;}
  }
  /// <summary>
  /// Every stack frame is an IExpressionEvaluator, so expressions and variables are evaluated in
  /// the context of a chosen frame.
  /// </summary>
  public interface IStackFrame : IExpressionEvaluator, IDisposable {
    string Language {get;}
    string Module {get;}
    string Name {get;}
    string FileName {get;}
    SourceRange StatementRange {get;}
    System.Collections.Generic.IList<ParameterInfo> Arguments {get;}
    StackLineInfo StackLineInfo {get;}
    bool HasDocumentContext {get;}
    /// <summary>
    /// compareArguments chooses whether Arguments take part in the comparison.
    /// </summary>
    bool IsSame(IStackFrame otherFrame, bool compareArguments);
  }
  public interface IStackLineIssue {
    StackLineInfo LineInfo {get;}
    SourceRange Range {get;}
  }
  /// <summary>
  /// Builds test code from a TestFixture. BuildTestFileElements returns the chosen test type
  /// through its out parameter, and BuildTestTypeElements takes a test type, so the file call can
  /// supply the type that the second call fills.
  /// </summary>
  interface ITestBuilder {
    bool SupportsMultipleTestsPerFixture {get;}
    NamingConvention NamingConvention {get;}

    /// <summary>
    /// testType is an out parameter and is always assigned when the method returns normally.
    /// </summary>
    System.Collections.Generic.IEnumerable<LanguageElement> BuildTestFileElements(TestFixture fixture, out TypeDeclaration testType);
    System.Collections.Generic.IEnumerable<LanguageElement> BuildTestTypeElements(TestFixture fixture, TestGeneratorOptions options, TypeDeclaration testType, TestToGenerate testToGenerate);
    string GetTestTypeName(string testedTypeName, string testedMethodName);
    string GetTestMethodName(string testedTypeName, string testedMethodName);
  }
  public interface ITileAdornment {
    object Data {get;}
  }
  /// <summary>
  /// ContainsHorizontalAdornments returns Intersection flags for a column span on one line of a
  /// view, so a caller can learn whether adornments overlap its start, its end, both, or cannot
  /// tell.
  /// </summary>
  interface IVisualInfoCache {
    Intersection ContainsHorizontalAdornments(TextView view, int line, int startColumnOffset, int endColumnOffset);
    LineTransformation GetLineTransformation(int line);
    System.Collections.Generic.IEnumerable<ElementVisualInfo> GetVisualInfos();
  }
  /// <summary>
  /// Both methods write into the VisualInfoUpdate passed in and read the cache, so callers create
  /// the update and apply it afterwards.
  /// </summary>
  interface IVisualInfoDisplayStrategy {
    void CollectExpressionValues(VisualInfoUpdate result, IVisualInfoCache cache, CurrentRanges currentRanges, DebuggerVisualizerOptions options, bool showHiddenValueAdornments);
    void CollectLineTransformations(VisualInfoUpdate result, IVisualInfoCache cache);
  }
  /// <summary>
  /// Backed by byte with explicit values 0 to 6, so its values stay the same if members are
  /// reordered.
  /// </summary>
  public enum IconImage : byte {
    TrueBranch = 0,
    FalseBranch = 1,
    NextStep = 2,
    LoopIterator = 3,
    Purple = 4,
    Red = 5,
    Two = 6,
  }
  /// <summary>
  /// Inclusive is Start | End, which is 3, meaning both ends overlap. Unknown is a separate bit
  /// (4), so a value can carry it alongside Start or End.
  /// </summary>
  [Flags()] enum Intersection {
    None = 0,
    Start = 1,
    End = 2,
    Inclusive = Start | End,
    Unknown = 4,
  }
  /// <summary>
  /// Two independent bits: UseAnimation | ApplyImmediately is 3.
  /// </summary>
  [Flags()] enum LineTransformOptions {
    None = 0,
    UseAnimation = 1,
    ApplyImmediately = 2,
  }
  public enum MemberPosition {
    UsePicker,
    FirstTestMethod,
    LastTestMethod,
  }
  /// <summary>
  /// BitwiseAnd and BitwiseOr are separate members from Bitwise, so a check for Bitwise does not
  /// match them.
  /// </summary>
  public enum OperatorFamily {
    None,
    Addition,
    Multiplication,
    BooleanAnd,
    BooleanOr,
    Comparison,
    Modulo,
    Bitwise,
    BitwiseAnd,
    BitwiseOr,
  }
  /// <summary>
  /// Passed with each IDebuggerContextProcessor.ProcessContext call.
  /// </summary>
  public enum ProcessingStage {
    PreviousStatement,
    CurrentStatement,
    StatementChanged,
    AfterStatement,
  }
  /// <summary>
  /// Unknown is 0, the value with no bits set, so it must be tested with equality; HasFlag(Unknown)
  /// is true for every value. The other members are single bits and combine, for example Pure |
  /// PureTree is 5.
  /// </summary>
  [Flags()] enum Purity {
    Unknown = 0,
    Pure = 1,
    NotPure = 2,
    PureTree = 4,
    CannotEvaluateWithDebugger = 8,
    CannotBeCleared = 16,
    CannotBeClearedPerSideEffectSettings = 32,
  }
  /// <summary>
  /// Passed to INextStatementVisitor.FindNextStatement to say how the visitor arrived at the
  /// element being checked.
  /// </summary>
  public enum StatementEntryPoint {
    PreviousStatement,
    LastChild,
    OpenBrace,
    CloseBrace,
    Initializer,
    Initializer2,
    PassedCondition,
    FailedCondition,
    UnknownCondition,
    Incrementor,
    Variable,
    Keyword,
    Start,
  }
  /// <summary>
  /// Backed by uint so that Infinite can be uint.MaxValue (0xFFFFFFFF, 4294967295), which a signed
  /// int enum could not hold.
  /// </summary>
  enum Timeout : uint {
    Default = 5000,
    Infinite = uint.MaxValue,
  }
  /// <summary>
  /// Not a flags enum: a value is exactly one of the two modes.
  /// </summary>
  enum TreeBuilderOptions {
    FullTree,
    TopNodeOnly,
  }
  /// <summary>
  /// Backed by uint with one bit per flag; the values 0x1 and 0x20 are not defined. The enum has no
  /// [Flags] attribute, so combined values print as numbers from ToString, though bitwise
  /// operations still work.
  /// </summary>
  enum enum_EVALFLAGS110 : uint {
    EVAL110_RETURNVALUE = 0x00000002,
    EVAL110_NOSIDEEFFECTS = 0x00000004,
    EVAL110_ALLOWBPS = 0x00000008,
    EVAL110_ALLOWERRORREPORT = 0x00000010,
    EVAL110_FUNCTION_AS_ADDRESS = 0x00000040,
    EVAL110_NOFUNCEVAL = 0x00000080,
    EVAL110_NOEVENTS = 0x00001000,
    EVAL110_DESIGN_TIME_EXPR_EVAL = 0x00002000,
    EVAL110_ALLOW_IMPLICIT_VARS = 0x00004000,
    EVAL110_FORCE_EVALUATION_NOW = 0x00008000,
    EVAL110_NO_IL_INTERPRETER_DEPRECATED = 0x00010000,
    EVAL110_ALLOW_FUNC_EVALS_EVEN_IF_NO_SIDE_EFFECTS = 0x00020000,
    EVAL110_ALLOW_THREADSLIPPING = 0x00040000,
    EVAL110_SHOW_VALUERAW = 0x00080000,
    EVAL110_FORCE_REAL_FUNCEVAL = 0x00100000,
    EVAL110_ILINTERPRETER_BEING_USED = 0x00200000,
    /// <summary>
    /// None110 is 0, and testing for it needs equality, since every value contains zero bits.
    /// </summary>
    None110 = 0,
    /// <summary>
    /// An alias for EVAL110_ALLOW_FUNC_EVALS_EVEN_IF_NO_SIDE_EFFECTS (0x00020000). With two names
    /// on one value, ToString may return either name.
    /// </summary>
    EvaluateSideEffects110 = EVAL110_ALLOW_FUNC_EVALS_EVEN_IF_NO_SIDE_EFFECTS,
  }
  /// <summary>
  /// Backed by uint and has no [Flags] attribute. Its groups of bits are masked with the _ALL
  /// members of each group.
  /// </summary>
  enum DBG_ATRIB_FLAGS : uint {
    DBG_ATTRIB_NONE = 0x00000000,
    /// <summary>
    /// All 32 bits set, so it also covers bits no member defines.
    /// </summary>
    DBG_ATTRIB_ALL = 0xFFFFFFFF,
    DBG_ATTRIB_OBJ_IS_EXPANDABLE = 0x00000001,
    DBG_ATTRIB_OBJ_HAS_ID = 0x00000002,
    DBG_ATTRIB_OBJ_CAN_HAVE_ID = 0x00000004,

    DBG_ATTRIB_VALUE_READONLY = 0x00000010,
    DBG_ATTRIB_VALUE_ERROR = 0x00000020,
    DBG_ATTRIB_VALUE_SIDE_EFFECT = 0x00000040,
    DBG_ATTRIB_OVERLOADED_CONTAINER = 0x00000080,

    DBG_ATTRIB_VALUE_BOOLEAN = 0x00000100,
    /// <summary>
    /// BOOLEAN_TRUE (0x200) is a separate bit from VALUE_BOOLEAN (0x100), so a true boolean value
    /// would carry both bits, 0x300.
    /// </summary>
    DBG_ATTRIB_VALUE_BOOLEAN_TRUE = 0x00000200,

    DBG_ATTRIB_VALUE_INVALID = 0x00000400,
    DBG_ATTRIB_VALUE_NAT = 0x00000800,

    DBG_ATTRIB_VALUE_AUTOEXPANDED = 0x00001000,

    DBG_ATTRIB_VALUE_TIMEOUT = 0x00002000,
    DBG_ATTRIB_VALUE_RAW_STRING = 0x00004000,
    DBG_ATTRIB_VALUE_CUSTOM_VIEWER = 0x00008000,

    /// <summary>
    /// Unlike DBG_ATTRIB_NONE, ACCESS_NONE is a real bit (0x10000) and can be tested with AND.
    /// </summary>
    DBG_ATTRIB_ACCESS_NONE = 0x00010000,
    DBG_ATTRIB_ACCESS_PUBLIC = 0x00020000,
    DBG_ATTRIB_ACCESS_PRIVATE = 0x00040000,
    DBG_ATTRIB_ACCESS_PROTECTED = 0x00080000,
    DBG_ATTRIB_ACCESS_FINAL = 0x00100000,
    /// <summary>
    /// The mask of the five access bits: 0x10000 + 0x20000 + 0x40000 + 0x80000 + 0x100000 =
    /// 0x1F0000. AND with it to extract the access part.
    /// </summary>
    DBG_ATTRIB_ACCESS_ALL = 0x001F0000,

    /// <summary>
    /// Like ACCESS_NONE, STORAGE_NONE is its own bit rather than zero.
    /// </summary>
    DBG_ATTRIB_STORAGE_NONE = 0x01000000,
    DBG_ATTRIB_STORAGE_GLOBAL = 0x02000000,
    DBG_ATTRIB_STORAGE_STATIC = 0x04000000,
    DBG_ATTRIB_STORAGE_REGISTER = 0x08000000,
    /// <summary>
    /// The mask of the four storage bits: 0x01000000 + 0x02000000 + 0x04000000 + 0x08000000 =
    /// 0x0F000000.
    /// </summary>
    DBG_ATTRIB_STORAGE_ALL = 0x0F000000
  }
  /// <summary>
  /// ReferencedVariableRange sits beside Range, so an adornment can point at a variable's range
  /// apart from its own.
  /// </summary>
  public interface IValueAdornment {
    int Level {get;}
    bool IsEvaluated {get;}
    bool EvaluationThrewException {get;}
    string Value {get;}
    bool IsModified {get;}
    SourceRange Range {get;}
    SourceRange ReferencedVariableRange {get;}
    bool IsMeaningfulValue {get;}
  }
  /// <summary>
  /// Describes one debugger language engine: its code generator, its language, null detection on
  /// value strings, and capability flags. Callers check these flags before using the matching
  /// feature, such as SupportsExceptionVariable before ExceptionVariableName.
  /// </summary>
  interface IVSDebuggerEngine {
    ICodeGenerator CodeGenerator {get;}
    string Language {get;}
    bool IsNullValue(string value);
    bool SupportsSideEffectsEvaluationFlag {get;}
    bool SupportsEvaluationOfAnonymousMethods {get;}
    bool SupportsEvaluationOfAwaitExpressions {get;}
    bool SupportsEvaluationOfObjectInitializers {get;}
    bool SupportsExceptionVariable {get;}
    string ExceptionVariableName {get;}
    bool SupportsNestedExceptionVariable {get;}
    bool UnwindsCallStackOnCatch {get;}
    bool SupportsGlobalQualifier {get;}
  }
}
namespace CR_DebuggerVisualizer.Options {
  /// <summary>
  /// Each member here has a same-named member in ColorNames whose value is "Exception." followed by
  /// this text, for example InnerException gives "Exception.Inner exception". Being const, these
  /// strings are compiled into every place that uses them.
  /// </summary>
  static class ColorDescriptions {
    public const string Message = "Message";
    public const string Source = "Source";
    public const string HResult = "HResult";
    public const string Type = "Type";
    public const string InnerException = "Inner exception";
    public const string Text = "Text";
  }
  /// <summary>
  /// Each value is "Exception." plus the same-named ColorDescriptions value, so changing one
  /// without the other breaks that pairing.
  /// </summary>
  static class ColorNames {
    public const string Message = "Exception.Message";
    public const string Source = "Exception.Source";
    public const string HResult = "Exception.HResult";
    public const string Type = "Exception.Type";
    public const string InnerException = "Exception.Inner exception";
    public const string Text = "Exception.Text";
  }
  /// <summary>
  /// Many descriptions share text, for example "Background" is used for the ExceptionThrown,
  /// ExpressionValue, ExpressionVisualizer and NodeMap groups, so a description alone does not
  /// identify a color; the dotted name does.
  /// </summary>
  static class DebugVisualizerColorDescriptions {
    public const string DebugVisualizerLoopCounter = "Loop Counter";
    public const string ExceptionThrownBackground = "Background";
    public const string ExceptionThrownGlyph = "Glyph";
    public const string ExceptionThrownLine = "Line";
    public const string ExpressionValueActiveBackground = "Active Background";
    public const string ExpressionValueActiveBorder = "Active Border";
    public const string ExpressionValueActiveExpressionLine = "Active Expression Line";
    public const string ExpressionValueBackground = "Background";
    public const string ExpressionValueBorder = "Border";
    public const string ExpressionValueChangedValue = "Changed Value";
    public const string ExpressionValueCodeBackground = "Code Background";
    public const string ExpressionValueCodeBorder = "Code Border";
    public const string ExpressionValueConclusiveValue = "Conclusive Value";
    public const string ExpressionValueExpressionLine = "Expression Line";
    public const string ExpressionValueParentBackground = "Parent Background";
    public const string ExpressionValueParentBorder = "Parent Border";
    public const string ExpressionValueParentExpressionLine = "Parent Expression Line";
    public const string ExpressionValueValue = "Value";
    public const string ExpressionVisualizerBackground = "Background";
    public const string ExpressionVisualizerCode = "Code";
    public const string ExpressionVisualizerCodeBackground = "Code Background";
    public const string ExpressionVisualizerRepeatedCode = "Repeated Code";
    public const string NodeMapActiveConclusiveNodeBackground = "Active Conclusive Node Background";
    public const string NodeMapActiveConclusiveNodeBorder = "Active Conclusive Node Border";
    public const string NodeMapActiveNodeBackground = "Active Node Background";
    public const string NodeMapActiveNodeBorder = "Active Node Border";
    public const string NodeMapBackground = "Background";
    public const string NodeMapBorder = "Border";
    public const string NodeMapConclusiveNodeBackground = "Conclusive Node Background";
    public const string NodeMapConclusiveNodeBorder = "Conclusive Node Border";
    public const string NodeMapHiddenNodeBackground = "Hidden Node Background";
    public const string NodeMapHiddenNodeBorder = "Hidden Node Border";
    public const string NodeMapLine = "Line";
    public const string NodeMapNodeBackground = "Node Background";
    public const string NodeMapNodeBorder = "Node Border";
    public const string NodeMapParentConclusiveNodeBackground = "Parent Conclusive Node Background";
    public const string NodeMapParentConclusiveNodeBorder = "Parent Conclusive Node Border";
    public const string NodeMapParentLine = "Parent Line";
    public const string NodeMapParentNodeBackground = "Parent Node Background";
    public const string NodeMapParentNodeBorder = "Parent Node Border";
    public const string RefreshButtonActiveBackground = "Active Background";
    public const string RefreshButtonActiveBorder = "Active Border";
    public const string RefreshButtonActiveExpressionLine = "Active Expression Line";
    public const string RefreshButtonArrow = "Arrow";
    public const string RefreshButtonBorder = "Border";
    public const string RefreshButtonBackground = "Background";
    public const string RefreshButtonCodeBackground = "Code Background";
    public const string RefreshButtonCodeBorder = "Code Border";
    public const string RefreshButtonEpseLine = "Side Effect Line";
    public const string RefreshButtonExpressionLine = "Expression Line";
    public const string RefreshButtonParentBackground = "Parent Background";
    public const string RefreshButtonParentBorder = "Parent Border";
    public const string RefreshButtonParentExpressionLine = "Parent Expression Line";
  }
  /// <summary>
  /// Each value is a group name, a dot, and the same-named DebugVisualizerColorDescriptions value,
  /// for example NodeMapParentLine is "Node Map." plus "Parent Line". Every member here has a
  /// same-named description.
  /// </summary>
  static class DebugVisualizerColorNames {
    public const string DebugVisualizerLoopCounter = "Debug Visualizer.Loop Counter";
    public const string ExceptionThrownBackground = "Exception Thrown.Background";
    public const string ExceptionThrownGlyph = "Exception Thrown.Glyph";
    public const string ExceptionThrownLine = "Exception Thrown.Line";
    public const string ExpressionValueActiveBackground = "Expression Value.Active Background";
    public const string ExpressionValueActiveBorder = "Expression Value.Active Border";
    public const string ExpressionValueActiveExpressionLine = "Expression Value.Active Expression Line";
    public const string ExpressionValueBackground = "Expression Value.Background";
    public const string ExpressionValueBorder = "Expression Value.Border";
    public const string ExpressionValueChangedValue = "Expression Value.Changed Value";
    public const string ExpressionValueCodeBackground = "Expression Value.Code Background";
    public const string ExpressionValueCodeBorder = "Expression Value.Code Border";
    public const string ExpressionValueConclusiveValue = "Expression Value.Conclusive Value";
    public const string ExpressionValueExpressionLine = "Expression Value.Expression Line";
    public const string ExpressionValueParentBackground = "Expression Value.Parent Background";
    public const string ExpressionValueParentBorder = "Expression Value.Parent Border";
    public const string ExpressionValueParentExpressionLine = "Expression Value.Parent Expression Line";
    public const string ExpressionValueValue = "Expression Value.Value";
    public const string ExpressionVisualizerCode = "Expression Visualizer.Code";
    public const string ExpressionVisualizerCodeBackground = "Expression Visualizer.Code Background";
    public const string ExpressionVisualizerRepeatedCode = "Expression Visualizer.Repeated Code";
    public const string NodeMapActiveConclusiveNodeBackground = "Node Map.Active Conclusive Node Background";
    public const string NodeMapActiveConclusiveNodeBorder = "Node Map.Active Conclusive Node Border";
    public const string NodeMapActiveNodeBackground = "Node Map.Active Node Background";
    public const string NodeMapActiveNodeBorder = "Node Map.Active Node Border";
    public const string NodeMapBackground = "Node Map.Background";
    public const string NodeMapBorder = "Node Map.Border";
    public const string NodeMapConclusiveNodeBackground = "Node Map.Conclusive Node Background";
    public const string NodeMapConclusiveNodeBorder = "Node Map.Conclusive Node Border";
    public const string NodeMapHiddenNodeBackground = "Node Map.Hidden Node Background";
    public const string NodeMapHiddenNodeBorder = "Node Map.Hidden Node Border";
    public const string NodeMapLine = "Node Map.Line";
    public const string NodeMapNodeBackground = "Node Map.Node Background";
    public const string NodeMapNodeBorder = "Node Map.Node Border";
    public const string NodeMapParentConclusiveNodeBackground = "Node Map.Parent Conclusive Node Background";
    public const string NodeMapParentConclusiveNodeBorder = "Node Map.Parent Conclusive Node Border";
    public const string NodeMapParentLine = "Node Map.Parent Line";
    public const string NodeMapParentNodeBackground = "Node Map.Parent Node Background";
    public const string NodeMapParentNodeBorder = "Node Map.Parent Node Border";
    public const string RefreshButtonActiveBackground = "Refresh Button.Active Background";
    public const string RefreshButtonActiveBorder = "Refresh Button.Active Border";
    public const string RefreshButtonActiveExpressionLine = "Refresh Button.Active Expression Line";
    public const string RefreshButtonArrow = "Refresh Button.Arrow";
    public const string RefreshButtonBorder = "Refresh Button.Border";
    public const string RefreshButtonBackground = "Refresh Button.Background";
    public const string RefreshButtonCodeBackground = "Refresh Button.Code Background";
    public const string RefreshButtonCodeBorder = "Refresh Button.Code Border";
    /// <summary>
    /// The member name says Epse while the stored text says "Side Effect Line"; the text is what
    /// the dotted name is built from.
    /// </summary>
    public const string RefreshButtonEpseLine = "Refresh Button.Side Effect Line";
    public const string RefreshButtonExpressionLine = "Refresh Button.Expression Line";
    public const string RefreshButtonParentBackground = "Refresh Button.Parent Background";
    public const string RefreshButtonParentBorder = "Refresh Button.Parent Border";
    public const string RefreshButtonParentExpressionLine = "Refresh Button.Parent Expression Line";
  }
}
