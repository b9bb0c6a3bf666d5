/*
 * Holds the display and navigation switches of the replacements tree plus a font scale, filled
 * from a DecoupledStorage by the constructor and written back only when Save is called. Every
 * boolean lives under the ReplacementsTreeOptions section with its own key and defaults to false
 * when absent, while the scale is stored as a double under the Font section's Scale key and
 * defaults to 1. The setters change only the in-memory values.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Utils;
using DevExpress.CodeRush.StructuralParser;

namespace CybeNia {
  public class ReplasementsTreeOptions {
		/// <summary>
		/// Key strings are what the storage holds, so changing one makes existing saved values
		/// unreadable and the default is used instead.
		/// </summary>
		const string STR_ShowMembers = "ShowMembers";		
		const string STR_ShowClasses = "ShowClasses";
		const string STR_ShowFiles = "ShowFiles";
		const string STR_ShowNamespaces = "ShowNamespaces";
		const string STR_ShowProjects = "ShowProjects";
		/// <summary>
		/// Section that groups all the boolean keys; the font scale uses a separate section.
		/// </summary>
		const string STR_ReplacementsTreeOptions = "ReplacementsTreeOptions";
    const string STR_ShowPreview = "ShowPreview";
    const string STR_NavigateTo = "NavigateTo";
    const string STR_SortByLocation = "SortByLocation";

    /// <summary>
    /// Section and key for the font scale, kept apart from the tree options section.
    /// </summary>
    const string STR_FontKey = "Font";
    const string STR_Scale = "Scale";
    const string STR_PaintChangePosition = "PaintChangePosition";

		/// <summary>
		/// Each default is used by Load when its key is missing from storage.
		/// </summary>
		private const bool DEFAULT_ShowProjectNodes = false;
		private const bool DEFAULT_ShowFileNodes = false;
		private const bool DEFAULT_ShowNamespaceNodes = false;
		private const bool DEFAULT_ShowClassNodes = false;
		private const bool DEFAULT_ShowMemberNodes = false;
    private const bool DEFAULT_ShowPreview = false;
    private const bool DEFAULT_NavigateTo = false;
    private const bool DEFAULT_SortByLocation = false;
    private const bool DEFAULT_PaintChangesPosition = false;
    private const float DEFAULT_FontScale = 1;


		bool _ShowProjectNodes;
		bool _ShowFileNodes;
		bool _ShowNamespaceNodes;
		bool _ShowClassNodes;
		bool _ShowMemberNodes;
    bool _ShowPreview;
    bool _NavigateToActiveNode;
    bool _SortByLocation;
    bool _PaintChangesPosition;
    /// <summary>
    /// Starts at 1 and is overwritten by Load in the constructor.
    /// </summary>
    float _FontScale = 1;

    /// <summary>
    /// Values are loaded at once, so a storage instance is required at construction.
    /// </summary>
    public ReplasementsTreeOptions(DecoupledStorage storage) {
      Load(storage);
    }

    public bool ShowProjectNodes {
      get { return _ShowProjectNodes; }
      set { _ShowProjectNodes = value; }
    }
    public bool ShowFileNodes {
      get { return _ShowFileNodes; }
      set { _ShowFileNodes = value; }
    }
    public bool ShowNamespaceNodes {
      get { return _ShowNamespaceNodes; }
      set { _ShowNamespaceNodes = value; }
    }
    public bool ShowClassNodes {
      get { return _ShowClassNodes; }
      set { _ShowClassNodes = value; }
    }
    public bool ShowMemberNodes {
      get { return _ShowMemberNodes; }
      set { _ShowMemberNodes = value; }
    }
    public bool ShowPreview {
      get { return _ShowPreview; }
      set { _ShowPreview = value; }
    }
    public bool NavigateToActiveNode {
      get { return _NavigateToActiveNode; }
      set { _NavigateToActiveNode = value; }
    }
    public bool SortByLocation {
      get { return _SortByLocation; }
      set { _SortByLocation = value; }
    }
    public bool PaintChangesPosition {
      get { return _PaintChangesPosition; }
      set { _PaintChangesPosition = value; }
    }

    /// <summary>
    /// Multiplier for the tree font; Load reads it as a double and narrows it to float.
    /// </summary>
    public float FontScale {
      get { return _FontScale; }
      set { _FontScale = value; }
    }


    /// <summary>
    /// Overwrites every field, so any change made through the setters and not yet saved is lost.
    /// </summary>
    public void Load(DecoupledStorage storage) {
			_ShowProjectNodes = storage.ReadBoolean(STR_ReplacementsTreeOptions, STR_ShowProjects, DEFAULT_ShowProjectNodes);
			_ShowNamespaceNodes = storage.ReadBoolean(STR_ReplacementsTreeOptions, STR_ShowNamespaces, DEFAULT_ShowNamespaceNodes);
			_ShowFileNodes = storage.ReadBoolean(STR_ReplacementsTreeOptions, STR_ShowFiles, DEFAULT_ShowFileNodes);
			_ShowClassNodes = storage.ReadBoolean(STR_ReplacementsTreeOptions, STR_ShowClasses, DEFAULT_ShowClassNodes);
      _ShowMemberNodes = storage.ReadBoolean(STR_ReplacementsTreeOptions, STR_ShowMembers, DEFAULT_ShowMemberNodes);
      _ShowPreview = storage.ReadBoolean(STR_ReplacementsTreeOptions, STR_ShowPreview, DEFAULT_ShowPreview);
      _NavigateToActiveNode = storage.ReadBoolean(STR_ReplacementsTreeOptions, STR_NavigateTo, DEFAULT_NavigateTo);
      _SortByLocation = storage.ReadBoolean(STR_ReplacementsTreeOptions, STR_SortByLocation, DEFAULT_SortByLocation);
      // The stored key is singular PaintChangePosition while the property is PaintChangesPosition;
      // the key string must stay as it is for saved values to load.
      _PaintChangesPosition = storage.ReadBoolean(STR_ReplacementsTreeOptions, STR_PaintChangePosition, DEFAULT_PaintChangesPosition);

      // The literal 1 is the fallback here, equal to DEFAULT_FontScale.
      _FontScale = (float)storage.ReadDouble(STR_FontKey, STR_Scale, 1);
    }



    /// <summary>
    /// Writes every option back under the same section and key used by Load, so a Load after Save
    /// restores the same values.
    /// </summary>
    public void Save(DecoupledStorage storage) {
      storage.WriteBoolean(STR_ReplacementsTreeOptions, STR_ShowProjects, _ShowProjectNodes);
      storage.WriteBoolean(STR_ReplacementsTreeOptions, STR_ShowNamespaces, _ShowNamespaceNodes);
      storage.WriteBoolean(STR_ReplacementsTreeOptions, STR_ShowFiles, _ShowFileNodes);
      storage.WriteBoolean(STR_ReplacementsTreeOptions, STR_ShowClasses, _ShowClassNodes);
      storage.WriteBoolean(STR_ReplacementsTreeOptions, STR_ShowMembers, _ShowMemberNodes);
      storage.WriteBoolean(STR_ReplacementsTreeOptions, STR_ShowPreview, _ShowPreview);
      storage.WriteBoolean(STR_ReplacementsTreeOptions, STR_NavigateTo, _NavigateToActiveNode);
      storage.WriteBoolean(STR_ReplacementsTreeOptions, STR_SortByLocation, _SortByLocation);
      storage.WriteBoolean(STR_ReplacementsTreeOptions, STR_PaintChangePosition, _PaintChangesPosition);

      // The float is widened to double for storage.
      storage.WriteDouble(STR_FontKey, STR_Scale, _FontScale);
    }
	}
}
