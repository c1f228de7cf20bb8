/*
 * Shows a fixed-size dialog listing the licence a Manager holds as property and value rows of a
 * two-column ListView above a close button. Without a manager or licence it shows one row saying
 * none is loaded. Otherwise it lists type, customer, key and validity, then expiry date and
 * remaining days only for time-limited licences, then one row per feature with its amount.
 */
using System.Runtime.Versioning;
using System.Windows.Forms;
using License.Library;

namespace License.UI;

/// <summary>
/// Zeigt die geladene Lizenz: Typ, Kunde, Schlüssel, Laufzeit und Features.
/// </summary>
[SupportedOSPlatform("windows")]
public class Informationen : Form
{
	public Informationen(Manager manager)
	{
		Text = "Lizenzinformationen";
		StartPosition = FormStartPosition.CenterParent;
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		ClientSize = new System.Drawing.Size(420, 300);

		var list = new ListView
		{
			Dock = DockStyle.Fill,
			View = View.Details,
			FullRowSelect = true,
			HeaderStyle = ColumnHeaderStyle.None
		};
		list.Columns.Add("Eigenschaft", 140);
		list.Columns.Add("Wert", 260);

		// A null manager also lands in the no-licence branch, so the manager! below is reached
		// only with a manager.
		var lizenz = manager?.Lizenz;
		if (lizenz == null)
		{
			list.Items.Add(new ListViewItem(new[] { "Lizenz", "Keine Lizenz geladen" }));
		}
		else
		{
			list.Items.Add(new ListViewItem(new[] { "Lizenztyp", lizenz.LicenseType.Name }));
			list.Items.Add(new ListViewItem(new[] { "Kunde", lizenz.CustomerName }));
			list.Items.Add(new ListViewItem(new[] { "E-Mail", lizenz.CustomerEmail }));
			list.Items.Add(new ListViewItem(new[] { "Lizenzschlüssel", lizenz.Key }));
			list.Items.Add(new ListViewItem(new[] { "Gültig", manager!.IsValid ? "Ja" : "Nein" }));
			if (lizenz.LicenseType.TimeLimited)
			{
				list.Items.Add(new ListViewItem(new[] { "Gültig bis", lizenz.RunsUntil.ToShortDateString() }));
				list.Items.Add(new ListViewItem(new[] { "Verbleibende Tage", manager.GetRemainingDays().ToString() }));
			}
			else
			{
				list.Items.Add(new ListViewItem(new[] { "Gültig bis", "unbegrenzt" }));
			}
			foreach (var feature in lizenz.Features)
			{
				list.Items.Add(new ListViewItem(new[] { "Feature", $"{feature.Name} ({feature.Amount})" }));
			}
		}

		var btnClose = new Button { Text = "Schließen", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
		// The Fill list is added before the bottom-docked button, so docking places the button's
		// strip first and the list takes the rest instead of lying under it.
		Controls.Add(list);
		Controls.Add(btnClose);
		AcceptButton = btnClose;
	}
}
