using System;

namespace ElveZo.Libraries.Editor
{
	/// <summary>
	/// Event-Argumente für die Template-Auswahl im TemplateEditor.
	/// </summary>
	public class TemplateSelectedEventArgs : EventArgs
	{
		/// <summary>
		/// Das ausgewählte Template-Element.
		/// </summary>
		public Templates.Template Template { get; }

		/// <summary>
		/// Template is stored as given without a null check.
		/// </summary>
		public TemplateSelectedEventArgs(Templates.Template template)
		{
			Template = template;
		}
	}
}
