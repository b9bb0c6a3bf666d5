/*
 * Names a feature to disable and gives a description, both set once by the constructor. It has no
 * SetValues, so each event needs a new instance.
 */
using System;

namespace DevExpress.CodeRush.Core
{
    public class DisableFeatureEventArgs : EventArgs
    {
        private string _Description;
        private string _Feature;
        public DisableFeatureEventArgs(string feature, string description)
        {
            _Feature = feature;
            _Description = description;
        }
        public string Description { get { return _Description; } }
        public string Feature { get { return _Feature; } }
    }
}
