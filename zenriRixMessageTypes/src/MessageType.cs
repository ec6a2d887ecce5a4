/*
 * Defines a message record with a feedback category, heading, code, body text and link, and a
 * fixed catalogue of ready-made instances for internet and server connection problems,
 * fingerprint-reader and biometric upload outcomes, and login results. Each catalogue entry is a
 * static readonly field built once by an object initializer, so every reference to a field yields
 * the same shared object. Entries differ mainly in category and whether they carry a code.
 */
namespace zenriRix.MessageTypes
{
    /// <summary>
    /// Plain data holder whose five properties all have public setters, so nothing stops a caller
    /// from editing one of the shared catalogue instances below, which would change the text seen
    /// everywhere that entry is used.
    /// </summary>
    public class MessageType
    {
        /// <summary>
        /// The catalogue below uses SuccessMessage, UserError and ApplicationError but never
        /// Prompt.
        /// </summary>
        public FeedbackType FeedbackType { get; set; }
        public string MessageHeading { get; set; }
        /// <summary>
        /// Empty string for the success entry and for the two fingerprint-scan user errors; every
        /// other catalogue entry carries a code.
        /// </summary>
        public string ErrorCode { get; set; }
        /// <summary>
        /// Paragraphs are separated by \n\n and some lines by a single \n, so a display has to keep
        /// newlines for the layout to survive.
        /// </summary>
        public string MessageText { get; set; }
        /// <summary>
        /// Set to an empty string in the first seven entries and left unset, hence null, in the
        /// last six, so code reading it should handle both.
        /// </summary>
        public string ErrorURL { get; set; }

