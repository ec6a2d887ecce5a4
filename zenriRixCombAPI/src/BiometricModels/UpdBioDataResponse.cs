/*
 * Declares an empty class with no members, so it carries no data.
 */
namespace zenriRix.CombAPI.BiometricModels
{
    public class UpdBioDataResponse
    {
    }
}
