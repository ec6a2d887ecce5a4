/*
 * Wraps the Windows PC/SC API in winscard.dll so the program can find one card reader, connect to
 * the card in it, read card attributes, exchange APDUs and switch the reader's RF field through a
 * reader control call. The object keeps one context handle and one card handle in fields, so calls
 * must go in order. FindCardReader establishes the context and picks the reader, and FindCard then
 * opens the card handle that GetCardAttribute, SendAPDU and DisconnectCard use. RFModulation
 * reconnects in direct mode and closes any card handle it opened before it returns, so FindCard
 * has to run again afterwards. Each native call's return code is kept in _lastError, where 0 means
 * success.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace ralveRo2_lib {
  /// <summary>
  /// Class to get card information.
  /// </summary>
  internal class PCSC {

    #region Private member variables

    #region Smart Card Library

    //scope of the context.
    private const int SCARD_SCOPE_USER = 0x0000;
    /// <summary>
    /// FindCardReader only ever passes SCARD_SCOPE_USER; the terminal and system scopes are
    /// declared alongside it.
    /// </summary>
    private const int SCARD_SCOPE_TERMINAL = 0x0001;
    private const int SCARD_SCOPE_SYSTEM = 0x0002;

    //Permit exclusive control of the card.
    private const int SCARD_SHARE_EXCLUSIVE = 0x0001;
    /// <summary>
    /// FindCard connects in shared mode, so other applications can keep using the same card while
    /// this object holds its handle.
    /// </summary>
    private const int SCARD_SHARE_SHARED = 0x0002;
    /// <summary>
    /// RFModulation uses direct mode together with SCARD_PROTOCOL_UNDEFINED, so it can talk to the
    /// reader itself through SCardControl without a protocol being negotiated with a card.
    /// </summary>
    private const int SCARD_SHARE_DIRECT = 0x0003;    //Not Connected.

    //Get ATR status of the card.
    private const UInt32 SCARD_ATTR_ATR_STRING = 0x90303;

    //Protocol to use when connecting to the card.
    private const int SCARD_PROTOCOL_UNDEFINED = 0x00000000;
    /// <summary>
    /// FindCard asks for T1 alone, and the protocol that SCardConnect reports back is later copied
    /// into the request header by SendAPDU.
    /// </summary>
    private const int SCARD_PROTOCOL_T0 = 0x00000001;
    private const int SCARD_PROTOCOL_T1 = 0x00000002;
    private const int SCARD_PROTOCOL_RAW = 0x00010000;

    //Disposition When disconnecting from the card.
    private const int SCARD_LEAVE_CARD = 0;
    /// <summary>
    /// The failure path in FindCard and the cleanup in RFModulation leave the card as it is, while
    /// DisconnectCard unpowers it.
    /// </summary>
    private const int SCARD_RESET_CARD = 1;
    private const int SCARD_UNPOWER_CARD = 2;
    private const int SCARD_EJECT_CARD = 3;

    // ******* Error Codes ****** //

    private const UInt32 OKERRscard__E_CANCELLED                  = 0x80100002;
    private const UInt32 OKERRscard__E_INVALID_HANDLE             = 0x80100003;
    private const UInt32 OKERRscard__E_INVALID_PARAMETER          = 0x80100004;
    private const UInt32 OKERRscard__E_INVALID_TARGET             = 0x80100005;
    private const UInt32 OKERRscard__E_NO_MEMORY                  = 0x80100006;
    private const UInt32 OKERRscard__F_WAITED_TOO_LONG            = 0x80100007;
    private const UInt32 OKERRscard__E_INSUFFICIENT_BUFFER        = 0x80100008;
    private const UInt32 OKERRscard__E_UNKNOWN_READER             = 0x80100009;
    private const UInt32 OKERRscard__E_TIMEOUT                    = 0x8010000A;
    private const UInt32 OKERRscard__E_SHARING_VIOLATION          = 0x8010000B;
    private const UInt32 OKERRscard__E_NO_SMARTCARD               = 0x8010000C;
    private const UInt32 OKERRscard__E_UNKNOWN_CARD               = 0x8010000D;
    private const UInt32 OKERRscard__E_CANT_DISPOSE               = 0x8010000E;
    private const UInt32 OKERRscard__E_PROTO_MISMATCH             = 0x8010000F;
    private const UInt32 OKERRscard__E_NOT_READY                  = 0x80100010;
    private const UInt32 OKERRscard__E_INVALID_VALUE              = 0x80100011;
    private const UInt32 OKERRscard__E_SYSTEM_CANCELLED           = 0x80100012;
    private const UInt32 OKERRscard__F_COMM_ERROR                 = 0x80100013;
    private const UInt32 OKERRscard__F_UNKNOWN_ERROR              = 0x80100014;
    private const UInt32 OKERRscard__E_INVALID_ATR                = 0x80100015;
    private const UInt32 OKERRscard__E_NOT_TRANSACTED             = 0x80100016;
    private const UInt32 OKERRscard__E_READER_UNAVAILABLE         = 0x80100017;
    private const UInt32 OKERRscard__P_SHUTDOWN                   = 0x80100018;
    private const UInt32 OKERRscard__E_PCI_TOO_SMALL              = 0x80100019;
    private const UInt32 OKERRscard__E_READER_UNSUPPORTED         = 0x8010001A;
    private const UInt32 OKERRscard__E_DUPLICATE_READER           = 0x8010001B;
    private const UInt32 OKERRscard__E_CARD_UNSUPPORTED           = 0x8010001C;
    private const UInt32 OKERRscard__E_NO_SERVICE                 = 0x8010001D;
    private const UInt32 OKERRscard__E_SERVICE_STOPPED            = 0x8010001E;
    private const UInt32 OKERRscard__E_UNEXPECTED                 = 0x8010001F;
    private const UInt32 OKERRscard__E_ICC_INSTALLATION           = 0x80100020;
    private const UInt32 OKERRscard__E_ICC_CREATEORDER            = 0x80100021;
    private const UInt32 OKERRscard__E_UNSUPPORTED_FEATURE        = 0x80100022;
    private const UInt32 OKERRscard__E_DIR_NOT_FOUND              = 0x80100023;
    private const UInt32 OKERRscard__E_FILE_NOT_FOUND             = 0x80100024;
    private const UInt32 OKERRscard__E_NO_DIR                     = 0x80100025;
    private const UInt32 OKERRscard__E_NO_FILE                    = 0x80100026;
    private const UInt32 OKERRscard__E_NO_ACCESS                  = 0x80100027;
    private const UInt32 OKERRscard__E_WRITE_TOO_MANY             = 0x80100028;
    private const UInt32 OKERRscard__E_BAD_SEEK                   = 0x80100029;
    private const UInt32 OKERRscard__E_INVALID_CHV                = 0x8010002A;
    private const UInt32 OKERRscard__E_UNKNOWN_RES_MNG            = 0x8010002B;
    private const UInt32 OKERRscard__E_NO_SUCH_CERTIFICATE        = 0x8010002C;
    private const UInt32 OKERRscard__E_CERTIFICATE_UNAVAILABLE    = 0x8010002D;
    private const UInt32 OKERRscard__E_NO_READERS_AVAILABLE       = 0x8010002E;
    private const UInt32 OKERRscard__E_COMM_DATA_LOST             = 0x8010002F;
    private const UInt32 OKERRscard__W_UNSUPPORTED_CARD           = 0x80100065;
    private const UInt32 OKERRscard__W_UNRESPONSIVE_CARD          = 0x80100066;
    private const UInt32 OKERRscard__W_UNPOWERED_CARD             = 0x80100067;
    private const UInt32 OKERRscard__W_RESET_CARD                 = 0x80100068;
    private const UInt32 OKERRscard__W_REMOVED_CARD               = 0x80100069;
    private const UInt32 OKERRscard__W_SECURITY_VIOLATION         = 0x8010006A;
    private const UInt32 OKERRscard__W_WRONG_CHV                  = 0x8010006B;
    private const UInt32 OKERRscard__W_CHV_BLOCKED                = 0x8010006C;
    private const UInt32 OKERRscard__W_EOF                        = 0x8010006D;
    private const UInt32 OKERRscard__W_CANCELLED_BY_USER          = 0x8010006E;
    private const UInt32 OKERRscard__E_PSCS_LIB_EXCEPTION         = 0x801000FF;
    /// <summary>
    /// Of the codes in the 0x81xxxxxx range, the class itself only assigns OKERR_NO_CARD_READER
    /// (0x81FF0000). The similar name OKERR_NO_CARDREADER has a different value, 0x81F00016, so
    /// comparisons must use the first one.
    /// </summary>
    private const UInt32 OKERR_PARM1                              = 0x81000000;
    private const UInt32 OKERR_PARM2                              = 0x81000001;
    private const UInt32 OKERR_PARM3                              = 0x81000002;
    private const UInt32 OKERR_PARM4                              = 0x81000003;
    private const UInt32 OKERR_PARM5                              = 0x81000004;
    private const UInt32 OKERR_PARM6                              = 0x81000005;
    private const UInt32 OKERR_PARM7                              = 0x81000006;
    private const UInt32 OKERR_PARM8                              = 0x81000007;
    private const UInt32 OKERR_PARM9                              = 0x81000008;
    private const UInt32 OKERR_PARM10                             = 0x81000009;
    private const UInt32 OKERR_PARM11                             = 0x8100000a;
    private const UInt32 OKERR_PARM12                             = 0x8100000b;
    private const UInt32 OKERR_PARM13                             = 0x8100000c;
    private const UInt32 OKERR_PARM14                             = 0x8100000d;
    private const UInt32 OKERR_PARM15                             = 0x8100000e;
    private const UInt32 OKERR_PARM16                             = 0x8100000f;
    private const UInt32 OKERR_PARM17                             = 0x81000010;
    private const UInt32 OKERR_PARM18                             = 0x81000011;
    private const UInt32 OKERR_PARM19                             = 0x81000012;
    private const UInt32 OKERR_INSUFFICIENT_PRIV                  = 0x81100000;
    private const UInt32 OKERR_PW_WRONG                           = 0x81100001;
    private const UInt32 OKERR_PW_LOCKED                          = 0x81100002;
    private const UInt32 OKERR_PW_TOO_SHORT                       = 0x81100003;
    private const UInt32 OKERR_PW_TOO_LONG                        = 0x81100004;
    private const UInt32 OKERR_PW_NOT_LOCKED                      = 0x81100005;
    private const UInt32 OKERR_ITEM_NOT_FOUND                     = 0x81200000;
    private const UInt32 OKERR_ITEMS_LEFT                         = 0x81200001;
    private const UInt32 OKERR_INVALID_CFG_FILE                   = 0x81200002;
    private const UInt32 OKERR_SECTION_NOT_FOUND                  = 0x81200003;
    private const UInt32 OKERR_ENTRY_NOT_FOUND                    = 0x81200004;
    private const UInt32 OKERR_NO_MORE_SECTIONS                   = 0x81200005;
    private const UInt32 OKERR_ITEM_ALREADY_EXISTS                = 0x81200006;
    private const UInt32 OKERR_ITEM_EXPIRED                       = 0x81200007;
    private const UInt32 OKERR_UNEXPECTED_RET_VALUE               = 0x81300000;
    private const UInt32 OKERR_COMMUNICATE                        = 0x81300001;
    private const UInt32 OKERR_NOT_ENOUGH_MEMORY                  = 0x81300002;
    private const UInt32 OKERR_BUFFER_OVERFLOW                    = 0x81300003;
    private const UInt32 OKERR_TIMEOUT                            = 0x81300004;
    private const UInt32 OKERR_NOT_SUPPORTED                      = 0x81300005;
    private const UInt32 OKERR_ILLEGAL_ARGUMENT                   = 0x81300006;
    private const UInt32 OKERR_READ_FIO                           = 0x81300007;
    private const UInt32 OKERR_WRITE_FIO                          = 0x81300008;
    private const UInt32 OKERR_INVALID_HANDLE                     = 0x81300009;
    private const UInt32 OKERR_GENERAL_FAILURE                    = 0x8130000A;
    private const UInt32 OKERR_FILE_NOT_FOUND                     = 0x8130000B;
    private const UInt32 OKERR_OPEN_FILE                          = 0x8130000C;
    private const UInt32 OKERR_SEM_USED                           = 0x8130000D;
    private const UInt32 OKERR_NOP                                = 0x81F00001;
    private const UInt32 OKERR_NOK                                = 0x81F00002;
    private const UInt32 OKERR_FWBUG                              = 0x81F00003;
    private const UInt32 OKERR_INIT                               = 0x81F00004;
    private const UInt32 OKERR_FIO                                = 0x81F00005;
    private const UInt32 OKERR_ALLOC                              = 0x81F00006;
    private const UInt32 OKERR_SESSION_ERR                        = 0x81F00007;
    private const UInt32 OKERR_ACCESS_ERR                         = 0x81F00008;
    private const UInt32 OKERR_OPEN_FAILURE                       = 0x81F00009;
    private const UInt32 OKERR_CARD_NOT_POWERED                   = 0x81F0000a;
    private const UInt32 OKERR_ILLEGAL_CARDTYPE                   = 0x81F0000b;
    private const UInt32 OKERR_CARD_NOT_INSERTED                  = 0x81F0000c;
    private const UInt32 OKERR_NO_DRIVER                          = 0x81F0000d;
    private const UInt32 OKERR_OUT_OF_SERVICE                     = 0x81F0000e;
    private const UInt32 OKERR_EOF_REACHED                        = 0x81F0000f;
    private const UInt32 OKERR_ON_BLACKLIST                       = 0x81F00010;
    private const UInt32 OKERR_CONSISTENCY_CHECK                  = 0x81F00011;
    private const UInt32 OKERR_IDENTITY_MISMATCH                  = 0x81F00012;
    private const UInt32 OKERR_MULTIPLE_ERRORS                    = 0x81F00013;
    private const UInt32 OKERR_ILLEGAL_DRIVER                     = 0x81F00014;
    private const UInt32 OKERR_ILLEGAL_FW_RELEASE                 = 0x81F00015;
    private const UInt32 OKERR_NO_CARDREADER                      = 0x81F00016;
    private const UInt32 OKERR_IPC_FAULT                          = 0x81F00017;
    private const UInt32 OKERR_WAIT_AND_RETRY                     = 0x81F00018;
    private const UInt32 OKERR_NO_CARD_READER                     = 0x81FF0000;

    #endregion

    private bool _smartCardReaderConnected;     //Connect Status.
    private string _smartCardReaderName;        //Card Reader Name.
    /// <summary>
    /// Set by FindCardReader through the ref argument of SCardEstablishContext. It is released when
    /// FindCardReader runs again and in the finalizer, and IntPtr.Zero means no context is held.
    /// </summary>
    private IntPtr _hContext;
    /// <summary>
    /// A non-zero value means a card handle is open. FindCard and RFModulation fill it, and every
    /// disconnect path in the class resets it to IntPtr.Zero.
    /// </summary>
    private IntPtr _hCard;
    private bool _smartCardConnected;           //Card Status.
    /// <summary>
    /// Holds the raw return value of the last native call, or one of the class's own codes when a
    /// precondition fails or an exception is caught.
    /// </summary>
    private uint _lastError;
    /// <summary>
    /// Only the catch blocks assign a message, and later successful calls do not clear it, so a
    /// message may describe an earlier failure.
    /// </summary>
    private string _lastErrorMessage;
    /// <summary>
    /// Filled by each SCardConnect call, including the direct-mode connect in RFModulation.
    /// </summary>
    private uint _activeProtocol;

    #endregion

    #region DLL definitions

    /// <summary>
    /// Every winscard function declared here reports its status in the uint return value, with 0
    /// meaning success, and each caller in the class stores that value in _lastError.
    /// </summary>
    [DllImport("winscard.dll", EntryPoint = "SCardEstablishContext", SetLastError = true)]

    //SCardEstablishContext(DWORD dwScope, LPCVOID pvReserved1, LPCVOID pvReserved2, LPSCARDCONTEXT phContext )
    internal static extern uint SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2,
                                                    ref IntPtr phContext);

    [DllImport("winscard.dll", EntryPoint = "SCardReleaseContext")]

    // SCardReleaseContext(SCARDCONTEXT hContext ); .- Close the Context.
    private static extern uint SCardReleaseContext(IntPtr hContext);

    /// <summary>
    /// The declaration sets no CharSet, so the string arguments are marshalled as ANSI.
    /// FindCardReader reads the returned list one byte per character to match. A null group list
    /// asks for the readers of all groups.
    /// </summary>
    [DllImport("winscard.dll", EntryPoint = "SCardListReaders", SetLastError = true)]
    //Get the Readers.
    //SCardListReaders(SCARDCONTEXT hContext, LPCTSTR mszGroups, LPTSTR mszReaders, LPSCARDCONTEXT pcchReaders );
    internal static extern uint SCardListReaders(IntPtr hContext,
                                               [MarshalAs(UnmanagedType.LPTStr)] string mszGroups,
                                               IntPtr mszReaders, out uint pcchReaders);

    /// <summary>
    /// CharSet.Auto applies to the reader name string, which is the name that FindCardReader stored
    /// in _smartCardReaderName.
    /// </summary>
    [DllImport("winscard.dll", EntryPoint = "SCardConnect", CharSet = CharSet.Auto, SetLastError = true)]
    //Connect to a smart card.
    internal static extern uint SCardConnect(IntPtr hContext,
                                           [MarshalAs(UnmanagedType.LPTStr)] string szReader,
                                           uint dwShareMode, uint dwPreferredProtocols, out IntPtr phCard,
                                           out uint pdwActiveProtocol);

    [DllImport("winscard.dll", EntryPoint = "SCardIsValidContext", SetLastError = true)]

    // SCardIsValidContext (SCARDCONTEXT hContext );  .- Check the Context.
    internal static extern uint SCardIsValidContext(IntPtr hContext);

    /// <summary>
    /// Used by RFModulation to send a reader escape command. The output buffer is marked [In, Out]
    /// so the bytes the reader returns are copied back into the managed array.
    /// </summary>
    [DllImport("winscard.dll", EntryPoint = "SCardControl", SetLastError = true)]

    //SCardControl(SCARDHANDLE hCard, DWORD dwControlCode, LPCVOID lpInBuffer, DWORD nInBufferSize, LPVOID lpOutBuffer,  //DWORD nOutBufferSize, LPDWORD lpBytesReturned); .- Control the Reader.
    internal static extern uint SCardControl(IntPtr hCard, uint dwControlCode, byte[] lpInBuffer, uint nInBufferSize,
                                           [In, Out] byte[] lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned);

    [DllImport("winscard.dll", EntryPoint = "SCardGetAttrib", SetLastError = true)]

    //SCardGetAttrib(SCARDHANDLE hCard, DWORD dwAttribId, LPBYTE pbAttr,  LPDWORD pcbAttrLen);  .- Get the Attribute of the Reader.
    internal static extern uint SCardGetAttrib(IntPtr hCard, uint dwAttribId,
                                             [Out] byte[] pbAttr, out uint pcbAttrLen);

    /// <summary>
    /// Only the send protocol header is passed by reference. The receive header goes in as IntPtr,
    /// and SendAPDU passes IntPtr.Zero for it.
    /// </summary>
    [DllImport("winscard.dll", EntryPoint = "SCardTransmit", SetLastError = true)]

    //SCardTransmit(SCARDHANDLE hCard,  LPCSCARD_IO_REQUEST pioSendPci,  LPCBYTE pbSendBuffer, DWORD cbSendLength,
    //LPSCARD_IO_REQUEST pioRecvPci,  LPBYTE pbRecvBuffer, LPDWORD pcbRecvLength); .- Send Application Data Unit (APDU).
    internal static extern uint SCardTransmit(IntPtr hCard,
                                            [In] ref SCard_IO_Request pioSendPci,
                                            byte[] pbSendBuffer, uint cbSendLength,
                                            IntPtr pioRecvPci,
                                            [Out] byte[] pbRecvBuffer,
                                            out uint pcbRecvLength);

    [DllImport("winscard.dll", EntryPoint = "SCardBeginTransaction")]

    //SCardBeginTransaction(SCARDHANDLE hCard).
    private static extern uint SCardBeginTransaction(IntPtr hCard);

    [DllImport("winscard.dll", EntryPoint = "SCardDisconnect")]

    //SCardDisconnect(SCARDHANDLE hCard, DWORD dwDisposition).- Disconnect to a Smart Card.
    private static extern uint SCardDisconnect(IntPtr hCard, uint dwDisposition);

    /// <summary>
    /// Declared from a separate native library. It takes the card handle and raw send and receive
    /// buffers, but no protocol header.
    /// </summary>
    [DllImport("scardsyn.dll", EntryPoint = "SCardCLICCTransmit")]

    //SCardCLICCTransmit(SCARDHANDLE hCard, LPCBYTE SendBuff, int SendBuffLen,LPBYTE RecvBuff, out int RecvBuffLen);
    internal static extern uint SCardCLICCTransmit(IntPtr hCard, byte[] SendBuff, uint SendBuffLen,
                                                 [Out] byte[] RecvBuff, out uint RecvBuffLen);
    #endregion

    #region public properties

    //CardReader connection status.
    public bool CardReaderConnected
    {
      get { return _smartCardReaderConnected; }
    }

    //CardReader name.
    public string CardReaderName
    {
      get { return _smartCardReaderName; }
    }

    //Smart Card connection status.
    public bool SmartCardConnected
    {
      get { return _smartCardConnected;}
    }

    //Error message.
    public string LastErrorMessage
    {
      // Only caught exceptions set this message, so a failed native call leaves it unchanged.
      get { return _lastErrorMessage; }
    }

    //Protocol Active.
    public uint ActiveProtocol
    {
      // RFModulation's direct connect overwrites this value as well, and it also closes the
      // handle, so FindCard must run again before SendAPDU is used.
      get { return _activeProtocol; }
    }

    #endregion

    #region constructor

    /// <summary>
    /// Starts with no context, no reader and no card, so FindCardReader has to succeed before
    /// FindCard or RFModulation can do anything.
    /// </summary>
    public PCSC()
    {
      _smartCardReaderConnected = false;
      _smartCardConnected = false;
      _smartCardReaderName = string.Empty;
      _lastErrorMessage = string.Empty;
      _lastError = 0;
      _activeProtocol = 0;
      _hContext = IntPtr.Zero;
      _hCard = IntPtr.Zero;
    }

    // The context of the last FindCardReader call is released with the object.
    ~PCSC()
    {
      // Only the context is released here. A card handle that is still open is not disconnected by
      // the finalizer.
      if (_hContext != IntPtr.Zero)
        SCardReleaseContext(_hContext);
    }

    #endregion

    #region Pulic Methods

    //Find a CardReader attached to the system.
    public bool FindCardReader()
    {
     
      // Any exception inside the method leaves _smartCardReaderConnected false and returns false
      // instead of rethrowing.
      uint scope = SCARD_SCOPE_USER; // 0x0000
      _smartCardReaderConnected = false;
      try
      {
        // The context handle is written into _hContext, and every later SCardConnect call uses it.
        // Each call to this method establishes a new context into the same field, so the context
        // of an earlier call is released first, and with it any card handle opened under it.
        if (_hContext != IntPtr.Zero)
        {
          SCardReleaseContext(_hContext);
          _hContext = IntPtr.Zero;
          _hCard = IntPtr.Zero;
          _smartCardConnected = false;
        }
        // If the context cannot be established, the method skips the reader search and returns
        // false, with the PC/SC code left in _lastError.
        _lastError = SCardEstablishContext(scope, IntPtr.Zero, IntPtr.Zero, ref _hContext);
        if (_lastError == 0)
        {
          _lastError = 0;

          string[] readers = null;         //Array to store Readers.
          uint readersListLength = 0;
          IntPtr szReaders = IntPtr.Zero;

          // This first call passes no buffer and only obtains the length of the reader list in
          // characters. The second call below fills the buffer allocated with that length.
          _lastError = SCardListReaders(_hContext, null, szReaders, out readersListLength);

          if (_lastError == 0)
          {

            // The finally block frees the unmanaged buffer even when the second SCardListReaders
            // call fails or an exception is thrown.
            try
            {
              // One byte is allocated per character, which matches the ANSI marshalling of
              // SCardListReaders.
              szReaders = Marshal.AllocHGlobal((int)readersListLength);

              _lastError = SCardListReaders(_hContext, null, szReaders, out readersListLength);

              if (_lastError == 0)
              {
                char[] readerNames; // Array to store Reader names obtained from pointer.
                readerNames = new char[readersListLength];
                int numNames = 0; //Total of reader names.
                //Convert pointer to char[].
                for (int i = 0; i < readersListLength; i++)
                {
                  // The list is a multi-string in which each reader name ends with a NUL and the
                  // whole list ends with one more NUL. Every NUL is counted here.
                  readerNames[i] = (char)Marshal.ReadByte(szReaders, i);

                  //If the Text Delimiter is 0, this means a reader name was found.
                  if (readerNames[i] == 0)
                    numNames++;
                }

                // The extra NUL that ends the whole list is not a name. For example, "A\0B\0\0"
                // has length 5 and 3 NULs, which gives 2 names.
                numNames--; //Eliminate the last.

                //If there are at least one reader.
                if (numNames != 0)
                {
                  readers = new string[numNames]; //Size of array is the total of reader names.
                  //Temporal Buffer.
                  char[] tempBuffer = new char[readersListLength];
                  int position = 0;
                  int counter = 0;
                  int j = 0;

                  // The loop stops one character early, so the final list-ending NUL is never
                  // copied. With "A\0B\0\0", it yields readers[0] = "A" and readers[1] = "B".
                  for (j = 0; j < readersListLength - 1; j++)
                  {
                    tempBuffer[position] = readerNames[j];

                    //If the Text Delimiter is 0, add a new reader to the array.
                    if (tempBuffer[position] == 0)
                    {
                      readers[counter] = new string(tempBuffer, 0, position);
                      counter++;
                      position = 0;
                      // A fresh buffer is allocated for each name, so no characters from the
                      // previous name remain in it.
                      tempBuffer = new char[readersListLength];
                    }
                    else
                      position++;
                  }

                  // The first reader whose name contains "5127" is chosen and the loop stops. If
                  // no name matches, the method returns false and _smartCardReaderName keeps
                  // whatever value it had before.
                  foreach (string r in readers)
                  {
                    if (r.Contains("5127"))
                    {
                      //Reader Name.
                      _smartCardReaderName = r;
                      //Smart Card Reader Connected.
                      _smartCardReaderConnected = true;
                      break;
                    }
                    else
                      _smartCardReaderConnected = false;
                  }
                }
              }
            }
            catch (Exception ex)
            {
              _smartCardReaderConnected = false;
              _lastError = OKERRscard__E_PSCS_LIB_EXCEPTION;
              _lastErrorMessage = ex.Message;
            }
            finally
            {
              //Free pointer.
              Marshal.FreeHGlobal(szReaders);
            }
          }
        }
      }
      catch (Exception ex)
      {
        _smartCardReaderConnected = false;
        _lastError = OKERRscard__E_PSCS_LIB_EXCEPTION;
        _lastErrorMessage = ex.Message;
      }

      return _smartCardReaderConnected;
    }

    //Find a Card Attached to CardReader.
    public bool FindCard()
    {
      // This method requires a successful FindCardReader call first, because it uses both
      // _hContext and _smartCardReaderName.
      uint dwShareMode = SCARD_SHARE_SHARED;      //Share the card with other applications.
      uint dwPreferredProtocols = SCARD_PROTOCOL_T1;    //Protocol to use when connecting to the card.
      _smartCardConnected = false;

      // Without a reader, no connect is attempted and the method returns false, since the flag was
      // cleared just above.
      if (!_smartCardReaderConnected)
      {
        _lastError = OKERR_NO_CARD_READER;
        return _smartCardConnected;
      }

      try
      {
        // A card handle still open from an earlier call is closed before it is replaced.
        if (_hCard != IntPtr.Zero)
          DisconnectCard();

        //Smart Card Connected to CardReader must be present. ISO 7816.
        _lastError = SCardConnect(_hContext, _smartCardReaderName, dwShareMode, dwPreferredProtocols,
                                 out _hCard, out _activeProtocol);

        if (_lastError == 0)
        {
          // The buffer is 1024 bytes, which leaves room for the ATR.
          byte[] responseData = new byte[1024]; //Attribute data obtained from card.
          uint recvLength = 1024;

          // Reading the ATR only confirms that a card answers. The attribute bytes are thrown
          // away, and the card counts as connected only when both the connect and this read
          // succeed; otherwise the handle is closed again.
          _lastError = SCardGetAttrib(_hCard, SCARD_ATTR_ATR_STRING, responseData, out recvLength);

          if (_lastError == 0)
          {
            _smartCardConnected = true;
          }
          else
          {
            SCardDisconnect(_hCard, SCARD_LEAVE_CARD);
            _hCard = IntPtr.Zero;
          }
        }
      }
      catch (Exception ex)
      {
        _smartCardConnected = false;
        _lastError = OKERRscard__E_PSCS_LIB_EXCEPTION;
        _lastErrorMessage = ex.Message;
      }
      return _smartCardConnected;
    }

    /// <summary>
    /// Reads any attribute by its PC/SC attribute id, using the handle opened by FindCard. It
    /// returns null when there is no open handle or the call fails, and _lastError then holds the
    /// reason.
    /// </summary>
    public byte[] GetCardAttribute(uint command)
    {
      byte[] responseData = new byte[1024]; //Attribute data obtained from card.
      uint recvLength = 1024;

      if (!_smartCardReaderConnected || _hCard == IntPtr.Zero)
      {
        _lastError = OKERR_NO_CARD_READER;
        return null;
      }

      _lastError = SCardGetAttrib(_hCard, command, responseData, out recvLength);

      if (_lastError == 0)
      {
        // The result is trimmed to the length the driver reported, so callers receive only valid
        // attribute bytes rather than the full 1024-byte buffer.
        byte[] returnData = new byte[recvLength];
        //Copy to New structure.
        Array.Copy(responseData, returnData, recvLength);
        return returnData;
      }

      return null;
    }

    //Switches the smart card radio frequency on or off.
    public bool RFModulation(bool on)
    {
      // The card handle is closed before this method returns, so SmartCardConnected is false
      // afterwards and FindCard must be called again before any APDU is sent.
      uint dwShareMode = SCARD_SHARE_DIRECT; //Direct control of the reader.
      uint dwPrefProt = SCARD_PROTOCOL_UNDEFINED;       //Protocol to use when connecting to the card.

      if (!_smartCardReaderConnected)
      {
        _lastError = OKERR_NO_CARD_READER;
        return _smartCardConnected;
      }

      try
      {
        //Disconnect from card.
        if (_hCard != IntPtr.Zero)
        {
            DisconnectCard();

          // When DisconnectCard fails, _hCard stays non-zero. The finally block therefore still
          // calls SCardDisconnect on it with SCARD_LEAVE_CARD and clears the handle.
          if (_lastError != 0)
            return false;
        }

        //Connect in Direct mode no protocol.
        _lastError = SCardConnect(_hContext, _smartCardReaderName, dwShareMode, dwPrefProt,
                                 out _hCard, out _activeProtocol);

        // The control code is only sent when the connect succeeded and also produced a non-zero
        // handle.
        if (_lastError == 0 && _hCard != IntPtr.Zero)
        {
          //Code Control.
          byte[] recvBuffer = new byte[64];
          uint recvLength = 64;
          // Worked value: CTL_code(3500) gives (0x31 << 16) | (3500 << 2) = 0x310000 | 0x36B0 =
          // 0x3136B0.
          uint dwControlCode = CTL_code(3500);

          byte[] sendBuff = null;

          // The two 4-byte commands differ only in their last byte, 0x01 when switching off and
          // 0x00 when switching on.
          if (!on)
          {
            sendBuff = new byte[] { 0xFF, 0x68, 0x02, 0x01 };
            _lastError = SCardControl(_hCard, dwControlCode, sendBuff, (uint)sendBuff.Length, recvBuffer, (uint)recvBuffer.Length, out recvLength);
          }
          else
          {
            sendBuff = new byte[] { 0xFF, 0x68, 0x02, 0x00 };
            _lastError = SCardControl(_hCard, dwControlCode, sendBuff, (uint)sendBuff.Length, recvBuffer, (uint)recvBuffer.Length, out recvLength);
          }

          if (_lastError == 0)
          {
            return true;
          }
        }
      }
      catch (Exception ex)
      {
        _lastError = OKERRscard__E_PSCS_LIB_EXCEPTION;
        _lastErrorMessage = ex.Message;
      }
      finally
      {
        //Disconnect from card.
        if (_hCard != IntPtr.Zero)
        {
          // This runs after the return true as well, so _lastError ends up holding the disconnect
          // result, not the control result. The return value of true is unaffected.
          _lastError = SCardDisconnect(_hCard, SCARD_LEAVE_CARD);
          _hCard = IntPtr.Zero;
          _smartCardConnected = false;
        }
      }
      return false;
    }

    //IOCTL_CCID_ESCAPE code generator: ((FILE_DEVICE_SMARTCARD)<<16 |FILE_ANY_ACCESS(0)<<14 | ((code)&0xFFF)<<2 | METHOD_BUFFERED(0)).
    private uint CTL_code(uint code)
    {
      uint FILE_DEVICE_SMARTCARD = 0x31;
      uint FILE_ANY_ACCESS = 0;
      uint METHOD_BUFFERED = 0;
      // Builds a Windows device I/O control code. The device type goes in bits 16 and up, the
      // access field in bits 14-15, the function code is shifted left by 2, and the lowest two
      // bits hold the transfer method. Both the access field and the transfer method are zero
      // here.
      return (FILE_DEVICE_SMARTCARD << 16) | ((FILE_ANY_ACCESS) << 14) | (code << 2) | (METHOD_BUFFERED);
    }

    //Disconnect from card.
    public bool DisconnectCard()
    {
        //Disconnect from card.
        _lastError = SCardDisconnect(_hCard, SCARD_UNPOWER_CARD);

        // On failure the handle and the connected flag stay as they were, so the caller can still
        // see that the card handle is open.
        if (_lastError != 0)
          return false;
        else
        {
          _hCard = IntPtr.Zero;
          _smartCardConnected = false;
        }
   
      return true;
    }

    //Send APDU to the card.
    public byte[] SendAPDU(byte[] apdu)
    {
      // SendAPDU does not check _hCard itself, so FindCard must have succeeded first. A null apdu
      // throws on apdu.Length before the transmit call, and nothing in this method catches it.
      SCard_IO_Request ioReq;
      ioReq = new SCard_IO_Request();
      // The protocol reported by the last SCardConnect goes into the header, and the header length
      // 8 is the size of the header's two uint fields.
      ioReq.m_dwProtocol = _activeProtocol;
      ioReq.m_cbPciLength = 8;

      //Response buffer
      byte[] recvBuffer = new byte[1024];
      uint recvLength = (uint)recvBuffer.Length;

      //Send APDU Command.
      _lastError = SCardTransmit(_hCard, ref ioReq,
                               apdu, (uint)apdu.Length, IntPtr.Zero,
                               recvBuffer, out recvLength);

      // On success, the card's response is copied into an array of exactly recvLength bytes. On
      // failure, null is returned and _lastError holds the PC/SC code.
      if (_lastError == 0)
      {
        //Clean response buffer
        var cleanResponseBuffer = new byte[recvLength];
        Array.Copy(recvBuffer, cleanResponseBuffer, recvLength);

        return cleanResponseBuffer;
      }
      return null;
    }

    #endregion

    #region Structures.

    public struct SCARD_IO_REQUEST
    {
      public int dwProtocol;// Protocol identifier
      public int cbPciLength;// Protocol Control Inf Length
    }
    /// <summary>
    /// The fields are in the order of the native SCARD_IO_REQUEST header (protocol, then length),
    /// so this struct can be passed by reference to SCardTransmit.
    /// </summary>
    public struct SCard_IO_Request
    {
      public uint m_dwProtocol;	    //Protocol identifier
      public uint m_cbPciLength;	//Protocol Control Inf Length
    }

    #endregion
  }
}
