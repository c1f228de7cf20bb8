using System.Windows.Controls;

namespace ElveZo;

/// <summary>
/// Interaction logic for Warning.xaml
/// </summary>
public partial class Warning : Label
{
    /// <summary>
    /// The message is shown as the label's content.
    /// </summary>
    public Warning(string message)
    {
        this.InitializeComponent();
        this.Content = message;
    }
}
