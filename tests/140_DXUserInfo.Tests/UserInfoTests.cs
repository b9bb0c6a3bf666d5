using DevExpress.CodeRush.Core;
using DX_UserInfo;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class UserInfoTests {
		[Fact]
		public void PlugInsStringProvidersGiveTheStoredUserDetails() {
			Core.Start();
			using (DecoupledStorage storage = OptUserInfo.Storage) {
				storage.WriteStrings("Options", "Keys", new[] { "First Name", "Middle Name", "Team" });
				storage.WriteStrings("Options", "Fields", new[] { "John", "Paul", "Parsers" });
			}
			UserInfoPlugIn plugIn = new UserInfoPlugIn();
			try {
				Assert.Equal("John", CodeRush.Strings.Get("GetUserFirstName", ""));
				Assert.Equal("", CodeRush.Strings.Get("GetUserLastName", ""));
				Assert.Equal("J.P.", CodeRush.Strings.Get("GetUserInitials", ""));
				Assert.Equal("Parsers", CodeRush.Strings.Get("GetUserInfo", "Team"));
			}
			finally {
				plugIn.FinalizePlugIn();
			}
			Assert.Null(UserInfoPlugIn.SPGetUserInitials);
		}

		[Fact]
		public void KeysAndFieldsLoadOnlyAsMatchingPairs() {
			Core.Start();
			UserAttrList list = new UserAttrList();
			using (DecoupledStorage storage = OptUserInfo.Storage) {
				storage.WriteStrings("Options", "Keys", new[] { "First Name", "Team" });
				storage.WriteStrings("Options", "Fields", new[] { "John" });
				list.LoadFrom(storage);
			}
			Assert.Empty(list);
		}
	}
}
