/*
 * Acts as a designer component that finds code issues through handlers of its CheckCodeIssues
 * event and decides per language whether it applies. Its issue type, metric type and metric weight
 * are read lazily from CodeIssueProviderOptions, cached in nullable fields, and can be replaced
 * through internal setters. Issues restored from a cache pass through
 * OnAfterIssueCacheDeserialized, which either raises AfterIssueCacheDeserialized or stamps the
 * provider's weight onto each issue. Installing the extension adds the provider to
 * CodeIssueProviderList.
 */
using DevExpress.CodeRush.Core;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using System.Reflection;

namespace DevExpress.CodeRush.Core {
  [ToolboxItem(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class CodeIssueProvider : ProviderBase {
    /// <summary>
    /// Created by InitializeComponent and released in Dispose(true).
    /// </summary>
    private System.ComponentModel.Container components;
    CodeIssueType _DefaultIssueType;
    /// <summary>
    /// Null until first read; the matching property then fills it from CodeIssueProviderOptions.
    /// </summary>
    CodeIssueType? _IssueType;
    double? _MetricWeight;
    double _DefaultMetricWeight;
    MetricType _DefaultMetricType;
    MetricType? _MetricType;
    bool _HasComplexMetricWeight;

    public CodeIssueProvider() : this(null) { }
    public CodeIssueProvider(IContainer container) {
      // Adding to the container ties this provider's disposal to the container's.
      if(container != null)
        container.Add(this);
      InitializeComponent();
    }


    #region obsolete
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
    }
    [Category("CodeIssue"), Description(
      "Handle this optional event if you want to restrict your code issue to one "
      + "or more programming languages." +
      "If you do not handle this event, your code issue provider will be available in all programming languages.")]
    public event LanguageSupportedEventHandler LanguageSupported;
    [Category("CodeIssue"), Description("Handle this event to process a file and search for code issues. "
      + "Use the Scope property of the passed-in event args (Scope usually points to an ISourceFile) to search that scope for issues.")]
    public event CheckCodeIssuesEventHandler CheckCodeIssues;
    [Category("CodeIssue"), Description("Handle this event to process a change suppress scopes for Code Issue provider.")]
    public event SuppressChangedHandler SuppressChanged;
    [Category("CodeIssue"), Description("Handle this event to process code issues what are deserialized from code issues cache.")]
    public event AfterIssueCacheDeserializedEventHandler AfterIssueCacheDeserialized;
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public CodeIssueType IssueType {
      get {
        // With no cached value, the options for this provider are read once and kept; later reads
        // return the cache until the internal setter replaces it.
        if(!_IssueType.HasValue || !_IssueType.HasValue)
          _IssueType = CodeIssueProviderOptions.GetCodeIssueType(this);
        return _IssueType.Value;
      }
      internal set { _IssueType = value; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MetricType MetricType {
      get {
        if(!_MetricType.HasValue || !_MetricType.HasValue)
          _MetricType = CodeIssueProviderOptions.GetMetricType(this);
        return _MetricType.Value;
      }
      internal set { _MetricType = value; }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double MetricWeight {
      get {
        // This cached weight is what AfterIssueCacheDeserializedInternal copies onto restored
        // issues.
        if(!_MetricWeight.HasValue || !_MetricWeight.HasValue)
          _MetricWeight = CodeIssueProviderOptions.GetMetricWeight(this);
        return _MetricWeight.Value;
      }
      internal set { _MetricWeight = value; }
    }
    /// <summary>
    /// Gets or sets value indicating the default <see cref="IssueType"/> for this issue provider.
    /// </summary>
    public CodeIssueType DefaultIssueType {
      get { return _DefaultIssueType; }
      set { _DefaultIssueType = value; }
    }
    /// <summary>
    /// Gets or sets value indicating the default kind of metric this issue contributes to.
    /// </summary>
    [DefaultValue(MetricType.None)]
    public MetricType DefaultMetricType {
      get { return _DefaultMetricType; }
      set { _DefaultMetricType = value; }
    }
    /// <summary>
    /// Gets or sets value indicating the default weight of issue for metric generation.
    /// </summary>
    [DefaultValue(0.0)]
    public double DefaultMetricWeight {
      get { return _DefaultMetricWeight; }
      set { _DefaultMetricWeight = value; }
    }
    /// <summary>
    /// Indicates whether the weight of the code issue is not static and can be determiend only with code issue itself
    /// (that is, it should be determined using <see cref="CodeIssue.MetricWeight"/> and <see cref="AfterIssueCacheDeserialized"/>
    /// event.
    /// </summary>
    [DefaultValue(false)]
    public bool HasComplexMetricWeight {
      get { return _HasComplexMetricWeight; }
      set { _HasComplexMetricWeight = value; }
    }
    #endregion

    protected override void Dispose(bool disposing) {
      if(disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #region Extension Members
    protected internal override string ExtensionCategory { get { return "CodeIssue"; } }

    /// <summary>
    /// Overwrites every issue's stored weight. For example, a provider weight of 2.5 gives each
    /// deserialized issue 2.5 whatever value it was saved with.
    /// </summary>
    private void AfterIssueCacheDeserializedInternal(IEnumerable<CodeIssue> issues) {
      if (issues == null)
        return;
      foreach(CodeIssue issue in issues)
        issue.MetricWeight = MetricWeight;
    }
    /// <summary>
    /// Called when IDE needs to know what languages this CodeIssue supports.
    /// Language specified by MIME type of the file, e.g.: text/cs, text/vb...
    /// </summary>
    public override bool IsLanguageSupported(string languageID){
      LanguageSupportedEventArgs ea = GetLanguageSupportedArgs(languageID);
      // Handled starts true, so a language counts as supported when there is no handler. A handler
      // must set it false to exclude a language, and a handler exception also yields false.
      ea.Handled = true; // default is supported
      try {
        if (LanguageSupported != null)
          LanguageSupported(ea);
        return ea.Handled;
      }
      catch {
        return false;
      }
    }
    /// <summary>
    /// Returns null, not an empty sequence, when the scope is null or no handler is attached.
    /// Otherwise fresh args collect whatever the handlers report.
    /// </summary>
    public IEnumerable<CodeIssue> GetCodeIssues(IElement scope){
      if (scope == null)
        return null;

      if (CheckCodeIssues == null)
        return null;
      CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(this, scope);
      CheckCodeIssues(this, ea);

      return ea.Issues;
    }
    /// <summary>
    /// Reuses caller-supplied args. The Issues value is taken before ClearIssues runs in the
    /// finally block, so the args are left without issues even if a handler throws.
    /// </summary>
    public IEnumerable<CodeIssue> GetCodeIssues(CheckCodeIssuesEventArgs ea){
      if (ea == null)
        return null;
      if (CheckCodeIssues == null)
        return null;

      try {
        CheckCodeIssues(this, ea);
        return ea.Issues;
      }
      finally {
        ea.ClearIssues();
      }
    }

    /// <summary>
    /// Invokes <see cref="AfterIssueCacheDeserialized"/> event handler. 
    /// </summary>
    /// <remarks>Shouldn't be called directly.</remarks>
    internal void OnAfterIssueCacheDeserialized(IEnumerable<CodeIssue> issues) {
      // A subscribed handler replaces the default stamping entirely. Without one, the provider's
      // weight is applied unless HasComplexMetricWeight is set, in which case deserialized weights
      // are left as they are.
      if(AfterIssueCacheDeserialized != null)
        AfterIssueCacheDeserialized(this, new AfterIssueCacheDeserializedEventArgs(issues));
      else if(!HasComplexMetricWeight)
        AfterIssueCacheDeserializedInternal(issues);
    }
    /// <summary>
    /// Does nothing when the scope is null or nobody listens.
    /// </summary>
    public void OnSuppressChanged(ISuppressionScope scope ){
      if (scope != null && SuppressChanged != null)
        SuppressChanged(this, scope );
    }
    public bool IsLanguageEnabled(string languageID){
      // A null or empty language ID is treated as enabled without consulting the options.
      if (string.IsNullOrEmpty(languageID))
        return true;
      return CodeIssueProviderOptions.IsEnabledLanguage(this, languageID);
    }
    protected override void InstallExtension(Assembly callingAssembly) {
      base.InstallExtension(callingAssembly);
      // Runs after base installation so the provider is listed only once it is installed.
      CodeIssueProviderList.Add(this);
    }

    #endregion
  }
}
