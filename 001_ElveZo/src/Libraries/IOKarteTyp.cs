/*
 * Defines IOKarteTyp with two members, BE = 1 and DA = 2. Neither is 0, so a default IOKarteTyp
 * value matches no named member.
 */
#pragma warning disable // disable all warnings

using System.Drawing.Printing;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Security.Cryptography;
using Printing = System.Drawing.Printing;
using static System.Net.Mime.MediaTypeNames;
using WinPrint = System.Drawing.Printing;
using ElveZo.Templates;

#pragma warning disable

namespace ElveZo.Libraries {
    public enum IOKarteTyp {
        BE = 1,
        DA = 2,
    }
}
