using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement
{
    /// <summary>
    /// The changes a feature makes across files, as plug-ins hand them over through
    /// CodeRush.ConfirmChanges: the confirm-changes engine a plug-in registers
    /// (RegisterConfirmChangesEngine) applies them, or first shows them for the user to confirm,
    /// links ranges for editing together, and previews single changes. With no engine registered
    /// nothing is changed, linked or shown.
    /// </summary>
    public sealed class ConfirmChangesService : Service
    {
        static IConfirmChangesEngine _Engine;

        internal ConfirmChangesService()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.ConfirmChanges; }
        }

        internal static IConfirmChangesEngine Engine
        {
            get { return _Engine; }
            set
            {
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("ConfirmChangesService.Engine is already set.");
                _Engine = value;
            }
        }

        public void MakeReplacements(IFeatureInfo feature, ReplacementsInfo replacements)
        {
            if (Engine != null)
                Engine.MakeReplacements(feature, replacements);
        }
        public void MakeReplacements(IFeatureInfo feature, ReplacementsInfo replacements, string undoDescription)
        {
            if (Engine != null)
                Engine.MakeReplacements(feature, replacements, undoDescription);
        }

        /// <summary>
        /// Links the ranges so that editing one edits them all; identifiers and smart selection of the
        /// active link unless told otherwise. Null with no engine.
        /// </summary>
        public IMultiDocumentLinkedIdentifierContainter LinkRanges(IFeatureInfo feature, FileSourceRangeCollection ranges)
        {
            return LinkRanges(feature, ranges, LinkType.Identifier, LinkSelection.Smart);
        }
        public IMultiDocumentLinkedIdentifierContainter LinkRanges(IFeatureInfo feature, FileSourceRangeCollection ranges, LinkType linkType)
        {
            return LinkRanges(feature, ranges, linkType, LinkSelection.Smart);
        }
        public IMultiDocumentLinkedIdentifierContainter LinkRanges(IFeatureInfo feature, FileSourceRangeCollection ranges, LinkType linkType, LinkSelection activeLinkSelection)
        {
            return Engine == null ? null : Engine.LinkRanges(feature, ranges, linkType, activeLinkSelection);
        }

        public void SetDefaultMode(ConfirmChangesMode mode)
        {
            if (Engine != null)
                Engine.SetDefaultMode(mode);
        }
        public void DisableChange(string filePath, SourceRange range)
        {
            if (Engine != null)
                Engine.DisableChange(filePath, range);
        }
        public void EnableChange(string filePath, SourceRange range)
        {
            if (Engine != null)
                Engine.EnableChange(filePath, range);
        }
        public bool HasChanges(string filePath, SourceRange range)
        {
            return Engine != null && Engine.HasChanges(filePath, range);
        }
        public void ShowPreview(string filePath, SourceRange range)
        {
            if (Engine != null)
                Engine.ShowPreview(filePath, range);
        }
        public void ShowPreview(string filePath, SourceRangeCollection ranges)
        {
            if (Engine != null)
                Engine.ShowPreview(filePath, ranges);
        }
        public void HidePreview()
        {
            if (Engine != null)
                Engine.HidePreview();
        }
        public void CloseUI(bool commitChanges)
        {
            if (Engine != null)
                Engine.CloseUI(commitChanges);
        }

        public bool UIIsActive
        {
            get { return Engine != null && Engine.UIIsActive; }
        }
        public bool PreviewIsActive
        {
            get { return Engine != null && Engine.PreviewIsActive; }
        }
        public string CurrentFeature
        {
            get { return Engine == null ? null : Engine.CurrentFeature; }
        }
    }
}
