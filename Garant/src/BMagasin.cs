using System.Collections.Generic;
using System.Windows.Forms;
using Browse;

namespace piu_Garant
{
	/// <summary>
	/// Grille des magasins : le magasin, puis son code partenaire, saisi dans l'élément de la liste
	/// </summary>
	public class BMagasin : BListView
	{
		public List<MagasinAGFSFD> Liste { get; set; } = new List<MagasinAGFSFD>();

		/// <summary>
		/// Une ligne par magasin de la liste
		/// </summary>
		public void GeneListeNonThread()
		{
			Rows.Clear();
			foreach (var magasin in Liste)
				Rows[Rows.Add(magasin.no_magasin, magasin.codemagasin)].Tag = magasin;
		}

		/// <summary>
		/// Trie les lignes par magasin
		/// </summary>
		public void OrderList()
		{
			Liste.Sort((a, b) => a.no_magasin.CompareTo(b.no_magasin));
			GeneListeNonThread();
		}

		protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
		{
			base.OnCellValueChanged(e);
			if (e.RowIndex >= 0 && e.ColumnIndex == 1 && Rows[e.RowIndex].Tag is MagasinAGFSFD magasin)
				magasin.codemagasin = Rows[e.RowIndex].Cells[1].Value as string ?? "";
		}
	}
}
