namespace RepGestionBase.Utilitaire.IMessage
{
    /// <summary>
    /// Outgoing message model of a task (ISendResultCronTask.MsgOut).
    /// </summary>
    public class UMessageModele
    {
    }

    /// <summary>
    /// Sanitizer of a task's outgoing message (ISendResultCronTask.MsgSanitizer).
    /// </summary>
    public class UMessageSanitizer
    {
    }
}
