using System;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// One named colour of a ColorSettingGroup. Its colour is either its own or taken from another
    /// setting it is bound to (for example "Text Editor"/"Background"); a change notifies the group,
    /// which reports it through EventNexus.ColorSettingsChanged. The colour schemes engine saves it
    /// through CodeRush.Color.Save. A setting with a fixed value is never reset, saved or re-bound by
    /// the schemes.
    /// </summary>
    [ToolboxItem(false)]
    public class ColorSetting
    {
        string _Name;
        string _DisplayName;
        string _Description;
        Color _DefaultColor = Color.Empty;
        string _DefaultBindingGroup;
        string _DefaultBindingColorSetting;
        bool _HasFixedValue;
        Color _Color = Color.Empty;
        ColorSetting _Binding;
        ColorSettingGroup _ParentGroup;
        bool _Resolving;

        bool _HasSnapshot;
        Color _SnapshotColor;
        ColorSetting _SnapshotBinding;

        public ColorSetting()
        {
        }

        public ColorSetting(string name, string displayName, Color defaultColor)
        {
            _Name = name;
            _DisplayName = displayName;
            _DefaultColor = defaultColor;
        }

        protected virtual void OnChanged()
        {
            if (_ParentGroup != null)
                _ParentGroup.ItemChanged(this);
            EventHandler handler = Changed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        void ehBindingChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        void SetBinding(ColorSetting binding)
        {
            if (_Binding != null)
                _Binding.Changed -= ehBindingChanged;
            _Binding = binding;
            if (_Binding != null)
                _Binding.Changed += ehBindingChanged;
        }

        /// <summary>
        /// Whether binding this setting to the given one would make the chain of bindings come back
        /// to this setting.
        /// </summary>
        public bool IsClosedLoopBinding(ColorSetting binding)
        {
            ColorSetting current = binding;
            int steps = 0;
            while (current != null)
            {
                if (current == this)
                    return true;
                // A chain longer than any sane one is a loop that doesn't pass through this setting.
                if (++steps > 1000)
                    return true;
                current = current._Binding;
            }
            return false;
        }

        /// <summary>
        /// Binds to the setting named by DefaultBindingGroup and DefaultBindingColorSetting when one is
        /// named and can be found, else takes DefaultColor.
        /// </summary>
        public virtual void RestoreDefaults()
        {
            ColorSetting binding = null;
            if (!string.IsNullOrEmpty(_DefaultBindingGroup) && !string.IsNullOrEmpty(_DefaultBindingColorSetting) && CodeRush.Color != null)
                binding = CodeRush.Color.GetColorSetting(_DefaultBindingGroup, _DefaultBindingColorSetting);
            if (binding != null && !IsClosedLoopBinding(binding))
                Binding = binding;
            else
                Color = _DefaultColor;
        }

        /// <summary>
        /// Remembers the current colour and binding, so that CancelChanges can return to them when
        /// the options page is cancelled.
        /// </summary>
        public void OnPrepareOptionsPage()
        {
            _SnapshotColor = _Color;
            _SnapshotBinding = _Binding;
            _HasSnapshot = true;
        }

        public void CancelChanges()
        {
            if (!_HasSnapshot)
                return;
            _HasSnapshot = false;
            if (_SnapshotColor == _Color && _SnapshotBinding == _Binding)
                return;
            _Color = _SnapshotColor;
            SetBinding(_SnapshotBinding);
            OnChanged();
        }

        public void CommitChanges()
        {
            _HasSnapshot = false;
            if (CodeRush.Color != null)
                CodeRush.Color.Save(this);
        }

        /// <summary>
        /// Forgets the remembered options-page state.
        /// </summary>
        public void ClearCache()
        {
            _HasSnapshot = false;
        }

        public override string ToString()
        {
            return GetDisplayName();
        }
        /// <summary>The name the setting is shown by; a kind of setting may name itself otherwise.</summary>
        protected virtual string GetDisplayName()
        {
            return string.IsNullOrEmpty(_DisplayName) ? _Name : _DisplayName;
        }

        public event EventHandler Changed;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public Color DefaultColor
        {
            get { return _DefaultColor; }
            set { _DefaultColor = value; }
        }
        public string DefaultBindingGroup
        {
            get { return _DefaultBindingGroup; }
            set { _DefaultBindingGroup = value; }
        }
        public string DefaultBindingColorSetting
        {
            get { return _DefaultBindingColorSetting; }
            set { _DefaultBindingColorSetting = value; }
        }
        public bool HasFixedValue
        {
            get { return _HasFixedValue; }
            set { _HasFixedValue = value; }
        }

        /// <summary>
        /// The colour: the bound setting's colour while bound, else the own colour, else (never set)
        /// the default binding's or DefaultColor. Setting it drops the binding.
        /// </summary>
        public Color Color
        {
            get { return GetColor(); }
            set
            {
                if (_Binding == null && _Color == value)
                    return;
                SetBinding(null);
                _Color = value;
                OnChanged();
            }
        }
        /// <summary>The colour the setting shows; a kind of setting may take it from elsewhere.</summary>
        protected virtual Color GetColor()
        {
            if (_Binding != null && !_Resolving)
            {
                _Resolving = true;
                try
                {
                    return _Binding.Color;
                }
                finally
                {
                    _Resolving = false;
                }
            }
            if (!_Color.IsEmpty)
                return _Color;
            return DefaultResolvedColor();
        }

        Color DefaultResolvedColor()
        {
            if (!_Resolving && !string.IsNullOrEmpty(_DefaultBindingGroup) && !string.IsNullOrEmpty(_DefaultBindingColorSetting) && CodeRush.Color != null)
            {
                ColorSetting binding = CodeRush.Color.GetColorSetting(_DefaultBindingGroup, _DefaultBindingColorSetting);
                if (binding != null && binding != this)
                {
                    _Resolving = true;
                    try
                    {
                        return binding.Color;
                    }
                    finally
                    {
                        _Resolving = false;
                    }
                }
            }
            return _DefaultColor;
        }

        /// <summary>
        /// The setting whose colour this one shows; null when it has its own colour. A binding that
        /// would close a loop is refused.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ColorSetting Binding
        {
            get { return GetBinding(); }
            set
            {
                if (_Binding == value)
                    return;
                if (value != null && IsClosedLoopBinding(value))
                    throw new ArgumentException(string.Format("Binding \"{0}\" to \"{1}\" would close a loop.", _Name, value.Name), "value");
                SetBinding(value);
                OnChanged();
            }
        }

        /// <summary>
        /// Whether the setting follows the IDE's colours (is bound) rather than having its own colour;
        /// turning it on binds to the default binding, turning it off keeps the current colour as its
        /// own.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseVsColor
        {
            get { return _Binding != null; }
            set
            {
                if (value == UseVsColor)
                    return;
                if (value)
                    RestoreDefaults();
                else
                    Color = Color;
            }
        }

        /// <summary>The setting whose colour this one follows; a kind of setting may follow none.</summary>
        protected virtual ColorSetting GetBinding()
        {
            return _Binding;
        }

        /// <summary>What previews the setting on the colour options page: its group's handler gives it; null for none.</summary>
        [Browsable(false)]
        public IColorSamplePreviewProvider PreviewProvider
        {
            get { return _ParentGroup == null ? null : _ParentGroup.GetPreviewProvider(this); }
        }

        [Browsable(false)]
        public ColorSettingGroup ParentGroup
        {
            get { return _ParentGroup; }
        }

        internal void SetParentGroup(ColorSettingGroup group)
        {
            _ParentGroup = group;
        }
    }
}
