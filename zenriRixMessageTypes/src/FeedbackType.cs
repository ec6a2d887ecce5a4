/*
 * Classifies each message as success, user error, application error or prompt.
 */
namespace zenriRix.MessageTypes
{
    public enum FeedbackType
    {
        SuccessMessage, UserError, ApplicationError, Prompt
    }
}
