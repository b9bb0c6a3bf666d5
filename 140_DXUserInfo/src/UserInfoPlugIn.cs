/*
 * Registers named string providers that return stored user attributes: first, middle and last
 * name, initials, and any attribute by key, plus the registration email read from the registry. At
 * startup the stored list is loaded, given the registry email under the Email key if it has none,
 * and written back. Lookups use a lazily loaded copy that is reloaded when the user-info options
 * page changes. Five of the providers are also published through static properties between
 * InitializePlugIn and FinalizePlugIn.
 */
using System;
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Extensions;
using Microsoft.Win32;

namespace DX_UserInfo
{
    public class UserInfoPlugIn : StandardPlugIn
    {       
        /// <summary>
        /// Registry key and value name read by GetRegistrationEmail; a version folder is appended
        /// to the key path.
        /// </summary>
        private const string StrIDEBaseRegKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\DevExpress\\IDE Tools";
        private const string StrUserEmail = "UserEMail";

        private UserAttrList    _UsrAttr;
        private const string     str_FirstName                 = "First Name";
        private const string     str_LastName                  = "Last Name";
        private const string     str_MiddleName                = "Middle Name";
        public const string     StrEmail                      = "Email";

        private System.ComponentModel.IContainer components;
        private StringProvider GetUserInfo;
        private StringProvider GetUserFirstName;
        private StringProvider GetUserLastName;
        private StringProvider GetUserInitials;
        private StringProvider GetUserMiddleName;
        private StringProvider GetUserRegistrationEmail;

        /// <summary>
        /// Fills Email only when it is absent or empty, and only with a non-empty registry value,
        /// so an email already stored is never replaced.
        /// </summary>
        public static void AddRegistrationEmail(UserAttrList userAttrList)
        {
            if (userAttrList == null)
                return;
            if (userAttrList.ContainsKey(StrEmail) && !string.IsNullOrEmpty((string)userAttrList.GetByIndex(userAttrList.IndexOfKey(StrEmail))))
                return;

            string regEmail = GetRegistrationEmail();
            if (!string.IsNullOrEmpty(regEmail))
                userAttrList[StrEmail] = regEmail;
        }

        public static string GetRegistrationEmail()
        {
            string version = "v16.1";
            // Registry.GetValue returns null when the key path is absent and the null default when
            // the value is missing, so both cases yield null.
            object regValue = Registry.GetValue(String.Concat(StrIDEBaseRegKey, "\\", version), StrUserEmail, null);
            return regValue == null ? null : (string)regValue;
        }

        /// <summary>
        /// Static copies of the instance providers, set in InitializePlugIn and cleared in
        /// FinalizePlugIn, so the SP properties return null outside that span.
        /// </summary>
        private static StringProvider _GetUserInfo;
        private static StringProvider _GetUserFirstName;
        private static StringProvider _GetUserLastName ;
        private static StringProvider _GetUserInitials;
        private static StringProvider _GetUserMiddleName;

        public static StringProvider SPGetUserInfo
        {
            get
            {return _GetUserInfo;}
        }
        public static StringProvider SPGetUserFirstName
        {
            get
            {return _GetUserFirstName;}
        }
        public static StringProvider SPGetUserLastName
        {
            get
            {return _GetUserLastName;}
        }
        public static StringProvider SPGetUserInitials
        {
            get
            {return _GetUserInitials;}
        }
        public static StringProvider SPGetUserMiddleName
        {
            get
            { return _GetUserMiddleName; }
        }

        /// <summary>
        /// Loads from the options storage on first use; after that, reloads come only from the
        /// OptionsChanged handler.
        /// </summary>
        private UserAttrList _UserAttrList
        {
            get
            {
                if ( _UsrAttr == null ) 
                {
                    _UsrAttr = new UserAttrList();
                    _UsrAttr.LoadFrom(OptUserInfo.Storage);
                }
                return _UsrAttr;
            }
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            // Runs before the providers are published and saves its own separate list, so a later
            // lazy load of _UsrAttr reads the stored email.
            LoadUserRegistrationEmail();

            _GetUserInfo        = GetUserInfo;
            _GetUserFirstName   = GetUserFirstName;
            _GetUserLastName    = GetUserLastName;
            _GetUserInitials    = GetUserInitials;
            _GetUserMiddleName  = GetUserMiddleName;
        }

