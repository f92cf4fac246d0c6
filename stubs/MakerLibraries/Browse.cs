// Stand-in for the maker's Browse library (list grids and their columns), which no registry
// serves: the grid is a DataGridView and a column a DataGridViewTextBoxColumn. Look-and-feel
// members map onto the grid where it has them and are plain properties elsewhere.
using System.Drawing;
using System.Windows.Forms;
using TemplateObjet.SystemCaches;

namespace Browse
{
    public enum ColumnCasing
    {
        Normal,
        Upper,
        Magasin
    }

    public enum FormatHeaderType
    {
        None,
        Magasin
    }

    public static class AutoFormat
    {
        /// <summary>Shows the column's values as the header type asks, from then on.</summary>
        public static void ForceFormat(BColumnHeader column, FormatHeaderType type, string[] args)
        {
            column.FormatHeader = type;
            column.ListView?.Invalidate();
        }

        /// <summary>A store number as "number - name", from the signed-in user's stores.</summary>
        internal static object Format(object value, FormatHeaderType type)
        {
            if (type != FormatHeaderType.Magasin || !(value is int))
                return value;
            var magasin = Parametre.CurrentUser.Params.SystemCache.Magasins.GetByNo((int)value, false);
            return magasin == null ? value.ToString() : magasin.No + " - " + magasin.Nom;
        }
    }

    public class BColumnHeader : DataGridViewTextBoxColumn
    {
        public BColumnHeader()
        {
            ReadOnly = true;
            SortMode = DataGridViewColumnSortMode.Automatic;
        }

        public FormatHeaderType FormatHeader { get; set; }
        public ColumnCasing FormatChamp { get; set; }
        public BListView ListView { get; set; }
        public Image IconPackImg { get; set; }
        public int ImageIndex { get; set; }
        public Rectangle MargeColumn { get; set; }
        public Font SFont { get; set; }

        public bool ColonneEdit
        {
            get { return !ReadOnly; }
            set { ReadOnly = !value; }
        }

        public string Text
        {
            get { return HeaderText; }
            set { HeaderText = value; }
        }

        public Font Font
        {
            get { return HeaderCell.Style.Font; }
            set { HeaderCell.Style.Font = value; }
        }

        public Color ForeColor
        {
            get { return HeaderCell.Style.ForeColor; }
            set { HeaderCell.Style.ForeColor = value; }
        }

        public Font ColFont
        {
            get { return DefaultCellStyle.Font; }
            set { DefaultCellStyle.Font = value; }
        }

        public Color ColForeColor
        {
            get { return DefaultCellStyle.ForeColor; }
            set { DefaultCellStyle.ForeColor = value; }
        }
    }

    public class BrowseColumnHeader : BColumnHeader
    {
        public bool AutoGt { get; set; }
        public bool AutoTrie { get; set; }
        public string ChampSQL { get; set; } = "";
    }

    /// <summary>A list grid: one row an item, editable columns where ColonneEdit is set.</summary>
    public class BListView : DataGridView
    {
        public BListView()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = false;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        }

        public Color BackColor_ligne1
        {
            get { return RowsDefaultCellStyle.BackColor; }
            set { RowsDefaultCellStyle.BackColor = value; }
        }

        public Color BackColor_ligne2
        {
            get { return AlternatingRowsDefaultCellStyle.BackColor; }
            set { AlternatingRowsDefaultCellStyle.BackColor = value; }
        }

        public Color ForeColor_ligne1
        {
            get { return RowsDefaultCellStyle.ForeColor; }
            set { RowsDefaultCellStyle.ForeColor = value; }
        }

        public Color ForeColor_ligne2
        {
            get { return AlternatingRowsDefaultCellStyle.ForeColor; }
            set { AlternatingRowsDefaultCellStyle.ForeColor = value; }
        }

        public Color ColorGrille
        {
            get { return GridColor; }
            set { GridColor = value; }
        }

        public Color ColorSelectFond
        {
            get { return DefaultCellStyle.SelectionBackColor; }
            set { DefaultCellStyle.SelectionBackColor = value; }
        }

        public int Tailleligne
        {
            get { return RowTemplate.Height; }
            set { RowTemplate.Height = value; }
        }

        public int TailleHeader
        {
            get { return ColumnHeadersHeight; }
            set { ColumnHeadersHeight = value; }
        }

        public Control BClone { get; set; }
        public Control BCreer { get; set; }
        public Control BModifier { get; set; }
        public Control BSelect { get; set; }
        public Control BSupprimer { get; set; }
        public Color ColorDisable { get; set; }
        public Color ColorFondTotal { get; set; }
        public Color ColorPreSelectFond { get; set; }
        public Color ColorSelectContour { get; set; }
        public Color ColorTotal { get; set; }
        public bool FenetrePop { get; set; }
        public bool Metro { get; set; }
        public bool SaisieBox { get; set; }
        public int SelectNiveauTree { get; set; }
        public int TailleSupHeader { get; set; }
        public BColumnHeader TreeColumn { get; set; }
        public string TypeFormSaisie { get; set; } = "";

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            var column = Columns[e.ColumnIndex] as BColumnHeader;
            if (column != null && column.FormatHeader != FormatHeaderType.None)
            {
                e.Value = AutoFormat.Format(e.Value, column.FormatHeader);
                e.FormattingApplied = true;
            }
            base.OnCellFormatting(e);
        }

        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            var column = CurrentCell.OwningColumn as BColumnHeader;
            if (e.Control is TextBox box)
                box.CharacterCasing = column?.FormatChamp == ColumnCasing.Upper ? CharacterCasing.Upper : CharacterCasing.Normal;
            base.OnEditingControlShowing(e);
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            var column = e.ColumnIndex >= 0 ? Columns[e.ColumnIndex] as BColumnHeader : null;
            var cell = e.RowIndex >= 0 && column != null ? Rows[e.RowIndex].Cells[e.ColumnIndex] : null;
            if (column?.FormatChamp == ColumnCasing.Upper && cell?.Value is string text && text != text.ToUpperInvariant())
                cell.Value = text.ToUpperInvariant();
            else
                base.OnCellValueChanged(e);
        }
    }
}
