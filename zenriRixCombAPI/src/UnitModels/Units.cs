namespace zenriRix.CombAPI.UnitModels
{
    /// <summary>
    /// Request body for the unit list; property names are serialized as written.
    /// </summary>
    public class Units
    {

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>The token.</value>

        public string token { get; set; }

        /// <summary>
        /// Gets or sets the organisation identifier.
        /// </summary>
        /// <value>The organisation identifier.</value>
        public int organisationId { get; set; }
    }
}
