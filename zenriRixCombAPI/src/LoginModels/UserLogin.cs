namespace zenriRix.CombAPI.LoginModels
{
    /// <summary>
    /// Login request body; property names are serialized in lowercase as written.
    /// </summary>
    public class UserLogin
    {
        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public string username { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string password { get; set; }

        /// <summary>
        /// Serialized as the "thirdPartyCode" key alongside the credentials.
        /// </summary>
        public string thirdPartyCode { get; set; }
    }
}
