using System.Linq;
using ElveZo.Libraries;
using ElveZo.Templates;

namespace ElveZo.Controls
{
	/// <summary>
	/// Repräsentiert eine einzelne Ebene im TemplateEditor mit Index, Control und Template-Daten.
	/// </summary>
	public class Layer
	{
		/// <summary>
		/// Das Template-Control dieser Ebene.
		/// </summary>
		public ITemplateControl Control { get; private set; }
		/// <summary>
		/// Die Template-Daten des Layers.
		/// </summary>
		public Template Data { get => Control.GetTemplate(); }
		/// <summary>
		/// Eindeutige Identifikation des Layers.
		/// </summary>
		public string Identifier { get; set; }
		/// <summary>
		/// Backing field; a null or blank value makes Name fall back to the control type's display
		/// name.
		/// </summary>
		private string name = string.Empty;
		/// <summary>
		/// Position des Layers im Stack (niedrigere Werte = weiter hinten).
		/// </summary>
		public int Index { get; set; }
		/// <summary>
		/// Anzeigename des Layers.
		/// </summary>
		public string Name
		{
			get
			{
				if (string.IsNullOrWhiteSpace(name))
				{
					// The type name is looked up by the control's exact runtime type; an
					// unregistered type shows as "Unbekannter Typ".
					var specification = Definitions.ControlTypeSpecification.FirstOrDefault(x => x.Key == Control.GetType()).Value;
					return specification != null ? specification.Name : "Unbekannter Typ";
				}
				return name;
			}
			set => name = value;
		}
		/// <summary>
		/// Gibt an, ob der Layer gültig und ausführbar ist (z.B. ob die Vorlage noch existiert).
		/// </summary>
		public bool Valid { get; set; } = true;

		/// <summary>
		/// Initialisiert einen Layer mit Index, Template-Daten, Control und Identifier.
		/// </summary>
		public Layer(int index, Template data, ITemplateControl control, string identifier, string? name = null)
		{
			Index = index;
			Control = control;
			// A null name is allowed and later gives the type-based fallback.
			Name = name;
			Identifier = identifier;
			// Data is not stored; it is only applied to the control, and Data reads it back
			// through GetTemplate.
			control.ApplySettings(data);
		}

		/// <summary>
		/// Setzt neue Template-Daten auf dem Layer und aktualisiert das Control.
		/// </summary>
		public void SetData(Template data)
		{
			Control.ApplySettings(data);
		}
	}
}
