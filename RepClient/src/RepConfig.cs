/*
 * Holds one replication service's local settings, serialized to XML, with defaults set in the
 * constructor and HostName normalized after each load. Helpers turn its address strings into
 * lists: master addresses plus fallbacks as VNWURL values, and listen addresses as distinct IPs.
 * Changes are announced through two events, which callers raise explicitly with ApplyLocalChanges
 * or ApplyRemoteChanges. RepConfigsCollection groups several such services and normalizes each one
 * after load.
 */
using System;
using System.Collections;
using NetworkLayer.Utilitaires;
using System.Data.SqlClient;
using TemplateObjet;
using logger;
using System.Data.Common;
using System.Xml.Serialization;
using System.IO;
using System.Net;
using NetworkLayer;
using IOLicence;
using System.Collections.Generic;
using EmbeddedHttpServer;
using System.Linq;
using LoadResources;
using RepClient.Utilitaires;

namespace RepClient
{
    [Serializable]
    public sealed class RepConfig : SerializableXml<RepConfig>, IOperationAfterXmlLoad
    {
        public bool IsMasterRep;
        public NetworkLayer.Utilitaires.VNWURL FallBackMasterRep;
        public NetworkLayer.Utilitaires.VNWURL LocalFallBackMasterRep;
        public string MasterAddresses;
        public NetworkLayer.Utilitaires.VNWURL Proxy;
        public string BddSaveUtilities;
        public string TmpPath;
        public string ZonePath;
        public string AutorityPEMFile;
        public string P12Password;
        public string HostName;
        public string ListenAddress;
        public string LicencePath;

        public bool Active;

        public string LogFile;

        /// <summary>
        /// AutoPort wins when it is positive, otherwise ListenPort is used: AutoPort 3100 gives
        /// 3100, and AutoPort 0 gives the default 3000. The cast to ushort is unchecked, so
        /// AutoPort must stay below 65536.
        /// </summary>
        public ushort StdListenPort
        {
            get { return (AutoPort > 0 ? (ushort)AutoPort : ListenPort); }
        }
        public ushort ListenPort;
        public int AutoPort;

        public bool MigrationIPv6;
        public bool OpenRouterPortWithUPNP;

        /// <summary>
        /// Excluded from XML, so after a load it keeps the fresh instance made by the constructor
        /// until a caller sets it.
        /// </summary>
        [NonSerialized, XmlIgnore]
        public RepRemoteConfig RemoteConfiguration;

        public NetworkLayer.Utilitaires.VNWURL SQLServerURL;
        public NetworkLayer.Utilitaires.VNWURL SQLServerROURL;

        public bool SkipMaxTablePreLoading;

        public bool RepApiRepExperimental;

        public bool OnePostgres;

        public event RepConfigChangeEventHandler LocalConfigChange;
        public event RepRemoteConfigChangeEventHandler RemoteConfigChange;

        public RepConfig()
        {
            Active = true;
            FallBackMasterRep = new NetworkLayer.Utilitaires.VNWURL();
            MasterAddresses = "";
            BddSaveUtilities = "." + Path.DirectorySeparatorChar;
            // Zone de Hachage de la base donnée locale (Backup, dumps...)
            ZonePath = Path.DirectorySeparatorChar + "var" +
                        Path.DirectorySeparatorChar + LoadPack.ProductName +
                        Path.DirectorySeparatorChar;
            AutorityPEMFile = Path.DirectorySeparatorChar + "etc" +
                        Path.DirectorySeparatorChar + LoadPack.ProductName +
                        Path.DirectorySeparatorChar + "localhost.crt";
            P12Password = "";
            HostName = Dns.GetHostName().Trim().ToLower();
            // By default the service listens on every IPv4 and IPv6 interface; entries use the
            // separators that GetListenAdresses splits on.
            ListenAddress = "0.0.0.0 ::0";
            LicencePath = Path.DirectorySeparatorChar + "etc" +
                        Path.DirectorySeparatorChar + LoadPack.ProductName +
                        Path.DirectorySeparatorChar;
            LogFile = "";
            ListenPort = 3000;
            SQLServerURL = new NetworkLayer.Utilitaires.VNWURL();
            SQLServerROURL = new NetworkLayer.Utilitaires.VNWURL();
            OnePostgres = true;
            RemoteConfiguration = new RepRemoteConfig();
        }

