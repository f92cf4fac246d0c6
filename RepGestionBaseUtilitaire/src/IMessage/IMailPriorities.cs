/*
 * Mail priority levels with French display labels in Description attributes; High has the smallest
 * value (10) and Low the largest (90).
 */
using System.ComponentModel;

namespace RepGestionBase.Utilitaire.IMessage
{
    public enum IMailPriorities
    {
        [Description("Haute")]
        High = 10,
        [Description("Moyenne")]
        Medium = 50,
        [Description("Basse")]
        Low = 90
    }
}
