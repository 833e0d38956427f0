/*
 * Runs DealerData and UserData against a live database. Most tests register their own dealer
 * through Fixtures.AddDealer, so the login, e-mail and id are unique to that test, and the
 * assertions read only that dealer's rows. Dealers are read back by scanning the full
 * GetAllDealers table for the wanted DealerId. The lookup-table test instead depends on fixed
 * contents of those tables, and the system-user and hashed-login tests build their own unique
 * logins.
 */
using System.Data;
using System.Linq;
using PelvoDor.Objects;
using Xunit;

namespace PelvoDor.Services.Tests
{
    public class DealerUserTests
    {
        private readonly DealerData dealers = new DealerData();
        private readonly UserData users = new UserData();

        /// <summary>
        /// Single fails on zero or several matches, so each read also checks that the dealer
        /// appears exactly once in the list. The error output is discarded.
        /// </summary>
        private DataRow DealerRow(int dealerId) =>
            dealers.GetAllDealers(out _).Rows.Cast<DataRow>().Single(r => (int)r["DealerId"] == dealerId);

        [Fact]
        public void RegisteredDealerIsListedNamedAndGetsItsUser()
        {
            int dealerId = Fixtures.AddDealer(out string login);

            users.GET_USERID_TYPE(login, out int uid, out int userType, out int userDealerId);
            Assert.True(uid > 0);
            // A dealer's user is expected to have type 2, while SystemUserLogsInWithItsEmail
            // expects type 1 and dealer 0 for a system user.
            Assert.Equal(2, userType);
            Assert.Equal(dealerId, userDealerId);
            DataRow row = DealerRow(dealerId);
            Assert.Equal(login + "@example.com", row["EmailAddress"]);
            // Assert.Equal(true, object) compares boxed values, so these columns must come back as
            // bool and not as a number such as 1.
            Assert.Equal(true, row["EMWebsite"]);
            Assert.Equal(true, row["Active"]);
            dealers.GET_DEALER_NAME(dealerId.ToString(), out string name);
            Assert.Equal(login + " Motors", name);
        }

        [Fact]
        public void UpdateDealerChangesTheGivenDetailsOnly()
        {
            int dealerId = Fixtures.AddDealer(out string login);

            // Only three fields are set, and the DealerName check below expects the null fields
            // not to overwrite what was stored.
            dealers.UPDATE_DEALER(dealerId, new Dealer { Director = "New Director", VAT = "4123", MobileNumber = "0821234567" });

            DataRow row = DealerRow(dealerId);
            Assert.Equal("New Director", row["Director"]);
            Assert.Equal("4123", row["VAT"]);
            Assert.Equal("0821234567", row["MobileNumber"]);
            Assert.Equal(login + " Motors", row["DealerName"]);
        }

        [Fact]
        public void DealerIsDeactivatedAndReactivated()
        {
            int dealerId = Fixtures.AddDealer(out _);

            dealers.SET_DEALER_INACTIVE(dealerId);
            Assert.Equal(false, DealerRow(dealerId)["Active"]);
            dealers.SET_DEALER_ACTIVE(dealerId);
            Assert.Equal(true, DealerRow(dealerId)["Active"]);
        }

        [Fact]
        public void DealerWebsiteLinksAreAddedListedAndRemoved()
        {
            int dealerId = Fixtures.AddDealer(out _);

            // Websites 1 and 3 must already exist. The assert below expects them back in that
            // order, since Assert.Equal compares sequences element by element.
            dealers.INSERT_DEALER_WEBLINK(dealerId, 1);
            dealers.INSERT_DEALER_WEBLINK(dealerId, 3);
            Assert.Equal(new[] { 1, 3 }, dealers.GET_DEALER_WEBLINK(dealerId).Rows.Cast<DataRow>().Select(r => (int)r["WEBSITEID"]));
            // One call drops every link of the dealer, not a single site.
            dealers.REMOVE_DEALER_WEBLINK(dealerId);
            Assert.Empty(dealers.GET_DEALER_WEBLINK(dealerId).Rows);
        }

