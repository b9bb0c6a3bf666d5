/*
 * Describes an intelligent paste action as a CodeRush feature, so the command's availability can
 * be checked against feature settings.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace NorviDor
{
    public class SmartPasteFeature : IFeatureWithScope
    {
        string _Description, _OptionPage;

        string _Name = string.Empty;

        public SmartPasteFeature(string name, string description, string optionPage)
        {
            // The name is normalized: "Smart Case" becomes "Intelligent Case", "Paste Quoted"
            // becomes "Intelligent Paste Quoted", and "Quoted" becomes "Intelligent Paste Quoted".
            // The name must not be null.
            if (name.StartsWith("Smart"))
                _Name = name;
            else if (name.StartsWith("Paste"))
                _Name = string.Format("Intelligent {0}", name);
            else
                _Name = string.Format("Intelligent Paste {0}", name);

            // Only names from the first branch still start with "Smart", and their five letters
            // are swapped for "Intelligent".
            if (_Name.StartsWith("Smart"))
            {
                _Name = _Name.Remove(0, 5);
                _Name = "Intelligent" + _Name;
            }

            _Description = description;
            // A null or empty option page falls back to the full name of the setup options page.
            if (String.IsNullOrEmpty(optionPage))
                _OptionPage = CodeRush.Options.GetFullName(typeof(OptSmartPasteSetup));
            else
                _OptionPage = optionPage;
        }

        #region IFeatureWithScope Members

        public string Scope
        {
            get { return "Smart Paste"; }
        }

        #endregion

        #region IFeature Members

        public IActionControls Controls
        {
            get { return null; }
            set { }        
        }

        public string Description
        {
            get { return _Description; }
        }

        public FeatureProduct FeatureProduct
        {
            get { return FeatureProduct.CodeRush; }
        }

        public string Name
        {
            get { return _Name; }
        }

        public string OptionsPage
        {
            get { return _OptionPage; }
        }

        #endregion
    }
}
