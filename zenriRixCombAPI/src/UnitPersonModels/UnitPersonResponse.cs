namespace zenriRix.CombAPI.UnitPersonModels
{
    /// <summary>
    /// One person entry; property names must match the JSON keys, including the lowercase
    /// "lastname".
    /// </summary>
    public class UnitPersonResponse
    {
        /// <summary>
        /// Gets or sets the unit person identifier.
        /// </summary>
        /// <value>The unit person identifier.</value>
        public int unitPersonId { get; set; }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>The first name.</value>
        public string firstName { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>The last name.</value>
        public string lastname { get; set; }

        /// <summary>
        /// Gets or sets the identifier number.
        /// </summary>
        /// <value>The identifier number.</value>
        public string idNumber { get; set; }
    }
}
