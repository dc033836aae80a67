// Stand-in for the server's utilities and web pieces (Microsoft.SharePoint.Utilities and
// WebControls): e-mail printed on standard output, principals resolved from the site's users,
// redirects, and the layouts page base that finds its site in the farm.
namespace Microsoft.SharePoint.Utilities
{
    using System;
    using System.Linq;
    using System.Web;

    [Flags]
    public enum SPPrincipalType { None = 0, User = 1, DistributionList = 2, SecurityGroup = 4, SharePointGroup = 8, All = 15 }

    [Flags]
    public enum SPPrincipalSource { None = 0, UserInfoList = 1, Windows = 2, MembershipProvider = 4, RoleProvider = 8, All = 15 }

    [Flags]
    public enum SPRedirectFlags { Default = 0, UseSource = 1 }

    public class SPPrincipalInfo
    {
        public string LoginName { get; internal set; }
    }

    public class SPUtility
    {
        public static bool SendEmail(SPWeb web, bool fAppendHtmlTag, bool fHtmlEncode, string to, string subject, string htmlBody)
        {
            Console.WriteLine("To: " + to);
            Console.WriteLine("Subject: " + subject);
            Console.WriteLine(htmlBody);
            Console.WriteLine();
            return true;
        }

        /// <summary>The site user with this e-mail; failing that, when allowed, one whose e-mail contains it; else null.</summary>
        public static SPPrincipalInfo ResolvePrincipal(SPWeb web, string input, SPPrincipalType scopes, SPPrincipalSource sources, SPUserCollection usersContainer, bool allowPartialMatch)
        {
            SPUser user = web.SiteUsers.FirstOrDefault(u => string.Equals(u.Email, input, StringComparison.OrdinalIgnoreCase));
            if (user == null && allowPartialMatch)
                user = web.SiteUsers.FirstOrDefault(u => u.Email != null && u.Email.IndexOf(input, StringComparison.OrdinalIgnoreCase) >= 0);
            return user == null ? null : new SPPrincipalInfo { LoginName = user.LoginName };
        }

        /// <summary>Redirects to the request's Source when asked to and it has one, else to url.</summary>
        public static bool Redirect(string url, SPRedirectFlags flags, HttpContext context)
        {
            string source = context.Request.QueryString["Source"];
            context.Response.Redirect((flags & SPRedirectFlags.UseSource) != 0 && !string.IsNullOrEmpty(source) ? source : url);
            return true;
        }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>A page of /_layouts/: its Web is the farm site whose URL is the request URL before /_layouts/.</summary>
    public class LayoutsPageBase : Page
    {
        private SPWeb web;

        public SPWeb Web
        {
            get
            {
                if (web == null)
                {
                    string url = Request.Url.GetLeftPart(System.UriPartial.Path);
                    web = new SPSite(url.Substring(0, url.IndexOf("/_layouts/", System.StringComparison.OrdinalIgnoreCase))).OpenWeb();
                }
                return web;
            }
        }
    }

    public class InputFormTextBox : TextBox
    {
    }
}
