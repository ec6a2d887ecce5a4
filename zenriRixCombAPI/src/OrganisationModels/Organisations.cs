namespace zenriRix.CombAPI.OrganisationModels
{
    /// <summary>
    /// Request body for the organisation list; property names are serialized as written.
    /// </summary>
    public class Organisations
    {

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>The token.</value>

        public string token { get; set; }

        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        /// <value>The user identifier.</value>
        public int userId { get; set; }
    }
}
