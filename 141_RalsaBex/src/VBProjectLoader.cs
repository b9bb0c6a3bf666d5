/*
 * Builds Visual Basic project elements from Visual Studio automation projects and fills in their
 * language options and conditional compilation symbols. LoadProject lets the base loader create
 * the element, then ReloadOptions copies Option Strict, Explicit and Infer from the project
 * properties, falling back to stored defaults when a property is absent or unreadable. ReadDefines
 * first collects the built-in symbols from the active configuration and project (DEBUG, TRACE,
 * PLATFORM, CONFIG, _MYTYPE, TARGET, VBC_VER), then parses the user's DefineConstants into the
 * same dictionary. That order lets a user constant refer to a built-in symbol and replace one of
 * the same name.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.VB.Preprocessor;
using DevExpress.ZenmeRix.Parser;
using DevExpress.ZenmeRix.Common;
using EnvDTE;
using Property = EnvDTE.Property;

namespace RalsaBex
{    
    /// <summary>
    /// Project element type returned by CreateProject; it adds nothing to its base type.
    /// </summary>
    public class VBProjectElement : DevExpress.CodeRush.StructuralParser.VBProjectElement
    {
        public VBProjectElement(string name)
            : base(name)
        {
        }
    }

	public class VBProjectLoader : ProjectLoaderBase
	{
        public override ProjectElement LoadProject(Project project)
		{
            ProjectElement prj = base.LoadProject(project);
			// A null from the base loader is passed straight on, and no options are read for it.
			if (prj == null)
				return null;
			ReloadOptions(prj, project);
			return prj;
		}

        public override void ReloadOptions(ProjectElement prj, Project project)
        {
            // With either argument null the element keeps whatever options it already had.
            if (project == null || prj == null)
                return;

            Properties properties = project.Properties;
            bool? optionStrict = GetOption(properties, "OptionStrict");
            bool? optionInfer = GetOption(properties, "OptionInfer");
            bool? optionExplicit = GetOption(properties, "OptionExplicit");

            // Each option is independent: a missing OptionStrict does not stop OptionExplicit or
            // OptionInfer from being applied.
            if (optionStrict.HasValue)
            {
                prj.OptionStrict = optionStrict.Value ? OptionStrict.On : OptionStrict.Off;
            }
            else
            {
                prj.OptionStrict = _DefaultOptionStrict;
            }

            if (optionExplicit.HasValue)
            {
                prj.OptionExplicit = optionExplicit.Value ? OptionExplicit.On : OptionExplicit.Off;
            }
            else
            {
                prj.OptionExplicit = _DefaultOptionExplicit;
            }

            if (optionInfer.HasValue)
            {
                prj.OptionInfer = optionInfer.Value ? OptionInfer.On : OptionInfer.Off;
            }
            else
            {
                prj.OptionInfer = _DefaultOptionInfer;
            }
        }

        /// <summary>
        /// Returns null for "not known", so the caller can use its default. This covers null
        /// properties, a missing property, a null value and any exception thrown by Item, Value or
        /// the conversion. Convert.ToBoolean accepts a boolean or strings such as "True" and
        /// "false".
        /// </summary>
        private bool? GetOption(Properties properties, string propertyName)
        {
            if (properties == null)
                return null;

            try
			{

                Property prop = properties.Item(propertyName);
                if (prop == null)
                    return null;
                object val = prop.Value;
				if (val == null)
					return null;
                return Convert.ToBoolean(val);
			}
			catch
			{
				return null;
			}
        }

        #region Overrides
        protected override ProjectElement CreateProject(string name)
		{
            return new VBProjectElement(name);
		}

        protected override Dictionary<string, object> ReadDefines(Project project)
		{
            // A null project gives null, but a project without a configuration gives an empty
            // dictionary.
            if (project == null)
                return null;
            Configuration config = GetConfiguration(project);
            if (config == null)
                return new Dictionary<string, object>();
            Dictionary<string, object> defines = GetProjectCondCompSymbols(config, project);
            Properties properties = config.Properties;
            // The user's DefineConstants text is split, trimmed and merged over the built-in
            // symbols collected just above.
            string constSymbols = properties.Item("DefineConstants").Value as string;
            if (!string.IsNullOrEmpty(constSymbols))
            {
                string[] consts = constSymbols.Split(Separator);
                consts = TrimAll(consts);
                defines = GetDefines(consts, defines);
            }
            return defines;
		}

        protected override bool IsEqualsValues(object prevValue, object currentValue)
        {
            // A null on either side counts as unequal, even when both are null.
            if (prevValue == null || currentValue == null)
                return false;

            try
            {
                if (prevValue is bool && currentValue is bool)
                    return ((bool)prevValue == (bool)currentValue);

                if (prevValue is string && currentValue is string)
                    return ((string)prevValue == (string)currentValue);

                // Values of different kinds, such as a string and a Number, fall through and
                // compare as unequal.
                if (prevValue is Nothing && currentValue is Nothing)
                    return true;

                if (prevValue is Number && currentValue is Number)
                    return ((Number)prevValue).IsEqualTo((Number)currentValue);
            }
            catch
            {
                return false;
            }
            return false;
        }

        #endregion

        #region Defines related

        /// <summary>
        /// Every failure is swallowed, so entries added before a failing cast are kept and later
        /// ones are skipped. For example, DefineDebug true, DefineTrace false and DebugSymbols true
        /// give DEBUG and CONFIG = "Debug", but no TRACE.
        /// </summary>
        private Dictionary<string, object> GetProjectCondCompSymbols(global::EnvDTE.Configuration dteConfiguration, Project project)
        {
            Properties properties = dteConfiguration.Properties;
            Dictionary<string, object> result = new Dictionary<string, object>();
			try
			{
                bool definedDebug = (bool)(properties.Item("DefineDebug").Value);
                if (definedDebug)
                {
                    result.Add("DEBUG", Evaluator.GetNumberFromCondition(definedDebug));
                }
                bool definedTrace = (bool)(properties.Item("DefineTrace").Value);
                if (definedTrace)
                {
                    result.Add("TRACE", Evaluator.GetNumberFromCondition(definedTrace));
                }
                string platformTarget = (properties.Item("PlatformTarget").Value as string);
				if (platformTarget != null)
				{
					result.Add("PLATFORM", platformTarget);
				}
                bool debugSymbols = (bool)(properties.Item("DebugSymbols").Value);
                string configValue = "Release";
				if (debugSymbols)
				{
					configValue = "Debug";
				}
                // CONFIG follows DebugSymbols, not the configuration's name, so a configuration
                // with debug symbols gets "Debug" whatever it is called.
                result.Add("CONFIG", configValue);
                AddCondCompSymbols(project, result);
                AddVBC_VER(result);
            }
			catch
			{}
            return result;
        }

        private void AddVBC_VER(Dictionary<string, object> result)
        {
            // Versions below Visual Studio 2005 get no VBC_VER entry at all.
            if (result == null || ParserServices.VSSettingsService.VersionLessThan(VisualStudioVersion.VisualStudio2005))
                return;
            VisualStudioVersion vsVersion = ParserServices.VSSettingsService.GetVersion();
            string key = "VBC_VER";
            FloatNum number = new FloatNum();
            // Visual Studio 2005 maps to 8.0, and every later version maps to 9.0.
            if (vsVersion == VisualStudioVersion.VisualStudio2005)
                number.Item = 8.0m;
			else
                number.Item = 9.0m;
            result.Add(key, number);
        }

        private void AddCondCompSymbols(Project project, Dictionary<string, object> result)
        {
            if (project == null || result == null)
                return;
            Properties properties = project.Properties;
            string myTypeValue;
            myTypeValue = properties.Item("MyType").Value as string;
            // Without a MyType value, neither _MYTYPE nor TARGET is added.
            if (myTypeValue == null)
                return;
            result.Add("_MYTYPE", myTypeValue);
            string target = GetTargetValue(myTypeValue);
            if (target == null)
                return;
            result.Add("TARGET", target);
        }

        #region Selects the target compiler value

        //http://msdn2.microsoft.com/en-us/library/32wcb9af.aspx
        private string GetTargetValue(string myType)
        {
            if (myType == null)
                return null;
            // The comparison is exact and case-sensitive. For example, "Windows" gives "library",
            // and any unlisted value, such as "Empty", gives "module".
            if (string.Compare(myType, "WindowsFormsWithCustomSubMain") == 0)
                return "winexe";
            else if (string.Compare(myType, "Windows") == 0)
                return "library";
            else if (string.Compare(myType, "Console") == 0)
                return "exe";
            else if (string.Compare(myType, "WindowsForms") == 0)
                return "winexe";
            else if (string.Compare(myType, "WebControl") == 0)
                return "library";
            else
                return "module";
        }
        #endregion

        #region Selects user defines

        /// <summary>
        /// Defines are applied in order, so a later name overwrites an earlier or built-in one.
        /// Returns null when either argument is null.
        /// </summary>
        private Dictionary<string, object> GetDefines(string[] consts, Dictionary<string, object> result)
        {
            if (consts == null || result == null)
                return null;

            string defineName = null;
            object defineValue = null;
            foreach (string wholeDefine in consts)
            {
                // The result dictionary serves as both the target and the lookup for values, so
                // "B=A" after "A=1" can use A.
                GetDefineValue(wholeDefine, result, out defineName, out defineValue);
                // Entries with no usable name, such as an empty piece or "=5", are skipped.
                if (!string.IsNullOrEmpty(defineName))
                {
                    if (result.ContainsKey(defineName))
                        result[defineName] = defineValue;
                    else
                        result.Add(defineName, defineValue);
                }
            }
            return result;
        }

        private void GetDefineValue(string wholeDefine, Dictionary<string, object> prevProjectDefines, out string name, out object resultValue)
        {
            name = null;
            resultValue = null;

            if (string.IsNullOrEmpty(wholeDefine))
                return;

            // Splitting into at most two pieces keeps any later '=' in the value. For example,
            // "A=B=C" gives name "A" and value "B=C".
            string[] nv = wholeDefine.Split(_ValueSeparator, 2);
            if (nv == null || nv.Length < 1)
                return;

            name = nv[0];

            if (string.IsNullOrEmpty(name))
                return;
            // Names are trimmed and upper-cased, so "debug" and "DEBUG" refer to the same key.
            name = name.Trim().ToUpper();
            // A bare name such as "BETA" takes the value "True", just as if "BETA=True" had been
            // written.
            string value = "True";
            if (nv.Length == 2)
                value = nv[1];

            resultValue = GetValue(value, prevProjectDefines);
        }

        private object GetValue(string value, Dictionary<string, object> prevProjectDefines)
        {
            // An empty value, as in "X=", still stores X, but with a null value.
            if (string.IsNullOrEmpty(value))
                return null;

            return VBPreprocessor.GetExpressionValue(value, prevProjectDefines);
        }
        #endregion

        #endregion // Defines related

        #region Private's area

        /// <summary>
        /// These two defaults have no initializer, so they keep their enum type's default value.
        /// </summary>
        private OptionExplicit _DefaultOptionExplicit;
        private OptionInfer _DefaultOptionInfer;
        private char[] _ValueSeparator = new char[] { '=' };
        private OptionStrict _DefaultOptionStrict = OptionStrict.Off;

        #endregion
    }
}
