/*
 * Supplies user details: values by key, name parts, initials and registration email.
 */
namespace DevExpress.CodeRush.SystemPlugins.UserInfo {
	public interface IUserInfoService {
		string GetUserInfoValue(string key);
		string GetUserFirstName();
		string GetUserLastName();
		string GetUserMiddleName();
		string GetUserInitials();
		string GetUserRegistrationEmail();
	}
}
