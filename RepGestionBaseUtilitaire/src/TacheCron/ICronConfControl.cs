/*
 * Contract for a scheduled task's configuration control, which saves and loads its settings as a
 * string and posts data for a given profile number.
 */
namespace RepGestionBase.Utilitaire.TacheCron
{
    public interface ICronConfControl
    {
        string SaveToString();

        void LoadFromString(string XML);

        void PostData(string NoProfil);
    }

    /// <summary>
    /// Extends the base control so it can also be given the time of the task's last execution.
    /// </summary>
    public interface ICronConfControlPlus : ICronConfControl
    {
        void SetLastExecution(System.DateTime LastExecution);
    }
}
