// Stand-in for the activity-security constants: the name of the administrator role.
namespace Sage.ActivitySecurity.MINOVIO
{
    public static class SecurityConstants
    {
        public const string ApplicationAdministratorRole = "Application Administrator";
    }
}
