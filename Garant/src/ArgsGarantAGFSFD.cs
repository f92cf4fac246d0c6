/*
 * Edits the settings of a scheduled task in a user control. LoadFromString reads XML into a
 * CronArgsAGFSFD object and fills the send-method control, the store grid and the level, user and
 * test fields. SaveToString writes the edited values back into that same object and returns its
 * XML. The object in _OptionGarant is state shared by the two calls, so LoadFromString must run
 * before SaveToString. Each load also matches the saved store list against the current user's
 * store cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AvForm;
using AvForm.VirtualForms;
using Parametre;
using piu_Garant;
using Browse;
using TemplateObjet;
using TemplateObjet.SystemCaches;
using VegaControl;
using CronDesigner.LocalControls;
using RepGestionBase.Utilitaire.TacheCron;

namespace Garant
{
	public class ArgsGarantAGFSFD : VegaControl.VUserControl, ICronConfControlPlus, ICronConfControl
	{
		private VCtrlHotSpot _VCtrlHotSpot1;
		private VCtrlHotSpot _VCtrlHotSpot2;
		/// <summary>
		/// Set only by LoadFromString and then changed in place by SaveToString. It stays null
		/// until the first load, and SaveToString dereferences it without a check.
		/// </summary>
		private CronArgsAGFSFD _OptionGarant;
		private IContainer components;
		private VPanel vPanel1;
		private VTooltip vTooltip1;
		private BrowseColumnHeader browseColumnHeader1;
		private BrowseColumnHeader browseColumnHeader2;
		private SendWorkControl sendWorkControl1;
		private BrowseColumnHeader browseColumnHeader3;
		private BrowseColumnHeader browseColumnHeader4;
		private VLabel vLabel2;
		private VNumericUpDown vMatiere;
		private VLabel vLabel4;
		private VNumericUpDown vCouleur;
		private VLabel vLabel3;
		private VNumericUpDown vTailleBis;
		private VLabel vLabel5;
		private VLabel vLabel6;
		private VTextBox vPw;
		private VLabel vLabel7;
		private VTextBox vTextBox1;
		private BMagasin bMagasin1;
		private BColumnHeader bMagasin;
		private BColumnHeader bCodeMagasin;
		private VCheckBox vUrltest;
		/// <summary>
		/// Holds DateTime.MinValue until SetLastExecution stores a value.
		/// </summary>
		private DateTime lastexecution = DateTime.MinValue;

		public ArgsGarantAGFSFD()
		{
			InitializeComponent();
			// These three methods are the only ones SaveToString handles. Any other choice would
			// leave URL and e-mail fields as loaded.
			sendWorkControl1.ConsiderOnly(SendWorkMethods.FTP | SendWorkMethods.File | SendWorkMethods.Email);
		}

		/// <summary>
		/// Cette méthode permet de charger la vue à partir de la chaîne XML
		/// </summary>
		public void LoadFromString(string XML)
		{
			_OptionGarant = SerializableXml<CronArgsAGFSFD>.LoadFromXML(XML);
			// An empty or unreadable XML gives null here. Falling back to defaults lets every
			// later line use _OptionGarant.
			if (_OptionGarant == null)
			{
				_OptionGarant = new CronArgsAGFSFD();
			}
			// The URL and e-mail values go to the send control before the controls below are
			// filled. SaveToString later reads them back from that control.
			sendWorkControl1.SetProtocol(_OptionGarant.URL, "", _OptionGarant.EmailAddress, _OptionGarant.EmailSubject, "");

			//On joute les nouveaux mags
			_OptionGarant.Magasins.RemoveAll(m => Parametre.CurrentUser.Params.SystemCache.Magasins.GetByNo(m.no_magasin, false)==null);

			// Stores missing from the saved list are added with an empty partner code. With the
			// removal above, the list then holds each current store exactly once.
			foreach (Magasin magasinparam in Parametre.CurrentUser.Params.SystemCache.Magasins)
			{
				bool Trouver=false;
				// Stores are matched on no_magasin against the cache's No. For example, saved
				// stores 1 and 3 with cached stores 1, 2 and 3 add only store 2, with an empty
				// code.
				foreach (var magasin in _OptionGarant.Magasins)
				{
					if (magasin.no_magasin == magasinparam.No)
					{
						Trouver = true;
						break;
					}
				}
				if (!Trouver)
				{
					_OptionGarant.Magasins.Add(new MagasinAGFSFD { codemagasin = "", no_magasin = magasinparam.No });
				}
			}


			// The list is assigned before the grid is generated from it, and it is sorted after
			// the column format is forced.
			bMagasin1.Liste = _OptionGarant.Magasins;
			bMagasin1.GeneListeNonThread();
			vCouleur.Value = _OptionGarant.Couleur;
			vMatiere.Value = _OptionGarant.Matiere;
			vTailleBis.Value = _OptionGarant.TailleBis;
			vUrltest.Checked = _OptionGarant.IsTest;
			vTextBox1.Text = _OptionGarant.User;
			AutoFormat.ForceFormat(bMagasin, FormatHeaderType.Magasin, new string[] { "" });
			bMagasin1.OrderList();
		}

		public void PostData(string NoProfil)
		{
		}

		/// <summary>
		/// Cette méthode permet de sauver la vue en XML
		/// </summary>
		public string SaveToString()
		{
			// Any open hot-spot windows are closed and released before the values are read.
			if (_VCtrlHotSpot1 != null)
			{
				_VCtrlHotSpot1.Close();
			}
			_VCtrlHotSpot1 = null;
			if (_VCtrlHotSpot2 != null)
			{
				_VCtrlHotSpot2.Close();
			}
			_VCtrlHotSpot2 = null;
			// Only the fields of the selected method are written. URL and e-mail values of the
			// other methods keep what was loaded.
			switch (sendWorkControl1.SelectedMethod)
			{
				case SendWorkMethods.File:
					// The loaded URL object is changed in place rather than replaced, so its other
					// fields keep their saved values.
					_OptionGarant.URL.Protocol = "file";
					_OptionGarant.URL.Path = sendWorkControl1.FilePath;
					break;
				case SendWorkMethods.FTP:
					_OptionGarant.URL = sendWorkControl1.URLAddress;
					break;
				case SendWorkMethods.Email:
					_OptionGarant.URL = sendWorkControl1.URLAddress;
					_OptionGarant.EmailAddress = sendWorkControl1.EMail;
					_OptionGarant.EmailSubject = sendWorkControl1.Subject;
					break;
			}
			// The numeric boxes are read through ValueInt, matching the integer levels loaded into
			// them.
			_OptionGarant.Couleur = vCouleur.ValueInt;
			_OptionGarant.Matiere = vMatiere.ValueInt;
			_OptionGarant.TailleBis = vTailleBis.ValueInt;
			// The grid edits this same list, so the partner codes typed per store are saved with
			// it.
			_OptionGarant.Magasins = bMagasin1.Liste;
			_OptionGarant.User = vTextBox1.Text;
			_OptionGarant.IsTest = vUrltest.Checked;

			// The password box is never filled on load, so an empty box keeps the stored password.
			// Only a non-empty entry replaces it, trimmed.
			if (vPw.Text!="")
			{
				_OptionGarant.MotDePasse = vPw.Text.Trim();

			}

			return _OptionGarant.ToXml();
		}

		public void SetLastExecution(DateTime LastExecution)
		{
			lastexecution = LastExecution;
		}

		/// <summary>
		/// The designer components are disposed only on an explicit dispose, and the base control
		/// is disposed in every case.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the labels and the level and login boxes on the left. The send control sits at
		/// x 325 with FTP preselected, and the editable store-code grid sits below.
		/// </summary>
		private void InitializeComponent()
		{
			this.browseColumnHeader2 = new BrowseColumnHeader();
			this.browseColumnHeader1 = new BrowseColumnHeader();
			this.vPanel1 = new VPanel();
			this.vUrltest = new VCheckBox();
			this.vLabel7 = new VLabel();
			this.vTextBox1 = new VTextBox();
			this.vLabel6 = new VLabel();
			this.vPw = new VTextBox();
			this.vTailleBis = new VNumericUpDown();
			this.vLabel5 = new VLabel();
			this.vMatiere = new VNumericUpDown();
			this.vLabel4 = new VLabel();
			this.vCouleur = new VNumericUpDown();
			this.vLabel3 = new VLabel();
			this.vLabel2 = new VLabel();
			this.bMagasin1 = new BMagasin();
			this.bMagasin = new BColumnHeader();
			this.bCodeMagasin = new BColumnHeader();
			this.sendWorkControl1 = new SendWorkControl();
			this.browseColumnHeader3 = new BrowseColumnHeader();
			this.browseColumnHeader4 = new BrowseColumnHeader();
			this.vTooltip1 = new VTooltip();
			this.vPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// browseColumnHeader2
			// 
			this.browseColumnHeader2.AutoGt = true;
			this.browseColumnHeader2.ColFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeader2.ColForeColor = Color.Black;
			this.browseColumnHeader2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeader2.ForeColor = SystemColors.ControlText;
			this.browseColumnHeader2.IconPackImg = null;
			this.browseColumnHeader2.ImageIndex = 0;
			this.browseColumnHeader2.MargeColumn = new Rectangle(0, 0, 0, 0);
			this.browseColumnHeader2.SFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeader2.Width = 90;
			// 
			// browseColumnHeader1
			// 
			this.browseColumnHeader1.AutoGt = true;
			this.browseColumnHeader1.AutoTrie = false;
			this.browseColumnHeader1.ChampSQL = "''";
			this.browseColumnHeader1.ColFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeader1.ColForeColor = Color.Black;
			this.browseColumnHeader1.ColonneEdit = true;
			this.browseColumnHeader1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeader1.ForeColor = SystemColors.ControlText;
			this.browseColumnHeader1.FormatChamp = ColumnCasing.Upper;
			this.browseColumnHeader1.IconPackImg = null;
			this.browseColumnHeader1.MargeColumn = new Rectangle(0, 0, 0, 0);
			this.browseColumnHeader1.SFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeader1.Width = 120;
			// 
			// vPanel1
			// 
			this.vPanel1.BackColor = SystemColors.Control;
			this.vPanel1.Controls.Add(this.vUrltest);
			this.vPanel1.Controls.Add(this.vLabel7);
			this.vPanel1.Controls.Add(this.vTextBox1);
			this.vPanel1.Controls.Add(this.vLabel6);
			this.vPanel1.Controls.Add(this.vPw);
			this.vPanel1.Controls.Add(this.vTailleBis);
			this.vPanel1.Controls.Add(this.vLabel5);
			this.vPanel1.Controls.Add(this.vMatiere);
			this.vPanel1.Controls.Add(this.vLabel4);
			this.vPanel1.Controls.Add(this.vCouleur);
			this.vPanel1.Controls.Add(this.vLabel3);
			this.vPanel1.Controls.Add(this.vLabel2);
			this.vPanel1.Controls.Add(this.bMagasin1);
			this.vPanel1.Controls.Add(this.sendWorkControl1);
			this.vPanel1.Dock = DockStyle.Fill;
			this.vPanel1.Location = new Point(0, 0);
			this.vPanel1.Name = "vPanel1";
			this.vPanel1.Padding = new Padding(5);
			this.vPanel1.Size = new Size(723, 700);
			this.vPanel1.TabIndex = 2;
			this.vTooltip1.SetToolTip(this.vPanel1, "");
			// 
			// vUrltest
			// 
			this.vUrltest.AutoSize = true;
			this.vUrltest.ImageFromIconPack = null;
			this.vUrltest.Location = new Point(8, 304);
			this.vUrltest.Name = "vUrltest";
			this.vUrltest.Size = new Size(195, 17);
			this.vUrltest.TabIndex = 47;
			this.vUrltest.Text = "URL du serveur de développement ";
			this.vTooltip1.SetToolTip(this.vUrltest, "");
			this.vUrltest.UseVisualStyleBackColor = false;
			// 
			// vLabel7
			// 
			this.vLabel7.BackColor = SystemColors.Control;
			this.vLabel7.ForeColor = SystemColors.WindowText;
			this.vLabel7.Location = new Point(8, 149);
			this.vLabel7.Name = "vLabel7";
			this.vLabel7.Size = new Size(107, 16);
			this.vLabel7.TabIndex = 45;
			this.vLabel7.Text = "Utilisateur API";
			this.vLabel7.TextAlign = ContentAlignment.MiddleLeft;
			this.vTooltip1.SetToolTip(this.vLabel7, "");
			// 
			// vTextBox1
			// 
			this.vTextBox1.ForceColor = false;
			this.vTextBox1.Location = new Point(147, 149);
			this.vTextBox1.MaxLength = 3600;
			this.vTextBox1.Name = "vTextBox1";
			this.vTextBox1.Size = new Size(162, 20);
			this.vTextBox1.SupportTransparency = false;
			this.vTextBox1.TabIndex = 44;
			this.vTextBox1.TextInterieur = "";
			this.vTooltip1.SetToolTip(this.vTextBox1, "");
			// 
			// vLabel6
			// 
			this.vLabel6.AutoSize = true;
			this.vLabel6.BackColor = SystemColors.Control;
			this.vLabel6.ForeColor = SystemColors.WindowText;
			this.vLabel6.Location = new Point(8, 178);
			this.vLabel6.Name = "vLabel6";
			this.vLabel6.Size = new Size(71, 13);
			this.vLabel6.TabIndex = 43;
			this.vLabel6.Text = "Mot de passe API";
			this.vLabel6.TextAlign = ContentAlignment.MiddleLeft;
			this.vTooltip1.SetToolTip(this.vLabel6, "");
			// 
			// vPw
			// 
			this.vPw.ForceColor = false;
			this.vPw.Location = new Point(147, 175);
			this.vPw.MaxLength = 3600;
			this.vPw.Name = "vPw";
			this.vPw.Size = new Size(162, 20);
			this.vPw.SupportTransparency = false;
			this.vPw.TabIndex = 42;
			this.vPw.TextInterieur = "";
			this.vTooltip1.SetToolTip(this.vPw, "");
			// 
			// vTailleBis
			// 
			this.vTailleBis.BackColor = SystemColors.Window;
			this.vTailleBis.ForeColor = SystemColors.WindowText;
			this.vTailleBis.Location = new Point(147, 123);
			this.vTailleBis.Name = "vTailleBis";
			this.vTailleBis.Size = new Size(162, 20);
			this.vTailleBis.TabIndex = 41;
			this.vTooltip1.SetToolTip(this.vTailleBis, "");
			// 
			// vLabel5
			// 
			this.vLabel5.AutoSize = true;
			this.vLabel5.BackColor = SystemColors.Control;
			this.vLabel5.ForeColor = SystemColors.WindowText;
			this.vLabel5.Location = new Point(8, 127);
			this.vLabel5.Name = "vLabel5";
			this.vLabel5.Size = new Size(111, 13);
			this.vLabel5.TabIndex = 40;
			this.vLabel5.Text = "Niveau de la taille Bis ";
			this.vLabel5.TextAlign = ContentAlignment.MiddleLeft;
			this.vTooltip1.SetToolTip(this.vLabel5, "");
			// 
			// vMatiere
			// 
			this.vMatiere.BackColor = SystemColors.Window;
			this.vMatiere.ForeColor = SystemColors.WindowText;
			this.vMatiere.Location = new Point(147, 97);
			this.vMatiere.Name = "vMatiere";
			this.vMatiere.Size = new Size(162, 20);
			this.vMatiere.TabIndex = 39;
			this.vTooltip1.SetToolTip(this.vMatiere, "");
			// 
			// vLabel4
			// 
			this.vLabel4.AutoSize = true;
			this.vLabel4.BackColor = SystemColors.Control;
			this.vLabel4.ForeColor = SystemColors.WindowText;
			this.vLabel4.Location = new Point(8, 100);
			this.vLabel4.Name = "vLabel4";
			this.vLabel4.Size = new Size(107, 13);
			this.vLabel4.TabIndex = 38;
			this.vLabel4.Text = "Niveau de la matière ";
			this.vLabel4.TextAlign = ContentAlignment.MiddleLeft;
			this.vTooltip1.SetToolTip(this.vLabel4, "");
			// 
			// vCouleur
			// 
			this.vCouleur.BackColor = SystemColors.Window;
			this.vCouleur.ForeColor = SystemColors.WindowText;
			this.vCouleur.Location = new Point(147, 71);
			this.vCouleur.Name = "vCouleur";
			this.vCouleur.Size = new Size(162, 20);
			this.vCouleur.TabIndex = 37;
			this.vTooltip1.SetToolTip(this.vCouleur, "");
			// 
			// vLabel3
			// 
			this.vLabel3.AutoSize = true;
			this.vLabel3.BackColor = SystemColors.Control;
			this.vLabel3.ForeColor = SystemColors.WindowText;
			this.vLabel3.Location = new Point(8, 71);
			this.vLabel3.Name = "vLabel3";
			this.vLabel3.Size = new Size(108, 13);
			this.vLabel3.TabIndex = 36;
			this.vLabel3.Text = "Niveau de la couleur ";
			this.vLabel3.TextAlign = ContentAlignment.MiddleLeft;
			this.vTooltip1.SetToolTip(this.vLabel3, "");
			// 
			// vLabel2
			// 
			this.vLabel2.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			this.vLabel2.Location = new Point(7, 340);
			this.vLabel2.Name = "vLabel2";
			this.vLabel2.Size = new Size(713, 26);
			this.vLabel2.TabIndex = 28;
			this.vLabel2.Text = "Magasins à traiter";
			this.vLabel2.TextAlign = ContentAlignment.MiddleLeft;
			this.vTooltip1.SetToolTip(this.vLabel2, "");
			// 
			// bMagasin1
			// 
			this.bMagasin1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
			this.bMagasin1.BackColor_ligne1 = Color.FromArgb(220, 232, 255);
			this.bMagasin1.BackColor_ligne2 = SystemColors.Window;
			this.bMagasin1.BClone = null;
			this.bMagasin1.BCreer = null;
			this.bMagasin1.BModifier = null;
			this.bMagasin1.BSelect = null;
			this.bMagasin1.BSupprimer = null;
			this.bMagasin1.ColorDisable = SystemColors.GrayText;
			this.bMagasin1.ColorFondTotal = SystemColors.Window;
			this.bMagasin1.ColorGrille = Color.LightGray;
			this.bMagasin1.ColorPreSelectFond = Color.FromArgb(224, 238, 249);
			this.bMagasin1.ColorSelectContour = SystemColors.Highlight;
			this.bMagasin1.ColorSelectFond = Color.FromArgb(160, 208, 246);
			this.bMagasin1.ColorTotal = SystemColors.WindowText;
			this.bMagasin1.Columns.AddRange(new BColumnHeader[] {
			this.bMagasin,
			this.bCodeMagasin});
			this.bMagasin1.FenetrePop = false;
			this.bMagasin1.ForeColor_ligne1 = SystemColors.WindowText;
			this.bMagasin1.ForeColor_ligne2 = SystemColors.WindowText;
			this.bMagasin1.Location = new Point(5, 369);
			this.bMagasin1.Metro = false;
			this.bMagasin1.Name = "bMagasin1";
			this.bMagasin1.SaisieBox = true;
			this.bMagasin1.SelectNiveauTree = 0;
			this.bMagasin1.Size = new Size(713, 326);
			this.bMagasin1.TabIndex = 46;
			this.bMagasin1.TailleHeader = 20;
			this.bMagasin1.Tailleligne = 18;
			this.bMagasin1.TailleSupHeader = 20;
			this.bMagasin1.Text = "bMagasin1";
			this.vTooltip1.SetToolTip(this.bMagasin1, "");
			this.bMagasin1.TreeColumn = null;
			this.bMagasin1.TypeFormSaisie = "";
			// 
			// bMagasin
			// 
			this.bMagasin.ColFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.bMagasin.ColForeColor = Color.Black;
			this.bMagasin.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.bMagasin.ForeColor = SystemColors.ControlText;
			this.bMagasin.FormatChamp = ColumnCasing.Magasin;
			this.bMagasin.IconPackImg = null;
			this.bMagasin.ImageIndex = 0;
			this.bMagasin.ListView = this.bMagasin1;
			this.bMagasin.MargeColumn = new Rectangle(0, 0, 0, 0);
			this.bMagasin.SFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.bMagasin.Text = "Magasins";
			this.bMagasin.Width = 90;
			// 
			// bCodeMagasin
			// 
			this.bCodeMagasin.ColFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.bCodeMagasin.ColForeColor = Color.Black;
			this.bCodeMagasin.ColonneEdit = true;
			this.bCodeMagasin.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.bCodeMagasin.ForeColor = SystemColors.ControlText;
			this.bCodeMagasin.FormatChamp = ColumnCasing.Upper;
			this.bCodeMagasin.IconPackImg = null;
			this.bCodeMagasin.ListView = this.bMagasin1;
			this.bCodeMagasin.MargeColumn = new Rectangle(0, 0, 0, 0);
			this.bCodeMagasin.SFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.bCodeMagasin.Text = "Codes magasins";
			this.bCodeMagasin.Width = 120;
			// 
			// sendWorkControl1
			// 
			this.sendWorkControl1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			this.sendWorkControl1.AutoName = true;
			this.sendWorkControl1.BackColor = SystemColors.Control;
			this.sendWorkControl1.Destinataires = "";
			this.sendWorkControl1.EMail = "";
			this.sendWorkControl1.Filename = "Automatique";
			this.sendWorkControl1.FilePath = "";
			this.sendWorkControl1.ForceEtatCompression = false;
			this.sendWorkControl1.Location = new Point(325, 0);
			this.sendWorkControl1.MinimumSize = new Size(398, 649);
			this.sendWorkControl1.Name = "sendWorkControl1";
			this.sendWorkControl1.SaisieFilename = false;
			this.sendWorkControl1.SelectedMethod = SendWorkMethods.FTP;
			this.sendWorkControl1.Size = new Size(398, 649);
			this.sendWorkControl1.Subject = "";
			this.sendWorkControl1.TabIndex = 27;
			this.vTooltip1.SetToolTip(this.sendWorkControl1, "");
			// 
			// browseColumnHeader3
			// 
			this.browseColumnHeader3.AutoGt = true;
			this.browseColumnHeader3.ChampSQL = "t.Nom";
			this.browseColumnHeader3.ColFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeader3.ColForeColor = Color.Black;
			this.browseColumnHeader3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeader3.ForeColor = SystemColors.ControlText;
			this.browseColumnHeader3.IconPackImg = null;
			this.browseColumnHeader3.MargeColumn = new Rectangle(0, 0, 0, 0);
			this.browseColumnHeader3.SFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeader3.Width = 134;
			// 
			// browseColumnHeader4
			// 
			this.browseColumnHeader4.AutoGt = true;
			this.browseColumnHeader4.ChampSQL = "''";
			this.browseColumnHeader4.ColFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeader4.ColForeColor = Color.Black;
			this.browseColumnHeader4.ColonneEdit = true;
			this.browseColumnHeader4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeader4.ForeColor = SystemColors.ControlText;
			this.browseColumnHeader4.FormatChamp = ColumnCasing.Upper;
			this.browseColumnHeader4.IconPackImg = null;
			this.browseColumnHeader4.MargeColumn = new Rectangle(0, 0, 0, 0);
			this.browseColumnHeader4.SFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeader4.Width = 146;
			// 
			// vTooltip1
			// 
			this.vTooltip1.AutoPopDelay = 5000;
			this.vTooltip1.ToolTipTitle = "";
			this.vTooltip1.UseAnimation = true;
			// 
			// ArgsGarantAGFSFD
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Control;
			this.Controls.Add(this.vPanel1);
			this.Name = "ArgsGarantAGFSFD";
			this.Size = new Size(723, 700);
			this.vTooltip1.SetToolTip(this, "");
			this.vPanel1.ResumeLayout(false);
			this.vPanel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