        public override void FinalizePlugIn()
        {
            _GetUserInfo        = null;          
            _GetUserFirstName   = null;          
            _GetUserLastName    = null;          
            _GetUserInitials    = null;
            _GetUserMiddleName  = null;         
            base.FinalizePlugIn();
        }
        
        private void LoadUserRegistrationEmail()
        {
            var userAttrList = new UserAttrList();
            userAttrList.LoadFrom(OptUserInfo.Storage);
            AddRegistrationEmail(userAttrList);
            userAttrList.SaveTo(OptUserInfo.Storage);
        }

        private void UserAttributesStrProviderPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Changes on other pages are ignored; a change to the user-info page reloads the
            // cached list in place.
            if ( !ea.OptionsPages.Contains(typeof(OptUserInfo))) 
                return;
            if ( this._UsrAttr == null) 
                this._UsrAttr = new UserAttrList();
            this._UsrAttr.LoadFrom(OptUserInfo.Storage);            
        }

        private void GetUserInfo_GetString(GetStringEventArgs ea)
        {
            // Each lookup starts from an empty string, so a missing Key, an empty Key or an
            // unknown attribute returns empty rather than null.
            ea.Value = "";
            string Key = ea.Parameters["Key"].ValueAsStr;
            if ( Key == null || Key == string.Empty ) return;
            if ( this._UserAttrList.ContainsKey(Key) )
                ea.Value = (string)this._UserAttrList.GetByIndex(this._UserAttrList.IndexOfKey(Key));
        }        

        private void GetUserFirstName_GetString(GetStringEventArgs ea)
        {
            ea.Value = "";
            if ( this._UserAttrList.ContainsKey(str_FirstName) )
                ea.Value = (string)this._UserAttrList.GetByIndex(this._UserAttrList.IndexOfKey(str_FirstName));
        }

        private void GetUserLastName_GetString(GetStringEventArgs ea)
        {
            ea.Value = "";
            if ( this._UserAttrList.ContainsKey(str_LastName) ) 
                ea.Value = (string)this._UserAttrList.GetByIndex(this._UserAttrList.IndexOfKey(str_LastName));
        }
        private void GetUserMiddleName_GetString(GetStringEventArgs ea)
        {
            ea.Value = "";
            if ( this._UserAttrList.ContainsKey(str_MiddleName) ) 
                ea.Value = (string)this._UserAttrList.GetByIndex(this._UserAttrList.IndexOfKey(str_MiddleName));
        }

        /// <summary>
        /// Builds initials from the first letters of the first and middle names, each followed by a
        /// dot: "John" and "Paul" give "J.P.", and no middle name gives "J.". An empty first name
        /// gives an empty result even when a middle name exists, and the last name is never used.
        /// </summary>
        private void GetUserInitials_GetString(GetStringEventArgs ea)
        {
            ea.Value = "";
            if ( !this._UserAttrList.ContainsKey(str_FirstName) ) return;
            string temp = (string)this._UserAttrList.GetByIndex(this._UserAttrList.IndexOfKey(str_FirstName));
            if ( temp.Length > 0) ea.Value = ea.Value + temp[0].ToString() + ".";
            else return;
            if ( !this._UserAttrList.ContainsKey(str_MiddleName) ) return;
            temp = (string)this._UserAttrList.GetByIndex(this._UserAttrList.IndexOfKey(str_MiddleName));
            if ( temp.Length > 0) ea.Value = ea.Value + temp[0].ToString() + ".";
        }

        private void GetUserRegistrationEmail_GetString(GetStringEventArgs ea)
        {
            // Reads the registry on every request instead of the stored Email attribute, so the
            // value can be null.
            ea.Value = GetRegistrationEmail();
        }

