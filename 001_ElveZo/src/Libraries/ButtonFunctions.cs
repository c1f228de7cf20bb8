/*
 * Lists the actions a button can have, each tagged with a Name attribute that holds a German
 * display label and "*".
 */
using System.Windows;
using System.Windows.Ink;

#pragma warning disable

namespace ElveZo.Libraries {
    public enum ButtonFunctions {
        [Name("Keine Funktion", "*")]
        None = 1,

        [Name("Render Vorschau", "*")]
        RenderPreview = 2,

        [Name("Drucken (mit Countdown)", "*")]
        Print = 3,
    }
}
