namespace zenriRix.CombAPI.UnitModels
{
    /// <summary>
    /// One unit entry; property names must match the response keys.
    /// </summary>
    public class UnitsResponse
    {
        /// <summary>
        /// Gets or sets the unit identifier.
        /// </summary>
        /// <value>The unit identifier.</value>
        public int UnitID { get; set; }
        /// <summary>
        /// Gets or sets the unit description.
        /// </summary>
        /// <value>The unit description.</value>
        public string UnitDescription { get; set; }
        /// <summary>
        /// Gets or sets the unit number.
        /// </summary>
        /// <value>The unit number.</value>
        public string UnitNumber { get; set; }

    }
}
