using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;

namespace DevExpress.CodeRush.Core.Replacement {
  /// <summary>
  /// Provides access to Transaction Actions and related features. Visual Studio AddIn must implement IToolsOptionsPage interface to deal with this engine.
  /// </summary>
  /// <devdoc>
  /// This interface provides access to the Transaction Action feature set.
  /// To perform text replacements using the Transaction Actions infrastructure,
  /// you should:
  /// <para>1. Create a set of the text changes that should be applied,</para>
  /// <para>2. Pass the set to the SetChanges method of the ConfirmChangesEngine object,</para>
  /// <para>3. Call the one of the Apply... methods of the ConfirmChangesEngine object to apply the changes using the Edit Before/Confirm Changes interface.</para>
  ///<para>&#160;</para>
  ///To add the Transaction Actions infrastructure to your VS AddIn project, you should:
  ///<para>1. Create a class that implements the IToolsOptionsPage interface and returns an XtraOptionsPage object.</para>
  ///<para>This class allows you to specify settings for your AddIn and will be displayed in the CodeRush options window.</para>
  ///<para>2. Create a class that inherits the IOptionsPageRegistrationBeforeResources interface.</para>
  ///<para>This interface should be passed to the the ToolsOptionsEngine.RegisterOptionsPage method to add your settings page(s) to the CodeRush options window.</para>
  /// </devdoc>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IConfirmChangesEngine {
    /// <summary>
    /// Makes a set of replacements in the specified feature.
    /// </summary>
    /// <param name="feature">Feature that initiates the operation</param>
    /// <param name="replacements">Changes to apply</param>
    void MakeReplacements(IFeatureInfo feature, ReplacementsInfo replacements);
    /// <summary>
    /// Makes a set of replacements in the specified feature.
    /// </summary>
    /// <param name="feature">Feature that initiates the operation</param>
    /// <param name="replacements">Changes to apply</param>
    /// <param name="undoDescription">Description shown in the Undo menu command after the changes are made</param>
    void MakeReplacements(IFeatureInfo feature, ReplacementsInfo replacements, string undoDescription);

    /// <summary>
    /// Creates a MultiDocumentLinkedIdentifierContainer object.
    /// This object contains data about links.
    /// </summary>
    /// <param name="feature">Feature that initiates the operation</param>
    /// <param name="ranges">The ranges you whould like to link</param>
    /// <param name="linkType">The type of linking.</param>
    /// <param name="activeLinkSelection">Active linked range</param>
    IMultiDocumentLinkedIdentifierContainter LinkRanges(IFeatureInfo feature, FileSourceRangeCollection ranges, LinkType linkType, LinkSelection activeLinkSelection);

    /// <summary>
    /// Sets the changes confirmation mode for the specific feature
    /// </summary>
    /// <param name="featureName">Feature name</param>
    /// <param name="mode">Changes confirmation mode</param>
    void SetMode(string featureName, ConfirmChangesMode mode);
    /// <summary>
    /// Sets the default operation mode
    /// </summary>
    /// <param name="mode">Operation mode</param>
    void SetDefaultMode(ConfirmChangesMode mode);
    /// <summary>
    /// Excludes the text change from the set by the specified file index and range of text. The previously excluded change becomes active.
    /// </summary>
    /// <param name="filePath">File path</param>
    /// <param name="range">Text range to exclude from the set</param>
    void DisableChange(string filePath, SourceRange range);
    /// <summary>
    /// Includes the text change in the set by the specified file index and range of text. The previously excluded change becomes active.
    /// </summary>
    /// <param name="filePath">File path</param>
    /// <param name="range">Text range to include in the set</param>
    void EnableChange(string filePath, SourceRange range);
    /// <summary>
    /// Returns a set of changes by the specified file index and range
    /// </summary>
    /// <param name="filePath">File path</param>
    /// <param name="range">Range whose changes the set must return</param>
    /// <returns>File change set</returns>
    FileChangeCollection GetChanges(string filePath, SourceRange range);
    /// <summary>
    /// Indicates whether there are changes related to text with the specified file index and range
    /// </summary>
    /// <param name="filePath">File path</param>
    /// <param name="range">Range that should have changes</param>
    /// <returns>True if there is at least one change related to the specified range, otherwise false</returns>
    bool HasChanges(string filePath, SourceRange range);
    /// <summary>
    /// Returns a replacement state for a changeset related to the specified text
    /// </summary>
    /// <param name="filePath">File path</param>
    /// <param name="range">Text range</param>
    /// <returns>Selected or Ignored</returns>
    ReplacementState GetState(string filePath, SourceRange range);

    /// <summary>
    /// Previews the text range changes if the specified file is opened in the currently active document window.
    /// </summary>
    /// <param name="filePath">File path</param>
    /// <param name="range">Text range to preview</param>
    void ShowPreview(string filePath, SourceRange range);
    /// <summary>
    /// Shows several ranges of one file at once. Like the single-range form, it previews only when
    /// the file is open in the active document window. HidePreview ends the preview, and
    /// PreviewIsActive reports whether one is shown. Group ranges for one file into a single call
    /// rather than calling the single-range overload repeatedly, since each call replaces the shown
    /// preview target.
    /// </summary>
    void ShowPreview(string filePath, SourceRangeCollection ranges);

    /// <summary>
    /// Hides the text range preview.
    /// </summary>
    void HidePreview();
    /// <summary>
    /// Finishes using the feature UI
    /// </summary>
    /// <param name="commitChanges">True to apply the current changes</param>
    void CloseUI(bool commitChanges);
    
    /// <summary>
    /// Returns true if the user interface is active, otherwise false.
    /// </summary>
    bool UIIsActive { get; }

    /// <summary>
    /// Returns true if the changes preview is open now, otherwise false.
    /// </summary>
    bool PreviewIsActive { get; }

    /// <summary>
    /// Returns the current Confirm changes mode.
    /// </summary>
    ConfirmChangesMode CurrentMode { get; }

    /// <summary>
    /// Returns the current feature name.
    /// </summary>
    string CurrentFeature { get; }
  }
}
