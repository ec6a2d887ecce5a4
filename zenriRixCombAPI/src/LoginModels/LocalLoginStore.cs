/*
 * A plain data holder pairing a username with its salt.
 */
namespace zenriRix.CombAPI.LoginModels
{
    public class LocalLoginStore
    {
        public string Username { get; set; }
        public string Salt { get; set; }
    }
}
