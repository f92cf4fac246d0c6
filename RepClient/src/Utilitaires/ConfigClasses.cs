/*
 * Defines the plain record classes of an export/import schema, which is serialized to XML through
 * ExportSchema. ExpSchemaRep exposes its token counts and cron list through a string property and
 * an array property, because the dictionary and the list themselves are excluded from XML.
 * MD5_FileStream hashes data as it writes it to a new file, and its static helpers hash an
 * existing file and format a hash as hex. PostgreSqlDownloader picks a setup URL by OS bitness and
 * downloads that file.
 */
using IOLicence;
using logger;
using NetworkLayer;
using NetworkLayer.Utilitaires;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using TemplateObjet;
using LoadResources;
using Newtonsoft.Json;

namespace RepClient.Utilitaires
{
    /// EXPORT
    public class ExportSchema : SerializableXml<ExportSchema>
    {
        public ExportSchema()
        {

        }

        public ExpSchemaRep[] Services;
        public bool traiterMagasins = true;
        public bool traiterServices = true;
        public bool traiterProfils = true;
        public bool DelProfils = true;
        public bool DelServices = true;
        public ExpSchemaSociete[] Societes;
        public ExpSchemaMagasin[] Magasins;
        public ExpSchemaProfil[] Profils;
        public ExpSchemaParamBase[] ParamsBase;
        public ExpSchema.ExpSchemaParamMagasin[] ParamsMagasin;
        public ExpSchema.ExpSchemaParamMagasinProfil[] ParamsMagasinProfil;
        public ExpSchema.ExpSchemaParamProfil[] ParamsProfil;
        public ExpSchema.ExpSchemaSequencePhoto[] SequencesPhoto;
        public ExpSchema.ExpSchemaMonnaie[] Monnaies;
        public ExpSchema.ExpSchemaGroupeMagasins[] GroupesMagasins;
        public ExpSchema.ExpSchemaGroupeProfils[] GroupeProfil;
        public ExpSchema.ExpSchemaGroupeProfilsComposition[] GroupeProfilsCompositions;
    }

    public class ExpSchemaParamBase
    {
        public ExpSchemaParamBase()
        {

        }

        public int Flag;
        public string No_ParamsBase = "";
        public string Params_key = "";
        public string Params_value = "";
    }

    public class ExpSchemaProfil
    {
        public ExpSchemaProfil()
        {
        }
        public int Flag;
        public string No_profil = "";
        public string No_sequencephoto = "";
        public string No_magasin = "";
        public string Utilisateur = "";
        public string Password = "";
        public string Type_prog = "";
        public string Sqlpoint = "";
        public string Rights = "";
        public int Outsideallowed;
        public string Startprog = "";
        public string Icon = "";
        public string Datafilters = "";
        public string Tel = "";
        public string Poste = "";
        public string Mail = "";
        public int Work = 1;
        /// <summary>
        /// These default to the time the object is built; deserialization overwrites them when the
        /// element is present.
        /// </summary>
        public DateTime Workhourstart = DateTime.Now;
        public DateTime Workhourend = DateTime.Now;
        public string Workstrdays = "";
        public string Workstrmonths = "";

    }

    public class ExpSchemaCronTab
    {
        public ExpSchemaCronTab()
        {

        }

        public string Libelle = "";
        public string User = "";
        public string Minutes = "";
        public string Heures = "";
        public string Jom = "";
        public string Mois = "";
        public string Annee = "";
        public string Jos = "";
        public string Operation = "";
        public string Args = "";
        public string Options = "";
        public DateTime Lastexecution = DateTime.Now;
        public DateTime Nextexecution = DateTime.Now;
    }

    public class ExpSchemaMagasin
    {
        public ExpSchemaMagasin()
        {

        }

        public int Flag;
        public string No_magasin = "";
        public string Code_Magasin = "";
        public string No_societe = "";
        public string No_pays = "";
        public string No_monnaies = "";
        public string No_double_monnaie = "";
        public string Nom = "";
        public string Adresse1 = "";
        public string Adresse2 = "";
        public string Adresse3 = "";
        public string Code_postal = "";
        public string Ville = "";
        public string Tel1 = "";
        public string Tel2 = "";
        public string Tel3 = "";
        public string Fax = "";
        public string Mail = "";
        public string Web = "";
        public string Code_depot = "";
        public string JourOuverture = "";
    }
    public class ExpSchemaRep
    {
        public ExpSchemaRep()
        {

        }

        /// <summary>
        /// Serialized form of NbJetons: "kind=count" pairs joined by commas in dictionary order, so
        /// a kind K with 3 tokens and L with 1 give "K=3,L=1".
        /// </summary>
        public string Jetons // Pour l'import/export
        {
            get
            {
                System.Text.StringBuilder resultat = new System.Text.StringBuilder();
                foreach (var item in NbJetons)
                {
                    if (resultat.Length > 0)
                        resultat.Append(',');
                    resultat.Append(item.Key.ToString());
                    resultat.Append('=');
                    resultat.Append(item.Value.ToString());

                }
                return resultat.ToString();
            }
            set
            {
                // Only name=digits pieces are read, and anything else in the string is ignored.
                // Enum.Parse also accepts a numeric name. Pairs are added to the existing
                // dictionary, which is not cleared first.
                Regex reg = new Regex(@"([a-zA-Z0-9]+)\=([0-9]+)");
                foreach (Match ma in reg.Matches(value))
                    if (ma.Groups.Count >= 3)
                        try
                        {
                            NbJetons.Add((TokenKind)Enum.Parse(typeof(TokenKind), ma.Groups[1].Value), Convert.ToInt32(ma.Groups[2].Value));
                        }
                        catch (Exception Exp)
                        {
                            // An unknown kind, a count too large for int, or a kind already
                            // present all throw here. The pair is logged and skipped, so the
                            // remaining pairs still load.
                            ULog.AppLog.Warning(Exp, "Impossible d'importer {0} jetons du type «{1}» : type de jeton inconnu !", ma.Groups[2].Value, ma.Groups[1].Value);
                        }
            }
        }

