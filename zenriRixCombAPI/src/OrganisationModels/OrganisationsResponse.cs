namespace zenriRix.CombAPI.OrganisationModels
{
    /// <summary>
    /// One organisation entry, filled by matching JSON keys to these names.
    /// </summary>
    public class OrganisationsResponse
    {
        /// <summary>
        /// Gets or sets the organisation identifier.
        /// </summary>
        /// <value>The organisation identifier.</value>
        public int OrgId { get; set; }
        /// <summary>
        /// Gets or sets the organisation description.
        /// </summary>
        /// <value>The organisation description.</value>
        public string OrgDescription { get; set; }
    }
}
