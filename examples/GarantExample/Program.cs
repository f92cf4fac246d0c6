using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Garant;
using RepGestionBase.Utilitaire.TacheCron;
using TemplateObjet.SystemCaches;

// Does the task designer's part: signs in a user with the stores given as no=name, loads the saved
// task into the settings page, shows it, and on OK saves the task back to its file.
static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: GarantExample.exe TASK.xml [no=name ...]");
            return 2;
        }
        Parametre.CurrentUser.SignIn(args.Skip(1).Select(a => a.Split(new[] { '=' }, 2))
            .Select(p => new Magasin { No = int.Parse(p[0]), Nom = p.Length > 1 ? p[1] : "" }));

        var page = new ArgsGarantAGFSFD { Dock = DockStyle.Fill };
        ICronConfControl task = page;
        task.LoadFromString(File.Exists(args[0]) ? File.ReadAllText(args[0]) : "");

        var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
        var cancel = new Button { Text = "Annuler", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
        var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
        buttons.Controls.AddRange(new Control[] { ok, cancel });
        var form = new Form { Text = "Tâche AGFSFD", ClientSize = new System.Drawing.Size(880, 760), AcceptButton = ok, CancelButton = cancel };
        form.Controls.Add(page);
        form.Controls.Add(buttons);
        if (form.ShowDialog() != DialogResult.OK)
            return 1;
        var xml = task.SaveToString();
        File.WriteAllText(args[0], xml);
        Console.WriteLine(xml);
        return 0;
    }
}
