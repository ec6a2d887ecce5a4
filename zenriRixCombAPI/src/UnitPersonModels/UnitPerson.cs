namespace zenriRix.CombAPI.UnitPersonModels
{
    /// <summary>
    /// Request body for the unit-person list; property names are serialized as written.
    /// </summary>
    public class UnitPerson
    {

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>The token.</value>

        public string token { get; set; }

        /// <summary>
        /// Gets or sets the unit identifier.
        /// </summary>
        /// <value>The unit identifier.</value>
        public int unitId { get; set; }
    }
}
