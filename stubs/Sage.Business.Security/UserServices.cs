// Stand-in for the sign-in and role services (Sage.Business.Security): a user is checked against the users
// and roles of the system security data (SystemSecurityData); nothing is answered without that data.
using System;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using Sage.Business.AOF;

namespace Sage.Business.Security
{
    public class UserServices
    {
        public enum AuthenticationIdentifier { RuntimeAuthentication }

        public enum UserError { None, InvalidCredentials, AccountDisabled, PasswordExpired, AccountLocked }

        UserError _lastError = UserError.None;

        public IEntityService EntityService { get; set; }

        public string UserIdentifier { get; set; }

        public SecureString ClearTextPassword { get; set; }

        /// <summary>True when the user exists, the password matches and the account is neither disabled,
        /// locked nor expired; the reason for a refusal is kept for GetLastAuthenticationError.</summary>
        public bool ValidateCredentials(AuthenticationIdentifier authentication)
        {
            XElement user = SystemSecurityData.User(UserIdentifier);
            string password = ClearTextPassword == null ? "" : new System.Net.NetworkCredential("", ClearTextPassword).Password;
            if (user == null || (string)user.Attribute("Password") != password)
                _lastError = UserError.InvalidCredentials;
            else if ((bool?)user.Attribute("Disabled") == true)
                _lastError = UserError.AccountDisabled;
            else if ((bool?)user.Attribute("Locked") == true)
                _lastError = UserError.AccountLocked;
            else if ((DateTime?)user.Attribute("PasswordExpires") < DateTime.Now)
                _lastError = UserError.PasswordExpired;
            else
                _lastError = UserError.None;
            return _lastError == UserError.None;
        }

        public UserError GetLastAuthenticationError() { return _lastError; }
    }

    public static partial class SecurityServices
    {
        /// <summary>True when one of the user's roles has the name (or id) given.</summary>
        public static bool UserIsRoleMember(string user, string role)
        {
            XElement root = SystemSecurityData.Load();
            XElement u = SystemSecurityData.User(user);
            if (u == null)
                return false;
            string[] roles = ((string)u.Attribute("Roles") ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return root.Elements("Role").Any(r => roles.Contains((string)r.Attribute("Id"), StringComparer.OrdinalIgnoreCase)
                && (string.Equals((string)r.Attribute("Name"), role, StringComparison.OrdinalIgnoreCase) || string.Equals((string)r.Attribute("Id"), role, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
