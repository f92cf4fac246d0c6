/*
 * Contract for a scheduled task whose results go out as a message, with a settable message model
 * and a read-only sanitizer.
 */
using RepGestionBase.Utilitaire.IMessage;

namespace RepGestionBase.Utilitaire.TacheCron
{
    public interface ISendResultCronTask
    {
        UMessageModele MsgOut { get; set; }

        UMessageSanitizer MsgSanitizer { get; }
    }
}
