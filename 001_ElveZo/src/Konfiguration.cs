/*
 * Provides the settings window where design templates and program-wide options are edited,
 * previewed and saved. At construction the templates come from DesignTemplate.LoadFromDirectory
 * and the general options from GeneralOptions.Load. One template at a time is shown in the
 * settings tabs. Each edit passes through HandleDataChanged: StoreActiveTemplate writes the
 * controls back into Templates via FromView, and the main window receives the result through
 * ApplyConfiguration. The _preventFrontEndUpdate flag suppresses that write-back while
 * ShowTemplate fills the controls. Printer combo boxes pair each item index with an entry in an
 * index-keyed dictionary. Previews render on their own thread, and a cancellation token lets only
 * the newest render reach the preview window.
 */
using ElveZo.Controls;
using ElveZo.Libraries;
using ElveZo.Templates;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;
using Clipboard = System.Windows.Forms.Clipboard;
using ComboBox = System.Windows.Forms.ComboBox;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using FontDialog = System.Windows.Forms.FontDialog;
using FontStyle = System.Drawing.FontStyle;
using Image = System.Drawing.Image;
using Label = System.Windows.Forms.Label;
using Orientation = System.Windows.Forms.Orientation;
using Panel = System.Windows.Forms.Panel;
using PictureBox = System.Windows.Forms.PictureBox;
using Point = System.Drawing.Point;
using TabControl = System.Windows.Forms.TabControl;
using TextBox = System.Windows.Forms.TextBox;
using Timer = System.Windows.Forms.Timer;
using ToolTip = System.Windows.Forms.ToolTip;

namespace ElveZo {
    /// <summary>
    /// A Form holding the edit state for every template in memory. Nothing is written to disk until
    /// btnSave_Click, or until the export and import menu items run.
    /// </summary>
    public class Konfiguration : Form {
        public const string WEBCAM_IDENT = "Webcam";
        public const string LABEL_IDENT = "Label";
        public const string TEXT_IDENT = "Text";
        public const string BUZZER_IDENT = "Buzzer";

        public const string TOP_CHANGE_TEXT_IDENT = "TopChangeText";
        public const string BOTTOM_CHANGE_TEXT_IDENT = "BottomChangeText";

        public const string BACKGROUND_IDENT = "Background";
        public const string FOREGROUND_IDENT = "Foreground";

        private TabControl tabControl1;
        private TabPage tpTemplates;
        private Button btnRemoveTemplate;
        private Button btnAddTemplate;
        private TreeView tvDesigns;
        private Button btnSave;
        private Button btnAbort;
        private Label lblTemplateNameDisplay;
        private Button btnPreview;
        private TabPage tpMainGeneral;
        private CheckBox chkShowScreenSaver;
        private Label lblScreenSaverIdleTime;
        private NumericUpDown nudScreenSaverIdleTime;
        private GroupBox gbScreenSaver;
        private CheckBox chkShowMainBackground;
        private GroupBox gbMainBackground;
        private Label lblMainBackground;
        private TextBox tbMainBackground;
        private Button btnMainBackground;
        private BackgroundSettingsControl bscGeneral;
        private CheckBox chkShowPreviewBorders;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel tslStatusText;
        private GroupBox gbAuthentication;
        private Label lblNewPasswordConfirm;
        private Label lblNewPassword;
        private Label lblCurrentPassword;
        private Button btnSavePassword;
        private TextBox tbNewPasswordConfirm;
        private TextBox tbNewPassword;
        private TextBox tbCurrentPassword;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel tslPrinterData;
        private TabControl tcTemplateSettings;
        private TabPage tpGeneral;
        private GroupBox gbDisplayLikeLabel;
        private Label lblDisplayLikeLabelScale;
        private NumericUpDownWithUnit nudDisplayLikeLabelScale;
        private GroupBox gbDisplayOffset;
        private Label lblDisplayOffsetY;
        private NumericUpDownWithUnit nudDisplayOffsetY;
        private Label lblDisplayOffsetX;
        private NumericUpDownWithUnit nudDisplayOffsetX;
        private CheckBox chkDisplayLikeLabel;
        private GroupBox gbLoadingScreen;
        private BackgroundSettingsControl loadingSettings;
        private GroupBox gbPreviewImage;
        private Label lblPreviewImage;
        private Button btnPreviewImage;
        private TextBox tbPreviewImage;
        private GroupBox gbTemplateBackground;
        private BackgroundSettingsControl bscDisplayTemplate;
        private Label lblName;
        private TextBox tbName;
        private TabPage tpDisplay;
        private LayerControl layerControlDisplay;
        private TabPage tpLabel;
        private LayerControl layerControlLabel;
        private TabPage tabPrint;
        private Label lblHPGL;
        private Button btnSelectHPGL;
        private TextBox tbHPGLPath;
        private Label lblPrintPaperResolution;
        private System.Windows.Forms.ComboBox cbPrintPaperResolution;
        private Label lblPrintPaperSize;
        private System.Windows.Forms.ComboBox cbPrintPaperSize;
        private CheckBox chkPrintHPGL;
        private Label lblPrinter;
        private System.Windows.Forms.ComboBox cbPrinter;
        private ImageTemplateControl sliderPreviousImageTemplate;
        private ImageTemplateControl sliderNextImageTemplate;
        private CheckBox chkShowTemplateNames;
        private GroupBox gbHPGL;
        private GroupBox gbPrinter;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem lizenzToolStripMenuItem;
        private ToolStripMenuItem lizenzAktivierenToolStripMenuItem;
        private ToolStripMenuItem lizenzinformationenToolStripMenuItem;
        private ToolStripMenuItem konfigurationToolStripMenuItem;
        private ToolStripMenuItem exportierenToolStripMenuItem;
        private ToolStripMenuItem importierenToolStripMenuItem;
        private CheckBox chkPrintLandscape;
        private RadioButton rbtnLoadingScreenMovieImage;
        private RadioButton rbtnLoadingScreenAnimation;
        private RadioButton rbtnLoadingScreenNone;
        private CheckBox chkPrintRotate90Degrees;
        private ToolStripMenuItem lizenzAktualisierenToolStripMenuItem;

        public static string LizenzRegistryKey {
            get => "SOFTWARE\\ElveZo";
        }
        public static string PurchaseLink {
            get => "https://vendor.example";
        }

        public static double LowMaterials {
            get {
                return 0;
            }
        }
        /// <summary>
        /// Entries are kept in the same order as the tvDesigns nodes, because BuildTemplateTree
        /// adds one node per entry in list order. A clicked node's Index therefore doubles as the
        /// list index.
        /// </summary>
        public List<DesignTemplate> Templates { get; set; } = new List<DesignTemplate>();

        /// <summary>
        /// -1 means no template is selected. StoreActiveTemplate and GetActiveTemplate both test
        /// for values &gt;= 0 before indexing Templates.
        /// </summary>
        private int selectedTemplate = -1;
        public int SelectedTemplate {
            get {
                return selectedTemplate;
            }
            // The order matters. The view is stored into the old index first, and only then does
            // the index change and the new template get shown. Swapping these steps would write
            // the previous template's controls into the newly selected slot.
            set {
                StoreActiveTemplate();
                selectedTemplate = value;
                ShowTemplate();
            }
        }
        public MainWindow Window { get; set; }
        /// <summary>
        /// While this is true, HandleDataChanged does nothing. The constructor and ShowTemplate set
        /// it while they assign controls in code, so half-filled controls are neither stored nor
        /// pushed to the main window.
        /// </summary>
        private bool _preventFrontEndUpdate = false;

        /// <summary>
        /// Maps each cbPrinter item index to its printer name. PopulatePrinters fills it using the
        /// index that Items.Add returns, so the keys run 0..n-1 in step with the combo box.
        /// </summary>
        public Dictionary<int, string> Printers { get; set; } = new Dictionary<int, string>();
        /// <summary>
        /// Set for the whole of LoadPrinterData. It blocks a nested call, and the preview thread
        /// polls it before reading the printer combo boxes.
        /// </summary>
        private bool _isPrinterLoading { get; set; } = false;
        /// <summary>
        /// Both dictionaries map combo item indices to the objects behind the displayed text. They
        /// are cleared together with their combo's Items, so FromView can look up SelectedIndex
        /// directly.
        /// </summary>
        private Dictionary<int, PaperSize> _paperSizes = new Dictionary<int, PaperSize>();
        private Dictionary<int, PrinterResolution> _printerResolutions = new Dictionary<int, PrinterResolution>();
        /// <summary>
        /// One preview window is reused across renders. Preview and HandlePrintDataChanged dispose
        /// of or drop it once it is no longer visible.
        /// </summary>
        private PreviewForm preview { get; set; } = null;
        /// <summary>
        /// A new source is created for each preview request. Cancelling the previous one stops an
        /// older render from reaching the UI.
        /// </summary>
        CancellationTokenSource cancellationTokenSource = null;
        private System.ComponentModel.IContainer components = null;

        public Konfiguration(MainWindow window) {
            // Held true until the end of the constructor, so that control values set during setup
            // are not treated as user edits.
            _preventFrontEndUpdate = true;
            Application.EnableVisualStyles();
            Window = window;
            InitializeComponent();
            Load += Konfiguration_Load;
            // NumericUpDown throws when Value is set outside Minimum..Maximum, and its default
            // Maximum is 100. Raising the Maximum here, before InitializeView loads an idle time,
            // keeps values above 100 seconds from throwing.
            nudScreenSaverIdleTime.Maximum = int.MaxValue;
            InitializeView();
            tslStatusText.Text = string.Empty;
            tslPrinterData.Text = string.Empty;

            // Any change to the display layers is mirrored into the label layer control, so both
            // tabs list the same layers.
            layerControlDisplay.DataChanged += (s, e) => {
                layerControlLabel.SetLayers(layerControlDisplay.Layers);
                HandleDataChanged(s, e);
            };
            layerControlLabel.DataChanged += (s, e) => {
                // Neue Ebenen erhalten die Datenquellen; SetLayers behält die Auswahl und meldet keine Änderung
                layerControlLabel.SetLayers(layerControlDisplay.Layers);
                // SetLayers may have replaced the label layer controls. The display-like-label
                // visibility rules are applied to them again.
                UpdatePrintLayers();
                HandleDataChanged(s, e);
            };
            bscDisplayTemplate.DataChanged += HandleDataChanged;
            bscGeneral.DataChanged += HandleDataChanged;

            cbPrintPaperResolution.SelectedIndexChanged += HandlePrintDataChanged;
            cbPrintPaperSize.SelectedIndexChanged += HandlePrintDataChanged;

            // Changes to the general options also go through HandleDataChanged, which sends
            // GetGeneralOptions to the main window along with the active template.
            chkShowScreenSaver.CheckedChanged += HandleDataChanged;
            chkShowMainBackground.CheckedChanged += HandleDataChanged;

            nudScreenSaverIdleTime.ValueChanged += HandleDataChanged;

            cbPrinter.DropDown += HandleComboBoxDropDown;
            cbPrintPaperResolution.DropDown += HandleComboBoxDropDown;
            cbPrintPaperSize.DropDown += HandleComboBoxDropDown;

            chkDisplayLikeLabel.CheckedChanged += HandleDataChanged;
            nudDisplayOffsetX.ValueChanged += HandleDataChanged;
            // Offsets may be negative. The default Minimum of 0 would make ShowTemplate throw for
            // a template offset such as -20.
            nudDisplayOffsetX.Minimum = int.MinValue;
            nudDisplayOffsetX.Maximum = int.MaxValue;
            nudDisplayOffsetY.ValueChanged += HandleDataChanged;
            nudDisplayOffsetY.Minimum = int.MinValue;
            nudDisplayOffsetY.Maximum = int.MaxValue;
            // The designer sets Minimum to 1, so the scale field accepts 1% and up. The Maximum is
            // raised so that a template scale above 100% can be assigned.
            nudDisplayLikeLabelScale.Maximum = int.MaxValue;
            nudDisplayLikeLabelScale.ValueChanged += HandleDataChanged;
            sliderNextImageTemplate.DataChanged += HandleDataChanged;
            sliderPreviousImageTemplate.DataChanged += HandleDataChanged;
            chkShowTemplateNames.CheckedChanged += HandleDataChanged;

            // This checkbox has two handlers. HandleDataChanged was subscribed first and runs
            // first, and then UpdatePrintLayers toggles the layer editors.
            chkDisplayLikeLabel.CheckedChanged += ChkDisplayLikeLabel_CheckedChanged;
            rbtnLoadingScreenAnimation.CheckedChanged += LoadingScreenType_CheckedChanged;
            rbtnLoadingScreenMovieImage.CheckedChanged += LoadingScreenType_CheckedChanged;
            rbtnLoadingScreenNone.CheckedChanged += LoadingScreenType_CheckedChanged;

            _preventFrontEndUpdate = false;
            // Called after the controls exist, because the validation lambdas read their current
            // state each time validation runs.
            AddValidation();
        }

        /// <summary>
        /// Only the image/film choice uses the loadingSettings control. Choosing None or Animation
        /// disables it, and the stored settings are kept.
        /// </summary>
        private void LoadingScreenType_CheckedChanged(object sender, EventArgs e) {
            loadingSettings.Enabled = rbtnLoadingScreenMovieImage.Checked;
        }

        private void ChkDisplayLikeLabel_CheckedChanged(object sender, EventArgs e) {
            UpdatePrintLayers();
        }

