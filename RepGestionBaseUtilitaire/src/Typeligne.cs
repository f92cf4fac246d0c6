/*
 * Severity levels for a line, with French display labels in Description attributes.
 */
using System.ComponentModel;

namespace RepGestionBase.Utilitaire
{
    public enum Typeligne
    {
        [Description("Information")]
        Information = 0,
        [Description("Alerte")]
        Warning = 0x01,
        [Description("Erreur")]
        Erreur = 0x02,
        [Description("Erreur critique")]
        Critique = 0x03,
        /// <summary>
        /// Max is 0x3F (63), above Critique (3), the highest named severity, and its label is
        /// empty.
        /// </summary>
        [Description("")]
        Max = 0x3F
    }
}
