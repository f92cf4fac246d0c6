// Stand-in for the maker's VegaControl and AvForm libraries (themed WinForms controls), which no
// registry serves: each control is the WinForms control of that name, with the members that the
// project sets kept as plain properties where they only change the look.
using System.Drawing;
using System.Windows.Forms;

namespace VegaControl
{
    public class VUserControl : UserControl
    {
    }

    public class VPanel : Panel
    {
    }

    public class VLabel : Label
    {
    }

    public class VTextBox : TextBox
    {
        public bool ForceColor { get; set; }
        public bool SupportTransparency { get; set; }
        public string TextInterieur { get; set; } = "";
    }

    public class VCheckBox : CheckBox
    {
        public Image ImageFromIconPack
        {
            get { return Image; }
            set { Image = value; }
        }
    }

    public class VNumericUpDown : NumericUpDown
    {
        public int ValueInt
        {
            get { return (int)Value; }
        }
    }

    public class VTooltip : ToolTip
    {
    }
}

namespace AvForm.VirtualForms
{
    /// <summary>A pop-up window shown over a control.</summary>
    public class VCtrlHotSpot : Form
    {
    }
}