        /// <summary>
        /// Répond la liste des réplicateurs maîtres dans une liste d'URL
        /// </summary>
        public List<NetworkLayer.Utilitaires.VNWURL> GetMasterAddressesList()
        {
            List<NetworkLayer.Utilitaires.VNWURL> resultat = new List<NetworkLayer.Utilitaires.VNWURL>();
            foreach (string theUrl in MasterAddresses.Split(new char[] { ',', ' ', ';' }))
            {
                if (theUrl != "")
                    resultat.Add(NetworkLayer.Utilitaires.VNWURL.FromString("null://" + theUrl));
            }
            // Fallbacks come after the listed masters, FallBackMasterRep first and
            // LocalFallBackMasterRep last, and duplicates are kept. Each fallback is used only
            // when its host is non-empty.
            if (FallBackMasterRep != null && FallBackMasterRep.Host != "")
            {
                var x = FallBackMasterRep.Clone();
                x.Protocol = "null";
                resultat.Add(x);
            }
            if (LocalFallBackMasterRep != null && LocalFallBackMasterRep.Host != "")
            {
                var x = LocalFallBackMasterRep.Clone();
                x.Protocol = "null";
                resultat.Add(x);
            }
            return resultat;
        }
        public IPAddress[] GetListenAdresses()
        {
            Dictionary<string, IPAddress> ips = new Dictionary<string, IPAddress>();
            foreach (string address in ListenAddress.Split(new char[] { ',', ' ', ';' }))
            {
                var theAddress = address.Trim();
                if (theAddress != "")
                    foreach (var addr in ListenAddressDirective.ResolveAddresses(theAddress))
                        if (!ips.ContainsKey(addr.ToString()))
                            ips.Add(addr.ToString(), addr);
            }
            return ips.Values.ToArray();
        }

        public string TmpExePath
        {
            get
            {
                return TmpPath;
            }
        }



        /// <summary>
        /// Joins non-empty hosts with ", ". Each host gets a leading separator and the first two
        /// characters are removed at the end, so hosts a and b give "a, b", and no hosts give "".
        /// </summary>
        public static string IntoMasterAddressesString(IEnumerable<VNWURL> urls)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            foreach (var url in urls)
            {
                string host = url.ToString(false).Trim();
                if (host != "")
                {
                    result.Append(", ");
                    result.Append(host);
                }
            }
            if (result.Length > 1)
                result.Remove(0, 2);
            return result.ToString();
        }
        /// <summary>
        /// Built from ListenPort, not StdListenPort, so AutoPort never changes it: HostName "Pos1"
        /// with port 3000 gives "pos1:3000".
        /// </summary>
        public string ServiceId
        {
            get { return (HostName + ":" + ListenPort.ToString()).Trim().ToLower(); }
        }


        public override string ToString()
        {
            return ToString(':');
        }

        public string ToString(char SepChar)
        {
            return HostName + SepChar + Convert.ToString(ListenPort);
        }

        public string Name()
        {
            var url = new NetworkLayer.Utilitaires.VNWURL();
            url.Protocol = "null";
            url.Host = HostName;
            url.Port = ListenPort;
            return url.ToString(false);
        }

        /// <summary>
        /// Raises LocalConfigChange only when it has subscribers; otherwise nothing happens.
        /// </summary>
        public void ApplyLocalChanges()
        {
            if (LocalConfigChange != null)
                LocalConfigChange(this);
        }

        /// <summary>
        /// OldConf and the connection are handed to the handlers unchanged.
        /// </summary>
        public void ApplyRemoteChanges(DbConnection SqlConnection, RepRemoteConfig OldConf)
        {
            if (RemoteConfigChange != null)
                RemoteConfigChange(this, OldConf, SqlConnection);
        }
        /// <summary>
        /// Applies the same trim and lower-casing that the constructor gives the DNS host name.
        /// </summary>
        public void Sanitize()
        {
            HostName = HostName.Trim().ToLower();
        }
        /// <summary>
        /// Runs after XML deserialization, so a HostName edited in the file is normalized too.
        /// </summary>
        public void OnXmlLoad()
        {
            Sanitize();
        }
    }

    #region /app/RepClient slash file *.conf
    /// <summary>
    /// Cette class s'occupe de centraliser les configurations de services
    /// </summary>
    [Serializable]
    public class RepConfigsCollection : SerializableXml<RepConfigsCollection>, IOperationAfterXmlLoad
    {
        public List<RepConfig> RepServices = new List<RepConfig>();
        public string UpdateURL = "";

        /// <summary>
        /// List.Remove uses Equals, which RepConfig does not override here, so only the same
        /// instance is removed. Returns false when that instance is absent.
        /// </summary>
        public bool DeleteService(RepConfig ServiceToDelete)
        {
            return RepServices.Remove(ServiceToDelete);
        }
        /// <summary>
        /// Sanitizes every service after load, as RepConfig.OnXmlLoad does for a single service.
        /// </summary>
        public void OnXmlLoad()
        {
            foreach (var thisService in this.RepServices)
                thisService.Sanitize();
        }
    }
    #endregion
}