        public  UserInfoPlugIn()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the six providers in one container so Dispose releases them together. Each is
        /// configured between BeginInit and EndInit, GetUserInfo gets its required Key parameter,
        /// and the options-changed handler is hooked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Parameter keyParameter = new Parameter(new StringParameterType());
            this.GetUserInfo = new StringProvider(this.components);
            this.GetUserFirstName = new StringProvider(this.components);
            this.GetUserLastName = new StringProvider(this.components);
            this.GetUserInitials = new StringProvider(this.components);
            this.GetUserMiddleName = new StringProvider(this.components);
            this.GetUserRegistrationEmail = new StringProvider(this.components);
            ((ISupportInitialize)(this.GetUserInfo)).BeginInit();
            ((ISupportInitialize)(this.GetUserFirstName)).BeginInit();
            ((ISupportInitialize)(this.GetUserLastName)).BeginInit();
            ((ISupportInitialize)(this.GetUserInitials)).BeginInit();
            ((ISupportInitialize)(this.GetUserMiddleName)).BeginInit();
            ((ISupportInitialize)(this.GetUserRegistrationEmail)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // GetUserInfo
            // 
            this.GetUserInfo.Description = "";
            keyParameter.DefaultValue = "";
            keyParameter.Description = null;
            keyParameter.Name = "Key";
            keyParameter.Optional = false;
            this.GetUserInfo.Parameters.Add(keyParameter);
            this.GetUserInfo.ProviderName = "GetUserInfo";
            this.GetUserInfo.Register = true;
            this.GetUserInfo.GetString += new GetStringEventHandler(this.GetUserInfo_GetString);
            // 
            // GetUserFirstName
            // 
            this.GetUserFirstName.Description = "";
            this.GetUserFirstName.ProviderName = "GetUserFirstName";
            this.GetUserFirstName.Register = true;
            this.GetUserFirstName.GetString += new GetStringEventHandler(this.GetUserFirstName_GetString);
            // 
            // GetUserLastName
            // 
            this.GetUserLastName.Description = "";
            this.GetUserLastName.ProviderName = "GetUserLastName";
            this.GetUserLastName.Register = true;
            this.GetUserLastName.GetString += new GetStringEventHandler(this.GetUserLastName_GetString);
            // 
            // GetUserInitials
            // 
            this.GetUserInitials.Description = "";
            this.GetUserInitials.ProviderName = "GetUserInitials";
            this.GetUserInitials.Register = true;
            this.GetUserInitials.GetString += new GetStringEventHandler(this.GetUserInitials_GetString);
            // 
            // GetUserMiddleName
            // 
            this.GetUserMiddleName.Description = "";
            this.GetUserMiddleName.ProviderName = "GetUserMiddleName";
            this.GetUserMiddleName.Register = true;
            this.GetUserMiddleName.GetString += new GetStringEventHandler(this.GetUserMiddleName_GetString);
            // 
            // GetUserRegistrationEmail
            // 
            this.GetUserRegistrationEmail.Description = "Reads user registration email.";
            this.GetUserRegistrationEmail.ProviderName = "GetUserRegistrationEmail";
            this.GetUserRegistrationEmail.Register = true;
            this.GetUserRegistrationEmail.GetString += new GetStringEventHandler(this.GetUserRegistrationEmail_GetString);
            // 
            // UserInfoPlugIn
            // 
            this.OptionsChanged += new OptionsChangedEventHandler(this.UserAttributesStrProviderPlugIn_OptionsChanged);
            ((ISupportInitialize)(this.GetUserInfo)).EndInit();
            ((ISupportInitialize)(this.GetUserFirstName)).EndInit();
            ((ISupportInitialize)(this.GetUserLastName)).EndInit();
            ((ISupportInitialize)(this.GetUserInitials)).EndInit();
            ((ISupportInitialize)(this.GetUserMiddleName)).EndInit();
            ((ISupportInitialize)(this.GetUserRegistrationEmail)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
    }
}
