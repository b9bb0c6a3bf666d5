namespace DevExpress.Notifications {
    /// <summary>
    /// Reads the user data object that the installed data assembly's about utility returns, by
    /// property name, since its type is known only at run time.
    /// </summary>
    public class UserDataAccessor {
        object userData;
        public UserDataAccessor(object userData) {
            this.userData = userData;
        }
        public string UniqueId { get { return ReflectionUtils.GetPropertyValue<string>(userData, "UniqueId"); } }
        public int UserNo { get { return ReflectionUtils.GetPropertyValue<int>(userData, "UserNo"); } }
        public int Version { get { return ReflectionUtils.GetPropertyValue<int>(userData, "Version"); } }
    }
}
