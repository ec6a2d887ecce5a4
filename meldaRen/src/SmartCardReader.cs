using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace meldaRen
{
    /// <summary>
    /// Thin wrapper over PC/SC (winscard.dll). It handles one reader per instance, and holds one
    /// context at a time, released by the next FindCardReader call or with the instance.
    /// </summary>
    internal class SmartCardReader
    {
        public struct CARD_DATA
        {
            public string FirstName;
            public string LastName;
            public byte[] FingerPrint1;
        }

        // Use the SCARD_IO_REQUEST structure defined in winscard.h
        public struct SCARD_IO_REQUEST
        {
            public int dwProtocol;      // Protocol identifier
            public int cbPciLength;     // Protocol Control Inf Length
        }


        // Another PCI stucture used to find the card protocol 
        public struct SCard_IO_Request
        {
            public UInt32 m_dwProtocol;	// Protocol identifier
            public UInt32 m_cbPciLength;// Protocol Control Inf Length
        }

        //winscard.dll function definitions
        // Function specific constants

        private const int SCARD_SCOPE_USER = 0x0;  // Scope is user space
        private const int SCARD_SCOPE_TERMINAL = 0x1;  // Scope is terminal wide
        private const int SCARD_SCOPE_SYSTEM = 0x2;  // Scope is system wide


        private const int SCARD_SHARE_EXCLUSIVE = 0x1; // Exclusive access right
        private const int SCARD_SHARE_SHARED = 0x2; // Shared access right
        private const int SCARD_SHARE_DIRECT = 0x3; // Specific access right


        /// <summary>
        /// Attribute id used to request the card's Answer To Reset.
        /// </summary>
        private const uint SCARD_ATTR_ATR_STRING = 0x90303;
    

        private const int SCARD_PROTOCOL_UNDEFINED = 0x0;
        private const int SCARD_PROTOCOL_T0 = 0x1; // T=0 active protocol.
        private const int SCARD_PROTOCOL_T1 = 0x2; // T=1 active protocol.
        private const int SCARD_PROTOCOL_RAW = 0x10000; // Raw active protocol.

        private const int SCARD_LEAVE_CARD = 0x0;
        private const int SCARD_RESET_CARD = 0x1;
        private const int SCARD_UNPOWER_CARD = 0x2;
        private const int SCARD_EJECT_CARD = 0x3;
        //error codes

        private const UInt32 OKERRscard__E_CANCELLED = 0x80100002;  // The action was cancelled by the user.
        private const UInt32 OKERRscard__E_INVALID_HANDLE = 0x80100003;  // The supplied handle was invalid.
        private const UInt32 OKERRscard__E_INVALID_PARAMETER = 0x80100004;  // One or more of the supplied parameters could not be properly interpreted.
        private const UInt32 OKERRscard__E_INVALID_TARGET = 0x80100005;  // Registry startup information is missing or invalid.
        private const UInt32 OKERRscard__E_NO_MEMORY = 0x80100006;  // Not enough memory available to complete this command.
        private const UInt32 OKERRscard__F_WAITED_TOO_LONG = 0x80100007;  // An internal consistency timer has expired.
        private const UInt32 OKERRscard__E_INSUFFICIENT_BUFFER = 0x80100008;  // The data buffer to receive returned data is too small for the returned data.
        private const UInt32 OKERRscard__E_UNKNOWN_READER = 0x80100009;  // The specified reader name is not recognized.
        private const UInt32 OKERRscard__E_TIMEOUT = 0x8010000A;  // The user-specified timeout value has expired.
        private const UInt32 OKERRscard__E_SHARING_VIOLATION = 0x8010000B;  // The smart card cannot be accessed because of other outstanding connections.
        private const UInt32 OKERRscard__E_NO_SMARTCARD = 0x8010000C;  // The operation requires a Smart Card, but no Smart Card is currently in the device.
        private const UInt32 OKERRscard__E_UNKNOWN_CARD = 0x8010000D;  // The specified smart card name is not recognized.
        private const UInt32 OKERRscard__E_CANT_DISPOSE = 0x8010000E;  // The system could not dispose of the media in the requested manner.
        private const UInt32 OKERRscard__E_PROTO_MISMATCH = 0x8010000F;  // The requested protocols are incompatible with the protocol currently in use with the smart card.
        private const UInt32 OKERRscard__E_NOT_READY = 0x80100010;  // The reader or smart card is not ready to accept commands.
        private const UInt32 OKERRscard__E_INVALID_VALUE = 0x80100011;  // One or more of the supplied parameters values could not be properly interpreted.
        private const UInt32 OKERRscard__E_SYSTEM_CANCELLED = 0x80100012;  // The action was cancelled by the system, presumably to log off or shut down.
        private const UInt32 OKERRscard__F_COMM_ERROR = 0x80100013;  // An internal communications error has been detected.
        private const UInt32 OKERRscard__F_UNKNOWN_ERROR = 0x80100014;  // An internal error has been detected, but the source is unknown.
        private const UInt32 OKERRscard__E_INVALID_ATR = 0x80100015;  // An ATR obtained from the registry is not a valid ATR string.
        private const UInt32 OKERRscard__E_NOT_TRANSACTED = 0x80100016;  // An attempt was made to end a non-existent transaction.
        private const UInt32 OKERRscard__E_READER_UNAVAILABLE = 0x80100017;  // The specified reader is not currently available for use.
        private const UInt32 OKERRscard__P_SHUTDOWN = 0x80100018;  // The operation has been aborted to allow the server application to exit.
        private const UInt32 OKERRscard__E_PCI_TOO_SMALL = 0x80100019;  // The PCI Receive buffer was too small.
        private const UInt32 OKERRscard__E_READER_UNSUPPORTED = 0x8010001A;  // The reader driver does not meet minimal requirements for support.
        private const UInt32 OKERRscard__E_DUPLICATE_READER = 0x8010001B;  // The reader driver did not produce a unique reader name.
        private const UInt32 OKERRscard__E_CARD_UNSUPPORTED = 0x8010001C;  // The smart card does not meet minimal requirements for support.
        private const UInt32 OKERRscard__E_NO_SERVICE = 0x8010001D;  // The Smart card resource manager is not running.
        private const UInt32 OKERRscard__E_SERVICE_STOPPED = 0x8010001E;  // The Smart card resource manager has shut down.
        private const UInt32 OKERRscard__E_UNEXPECTED = 0x8010001F;  // An unexpected card error has occurred.
        private const UInt32 OKERRscard__E_ICC_INSTALLATION = 0x80100020;  // No Primary Provider can be found for the smart card.
        private const UInt32 OKERRscard__E_ICC_CREATEORDER = 0x80100021;  // The requested order of object creation is not supported.
        private const UInt32 OKERRscard__E_UNSUPPORTED_FEATURE = 0x80100022;  // This smart card does not support the requested feature.
        private const UInt32 OKERRscard__E_DIR_NOT_FOUND = 0x80100023;  // The identified directory does not exist in the smart card.
        private const UInt32 OKERRscard__E_FILE_NOT_FOUND = 0x80100024;  // The identified file does not exist in the smart card.
        private const UInt32 OKERRscard__E_NO_DIR = 0x80100025;  // The supplied path does not represent a smart card directory.
        private const UInt32 OKERRscard__E_NO_FILE = 0x80100026;  // The supplied path does not represent a smart card file.
        private const UInt32 OKERRscard__E_NO_ACCESS = 0x80100027;  // Access is denied to this file.
        private const UInt32 OKERRscard__E_WRITE_TOO_MANY = 0x80100028;  // The smartcard does not have enough memory to store the information.
        private const UInt32 OKERRscard__E_BAD_SEEK = 0x80100029;  // There was an error trying to set the smart card file object pointer.
        private const UInt32 OKERRscard__E_INVALID_CHV = 0x8010002A;  // The supplied PIN is incorrect.
        private const UInt32 OKERRscard__E_UNKNOWN_RES_MNG = 0x8010002B;  // An unrecognized error code was returned from a layered component.
        private const UInt32 OKERRscard__E_NO_SUCH_CERTIFICATE = 0x8010002C;  // The requested certificate does not exist.
        private const UInt32 OKERRscard__E_CERTIFICATE_UNAVAILABLE = 0x8010002D;  // The requested certificate could not be obtained.
        private const UInt32 OKERRscard__E_NO_READERS_AVAILABLE = 0x8010002E;  // Smart card reader could not be found on the PC.
        private const UInt32 OKERRscard__E_COMM_DATA_LOST = 0x8010002F;  // A communications error with the smart card has been detected.  Retry the operation.
        private const UInt32 OKERRscard__W_UNSUPPORTED_CARD = 0x80100065;  // The reader cannot communicate with the smart card, due to ATR configuration conflicts.
        private const UInt32 OKERRscard__W_UNRESPONSIVE_CARD = 0x80100066;  // The smart card is not responding to a reset.
        private const UInt32 OKERRscard__W_UNPOWERED_CARD = 0x80100067;  // Power has been removed from the smart card, so that further communication is not possible.
        private const UInt32 OKERRscard__W_RESET_CARD = 0x80100068;  // The smart card has been reset, so any shared state information is invalid.
        private const UInt32 OKERRscard__W_REMOVED_CARD = 0x80100069;  // The smart card has been removed, so further communication is not possible.
        private const UInt32 OKERRscard__W_SECURITY_VIOLATION = 0x8010006A;  // Access was denied because of a security violation.
        private const UInt32 OKERRscard__W_WRONG_CHV = 0x8010006B;  // The card cannot be accessed because the wrong PIN was presented.
        private const UInt32 OKERRscard__W_CHV_BLOCKED = 0x8010006C;  // The card cannot be accessed because the maximum number of PIN entry attempts has been reached.
        private const UInt32 OKERRscard__W_EOF = 0x8010006D;  // The end of the smart card file has been reached.
        private const UInt32 OKERRscard__W_CANCELLED_BY_USER = 0x8010006E;  // The action was cancelled by the user.

        private const UInt32 OKERR_PARM1 = 0x81000000;
        private const UInt32 OKERR_PARM2 = 0x81000001;
        private const UInt32 OKERR_PARM3 = 0x81000002;
        private const UInt32 OKERR_PARM4 = 0x81000003;
        private const UInt32 OKERR_PARM5 = 0x81000004;
        private const UInt32 OKERR_PARM6 = 0x81000005;
        private const UInt32 OKERR_PARM7 = 0x81000006;
        private const UInt32 OKERR_PARM8 = 0x81000007;
        private const UInt32 OKERR_PARM9 = 0x81000008;
        private const UInt32 OKERR_PARM10 = 0x81000009;
        private const UInt32 OKERR_PARM11 = 0x8100000a;
        private const UInt32 OKERR_PARM12 = 0x8100000b;
        private const UInt32 OKERR_PARM13 = 0x8100000c;
        private const UInt32 OKERR_PARM14 = 0x8100000d;
        private const UInt32 OKERR_PARM15 = 0x8100000e;
        private const UInt32 OKERR_PARM16 = 0x8100000f;
        private const UInt32 OKERR_PARM17 = 0x81000010;
        private const UInt32 OKERR_PARM18 = 0x81000011;
        private const UInt32 OKERR_PARM19 = 0x81000012;
        private const UInt32 OKERR_INSUFFICIENT_PRIV = 0x81100000;
        private const UInt32 OKERR_PW_WRONG = 0x81100001;
        private const UInt32 OKERR_PW_LOCKED = 0x81100002;
        private const UInt32 OKERR_PW_TOO_SHORT = 0x81100003;
        private const UInt32 OKERR_PW_TOO_LONG = 0x81100004;
        private const UInt32 OKERR_PW_NOT_LOCKED = 0x81100005;
        private const UInt32 OKERR_ITEM_NOT_FOUND = 0x81200000;
        private const UInt32 OKERR_ITEMS_LEFT = 0x81200001;
        private const UInt32 OKERR_INVALID_CFG_FILE = 0x81200002;
        private const UInt32 OKERR_SECTION_NOT_FOUND = 0x81200003;
        private const UInt32 OKERR_ENTRY_NOT_FOUND = 0x81200004;
        private const UInt32 OKERR_NO_MORE_SECTIONS = 0x81200005;
        private const UInt32 OKERR_ITEM_ALREADY_EXISTS = 0x81200006;
        private const UInt32 OKERR_ITEM_EXPIRED = 0x81200007;
        private const UInt32 OKERR_UNEXPECTED_RET_VALUE = 0x81300000;
        private const UInt32 OKERR_COMMUNICATE = 0x81300001;
        private const UInt32 OKERR_NOT_ENOUGH_MEMORY = 0x81300002;
        private const UInt32 OKERR_BUFFER_OVERFLOW = 0x81300003;
        private const UInt32 OKERR_TIMEOUT = 0x81300004;
        private const UInt32 OKERR_NOT_SUPPORTED = 0x81300005;
        private const UInt32 OKERR_ILLEGAL_ARGUMENT = 0x81300006;
        private const UInt32 OKERR_READ_FIO = 0x81300007;
        private const UInt32 OKERR_WRITE_FIO = 0x81300008;
        private const UInt32 OKERR_INVALID_HANDLE = 0x81300009;
        private const UInt32 OKERR_GENERAL_FAILURE = 0x8130000a;
        private const UInt32 OKERR_FILE_NOT_FOUND = 0x8130000b;
        private const UInt32 OKERR_OPEN_FILE = 0x8130000c;
        private const UInt32 OKERR_SEM_USED = 0x8130000d;
        private const UInt32 OKERR_NOP = 0x81f00001;
        private const UInt32 OKERR_NOK = 0x81f00002;
        private const UInt32 OKERR_FWBUG = 0x81f00003;
        private const UInt32 OKERR_INIT = 0x81f00004;
        private const UInt32 OKERR_FIO = 0x81f00005;
        private const UInt32 OKERR_ALLOC = 0x81f00006;
        private const UInt32 OKERR_SESSION_ERR = 0x81f00007;
        private const UInt32 OKERR_ACCESS_ERR = 0x81f00008;
        private const UInt32 OKERR_OPEN_FAILURE = 0x81f00009;
        private const UInt32 OKERR_CARD_NOT_POWERED = 0x81f0000a;
        private const UInt32 OKERR_ILLEGAL_CARDTYPE = 0x81f0000b;
        private const UInt32 OKERR_CARD_NOT_INSERTED = 0x81f0000c;
        private const UInt32 OKERR_NO_DRIVER = 0x81f0000d;
        private const UInt32 OKERR_OUT_OF_SERVICE = 0x81f0000e;
        private const UInt32 OKERR_EOF_REACHED = 0x81f0000f;
        private const UInt32 OKERR_ON_BLACKLIST = 0x81f00010;
        private const UInt32 OKERR_CONSISTENCY_CHECK = 0x81f00011;
        private const UInt32 OKERR_IDENTITY_MISMATCH = 0x81f00012;
        private const UInt32 OKERR_MULTIPLE_ERRORS = 0x81f00013;
        private const UInt32 OKERR_ILLEGAL_DRIVER = 0x81f00014;
        private const UInt32 OKERR_ILLEGAL_FW_RELEASE = 0x81f00015;
        private const UInt32 OKERR_NO_CARDREADER = 0x81f00016;
        private const UInt32 OKERR_IPC_FAULT = 0x81f00017;
        private const UInt32 OKERR_WAIT_AND_RETRY = 0x81f00018;
        private const UInt32 OKERR_NO_CARD_READER = 0x81ff0000;
        // winscard.dll function definitions



        [DllImport("winscard.dll", EntryPoint = "SCardEstablishContext", SetLastError = true)]
        internal static extern Int32 SCardEstablishContext(UInt32 dwScope, IntPtr pvReserved1, IntPtr pvReserved2, IntPtr phContext);

        [DllImport("winscard.dll", EntryPoint = "SCardReleaseContext")]
        private static extern Int32 SCardReleaseContext(IntPtr hContext);

        [DllImport("winscard.dll", EntryPoint = "SCardListReaders", SetLastError = true)]
        internal static extern Int32 SCardListReaders(IntPtr hContext, [MarshalAs(UnmanagedType.LPTStr)] String mszGroups, IntPtr mszReaders, out UInt32 pcchReaders);

        /// <summary>
        /// CharSet.Auto sends the reader name as a wide string on Windows, even though
        /// FindCardReader decodes the list as bytes.
        /// </summary>
        [DllImport("winscard.dll", CharSet = CharSet.Auto, EntryPoint = "SCardConnect", SetLastError = true)]
        internal static extern Int32 SCardConnect(IntPtr hContext, [MarshalAs(UnmanagedType.LPTStr)] String szReader, UInt32 dwShareMode, UInt32 dwPreferredProtocols, IntPtr phCard, IntPtr pdwActiveProtocol);

        [DllImport("winscard.dll", EntryPoint = "SCardGetAttrib", SetLastError = true)]
        internal static extern Int32 SCardGetAttrib(IntPtr hCard, UInt32 dwAttribId, Byte[] pbAttr, out UInt32 pcbAttrLen);

        [DllImport("winscard.dll", EntryPoint = "SCardTransmit", SetLastError = true)]
        internal static extern Int32 SCardTransmit(IntPtr hCard, ref SCard_IO_Request pioSendPci, Byte[] pbSendBuffer, UInt32 cbSendLength,
            IntPtr pioRecvPci, Byte[] pbRecvBuffer, out UInt32 pcbRecvLength);

        [DllImport("winscard.dll", EntryPoint = "SCardBeginTransaction")]
        private static extern Int32 SCardBeginTransaction(IntPtr hCard);

        [DllImport("winscard.dll", EntryPoint = "SCardDisconnect")]
        private static extern Int32 SCardDisconnect(IntPtr hCard, Int32 dwDisposition);

        /// <summary>
        /// Import from a separate vendor library rather than winscard. Loading happens only when
        /// the method is first called.
        /// </summary>
        [DllImport("scardsyn.dll", EntryPoint = "SCardCLICCTransmit")]
        internal static extern Int32 SCardCLICCTransmit(IntPtr hCard, byte[] SendBuff, UInt32 SendBuffLen,
      [Out]
      byte[] RecvBuff, out UInt32 RecvBuffLen);



        //--------------- THE DERIVED KEY ------------
        private const byte MK_B0P0A1 = 0x21;
        private const byte MK_B0P0A2 = 0x23;
        //---
        private const byte MK_B0P1A1 = 0x24;
        private const byte MK_B0P1A2 = 0x25;
        //---
        private const byte MK_B0P2A1 = 0x26;
        private const byte MK_B0P2A2 = 0x27;
        //---
        private const byte MK_B0P3A1 = 0x28;
        private const byte MK_B0P3A2 = 0x29;
        //---
        private const byte MK_B0P4A1 = 0x2A;
        private const byte MK_B0P4A2 = 0x2B;
        //---
        private const byte MK_B0P5A1 = 0x2C;
        private const byte MK_B0P5A2 = 0x2D;
        //---
        private const byte MK_B0P6A1 = 0x2E;
        private const byte MK_B0P6A2 = 0x2F;
        //---
        private const byte MK_B0P7A1 = 0x30;
        private const byte MK_B0P7A2 = 0x31;

        //---
        private const byte MK_B1P0A1 = 0x34;
        private const byte MK_B1P0A2 = 0x23;

        //--------
        private const byte IK_A1 = 0x32;
        private const byte IK_A2 = 0x33;
        //--------

        //0x21 0x23 MASTER KEY BOOK[0], APP AREA[0], A1 // A2
        //0x24 0x25 MASTER KEY BOOK[0], APP AREA[1], A1 // A2
        //0x26 0x27 MASTER KEY BOOK[0], APP AREA[2], A1 // A2
        //0x28 0x29 MASTER KEY BOOK[0], APP AREA[3], A1 // A2
        //0x2A 0x2B MASTER KEY BOOK[0], APP AREA[4], A1 // A2
        //0x2C 0x2D MASTER KEY BOOK[0], APP AREA[5], A1 // A2
        //0x2E 0x2F MASTER KEY BOOK[0], APP AREA[6], A1 // A2
        //0x30 0x31 MASTER KEY BOOK[0], APP AREA[7], A1 // A2
        //---------------------------
        //0x34 0x23 MASTER KEY BOOK[1], APP AREA[0], A1 // A2
        //---------------------------
        //0x32 0x33 INSIDE KEY, A1 // A2
        //---------------------------

        #region P/INVOKE Smartcard

        private bool cardreaderDetected = false;
        public bool CardReaderConnected
        {
            get
            {
                return cardreaderDetected;
            }
        }

        private string cardreaderName = string.Empty;
        public string ReaderName
        {
            get
            {
                return cardreaderName;
            }
        }

        /// <summary>
        /// Holds no key until assigned; it stays null.
        /// </summary>
        private byte[] zenriRixDerivedKey = null;

        private IntPtr hContext;
        /// <summary>
        /// Separate from cardreaderDetected. Only cardreaderDetected is updated by FindCardReader.
        /// </summary>
        public bool readerFound = false;

        private IntPtr hCard;
        private UInt32 dwActiveProtocol;


        /// <summary>
        /// Per-card state. It is filled with defaults by resetSmartCardValues at the start of each
        /// FindCard call.
        /// </summary>
        private struct SMART_CARD
        {
            public string Protocol;
            public string Technology;
            public string Type;
            public string SerialNumber;

            public string Book0Config;
            public bool Book0Configured;
            public bool Book0CanUse;
            public int Book0AppArea;
            public CardKey Book0Key;

            public string Book1Config;
            public bool Book1Configured;
            public bool Book1CanUse;
            public int Book1AppArea;
            public CardKey Book1Key;

            public byte Book0KeyToUse;
            public byte Book1KeyToUse;
        }
        private SMART_CARD scard;
        #endregion

        //wrapper methods for access within this assembly
        public bool CanUse
        {
            get
            {
                // True if either book is marked usable. Both are reset to false by every FindCard
                // call.
                return (scard.Book1CanUse || scard.Book0CanUse);
            }
        }
        public string CardType
        {
            get
            {
                return scard.Type;
            }
        }
        public string CardSerialNumber
        {
            get
            {
                return scard.SerialNumber;
            }
        }

        ~SmartCardReader()
        {
            if (hContext != IntPtr.Zero)
                SCardReleaseContext(hContext);
        }

        /// <summary>
        /// Opens a user-scope PC/SC context, lists the readers and remembers the first one. Returns
        /// true only if at least one reader name was parsed. The context handle is kept in hContext
        /// for later use by FindCard.
        /// </summary>
        public bool FindCardReader()
        {
            // Unmanaged slot that receives the context handle. It is freed at the end on every
            // path, whether or not the calls succeeded.
            IntPtr _hContext = System.Runtime.InteropServices.Marshal.AllocHGlobal(
                System.Runtime.InteropServices.Marshal.SizeOf(hContext));

            // Cleared up front, so a failed call leaves the reader marked as not detected, even if
            // an earlier call found one.
            cardreaderDetected = false;

            if (hContext != IntPtr.Zero)
            {
                SCardReleaseContext(hContext);
                hContext = IntPtr.Zero;
            }
            if (SCardEstablishContext(SCARD_SCOPE_USER, System.IntPtr.Zero, System.IntPtr.Zero, _hContext) == 0)
            {
                // The handle is pointer-sized, as are the field and the imports' handle parameters.
                this.hContext = Marshal.ReadIntPtr(_hContext);

                String[] readerList = null;
                UInt32 readerListLength = 0;

                IntPtr pmszReaders = System.IntPtr.Zero;

                // First call, with a zero buffer, only asks how long the list is; readerListLength
                // comes back as a count of characters.
                if (SCardListReaders(this.hContext, null, pmszReaders, out readerListLength) == 0)
                {
                    // The length is used as a byte count, and each byte is later read as one
                    // character. This matches a single-byte multi-string such as "A\0B\0\0".
                    pmszReaders = System.Runtime.InteropServices.Marshal.AllocHGlobal((Int32)readerListLength);

                    if (SCardListReaders(hContext, null, pmszReaders, out readerListLength) == 0)
                    {
                        // Each byte becomes one char. Every terminator counts one item, including
                        // the final extra terminator of the multi-string.
                        char[] readers = new char[readerListLength];
                        Int32 itemCount = 0;

                        for (int i = 0; i < readerListLength; i++)
                        {
                            readers[i] = (char)Marshal.ReadByte(pmszReaders, i);
                            if (readers[i] == '\0')
                                itemCount++;
                        }

                        // Removes the final list terminator from the count. For "A\0B\0\0" there
                        // are 3 zeros, which gives 2 readers.
                        itemCount--;

                        if (itemCount != 0)
                        {
                            readerList = new String[itemCount];

                            char[] new_reader = new char[readerListLength];
                            int ctr = 0;
                            int y = 0;
                            int j;
                            // Stops one short of the end, so the final terminator does not add an
                            // empty name. Each zero byte closes the name gathered so far and
                            // starts a new buffer.
                            for (j = 0; j < readerListLength - 1; j++)
                            {
                                new_reader[y] = readers[j];
                                if (new_reader[y] == '\0')
                                {
                                    readerList[ctr] = new String(new_reader, 0, y);
                                    ctr++;
                                    y = 0;
                                    new_reader = new char[readerListLength];
                                }
                                else
                                {
                                    y++;
                                }
                            }
                            // Only the first reader is ever used. readerList cannot be empty here
                            // because itemCount is not 0.
                            cardreaderName = readerList.FirstOrDefault();
                            cardreaderDetected = true;
                        }
                    }

                    Marshal.FreeHGlobal(pmszReaders);
                }
            }

            System.Runtime.InteropServices.Marshal.FreeHGlobal(_hContext);

            return cardreaderDetected;
        }


        /// <summary>
        /// Connects in shared mode to the reader found by FindCardReader and asks for the card's
        /// serial number. Returns it as a decimal string. Returns an empty string if there is no
        /// reader, no card, or any call fails.
        /// </summary>
        public string FindCard()
        {
            UInt32 protocol = SCARD_PROTOCOL_T1;
            UInt32 share_mode = SCARD_SHARE_SHARED;
            // Make sure i always reset all the values
            resetSmartCardValues();
            // Without a prior successful FindCardReader, the reader name and context are not set,
            // so nothing is attempted.
            if (cardreaderDetected)
            {

                IntPtr _hCard = System.Runtime.InteropServices.Marshal.AllocHGlobal(
                    Marshal.SizeOf(hCard));

                IntPtr _dwActiveProtocol = System.Runtime.InteropServices.Marshal.AllocHGlobal(
                    Marshal.SizeOf(dwActiveProtocol));


                // Only T=1 is offered as the preferred protocol. A card that needs only T=0 will
                // fail to connect here.
                if (SCardConnect(hContext, cardreaderName, share_mode, protocol,
                   _hCard, _dwActiveProtocol) == 0)
                {


                    byte[] _atr = new byte[100];
                    UInt32 _atrLength = (uint)_atr.Length;

                    hCard = Marshal.ReadIntPtr(_hCard);
                    dwActiveProtocol = (UInt32)Marshal.ReadInt32(_dwActiveProtocol);

                    // The ATR is read only as a check that the card answers. Its bytes are not
                    // used afterwards.
                    if (SCardGetAttrib(hCard, SCARD_ATTR_ATR_STRING, _atr, out _atrLength) == 0)
                    {
                        // Get Data command with a zero expected length, asking the reader for the
                        // card serial (UID). The reply is the serial followed by two status bytes.
                        byte[] transmitData = new byte[] { 0xFF, 0xCA, 0x00, 0x00, 0x00 };
                        byte[] receiveData = new byte[100];
                        UInt32 receiveLength = (UInt32)receiveData.Length;
                        SCard_IO_Request ioReq;
                        ioReq.m_dwProtocol = dwActiveProtocol;
                        // Eight bytes is the size of the two 32-bit fields of the request header.
                        ioReq.m_cbPciLength = 8;
                        // Only a reply ending in the success status 90 00 after a serial of at
                        // least four bytes is read.
                        if (SCardTransmit(hCard, ref ioReq, transmitData, (UInt32)transmitData.Length,
                            IntPtr.Zero, receiveData, out receiveLength) == 0 && receiveLength >= 6
                            && receiveData[receiveLength - 2] == 0x90 && receiveData[receiveLength - 1] == 0x00)
                        {
                            // Drops the two trailing status bytes.
                            byte[] serial = new byte[receiveLength - 2];
                            Array.Copy(receiveData, serial, receiveLength - 2);
                            // The serial is reversed so that BitConverter, on a little-endian
                            // machine, reads the first UID byte as the most significant. For
                            // example, 04 A1 B2 C3 becomes 0x04A1B2C3.
                            Array.Reverse(serial);

                            ulong lreturn;

                            // BitConverter.ToUInt32 reads the four bytes unsigned, so C3 B2 A1 84
                            // gives 3283263876.
                            if (serial.Length <= 4)
                                lreturn = BitConverter.ToUInt32(serial, 0);
                            else
                            {
                                // Longer serials are zero-padded to 8 bytes at the high end, so a
                                // 7-byte UID reads as a 56-bit value. A serial longer than 8 bytes
                                // keeps only its first 8 reversed bytes.
                                byte[] padded = new byte[Math.Max(serial.Length, 8)];
                                Array.Copy(serial, padded, serial.Length);
                                lreturn = BitConverter.ToUInt64(padded, 0);
                            }

                            // The successful return leaves through here, so it disconnects the card
                            // and frees the buffers itself.
                            SCardDisconnect(hCard, SCARD_LEAVE_CARD);
                            Marshal.FreeHGlobal(_hCard);
                            Marshal.FreeHGlobal(_dwActiveProtocol);
                            return lreturn.ToString();
                        }
                    }
                    SCardDisconnect(hCard, SCARD_LEAVE_CARD);
                }

                Marshal.FreeHGlobal(_hCard);
                Marshal.FreeHGlobal(_dwActiveProtocol);

            }
            return String.Empty;
        }

        /// <summary>
        /// Book numbers, starting at 0.
        /// </summary>
        public enum iCLASSBOOKS
        {
            Book0 = 0,
            Book1
        }

        /// <summary>
        /// Which key family a book was found to use. KEY_UNKNOWN is the reset default.
        /// </summary>
        private enum CardKey
        {
            KEY_INSIDE = 0,
            KEY_HID,
            KEY_ZENRIRIX,
            KEY_UNKNOWN
        }
        //--------------------------------

      

        private void resetSmartCardValues()
        {
            scard.Protocol = String.Empty;
            scard.Technology = String.Empty;
            scard.Type = String.Empty;
            scard.SerialNumber = String.Empty;

            scard.Book0Config = String.Empty;
            scard.Book0Configured = false;
            scard.Book0CanUse = false;
            scard.Book0AppArea = 0;
            scard.Book0Key = CardKey.KEY_UNKNOWN;

            scard.Book1Config = String.Empty;
            scard.Book1Configured = false;
            scard.Book1CanUse = false;
            scard.Book1AppArea = 0;
            scard.Book1Key = CardKey.KEY_UNKNOWN;


            scard.Book0KeyToUse = 0x00;
            scard.Book1KeyToUse = 0x00;
        }


    }
}
