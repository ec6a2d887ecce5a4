/*
 * Shows a message to the user in a modal frmMessageBox and returns the button they chose, either
 * from a ready MessageType or from one built out of an exception.
 */
using zenriRix.MessageTypes;
using System;
using System.Windows.Forms;
namespace zenriRix.SoldeNia.Helpers {
    public static class MessageHelper {
        /// <summary>
        /// Constructs frmMessageType to SoldeNia's convention
        /// </summary>
        /// <param name="msgType">Type of the message.</param>
        /// <returns>DialogResult.</returns>
        public static DialogResult Show(MessageType msgType) {
            // The using block disposes the form after ShowDialog returns, because a form shown
            // modally is not disposed when it closes.
            using (var alert = new frmMessageBox(msgType)) {
                return alert.ShowDialog();
            }
        }


        /// <summary>
        /// Shows the specified exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>DialogResult.</returns>
        public static DialogResult Show(Exception exception) {
            MessageType msgType = new MessageType();
            msgType.FeedbackType = FeedbackType.ApplicationError;
            msgType.MessageHeading = exception.Message;
            // HResult is stored as a signed decimal string, so failure codes usually appear as
            // negative numbers.
            msgType.ErrorCode = exception.HResult.ToString();
            // If Source or TargetSite is null, string.Format leaves that spot empty.
            msgType.MessageText = string.Format("An unanticipated error occured in {0} in the method {1}. \n\nWe haven't gotten round to documenting" +
                " this one yet, but we'll give you a much clearer error message once we have.\n\n", exception.Source, exception.TargetSite);

            using (var alert = new frmMessageBox(msgType)) {
                return alert.ShowDialog();
            }
        }

    }
}
