// Stand-in for the maker's CronDesigner library's SendWorkControl (where a task sends its work),
// which no registry serves: a method list offering the methods by their description, and the
// path, URL, e-mail address and subject boxes that the methods use.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetworkLayer.Utilitaires;
using RepGestionBase.Utilitaire.TacheCron;

namespace CronDesigner.LocalControls
{
    public class SendWorkControl : UserControl
    {
        private class MethodItem
        {
            public SendWorkMethods Method;

            public override string ToString()
            {
                var field = typeof(SendWorkMethods).GetField(Method.ToString());
                var description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                return description?.Description ?? Method.ToString();
            }
        }

        private readonly ComboBox _Methods = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Name = "Methods" };
        private readonly TextBox _FilePath = new TextBox { Name = "FilePath" };
        private readonly TextBox _URL = new TextBox { Name = "URL" };
        private readonly TextBox _EMail = new TextBox { Name = "EMail" };
        private readonly TextBox _Subject = new TextBox { Name = "Subject" };

        public SendWorkControl()
        {
            int y = 8;
            foreach (var (label, control) in new (string, Control)[] {
                ("Méthode d'envoi", _Methods), ("Chemin", _FilePath), ("URL", _URL), ("Courrier électronique", _EMail), ("Sujet", _Subject) })
            {
                Controls.Add(new Label { Text = label, Location = new Point(8, y), AutoSize = true });
                control.Location = new Point(8, y + 18);
                control.Width = 370;
                Controls.Add(control);
                y += 50;
            }
            ConsiderOnly(SendWorkMethods.File | SendWorkMethods.FTP | SendWorkMethods.Email | SendWorkMethods.IMsg);
        }

        /// <summary>Offers only these methods.</summary>
        public void ConsiderOnly(SendWorkMethods methods)
        {
            var selected = SelectedMethod;
            _Methods.Items.Clear();
            foreach (SendWorkMethods method in Enum.GetValues(typeof(SendWorkMethods)))
                if ((methods & method) == method)
                    _Methods.Items.Add(new MethodItem { Method = method });
            SelectedMethod = selected;
        }

        /// <summary>Shows a saved destination: a file URL as a path, an e-mail address as e-mail, else the URL.</summary>
        public void SetProtocol(VNWURL url, string destinataires, string email, string subject, string filename)
        {
            Destinataires = destinataires;
            Filename = filename;
            EMail = email ?? "";
            Subject = subject ?? "";
            if (url != null && url.Protocol == "file")
            {
                FilePath = url.Path;
                SelectedMethod = SendWorkMethods.File;
            }
            else
            {
                URLAddress = url ?? new VNWURL();
                SelectedMethod = EMail != "" ? SendWorkMethods.Email : SendWorkMethods.FTP;
            }
        }

        public SendWorkMethods SelectedMethod
        {
            get { return (_Methods.SelectedItem as MethodItem)?.Method ?? 0; }
            set { _Methods.SelectedItem = _Methods.Items.Cast<MethodItem>().FirstOrDefault(i => i.Method == value); }
        }

        public string FilePath
        {
            get { return _FilePath.Text; }
            set { _FilePath.Text = value; }
        }

        /// <summary>The URL typed in the control.</summary>
        public VNWURL URLAddress
        {
            get { return VNWURL.FromString(_URL.Text.Trim()); }
            set { _URL.Text = value.Host == "" ? "" : value.ToString(true); }
        }

        public string EMail
        {
            get { return _EMail.Text; }
            set { _EMail.Text = value; }
        }

        public string Subject
        {
            get { return _Subject.Text; }
            set { _Subject.Text = value; }
        }

        public bool AutoName { get; set; }
        public string Destinataires { get; set; } = "";
        public string Filename { get; set; } = "";
        public bool ForceEtatCompression { get; set; }
        public bool SaisieFilename { get; set; }
    }
}
