// Stand-in for the Codejock property grid ActiveX (AxXtremePropertyGrid / XtremePropertyGrid), which
// no package registry serves and which needs Windows. It holds only the members frmMappaINGV uses:
// a tree of categories and items with their values, a text box to type the value of a string item
// and a list of captions to pick the constraint of an enum item. Each committed edit raises
// ValueChanged with that item.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace XtremePropertyGrid
{
    public enum PropertyItemType
    {
        PropertyItemString,
        PropertyItemEnum
    }

    /// <summary>
    /// The choices of an enum item: a caption and the number it stands for.
    /// </summary>
    public class PropertyGridItemConstraints
    {
        internal readonly List<KeyValuePair<string, int>> voci = new List<KeyValuePair<string, int>>();

        public void Add(string caption, int valore)
        {
            voci.Add(new KeyValuePair<string, int>(caption, valore));
        }
    }

    /// <summary>
    /// A category (added by AddCategory) or an item of a category (added by AddChildItem).
    /// </summary>
    public class PropertyGridItem
    {
        internal readonly AxXtremePropertyGrid.AxPropertyGrid griglia;
        internal readonly PropertyItemType tipo;
        internal readonly string nome;
        internal readonly List<PropertyGridItem> figli = new List<PropertyGridItem>();
        private object valore;
        private bool espanso;

        public object Tag;
        public string Description = "";
        public readonly PropertyGridItemConstraints Constraints = new PropertyGridItemConstraints();

        internal PropertyGridItem(AxXtremePropertyGrid.AxPropertyGrid griglia, PropertyItemType tipo, string nome, object valore)
        {
            this.griglia = griglia;
            this.tipo = tipo;
            this.nome = nome;
            this.valore = valore;
        }

        public object Value
        {
            get { return valore; }
            set { valore = value; griglia.aggiorna(); }
        }

        public bool Expanded
        {
            get { return espanso; }
            set { espanso = value; griglia.aggiorna(); }
        }

        public PropertyGridItem AddChildItem(PropertyItemType type, string caption, object value)
        {
            PropertyGridItem figlio = new PropertyGridItem(griglia, type, caption, value);
            figli.Add(figlio);
            griglia.aggiorna();
            return figlio;
        }

        /// <summary>
        /// An enum item shows the caption of the constraint whose number is its value.
        /// </summary>
        internal string testo_valore()
        {
            string testo = valore == null ? "" : valore.ToString();
            foreach (KeyValuePair<string, int> voce in Constraints.voci)
            {
                if (voce.Value.ToString() == testo) return voce.Key;
            }
            return testo;
        }
    }

    public class PropertyGridItems
    {
        internal readonly List<PropertyGridItem> categorie = new List<PropertyGridItem>();
        private readonly AxXtremePropertyGrid.AxPropertyGrid griglia;

        internal PropertyGridItems(AxXtremePropertyGrid.AxPropertyGrid griglia)
        {
            this.griglia = griglia;
        }

        public void Clear()
        {
            categorie.Clear();
            griglia.aggiorna();
        }
    }
}

namespace AxXtremePropertyGrid
{
    using XtremePropertyGrid;

    public class _DPropertyGridEvents_ValueChangedEvent
    {
        public PropertyGridItem item;

        public _DPropertyGridEvents_ValueChangedEvent(PropertyGridItem item)
        {
            this.item = item;
        }
    }

    public delegate void _DPropertyGridEvents_ValueChangedEventHandler(object sender, _DPropertyGridEvents_ValueChangedEvent e);

    public class AxPropertyGrid : Control, ISupportInitialize
    {
        private readonly TreeView albero = new TreeView();
        private readonly TextBox testo = new TextBox();
        private readonly ComboBox scelte = new ComboBox();
        private readonly Label descrizione = new Label();
        private PropertyGridItem voce_in_modifica;
        private bool caricamento;

        public event EventHandler PropertySortChanged;
        public event _DPropertyGridEvents_ValueChangedEventHandler ValueChanged;

