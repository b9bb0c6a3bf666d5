/*
 * Builds the panel for a feature that just ran or was available. It holds a header, an icon row
 * with the feature name (plus an Options link when the feature names an options page), an optional
 * description and two action links. When the feature supplies its own IActionControls, the
 * constructor builds nothing and GetControls hands out that object's controls instead. The action
 * links carry the feature name in TargetObject, and the Options link carries the options page
 * there, for whoever handles the click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace ObmeLin {
    internal class StdActionControls : ActionControls {
        const string STR_UseInFuture = "Use this feature in future";
        const string STR_DontUseInFuture = "Don't use this feature in future";
        const string STR_Enable = "Enable";
        const string STR_Disable = "Disable";
        const string STR_Ok = "OK";
        const string STR_GoToOptionsPage = "Go to options page";
        private ActionLink _DisableLink;
        private ActionLink _EnableLink;
        private ActionLink _OptionsPageLink;
        private Image _CodeRushImage = null;
        private Image _RefactorImage = null;
        private IActionControls _Controls;

        public StdActionControls(IFeature feature, bool executed) {
            if (feature == null)
                throw new ArgumentNullException("feature", "feature is null.");
            _Controls = feature.Controls;
            // A feature with its own controls stops construction here, which leaves every link
            // property null.
            if (_Controls != null)
                return;
            AddControlToTable(CreateHeaderLabel(executed), 0, 3);
            if (String.IsNullOrEmpty(feature.OptionsPage))
                AddControlsToLine(new Control[] { CreatePictureBox(feature.FeatureProduct),
                                                  CreateBoldLabel(feature.Name, true)});
            else {
                _OptionsPageLink = CreateActionLink("Options", STR_GoToOptionsPage, true);
                _OptionsPageLink.TargetObject = feature.OptionsPage;
                AddControlsToLine(new Control[] { CreatePictureBox(feature.FeatureProduct), CreateBoldLabel(feature.Name, true), _OptionsPageLink});
            }
            if (!String.IsNullOrEmpty(feature.Description))
                AddControlToTable(CreateMultilineLabel(feature.Description), 1, 2);
            // Captions swap with executed: after execution the pair reads OK / Disable, otherwise
            // Enable / OK. Either way, OK sits on the link that matches what just happened.
            _EnableLink = CreateActionLink(executed ? STR_Ok : STR_Enable, STR_UseInFuture, false);
            _EnableLink.TargetObject = feature.Name;
            AddControlToTable(EnableLink, 1, 2);
            _DisableLink = CreateActionLink(executed ? STR_Disable : STR_Ok, STR_DontUseInFuture, false);
            _DisableLink.TargetObject = feature.Name;
            AddControlToTable(DisableLink, 1, 2);
        }
        private Control CreateHeaderLabel(bool executed) {
            return CreateLabel(String.Format("This feature {0}:",
                                         executed ? "executed" : "was available"), false);
        }
        private Control CreateBoldLabel(string text, bool fill) {
            Control ctrl = CreateLabel(text, fill);
            ctrl.Font = DefaultBoldFont;
            return ctrl;
        }
        /// <summary>
        /// Any product other than CodeRush or Refactor gets the ZenmeRix image.
        /// </summary>
        private Control CreatePictureBox(FeatureProduct product) {
            switch (product) {
                case FeatureProduct.CodeRush:
                    return CreatePictureBox(CodeRushImage);
                case FeatureProduct.Refactor:
                    return CreatePictureBox(RefactorImage);
                default:
                    return CreatePictureBox(ZenmeRixImage);
            }
        }
        /// <summary>
        /// Uses the feature's own controls when present, because the base table stays empty in that
        /// case.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Control> GetControls() {
            if (_Controls != null)
                return _Controls.GetControls();
            else
                return base.GetControls();
        }
        #region Public properties
        /// <summary>
        /// Loaded on first read from the shared 16x16 image list and cached in the field, so later
        /// reads return the same instance; RefactorImage works the same way.
        /// </summary>
        public Image CodeRushImage {
            get {
                if (_CodeRushImage == null)
                    _CodeRushImage = DevExpress.CodeRush.StructuralParser.SharedImages.Images16x16.Images[73];
                return _CodeRushImage;
            }
        }
        public Image RefactorImage {
            get {
                if (_RefactorImage == null)
                    _RefactorImage = DevExpress.CodeRush.StructuralParser.SharedImages.Images16x16.Images[74];
                return _RefactorImage;
            }
        }
        public ActionLink DisableLink {
            get { return _DisableLink; }
        }
        public ActionLink EnableLink {
            get { return _EnableLink; }
        }
        public ActionLink OptionsPageLink {
            get { return _OptionsPageLink; }
        }
        #endregion
    }
}
