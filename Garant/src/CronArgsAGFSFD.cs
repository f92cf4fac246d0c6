using System.Collections.Generic;
using NetworkLayer.Utilitaires;
using TemplateObjet;

namespace piu_Garant
{
	/// <summary>
	/// Options enregistrées de la tâche d'export AGFSFD
	/// </summary>
	public class CronArgsAGFSFD : SerializableXml<CronArgsAGFSFD>
	{
		public VNWURL URL = new VNWURL();
		public string EmailAddress = "";
		public string EmailSubject = "";
		public List<MagasinAGFSFD> Magasins = new List<MagasinAGFSFD>();
		public int Couleur;
		public int Matiere;
		public int TailleBis;
		public bool IsTest;
		public string User = "";
		public string MotDePasse = "";
	}

	/// <summary>
	/// Un magasin traité et son code chez le partenaire
	/// </summary>
	public class MagasinAGFSFD
	{
		public int no_magasin;
		public string codemagasin = "";
	}
}