        [Fact]
        public void VehicleFormListsComeFromTheLookupTables()
        {
            string error;
            // These counts are fixed expectations of the lookup tables' contents, and nothing in
            // these tests adds to them. The same error variable is overwritten by each call, so
            // the final check covers only GetAllYears.
            Assert.Equal(3, dealers.GetAllMakes(out error).Rows.Count);
            // Make id 1, passed as a string, is expected to have exactly Corolla then Hilux.
            Assert.Equal(new[] { "Corolla", "Hilux" }, dealers.GetAllModels("1", out error).Rows.Cast<DataRow>().Select(r => (string)r["MODEL"]));
            Assert.Equal(4, dealers.GetAllBodies(out error).Rows.Count);
            Assert.Equal(3, dealers.GetAllConditions(out error).Rows.Count);
            Assert.Equal(4, dealers.GetAllMaxMileage(out error).Rows.Count);
            Assert.Equal(2, dealers.GetAllTransmissions(out error).Rows.Count);
            Assert.Equal(7, dealers.GetAllYears(out error).Rows.Count);
            Assert.Equal(string.Empty, error);
        }

        [Fact]
        public void LoginNeedsTheRightPassword()
        {
            Fixtures.AddDealer(out string login);

            // Login returns the matching user row and not a flag, and a wrong password yields an
            // empty table rather than an error.
            DataTable dt = users.Login(login, "secret", out string error);
            Assert.Equal(string.Empty, error);
            Assert.Equal(login, ((DataRow)Assert.Single(dt.Rows))["LOGIN"]);
            Assert.Empty(users.Login(login, "wrong", out _).Rows);
        }

        [Fact]
        public void HashedLoginChecksThePasswordAndTheLogin()
        {
            string login = Fixtures.Unique("dealer");
            Tools tools = new Tools();
            // The stored password is already the hash of "pass" salted with the login.
            // USER_LOGIN_AUTH is therefore expected to rebuild that hash from the plain password
            // and the login before comparing.
            new DealerData().Add(new Dealer { DealerName = login, DealerUserName = login, DealerPassword = tools.CreatePasswordHash("pass", tools.CreateSalt(login)) });

            users.GET_USERID_TYPE(login, out int uid, out _, out _);
            Assert.True(users.USER_LOGIN_AUTH(login, "pass", uid.ToString()));
            Assert.False(users.USER_LOGIN_AUTH(login, "wrong", uid.ToString()));
            users.GET_USERID_TYPE("unknown" + login, out int unknownUid, out int userType, out int dealerId);
            // An unknown login is expected to give 0 for all three outputs rather than throw.
            // USER_LOGIN_AUTH with that uid of 0 must then return false.
            Assert.Equal((0, 0, 0), (unknownUid, userType, dealerId));
            Assert.False(users.USER_LOGIN_AUTH("unknown" + login, "pass", unknownUid.ToString()));
        }

        [Fact]
        public void UpdateStateSwitchesTheDealersUsersOffAndOn()
        {
            int dealerId = Fixtures.AddDealer(out string login);

            // UpdateState takes the dealer id as a string and is expected to return an empty
            // string here. Switching the dealer's users off must make Login return no row until
            // they are switched back on.
            Assert.Equal(string.Empty, users.UpdateState(dealerId.ToString(), false));
            Assert.Empty(users.Login(login, "secret", out _).Rows);
            users.UpdateState(dealerId.ToString(), true);
            Assert.Single(users.Login(login, "secret", out _).Rows);
        }

        [Fact]
        public void PasswordIsResetThroughItsCode()
        {
            Fixtures.AddDealer(out string login);
            users.GET_USERID_TYPE(login, out int uid, out _, out _);

            // AddDealer set the e-mail to the login plus @example.com, so this lookup must find
            // the same user as the login did. An unknown e-mail gives 0.
            users.GET_USERID(login + "@example.com", out int userId);
            Assert.Equal(uid, userId);
            users.PASSWORD_CODE(userId, "code123");
            users.GET_PASSWORD_CODE(userId, out string code);
            Assert.Equal("code123", code);
            // After SET_PASSWORD the new password must log in and the old one must not.
            users.SET_PASSWORD(userId, "newsecret");
            Assert.Single(users.Login(login, "newsecret", out _).Rows);
            Assert.Empty(users.Login(login, "secret", out _).Rows);
            users.GET_USERID("nobody@example.com", out int unknown);
            Assert.Equal(0, unknown);
        }

        [Fact]
        public void SystemUserLogsInWithItsEmail()
        {
            string email = Fixtures.Unique("admin") + "@example.com";

            // A system user has no dealer, and its e-mail serves as its login.
            users.CREATE_SYSTEM_USER(email, "adminpass");

            users.GET_USERID_TYPE(email, out int uid, out int userType, out int dealerId);
            Assert.True(uid > 0);
            Assert.Equal((1, 0), (userType, dealerId));
            Assert.Single(users.Login(email, "adminpass", out _).Rows);
        }
    }
}
