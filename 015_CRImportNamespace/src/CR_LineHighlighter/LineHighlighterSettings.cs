/*
 * Holds the line highlighter's four options and moves them to and from a DecoupledStorage, all
 * under the "General" section. A new instance starts from the default constants through
 * ResetToDefaults. LoadFrom creates one and overwrites every field with the stored values, passing
 * each default constant as the fallback for its read. Save writes the same four keys, so the key
 * names in Load and Save must stay matched.
 */
using DevExpress.CodeRush.Core;

using ColorProperty = System.Drawing.Color;

namespace CR_LineHighlighter
{
   public class LineHighlighterSettings
   {
      #region Constants
      const string STR_General = "General";
      const string STR_Enabled = "Enabled";
      const string STR_ShowInActiveViewOnly = "ShowInActiveViewOnly";
      const string STR_LineColor = "LineColor";
      const string STR_Opacity = "Opacity";
      /// <summary>
      /// The three-argument FromArgb gives an opaque color.
      /// </summary>
      static ColorProperty CLR_LineColorDefault = ColorProperty.FromArgb(186, 255, 173);
      const bool BOOL_EnabledDefault = false;
      const bool BOOL_ShowInActiveViewOnlyDefault = false;
      const int INT_OpacityDefault = 67;
      #endregion Constants

      #region Fields
      private ColorProperty _LineColor;
      private bool _Enabled;
      private bool _ShowInActiveViewOnly;
      private int _Opacity;
      #endregion Fields

      #region Constructors
      public LineHighlighterSettings()
      {
         ResetToDefaults();
      }
      #endregion Constructors

      #region Properties
      public bool Enabled
      {
         get
         {
            return _Enabled;
         }
         set
         {
            // Each setter only stores the value when it differs and raises nothing, so callers
            // must save explicitly.
            if (_Enabled == value)
               return;
            _Enabled = value;
         }
      }
      public bool ShowInActiveViewOnly
      {
         get
         {
            return _ShowInActiveViewOnly;
         }
         set
         {
            if (_ShowInActiveViewOnly == value)
               return;
            _ShowInActiveViewOnly = value;
         }
      }
      public ColorProperty LineColor
      {
         get
         {
            return _LineColor;
         }
         set
         {
            if (_LineColor == value)
               return;

            _LineColor = value;
         }
      }
      public int Opacity
      {
         get { return _Opacity; }
         set
         {
            if (_Opacity == value)
               return;

            _Opacity = value;
         }
      }
      #endregion Properties

      #region Methods
      /// <summary>
      /// With a null storage the returned instance keeps its constructor defaults.
      /// </summary>
      public static LineHighlighterSettings LoadFrom(DecoupledStorage storage)
      {
         LineHighlighterSettings newSettings = new LineHighlighterSettings();
         newSettings.Load(storage);
         return newSettings;
      }
      public void Load(DecoupledStorage storage)
      {
         // A null storage leaves the current field values untouched rather than resetting them.
         if (storage == null)
            return;
         _Enabled = storage.ReadBoolean(STR_General, STR_Enabled, BOOL_EnabledDefault);
         _ShowInActiveViewOnly = storage.ReadBoolean(STR_General, STR_ShowInActiveViewOnly, BOOL_ShowInActiveViewOnlyDefault);
         _LineColor = storage.ReadColor(STR_General, STR_LineColor, CLR_LineColorDefault);
         _Opacity = storage.ReadInt32(STR_General, STR_Opacity, INT_OpacityDefault);
      }
      /// <summary>
      /// Writes the same section and names that Load reads, so saving and then loading restores all
      /// four values.
      /// </summary>
      public void Save(DecoupledStorage storage)
      {
         if (storage == null)
            return;
         storage.WriteBoolean(STR_General, STR_Enabled, _Enabled);
         storage.WriteBoolean(STR_General, STR_ShowInActiveViewOnly, _ShowInActiveViewOnly);
         storage.WriteColor(STR_General, STR_LineColor, _LineColor);
         storage.WriteInt32(STR_General, STR_Opacity, _Opacity);
      }
      public void ResetToDefaults()
      {
         // This literal false equals BOOL_EnabledDefault, so changing that constant alone leaves
         // the reset value unchanged.
         _Enabled = false;
         _ShowInActiveViewOnly = BOOL_ShowInActiveViewOnlyDefault;
         _LineColor = CLR_LineColorDefault;
         _Opacity = INT_OpacityDefault;
      }
      #endregion Methods
   }
}
