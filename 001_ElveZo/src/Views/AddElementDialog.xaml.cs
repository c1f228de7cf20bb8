/*
 * A modal window that builds one new element template and returns it through CreatedTemplate with
 * DialogResult true. The caller sets EditMode, CurrentTemplates, CanvasWidth and CanvasHeight, and
 * the Loaded handler reads them to show or hide buttons for a given mode and to enable the webcam
 * button. Each create handler picks a file where one is needed and derives a size through
 * GetImageSize and ScaleToFitCanvas. It then centres the element with GetCenteredPosition, assigns
 * a fresh GUID identifier and closes the window. Cancel closes with DialogResult false and leaves
 * CreatedTemplate null.
 */
using ElveZo.Libraries;
using ElveZo.Models;
using ElveZo.Templates;

using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;

namespace ElveZo.Views;

public partial class AddElementDialog : Window
{
    /// <summary>
    /// Stays null until a create handler succeeds; it is assigned just before DialogResult is set
    /// to true.
    /// </summary>
    public Template CreatedTemplate { get; private set; }
    public KonfigurationsModus EditMode { get; set; }
    public List<Template> CurrentTemplates { get; set; }
    /// <summary>
    /// Canvas size in the same units as element sizes; it drives both the centring and the 80% size
    /// cap.
    /// </summary>
    public double CanvasWidth { get; set; }
    public double CanvasHeight { get; set; }

    public AddElementDialog()
    {
        InitializeComponent();
        // Button states are set on Loaded rather than in the constructor, so that properties
        // assigned after construction are taken into account.
        Loaded += AddElementDialog_Loaded;
    }

    private void AddElementDialog_Loaded(object sender, RoutedEventArgs e)
    {
        UpdateWebcamButtonState();
        UpdateChangeTextButtonState();
        UpdateCutlineButtonState();
        UpdateImageButtonState();
    }

    private void UpdateChangeTextButtonState()
    {
        bool isAnzeige = (EditMode == KonfigurationsModus.Anzeige);
        btnChangeText.Visibility = isAnzeige ? Visibility.Visible : Visibility.Collapsed;
    }

    private void UpdateCutlineButtonState()
    {
        bool isDrucken = (EditMode == KonfigurationsModus.Drucken);
        btnCutline.Visibility = isDrucken ? Visibility.Visible : Visibility.Collapsed;
    }

    // Button-Bild nur im Anzeige-Modus (für interaktive Buttons)
    private void UpdateImageButtonState()
    {
        bool isAnzeige = (EditMode == KonfigurationsModus.Anzeige);
        btnImageButton.Visibility = isAnzeige ? Visibility.Visible : Visibility.Collapsed;
    }

    private void UpdateWebcamButtonState()
    {
        // A null options object or camera settings counts as camera disabled; a null
        // CurrentTemplates counts as having no webcam yet.
        CameraSettings camSettings = GeneralOptions.Current?.CameraSettings;
        bool cameraEnabled = camSettings?.Enabled == true;
        bool hasExistingWebcam = CurrentTemplates?.Exists(t => t is WebcamTemplate) == true;
        bool canAddWebcam = cameraEnabled && !hasExistingWebcam;

        btnWebcam.IsEnabled = canAddWebcam;
        // The button is dimmed as well as disabled, and the tooltip below explains which condition
        // blocks it.
        btnWebcam.Opacity = canAddWebcam ? 1.0 : 0.5;

        if (!cameraEnabled)
        {
            btnWebcam.ToolTip = "Kamera muss zuerst in den globalen Einstellungen aktiviert werden";
        }
        else if (hasExistingWebcam)
        {
            btnWebcam.ToolTip = "Es kann nur eine Webcam pro Modus hinzugefuegt werden";
        }
        else
        {
            btnWebcam.ToolTip = null;
        }
    }

