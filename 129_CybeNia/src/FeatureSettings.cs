/*
 * Holds one feature's confirm-changes setting: a name, a description and a ConfirmChangesMode that
 * starts as UseDefault. Save and Load use the feature's Name as the storage section with fixed
 * keys for mode and description, so Name must be set and stable before either call. Both do
 * nothing when given null storage.
 */
using System;
using DevExpress.CodeRush.Core;

namespace CybeNia
{
    public class FeatureSettings
    {
        #region STR's

        /// <summary>
        /// Key names under the feature's section; renaming them leaves earlier stored values
        /// unread, so Load falls back to its defaults.
        /// </summary>
        private const string STR_Mode = "Mode";
        private const string STR_Description = "Description";

        #endregion

        #region Members
        private string _Name;
        private string _Description;
        private ConfirmChangesMode _Mode = ConfirmChangesMode.UseDefault;
        #endregion

        #region Construction
        public FeatureSettings(string name)
        {
            _Name = name;
        }

        public FeatureSettings(string name, string description)
        {
            _Name = name;
            _Description = description;
        }

        #endregion Construction

        public void Save(DecoupledStorage storage  )
        {
            if (storage == null)
                return;

            

            storage.WriteEnum(Name, STR_Mode, Mode);
            storage.WriteString(Name, STR_Description, Description, true);
        }

        public void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;
           
            // Missing values load as UseDefault and an empty string, so a never-saved feature ends
            // with an empty Description even if it was built with the one-argument constructor,
            // where it was null.
            Mode = storage.ReadEnum<ConfirmChangesMode>(Name, STR_Mode, ConfirmChangesMode.UseDefault);
            Description = storage.ReadString(Name, STR_Description, String.Empty, true);
        }

        #region Properties
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

       

        public ConfirmChangesMode Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }
        #endregion
    }
}