        public string No_Rep_Replicateur = "";
        public string No_Magasin = "";
        public string No_Replicateur_Maitre = "";
        public string URL = "";
        public string ParentServiceURL = "";
        public int Port;
        public int CodeMagasin;
        public string PEMCertificate = "";
        public int ParentServicePort; // Pour l'import export
        public string RepConf = "";
        public string ExtraConf = "";
        public string No_Groupe_Magasins = "";
        public string CompleteName = "";
        public int Action;

        /// <summary>
        /// Kept out of XML; CronTabs carries these entries instead.
        /// </summary>
        [XmlIgnore]
        public List<ExpSchemaCronTab> ListesCronTab = new List<ExpSchemaCronTab>();
        /// <summary>
        /// Kept out of XML; Jetons carries these counts as a string.
        /// </summary>
        [XmlIgnore]
        public Dictionary<TokenKind, int> NbJetons = new Dictionary<TokenKind, int>();
        /// <summary>
        /// The getter returns a new array, so changing that array leaves the list untouched; the
        /// setter replaces the whole list.
        /// </summary>
        public ExpSchemaCronTab[] CronTabs
        {
            get
            {
                return ListesCronTab.ToArray();
            }
            set
            {
                ListesCronTab = new List<ExpSchemaCronTab>();
                ListesCronTab.AddRange(value);
            }
        }
    }

    public class ExpSchemaSociete
    {
        public ExpSchemaSociete()
        {

        }

        public string No_societe = "";
        public string No_pays = "";
        public string No_sequencephoto = "";
        public string Nom = "";
        public string Adresse1 = "";
        public string Adresse2 = "";
        public string Adresse3 = "";
        public string Code_postal = "";
        public string Ville = "";
        public string Tel = "";
        public string Fax = "";
        public DateTime Date_exercice = DateTime.Now;
        public string Siret = "";
        public string Ordrecheque = "";
        public string Mail = "";
        public string Web = "";
    }

    /// <summary>
    /// Opens the path with FileMode.Create, so an existing file is truncated.
    /// </summary>
    public class MD5_FileStream : FileStream
    {
        private System.Security.Cryptography.MD5 _MD5;
        public MD5_FileStream(string Path) : base(Path, FileMode.Create)
        {
            _MD5 = System.Security.Cryptography.MD5.Create();
        }
        /// <summary>
        /// Each block is hashed before it reaches the file, in write order; data written through
        /// other Write paths is not hashed.
        /// </summary>
        public override void Write(byte[] array, int offset, int count)
        {
            _MD5.TransformBlock(array, offset, count, null, 0);
            base.Write(array, offset, count);
        }
        /// <summary>
        /// Finalizes the hash, so call it once, after the last write. Returns 32 uppercase hex
        /// digits.
        /// </summary>
        public string GetMD5String()
        {
            _MD5.TransformFinalBlock(new byte[0], 0, 0);
            String res = "";

            for (int i = 0; i < _MD5.Hash.Length; i++)
            {
                res += _MD5.Hash[i].ToString("X2");
            }
            return res;
        }
        /// <summary>
        /// Reads the file in 32 KiB chunks so a large file is never loaded whole; the result has
        /// the same format as GetMD5String.
        /// </summary>
        public static string GetFileMD5(string FilePath)
        {
            using (FileStream Stream = System.IO.File.OpenRead(FilePath))
            {
                byte[] buffer = new byte[1024 * 32];
                var md5 = System.Security.Cryptography.MD5.Create();
                int read;
                while ((read = Stream.Read(buffer, 0, buffer.Length)) > 0)
                    md5.TransformBlock(buffer, 0, read, null, 0);
                md5.TransformFinalBlock(new byte[0], 0, 0);
                return GetStringMD5(md5.Hash);
            }
        }
        /// <summary>
        /// Two uppercase hex digits per byte: bytes 0x0A and 0xFF give "0AFF".
        /// </summary>
        public static string GetStringMD5(byte[] byte_md5)
        {
            string res = "";
            for (int i = 0; i < byte_md5.Length; i++)
            {
                res += byte_md5[i].ToString("X2");
            }
            return res;
        }
    }

    // Classe de gestion des téléchargements de PostgreSql
    public static class PostgreSqlDownloader
    {
        // répond l'adresse de téléchargement en fonction de l'architecture
        public static string GetDownloadUrl()
        {
            string url = "";
            // The two URLs differ only in their get64bits query value.
            if (OsVersionHelper.Is64BitOperatingSystem())
                url = "https://setupfiles.example/sgbdm.php?get64bits=1";
            else
                url = "https://setupfiles.example/sgbdm.php?get64bits=0";
            return url;
        }

        // Telecharge le dernier fichier d'installation de PostgreSql dans OutPath, répond le fichier téléchargé
        public static string DownloadLastPostgreSqlSetup(ProgressTraitment downloadTraitment, string OutPath)
        {
            // Uses a fresh client with no base address or session, and returns the Path of the
            // downloaded file.
            return new NetworkLayer.Utilitaires.HttpClient().Download(downloadTraitment, GetDownloadUrl(), OutPath).Path;
        }
    }
}
