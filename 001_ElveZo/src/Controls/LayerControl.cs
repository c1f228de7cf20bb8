/*
 * Manages an ordered list of layers, each pairing a template control with its template data, and
 * keeps a list box of them beside a panel that hosts the selected layer's control. New layers come
 * from the selection dialog, from duplication or from LoadTemplates, and all of them go through
 * AddLayer, which appends the layer, rebuilds the list, selects the layer and hooks the control's
 * DataChanged. Reordering, removing and renaming also rebuild the list box, then report a change
 * through HandleDataChanged, which is muted while _propagateUpdate is false. GetTemplates writes
 * list positions into ZIndex, highest first, and LoadTemplates reads templates in descending
 * ZIndex, so a save and load keeps the order.
 */
using ElveZo.Libraries;
using ElveZo.Templates;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElveZo.Controls
{
  public partial class LayerControl : UserControl
  {
    /// <summary>
    /// List position is display order; AddLayer sets Index to the count before appending, and
    /// MoveLayer swaps Index values together with positions.
    /// </summary>
    public List<Layer> Layers { get; private set; } = new List<Layer>();
    /// <summary>
    /// -1 means the panel shows no layer.
    /// </summary>
    public int SelectedLayer { get; private set; } = -1;

    /// <summary>
    /// Read only to collect existing GUIDs, so it must be set before a layer is added without data
    /// or with a blank Identifier.
    /// </summary>
    public DesignTemplate BaseTemplate { get; set; }

    /// <summary>
    /// Passed to every new control through UpdateModus and to the selection dialog to filter the
    /// offered types.
    /// </summary>
    public KonfigurationsModus Modus { get; set; } = KonfigurationsModus.Anzeige;

    ContextMenuStrip listBoxContextMenu { get; set; } = new ContextMenuStrip();


    /// <summary>
    /// Ermöglicht es zu verhindern, dass Änderung sofort ausgewertet werden.
    /// Ist hilfreich wenn viele Änderungen am Stück am Template vorgenommen werden müssen.
    /// </summary>
    private bool _propagateUpdate = true;
    public LayerControl()
    {
      InitializeComponent();

      lbLayers.SelectedIndexChanged += LbLayers_SelectedIndexChanged;

      lbLayers.DrawMode = DrawMode.OwnerDrawFixed;
      lbLayers.DrawItem += LbLayers_DrawItem;

      lbLayers.DoubleClick += LbLayers_DoubleClick;
      lbLayers.KeyDown += LbLayers_KeyDown;

      listBoxContextMenu.Opening += ListBoxContextMenu_Opening;
      lbLayers.MouseDown += LbLayers_MouseDown;

      // Scales the fixed owner-drawn row height for the display; a height of 13 at factor 1.5
      // becomes 20.
      lbLayers.ItemHeight = (int)Math.Ceiling(lbLayers.ItemHeight * FormsExtension.GetScalingFactor());
    }

    /// <summary>
    /// A right-click first selects the row under the cursor, which shows that layer through
    /// SelectedIndexChanged, so Duplicate acts on it; a click on empty space gives NoMatches (-1),
    /// clears the selection and shows no menu.
    /// </summary>
    private void LbLayers_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        var index = this.lbLayers.IndexFromPoint(e.Location);
        this.lbLayers.SelectedIndex = index;
        if (index != ListBox.NoMatches)
        {
          listBoxContextMenu.Show(Cursor.Position);
        }
      }
    }

    private void ListBoxContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Items are rebuilt on every opening, so the Click handler always reads the current
      // selection.
      listBoxContextMenu.Items.Clear();

      // Erstellen eines neuen ContextMenu Menüeintrags
      ToolStripItem duplicateLayerItem = new ToolStripMenuItem();
      duplicateLayerItem.Text = "Duplizieren";
      duplicateLayerItem.Click += (o, args) =>
      {

        // Erstellen des selben Template
        var currentLayer = Layers[lbLayers.SelectedIndex];
        // Called without data, so the copy gets a fresh unique identifier and an empty name, is
        // appended last and becomes selected; only the data is then copied over.
        var newLayer = AddLayer(currentLayer.Control.GetType());
        newLayer.SetData(currentLayer.Data);

        listBoxContextMenu.Close();
      };

      listBoxContextMenu.Items.Add(duplicateLayerItem);

    }

    private void LbLayers_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyData == Keys.F2)
      {
        CreateEditBox();
      }
    }

    private void LbLayers_DoubleClick(object sender, EventArgs e)
    {
      CreateEditBox();
    }

    /// <summary>
    /// Colour priority is invalid (red) over selected (HotTrack, white text) over hidden, Data.Show
    /// false (gray, white text); the bounds check skips index -1, which is passed when the list is
    /// empty.
    /// </summary>
    private void LbLayers_DrawItem(object sender, DrawItemEventArgs e)
    {
      bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
      e.DrawBackground();
      var g = e.Graphics;

      if (e.Index >= 0 && e.Index < Layers.Count)
      {
        var item = Layers[e.Index];

        var backBrush = SystemColors.Window;
        var textColor = Color.Black;

        if (!item.Valid)
        {
          backBrush = Color.Red;
          using (var redBrush = new SolidBrush(Color.Red)) g.FillRectangle(redBrush, e.Bounds);
        }
        else
        if (selected)
        {
          backBrush = SystemColors.HotTrack;
          textColor = Color.White;
        }
        else if (!item.Data.Show)
        {
          backBrush = Color.Gray;
          textColor = Color.White;
        }

        using (var fillBrush = new SolidBrush(backBrush)) g.FillRectangle(fillBrush, e.Bounds);
        // Draws the list box's item string, so a name change only shows after BuildListBox.
        using (var textBrush = new SolidBrush(textColor)) g.DrawString(lbLayers.Items[e.Index].ToString(), lbLayers.Font, textBrush, new PointF(e.Bounds.X, e.Bounds.Y));

        e.DrawFocusRectangle();
      }
    }

    private void LbLayers_SelectedIndexChanged(object sender, EventArgs e)
    {
      SelectLayer(lbLayers.SelectedIndex);
    }

    private void btnPlus_Click(object sender, EventArgs e)
    {
      using SelectElementForm selectElementForm = new SelectElementForm(Modus);
      // Only OK adds a layer; the dialog returns a Type, which goes to the Type overload.
      var dialogResult = selectElementForm.ShowDialog();

      if (dialogResult == DialogResult.OK)
      {
        AddLayer(selectElementForm.Control);
      }
    }

    private Layer AddLayer(Type type, ElveZo.Templates.Template data = null)
    {
      // The type needs a public parameterless constructor and must implement ITemplateControl,
      // otherwise creation or the cast throws.
      var control = (ITemplateControl)Activator.CreateInstance(type);
      return AddLayer(control, data);
    }

    private Layer AddLayer(ITemplateControl control, ElveZo.Templates.Template data = null)
    {
      control.UpdateModus(Modus);

      Layer newLayer;
      if (data == null)
      {
        // Without data the layer takes the control's own template, a GUID not yet used in
        // BaseTemplate and an empty name.
        newLayer = new Layer(Layers.Count, control.GetTemplate(), control, Libraries.Definitions.GetUniqueGUID(BaseTemplate.GetAllGuids()), string.Empty);
      }
      else
      {
        // Given data keeps its identifier unless that is blank or whitespace.
        newLayer = new Layer(Layers.Count, data, control, string.IsNullOrWhiteSpace(data.Identifier) ? Libraries.Definitions.GetUniqueGUID(BaseTemplate.GetAllGuids()) : data.Identifier, data.Name);
      }

      Layers.Add(newLayer);
      BuildListBox();

      SelectLayer(newLayer.Index);

      // On each change the layer is revalidated: Valid is true only when no child reports an
      // error, and the repaint turns the row red or back.
      control.DataChanged += (o, e) =>
      {
        UserControl tController = (UserControl)control;
        tController.ValidateChildren(ValidationConstraints.Enabled);
        newLayer.Valid = tController.GetChildErrors().Count <= 0;
        lbLayers.Refresh();

        HandleDataChanged(o, e);
      };

      // Reports the new layer; LoadTemplates suppresses this through _propagateUpdate.
      HandleDataChanged(this, new EventArgs());
      return newLayer;
    }

    private void RemoveLayer(int index)
    {
      // Deselects first so the control leaves the panel before it is disposed.
      SelectLayer(-1);
      ((Control)Layers[index].Control).Dispose();
      Layers.RemoveAt(index);
      BuildListBox();

      HandleDataChanged(this, new EventArgs());
    }


    /// <summary>
    /// Any negative index clears the panel; an index past the last layer is ignored. The list box
    /// selection is not changed here.
    /// </summary>
    public void SelectLayer(int index)
    {
      if (index > Layers.Count - 1) return;

      if (SelectedLayer >= 0)
      {
        foreach (Control c in pnlCurrentLayer.Controls)
        {
          pnlCurrentLayer.Controls.Remove(c);
        }
      }

      SelectedLayer = index;

      if (SelectedLayer >= 0)
      {
        var control = (Control)Layers[SelectedLayer].Control;
        control.Dock = DockStyle.Fill;
        pnlCurrentLayer.Controls.Add(control);
      }
    }

    public void BuildListBox()
    {
      lbLayers.Items.Clear();

      for (int i = 0; i < Layers.Count; i++)
      {
        var currLayer = Layers[i];
        // Labels are 1-based, for example the first layer shows as "[1]: name".
        lbLayers.Items.Add(string.Format("[{0}]: {1}", i + 1, currLayer.Name));
      }
    }

    /// <summary>
    /// Swaps two slots and their Index values; moving from 2 to 1 puts the former slot-1 layer into
    /// slot 2 with Index 2 and the moved layer into slot 1 with Index 1.
    /// </summary>
    private void MoveLayer(int from, int to)
    {
      // Tauschen des Layers
      var temp = Layers[to];
      temp.Index = from;
      Layers[to] = Layers[from];
      Layers[from] = temp;
      Layers[to].Index = to;
    }

    private void btnUp_Click(object sender, EventArgs e)
    {
      if (SelectedLayer <= 0) return;

      MoveLayer(SelectedLayer, SelectedLayer - 1);
      // The selection follows the moved layer; the panel keeps the same control object.
      SelectedLayer--;
      BuildListBox();

      HandleDataChanged(sender, e);
    }

    private void btnDown_Click(object sender, EventArgs e)
    {
      if (SelectedLayer < 0 || SelectedLayer >= Layers.Count - 1) return;

      MoveLayer(SelectedLayer, SelectedLayer + 1);
      SelectedLayer++;
      BuildListBox();

      HandleDataChanged(sender, e);
    }

    private void btnMinus_Click(object sender, EventArgs e)
    {
      // Uses the list box selection rather than SelectedLayer.
      if (lbLayers.SelectedIndex >= 0)
      {
        RemoveLayer(lbLayers.SelectedIndex);
        lbLayers.SelectedIndex = -1;
      }
    }

    /// <summary>
    /// Returns the layers' own Data objects after writing ZIndex, Identifier and Name into them;
    /// with three layers the first gets ZIndex 3 and the last 1.
    /// </summary>
    public List<Templates.Template> GetTemplates()
    {
      var newList = new List<Templates.Template>();
      for (int i = 0; i < Layers.Count; i++)
      {
        var currLayer = Layers[i];
        var currData = currLayer.Data;
        currData.ZIndex = Layers.Count - i; // Da mit 1 anfängt
        currData.Identifier = currLayer.Identifier;
        currData.Name = currLayer.Name;
        newList.Add(currData);
      }
      return newList;
    }

    public void LoadTemplates(List<ElveZo.Templates.Template> templates)
    {
      _propagateUpdate = false;
      Layers.ForEach(x => ((Control)x.Control).Dispose());
      Layers.Clear();

      foreach (var template in templates.OrderByDescending(x => x.ZIndex))
      {
        // Templates whose type has no entry in the map are skipped silently.
        if (Definitions.TypeToTemplateControlMap.TryGetValue(template.GetType(), out Type controlType))
        {
          var control = (ITemplateControl)Activator.CreateInstance(controlType);
          control.ApplySettings(template);

          AddLayer(control, template);
        }
      }

      // Each AddLayer selected its layer, so this leaves nothing selected after loading; no
      // DataChanged is raised for the load.
      SelectLayer(-1);

      _propagateUpdate = true;
    }

    /// <summary>
    /// Overlays a TextBox on the selected row; Enter or losing focus stores the text as the layer
    /// name, removes and disposes the box, rebuilds the list and reports a change.
    /// </summary>
    private void CreateEditBox()
    {
      int index = lbLayers.SelectedIndex;
      if (index < 0 || index >= Layers.Count) return;
      var itemRect = lbLayers.GetItemRectangle(index);
      var layer = Layers[index];

      var editBox = new TextBox();
      editBox.Location = new Point(itemRect.X, itemRect.Y);
      editBox.Size = new Size(itemRect.Width, itemRect.Height);
      editBox.Show();
      lbLayers.Controls.Add(editBox);
      editBox.Text = layer.Name;
      editBox.Focus();
      editBox.SelectAll();

      editBox.KeyPress += (o, e) =>
      {
        // 13 is the carriage return that Enter produces.
        if (e.KeyChar == 13)
        {
          layer.Name = editBox.Text;
          editBox.Hide();
          lbLayers.Controls.Remove(editBox);
          editBox.Dispose();
          BuildListBox();
          HandleDataChanged(o, e);
        }
      };

      editBox.LostFocus += (o, e) =>
        {
          layer.Name = editBox.Text;
          editBox.Hide();
          lbLayers.Controls.Remove(editBox);
          editBox.Dispose();
          BuildListBox();
          HandleDataChanged(o, e);
        };
    }

    /// <summary>
    /// Runs ValidateChildren on every layer control, which must be a UserControl for the cast.
    /// </summary>
    public void RunValidation()
    {
      foreach (var item in Layers)
      {
        var itemElm = (UserControl)item.Control;
        itemElm.ValidateChildren(ValidationConstraints.Enabled);
      }
    }

    public event EventHandler DataChanged;
    private void HandleDataChanged(object sender, EventArgs e)
    {
      // The event's sender is always this control, whatever sender was passed in, because
      // OnDataChanged invokes with this.
      if (_propagateUpdate) OnDataChanged(e);
    }

    protected virtual void OnDataChanged(EventArgs e)
    {
      DataChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Hands the given list, which need not be Layers, to every layer's control.
    /// </summary>
    public void SetLayers(List<Layer> layers)
    {
      foreach (var item in Layers)
      {
        item.Control.SetLayers(layers);
      }
    }
  }
}
