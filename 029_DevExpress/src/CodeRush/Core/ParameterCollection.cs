namespace DevExpress.CodeRush.Core
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;

    /// <summary>
    /// Provides a strongly-typed collection of <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> objects.
    /// </summary>
    public class ParameterCollection : CollectionBase, ICloneable
    {
        #region Variables...
        /// <summary>
        /// Raw text of the last assignment, exposed through All. The string overload stores the
        /// text as given, while the array and StringCollection overloads rebuild it as CSV.
        /// </summary>
        private string _All;
        #endregion
        #region Constructors...
        /// <summary>
        /// Initializes a new instance of the <a href="CodeRush~DevExpress.CodeRush.Core.ParameterCollection.html">ParameterCollection</a> class.
        /// </summary>
        public ParameterCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <a href="CodeRush~DevExpress.CodeRush.Core.ParameterCollection.html">ParameterCollection</a> class containing the specified array of <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> objects.
        /// </summary>
        /// <param name="parameters">
        /// An array of <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> objects.
        /// </param>
        public ParameterCollection(Parameter[] parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");
            for (int i = 0; i < parameters.Length; i++)
            {
                // Null entries are skipped rather than rejected. With nulls in the array the
                // collection is shorter and later elements move to lower indexes; for example, {a,
                // null, b} puts b at index 1.
                if (parameters[i] != null)
                    this.List.Add(parameters[i]);
            }
        }
        #endregion
        #region Helpers
        /// <summary>
        /// This is the minimum number of values an assignment is expected to supply.
        /// </summary>
        private int GetNonOptionalParameterCount()
        {
            int numberOfNonOptionalParameters = 0;
            foreach (Parameter parameter in this)
            {
                if (!parameter.Optional)
                    numberOfNonOptionalParameters++;
            }
            return numberOfNonOptionalParameters;
        }
        private void ValidateAssignedParameterCount(int assignedParameterCount)
        {
            int nonOptionalParameterCount = GetNonOptionalParameterCount();
            int totalParameters = this.Count;

            // A count outside [required, total] only logs a warning with a stack trace, and the
            // assignment still goes ahead. For example, with 2 required of 3 total, 1 or 4 values
            // warn and 2 or 3 do not.
            if (assignedParameterCount < nonOptionalParameterCount || assignedParameterCount > totalParameters)
            {
                // The range form of the message is used only when some parameters are optional.
                // Otherwise required equals total, and a single expected count is reported.
                if (nonOptionalParameterCount < totalParameters)
                    DevExpress.CodeRush.Diagnostics.Commands.Log.SendWarningWithStackTrace("An invalid number of parameters were assigned to a parameter collection. Expected between '{0}' and '{1}' but it was '{2}'.", nonOptionalParameterCount, totalParameters, assignedParameterCount);
                else
                    DevExpress.CodeRush.Diagnostics.Commands.Log.SendWarningWithStackTrace("An invalid number of parameters were assigned to a parameter collection. Expected was '{0}' but it was '{1}'.", totalParameters, assignedParameterCount);
            }
        }
        #endregion
        #region Virtual members
        /// <summary>
        /// Performs additional custom processes when validating a value.
        /// </summary>
        /// <param name="value">
        /// The Object to validate.
        /// </param>
        protected override void OnValidate(Object value)
        {
            // CollectionBase calls this on Add, Insert, Remove and indexed set, so null and
            // non-Parameter objects are refused on those paths.
            if (value == null)
                throw new ArgumentNullException("value");

            if (!(value is Parameter))
                throw new ArgumentException("value must be of type Parameter");
        }
        #endregion
        #region ParameterCollection Specific Members
        internal void AssignValues(string values)
        {
            // All is recorded before the empty check, so an empty or null text is still stored
            // while every value stays cleared.
            _All = values;
            // Values are cleared first so that parameters not covered by this assignment don't
            // keep a value from an earlier one.
            this.ClearValues();
            if (CodeRush.StrUtil.IsNullOrEmpty(values))
                return;

            string[] strValues = CodeRush.StrUtil.ParseCSV(values);
            ValidateAssignedParameterCount(strValues.Length);
            // Values beyond Count are dropped, and parameters past the supplied values stay
            // cleared. For example, 3 parameters with 5 values assign the first 3, and 3
            // parameters with 1 value assign only the first.
            int count = Math.Min(this.Count, strValues.Length);
            for (int i = 0; i < count; i++)
                this[i].AssignValue(strValues[i]);
        }
        internal void AssignValues(string[] values)
        {
            this.ClearValues();

            // A null array clears every value but leaves All holding the text of the previous
            // assignment.
            if (values == null)
                return;
            _All = CodeRush.StrUtil.ConvertToCSV(values);
            ValidateAssignedParameterCount(values.Length);
            int count = Math.Min(this.Count, values.Length);
            for (int i = 0; i < count; i++)
                this[i].AssignValue(values[i]);
        }
        internal void AssignValues(StringCollection values)
        {
            this.ClearValues();
            if (values == null)
                return;
            string[] valuesAsString = new string[values.Count];
            // The collection is copied to an array so the same CSV, validation and assignment
            // steps as the array overload apply.
            values.CopyTo(valuesAsString, 0);
            _All = CodeRush.StrUtil.ConvertToCSV(valuesAsString);
            ValidateAssignedParameterCount(valuesAsString.Length);
            int count = Math.Min(this.Count, valuesAsString.Length);
            for (int i = 0; i < count; i++)
                this[i].AssignValue(valuesAsString[i]);
        }
        internal void ClearValues()
        {
            for (int i = 0; i < this.Count; i++)
                this[i].ClearValue();
        }
        /// <summary>
        /// Assigns values to the parameters in the collection.
        /// </summary>
        /// <param name="values">
        /// A CSV list of values.
        /// </param>
        public void Assign(string values)
        {
            this.AssignValues(values);
        }
        /// <summary>
        /// Adds a <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> value to the end of the collection.
        /// </summary>
        /// <param name="value">
        /// The <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> to be added to the end of the collection.
        /// </param>
        public void Add(Parameter value)
        {
            List.Add(value);
        }
        /// <summary>
        /// Gets a value indicating whether the collection contains the specified <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a>.
        /// </summary>
        /// <param name="value">
        /// The <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> to locate in the collection.
        /// </param>
        /// <returns>
        /// <b>true</b> if the <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> is contained in the collection; otherwise, <b>false</b>.
        /// </returns>
        public bool Contains(Parameter value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Gets a value indicating whether a key exists in the collection.
        /// </summary>
        /// <param name="name">
        /// The key to locate in the collection.
        /// </param>
        /// <returns>
        /// <b>true</b> if contains the key; otherwise, <b>false</b>.
        /// </returns>
        public bool Contains(string name)
        {
            int index = IndexOf(name);
            // A parameter that exists but has a null Value counts as absent, so the Get methods
            // return their defaults for it.
            return ((index >= 0) && (this[index].Value != null));
        }
        /// <summary>
        /// Retrieves a string value from the collection.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter whose value you want to retrieve.
        /// </param>
        /// <param name="defaultValue">
        /// The value to return if the indicated <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> doesn't exist.
        /// </param>
        /// <returns>
        /// If the specified <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> is in the collection, this method returns its value.  Otherwise, it returns <i>defaultValue</i> to the caller.<br/>
        /// String values, i.e. '"Test"' will have the double-quotes trimmed before being returned.
        /// </returns>
        public string GetString(string parameterName, string defaultValue)
        {
            string result = defaultValue;
            // The default is not trimmed, but the quote stripping below applies to it as well as
            // to a found value.
            if (Contains(parameterName))
                result = this[parameterName].ValueAsStr.Trim();

            // One enclosing pair of double quotes is removed, and only when the text has at least
            // two characters. For example, ' "Test" ' gives Test, "" gives an empty string, and a
            // lone " is kept.
            if (result != null && result.Length > 1)
                if (result[0] == '"' && result[result.Length - 1] == '"')
                    result = result.Substring(1, result.Length - 2);

            return result;
        }
        /// <summary>
        /// Retrieves a string value from the collection.  If the indicated parameter does not exist, this method returns String.Empty.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter whose value you want to retrieve.
        /// </param>
        /// <returns>
        /// If the specified <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> is in the collection, this method returns its value.  Otherwise, it returns String.Empty to the caller.<br/>
        /// String values, i.e. '"Test"' will have the double-quotes trimmed before being returned.
        /// </returns>
        public string GetString(string parameterName)
        {
            return GetString(parameterName, string.Empty);
        }
        /// <summary>
        /// Retrieves a int value from the collection.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter whose value you want to retrieve.
        /// </param>
        /// <param name="defaultValue">
        /// The value to return if the indicated <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> doesn't exist.
        /// </param>
        /// <returns>
        /// If the specified <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> is in the collection, this method returns its value.  Otherwise, it returns <i>defaultValue</i> to the caller.
        /// </returns>
        public int GetInt(string parameterName, int defaultValue)
        {
            int result = defaultValue;
            // The default is used when the name is missing or its value is unassigned. Otherwise
            // the result is whatever ValueAsInt yields; GetFloat and GetBool follow the same rule.
            if (Contains(parameterName))
                result = this[parameterName].ValueAsInt;
            return result;
        }
        /// <summary>
        /// Retrieves a int value from the collection.  If the specified parameter is not in the collection, 0 is returned.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter whose value you want to retrieve.
        /// </param>
        /// <returns>
        /// If the specified <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> is in the collection, this method returns its value.  Otherwise, it returns 0 to the caller.
        /// </returns>
        public int GetInt(string parameterName)
        {
            return GetInt(parameterName, 0);
        }

        /// <summary>
        /// Retrieves a float value from the collection.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter whose value you want to retrieve.
        /// </param>
        /// <param name="defaultValue">
        /// The value to return if the indicated <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> doesn't exist.
        /// </param>
        /// <returns>
        /// If the specified <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> is in the collection, this method returns its value.  Otherwise, it returns <i>defaultValue</i> to the caller.
        /// </returns>
        public float GetFloat(string parameterName, float defaultValue)
        {
            float result = defaultValue;
            if (Contains(parameterName))
                result = this[parameterName].ValueAsFloat;
            return result;
        }
        /// <summary>
        /// Retrieves a float value from the collection.  If the indicated parameter does not exist, this method returns 0.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter whose value you want to retrieve.
        /// </param>
        /// <returns>
        /// If the specified <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> is in the collection, this method returns its value.  Otherwise, it returns 0 to the caller.
        /// </returns>
        public float GetFloat(string parameterName)
        {
            return GetFloat(parameterName, 0);
        }

        /// <summary>
        /// Retrieves a bool value from the collection.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter whose value you want to retrieve.
        /// </param>
        /// <param name="defaultValue">
        /// The value to return if the indicated <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> doesn't exist.
        /// </param>
        /// <returns>
        /// If the specified <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> is in the collection, this method returns its value.  Otherwise, it returns <i>defaultValue</i> to the caller.
        /// </returns>
        public bool GetBool(string parameterName, bool defaultValue)
        {
            bool result = defaultValue;
            if (Contains(parameterName))
                result = this[parameterName].ValueAsBool;
            return result;
        }
        /// <summary>
        /// Retrieves a bool value from the collection.  If the indicated parameter does not exist, this method returns false.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter whose value you want to retrieve.
        /// </param>
        /// <returns>
        /// If the specified <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> is in the collection, this method returns its value.  Otherwise, it returns false to the caller.
        /// </returns>
        public bool GetBool(string parameterName)
        {
            return GetBool(parameterName, false);
        }
        /// <summary>
        /// Returns the zero-based index of the specified <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a>.
        /// </summary>
        /// <param name="value">
        /// The <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> to locate in the collection.
        /// </param>
        /// <returns>
        /// The zero-based index of the specified <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> in the collection; otherwise, -1.
        /// </returns>
        public int IndexOf(Parameter value)
        {
            return List.IndexOf(value);
        }
        /// <summary>
        /// Returns the zero-based index of the specified parameter name.
        /// </summary>
        /// <param name="name">
        /// The key to locate in the collection.
        /// </param>
        /// <returns>
        /// The zero-based index of the specified key, if it is contained in the collection; otherwise, -1.
        /// </returns>
        public int IndexOf(string name)
        {
            // Names are compared with case-sensitive ordinal equality. With duplicate names the
            // first match wins, here and in the string indexer.
            for (int i = 0; i < this.Count; i++)
                if (this[i].Name == name)
                    return i;
            return -1;
        }
        /// <summary>
        /// Inserts a <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> to the collection at the specified index.
        /// </summary>
        /// <param name="index">
        /// Zero-based index where <i>value</i> should be inserted.
        /// </param>
        /// <param name="value">
        /// The <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> to insert into the collection.
        /// </param>
        public void Insert(int index, Parameter value)
        {
            List.Insert(index, value);
        }
        /// <summary>
        /// Removes a specific <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> from the collection.
        /// </summary>
        /// <param name="value">
        /// The <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> to remove from the collection.
        /// </param>
        public void Remove(Parameter value)
        {
            List.Remove(value);
        }
        /// <summary>
        /// Gets the <a href="CodeRush~DevExpress.CodeRush.Core.Parameter.html">Parameter</a> at the zero-based index of the collection.
        /// </summary>
        public Parameter this[int index]
        {
            get { return ((Parameter)(List[index])); }
        }
        /// <summary>
        /// Gets the parameter whose name is specified.
        /// </summary>
        public Parameter this[string name]
        {
            get
            {
                for (int i = 0; i < this.Count; i++)
                    if (((Parameter)(List[i])).Name == name)
                        return ((Parameter)(List[i]));
                // An unknown name gives null rather than an exception. The Get methods never reach
                // this case because they check Contains first.
                return null;
            }
        }
        /// <summary>
        /// Gets the original string text used to create this parameter collection.
        /// </summary>
        public string All
        {
            get { return _All; }
        }

        /// <summary>
        /// Creates a copy of this ParameterCollection.
        /// </summary>
        /// <returns>
        /// The new Parameter Collection.
        /// </returns>
        public ParameterCollection Clone()
        {
            // The copy starts with All unset (null). Only the parameters are carried over, each
            // through its own Clone.
            ParameterCollection newParameters = new ParameterCollection();
            for (int i = 0; i < Count; i++)
                newParameters.Add(this[i].Clone());
            return newParameters;
        }

        #endregion
        #region ICloneable Implementation
        object ICloneable.Clone()
        { return Clone(); }
        #endregion
    }
}