        /// <summary>
        /// Adjusts each label layer editor to the display-like-label checkbox. When the box is
        /// checked, display settings are shown and the binding source is hidden. When it is
        /// unchecked, the binding source appears only for controls in Drucken mode. Webcam layers
        /// also get their remove option shown or hidden with the checkbox.
        /// </summary>
        private void UpdatePrintLayers() {
            foreach (var layer in layerControlLabel.Layers) {
                if (layer.Control is TextTemplateControl textControl) {
                    textControl.ShowDisplaySettings(chkDisplayLikeLabel.Checked);
                    textControl.ShowBindingSource(!chkDisplayLikeLabel.Checked && textControl.Modus == KonfigurationsModus.Drucken);
                }
                else if (layer.Control is WebcamTemplateControl webCamControl) {
                    webCamControl.ShowDisplaySettings(chkDisplayLikeLabel.Checked);
                    webCamControl.ShowRemoveWebcam(chkDisplayLikeLabel.Checked);
                    webCamControl.ShowBindingSource(!chkDisplayLikeLabel.Checked && webCamControl.Modus == KonfigurationsModus.Drucken);
                }
            }
        }

        /// <summary>
        /// Registers a rule and a message on each label. btnSave_Click later runs ValidateChildren
        /// and collects the failing messages through FormsExtension.GetAllErrors. Each lambda reads
        /// the controls at validation time, not at registration.
        /// </summary>
        public void AddValidation() {
            lblMainBackground.AddValidation(() => {
                if (chkShowMainBackground.Checked) {
                    return !string.IsNullOrWhiteSpace(tbMainBackground.Text);
                }
                return true;
            }, "Es muss ein Hintergrundbild ausgewählt werden");
            lblHPGL.AddValidation(() => {
                if (chkPrintHPGL.Checked) {
                    return !string.IsNullOrWhiteSpace(tbHPGLPath.Text);
                }
                return true;
            }, "Es muss eine Plotter Datei ausgewählt werden");
            // Fails when no printer is selected, when the selected name is blank, or when that
            // name is no longer among the installed printers at save time.
            lblPrinter.AddValidation(() => {
                if (cbPrinter.SelectedItem != null) {
                    string s = cbPrinter.SelectedItem.ToString();
                    if (!string.IsNullOrWhiteSpace(s)) {
                        return System.Drawing.Printing.PrinterSettings.InstalledPrinters.Cast<string>().Contains(s);
                    }
                    return false;
                }
                return false;
            }, "Es muss ein Drucker ausgewählt werden");
            lblPrintPaperResolution.AddValidation(() => {
                return cbPrintPaperResolution.SelectedIndex >= 0;
            }, "Es muss eine Druckauflösung gewählt werden");
            lblPrintPaperSize.AddValidation(() => {
                return cbPrintPaperSize.SelectedIndex >= 0;
            }, "Es muss eine Druckgröße gewählt werden");
        }

        /// <summary>
        /// Shared DropDown handler for the three printer combo boxes. It widens the open list to
        /// fit its longest entry.
        /// </summary>
        private void HandleComboBoxDropDown(object sender, EventArgs e) {
            AutoSizeDropDown((System.Windows.Forms.ComboBox)sender);
        }



        /// <summary>
        /// Reloads all templates from storage and clears the selection display. It then reads the
        /// general options back from GeneralOptions.Load. The constructor calls it, and so do
        /// delete, export and import, each after resetting selectedTemplate to -1.
        /// </summary>
        public void InitializeView() {
            Templates.Clear();
            Templates = DesignTemplate.LoadFromDirectory().ToList();
            tcTemplateSettings.Visible = false;
            BuildTemplateTree();
            lblTemplateNameDisplay.Text = "Template: Kein Template ausgewählt!";

            // Changing the printer refills the paper size and resolution lists through
            // UpdateSelectedPrinter.
            cbPrinter.SelectedIndexChanged += CbPrinter_SelectedIndexChanged;

            LoadGeneralOptions(GeneralOptions.Load());
        }

        private void CbPrinter_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateSelectedPrinter();
        }

        /// <summary>
        /// Fills every template control under _preventFrontEndUpdate, then pushes the template once
        /// to the main window. The paper and resolution lists depend on the printer, so they are
        /// emptied first and LoadPrinterData refills them.
        /// </summary>
        public void ShowTemplate(DesignTemplate template) {
            _preventFrontEndUpdate = true;
            cbPrintPaperResolution.Items.Clear();
            cbPrintPaperSize.Items.Clear();
            _paperSizes.Clear();
            _printerResolutions.Clear();

            lblTemplateNameDisplay.Text = "Template: " + template.Name;
            tcTemplateSettings.Visible = true;
            tcTemplateSettings.Enabled = true;
            chkPrintLandscape.Checked = template.PrintLandscape;
            chkPrintRotate90Degrees.Checked = template.PrintRotate90Degrees;
            // DisplayScale is stored as a fraction and shown as a percentage, for example 0.75
            // becomes 75. It must land within 1..int.MaxValue or the assignment throws.
            nudDisplayLikeLabelScale.Value = (decimal)(template.DisplayScale * 100);
            // Status data for the template's printer name. A null result leaves the printer status
            // label empty.
            var data = template.Printer.GetData();
            // Any value other than Animation or Movie_Image selects the None radio button.
            switch (template.LoadingScreenType) {
                case LoadingScreenType.None:
                    rbtnLoadingScreenNone.Checked = true;
                    break;
                case LoadingScreenType.Animation:
                    rbtnLoadingScreenAnimation.Checked = true;
                    break;
                case LoadingScreenType.Movie_Image:
                    rbtnLoadingScreenMovieImage.Checked = true;
                    break;
                default:
                    rbtnLoadingScreenNone.Checked = true;
                    break;
            }
            if (data != null) {
                List<string> values = new List<string>();
                values.Add(data.Printer.Driver.DriverName);
                if (data.InkDataSupplied) {
                    // The p0 format renders the fraction as a whole percentage, for example 0.42
                    // becomes 42 %, following the current culture.
                    values.Add(string.Format("Tinte: {0:p0}", data.InkPercentage));
                }
                if (data.MediaDataSupplied) {
                    values.Add(string.Format("Material: {0:p0}", data.MediaPercentage));
                }
                // The parts are joined with " | ", for example the driver name followed by "Tinte:
                // 42 %" and "Material: 10 %" when both are supplied.
                tslPrinterData.Text = string.Join(" | ", values);
            }
            else {
                tslPrinterData.Text = string.Empty;
            }
            tbName.Text = template.Name;
            tbHPGLPath.Text = template.HPGLPath;
            chkPrintHPGL.Checked = template.UseHpgl;
            tbPreviewImage.Text = template.PreviewImage;
            chkDisplayLikeLabel.Checked = template.DisplayLikeLabel;
            nudDisplayOffsetX.Value = template.DisplayOffset.X;
            nudDisplayOffsetY.Value = template.DisplayOffset.Y;
            loadingSettings.ApplySettings(template.LoadingSettings);

            // Both layer editors share the template as their base before loading their own layer
            // lists.
            layerControlDisplay.BaseTemplate = template;
            layerControlLabel.BaseTemplate = template;
            layerControlDisplay.LoadTemplates(template.DisplayTemplates);
            layerControlLabel.LoadTemplates(template.PrintTemplates);

            // After both lists are loaded, the label editor is aligned with the display layers and
            // its editors are switched to the display-like-label state.
            layerControlLabel.SetLayers(layerControlDisplay.Layers);
            UpdatePrintLayers();


            bscDisplayTemplate.Settings = template.Background;
            // Rebuilds the printer list and selects the template's stored printer, paper size and
            // resolution. The combo events this triggers are ignored by HandleDataChanged because
            // the flag is still set.
            LoadPrinterData(template);
            CheckPrinterData(template);
            _preventFrontEndUpdate = false;
            // The template is sent to the main window as loaded, not as re-read by FromView.
            Window.ApplyConfiguration(template, GetGeneralOptions());
        }

        /// <summary>
        /// A selection outside 0..Count-1, including -1, only hides the settings tabs and leaves
        /// their controls as they were.
        /// </summary>
        public void ShowTemplate() {
            if (SelectedTemplate >= 0 && SelectedTemplate < Templates.Count) {
                ShowTemplate(Templates[SelectedTemplate]);
            }
            else {
                tcTemplateSettings.Visible = false;
            }
        }


        /// <summary>
        /// Builds a new DesignTemplate from the current control values. Identifier is never set
        /// here, which is why StoreActiveTemplate copies it over from the entry it replaces.
        /// </summary>
        public DesignTemplate FromView() {
            // A paper size or resolution index of -1 stores null. The scale reverses ShowTemplate:
            // a field value of 75 becomes DisplayScale 0.75.
            DesignTemplate result = new DesignTemplate() {
                Name = tbName.Text,
                Printer = cbPrinter.SelectedItem == null ? string.Empty : cbPrinter.SelectedItem.ToString(),
                PaperSize = cbPrintPaperSize.SelectedIndex == -1 ? null : _paperSizes[cbPrintPaperSize.SelectedIndex],
                Resolution = cbPrintPaperResolution.SelectedIndex == -1 ? null : _printerResolutions[cbPrintPaperResolution.SelectedIndex],
                HPGLPath = tbHPGLPath.Text,
                UseHpgl = chkPrintHPGL.Checked,
                Background = bscDisplayTemplate.GetSettings(),
                PreviewImage = tbPreviewImage.Text,
                LoadingSettings = loadingSettings.GetSettings(),
                DisplayLikeLabel = chkDisplayLikeLabel.Checked,
                DisplayOffset = new System.Drawing.Point((int)nudDisplayOffsetX.Value, (int)nudDisplayOffsetY.Value),
                DisplayScale = (float)nudDisplayLikeLabelScale.Value / 100,
                PrintLandscape = chkPrintLandscape.Checked,
                PrintRotate90Degrees = chkPrintRotate90Degrees.Checked,
            };
            // When none of the radio buttons is checked, the result is None.
            if (rbtnLoadingScreenMovieImage.Checked) {
                result.LoadingScreenType = LoadingScreenType.Movie_Image;
            }
            else if (rbtnLoadingScreenAnimation.Checked) {
                result.LoadingScreenType = LoadingScreenType.Animation;
            }
            else {
                result.LoadingScreenType = LoadingScreenType.None;
            }
            // The layer templates are appended to the lists that the new DesignTemplate starts
            // with.
            result.DisplayTemplates.AddRange(layerControlDisplay.GetTemplates());
            result.PrintTemplates.AddRange(layerControlLabel.GetTemplates());
            // Replaces the printer text with the name stored for the selected index. With
            // SelectedIndex -1 there is no key, and the empty string from above remains.
            if (Printers.ContainsKey(cbPrinter.SelectedIndex)) {
                result.Printer = Printers[cbPrinter.SelectedIndex];
            }
            return result;
        }

        /// <summary>
        /// Returns at once while another load is running. PopulatePrinters selects index 0, which
        /// fires CbPrinter_SelectedIndexChanged and fills the size and resolution lists for the
        /// first printer. Selecting the template's printer fires it again for that printer, and
        /// only then are the stored size and resolution looked up.
        /// </summary>
        public void LoadPrinterData(DesignTemplate template) {
            if (_isPrinterLoading) return;
            _isPrinterLoading = true;
            PopulatePrinters();
            // Items are compared by exact text with the stored name. With no match the selection
            // stays at index 0, the first installed printer.
            if (!string.IsNullOrWhiteSpace(template.Printer)) {
                for (int i = 0; i < cbPrinter.Items.Count; i++) {
                    if (cbPrinter.Items[i].ToString() == template.Printer) {
                        cbPrinter.InvokeIfRequired(() => {
                            cbPrinter.SelectedIndex = i;
                        });
                        break;
                    }
                }
            }

            // A paper size matches only when height, width, name, Kind and RawKind are all equal.
            // The loop stops at the first match.
            if (template.PaperSize != null) {
                for (int i = 0; i < cbPrintPaperSize.Items.Count; i++) {
                    if (_paperSizes.ContainsKey(i)) {
                        PaperSize ps = _paperSizes[i];
                        if (ps.Height == template.PaperSize.Height &&
                            ps.Width == template.PaperSize.Width &&
                            ps.PaperName == template.PaperSize.PaperName &&
                            ps.Kind == template.PaperSize.Kind &&
                            ps.RawKind == template.PaperSize.RawKind) {
                            cbPrintPaperSize.InvokeIfRequired(() => {
                                cbPrintPaperSize.SelectedIndex = i;
                            });
                            break;
                        }
                    }
                }
            }
            // A resolution matches on X, Y and Kind. Every match is selected in turn, so the last
            // matching entry stays selected.
            if (template.Resolution != null) {
                for (int i = 0; i < cbPrintPaperResolution.Items.Count; i++) {
                    if (_printerResolutions.ContainsKey(i)) {
                        PrinterResolution res = _printerResolutions[i];
                        if (res.X == template.Resolution.X &&
                            res.Y == template.Resolution.Y &&
                            res.Kind == template.Resolution.Kind) {
                            cbPrintPaperResolution.InvokeIfRequired(() => {
                                cbPrintPaperResolution.SelectedIndex = i;
                            });
                        }
                    }
                }
            }
            _isPrinterLoading = false;
        }

        /// <summary>
        /// Items.Add returns the new item's index, which becomes the dictionary key, so Printers
        /// lines up with cbPrinter. The first printer is selected when any exist, and this fires
        /// the selection handler.
        /// </summary>
        public void PopulatePrinters() {
            Printers.Clear();
            cbPrinter.Items.Clear();
            foreach (string printer in PrinterSettings.InstalledPrinters) {
                cbPrinter.InvokeIfRequired(() => {
                    Printers.Add(cbPrinter.Items.Add(printer), printer);
                });
            }
            if (cbPrinter.Items.Count > 0) {
                cbPrinter.InvokeIfRequired(() => {
                    cbPrinter.SelectedIndex = 0;
                });
            }
        }

