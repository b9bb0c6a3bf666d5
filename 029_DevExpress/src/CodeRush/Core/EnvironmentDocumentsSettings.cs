/*
 * Exposes the Environment/Documents options as typed properties. Each property reads or writes one
 * named value through the base class's GetPropertyValue and SetPropertyValue, under the Category
 * and Page that this class reports.
 */
using System;

namespace DevExpress.CodeRush.Core
{
    public class EnvironmentDocumentsSettings : VSSettings
    {
        /// <summary>
        /// The internal constructor means only this assembly can create instances.
        /// </summary>
        internal EnvironmentDocumentsSettings() { }

        /// <summary>
        /// Category and Page together select which group of values the inherited accessors address.
        /// </summary>
        protected override string Category { get { return "Environment"; } }
        protected override string Page { get { return "Documents"; } }

        /// <summary>
        /// Each getter unboxes the stored object with a cast, so a stored value of any other type
        /// throws InvalidCastException instead of being converted.
        /// </summary>
        public bool ReuseSavedActiveDocWindow { get { return (bool)GetPropertyValue("ReuseSavedActiveDocWindow"); } set { SetPropertyValue("ReuseSavedActiveDocWindow", value); } }
        public bool DetectFileChangesOutsideIDE { get { return (bool)GetPropertyValue("DetectFileChangesOutsideIDE"); } set { SetPropertyValue("DetectFileChangesOutsideIDE", value); } }
        public bool AutoloadExternalChanges { get { return (bool)GetPropertyValue("AutoloadExternalChanges"); } set { SetPropertyValue("AutoloadExternalChanges", value); } }
        public bool InitializeOpenFileFromCurrentDocument { get { return (bool)GetPropertyValue("InitializeOpenFileFromCurrentDocument"); } set { SetPropertyValue("InitializeOpenFileFromCurrentDocument", value); } }
        /// <summary>
        /// This is the only integer-typed property here; the cast to int needs the stored value to
        /// be a boxed int.
        /// </summary>
        public int MiscFilesProjectSavesLastNItems { get { return (int)GetPropertyValue("MiscFilesProjectSavesLastNItems"); } set { SetPropertyValue("MiscFilesProjectSavesLastNItems", value); } }
        public bool FindReplaceShowMessageBoxes { get { return (bool)GetPropertyValue("FindReplaceShowMessageBoxes"); } set { SetPropertyValue("FindReplaceShowMessageBoxes", value); } }
        public bool FindReplaceInitializeFromEditor { get { return (bool)GetPropertyValue("FindReplaceInitializeFromEditor"); } set { SetPropertyValue("FindReplaceInitializeFromEditor", value); } }
    }
}
