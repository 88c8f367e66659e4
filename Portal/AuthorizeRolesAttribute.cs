using System;
using System.Linq;
using System.Web.Mvc;

namespace Portal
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

        /// <summary>The role names let in (the same list as Roles).</summary>
        public string[] AllowRoles
        {
            get { return (Roles ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries); }
            set { Roles = string.Join(",", (value ?? new string[0]).Where(r => !string.IsNullOrWhiteSpace(r)).Select(r => r.Trim())); }
        }
    }
}
