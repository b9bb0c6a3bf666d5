/*
 * A plug-in provider in the "Sharing" category whose work is done by event subscribers. Callers
 * use IsAuthorized, Authorize, Post or GetAutorizationControl, and each turns the call into one of
 * four events and reads the answer back from the event args. The provider itself stores only the
 * two bitmaps and its components container.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.CodeRush.Core.Sharing
{
    public class SharingProvider : ProviderBase
    {
        private IContainer components;

        public SharingProvider() : this(null)
        {
        }

        public SharingProvider(IContainer container)
        {
            if (container != null)
                container.Add(this);

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            components = new Container();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        public event EventHandler<CheckSharingAuthorizationEventArgs> CheckAuthorization;
        public event EventHandler<PostSharingMessageEventArgs> PostMessage;
        public event EventHandler<ProcessAuthorizationEventArgs> ProcessAuthorization;
        public event EventHandler<AuthorizationControlEventArgs> ObtainAuthorizationControl;

        /// <summary>
        /// The raising helpers check for subscribers first, so with none the args come back
        /// untouched.
        /// </summary>
        protected void OnCheckAuthorization(CheckSharingAuthorizationEventArgs args)
        {
            if (CheckAuthorization != null)
                CheckAuthorization(this, args);
        }

        protected void OnPostMessage(PostSharingMessageEventArgs args)
        {
            if (PostMessage != null)
                PostMessage(this, args);
        }

        /// <summary>
        /// Sealed, so derived sharing providers cannot limit themselves to particular languages.
        /// </summary>
        public sealed override bool IsLanguageSupported(string languageID)
        {
            // all languages are supported
            return true;
        }

        /// <summary>
        /// Null or invalid info is dropped before ProcessAuthorization is raised, so handlers only
        /// ever see valid info.
        /// </summary>
        public void Authorize(AuthorizationInfo info)
        {
            if (info == null || !info.IsValid)
                return;
            
            if (ProcessAuthorization != null)
                ProcessAuthorization(this, new ProcessAuthorizationEventArgs(info));
        }

        public void Post(string message)
        {
            var args = new PostSharingMessageEventArgs(message);
            OnPostMessage(args);
        }

        /// <summary>
        /// Returns null when nothing subscribes. Otherwise it returns the Control left by the last
        /// handler that set it, which may still be null.
        /// </summary>
        public AuthorizationControl GetAutorizationControl()
        {
            if (ObtainAuthorizationControl == null)
                return null;
            var args = new AuthorizationControlEventArgs();
            ObtainAuthorizationControl(this, args);
            return args.Control;
        }

        protected internal override string ExtensionCategory
        {
            get
            {
                return "Sharing";
            }
        }

        public Bitmap Icon { get; set; }
        public Bitmap DisabledIcon { get; set; }

        /// <summary>
        /// Each read raises CheckAuthorization on fresh args and reports their Handled flag, so the
        /// answer is recomputed every time and depends entirely on the handlers.
        /// </summary>
        public bool IsAuthorized
        {
            get
            {
                var ea = new CheckSharingAuthorizationEventArgs();
                OnCheckAuthorization(ea);
                return ea.Handled;
            }
        }
    }
}