        /// <summary>
        /// Classed as an application error even though the text asks the user to check their own
        /// connection.
        /// </summary>
        public static readonly MessageType ErrorInternetConnectionUnavailable = new MessageType
        {
            FeedbackType = FeedbackType.ApplicationError,
            MessageHeading = "Your internet connection seems to be down.",
            ErrorCode = "CON-INT-001",
            MessageText = "It seems like you're not connected to the internet at the moment, which is a bit of a problem since the request you made requires internet access.\n\nYou could wait a minute or so, or check your connection and try again.\n\nIf you can't fix it, perhaps your Network Administrator can help.",
            ErrorURL = ""
        };
        /// <summary>
        /// Differs from the entry above in that the service did not respond, though the text still
        /// names the internet connection as the usual cause.
        /// </summary>
        public static readonly MessageType ErrorServerConnectionUnavailable = new MessageType
        {
            FeedbackType = FeedbackType.ApplicationError,
            MessageHeading = "The server didn't respond to your request.",
            ErrorCode = "CON-SVR-001",
            MessageText = "We tried, but the zenriRix web service that makes all this possible didn't respond when we checked in.\n\nThis usually means your internet connection is down.\n\nYou could wait a minute or so, or check your connection and try again.\n\nIf you can't fix it, perhaps your Network Administrator can help.",
            ErrorURL = ""
        };
        /// <summary>
        /// Covers a reader that did not respond when initialized, with steps to plug it in or
        /// replug it.
        /// </summary>
        public static readonly MessageType ErrorBiometricDeviceNotDetected = new MessageType
        {
            FeedbackType = FeedbackType.ApplicationError,
            MessageHeading = "We didn't detect a connected USB fingerprint reader.",
            ErrorCode = "BIO-USB-001",
            MessageText = "Your USB fingerprint reader didn't respond when we tried to initialize it.\n\nThis usually means it's not plugged in.\n\nIf it isn't plugged in, this would be a good time to do so.\nIf it is plugged in, unplug it, wait a second ot two and plug it back in, then try again.",
            ErrorURL = ""
        };
        /// <summary>
        /// The only SuccessMessage entry, so it has neither an error code nor a link.
        /// </summary>
        public static readonly MessageType SuccessBiometricsSaved = new MessageType
        {
            FeedbackType = FeedbackType.SuccessMessage,
            MessageHeading = "That's it, fingerprints saved!",
            ErrorCode = "",
            MessageText = "We've uploaded this person's biometric data.",
            ErrorURL = ""
        };
        /// <summary>
        /// Failure counterpart of the entry above for the same biometric upload.
        /// </summary>
        public static readonly MessageType ErrorSavingBiometrics = new MessageType
        {
            FeedbackType = FeedbackType.ApplicationError,
            MessageHeading = "That didn't work.",
            ErrorCode = "BIO-UPD-001",
            MessageText = "We tried to upload this person's biometric data, but the attempt failed.\nPerhaps your internet connection timed out - please try again.",
            ErrorURL = ""
        };
        /// <summary>
        /// A UserError without a code; its text asks for at least two scans of one finger before
        /// saving again.
        /// </summary>
        public static readonly MessageType ErrorBuildingTemplate = new MessageType
        {
            FeedbackType = FeedbackType.UserError,
            MessageHeading = "We need another fingerprint.",
            ErrorCode = "",
            MessageText = "To build a proper biometric template of your finger, we need at least two scans of the same finger.\n\nPlease place the same finger on the sensor at least one more time before trying to save again.",
            ErrorURL = ""
        };
        /// <summary>
        /// Companion to the entry above for scans that do not match each other; the text tells the
        /// user that clicking a fingerprint removes that scan.
        /// </summary>
        public static readonly MessageType ErrorPrintsDontMatch = new MessageType
        {
            FeedbackType = FeedbackType.UserError,
            MessageHeading = "Those fingerprints don't seem to match.",
            ErrorCode = "",
            MessageText = "To build a proper biometric template of your finger we need two scans of the same finger.\n\nPlease place the same finger on the sensor again.\n\nIf you want to clear the existing scans and start again, just click on the fingerprint you'd like to remove.",
            ErrorURL = ""
        };
        /// <summary>
        /// First of the login entries, whose codes share one prefix and run 001 to 006 in field
        /// order; this one covers a successful login followed by a server check that got no reply.
        /// </summary>
        public static readonly MessageType ErrorCheckingServer = new MessageType
        {
            FeedbackType = FeedbackType.ApplicationError,
            MessageHeading = "Server connection check failed.",
            ErrorCode = "LGN-SVR-001",
            MessageText = "Your login attempt was successful but we ran a quick connection check to your server and we didn't receive a response.\n\nThis is usually caused by internet connectivity issues.\nPlease check your internet connection and try again."
        };
        /// <summary>
        /// Also follows a successful login, but here no valid server address came back.
        /// </summary>
        public static readonly MessageType ErrorNoServerURL = new MessageType
        {
            FeedbackType = FeedbackType.ApplicationError,
            MessageHeading = "Server address not found.",
            ErrorCode = "LGN-SVR-002",
            MessageText = "Your login attempt was successful but we didn't receive a valid server address for your application.\n\nThis usually means that your server is still being provisioned.\nTry again in 24 to 48 hours or contact your supplier."
        };
        /// <summary>
        /// The only UserError that carries a code; it reports a rejected username or password.
        /// </summary>
        public static readonly MessageType  UserErrorInvalidLogin = new MessageType
        {
            FeedbackType = FeedbackType.UserError,
            MessageHeading = "Invalid login details.",
            ErrorCode = "LGN-SVR-003",
            MessageText = "It seems like the username or password you've provided isn't valid - we couldn't log you in to IQSuite.\n\nPlease check your login details and try again."
        };
        /// <summary>
        /// The text asks the user to quote the code in this message, so the ErrorCode here has to
        /// stay in step with what is shown.
        /// </summary>
        public static readonly MessageType  ErrorServerInternalError = new MessageType
        {
            FeedbackType = FeedbackType.ApplicationError,
            MessageHeading = "An internal server error occurred.",
            ErrorCode = "LGN-SVR-004",
            MessageText = "It seems like an internal error occurred on the IQSuite login server.\n\nPlease contact zenriRix and provide the error code in this message, your company name and the username you tried to log in with."
        };

        /// <summary>
        /// Login server unreachable, with maintenance or very high load given as likely reasons.
        /// </summary>
        public static readonly MessageType ErrorServerUnavailable = new MessageType
        {
            FeedbackType = FeedbackType.ApplicationError,
            MessageHeading = "The login server is unavailable.",
            ErrorCode = "LGN-SVR-005",
            MessageText = "It seems like the IQSuite login server is unavailable. \n\nWe might be performing routine maintenance or experiencing very high load.\nPlease try again or contact zenriRix for more information."
        };
        /// <summary>
        /// Classed as an application error; the text blames the connection and asks the user to
        /// close the app and try again.
        /// </summary>
        public static readonly MessageType ErrorNoUsersWithBiometricLogin = new MessageType
        {
            FeedbackType = FeedbackType.ApplicationError,
            MessageHeading = "We couldn't retrieve a list of active users.",
            ErrorCode = "LGN-SVR-006",
            MessageText = "We couldn't retrieve a list of people who are allowed to log in with fingerprints.\n\nThis is usually caused by an internet connection issue.\nPlease close the app and try again."
        };
    }
}