        /// <summary>
        /// OcxState is only stored here and nothing reads it, unlike AxHost, where setting OcxState
        /// applies the saved state of the ActiveX control.
        /// </summary>
        public AxHost.State OcxState { get; set; }
        public PropertyGridItems Categories { get; private set; }

        public AxPropertyGrid()
        {
            Categories = new PropertyGridItems(this);
            Panel editor = new Panel();
            editor.Dock = DockStyle.Bottom;
            editor.Height = 80;
            descrizione.Dock = DockStyle.Fill;
            testo.Dock = DockStyle.Top;
            scelte.Dock = DockStyle.Top;
            scelte.DropDownStyle = ComboBoxStyle.DropDownList;
            editor.Controls.Add(descrizione);
            editor.Controls.Add(testo);
            editor.Controls.Add(scelte);
            albero.Dock = DockStyle.Fill;
            albero.HideSelection = false;
            Controls.Add(albero);
            Controls.Add(editor);
            testo.Visible = false;
            scelte.Visible = false;
            albero.AfterSelect += albero_AfterSelect;
            testo.KeyDown += testo_KeyDown;
            scelte.SelectedIndexChanged += scelte_SelectedIndexChanged;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public PropertyGridItem AddCategory(string caption)
        {
            PropertyGridItem categoria = new PropertyGridItem(this, PropertyItemType.PropertyItemString, caption, null);
            Categories.categorie.Add(categoria);
            aggiorna();
            return categoria;
        }

        /// <summary>
        /// Rebuilds the tree from the categories and their items.
        /// </summary>
        internal void aggiorna()
        {
            albero.BeginUpdate();
            albero.Nodes.Clear();
            foreach (PropertyGridItem categoria in Categories.categorie)
            {
                TreeNode nodo = albero.Nodes.Add(categoria.nome);
                foreach (PropertyGridItem figlio in categoria.figli)
                {
                    nodo.Nodes.Add(figlio.nome + ": " + figlio.testo_valore()).Tag = figlio;
                }
                if (categoria.Expanded) nodo.Expand();
            }
            albero.EndUpdate();
            voce_in_modifica = null;
            testo.Visible = false;
            scelte.Visible = false;
            descrizione.Text = "";
        }

        private void albero_AfterSelect(object sender, TreeViewEventArgs e)
        {
            PropertyGridItem voce = e.Node == null ? null : e.Node.Tag as PropertyGridItem;
            voce_in_modifica = voce;
            testo.Visible = voce != null && voce.tipo == PropertyItemType.PropertyItemString;
            scelte.Visible = voce != null && voce.tipo == PropertyItemType.PropertyItemEnum;
            descrizione.Text = voce == null ? "" : voce.Description;
            if (voce == null) return;
            if (voce.tipo == PropertyItemType.PropertyItemString)
            {
                testo.Text = voce.Value == null ? "" : voce.Value.ToString();
                return;
            }
            caricamento = true;
            scelte.Items.Clear();
            foreach (KeyValuePair<string, int> scelta in voce.Constraints.voci)
            {
                scelte.Items.Add(scelta.Key);
            }
            scelte.SelectedIndex = scelte.Items.IndexOf(voce.testo_valore());
            caricamento = false;
        }

        private void testo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter || voce_in_modifica == null) return;
            e.SuppressKeyPress = true;
            conferma(voce_in_modifica, testo.Text);
        }

        private void scelte_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (caricamento || voce_in_modifica == null || scelte.SelectedIndex < 0) return;
            conferma(voce_in_modifica, voce_in_modifica.Constraints.voci[scelte.SelectedIndex].Value);
        }

        /// <summary>
        /// The handler of ValueChanged may rebuild the grid, so it runs once this edit has ended.
        /// </summary>
        private void conferma(PropertyGridItem voce, object valore)
        {
            voce.Value = valore;
            BeginInvoke(new Action(() =>
            {
                if (ValueChanged != null) ValueChanged(this, new _DPropertyGridEvents_ValueChangedEvent(voce));
            }));
        }
    }
}
