/*
 * Ways a scheduled task's result can be delivered, with French display labels in Description
 * attributes.
 */
using System;
using System.ComponentModel;

namespace RepGestionBase.Utilitaire.TacheCron
{
    /// <summary>
    /// Each value is a distinct bit, so methods combine, e.g. File | Email is 5 and asks for both.
    /// </summary>
    [Flags]
    public enum SendWorkMethods
    {
        [Description("Chemin sur le serveur")]
        File = 1,
        [Description("Sur un serveur externe via FTP/SFTP/IMAP")]
        FTP = 2,
        [Description("Envoi par courrier électronique")]
        Email = 4,
        [Description("Envoi par messagerie interne")]
        IMsg = 8
    }
}
