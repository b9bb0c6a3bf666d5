/*
 * Brackets edits to a layout item, holds tooltip settings for layout items and wraps objects for a
 * property grid. It also manages data bindings for a layout item. SafeBaseLayoutItemChanger is
 * meant for a using block: StartChange runs on creation and EndChange on Dispose, with a check
 * that the item did not gain or lose its owner in between. The two tooltip option classes keep
 * their values in plain fields, which Assign copies from another instance of the same class.
 * BaseBindableProvider creates its binding collection only on first use and borrows the owner
 * control's binding context until one is set explicitly.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;

namespace DevExpress.ZenmeRix.Controls.XtraLayout {
    /// <summary>
    /// Create this before changing an item and dispose it afterwards, so that StartChange and
    /// EndChange calls pair up around the change.
    /// </summary>
    public class SafeBaseLayoutItemChanger : IDisposable {
        /// <summary>
        /// False when no item was given or when the item currently has no owner.
        /// </summary>
        protected bool HasOwner { get { return safeItem != null && safeItem.Owner != null; } }
        public SafeBaseLayoutItemChanger(BaseLayoutItem item) {
            this.safeItem = item;
            if (safeItem != null)
                safeItem.StartChange();
            // The owner state is captured after StartChange, so Dispose compares against the state
            // at the start of the change.
            this.wasOwner = HasOwner;
        }
        public void Dispose() {
            // Example: an item that has an owner when the changer is created but is detached
            // before Dispose gives HasOwner false against wasOwner true, so this throws.
            if (HasOwner != this.wasOwner)
                throw new Exception("internal error");
            // With a null item neither StartChange nor EndChange is called, and HasOwner is false
            // both times, so Dispose does nothing.
            if (safeItem != null)
                safeItem.EndChange();
        }
        BaseLayoutItem safeItem;
        bool wasOwner = false;
    }
    public class BaseToolTipOptions : DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptions {
        public BaseToolTipOptions() {
            // These values match the DefaultValue attributes below, so designers treat a fresh
            // instance as unchanged.
            this.showToolTipCore = false;
            this.toolTipTextCore = string.Empty;
            this.toolTipTitleCore = string.Empty;
            this.toolTipIconTypeCore = ToolTipIconType.None;
        }
        /// <summary>
        /// Copying only happens when the source is a BaseToolTipOptions. Any other BaseOptions goes
        /// through base.Assign only. Fields are copied directly, bypassing the property setters.
        /// </summary>
        public override void Assign(DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptions options) {
            base.Assign(options);
            BaseToolTipOptions tOptions = options as BaseToolTipOptions;
            if (tOptions != null) {
                this.showToolTipCore = tOptions.showToolTipCore;
                this.toolTipTextCore = tOptions.toolTipTextCore;
                this.toolTipTitleCore = tOptions.toolTipTitleCore;
                this.toolTipIconTypeCore = tOptions.toolTipIconTypeCore;

            }
        }
        string toolTipTextCore;
        string toolTipTitleCore;
        [
        DefaultValue(ToolTipIconType.None),
        XtraSerializableProperty,
        Category("ToolTip"),
        DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.BaseLayoutItem,ToolTipIconType")
        ]
        public ToolTipIconType ToolTipIconType {
            get { return toolTipIconTypeCore; }
            // The setter stores the value with no change notification, so nothing else is told of
            // the new icon type.
            set {
                this.toolTipIconTypeCore = value;
            }
        }
        ToolTipIconType toolTipIconTypeCore = ToolTipIconType.None;
        bool showToolTipCore = false;
        [
        DefaultValue(false),
       XtraSerializableProperty,
       Category("ToolTip"),
       DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.BaseLayoutItem,ShowToolTip")
        ]
        public bool ShowToolTip {
            get { return showToolTipCore; }
            set {
                this.showToolTipCore = value;
            }
        }
        [
        DefaultValue(""),
        XtraSerializableProperty,
        Category("ToolTip"),
        DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.BaseLayoutItem,ToolTipText")
        ]
        public string ToolTipText {
            get { return toolTipTextCore; }
            set {
                // No null check is made, so ToolTipText can hold null even though its default is
                // an empty string.
                this.toolTipTextCore = value;
            }
        }
        [
        DefaultValue(""),
        XtraSerializableProperty,
        Category("ToolTip"),
        DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.BaseLayoutItem,ToolTipTitle")
        ]
        public string ToolTipTitle {
            get { return toolTipTitleCore; }
            set {
                this.toolTipTitleCore = value;
            }
        }
    }
    public class BaseLayoutItemToolTipOptions : BaseToolTipOptions {
        /// <summary>
        /// Makes the protected ShouldSerialize check available to other types in the same assembly
        /// for a given owner component.
        /// </summary>
        protected internal bool ShouldSerializeCore(IComponent owner) { return ShouldSerialize(owner); }
    }
    /// <summary>
    /// This option set is separate from BaseToolTipOptions. It holds a main tooltip and an icon
    /// tooltip, each with text, title and icon type, and has no ShowToolTip flag.
    /// </summary>
    public class BaseLayoutItemOptionsToolTip : DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptions {
        public BaseLayoutItemOptionsToolTip() {
            this.toolTipTextCore = string.Empty;
            this.toolTipTitleCore = string.Empty;
            this.toolTipIconTypeCore = ToolTipIconType.None;
            this.iconToolTipTextCore = string.Empty;
            this.iconToolTipTitleCore = string.Empty;
            this.iconToolTipIconTypeCore = ToolTipIconType.None;
            // The icon tooltip is enabled by default, matching DefaultValue(true) on
            // EnableIconToolTip.
            this.enableIconToolTipCore = true;
        }
        /// <summary>
        /// Public wrapper over the inherited ShouldSerialize check for the given owner.
        /// </summary>
        public bool ShouldSerializeCore(IComponent owner) { return ShouldSerialize(owner); }

        /// <summary>
        /// Copies all seven fields only when the source is the same option type. Otherwise only the
        /// base state is assigned.
        /// </summary>
        public override void Assign(DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptions options) {
            base.Assign(options);
            BaseLayoutItemOptionsToolTip opts = options as BaseLayoutItemOptionsToolTip;
            if (opts != null) {
                this.toolTipTextCore = opts.toolTipTextCore;
                this.toolTipTitleCore = opts.toolTipTitleCore;
                this.toolTipIconTypeCore = opts.toolTipIconTypeCore;
                this.iconToolTipTextCore = opts.iconToolTipTextCore;
                this.iconToolTipTitleCore = opts.iconToolTipTitleCore;
                this.iconToolTipIconTypeCore = opts.iconToolTipIconTypeCore;
                this.enableIconToolTipCore = opts.enableIconToolTipCore;
            }
        }
        string toolTipTextCore;
        string toolTipTitleCore;
        string iconToolTipTextCore;
        string iconToolTipTitleCore;
        ToolTipIconType toolTipIconTypeCore;
        ToolTipIconType iconToolTipIconTypeCore;
        bool enableIconToolTipCore;

        /// <summary>
        /// The main tooltip text, title and icon type are marked Localizable, while the icon
        /// tooltip properties are not.
        /// </summary>
        [
        DefaultValue(""),
        Localizable(true),
        XtraSerializableProperty,
        DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.BaseLayoutItem.OptionsToolTip,ToolTip")
        ]
        public string ToolTip {
            get { return toolTipTextCore; }
            set { toolTipTextCore = value; }
        }
        [
        DefaultValue(""),
        Localizable(true),
        XtraSerializableProperty,
        DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.BaseLayoutItem.OptionsToolTip,ToolTipTitle")
        ]
        public string ToolTipTitle {
            get { return toolTipTitleCore; }
            set { toolTipTitleCore = value; }
        }
        [
        DefaultValue(ToolTipIconType.None),
        Localizable(true),
        XtraSerializableProperty,
        DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.BaseLayoutItem.OptionsToolTip,ToolTipIconType")
        ]
        public ToolTipIconType ToolTipIconType {
            get { return toolTipIconTypeCore; }
            set { toolTipIconTypeCore = value; }
        }
        [
        DefaultValue(""),
        XtraSerializableProperty,
        DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.BaseLayoutItem.OptionsToolTip,IconToolTip")
        ]
        public string IconToolTip {
            get { return iconToolTipTextCore; }
            set { iconToolTipTextCore = value; }
        }
        [
        DefaultValue(""),
        XtraSerializableProperty,
        DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.BaseLayoutItem.OptionsToolTip,IconToolTipTitle")
        ]
        public string IconToolTipTitle {
            get { return iconToolTipTitleCore; }
            set { iconToolTipTitleCore = value; }
        }
        [
        DefaultValue(ToolTipIconType.None),
        XtraSerializableProperty,
        DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.BaseLayoutItem.OptionsToolTip,IconToolTipIconType")
        ]
        public ToolTipIconType IconToolTipIconType {
            get { return iconToolTipIconTypeCore; }
            set { iconToolTipIconTypeCore = value; }
        }
        [
        DefaultValue(true),
        XtraSerializableProperty,
        DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.BaseLayoutItem.OptionsToolTip,EnableIconToolTip")
        ]
        public bool EnableIconToolTip {
            get { return enableIconToolTipCore; }
            set { enableIconToolTipCore = value; }
        }
        /// <summary>
        /// The icon type plays no part here. Example: ToolTip "" and ToolTipTitle "Info" gives
        /// true, while null or empty for both gives false.
        /// </summary>
        public bool CanShowToolTip() {
            return !string.IsNullOrEmpty(ToolTip) || !string.IsNullOrEmpty(ToolTipTitle);
        }
        /// <summary>
        /// The enable flag is checked first. Example: with EnableIconToolTip false this returns
        /// false even when IconToolTip is "Help", and with it true an empty text and title still
        /// give false.
        /// </summary>
        public bool CanShowIconToolTip() {
            return EnableIconToolTip && (!string.IsNullOrEmpty(IconToolTip) || !string.IsNullOrEmpty(IconToolTipTitle));
        }
    }
    /// <summary>
    /// Keeps one wrapped object for property-grid editing. It exposes that object through
    /// IDXObjectWrapper.SourceObject and leaves Clone to subclasses.
    /// </summary>
    public abstract class BasePropertyGridObjectWrapper : DevExpress.ZenmeRix.Controls.Utils.Design.IDXObjectWrapper {
        protected BasePropertyGridObjectWrapper()
            : base() {
        }
        public void SetWrappedObject(ISupportPropertyGridWrapper wrappedObject) {
            this.wrappedObjectCore = wrappedObject;
        }
        protected ISupportPropertyGridWrapper WrappedObject { get { return wrappedObjectCore; } }
        /// <summary>
        /// WrappedType throws NullReferenceException until SetWrappedObject has been given a
        /// non-null object.
        /// </summary>
        protected Type WrappedType { get { return WrappedObject.GetType(); } }
        object DevExpress.ZenmeRix.Controls.Utils.Design.IDXObjectWrapper.SourceObject { get { return wrappedObjectCore; } }
        private ISupportPropertyGridWrapper wrappedObjectCore = null;
        public abstract BasePropertyGridObjectWrapper Clone();
    }
    public abstract class LayoutWrapperBase : BasePropertyGridObjectWrapper {
        protected LayoutWrapperBase()
            : base() {
        }
        /// <summary>
        /// Flags the owning layout as modified after a property is set through the wrapper. The
        /// value itself is not used here. Targets that are not layout items, and items without an
        /// owner, are ignored.
        /// </summary>
        protected virtual void OnSetValue(object target, object value) {
            BaseLayoutItem item = target as BaseLayoutItem;
            if (item != null && item.Owner != null)
                item.Owner.SetIsModified(true);
        }
    }
    public class BaseBindableProvider : IDisposable {
        public BaseBindableProvider(BaseLayoutItem component) {
            this.componentCore = component;
            this.OnCreate();
        }
        public void Dispose() {
            OnDispose();
        }
        #region Public Properties
        /// <summary>
        /// The collection is created on first access and bound to the layout item. Code that only
        /// wants to know whether bindings exist should check dataBindingsCore, as UpdateBindings
        /// does.
        /// </summary>
        public System.Windows.Forms.ControlBindingsCollection DataBindings {
            get {
                if (dataBindingsCore == null)
                    dataBindingsCore = new System.Windows.Forms.ControlBindingsCollection(Component);
                return dataBindingsCore;
            }
        }
        public System.Windows.Forms.BindingContext BindingContext {
            // An explicitly set context wins. Otherwise the owner's control supplies one if it is
            // an IBindableComponent, and failing both the result is null.
            get {
                if (bindingContextCore != null) {
                    return bindingContextCore;
                } else {
                    System.Windows.Forms.IBindableComponent parent = GetParentBindableComponent();
                    if (parent != null)
                        return parent.BindingContext;
                    else
                        return null;
                }
            }
            set {
                // Assigning the same reference returns early, so bindings are not refreshed again.
                if (bindingContextCore == value)
                    return;
                this.bindingContextCore = value;
                OnBindingContextChanged();
            }
        }
        #endregion Public Properties
        #region Protected Properties
        protected System.Windows.Forms.IBindableComponent Component { get { return componentCore; } }
        #endregion Protected Properties
        #region Protected Methods
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected virtual void OnBindingContextChanged() {
            // This tests the field rather than the property. Setting the context to null therefore
            // does not rebind against the inherited parent context.
            if (this.bindingContextCore != null) {
                UpdateBindings(this.BindingContext);
            }
        }
        #endregion Protected Methods
        #region Public Methods
        /// <summary>
        /// Returns early when the collection was never created, which avoids creating an empty one
        /// through the DataBindings getter. Each binding is then pushed into the given context
        /// through the static BindingContext.UpdateBinding.
        /// </summary>
        public void UpdateBindings(System.Windows.Forms.BindingContext context) {
            if (this.dataBindingsCore == null)
                return;
            for (int i = 0; i < this.DataBindings.Count; i++)
                System.Windows.Forms.BindingContext.UpdateBinding(context, this.DataBindings[i]);
        }

        #endregion Public Methods
        private System.Windows.Forms.IBindableComponent GetParentBindableComponent() {
            // Returns null when there is no item or no owner, or when the owner's control is not
            // bindable.
            if (componentCore != null && componentCore.Owner != null)
                return componentCore.Owner.Control as System.Windows.Forms.IBindableComponent;
            else
                return null;
        }
        protected void OnCreate() {
        }
        /// <summary>
        /// Clears the bindings before dropping all three references. After this the BindingContext
        /// getter returns null, because the explicit context is gone and the parent lookup finds no
        /// item.
        /// </summary>
        protected void OnDispose() {
            if (dataBindingsCore != null)
                this.DataBindings.Clear();
            dataBindingsCore = null;
            this.bindingContextCore = null;
            this.componentCore = null;
        }
        BaseLayoutItem componentCore;
        System.Windows.Forms.ControlBindingsCollection dataBindingsCore = null;
        System.Windows.Forms.BindingContext bindingContextCore = null;
    }
}
