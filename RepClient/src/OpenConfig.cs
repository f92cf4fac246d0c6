/*
 * Plain option holder: MagicNumber starts empty, KnownNUR starts at -1, and the flags and
 * no_caisse keep their zero defaults until a caller sets them.
 */
namespace RepClient
{
    public class OpenConfig
    {
        public OpenConfig()
        {
        }
        // adresse magique si nécessaire pour identification
        public string MagicNumber = "";
        // numéro de dernière facture connu
        public int KnownNUR = -1;
        public bool bInstallMode;
        public bool LogInEmergencyMode;
        public int no_caisse;
        public bool force_register;
        public bool ignore_certificate;
        public bool register_certificate;
        public bool MaintenanceMode;
    }
}
