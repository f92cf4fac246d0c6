/*
 * Checks that an ExportSchema holding services, shops, profiles, companies and shop groups
 * survives ToXml and LoadFromXML, that the Jetons setter on ExpSchemaRep parses a kind=count list
 * and drops unknown kinds with a logged warning, and that MD5_FileStream hashes data as it is
 * written. The warning test replaces the process-wide ULog.AppLog with a logger writing into a
 * fresh folder and restores it in finally, so other tests keep their logger.
 */
using System.IO;
using System.Linq;
using IOLicence;
using logger;
using RepClient.Utilitaires;
using Xunit;

public class ExportSchemaTests
{
    [Fact]
    public void ExportLoadsBackWhole()
    {
        // Jetons is a comma list of kind=count pairs; after loading it is available both parsed,
        // in NbJetons keyed by TokenKind, and as the same text.
        var rep = new ExpSchemaRep { No_Rep_Replicateur = "7", Port = 3000, Jetons = "Caisse=2,Poste=5" };
        rep.ListesCronTab.Add(new ExpSchemaCronTab { Libelle = "nuit", Heures = "2" });
        var schema = new ExportSchema
        {
            Services = new[] { rep },
            Magasins = new[] { new ExpSchemaMagasin { No_magasin = "12", Nom = "Centre" } },
            Profils = new[] { new ExpSchemaProfil { Utilisateur = "ana", Work = 0 } },
            Societes = new[] { new ExpSchemaSociete { Nom = "S" } },
            GroupesMagasins = new[] { new RepClient.Utilitaires.ExpSchema.ExpSchemaGroupeMagasins() },
            traiterProfils = false
        };
        var loaded = ExportSchema.LoadFromXML(schema.ToXml());
        var loadedRep = loaded.Services.Single();
        Assert.Equal("7", loadedRep.No_Rep_Replicateur);
        // The cron tab added to ListesCronTab is also read back through CronTabs.
        Assert.Equal("nuit", loadedRep.CronTabs.Single().Libelle);
        Assert.Equal("2", loadedRep.ListesCronTab.Single().Heures);
        Assert.Equal(5, loadedRep.NbJetons[TokenKind.Poste]);
        Assert.Equal("Caisse=2,Poste=5", loadedRep.Jetons);
        Assert.Equal("Centre", loaded.Magasins.Single().Nom);
        Assert.Equal(0, loaded.Profils.Single().Work);
        Assert.Equal("S", loaded.Societes.Single().Nom);
        Assert.Single(loaded.GroupesMagasins);
        Assert.False(loaded.traiterProfils);
    }

    [Fact]
    public void UnknownTokenKindIsSkippedWithAWarning()
    {
        var folder = Helpers.NewFolder();
        var before = ULog.AppLog;
        ULog.AppLog = new ULog(new ULogSystem(folder), 1);
        try
        {
            var rep = new ExpSchemaRep { Jetons = "Caisse=2,Robot=3" };
            // The unknown Robot pair is removed from the stored text, so only Caisse=2 remains.
            Assert.Equal("Caisse=2", rep.Jetons);
            // Flushing writes the buffered entry to disk before the single log file in the folder
            // is read.
            ULog.AppLog.LogSystem.Flush();
            var log = File.ReadAllText(Directory.GetFiles(folder, "*.log", SearchOption.AllDirectories).Single());
            Assert.Contains("3 jetons du type «Robot»", log);
            // The entry carries the logger's number, 1, and the Warning level between bars.
            Assert.Contains("|1|Warning|", log);
        }
        finally
        {
            ULog.AppLog = before;
        }
    }

    [Fact]
    public void Md5OfWrittenStream()
    {
        var file = Path.GetTempFileName();
        string written;
        using (var stream = new MD5_FileStream(file))
        {
            var bytes = System.Text.Encoding.ASCII.GetBytes("abc");
            // Writing in two parts, one byte and then two, shows that the hash covers every
            // written byte in order, giving the MD5 of abc in upper-case hex.
            stream.Write(bytes, 0, 1);
            stream.Write(bytes, 1, 2);
            written = stream.GetMD5String();
        }
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", written);
        Assert.Equal(written, MD5_FileStream.GetFileMD5(file));
        // GetFileMD5 still reads the file while another handle has it open for reading.
        using (File.OpenRead(file))
            Assert.Equal(written, MD5_FileStream.GetFileMD5(file));
        // GetStringMD5 turns each byte into two upper-case hex digits: 0 gives 00 and 255 gives
        // FF.
        Assert.Equal("00FF", MD5_FileStream.GetStringMD5(new byte[] { 0, 255 }));
    }
}
