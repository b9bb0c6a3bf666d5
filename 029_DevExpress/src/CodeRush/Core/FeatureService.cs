/*
 * Forwards feature queries and updates to a single static engine shared by every FeatureService
 * instance. While no engine is set, the Engine getter asks the loader to demand the service named
 * FeatureUI. Each wrapper method checks Engine for null first and falls back to a fixed answer, so
 * calls made before an engine is registered do nothing or return a default instead of failing.
 */
using DevExpress.CodeRush.Common;
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Diagnostics.General;

namespace DevExpress.CodeRush.Core
{
    public class FeatureService : Service, IFeatureService
    {
        /// <summary>
        /// The field is static, so one engine serves all instances, and being private, only this
        /// class's Engine setter writes it.
        /// </summary>
        static IFeatureService _Engine;
        /// <summary>
        /// The internal constructor keeps creation inside this assembly.
        /// </summary>
        internal FeatureService()
        {
        }
        protected internal override string Name
        {
            // The same string is passed to DemandService in the Engine getter.
            get { return "FeatureUI"; }
        }
        internal static IFeatureService Engine
        {
            get
            {
                // If the demand fails (LoadTimerStarted carries Failed), the error is logged
                // and null is returned for this call.
                if (_Engine == null)
                {
                    DemandResult result = CodeRush.LoaderEngine.DemandService("FeatureUI");
                    if ((DemandResult.LoadTimerStarted & result) == DemandResult.LoadTimerStarted)
                        Log.SendErrorWithStackTrace("Attempt to demand FeatureServices has failed.");
                }
                return _Engine;
            }
            set
            {
                // Replacing one engine with another throws, but assigning null is always allowed,
                // so an engine can be cleared and then set again.
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("FeatureServices.Engine is already set.");
                _Engine = value;
            }
        }

        public void Enable(string featureName)
        {
            // While no engine is set, every call here and in the other wrappers reaches the getter
            // again and so triggers a new demand.
            if (Engine == null)
                return;
            Engine.Enable(featureName);
        }

        public void Disable(string featureName)
        {
            if (Engine == null)
                return;
            Engine.Disable(featureName);
        }

        public bool CanExecuteShortcut(ShortcutBase firstKey, ShortcutBase secondKey, string actionName, string description, string optionPage)
        {
            // Without an engine the execution checks return true, so shortcuts, templates and
            // features are permitted by default.
            if (Engine == null)
                return true;
            return Engine.CanExecuteShortcut(firstKey, secondKey, actionName, description, optionPage);
        }

        public bool CanExecuteTemplate(string templateName, string expansionText, string comments, string optionPage)
        {
            if (Engine == null)
                return true;
            return Engine.CanExecuteTemplate(templateName, expansionText, comments, optionPage);
        }

        public bool CanExecuteFeature(IFeature feature)
        {
            if (Engine == null)
                return true;
            return Engine.CanExecuteFeature(feature);
        }

        public void IncreaseQuery(ProviderBase provider)
        {
            if (Engine == null)
                return;
            Engine.IncreaseQuery(provider);
        }

        public FeatureState GetFeatureState(string featureName)
        {
            // Without an engine this returns FeatureState.None; GetRequestCount returns 0 and both
            // key binding checks return false.
            if (Engine == null)
                return FeatureState.None;
            return Engine.GetFeatureState(featureName);
        }

        public bool VSBindingMatchesTheFirstKey(ShortcutBase firstKey)
        {
            if (Engine == null)
                return false;
            // The call goes to the engine's VSBindingHasMachesFirstKey, the same member the
            // obsolete method below uses, so both names give the same answer.
            return Engine.VSBindingHasMachesFirstKey(firstKey);
        }

        public void AddTemplate(string name)
        {
            if (Engine == null)
                return;

            Engine.AddTemplate(name);
        }

        public void AddShortcut(string name)
        {
            if (Engine == null)
                return;

            Engine.AddShortcut(name);
        }

        public void RemoveFeature(string name)
        {
            if (Engine == null)
                return;

            Engine.RemoveFeature(name);
        }

        public void AddFeature(string name)
        {
            if (Engine == null)
                return;

            Engine.AddFeature(name);
        }

        public void ShowHintWindow(ActionWindowHint hint)
        {
            if (Engine == null)
                return;

            Engine.ShowHintWindow(hint);
        }

        public int GetRequestCount(string featureName, string featureScope)
        {
            if (Engine == null)
                return 0;

            return Engine.GetRequestCount(featureName, featureScope);
        }

        /// <summary>
        /// Hidden from completion lists, and the Obsolete attribute makes the compiler warn at each
        /// use with a pointer to VSBindingMatchesTheFirstKey; its body matches that method.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use VSBindingMatchesTheFirstKey")]
        public bool VSBindingHasMachesFirstKey(ShortcutBase firstKey)
        {
            if (Engine == null)
                return false;
            return Engine.VSBindingHasMachesFirstKey(firstKey);
        }
    }
}