        /// <summary>
        /// Reads the driver's paper sizes and resolutions for the selected printer and rebuilds
        /// both combo boxes and their dictionaries. The first entry of each list is selected.
        /// </summary>
        public void UpdateSelectedPrinter() {
            // Precondition: cbPrinter has a selection present in Printers. An index of -1 is not a
            // key, and the lookup would throw.
            string printer = Printers[cbPrinter.SelectedIndex];
            PrinterSettings settings = new PrinterSettings() { PrinterName = printer };

            cbPrintPaperSize.InvokeIfRequired(() => {
                cbPrintPaperSize.Items.Clear();
            });
            _paperSizes.Clear();
            foreach (PaperSize size in settings.PaperSizes) {
                cbPrintPaperSize.InvokeIfRequired(() => {
                    // PaperSize dimensions are in hundredths of an inch, so they are divided by
                    // 100. For example, 827 x 1169 is shown as "A4 (8.27'' X 11.69'')".
                    _paperSizes.Add(cbPrintPaperSize.Items.Add($"{size.PaperName} ({size.Width / 100f}'' X {size.Height / 100f}'')"), size);
                });
            }
            if (cbPrintPaperSize.Items.Count > 0) {
                cbPrintPaperSize.InvokeIfRequired(() => {
                    cbPrintPaperSize.SelectedIndex = 0;
                });
            }

            cbPrintPaperResolution.InvokeIfRequired(() => {
                cbPrintPaperResolution.Items.Clear();
            });
            _printerResolutions.Clear();
            foreach (PrinterResolution res in settings.PrinterResolutions) {
                // Only entries with positive X and Y are listed. The label is shortened when both
                // match: 600x600 shows as "600DPI", and 600x300 as "600DPI X 300DPI".
                if (res.X > 0 && res.Y > 0) {
                    string toDisplay = $"{res.X}DPI X {res.Y}DPI";
                    if (res.X == res.Y) {
                        toDisplay = $"{res.X}DPI";
                    }
                    cbPrintPaperResolution.InvokeIfRequired(() => {
                        _printerResolutions.Add(cbPrintPaperResolution.Items.Add(toDisplay), res);
                    });
                }
            }
            if (cbPrintPaperResolution.Items.Count > 0) {
                cbPrintPaperResolution.InvokeIfRequired(() => {
                    cbPrintPaperResolution.SelectedIndex = 0;
                });
            }
        }

        /// <summary>
        /// Adds one root node per template in list order. This is what lets
        /// tvDesigns_NodeMouseClick use the node index as the list index.
        /// </summary>
        public void BuildTemplateTree() {
            tvDesigns.Nodes.Clear();
            for (int i = 0; i < Templates.Count; i++) {
                tvDesigns.Nodes.Add(Templates[i].Name);
            }
        }

        /// <summary>
        /// Appends an empty template and selects it. The setter first stores the current view into
        /// the previously selected slot.
        /// </summary>
        private void btnAddTemplate_Click(object sender, EventArgs e) {
            int index = Templates.Count;
            DesignTemplate template = new DesignTemplate();
            Templates.Insert(index, template);
            BuildTemplateTree();
            SelectedTemplate = index;
            ShowTemplate();
        }

        /// <summary>
        /// Every keystroke renames the list entry and rebuilds the tree, so the node text follows
        /// the name field.
        /// </summary>
        private void tbName_TextChanged(object sender, EventArgs e) {
            if (SelectedTemplate < Templates.Count) {
                Templates[SelectedTemplate].Name = tbName.Text;
                BuildTemplateTree();
                lblTemplateNameDisplay.Text = "Template: " + tbName.Text;
            }
        }

        /// <summary>
        /// Replaces the list entry with a fresh object built from the view. Code holding the old
        /// DesignTemplate instance does not see later edits.
        /// </summary>
        private void StoreActiveTemplate() {
            if (SelectedTemplate >= 0) {
                int index = SelectedTemplate;
                DesignTemplate current = Templates[index];
                DesignTemplate result = FromView();
                result.Identifier = current.Identifier;
                Templates[index] = result;
            }
        }

        /// <summary>
        /// Returns the list entry itself, or null when nothing is selected.
        /// </summary>
        private DesignTemplate GetActiveTemplate() {
            if (SelectedTemplate >= 0) {
                int index = SelectedTemplate;
                return Templates[index];
            }
            return null;
        }

