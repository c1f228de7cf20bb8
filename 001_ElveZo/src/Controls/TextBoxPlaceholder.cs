/*
 * Shows Placeholder as the real Text when the box is blank at handle creation or on losing focus,
 * and clears Text on focus when it equals Placeholder, so the placeholder is part of Text.
 */
using System;
using System.Windows.Forms;

namespace ElveZo.Controls
{
  public class TextBoxPlaceholder : TextBox
  {
    public string Placeholder { get; set; }

    public TextBoxPlaceholder() : base()
    {
      this.GotFocus += TextBoxPlaceholder_GotFocus;
      this.LostFocus += TextBoxPlaceholder_LostFocus;
      this.HandleCreated += TextBoxPlaceholder_LostFocus;
    }

    private void TextBoxPlaceholder_LostFocus(object sender, EventArgs e)
    {
      if (string.IsNullOrWhiteSpace(Text))
        Text = Placeholder;
    }

    private void TextBoxPlaceholder_GotFocus(object sender, EventArgs e)
    {
      if (Text.Equals(Placeholder))
      {
        Text = "";
      }
    }
  }
}