    /// <summary>
    /// Button-Bild hinzufügen (nur im View-Mode, für interaktive Buttons)
    /// Button-Bilder werden mit Klick-Funktion gespeichert
    /// </summary>
    private void BtnImageButton_Click(object sender, RoutedEventArgs e)
    {
        var imagePath = SelectImageFile("Button-Bild auswählen", "Bilder|*.png;*.jpg;*.jpeg;*.gif;*.bmp");
        if (string.IsNullOrEmpty(imagePath))
            return;

        SizeF imageSize = GetImageSize(imagePath);
        // GetImageSize returns 0×0 for a file it cannot read, so an unreadable image still gets a
        // usable button size.
        if (imageSize.Width == 0 || imageSize.Height == 0)
            imageSize = new SizeF(150, 80); // Default für Button

        SizeF actualSize = ScaleToFitCanvas(imageSize);

        var imageButton = new ImageButtonTemplate
        {
            Identifier = Guid.NewGuid().ToString(),
            Name = Path.GetFileNameWithoutExtension(imagePath),
            Image = imagePath,
            Location = GetCenteredPosition(actualSize.Width, actualSize.Height),
            Size = actualSize,
            SizingOptions = ImageSizingOptions.Absolute,
            Show = true,
            ZIndex = 10 // Buttons normalerweise über anderen Elementen
        };

        // The button only shows in Anzeige mode, so this check normally holds and the button gets
        // the preview function.
        if (EditMode == KonfigurationsModus.Anzeige)
            imageButton.Function = Libraries.ButtonFunctions.RenderPreview;

        CreatedTemplate = imageButton;
        DialogResult = true;
        Close();
    }

    /// <summary>
    /// Statisches Bild hinzufügen
    /// </summary>
    private void BtnImage_Click(object sender, RoutedEventArgs e)
    {
        var imagePath = SelectImageFile("Bild auswählen", "Bilder|*.png;*.jpg;*.jpeg;*.gif;*.bmp");
        if (string.IsNullOrEmpty(imagePath))
            return;

        SizeF imageSize = GetImageSize(imagePath);
        if (imageSize.Width == 0 || imageSize.Height == 0)
            imageSize = new SizeF(200, 150);

        SizeF actualSize = ScaleToFitCanvas(imageSize);

        CreatedTemplate = new ImageTemplate
        {
            Identifier = Guid.NewGuid().ToString(),
            Name = Path.GetFileNameWithoutExtension(imagePath),
            Image = imagePath,
            Location = GetCenteredPosition(actualSize.Width, actualSize.Height),
            Size = actualSize,
            SizingOptions = ImageSizingOptions.Absolute,
            Show = true,
            ZIndex = 5
        };

        DialogResult = true;
        Close();
    }

    private void BtnWebcam_Click(object sender, RoutedEventArgs e)
    {
        // With a 300×200 canvas the cap is 240×160; the factors are 0.6 and 0.533, so the webcam
        // becomes about 213×160.
        SizeF defaultSize = ScaleToFitCanvas(new SizeF(400, 300));

        CreatedTemplate = new WebcamTemplate
        {
            Identifier = Guid.NewGuid().ToString(),
            Name = "Webcam",
            Location = GetCenteredPosition(defaultSize.Width, defaultSize.Height),
            Size = defaultSize,
            SizingOptions = ImageSizingOptions.Absolute,
            Show = true,
            ZIndex = 5,
            WebcamMoniker = "0",
            RemoveBackground = (EditMode == KonfigurationsModus.Drucken)
        };

        DialogResult = true;
        Close();
    }

    private void BtnLabel_Click(object sender, RoutedEventArgs e)
    {
        CreatedTemplate = new LabelTemplate
        {
            Identifier = Guid.NewGuid().ToString(),
            Name = "Label",
            Text = "Neuer Text",
            Location = GetCenteredPosition(100, 30),
            Show = true,
            ZIndex = 5
        };

        DialogResult = true;
        Close();
    }

    private void BtnInput_Click(object sender, RoutedEventArgs e)
    {
        SizeF defaultSize = ScaleToFitCanvas(new SizeF(200, 40));

        CreatedTemplate = new InputTemplate
        {
            Identifier = Guid.NewGuid().ToString(),
            Name = "Eingabe",
            Text = "",
            Location = GetCenteredPosition(defaultSize.Width, defaultSize.Height),
            Width = defaultSize.Width,
            Height = defaultSize.Height,
            Show = true,
            ZIndex = 5
        };

        DialogResult = true;
        Close();
    }

    private void BtnChangeText_Click(object sender, RoutedEventArgs e)
    {
        CreatedTemplate = new ChangeTextTemplate
        {
            Identifier = Guid.NewGuid().ToString(),
            Name = "Wechseltext",
            Text = "Text 1\nText 2\nText 3",
            Location = GetCenteredPosition(200, 60),
            Show = true,
            ZIndex = 5
        };

        DialogResult = true;
        Close();
    }

