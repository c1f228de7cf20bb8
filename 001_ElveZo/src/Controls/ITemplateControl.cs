using System;
using System.Collections.Generic;
using ElveZo.Libraries;
using ElveZo.Templates;

#pragma warning disable

namespace ElveZo.Controls
{
	/// <summary>
	/// Definiert die Schnittstelle für Template-Controls, die im TemplateEditor verwendet werden.
	///
	/// Stellt Methoden zum Laden, Anwenden von Einstellungen und Aktualisieren des Controls bereit.
	/// </summary>
	public interface ITemplateControl
	{
		/// <summary>Gibt das Template dieses Controls zurück</summary>
		Template GetTemplate();
		/// <summary>Aktualisiert das Control bei Modus-Wechsel</summary>
		void UpdateModus(KonfigurationsModus modus);
		/// <summary>Wendet Einstellungen auf das Control an</summary>
		void ApplySettings(Template template);
		/// <summary>Setzt die aktuellen Layer-Informationen</summary>
		void SetLayers(List<Layer> layers);
		/// <summary>Event wenn Templatedaten des Controls geändert wurden (z.B. Position)</summary>
		event EventHandler DataChanged;
	}
}
