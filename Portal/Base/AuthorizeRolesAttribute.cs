using System;
using System.Linq;
using System.Web.Mvc;

namespace Portal.Base
{
    /// <summary>
    /// Lets in only users of the given kinds. The kinds come as names (strings) or as members of a user-kind enum
    /// (SystemUserType, UserTypes), whose names are the role names of the sign-in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class AuthorizeRolesAttribute : AuthorizeAttribute
    {
        public AuthorizeRolesAttribute(params string[] Roles)
            : this((object[])Roles)
        {
        }

        public AuthorizeRolesAttribute(params object[] Roles)
        {
            base.Roles = string.Join(",", (Roles ?? new object[0])
                .Where(r => r != null)
                .Select(r => r.ToString().Trim())
                .Where(r => r.Length > 0));
        }
    }
}