    private void BtnCutline_Click(object sender, RoutedEventArgs e)
    {
        var hpglPath = SelectHpglFile();
        if (string.IsNullOrEmpty(hpglPath))
            return;

        var cutline = new CutlineTemplate
        {
            Identifier = Guid.NewGuid().ToString(),
            Name = Path.GetFileNameWithoutExtension(hpglPath),
            HPGLPath = hpglPath,
            Show = true,
            ZIndex = 5
        };

        // Berechne automatisch die Größe aus HPGL
        cutline.InitializeSizeFromHpgl();

        // Skaliere auf maximale Breite von 40 mm wenn nötig
        if (cutline.Size.Width > 40)
        {
            // The factor scales both sides so the aspect ratio is kept, e.g. 100×50 mm gives 0.4
            // and then 40×20 mm. Centring must come after this step so it uses the scaled size.
            float scaleFactor = 40f / cutline.Size.Width;
            cutline.Size = new SizeF(cutline.Size.Width * scaleFactor, cutline.Size.Height * scaleFactor);
        }

        cutline.Location = GetCenteredPosition(cutline.Size.Width, cutline.Size.Height);

        CreatedTemplate = cutline;
        DialogResult = true;
        Close();
    }

    private void BtnCancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private PointF GetCenteredPosition(float elementWidth, float elementHeight)
    {
        // For an 800×600 canvas and a 200×150 element this gives (300, 225). An element larger
        // than the canvas yields a negative value, which the clamp turns into 0.
        float x = (float)(CanvasWidth / 2.0 - elementWidth / 2f);
        float y = (float)(CanvasHeight / 2.0 - elementHeight / 2f);

        // Sicherstellen, dass Element nicht außerhalb der Canvas platziert wird
        x = Math.Max(0, x);
        y = Math.Max(0, y);

        return new PointF(x, y);
    }

    private SizeF ScaleToFitCanvas(SizeF size)
    {
        // Elements may take at most 80% of the canvas in each direction.
        float maxElementWidth = (float)(CanvasWidth * 0.8);
        float maxElementHeight = (float)(CanvasHeight * 0.8);

        // Wenn Element bereits in Ordnung, nicht skalieren
        if (size.Width <= maxElementWidth && size.Height <= maxElementHeight)
            return size;

        // Berechne Skalierungsfaktor (verkleinern)
        float scaleX = maxElementWidth / size.Width;
        float scaleY = maxElementHeight / size.Height;
        // The smaller factor makes both sides fit and keeps the aspect ratio, e.g. 1000×400 on an
        // 800×600 canvas gives 0.64 and 1.2, so 0.64, which yields 640×256.
        float scale = Math.Min(scaleX, scaleY);

        float scaledWidth = size.Width * scale;
        float scaledHeight = size.Height * scale;

        return new SizeF(scaledWidth, scaledHeight);
    }

    private SizeF GetImageSize(string imagePath)
    {
        try
        {
            // Disposing the image releases the handle that Image.FromFile holds on the file.
            using (var img = System.Drawing.Image.FromFile(imagePath))
            {
                float width = img.Width;
                float height = img.Height;

                // Pixel zu Millimeter konvertieren in Druckansicht
                // Annahme: 300 DPI = 11.811024 Pixel pro Millimeter
                if (EditMode == KonfigurationsModus.Drucken)
                {
                    // 300 DPI divided by 25.4 mm per inch gives 11.811024 pixels per mm, so a 3000
                    // px wide image becomes 254 mm.
                    width /= 11.811024f;
                    height /= 11.811024f;
                }

                return new SizeF(width, height);
            }
        }
        catch (Exception)
        {
            // Callers treat a zero size as unreadable and substitute their own defaults.
            return new SizeF(0, 0);
        }
    }

    private string SelectImageFile(string title, string filter)
    {
        var dialog = new OpenFileDialog
        {
            Title = title,
            Filter = filter,
            CheckFileExists = true
        };

        // ShowDialog returns a nullable bool, and only true means a file was chosen.
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    private string SelectHpglFile()
    {
        var dialog = new OpenFileDialog
        {
            Title = "HPGL-Datei auswählen",
            Filter = "HPGL Dateien|*.hpgl;*.plt|Alle Dateien|*.*",
            CheckFileExists = true
        };

        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }
}
