namespace ralveRo2_lib {
  /// <summary>
  /// Controls the contactless reader (the one whose name holds "5127") through PCSC.
  /// </summary>
  public class ralveRo2 {

    private PCSC pcsc = new PCSC();

    //Switches the reader's RF field off, so that no card answers while fingerprints are taken.
    public bool RFoff()
    {
      return pcsc.FindCardReader() && pcsc.RFModulation(false);
    }
  }
}
