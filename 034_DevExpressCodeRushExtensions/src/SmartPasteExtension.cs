/*
 * Lets a plug-in take part in Smart Paste. OnGetSmartPasteSuggestions raises
 * GetSmartPasteSuggestions with this extension as sender, and handlers record their options on the
 * shared event arguments. Each instance starts with a priority of 100, which can be changed
 * through Priority.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions
{
	public class SmartPasteExtension : ExtensionBase
	{
		private System.ComponentModel.Container components;
		private const int INT_DefaultPriority = 100;
		private int _Priority;
		/// <summary>
		/// Both constructors build the components container first and then call
		/// InitializeExtension, which assigns the default priority.
		/// </summary>
		public SmartPasteExtension(System.ComponentModel.IContainer aContainer)
		{
			aContainer.Add(this);
			InitializeComponent();
			InitializeExtension();
		}
		public SmartPasteExtension()
		{
			InitializeComponent();
			InitializeExtension();
		}
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		protected override void Dispose(bool aDisposing)
		{
			if (aDisposing)
				if (components != null)
					components.Dispose();

			base.Dispose(aDisposing);
		}
		protected override void InitializeExtension()
		{
			Priority = SmartPasteExtension.DefaultPriority;
		}
		protected override string ExtensionCategory
		{
			get { return "SmartPaste"; }
		}
        /// <summary>
        /// Triggers all other plugins to get their smart paste suggestions.
        /// </summary>
        /// <param name="ea">Data used to gather all smart paste suggestions. Use GetSuggestions to retrieve suggestions.</param>
        public void OnGetSmartPasteSuggestions(GetSmartPasteSuggestionsEventArgs ea)
        {
            // With no handlers attached, nothing is added to the arguments.
            if (GetSmartPasteSuggestions != null)
                GetSmartPasteSuggestions(this, ea);
        }
        [Category("CodeRush"), Description("Set this to specify the priority for this smart paste extension. Priority defines the resolution order, independent of plugins load order."), DefaultValue(SmartPasteExtension.INT_DefaultPriority)]
        public int Priority
        {
            get { return _Priority; }
            // Assigning the current value again does nothing; no other state reacts to a change.
            set
            {
                if (_Priority == value)
                    return;

                _Priority = value;
            }
        }

        public event GetSmartPasteSuggestionsHandler GetSmartPasteSuggestions;

        /// <summary>
        /// Hidden from the property grid; returns the 100 that InitializeExtension assigns and that
        /// the DefaultValue attribute on Priority names.
        /// </summary>
        [Browsable(false)]
        public static int DefaultPriority { get { return INT_DefaultPriority; } }
		
	}
}
