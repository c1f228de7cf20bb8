/*
 * Modal dialog that offers the control types from ControlTypeSpecification whose Modi contain the
 * given mode. Add requires a selection, stores its Type in Control and sets DialogResult to OK,
 * which closes the dialog. Abort sets DialogResult to Abort, so callers read Control only after
 * OK.
 */
using ElveZo.Libraries;
using ElveZo.Templates;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ElveZo.Controls
{
  public partial class SelectElementForm : Form
  {
    public Type Control { get; set; }
    public KonfigurationsModus Modus { get; set; } = KonfigurationsModus.Anzeige;

    public SelectElementForm(KonfigurationsModus modus)
    {
      Modus = modus;
      InitializeComponent();

      cbElementType.Items.Clear();
      cbElementType.DataSource = null;
      cbElementType.DisplayMember = "Value";
      cbElementType.ValueMember = "Key";
      // The BindingSource wraps KeyValuePair entries, so SelectedItem is a KeyValuePair that
      // GetCurrentTemplateControl unboxes to read the Key type.
      cbElementType.DataSource = new BindingSource(Definitions.ControlTypeSpecification.Where(x => x.Value.Modi.Contains(Modus)), null);
    }



    private bool Validate()
    {
      return cbElementType.SelectedItem != null;
    }

    private System.Type GetCurrentTemplateControl()
    {
      return ((KeyValuePair<Type, TemplateControlSpecification>)cbElementType.SelectedItem).Key;
    }

    private void btnAdd_Click(object sender, EventArgs e)
    {
      if (!Validate())
      {
        MessageBox.Show($"Bitte wählen Sie ein Element zum hinzufügen aus", "Fehler beim hinzufügen", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }


      Control = GetCurrentTemplateControl();
      this.DialogResult = DialogResult.OK;
    }

    private void btnAbort_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Abort;
    }
  }
}
