/*
 * Drives the ArgsGarantAGFSFD settings control through its ICronConfControlPlus side: a saved
 * CronArgsAGFSFD is loaded as XML, the shop grid, send method and fields are read and edited as a
 * user would, and SaveToString output is parsed back to check what was kept. Show signs the
 * current user in with three shops before creating the control, because the grid rows come from
 * that user's shops rather than from the saved task. The control is added to a form and the form
 * shown before use, so the tests work on live child controls.
 */
using System.Linq;
using System.Windows.Forms;
using Garant;
using NetworkLayer.Utilitaires;
using piu_Garant;
using RepGestionBase.Utilitaire.TacheCron;
using TemplateObjet.SystemCaches;
using Xunit;

public class ArgsGarantAGFSFDTests
{
    private static T Find<T>(Control parent, string name) where T : Control
    {
        // Searches all nested children by name and throws unless exactly one matches, so a renamed
        // or duplicated control fails the test here.
        return (T)parent.Controls.Find(name, true).Single();
    }

    private static ArgsGarantAGFSFD Show(Form form)
    {
        // Shops are given out of order (30, 12, 7) so the tests can show that the grid sorts them
        // by number.
        Parametre.CurrentUser.SignIn(new[] { new Magasin { No = 30, Nom = "Sud" }, new Magasin { No = 12, Nom = "Centre" }, new Magasin { No = 7, Nom = "Nord" } });
        var control = new ArgsGarantAGFSFD();
        form.Controls.Add(control);
        form.Show();
        return control;
    }

    [Fact]
    public void SavedTaskLoadsEditsAndSaves()
    {
        var saved = new CronArgsAGFSFD
        {
            URL = VNWURL.FromString("ftp://ftp.example:21/in"),
            Couleur = 2, Matiere = 3, TailleBis = 4, IsTest = true, User = "api", MotDePasse = "secret"
        };
        saved.Magasins.Add(new MagasinAGFSFD { no_magasin = 12, codemagasin = "C12" });
        // Shop 99 is not among the signed-in user's shops, so its saved code is neither shown in
        // the grid nor written back on save.
        saved.Magasins.Add(new MagasinAGFSFD { no_magasin = 99, codemagasin = "GONE" });
        using (var form = new Form())
        {
            var control = Show(form);
            ICronConfControlPlus task = control;
            task.LoadFromString(saved.ToXml());
            task.SetLastExecution(System.DateTime.Now);

            var grid = Find<BMagasin>(control, "bMagasin1");
            // Rows are the user's shops sorted by number and shown as number - name; the code
            // column is filled only where the saved task had that shop, here 12.
            Assert.Equal(new[] { "7 - Nord", "12 - Centre", "30 - Sud" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].FormattedValue));
            Assert.Equal(new[] { "", "C12", "" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value));
            var send = Find<CronDesigner.LocalControls.SendWorkControl>(control, "sendWorkControl1");
            Assert.Equal(SendWorkMethods.FTP, send.SelectedMethod);
            Assert.Equal("ftp://ftp.example:21/in", Find<TextBox>(send, "URL").Text);
            Assert.Equal(new[] { "Chemin sur le serveur", "Sur un serveur externe via FTP/SFTP/IMAP", "Envoi par courrier électronique" },
                Find<ComboBox>(send, "Methods").Items.Cast<object>().Select(i => i.ToString()));
            Assert.Equal(3, Find<NumericUpDown>(control, "vMatiere").Value);
            Assert.True(Find<CheckBox>(control, "vUrltest").Checked);
            Assert.Equal("api", Find<TextBox>(control, "vTextBox1").Text);

            send.SelectedMethod = SendWorkMethods.File;
            send.FilePath = "/exports/agfsfd";
            Find<NumericUpDown>(control, "vCouleur").Value = 5;
            Find<CheckBox>(control, "vUrltest").Checked = false;
            Find<TextBox>(control, "vTextBox1").Text = "api2";
            grid.CurrentCell = grid.Rows[0].Cells[1];
            grid.BeginEdit(true);
            // The typed code comes back upper-cased on save, n7 becoming N7.
            grid.EditingControl.Text = "n7";
            grid.EndEdit();

            // Switching to File replaces only protocol and path, so the host from the earlier FTP
            // URL survives; untouched fields such as Matiere and TailleBis keep their loaded
            // values.
            var result = CronArgsAGFSFD.LoadFromXML(task.SaveToString());
            Assert.Equal("file", result.URL.Protocol);
            Assert.Equal("/exports/agfsfd", result.URL.Path);
            Assert.Equal("ftp.example", result.URL.Host);
            Assert.Equal(new[] { 5, 3, 4 }, new[] { result.Couleur, result.Matiere, result.TailleBis });
            // Shop 30, which has no code, is still saved with an empty code, while shop 99 is
            // gone.
            Assert.Equal(new[] { "7:N7", "12:C12", "30:" }, result.Magasins.Select(m => m.no_magasin + ":" + m.codemagasin));
            Assert.Equal("api2", result.User);
            Assert.False(result.IsTest);
            // The password was not edited, so the loaded value comes back unchanged.
            Assert.Equal("secret", result.MotDePasse);

            // Surrounding spaces are trimmed from the new password on save.
            Find<TextBox>(control, "vPw").Text = "  new ";
            send.SelectedMethod = SendWorkMethods.Email;
            send.EMail = "a@example.org";
            send.Subject = "Export";
            // With the email method, the text in the URL box is still saved as typed, alongside
            // the address and subject.
            Find<TextBox>(send, "URL").Text = "sftp://h:22/x";
            result = CronArgsAGFSFD.LoadFromXML(task.SaveToString());
            Assert.Equal("new", result.MotDePasse);
            Assert.Equal("a@example.org", result.EmailAddress);
            Assert.Equal("Export", result.EmailSubject);
            Assert.Equal("sftp://h:22/x", result.URL.ToString());
        }
    }

    [Fact]
    public void EmptyOrUnreadableXmlLoadsDefaults()
    {
        using (var form = new Form())
        {
            var control = Show(form);
            // Both an empty string and cut-off XML fall back to default settings instead of
            // failing: every signed-in shop in number order, zero colour and an empty host.
            foreach (var xml in new[] { "", "<CronArgsAGFSFD><Couleur>x" })
            {
                control.LoadFromString(xml);
                var result = CronArgsAGFSFD.LoadFromXML(control.SaveToString());
                Assert.Equal(new[] { 7, 12, 30 }, result.Magasins.Select(m => m.no_magasin));
                Assert.Equal(0, result.Couleur);
                Assert.Equal("", result.URL.Host);
            }
        }
    }
}
