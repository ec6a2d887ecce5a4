namespace zenriRix.SoldeNia
{
    /// <summary>
    /// The home screen, which frmMain keeps hidden rather than closed; nothing opens it.
    /// </summary>
    public class frmHome : frmBase
    {
    }
}
