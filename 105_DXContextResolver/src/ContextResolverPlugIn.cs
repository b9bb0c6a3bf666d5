/*
 * Resolves context names that no loaded plug-in provides, by answering from remembered defaults or
 * by asking the user in a modal dialog. InitializePlugIn loads the defaults from the options
 * storage and then registers this object as a resolver. Resolve checks the in-memory defaults
 * first, guards against re-entering the same context, and then shows FrmContextUnavailable. If the
 * user asks for the answer to be remembered, it adds the answer and rewrites the whole list to
 * storage. When the defaults options page reports changes, the list is reloaded from that same
 * storage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DX_ContextResolver
{
    public class ContextResolverPlugIn : StandardPlugIn , IContextResolver
    {
        public ContextResolverPlugIn()
        {
            InitializeComponent();
        }

        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            // Loading has to come before registration, so that a Resolve arriving right after
            // registration already sees saved answers instead of prompting again.
            LoadDefaultContexts();
            CodeRush.Context.RegisterContextResolver(this);
        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((ISupportInitialize)(this)).BeginInit();
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ContextResolverPlugIn_OptionsChanged);
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion

        /// <summary>
        /// Names of contexts whose dialog is open right now, used as a set with each key mapped to
        /// itself; it is created lazily on the first add.
        /// </summary>
        private Dictionary<string, string> _ResolvingContexts;

        private DefaultValueCollection _DefaultValues;
        public DefaultValueCollection DefaultValues
        {
            get
            {
                if (_DefaultValues == null)
                    _DefaultValues = new DefaultValueCollection();
                return _DefaultValues;
            }
        }

        private void AddResolvingContext(string context)
        {
            // Null or empty names are never tracked, so IsResolving stays false for them and the
            // re-entry guard in Resolve does not apply to them.
            if (String.IsNullOrEmpty(context))
                return;
            if (_ResolvingContexts == null)
                _ResolvingContexts = new Dictionary<string, string>();
            if (_ResolvingContexts.ContainsKey(context))
                return;
            _ResolvingContexts.Add(context, context);
        }
        private void RemoveResolvingContext(string context)
        {
            if (IsResolving(context))
                _ResolvingContexts.Remove(context);
        }
        private bool IsResolving(string context)
        {
            if (String.IsNullOrEmpty(context))
                return false;
            if (_ResolvingContexts == null)
                return false;
            return _ResolvingContexts.ContainsKey(context);
        }

        public ContextResult Resolve(string context, string parameters)
        {
            // A remembered default wins before any guard or dialog: once the user has saved Yes
            // for X(a), Resolve("X","a") returns Available without prompting.
            DefaultValue defaultValue = DefaultValues.Find(context, parameters);
            if (defaultValue != null)
                return defaultValue.ContextResult;
            // The re-entry guard is keyed on the context name only: while the dialog for X(a) is
            // open, a nested Resolve of X with any parameters returns Unknown instead of opening a
            // second dialog.
            if (IsResolving(context))
                return ContextResult.Unknown;
            AddResolvingContext(context);
            try
            {
                bool shouldSave;
                ContextResult result = FrmContextUnavailable.GetContext(context, parameters, out shouldSave);
                if (!shouldSave)
                    return result;
                DefaultValues.Add(new DefaultValue(context, parameters, result));
                SaveDefaultContexts();
                return result;
            }
            finally 
            {
                // Runs even if the dialog throws, so a failure cannot leave the context marked and
                // make every later request for it return Unknown.
                RemoveResolvingContext(context);
            }
        }

        private void LoadDefaultContexts()
        {
            // Clear goes through the lazy getter, which makes _DefaultValues non-null before the
            // loop adds to the field directly.
            DefaultValues.Clear();
            using (DecoupledStorage storage = OptUnavailableContext.Storage)
            {
                // This layout is shared with the options page: General/Count holds the number of
                // entries, and each entry is stored under Defaults as Name, Params, Value and
                // IgnoreParams, suffixed with its index. A missing Value reads as Unavailable.
                int count = storage.ReadInt32("General", "Count", 0);
                for (int i = 0; i < count; i++)
                {
                    string name = storage.ReadString("Defaults", "Name" + i.ToString(), "");
                    string parameters = storage.ReadString("Defaults", "Params" + i.ToString(), "");
                    ContextResult value = (ContextResult)storage.ReadEnum("Defaults", "Value" + i.ToString(), typeof(ContextResult), ContextResult.Unavailable);
                    DefaultValue defaultValue = new DefaultValue(name, parameters, value);
                    defaultValue.IgnoreParameters = storage.ReadBoolean("Defaults", "IgnoreParams" + i.ToString(), false);
                    this._DefaultValues.Add(defaultValue);
                }
            }
        }

        private void SaveDefaultContexts()
        {
            using (DecoupledStorage storage = OptUnavailableContext.Storage)
            {
                int count = DefaultValues.Count;
                // Only indexes below Count are read back, so keys left over from a longer earlier
                // list are ignored.
                storage.WriteInt32("General", "Count", count);
                for (int i = 0; i < count; i++)
                {
                    DefaultValue defaultValue = DefaultValues[i];
                    storage.WriteString("Defaults", "Name" + i.ToString(), defaultValue.Name);
                    storage.WriteString("Defaults", "Params" + i.ToString(), defaultValue.Parameters);
                    storage.WriteEnum("Defaults", "Value" + i.ToString(), defaultValue.ContextResult);
                    storage.WriteBoolean("Defaults", "IgnoreParams" + i.ToString(), defaultValue.IgnoreParameters);
                }
            }
        }

        private void ContextResolverPlugIn_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs ea)
        {
            // Committing the options page may have deleted or toggled entries, so the in-memory
            // list is replaced with what was stored.
            if (ea.OptionsPages.Contains(typeof(OptUnavailableContext)))
                LoadDefaultContexts();
        }
    }
}
