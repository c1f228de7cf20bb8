using System;

namespace ElveZo.Libraries.Editor
{
	/// <summary>
	/// Event-Argumente für Template-Änderungen im Editor.
	/// </summary>
	public class TemplateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Das geänderte Template-Element.
		/// </summary>
		public Templates.Template Template { get; }
		/// <summary>
		/// Der Typ der Änderung (Move, Resize, Delete, Add, ZIndex).
		/// </summary>
		public ChangeType ChangeType { get; }

		/// <summary>
		/// Template is stored as given; a null value is not rejected.
		/// </summary>
		public TemplateChangedEventArgs(Templates.Template template, ChangeType changeType)
		{
			Template = template;
			ChangeType = changeType;
		}
	}

	/// <summary>
	/// Typ der Änderung am Template-Element.
	/// </summary>
	public enum ChangeType
	{
		/// <summary>
		/// Kind of change reported alongside the template so receivers can react per case.
		/// </summary>
		Move,
		Resize,
		Delete,
		Add,
		ZIndex
	}
}
