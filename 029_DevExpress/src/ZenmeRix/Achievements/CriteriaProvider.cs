/*
 * Plug-in provider in the "Criteria" extension category with three operations: incrementing a
 * criteria value, computing progress from a value and its maximum, and parsing a value from text.
 * Each operation raises an event and reads the answer back from the event's arguments. With no
 * subscriber an operation returns a fixed default of null, 0 or false. All handlers of one event
 * see the same argument object, so the last handler to write the result wins. It reports every
 * language as supported.
 */
using System;
using System.ComponentModel;

using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Achievements
{
    public class CriteriaProvider : ProviderBase
    {
        private System.ComponentModel.Container components;

        public CriteriaProvider()
            : this(null) { }

        public CriteriaProvider(IContainer container)
        {
            if (container != null)
                container.Add(this);

            this.InitializeComponent();
        }

        #region Designer code
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #region Internal stuff

        /// <summary>
        /// Value starts as the input, so a handler that leaves it untouched makes the increment
        /// return the input unchanged.
        /// </summary>
        protected object OnCriteriaValueIncrement(object value)
        {
            if (IncrementValue == null)
                return null;
            CriteriaValueEventArgs e = new CriteriaValueEventArgs(value);
            IncrementValue(this, e);

            return e.Value;
        }

        /// <summary>
        /// Progress is a double that defaults to 0, and that 0 is returned if no handler sets it.
        /// </summary>
        protected double OnCalculateProgress(object maxValue, object value)
        {
            if (CalculatePropress == null)
                return 0;
            CriteriaProgressEventArgs e = new CriteriaProgressEventArgs(maxValue, value);
            CalculatePropress(this, e);

            return e.Progress;
        }

        /// <summary>
        /// Returns true whenever a handler exists, even if no handler assigned Value, so a true
        /// result can still come with a null value.
        /// </summary>
        protected bool OnGetValueFromString(string stringValue, out object value)
        {
            value = null;
            if (GetValueFromString == null)
                return false;
            CriteriaValueFromStringEventArgs e = new CriteriaValueFromStringEventArgs(stringValue);
            GetValueFromString(this, e);

            value = e.Value;
            return true;
        }
        #endregion

        #region Public methods
        public object IncrementCriteriaValue(object value)
        {
            return OnCriteriaValueIncrement(value);
        }

        public double CalculateCriteriaProgress(object maxValue, object value)
        {
            return OnCalculateProgress(maxValue, value);
        }

        public bool TryGetValueFromString(string stringValue, out object value)
        {
            return OnGetValueFromString(stringValue, out value);
        }
        public override bool IsLanguageSupported(string languageID)
        {
            return true;
        }
        #endregion

        #region Extension support
        protected internal override string ExtensionCategory { get { return "Criteria"; } }
        #endregion

        #region Events
        public event EventHandler<CriteriaValueEventArgs> IncrementValue;
        public event EventHandler<CriteriaProgressEventArgs> CalculatePropress;
        public event EventHandler<CriteriaValueFromStringEventArgs> GetValueFromString;
        #endregion
    }

    /// <summary>
    /// Carries the value in, and the handler's replacement out, through the same settable property.
    /// </summary>
    public class CriteriaValueEventArgs : EventArgs
    {
        public CriteriaValueEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
    }

    /// <summary>
    /// MaxValue and Value are read-only inputs, and Progress is the only output that handlers
    /// write.
    /// </summary>
    public class CriteriaProgressEventArgs : EventArgs
    {
        public CriteriaProgressEventArgs(object maxValue, object value)
        {
            MaxValue = maxValue;
            Value = value;
        }

        public object MaxValue { get; private set; }

        public object Value { get; private set; }

        public double Progress { get; set; }
    }

    /// <summary>
    /// StringValue is the text to parse, and Value receives the parsed result.
    /// </summary>
    public class CriteriaValueFromStringEventArgs : EventArgs
    {
        public CriteriaValueFromStringEventArgs(string stringValue)
        {
            StringValue = stringValue;
        }
        public string StringValue { get; private set; }

        public object Value { get; set; }
    }
}
