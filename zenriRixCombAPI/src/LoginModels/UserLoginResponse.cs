using System;
using zenriRix.CombAPI.Helpers;
using Newtonsoft.Json;

namespace zenriRix.CombAPI.LoginModels
{
    /// <summary>
    /// Login result holding the session token passed to the list calls.
    /// </summary>
    public class UserLoginResponse
    {
        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>The token.</value>
        public string Token { get; set; }
        /// <summary>
        /// Gets or sets the token valid till.
        /// </summary>
        /// <value>The token valid till.</value>
        public long TokenValidTill { get; set; }

        /// <summary>
        /// Computed only; nothing sets it, it always follows TokenValidTill.
        /// </summary>
        public DateTime TokenExpiryDate
        {
            get
            {
                // TokenValidTill is read as Unix seconds in UTC and shown in local time; for
                // example, 86400 gives 2 January 1970 00:00 UTC, converted to the machine's zone.
                return DateTime.SpecifyKind(DateHelper.FromUnixTime(TokenValidTill), DateTimeKind.Utc).ToLocalTime();
            }
        }

        /// <summary>
        /// Gets or sets the organisation identifier.
        /// </summary>
        /// <value>The organisation identifier.</value>
        public int OrganisationID { get; set; }

        /// <summary>
        /// Gets or sets the user salt.
        /// </summary>
        /// <value>The user salt.</value>
        public string UserSalt { get; set; }

        /// <summary>
        /// Gets or sets the current user.
        /// </summary>
        /// <value>The current user.</value>
        public string CurrentUser { get; set; }

        /// <summary>
        /// Gets or sets the user role.
        /// </summary>
        /// <value>The user role.</value>
        public string UserRole { get; set; }

        /// <summary>
        /// Gets or sets the name of the organisation.
        /// </summary>
        /// <value>The name of the organisation.</value>
        public string OrgName { get; set; }

        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        /// <value>The user identifier.</value>
        public int UserID { get; set; }

        /// <summary>
        /// Plain string with no structure; the shown code never reads it.
        /// </summary>
        public string Error { get; set; }
    }
}