        /// <summary>
        /// Errors from the form's enabled controls and from both layer editors are gathered into
        /// one list. If any exist, the messages are shown and nothing is saved. Otherwise the
        /// active template is stored and saved and then handed to the main window, and the general
        /// options are saved and applied.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e) {
            ValidateChildren(ValidationConstraints.Enabled);
            layerControlDisplay.RunValidation();
            layerControlLabel.RunValidation();
            List<string> errors = FormsExtension.GetAllErrors();
            if (errors.Count > 0) {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Beim speichern sind Fehler aufgetreten:");
                foreach (string error in FormsExtension.GetAllErrors()) {
                    sb.AppendLine("- " + error);
                }
                MessageBox.Show(sb.ToString(), "Fehler beim speichern der Einstellungen", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else {
                if (selectedTemplate >= 0) {
                    StoreActiveTemplate();
                    var activeTemplate = Templates[SelectedTemplate];
                    activeTemplate.Save();
                    Window.SaveTemplate(activeTemplate);
                }
                BuildTemplateTree();
                GeneralOptions options = GetGeneralOptions();
                // ToList enumerates the sequence Save returns to its end, and the list itself is
                // discarded.
                options.Save().ToList();
                Window.UpdateGeneralOptions(options);
                MessageBox.Show("Einstellungen wurden erfolgreich gespeichert", "Speichern", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void btnPreview_Click(object sender, EventArgs e) {
            Preview();
        }

        /// <summary>
        /// Does nothing without a selection. The active view is stored first. Rendering then runs
        /// on a worker thread, and only its final UI update is marshalled back with Invoke.
        /// </summary>
        public void Preview() {
            if (SelectedTemplate < 0) return;
            StoreActiveTemplate();
            DesignTemplate tpl = FromView();
            // Runs on the UI thread from the worker, after any wait for the printers. It re-reads
            // the view so that combo selections changed by a printer reload are included.
            Action makeTemplate = () => { tpl = FromView(); };

            if (tpl != null) {
                tslStatusText.Text = "Vorschau wird generiert...";
                // A render still running for an earlier preview is cancelled, so it cannot
                // overwrite this one
                cancellationTokenSource?.Cancel();
                // Each worker captures its own token, so cancelling this source later affects only
                // this render.
                cancellationTokenSource = new CancellationTokenSource();
                CancellationToken token = cancellationTokenSource.Token;
                // run preview on another thread to free UI
                var thread = new Thread(() => {
                    // FromView reads the paper and resolution dictionaries that LoadPrinterData
                    // rebuilds. The worker polls every 10 ms until the load has finished.
                    if (_isPrinterLoading) {
                        tslStatusText.Text = "Warte bis Drucker fertig geladen sind...";
                        while (_isPrinterLoading) {
                            Thread.Sleep(10);
                        }
                        tslStatusText.Text = "Drucker wurden geladen, Vorschau wird generiert...";
                    }

                    try {
                        FormsExtension.InvokeIfRequired(this, makeTemplate);
                        Dictionary<string, object> arbitraryText = new Dictionary<string, object>();
                        // Adds sample text for each exact InputTemplate. The key is the bound
                        // identifier in label mode, or the template's own identifier when the view
                        // is shown like the label. Blank keys are skipped, and for duplicates the
                        // first entry is kept.
                        foreach (var inputTemplate in tpl.PrintTemplates.Where(x => x.GetType() == typeof(InputTemplate)).Cast<InputTemplate>()) {
                            string toUse = inputTemplate.BoundIdentifier;
                            if (chkDisplayLikeLabel.Checked) {
                                toUse = inputTemplate.Identifier;
                            }
                            if (!string.IsNullOrWhiteSpace(toUse)) {
                                if (!arbitraryText.ContainsKey(toUse))
                                    arbitraryText.Add(toUse, "BeispielText");
                            }
                        }
                        // In label mode, a print webcam takes its device settings from the display
                        // webcam that has its bound identifier. In display-like-label mode it uses
                        // its own settings. Without a matching webcam or identifier, no
                        // placeholder is added.
                        foreach (var webcamTemplate in tpl.PrintTemplates.Where(x => x.GetType() == typeof(WebcamTemplate)).Cast<WebcamTemplate>()) {
                            string identifier = webcamTemplate.BoundIdentifier;
                            var matches = tpl.DisplayTemplates.Where(x => x.Identifier == webcamTemplate.BoundIdentifier && x.GetType() == typeof(WebcamTemplate)).Cast<WebcamTemplate>();
                            WebcamTemplate toUse = matches.Any() ? matches.First() : null;
                            if (chkDisplayLikeLabel.Checked) {
                                identifier = webcamTemplate.Identifier;
                                toUse = webcamTemplate;
                            }

                            if (!string.IsNullOrWhiteSpace(identifier) &&
                                toUse != null) {
                                // A moniker that does not parse leaves deviceIndex at 0.
                                int.TryParse(toUse.WebcamMoniker, out int deviceIndex);
                                var capabilities = WebcamCapture.GetResolutions(deviceIndex);
                                System.Drawing.Size resolution;
                                if (capabilities.Count > 0) {
                                    VideoResolution capability;
                                    // An out-of-range ResolutionIndex falls back to the last
                                    // capability. For example, with 3 capabilities and index 5,
                                    // capabilities[2] is used. A device with no capabilities gets
                                    // 640x480.
                                    if (toUse.ResolutionIndex >= 0 && toUse.ResolutionIndex < capabilities.Count) {
                                        capability = capabilities[(toUse.ResolutionIndex)];
                                    }
                                    else {
                                        capability = capabilities[capabilities.Count - 1];
                                    }
                                    resolution = new System.Drawing.Size(capability.Width, capability.Height);
                                }
                                else {
                                    resolution = new System.Drawing.Size(640, 480);
                                }
                                if (!arbitraryText.ContainsKey(identifier))
                                    arbitraryText.Add(identifier, resolution.WebcamPlaceholder());
                            }
                        }
                        var img = tpl.Render(arbitraryText, false, chkShowPreviewBorders.Checked, chkDisplayLikeLabel.Checked);

                        // A render that has been cancelled ends here without touching the UI.
                        try { token.ThrowIfCancellationRequested(); } catch (Exception) { return; }
                        // Invoke blocks the worker until this delegate has run on the UI thread.
                        Invoke((MethodInvoker)delegate {
                            // Running on the UI thread

                            if (preview != null && !preview.Visible) {
                                // A preview window that still exists but is no longer visible is
                                // disposed, so a new one is created below.
                                preview.Dispose();
                                preview = null;
                            }

                            // Checked again on the UI thread, because a newer request may have
                            // cancelled this token while the Invoke was pending.
                            try { token.ThrowIfCancellationRequested(); } catch (Exception) { return; }
                            if (preview == null) {
                                preview = new PreviewForm(img, PreviewModes.Preview);
                                // Als Besitzer bleibt der Editor hinter der Vorschau
                                preview.Show(this);
                            }
                            else {
                                // A visible preview gets the new image in place, keeping its
                                // window position.
                                preview.Image = img;
                            }
                            tslStatusText.Text = "Vorschau wurde generiert";
                        });
                    }
                    catch (Exception ex) {
                        // Findet die Vorschau den Editor geschlossen, endet sie still
                        if (IsDisposed || token.IsCancellationRequested) return;
                        // Sonst steht der Fehler in der Statusleiste, statt das Programm zu beenden
                        Invoke((MethodInvoker)delegate {
                            tslStatusText.Text = "Vorschau fehlgeschlagen: " + ex.Message;
                        });
                    }
                });
                thread.Name = "Konfiguration Preview Thread";
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
        }

        /// <summary>
        /// Skipped while controls are being filled in code. With no selection, the main window
        /// receives a null template together with the current general options.
        /// </summary>
        private void HandleDataChanged(object sender, EventArgs e) {
            if (!_preventFrontEndUpdate) {
                StoreActiveTemplate();
                var activeTemplate = GetActiveTemplate();
                Window.ApplyConfiguration(activeTemplate, GetGeneralOptions());
            }
        }
        /// <summary>
        /// Handles paper size, resolution and border-toggle changes. In display-like-label mode the
        /// on-screen view depends on the print setup, so a full data change is applied. An open
        /// preview is re-rendered, and a hidden one is closed and dropped.
        /// </summary>
        private void HandlePrintDataChanged(object sender, EventArgs e) {
            if (chkDisplayLikeLabel.Checked) {
                HandleDataChanged(sender, e);
            }
            if (preview != null) {
                if (!preview.Visible) {
                    preview.Close();
                    preview = null;
                }
                else {
                    Preview();
                }
            }
        }


        /// <summary>
        /// Deletes only after confirmation. The field is reset directly rather than through the
        /// property, so the view is not stored back into the list, which InitializeView then
        /// replaces with freshly loaded templates.
        /// </summary>
        private void btnRemoveTemplate_Click(object sender, EventArgs e) {
            if (selectedTemplate > -1) {
                var activeTemplate = GetActiveTemplate();
                if (activeTemplate != null) {
                    var result = MessageBox.Show("Möchten Sie das Template " + activeTemplate.Name + " wirklich löschen?", "Sind sie sich Sicher?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes) {
                        activeTemplate.Delete();
                        selectedTemplate = -1;
                        InitializeView();
                    }
                }
            }
        }

        private void btnSelectHPGL_Click(object sender, EventArgs e) {
            OpenFileDialog openDialog = new OpenFileDialog() {
                CheckFileExists = true,
                CheckPathExists = true,
                Filter = "HPGL Datei|*.hpgl;*.plt",
            };
            if (openDialog.ShowDialog() == DialogResult.OK) {
                tbHPGLPath.Text = openDialog.FileName;
            }
        }

        /// <summary>
        /// Cancels any running render before the preview window is closed, so a late render cannot
        /// reopen one.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e) {
            cancellationTokenSource?.Cancel();
            if (preview != null) {
                preview.Close();
            }
            base.OnFormClosing(e);
        }
        /// <summary>
        /// Detaches the event handlers listed here before the base class disposes of the controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            bscDisplayTemplate.DataChanged -= HandleDataChanged;
            bscGeneral.DataChanged -= HandleDataChanged;
            layerControlDisplay.DataChanged -= HandleDataChanged;

            cbPrintPaperResolution.SelectedIndexChanged -= HandlePrintDataChanged;
            cbPrintPaperSize.SelectedIndexChanged -= HandlePrintDataChanged;

            chkShowScreenSaver.CheckedChanged -= HandleDataChanged;
            chkShowMainBackground.CheckedChanged -= HandleDataChanged;

            nudScreenSaverIdleTime.ValueChanged -= HandleDataChanged;

            cbPrinter.DropDown -= HandleComboBoxDropDown;
            cbPrintPaperResolution.DropDown -= HandleComboBoxDropDown;
            cbPrintPaperSize.DropDown -= HandleComboBoxDropDown;
            cbPrinter.SelectedIndexChanged -= CbPrinter_SelectedIndexChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree and wires the designer event handlers. Settings made here, such
        /// as the scale field's Minimum of 1, limit what ShowTemplate may assign later.
        /// </summary>
        private void InitializeComponent() {
            ElveZo.Templates.ImageTemplate imageTemplate1 = new ElveZo.Templates.ImageTemplate();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Konfiguration));
            ElveZo.Templates.ImageTemplate imageTemplate2 = new ElveZo.Templates.ImageTemplate();
            ElveZo.BackgroundSettings backgroundSettings1 = new ElveZo.BackgroundSettings();
            ElveZo.BackgroundSettings backgroundSettings2 = new ElveZo.BackgroundSettings();
            ElveZo.BackgroundSettings backgroundSettings3 = new ElveZo.BackgroundSettings();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tpMainGeneral = new System.Windows.Forms.TabPage();
            this.chkShowTemplateNames = new System.Windows.Forms.CheckBox();
            this.sliderPreviousImageTemplate = new ElveZo.ImageTemplateControl();
            this.sliderNextImageTemplate = new ElveZo.ImageTemplateControl();
            this.gbAuthentication = new System.Windows.Forms.GroupBox();
            this.lblNewPasswordConfirm = new System.Windows.Forms.Label();
            this.lblNewPassword = new System.Windows.Forms.Label();
            this.lblCurrentPassword = new System.Windows.Forms.Label();
            this.btnSavePassword = new System.Windows.Forms.Button();
            this.tbNewPasswordConfirm = new System.Windows.Forms.TextBox();
            this.tbNewPassword = new System.Windows.Forms.TextBox();
            this.tbCurrentPassword = new System.Windows.Forms.TextBox();
            this.chkShowMainBackground = new System.Windows.Forms.CheckBox();
            this.gbMainBackground = new System.Windows.Forms.GroupBox();
            this.lblMainBackground = new System.Windows.Forms.Label();
            this.tbMainBackground = new System.Windows.Forms.TextBox();
            this.btnMainBackground = new System.Windows.Forms.Button();
            this.gbScreenSaver = new System.Windows.Forms.GroupBox();
            this.bscGeneral = new ElveZo.Controls.BackgroundSettingsControl();
            this.lblScreenSaverIdleTime = new System.Windows.Forms.Label();
            this.nudScreenSaverIdleTime = new System.Windows.Forms.NumericUpDown();
            this.chkShowScreenSaver = new System.Windows.Forms.CheckBox();
            this.tpTemplates = new System.Windows.Forms.TabPage();
            this.chkShowPreviewBorders = new System.Windows.Forms.CheckBox();
            this.btnPreview = new System.Windows.Forms.Button();
            this.lblTemplateNameDisplay = new System.Windows.Forms.Label();
            this.btnRemoveTemplate = new System.Windows.Forms.Button();
            this.btnAddTemplate = new System.Windows.Forms.Button();
            this.tcTemplateSettings = new System.Windows.Forms.TabControl();
            this.tpGeneral = new System.Windows.Forms.TabPage();
            this.gbDisplayLikeLabel = new System.Windows.Forms.GroupBox();
            this.lblDisplayLikeLabelScale = new System.Windows.Forms.Label();
            this.nudDisplayLikeLabelScale = new ElveZo.Controls.NumericUpDownWithUnit();
            this.gbDisplayOffset = new System.Windows.Forms.GroupBox();
            this.lblDisplayOffsetY = new System.Windows.Forms.Label();
            this.nudDisplayOffsetY = new ElveZo.Controls.NumericUpDownWithUnit();
            this.lblDisplayOffsetX = new System.Windows.Forms.Label();
            this.nudDisplayOffsetX = new ElveZo.Controls.NumericUpDownWithUnit();
            this.chkDisplayLikeLabel = new System.Windows.Forms.CheckBox();
            this.gbLoadingScreen = new System.Windows.Forms.GroupBox();
            this.rbtnLoadingScreenMovieImage = new System.Windows.Forms.RadioButton();
            this.rbtnLoadingScreenAnimation = new System.Windows.Forms.RadioButton();
            this.rbtnLoadingScreenNone = new System.Windows.Forms.RadioButton();
            this.loadingSettings = new ElveZo.Controls.BackgroundSettingsControl();
            this.gbPreviewImage = new System.Windows.Forms.GroupBox();
            this.lblPreviewImage = new System.Windows.Forms.Label();
            this.btnPreviewImage = new System.Windows.Forms.Button();
            this.tbPreviewImage = new System.Windows.Forms.TextBox();
            this.gbTemplateBackground = new System.Windows.Forms.GroupBox();
            this.bscDisplayTemplate = new ElveZo.Controls.BackgroundSettingsControl();
            this.lblName = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.tpDisplay = new System.Windows.Forms.TabPage();
            this.layerControlDisplay = new ElveZo.Controls.LayerControl();
            this.tpLabel = new System.Windows.Forms.TabPage();
            this.layerControlLabel = new ElveZo.Controls.LayerControl();
            this.tabPrint = new System.Windows.Forms.TabPage();
            this.gbHPGL = new System.Windows.Forms.GroupBox();
            this.chkPrintHPGL = new System.Windows.Forms.CheckBox();
            this.tbHPGLPath = new System.Windows.Forms.TextBox();
            this.lblHPGL = new System.Windows.Forms.Label();
            this.btnSelectHPGL = new System.Windows.Forms.Button();
            this.gbPrinter = new System.Windows.Forms.GroupBox();
            this.chkPrintRotate90Degrees = new System.Windows.Forms.CheckBox();
            this.chkPrintLandscape = new System.Windows.Forms.CheckBox();
            this.cbPrinter = new System.Windows.Forms.ComboBox();
            this.lblPrinter = new System.Windows.Forms.Label();
            this.cbPrintPaperSize = new System.Windows.Forms.ComboBox();
            this.lblPrintPaperSize = new System.Windows.Forms.Label();
            this.lblPrintPaperResolution = new System.Windows.Forms.Label();
            this.cbPrintPaperResolution = new System.Windows.Forms.ComboBox();
            this.tvDesigns = new System.Windows.Forms.TreeView();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnAbort = new System.Windows.Forms.Button();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.tslStatusText = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tslPrinterData = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.lizenzToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lizenzAktivierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lizenzinformationenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lizenzAktualisierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.konfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl1.SuspendLayout();
            this.tpMainGeneral.SuspendLayout();
            this.gbAuthentication.SuspendLayout();
            this.gbMainBackground.SuspendLayout();
            this.gbScreenSaver.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudScreenSaverIdleTime)).BeginInit();
            this.tpTemplates.SuspendLayout();
            this.tcTemplateSettings.SuspendLayout();
            this.tpGeneral.SuspendLayout();
            this.gbDisplayLikeLabel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDisplayLikeLabelScale)).BeginInit();
            this.gbDisplayOffset.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDisplayOffsetY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDisplayOffsetX)).BeginInit();
            this.gbLoadingScreen.SuspendLayout();
            this.gbPreviewImage.SuspendLayout();
            this.gbTemplateBackground.SuspendLayout();
            this.tpDisplay.SuspendLayout();
            this.tpLabel.SuspendLayout();
            this.tabPrint.SuspendLayout();
            this.gbHPGL.SuspendLayout();
            this.gbPrinter.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tpMainGeneral);
            this.tabControl1.Controls.Add(this.tpTemplates);
            this.tabControl1.Location = new System.Drawing.Point(0, 27);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(1027, 511);
            this.tabControl1.TabIndex = 0;
            // 
            // tpMainGeneral
            // 
            this.tpMainGeneral.Controls.Add(this.chkShowTemplateNames);
            this.tpMainGeneral.Controls.Add(this.sliderPreviousImageTemplate);
            this.tpMainGeneral.Controls.Add(this.sliderNextImageTemplate);
            this.tpMainGeneral.Controls.Add(this.gbAuthentication);
            this.tpMainGeneral.Controls.Add(this.chkShowMainBackground);
            this.tpMainGeneral.Controls.Add(this.gbMainBackground);
            this.tpMainGeneral.Controls.Add(this.gbScreenSaver);
            this.tpMainGeneral.Controls.Add(this.chkShowScreenSaver);
            this.tpMainGeneral.Location = new System.Drawing.Point(4, 22);
            this.tpMainGeneral.Name = "tpMainGeneral";
            this.tpMainGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tpMainGeneral.Size = new System.Drawing.Size(1019, 485);
            this.tpMainGeneral.TabIndex = 2;
            this.tpMainGeneral.Text = "Allgemein";
            this.tpMainGeneral.UseVisualStyleBackColor = true;
            // 
            // chkShowTemplateNames
            // 
            this.chkShowTemplateNames.AutoSize = true;
            this.chkShowTemplateNames.Location = new System.Drawing.Point(828, 38);
            this.chkShowTemplateNames.Name = "chkShowTemplateNames";
            this.chkShowTemplateNames.Size = new System.Drawing.Size(159, 17);
            this.chkShowTemplateNames.TabIndex = 9;
            this.chkShowTemplateNames.Text = "Template Namen anzeigen?";
            this.chkShowTemplateNames.UseVisualStyleBackColor = true;
            // 
            // sliderPreviousImageTemplate
            // 
            this.sliderPreviousImageTemplate.CheckboxText = "Bild auf Knopf anzeigen?";
            this.sliderPreviousImageTemplate.Location = new System.Drawing.Point(229, 258);
            this.sliderPreviousImageTemplate.Modus = ElveZo.KonfigurationsModus.Anzeige;
            this.sliderPreviousImageTemplate.Name = "sliderPreviousImageTemplate";
            this.sliderPreviousImageTemplate.ReferenceHeight = ((float)(-1));
            this.sliderPreviousImageTemplate.ReferenceWidth = ((float)(-1));
            this.sliderPreviousImageTemplate.Size = new System.Drawing.Size(192, 193);
            this.sliderPreviousImageTemplate.TabIndex = 8;
            imageTemplate1.Identifier = null;
            imageTemplate1.Image = null;
            imageTemplate1.Location = new System.Drawing.PointF(0F, 0F);
            imageTemplate1.Name = null;
            imageTemplate1.Scale = 100F;
            imageTemplate1.Show = false;
            imageTemplate1.Size = new System.Drawing.SizeF(0F, 0F);
            imageTemplate1.SizingOptions = ElveZo.Templates.ImageSizingOptions.Scale;
            imageTemplate1.ZIndex = 0;
            this.sliderPreviousImageTemplate.Template = imageTemplate1;
            this.sliderPreviousImageTemplate.Title = "Slider Knopf \"Vorheriges\"";
            // 
            // sliderNextImageTemplate
            // 
            this.sliderNextImageTemplate.CheckboxText = "Bild auf Knopf anzeigen?";
            this.sliderNextImageTemplate.Location = new System.Drawing.Point(427, 258);
            this.sliderNextImageTemplate.Modus = ElveZo.KonfigurationsModus.Anzeige;
            this.sliderNextImageTemplate.Name = "sliderNextImageTemplate";
            this.sliderNextImageTemplate.ReferenceHeight = ((float)(-1));
            this.sliderNextImageTemplate.ReferenceWidth = ((float)(-1));
            this.sliderNextImageTemplate.Size = new System.Drawing.Size(192, 193);
            this.sliderNextImageTemplate.TabIndex = 7;
            imageTemplate2.Identifier = null;
            imageTemplate2.Image = null;
            imageTemplate2.Location = new System.Drawing.PointF(0F, 0F);
            imageTemplate2.Name = null;
            imageTemplate2.Scale = 100F;
            imageTemplate2.Show = false;
            imageTemplate2.Size = new System.Drawing.SizeF(0F, 0F);
            imageTemplate2.SizingOptions = ElveZo.Templates.ImageSizingOptions.Scale;
            imageTemplate2.ZIndex = 0;
            this.sliderNextImageTemplate.Template = imageTemplate2;
            this.sliderNextImageTemplate.Title = "Slider Knopf \"Nächstes\"";
            // 
            // gbAuthentication
            // 
            this.gbAuthentication.Controls.Add(this.lblNewPasswordConfirm);
            this.gbAuthentication.Controls.Add(this.lblNewPassword);
            this.gbAuthentication.Controls.Add(this.lblCurrentPassword);
            this.gbAuthentication.Controls.Add(this.btnSavePassword);
            this.gbAuthentication.Controls.Add(this.tbNewPasswordConfirm);
            this.gbAuthentication.Controls.Add(this.tbNewPassword);
            this.gbAuthentication.Controls.Add(this.tbCurrentPassword);
            this.gbAuthentication.Location = new System.Drawing.Point(592, 38);
            this.gbAuthentication.Name = "gbAuthentication";
            this.gbAuthentication.Size = new System.Drawing.Size(217, 182);
            this.gbAuthentication.TabIndex = 4;
            this.gbAuthentication.TabStop = false;
            this.gbAuthentication.Text = "Authentifizierung";
            // 
            // lblNewPasswordConfirm
            // 
            this.lblNewPasswordConfirm.AutoSize = true;
            this.lblNewPasswordConfirm.Location = new System.Drawing.Point(6, 108);
            this.lblNewPasswordConfirm.Name = "lblNewPasswordConfirm";
            this.lblNewPasswordConfirm.Size = new System.Drawing.Size(136, 13);
            this.lblNewPasswordConfirm.TabIndex = 4;
            this.lblNewPasswordConfirm.Text = "Neues Passwort bestätigen";
            // 
            // lblNewPassword
            // 
            this.lblNewPassword.AutoSize = true;
            this.lblNewPassword.Location = new System.Drawing.Point(6, 63);
            this.lblNewPassword.Name = "lblNewPassword";
            this.lblNewPassword.Size = new System.Drawing.Size(84, 13);
            this.lblNewPassword.TabIndex = 2;
            this.lblNewPassword.Text = "Neues Passwort";
            // 
            // lblCurrentPassword
            // 
            this.lblCurrentPassword.AutoSize = true;
            this.lblCurrentPassword.Location = new System.Drawing.Point(6, 19);
            this.lblCurrentPassword.Name = "lblCurrentPassword";
            this.lblCurrentPassword.Size = new System.Drawing.Size(96, 13);
            this.lblCurrentPassword.TabIndex = 0;
            this.lblCurrentPassword.Text = "Aktuelles Passwort";
            // 
            // btnSavePassword
            // 
            this.btnSavePassword.Location = new System.Drawing.Point(9, 153);
            this.btnSavePassword.Name = "btnSavePassword";
            this.btnSavePassword.Size = new System.Drawing.Size(202, 23);
            this.btnSavePassword.TabIndex = 6;
            this.btnSavePassword.Text = "Passwort Speichern";
            this.btnSavePassword.UseVisualStyleBackColor = true;
            this.btnSavePassword.Click += new System.EventHandler(this.btnSavePassword_Click);
            // 
            // tbNewPasswordConfirm
            // 
            this.tbNewPasswordConfirm.Location = new System.Drawing.Point(7, 125);
            this.tbNewPasswordConfirm.Name = "tbNewPasswordConfirm";
            this.tbNewPasswordConfirm.PasswordChar = '*';
            this.tbNewPasswordConfirm.Size = new System.Drawing.Size(204, 20);
            this.tbNewPasswordConfirm.TabIndex = 5;
            // 
            // tbNewPassword
            // 
            this.tbNewPassword.Location = new System.Drawing.Point(7, 80);
            this.tbNewPassword.Name = "tbNewPassword";
            this.tbNewPassword.PasswordChar = '*';
            this.tbNewPassword.Size = new System.Drawing.Size(204, 20);
            this.tbNewPassword.TabIndex = 3;
            // 
            // tbCurrentPassword
            // 
            this.tbCurrentPassword.Location = new System.Drawing.Point(7, 36);
            this.tbCurrentPassword.Name = "tbCurrentPassword";
            this.tbCurrentPassword.PasswordChar = '*';
            this.tbCurrentPassword.Size = new System.Drawing.Size(204, 20);
            this.tbCurrentPassword.TabIndex = 1;
            // 
            // chkShowMainBackground
            // 
            this.chkShowMainBackground.AutoSize = true;
            this.chkShowMainBackground.Location = new System.Drawing.Point(6, 261);
            this.chkShowMainBackground.Name = "chkShowMainBackground";
            this.chkShowMainBackground.Size = new System.Drawing.Size(133, 17);
            this.chkShowMainBackground.TabIndex = 2;
            this.chkShowMainBackground.Text = "Hintergrund anzeigen?";
            this.chkShowMainBackground.UseVisualStyleBackColor = true;
            this.chkShowMainBackground.CheckedChanged += new System.EventHandler(this.chkShowMainBackground_CheckedChanged);
            // 
            // gbMainBackground
            // 
            this.gbMainBackground.Controls.Add(this.lblMainBackground);
            this.gbMainBackground.Controls.Add(this.tbMainBackground);
            this.gbMainBackground.Controls.Add(this.btnMainBackground);
            this.gbMainBackground.Location = new System.Drawing.Point(6, 281);
            this.gbMainBackground.Name = "gbMainBackground";
            this.gbMainBackground.Size = new System.Drawing.Size(217, 74);
            this.gbMainBackground.TabIndex = 3;
            this.gbMainBackground.TabStop = false;
            this.gbMainBackground.Text = "Hintergrund";
            // 
            // lblMainBackground
            // 
            this.lblMainBackground.AutoSize = true;
            this.lblMainBackground.Location = new System.Drawing.Point(1, 21);
            this.lblMainBackground.Name = "lblMainBackground";
            this.lblMainBackground.Size = new System.Drawing.Size(29, 13);
            this.lblMainBackground.TabIndex = 0;
            this.lblMainBackground.Text = "Pfad";
            // 
            // tbMainBackground
            // 
            this.tbMainBackground.Location = new System.Drawing.Point(7, 40);
            this.tbMainBackground.Name = "tbMainBackground";
            this.tbMainBackground.ReadOnly = true;
            this.tbMainBackground.Size = new System.Drawing.Size(165, 20);
            this.tbMainBackground.TabIndex = 1;
            // 
            // btnMainBackground
            // 
            this.btnMainBackground.Location = new System.Drawing.Point(178, 38);
            this.btnMainBackground.Name = "btnMainBackground";
            this.btnMainBackground.Size = new System.Drawing.Size(33, 23);
            this.btnMainBackground.TabIndex = 2;
            this.btnMainBackground.Text = "...";
            this.btnMainBackground.UseVisualStyleBackColor = true;
            this.btnMainBackground.Click += new System.EventHandler(this.btnMainBackground_Click);
            // 
            // gbScreenSaver
            // 
            this.gbScreenSaver.Controls.Add(this.bscGeneral);
            this.gbScreenSaver.Controls.Add(this.lblScreenSaverIdleTime);
            this.gbScreenSaver.Controls.Add(this.nudScreenSaverIdleTime);
            this.gbScreenSaver.Location = new System.Drawing.Point(6, 38);
            this.gbScreenSaver.Name = "gbScreenSaver";
            this.gbScreenSaver.Size = new System.Drawing.Size(580, 219);
            this.gbScreenSaver.TabIndex = 1;
            this.gbScreenSaver.TabStop = false;
            this.gbScreenSaver.Text = "Bildschirmschoner";
            // 
            // bscGeneral
            // 
            this.bscGeneral.Location = new System.Drawing.Point(6, 67);
            this.bscGeneral.Name = "bscGeneral";
            backgroundSettings1.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            backgroundSettings1.BackgroundColorAsArgb = 16777215;
            backgroundSettings1.Modus = ElveZo.BackgroundModus.Bild;
            backgroundSettings1.Pfad = "";
            backgroundSettings1.Repeated = false;
            backgroundSettings1.Show = false;
            backgroundSettings1.Sound = true;
            this.bscGeneral.Settings = backgroundSettings1;
            this.bscGeneral.ShowBackgroundColor = true;
            this.bscGeneral.Size = new System.Drawing.Size(567, 146);
            this.bscGeneral.TabIndex = 2;
            // 
            // lblScreenSaverIdleTime
            // 
            this.lblScreenSaverIdleTime.AutoSize = true;
            this.lblScreenSaverIdleTime.Location = new System.Drawing.Point(6, 23);
            this.lblScreenSaverIdleTime.Name = "lblScreenSaverIdleTime";
            this.lblScreenSaverIdleTime.Size = new System.Drawing.Size(145, 13);
            this.lblScreenSaverIdleTime.TabIndex = 0;
            this.lblScreenSaverIdleTime.Text = "Anzeigen nach Leerlauf (sek)";
            // 
            // nudScreenSaverIdleTime
            // 
            this.nudScreenSaverIdleTime.Location = new System.Drawing.Point(9, 41);
            this.nudScreenSaverIdleTime.Name = "nudScreenSaverIdleTime";
            this.nudScreenSaverIdleTime.Size = new System.Drawing.Size(120, 20);
            this.nudScreenSaverIdleTime.TabIndex = 1;
            // 
            // chkShowScreenSaver
            // 
            this.chkShowScreenSaver.AutoSize = true;
            this.chkShowScreenSaver.Location = new System.Drawing.Point(8, 15);
            this.chkShowScreenSaver.Name = "chkShowScreenSaver";
            this.chkShowScreenSaver.Size = new System.Drawing.Size(163, 17);
            this.chkShowScreenSaver.TabIndex = 0;
            this.chkShowScreenSaver.Text = "Bildschirmschoner anzeigen?";
            this.chkShowScreenSaver.UseVisualStyleBackColor = true;
            this.chkShowScreenSaver.CheckedChanged += new System.EventHandler(this.chkShowScreenSaver_CheckedChanged);
            // 
            // tpTemplates
            // 
            this.tpTemplates.Controls.Add(this.chkShowPreviewBorders);
            this.tpTemplates.Controls.Add(this.btnPreview);
            this.tpTemplates.Controls.Add(this.lblTemplateNameDisplay);
            this.tpTemplates.Controls.Add(this.btnRemoveTemplate);
            this.tpTemplates.Controls.Add(this.btnAddTemplate);
            this.tpTemplates.Controls.Add(this.tcTemplateSettings);
            this.tpTemplates.Controls.Add(this.tvDesigns);
            this.tpTemplates.Location = new System.Drawing.Point(4, 22);
            this.tpTemplates.Name = "tpTemplates";
            this.tpTemplates.Padding = new System.Windows.Forms.Padding(3);
            this.tpTemplates.Size = new System.Drawing.Size(1019, 485);
            this.tpTemplates.TabIndex = 1;
            this.tpTemplates.Text = "Templates";
            this.tpTemplates.UseVisualStyleBackColor = true;
            // 
            // chkShowPreviewBorders
            // 
            this.chkShowPreviewBorders.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkShowPreviewBorders.AutoSize = true;
            this.chkShowPreviewBorders.Location = new System.Drawing.Point(815, 6);
            this.chkShowPreviewBorders.Name = "chkShowPreviewBorders";
            this.chkShowPreviewBorders.Size = new System.Drawing.Size(115, 17);
            this.chkShowPreviewBorders.TabIndex = 6;
            this.chkShowPreviewBorders.Text = "Umrisse anzeigen?";
            this.chkShowPreviewBorders.UseVisualStyleBackColor = true;
            this.chkShowPreviewBorders.CheckedChanged += new System.EventHandler(this.chkShowPreviewBorders_CheckedChanged);
            // 
            // btnPreview
            // 
            this.btnPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPreview.Location = new System.Drawing.Point(936, 3);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(75, 23);
            this.btnPreview.TabIndex = 0;
            this.btnPreview.Text = "Vorschau";
            this.btnPreview.UseVisualStyleBackColor = true;
            this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
            // 
            // lblTemplateNameDisplay
            // 
            this.lblTemplateNameDisplay.AutoSize = true;
            this.lblTemplateNameDisplay.Location = new System.Drawing.Point(127, 7);
            this.lblTemplateNameDisplay.Name = "lblTemplateNameDisplay";
            this.lblTemplateNameDisplay.Size = new System.Drawing.Size(54, 13);
            this.lblTemplateNameDisplay.TabIndex = 3;
            this.lblTemplateNameDisplay.Text = "Template:";
            // 
            // btnRemoveTemplate
            // 
            this.btnRemoveTemplate.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnRemoveTemplate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRemoveTemplate.Location = new System.Drawing.Point(4, 438);
            this.btnRemoveTemplate.Name = "btnRemoveTemplate";
            this.btnRemoveTemplate.Size = new System.Drawing.Size(24, 23);
            this.btnRemoveTemplate.TabIndex = 1;
            this.btnRemoveTemplate.Text = "-";
            this.btnRemoveTemplate.UseVisualStyleBackColor = true;
            this.btnRemoveTemplate.Click += new System.EventHandler(this.btnRemoveTemplate_Click);
            // 
            // btnAddTemplate
            // 
            this.btnAddTemplate.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnAddTemplate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAddTemplate.Location = new System.Drawing.Point(96, 438);
            this.btnAddTemplate.Name = "btnAddTemplate";
            this.btnAddTemplate.Size = new System.Drawing.Size(24, 23);
            this.btnAddTemplate.TabIndex = 2;
            this.btnAddTemplate.Text = "+";
            this.btnAddTemplate.UseVisualStyleBackColor = true;
            this.btnAddTemplate.Click += new System.EventHandler(this.btnAddTemplate_Click);
            // 
            // tcTemplateSettings
            // 
            this.tcTemplateSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tcTemplateSettings.Controls.Add(this.tpGeneral);
            this.tcTemplateSettings.Controls.Add(this.tpDisplay);
            this.tcTemplateSettings.Controls.Add(this.tpLabel);
            this.tcTemplateSettings.Controls.Add(this.tabPrint);
            this.tcTemplateSettings.Enabled = false;
            this.tcTemplateSettings.Location = new System.Drawing.Point(123, 29);
            this.tcTemplateSettings.Name = "tcTemplateSettings";
            this.tcTemplateSettings.SelectedIndex = 0;
            this.tcTemplateSettings.Size = new System.Drawing.Size(893, 429);
            this.tcTemplateSettings.TabIndex = 5;
            // 
            // tpGeneral
            // 
            this.tpGeneral.Controls.Add(this.gbDisplayLikeLabel);
            this.tpGeneral.Controls.Add(this.gbLoadingScreen);
            this.tpGeneral.Controls.Add(this.gbPreviewImage);
            this.tpGeneral.Controls.Add(this.gbTemplateBackground);
            this.tpGeneral.Controls.Add(this.lblName);
            this.tpGeneral.Controls.Add(this.tbName);
            this.tpGeneral.Location = new System.Drawing.Point(4, 22);
            this.tpGeneral.Name = "tpGeneral";
            this.tpGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tpGeneral.Size = new System.Drawing.Size(885, 403);
            this.tpGeneral.TabIndex = 2;
            this.tpGeneral.Text = "Allgemein";
            this.tpGeneral.UseVisualStyleBackColor = true;
            // 
            // gbDisplayLikeLabel
            // 
            this.gbDisplayLikeLabel.Controls.Add(this.lblDisplayLikeLabelScale);
            this.gbDisplayLikeLabel.Controls.Add(this.nudDisplayLikeLabelScale);
            this.gbDisplayLikeLabel.Controls.Add(this.gbDisplayOffset);
            this.gbDisplayLikeLabel.Controls.Add(this.chkDisplayLikeLabel);
            this.gbDisplayLikeLabel.Location = new System.Drawing.Point(9, 122);
            this.gbDisplayLikeLabel.Name = "gbDisplayLikeLabel";
            this.gbDisplayLikeLabel.Size = new System.Drawing.Size(200, 138);
            this.gbDisplayLikeLabel.TabIndex = 20;
            this.gbDisplayLikeLabel.TabStop = false;
            this.gbDisplayLikeLabel.Text = "Ansicht wie Etikett";
            // 
            // lblDisplayLikeLabelScale
            // 
            this.lblDisplayLikeLabelScale.AutoSize = true;
            this.lblDisplayLikeLabelScale.Location = new System.Drawing.Point(7, 102);
            this.lblDisplayLikeLabelScale.Name = "lblDisplayLikeLabelScale";
            this.lblDisplayLikeLabelScale.Size = new System.Drawing.Size(60, 13);
            this.lblDisplayLikeLabelScale.TabIndex = 7;
            this.lblDisplayLikeLabelScale.Text = "Skalierung:";
            // 
            // nudDisplayLikeLabelScale
            // 
            this.nudDisplayLikeLabelScale.Location = new System.Drawing.Point(68, 100);
            this.nudDisplayLikeLabelScale.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudDisplayLikeLabelScale.Name = "nudDisplayLikeLabelScale";
            this.nudDisplayLikeLabelScale.Size = new System.Drawing.Size(54, 20);
            this.nudDisplayLikeLabelScale.TabIndex = 6;
            this.nudDisplayLikeLabelScale.Unit = "%";
            this.nudDisplayLikeLabelScale.UnitFirst = false;
            this.nudDisplayLikeLabelScale.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // gbDisplayOffset
            // 
            this.gbDisplayOffset.Controls.Add(this.lblDisplayOffsetY);
            this.gbDisplayOffset.Controls.Add(this.nudDisplayOffsetY);
            this.gbDisplayOffset.Controls.Add(this.lblDisplayOffsetX);
            this.gbDisplayOffset.Controls.Add(this.nudDisplayOffsetX);
            this.gbDisplayOffset.Location = new System.Drawing.Point(6, 43);
            this.gbDisplayOffset.Name = "gbDisplayOffset";
            this.gbDisplayOffset.Size = new System.Drawing.Size(188, 51);
            this.gbDisplayOffset.TabIndex = 5;
            this.gbDisplayOffset.TabStop = false;
            this.gbDisplayOffset.Text = "Offset";
            // 
            // lblDisplayOffsetY
            // 
            this.lblDisplayOffsetY.AutoSize = true;
            this.lblDisplayOffsetY.Location = new System.Drawing.Point(99, 21);
            this.lblDisplayOffsetY.Name = "lblDisplayOffsetY";
            this.lblDisplayOffsetY.Size = new System.Drawing.Size(17, 13);
            this.lblDisplayOffsetY.TabIndex = 8;
            this.lblDisplayOffsetY.Text = "Y:";
            // 
            // nudDisplayOffsetY
            // 
            this.nudDisplayOffsetY.Location = new System.Drawing.Point(122, 19);
            this.nudDisplayOffsetY.Name = "nudDisplayOffsetY";
            this.nudDisplayOffsetY.Size = new System.Drawing.Size(60, 20);
            this.nudDisplayOffsetY.TabIndex = 7;
            this.nudDisplayOffsetY.Unit = "px";
            this.nudDisplayOffsetY.UnitFirst = false;
            // 
            // lblDisplayOffsetX
            // 
            this.lblDisplayOffsetX.AutoSize = true;
            this.lblDisplayOffsetX.Location = new System.Drawing.Point(6, 21);
            this.lblDisplayOffsetX.Name = "lblDisplayOffsetX";
            this.lblDisplayOffsetX.Size = new System.Drawing.Size(17, 13);
            this.lblDisplayOffsetX.TabIndex = 6;
            this.lblDisplayOffsetX.Text = "X:";
            // 
            // nudDisplayOffsetX
            // 
            this.nudDisplayOffsetX.Location = new System.Drawing.Point(29, 19);
            this.nudDisplayOffsetX.Name = "nudDisplayOffsetX";
            this.nudDisplayOffsetX.Size = new System.Drawing.Size(60, 20);
            this.nudDisplayOffsetX.TabIndex = 5;
            this.nudDisplayOffsetX.Unit = "px";
            this.nudDisplayOffsetX.UnitFirst = false;
            // 
            // chkDisplayLikeLabel
            // 
            this.chkDisplayLikeLabel.AutoSize = true;
            this.chkDisplayLikeLabel.Location = new System.Drawing.Point(7, 20);
            this.chkDisplayLikeLabel.Name = "chkDisplayLikeLabel";
            this.chkDisplayLikeLabel.Size = new System.Drawing.Size(165, 17);
            this.chkDisplayLikeLabel.TabIndex = 0;
            this.chkDisplayLikeLabel.Text = "Ansicht wie Etikett anzeigen?";
            this.chkDisplayLikeLabel.UseVisualStyleBackColor = true;
            // 
            // gbLoadingScreen
            // 
            this.gbLoadingScreen.Controls.Add(this.rbtnLoadingScreenMovieImage);
            this.gbLoadingScreen.Controls.Add(this.rbtnLoadingScreenAnimation);
            this.gbLoadingScreen.Controls.Add(this.rbtnLoadingScreenNone);
            this.gbLoadingScreen.Controls.Add(this.loadingSettings);
            this.gbLoadingScreen.Location = new System.Drawing.Point(215, 203);
            this.gbLoadingScreen.Name = "gbLoadingScreen";
            this.gbLoadingScreen.Size = new System.Drawing.Size(667, 178);
            this.gbLoadingScreen.TabIndex = 19;
            this.gbLoadingScreen.TabStop = false;
            this.gbLoadingScreen.Text = "Vorschau Wartebildschirm";
            // 
            // rbtnLoadingScreenMovieImage
            // 
            this.rbtnLoadingScreenMovieImage.AutoSize = true;
            this.rbtnLoadingScreenMovieImage.Location = new System.Drawing.Point(6, 77);
            this.rbtnLoadingScreenMovieImage.Name = "rbtnLoadingScreenMovieImage";
            this.rbtnLoadingScreenMovieImage.Size = new System.Drawing.Size(71, 17);
            this.rbtnLoadingScreenMovieImage.TabIndex = 20;
            this.rbtnLoadingScreenMovieImage.TabStop = true;
            this.rbtnLoadingScreenMovieImage.Text = "Bild / Film";
            this.rbtnLoadingScreenMovieImage.UseVisualStyleBackColor = true;
            // 
            // rbtnLoadingScreenAnimation
            // 
            this.rbtnLoadingScreenAnimation.AutoSize = true;
            this.rbtnLoadingScreenAnimation.Location = new System.Drawing.Point(6, 54);
            this.rbtnLoadingScreenAnimation.Name = "rbtnLoadingScreenAnimation";
            this.rbtnLoadingScreenAnimation.Size = new System.Drawing.Size(71, 17);
            this.rbtnLoadingScreenAnimation.TabIndex = 19;
            this.rbtnLoadingScreenAnimation.TabStop = true;
            this.rbtnLoadingScreenAnimation.Text = "Animation";
            this.rbtnLoadingScreenAnimation.UseVisualStyleBackColor = true;
            // 
            // rbtnLoadingScreenNone
            // 
            this.rbtnLoadingScreenNone.AutoSize = true;
            this.rbtnLoadingScreenNone.Location = new System.Drawing.Point(6, 31);
            this.rbtnLoadingScreenNone.Name = "rbtnLoadingScreenNone";
            this.rbtnLoadingScreenNone.Size = new System.Drawing.Size(58, 17);
            this.rbtnLoadingScreenNone.TabIndex = 18;
            this.rbtnLoadingScreenNone.TabStop = true;
            this.rbtnLoadingScreenNone.Text = "Keinen";
            this.rbtnLoadingScreenNone.UseVisualStyleBackColor = true;
            // 
            // loadingSettings
            // 
            this.loadingSettings.Location = new System.Drawing.Point(94, 19);
            this.loadingSettings.Name = "loadingSettings";
            backgroundSettings2.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            backgroundSettings2.BackgroundColorAsArgb = 16777215;
            backgroundSettings2.Modus = ElveZo.BackgroundModus.Bild;
            backgroundSettings2.Pfad = "";
            backgroundSettings2.Repeated = false;
            backgroundSettings2.Show = false;
            backgroundSettings2.Sound = true;
            this.loadingSettings.Settings = backgroundSettings2;
            this.loadingSettings.ShowBackgroundColor = true;
            this.loadingSettings.Size = new System.Drawing.Size(567, 146);
            this.loadingSettings.TabIndex = 17;
            // 
            // gbPreviewImage
            // 
            this.gbPreviewImage.Controls.Add(this.lblPreviewImage);
            this.gbPreviewImage.Controls.Add(this.btnPreviewImage);
            this.gbPreviewImage.Controls.Add(this.tbPreviewImage);
            this.gbPreviewImage.Location = new System.Drawing.Point(9, 48);
            this.gbPreviewImage.Name = "gbPreviewImage";
            this.gbPreviewImage.Size = new System.Drawing.Size(259, 65);
            this.gbPreviewImage.TabIndex = 3;
            this.gbPreviewImage.TabStop = false;
            this.gbPreviewImage.Text = "Slider Bild";
            // 
            // lblPreviewImage
            // 
            this.lblPreviewImage.AutoSize = true;
            this.lblPreviewImage.Location = new System.Drawing.Point(7, 20);
            this.lblPreviewImage.Name = "lblPreviewImage";
            this.lblPreviewImage.Size = new System.Drawing.Size(24, 13);
            this.lblPreviewImage.TabIndex = 2;
            this.lblPreviewImage.Text = "Bild";
            // 
            // btnPreviewImage
            // 
            this.btnPreviewImage.Location = new System.Drawing.Point(221, 35);
            this.btnPreviewImage.Name = "btnPreviewImage";
            this.btnPreviewImage.Size = new System.Drawing.Size(32, 23);
            this.btnPreviewImage.TabIndex = 1;
            this.btnPreviewImage.Text = "...";
            this.btnPreviewImage.UseVisualStyleBackColor = true;
            this.btnPreviewImage.Click += new System.EventHandler(this.btnPreviewImage_Click);
            // 
            // tbPreviewImage
            // 
            this.tbPreviewImage.Location = new System.Drawing.Point(10, 37);
            this.tbPreviewImage.Name = "tbPreviewImage";
            this.tbPreviewImage.ReadOnly = true;
            this.tbPreviewImage.Size = new System.Drawing.Size(205, 20);
            this.tbPreviewImage.TabIndex = 0;
            // 
            // gbTemplateBackground
            // 
            this.gbTemplateBackground.Controls.Add(this.bscDisplayTemplate);
            this.gbTemplateBackground.Location = new System.Drawing.Point(309, 22);
            this.gbTemplateBackground.Name = "gbTemplateBackground";
            this.gbTemplateBackground.Size = new System.Drawing.Size(573, 174);
            this.gbTemplateBackground.TabIndex = 2;
            this.gbTemplateBackground.TabStop = false;
            this.gbTemplateBackground.Text = "Hintergrund";
            // 
            // bscDisplayTemplate
            // 
            this.bscDisplayTemplate.Location = new System.Drawing.Point(6, 19);
            this.bscDisplayTemplate.Name = "bscDisplayTemplate";
            backgroundSettings3.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            backgroundSettings3.BackgroundColorAsArgb = 16777215;
            backgroundSettings3.Modus = ElveZo.BackgroundModus.Bild;
            backgroundSettings3.Pfad = "";
            backgroundSettings3.Repeated = false;
            backgroundSettings3.Show = false;
            backgroundSettings3.Sound = true;
            this.bscDisplayTemplate.Settings = backgroundSettings3;
            this.bscDisplayTemplate.ShowBackgroundColor = false;
            this.bscDisplayTemplate.Size = new System.Drawing.Size(567, 149);
            this.bscDisplayTemplate.TabIndex = 0;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(6, 3);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(102, 13);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Name des Template";
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(9, 22);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(183, 20);
            this.tbName.TabIndex = 1;
            this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            // 
            // tpDisplay
            // 
            this.tpDisplay.Controls.Add(this.layerControlDisplay);
            this.tpDisplay.Location = new System.Drawing.Point(4, 22);
            this.tpDisplay.Name = "tpDisplay";
            this.tpDisplay.Padding = new System.Windows.Forms.Padding(3);
            this.tpDisplay.Size = new System.Drawing.Size(885, 403);
            this.tpDisplay.TabIndex = 3;
            this.tpDisplay.Text = "Ansicht";
            this.tpDisplay.UseVisualStyleBackColor = true;
            // 
            // layerControlDisplay
            // 
            this.layerControlDisplay.BaseTemplate = null;
            this.layerControlDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layerControlDisplay.Location = new System.Drawing.Point(3, 3);
            this.layerControlDisplay.Modus = ElveZo.KonfigurationsModus.Anzeige;
            this.layerControlDisplay.Name = "layerControlDisplay";
            this.layerControlDisplay.Size = new System.Drawing.Size(879, 397);
            this.layerControlDisplay.TabIndex = 1;
            // 
            // tpLabel
            // 
            this.tpLabel.Controls.Add(this.layerControlLabel);
            this.tpLabel.Location = new System.Drawing.Point(4, 22);
            this.tpLabel.Name = "tpLabel";
            this.tpLabel.Padding = new System.Windows.Forms.Padding(3);
            this.tpLabel.Size = new System.Drawing.Size(885, 403);
            this.tpLabel.TabIndex = 1;
            this.tpLabel.Text = "Etikett";
            this.tpLabel.UseVisualStyleBackColor = true;
            // 
            // layerControlLabel
            // 
            this.layerControlLabel.BaseTemplate = null;
            this.layerControlLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layerControlLabel.Location = new System.Drawing.Point(3, 3);
            this.layerControlLabel.Modus = ElveZo.KonfigurationsModus.Drucken;
            this.layerControlLabel.Name = "layerControlLabel";
            this.layerControlLabel.Size = new System.Drawing.Size(879, 397);
            this.layerControlLabel.TabIndex = 2;
            // 
            // tabPrint
            // 
            this.tabPrint.Controls.Add(this.gbHPGL);
            this.tabPrint.Controls.Add(this.gbPrinter);
            this.tabPrint.Location = new System.Drawing.Point(4, 22);
            this.tabPrint.Name = "tabPrint";
            this.tabPrint.Padding = new System.Windows.Forms.Padding(3);
            this.tabPrint.Size = new System.Drawing.Size(885, 403);
            this.tabPrint.TabIndex = 5;
            this.tabPrint.Text = "Drucken";
            this.tabPrint.UseVisualStyleBackColor = true;
            // 
            // gbHPGL
            // 
            this.gbHPGL.Controls.Add(this.chkPrintHPGL);
            this.gbHPGL.Controls.Add(this.tbHPGLPath);
            this.gbHPGL.Controls.Add(this.lblHPGL);
            this.gbHPGL.Controls.Add(this.btnSelectHPGL);
            this.gbHPGL.Location = new System.Drawing.Point(244, 6);
            this.gbHPGL.Name = "gbHPGL";
            this.gbHPGL.Size = new System.Drawing.Size(224, 92);
            this.gbHPGL.TabIndex = 42;
            this.gbHPGL.TabStop = false;
            this.gbHPGL.Text = "Ausschneiden";
            // 
            // chkPrintHPGL
            // 
            this.chkPrintHPGL.AutoSize = true;
            this.chkPrintHPGL.Location = new System.Drawing.Point(6, 19);
            this.chkPrintHPGL.Name = "chkPrintHPGL";
            this.chkPrintHPGL.Size = new System.Drawing.Size(103, 17);
            this.chkPrintHPGL.TabIndex = 33;
            this.chkPrintHPGL.Text = "HPGL drucken?";
            this.chkPrintHPGL.UseVisualStyleBackColor = true;
            // 
            // tbHPGLPath
            // 
            this.tbHPGLPath.Location = new System.Drawing.Point(5, 57);
            this.tbHPGLPath.Name = "tbHPGLPath";
            this.tbHPGLPath.ReadOnly = true;
            this.tbHPGLPath.Size = new System.Drawing.Size(173, 20);
            this.tbHPGLPath.TabIndex = 38;
            // 
            // lblHPGL
            // 
            this.lblHPGL.AutoSize = true;
            this.lblHPGL.Location = new System.Drawing.Point(3, 40);
            this.lblHPGL.Name = "lblHPGL";
            this.lblHPGL.Size = new System.Drawing.Size(106, 13);
            this.lblHPGL.TabIndex = 40;
            this.lblHPGL.Text = "Pfad zur HPGL Datei";
            // 
            // btnSelectHPGL
            // 
            this.btnSelectHPGL.Location = new System.Drawing.Point(184, 55);
            this.btnSelectHPGL.Name = "btnSelectHPGL";
            this.btnSelectHPGL.Size = new System.Drawing.Size(33, 23);
            this.btnSelectHPGL.TabIndex = 39;
            this.btnSelectHPGL.Text = "...";
            this.btnSelectHPGL.UseVisualStyleBackColor = true;
            this.btnSelectHPGL.Click += new System.EventHandler(this.btnSelectHPGL_Click);
            // 
            // gbPrinter
            // 
            this.gbPrinter.Controls.Add(this.chkPrintRotate90Degrees);
            this.gbPrinter.Controls.Add(this.chkPrintLandscape);
            this.gbPrinter.Controls.Add(this.cbPrinter);
            this.gbPrinter.Controls.Add(this.lblPrinter);
            this.gbPrinter.Controls.Add(this.cbPrintPaperSize);
            this.gbPrinter.Controls.Add(this.lblPrintPaperSize);
            this.gbPrinter.Controls.Add(this.lblPrintPaperResolution);
            this.gbPrinter.Controls.Add(this.cbPrintPaperResolution);
            this.gbPrinter.Location = new System.Drawing.Point(6, 6);
            this.gbPrinter.Name = "gbPrinter";
            this.gbPrinter.Size = new System.Drawing.Size(232, 143);
            this.gbPrinter.TabIndex = 41;
            this.gbPrinter.TabStop = false;
            this.gbPrinter.Text = "Drucker";
            // 
            // chkPrintRotate90Degrees
            // 
            this.chkPrintRotate90Degrees.AutoSize = true;
            this.chkPrintRotate90Degrees.Location = new System.Drawing.Point(6, 36);
            this.chkPrintRotate90Degrees.Name = "chkPrintRotate90Degrees";
            this.chkPrintRotate90Degrees.Size = new System.Drawing.Size(171, 17);
            this.chkPrintRotate90Degrees.TabIndex = 39;
            this.chkPrintRotate90Degrees.Text = "Beim drucken um 90° rotieren?";
            this.chkPrintRotate90Degrees.UseVisualStyleBackColor = true;
            // 
            // chkPrintLandscape
            // 
            this.chkPrintLandscape.AutoSize = true;
            this.chkPrintLandscape.Location = new System.Drawing.Point(6, 19);
            this.chkPrintLandscape.Name = "chkPrintLandscape";
            this.chkPrintLandscape.Size = new System.Drawing.Size(85, 17);
            this.chkPrintLandscape.TabIndex = 38;
            this.chkPrintLandscape.Text = "Landscape?";
            this.chkPrintLandscape.UseVisualStyleBackColor = true;
            // 
            // cbPrinter
            // 
            this.cbPrinter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPrinter.FormattingEnabled = true;
            this.cbPrinter.Location = new System.Drawing.Point(6, 75);
            this.cbPrinter.Name = "cbPrinter";
            this.cbPrinter.Size = new System.Drawing.Size(212, 21);
            this.cbPrinter.TabIndex = 31;
            // 
            // lblPrinter
            // 
            this.lblPrinter.AutoSize = true;
            this.lblPrinter.Location = new System.Drawing.Point(3, 58);
            this.lblPrinter.Name = "lblPrinter";
            this.lblPrinter.Size = new System.Drawing.Size(99, 13);
            this.lblPrinter.TabIndex = 32;
            this.lblPrinter.Text = "Drucker auswählen";
            // 
            // cbPrintPaperSize
            // 
            this.cbPrintPaperSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPrintPaperSize.FormattingEnabled = true;
            this.cbPrintPaperSize.Location = new System.Drawing.Point(6, 116);
            this.cbPrintPaperSize.Name = "cbPrintPaperSize";
            this.cbPrintPaperSize.Size = new System.Drawing.Size(104, 21);
            this.cbPrintPaperSize.TabIndex = 34;
            // 
            // lblPrintPaperSize
            // 
            this.lblPrintPaperSize.AutoSize = true;
            this.lblPrintPaperSize.Location = new System.Drawing.Point(3, 99);
            this.lblPrintPaperSize.Name = "lblPrintPaperSize";
            this.lblPrintPaperSize.Size = new System.Drawing.Size(63, 13);
            this.lblPrintPaperSize.TabIndex = 35;
            this.lblPrintPaperSize.Text = "Druckgröße";
            // 
            // lblPrintPaperResolution
            // 
            this.lblPrintPaperResolution.AutoSize = true;
            this.lblPrintPaperResolution.Location = new System.Drawing.Point(112, 99);
            this.lblPrintPaperResolution.Name = "lblPrintPaperResolution";
            this.lblPrintPaperResolution.Size = new System.Drawing.Size(82, 13);
            this.lblPrintPaperResolution.TabIndex = 37;
            this.lblPrintPaperResolution.Text = "Druckauflösung";
            // 
            // cbPrintPaperResolution
            // 
            this.cbPrintPaperResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPrintPaperResolution.FormattingEnabled = true;
            this.cbPrintPaperResolution.Location = new System.Drawing.Point(116, 116);
            this.cbPrintPaperResolution.Name = "cbPrintPaperResolution";
            this.cbPrintPaperResolution.Size = new System.Drawing.Size(102, 21);
            this.cbPrintPaperResolution.TabIndex = 36;
            // 
            // tvDesigns
            // 
            this.tvDesigns.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.tvDesigns.Location = new System.Drawing.Point(4, 5);
            this.tvDesigns.Name = "tvDesigns";
            this.tvDesigns.Size = new System.Drawing.Size(116, 427);
            this.tvDesigns.TabIndex = 0;
            this.tvDesigns.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvDesigns_NodeMouseClick);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(948, 547);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "&Speichern";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnAbort
            // 
            this.btnAbort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAbort.Location = new System.Drawing.Point(867, 547);
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.Size = new System.Drawing.Size(75, 23);
            this.btnAbort.TabIndex = 2;
            this.btnAbort.Text = "&Abbrechen";
            this.btnAbort.UseVisualStyleBackColor = true;
            this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslStatusText,
            this.toolStripStatusLabel1,
            this.tslPrinterData});
            this.statusStrip.Location = new System.Drawing.Point(0, 573);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(1027, 22);
            this.statusStrip.TabIndex = 3;
            this.statusStrip.Text = "statusStrip1";
            // 
            // tslStatusText
            // 
            this.tslStatusText.Name = "tslStatusText";
            this.tslStatusText.Size = new System.Drawing.Size(63, 17);
            this.tslStatusText.Text = "Status Text";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(880, 17);
            this.toolStripStatusLabel1.Spring = true;
            // 
            // tslPrinterData
            // 
            this.tslPrinterData.Name = "tslPrinterData";
            this.tslPrinterData.Size = new System.Drawing.Size(69, 17);
            this.tslPrinterData.Text = "Printer Data";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lizenzToolStripMenuItem,
            this.konfigurationToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1027, 24);
            this.menuStrip1.TabIndex = 4;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // lizenzToolStripMenuItem
            // 
            this.lizenzToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lizenzAktivierenToolStripMenuItem,
            this.lizenzinformationenToolStripMenuItem,
            this.lizenzAktualisierenToolStripMenuItem});
            this.lizenzToolStripMenuItem.Name = "lizenzToolStripMenuItem";
            this.lizenzToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
            this.lizenzToolStripMenuItem.Text = "Lizenz";
            // 
            // lizenzAktivierenToolStripMenuItem
            // 
            this.lizenzAktivierenToolStripMenuItem.Name = "lizenzAktivierenToolStripMenuItem";
            this.lizenzAktivierenToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.lizenzAktivierenToolStripMenuItem.Text = "Lizenz aktivieren";
            this.lizenzAktivierenToolStripMenuItem.Click += new System.EventHandler(this.lizenzAktivierenToolStripMenuItem_Click);
            // 
            // lizenzinformationenToolStripMenuItem
            // 
            this.lizenzinformationenToolStripMenuItem.Name = "lizenzinformationenToolStripMenuItem";
            this.lizenzinformationenToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.lizenzinformationenToolStripMenuItem.Text = "Lizenzinformationen";
            this.lizenzinformationenToolStripMenuItem.Click += new System.EventHandler(this.lizenzinformationenToolStripMenuItem_Click);
            // 
            // lizenzAktualisierenToolStripMenuItem
            // 
            this.lizenzAktualisierenToolStripMenuItem.Name = "lizenzAktualisierenToolStripMenuItem";
            this.lizenzAktualisierenToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.lizenzAktualisierenToolStripMenuItem.Text = "Lizenz aktualisieren";
            this.lizenzAktualisierenToolStripMenuItem.Click += new System.EventHandler(this.lizenzAktualisierenToolStripMenuItem_Click);
            // 
            // konfigurationToolStripMenuItem
            // 
            this.konfigurationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportierenToolStripMenuItem,
            this.importierenToolStripMenuItem});
            this.konfigurationToolStripMenuItem.Name = "konfigurationToolStripMenuItem";
            this.konfigurationToolStripMenuItem.Size = new System.Drawing.Size(92, 20);
            this.konfigurationToolStripMenuItem.Text = "Konfiguration";
            // 
            // exportierenToolStripMenuItem
            // 
            this.exportierenToolStripMenuItem.Name = "exportierenToolStripMenuItem";
            this.exportierenToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.exportierenToolStripMenuItem.Text = "Exportieren";
            this.exportierenToolStripMenuItem.Click += new System.EventHandler(this.exportierenToolStripMenuItem_Click);
            // 
            // importierenToolStripMenuItem
            // 
            this.importierenToolStripMenuItem.Name = "importierenToolStripMenuItem";
            this.importierenToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.importierenToolStripMenuItem.Text = "Importieren";
            this.importierenToolStripMenuItem.Click += new System.EventHandler(this.importierenToolStripMenuItem_Click);
            // 
            // Konfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1027, 595);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.btnAbort);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Konfiguration";
            this.Text = "Konfiguration";
            this.tabControl1.ResumeLayout(false);
            this.tpMainGeneral.ResumeLayout(false);
            this.tpMainGeneral.PerformLayout();
            this.gbAuthentication.ResumeLayout(false);
            this.gbAuthentication.PerformLayout();
            this.gbMainBackground.ResumeLayout(false);
            this.gbMainBackground.PerformLayout();
            this.gbScreenSaver.ResumeLayout(false);
            this.gbScreenSaver.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudScreenSaverIdleTime)).EndInit();
            this.tpTemplates.ResumeLayout(false);
            this.tpTemplates.PerformLayout();
            this.tcTemplateSettings.ResumeLayout(false);
            this.tpGeneral.ResumeLayout(false);
            this.tpGeneral.PerformLayout();
            this.gbDisplayLikeLabel.ResumeLayout(false);
            this.gbDisplayLikeLabel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDisplayLikeLabelScale)).EndInit();
            this.gbDisplayOffset.ResumeLayout(false);
            this.gbDisplayOffset.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDisplayOffsetY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDisplayOffsetX)).EndInit();
            this.gbLoadingScreen.ResumeLayout(false);
            this.gbLoadingScreen.PerformLayout();
            this.gbPreviewImage.ResumeLayout(false);
            this.gbPreviewImage.PerformLayout();
            this.gbTemplateBackground.ResumeLayout(false);
            this.tpDisplay.ResumeLayout(false);
            this.tpLabel.ResumeLayout(false);
            this.tabPrint.ResumeLayout(false);
            this.gbHPGL.ResumeLayout(false);
            this.gbHPGL.PerformLayout();
            this.gbPrinter.ResumeLayout(false);
            this.gbPrinter.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region MenuItems
        /// <summary>
        /// Shows the activation dialog modally. Only after a successful activation is the license
        /// validated again through App. The enabled features are rechecked in either case.
        /// </summary>
        private async void lizenzAktivierenToolStripMenuItem_Click(object sender, EventArgs e) {
            Views.LicenseDialog aktivieren = new Views.LicenseDialog(App._manager);
            aktivieren.ShowDialog();
            // Nach der Aktivierung gilt der Stand des Servers, wie beim Start
            if (aktivieren.LicenseActivated) {
                await App.ValidateLicenseAsync();
            }
            PrüfeLizenzFeatures();
        }

        /// <summary>
        /// Shows the license information dialog with this form's icon, then rechecks the enabled
        /// features.
        /// </summary>
        private void lizenzinformationenToolStripMenuItem_Click(object sender, EventArgs e) {
            License.UI.Informationen informationen = new License.UI.Informationen(App._manager);
            informationen.Icon = this.Icon;
            informationen.ShowDialog();
            PrüfeLizenzFeatures();
        }

        /// <summary>
        /// A failed validation goes to App.ErrorHandler instead of the success message. The finally
        /// block rechecks the features whether validation succeeded or failed.
        /// </summary>
        private async void lizenzAktualisierenToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                await App._manager.ValidateAsync();
                MessageBox.Show("Lizenzdaten wurden erfolgreich aktualisiert.", "Aktualisieren", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex) {
                App.ErrorHandler.Run(ex);
            }
            finally {
                PrüfeLizenzFeatures();
            }
        }

        /// <summary>
        /// Delegates to the main window, which decides what the license allows.
        /// </summary>
        public void PrüfeLizenzFeatures() {
            Window.PrüfeLizenzFeatures();
        }

        /// <summary>
        /// The active view is stored first, so unsaved edits to the current template are included
        /// in the archive. After a successful export, the list is replaced by what
        /// DesignTemplate.LoadFromDirectory returns, and the selection is cleared.
        /// </summary>
        private void exportierenToolStripMenuItem_Click(object sender, EventArgs e) {
            var dialogResult = MessageBox.Show("Möchten Sie die Einstellungen wirklich exportieren?", "Exportieren", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dialogResult == DialogResult.Yes) {
                StoreActiveTemplate();
                Exporter exporter = new Exporter(GetGeneralOptions(), Templates);
                var saveDialog = new SaveFileDialog();
                saveDialog.Filter = "ZIP Archive (*.zip)|*.zip";
                saveDialog.RestoreDirectory = true;
                saveDialog.FileName = "ElveZo-Backup.zip";
                if (saveDialog.ShowDialog() == DialogResult.OK) {
                    var outfile = exporter.Export(saveDialog.FileName);
                    selectedTemplate = -1;
                    InitializeView();
                    MessageBox.Show("Der Export wurde abgeschlossen.\r\nSie finden die Exportdatei unter " + outfile, "Exportieren", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                }
        }

        /// <summary>
        /// Two steps, each of which can be cancelled: first the archive is chosen, then the folder
        /// for its resources. Only after a successful Exporter.Import is the view reloaded. Any
        /// exception is shown in full in a message box, and the form stays as it was.
        /// </summary>
        private void importierenToolStripMenuItem_Click(object sender, EventArgs e) {
            var dialogResult = MessageBox.Show("Bitte Wählen Sie die Datei die Sie importieren möchten", "Importieren",
                             MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (dialogResult == DialogResult.OK) {
                CommonOpenFileDialog saveFileDialog = new CommonOpenFileDialog();
                saveFileDialog.Filters.Add(new CommonFileDialogFilter("ZIP Archive (*.zip)", "*.zip"));
                saveFileDialog.Title = "Wählen Sie die Exportierte RechnungsChecker Konfiguration aus";
                saveFileDialog.EnsurePathExists = true;

                if (saveFileDialog.ShowDialog() == CommonFileDialogResult.Ok) {
                    var file = saveFileDialog.FileName;


                    dialogResult = MessageBox.Show("Bitte Wählen Sie einen Ordner in dem die Ressourcen gespeichert werden sollen", "Importieren",
                             MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (dialogResult == DialogResult.OK) {
                        CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog();
                        openFileDialog.IsFolderPicker = true;
                        openFileDialog.Title = "Wählen Sie einen Pfad aus an dem die Ressourcen abgelegt werden sollen";
                        openFileDialog.EnsurePathExists = true;
                        if (openFileDialog.ShowDialog() == CommonFileDialogResult.Ok) {
                            var folder = openFileDialog.FileName;
                            try {
                                Exporter.Import(file, folder);
                                selectedTemplate = -1;
                                InitializeView();
                                MessageBox.Show("Der Import wurde erfolgreich abgeschlossen.", "Importieren", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            catch (Exception ex) {

                                MessageBox.Show($"Es ist ein Fehler beim Import aufgetreten!\r\nFehler: {ex}", "Importieren", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        }
                    }
                }
            }
        #endregion

        #region General
        /// <summary>
        /// Attaches a tooltip to the rotate checkbox explaining when to use it instead of the
        /// landscape option.
        /// </summary>
        private void Konfiguration_Load(object sender, EventArgs e) {
            var toolTip = new ToolTip();
            toolTip.AutoPopDelay = 5000;
            toolTip.InitialDelay = 1000;
            toolTip.ReshowDelay = 500;
            toolTip.ShowAlways = true;
            toolTip.SetToolTip(this.chkPrintRotate90Degrees, "Nicht alle Drucker akzeptieren das Landscape Attribut. Sollte Landscape nicht gehen, dieses Häkchen setzen!");
        }
        #endregion
        #region Data

        /// <summary>
        /// Starts from the stored options, so fields with no control here, such as PasswordHash,
        /// are kept. The control values are laid over them. The slider button templates always get
        /// the fixed identifiers "NextButton" and "PreviousButton".
        /// </summary>
        private GeneralOptions GetGeneralOptions() {
            GeneralOptions options = GeneralOptions.Load();
            options.ScreenSaver = GetScreenSaverOptions();
            options.ShowMainBackground = chkShowMainBackground.Checked;
            options.MainBackground = tbMainBackground.Text;
            options.NextButtonTemplate = (ImageTemplate)sliderNextImageTemplate.GetTemplate();
            options.NextButtonTemplate.Identifier = "NextButton";
            options.PreviousButtonTemplate = (ImageTemplate)sliderPreviousImageTemplate.GetTemplate();
            options.PreviousButtonTemplate.Identifier = "PreviousButton";
            options.ShowTemplateNames = chkShowTemplateNames.Checked;

            return options;
        }

        /// <summary>
        /// Built from the screen saver's background settings, then given the idle time in whole
        /// seconds and the show flag.
        /// </summary>
        private ScreenSaverOptions GetScreenSaverOptions() {
            var options = new ScreenSaverOptions(bscGeneral.GetSettings());
            options.IdleTime = (int)nudScreenSaverIdleTime.Value;
            options.Show = chkShowScreenSaver.Checked;
            return options;
        }


        /// <summary>
        /// A missing button template is replaced with an empty ImageTemplate, so the slider
        /// controls always receive settings.
        /// </summary>
        private void LoadGeneralOptions(GeneralOptions options) {
            LoadScreenSaverOptions(options.ScreenSaver);
            chkShowMainBackground.Checked = options.ShowMainBackground;
            tbMainBackground.Text = options.MainBackground;
            sliderNextImageTemplate.ApplySettings(options.NextButtonTemplate ?? new ImageTemplate());
            sliderPreviousImageTemplate.ApplySettings(options.PreviousButtonTemplate ?? new ImageTemplate());
            chkShowTemplateNames.Checked = options.ShowTemplateNames;
        }

        /// <summary>
        /// The options object is assigned as the background settings, mirroring
        /// GetScreenSaverOptions, which builds it from them.
        /// </summary>
        private void LoadScreenSaverOptions(ScreenSaverOptions options) {
            nudScreenSaverIdleTime.Value = options.IdleTime;
            chkShowScreenSaver.Checked = options.Show;
            bscGeneral.Settings = options;
            // Set explicitly, because CheckedChanged does not fire when the loaded value equals
            // the current one, and the group would keep a stale enabled state.
            gbScreenSaver.Enabled = chkShowScreenSaver.Checked;
        }
        #endregion

        #region EventHandling
        /// <summary>
        /// Stores the chosen image path and pushes the change at once. Cancelling the dialog leaves
        /// the path unchanged.
        /// </summary>
        private void btnMainBackground_Click(object sender, EventArgs e) {
            var openDialog = new OpenFileDialog();
            openDialog.Filter = "Bilder|*.png;*.jpg;*.jpeg";
            openDialog.Title = "Bild auswählen...";
            openDialog.CheckFileExists = true;
            openDialog.CheckPathExists = true;
            if (openDialog.ShowDialog() == DialogResult.OK) {
                tbMainBackground.Text = openDialog.FileName;
                HandleDataChanged(sender, e);
            }
        }

        private void chkShowScreenSaver_CheckedChanged(object sender, EventArgs e) {
            gbScreenSaver.Enabled = chkShowScreenSaver.Checked;
        }

        private void chkShowMainBackground_CheckedChanged(object sender, EventArgs e) {
            gbMainBackground.Enabled = chkShowMainBackground.Checked;
        }
        /// <summary>
        /// Measures each item in the combo's font and only ever widens the list. For example, items
        /// measuring 120 and 180 pixels with a DropDownWidth of 104 give 180, and a later shorter
        /// list keeps 180.
        /// </summary>
        private void AutoSizeDropDown(System.Windows.Forms.ComboBox comboBox) {
            int width = 0;
            int largestWidth = 0;
            foreach (var item in comboBox.Items) {
                width = TextRenderer.MeasureText(item.ToString(), comboBox.Font).Width;
                if (width > largestWidth) {
                    largestWidth = width;
                }
            }
            if (largestWidth > comboBox.DropDownWidth) {
                comboBox.DropDownWidth = largestWidth;
            }
        }


        private void btnAbort_Click(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Compares the hash of the entered current password with the stored hash. The new password
        /// is saved only when both entries for it match, and the options are reloaded from storage
        /// so that nothing else is changed.
        /// </summary>
        private void btnSavePassword_Click(object sender, EventArgs e) {
            GeneralOptions options = GeneralOptions.Load();
            if (GeneralOptions.ComputeShaHash(tbCurrentPassword.Text).Equals(options.PasswordHash)) {
                if (tbNewPassword.Text.Equals(tbNewPasswordConfirm.Text)) {
                    options.PasswordHash = GeneralOptions.ComputeShaHash(tbNewPassword.Text);
                    options.Save().ToList();
                    MessageBox.Show("Das neue Passwort wurde erfolgreich gespeichert!", "Passwort erfolgreich gespeichert", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else {
                    MessageBox.Show("Die Passwortbestätigung stimmt nicht mit dem neuen Passwort überein!", "Fehler beim Passwort speichern", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else {
                MessageBox.Show("Das eingegebene Passwort ist nicht korrekt!", "Fehler beim Passwort speichern", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnPreviewImage_Click(object sender, EventArgs e) {
            var openDialog = new OpenFileDialog();
            openDialog.Filter = "Bilder|*.png;*.jpg;*.jpeg";
            openDialog.Title = "Bild auswählen...";
            openDialog.CheckFileExists = true;
            openDialog.CheckPathExists = true;
            if (!string.IsNullOrWhiteSpace(tbPreviewImage.Text)) {
                openDialog.InitialDirectory = Path.GetDirectoryName(tbPreviewImage.Text);
            }
            if (openDialog.ShowDialog() == DialogResult.OK) {
                tbPreviewImage.Text = openDialog.FileName;
                HandleDataChanged(sender, e);
            }
        }
        /// <summary>
        /// The node index equals the list index, because BuildTemplateTree adds nodes in list
        /// order. Assigning it stores the current view before switching.
        /// </summary>
        private void tvDesigns_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e) {
            SelectedTemplate = e.Node.Index;
        }

        /// <summary>
        /// Borders affect only the rendered preview, so the toggle takes the same path as a print
        /// setup change.
        /// </summary>
        private void chkShowPreviewBorders_CheckedChanged(object sender, EventArgs e) {
            HandlePrintDataChanged(sender, e);
        }
        #endregion
        #region Printer

        /// <summary>
        /// Static, so it can be called without this form. When the template's printer name yields
        /// status data, a warning is shown from it.
        /// </summary>
        public static void CheckPrinterData(DesignTemplate template) {
            var data = template.Printer.GetData();
            if (data != null) {
                data.ShowWarning(false);
            }
        }

        private void cbPrintPaperSize_SelectedIndexChanged(object sender, EventArgs e) {

        }

        private void cbPrintPaperResolution_SelectedIndexChanged(object sender, EventArgs e) {

        }

        #endregion
    }
}
