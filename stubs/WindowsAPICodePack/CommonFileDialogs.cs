// Stand-in for Microsoft.WindowsAPICodePack.Dialogs (Windows API Code Pack), which no package
// registry serves. It offers only what Konfiguration's import menu calls and hands on to Windows
// Forms: a file is picked with OpenFileDialog, a folder (IsFolderPicker) with FolderBrowserDialog.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonFileDialogFilter
    {
        public string DisplayName { get; }
        public string ExtensionList { get; }

        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            ExtensionList = extensionList;
        }

        /// <summary>The filter in OpenFileDialog's form, e.g. "Zip|*.zip".</summary>
        public override string ToString()
        {
            var patterns = ExtensionList.Split(',', ';').Select(x => x.Trim().TrimStart('*', '.')).Where(x => x.Length > 0).Select(x => "*." + x);
            return DisplayName + "|" + string.Join(";", patterns);
        }
    }

    public class CommonOpenFileDialog
    {
        public string Title { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool IsFolderPicker { get; set; }
        /// <summary>
        /// FileName stays null here until a dialog ends with Ok, whereas the Code Pack throws
        /// InvalidOperationException when it is read without a selection.
        /// </summary>
        public string FileName { get; private set; }
        public ICollection<CommonFileDialogFilter> Filters { get; } = new List<CommonFileDialogFilter>();

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog() { Description = Title, UseDescriptionForTitle = true, ShowNewFolderButton = true })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }

            // CheckFileExists follows EnsurePathExists here, while the Code Pack has a separate
            // EnsureFileExists property.
            using (var fileDialog = new OpenFileDialog() { Title = Title, CheckPathExists = EnsurePathExists, CheckFileExists = EnsurePathExists })
            {
                fileDialog.Filter = string.Join("|", Filters.Select(x => x.ToString()));
                if (fileDialog.ShowDialog() != DialogResult.OK)
                    return CommonFileDialogResult.Cancel;
                FileName = fileDialog.FileName;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
