/*
 * Round-trip tests for designs. A design with one template of each kind is saved, reloaded,
 * renamed and deleted. It is then exported to a zip together with the general options and imported
 * into a fresh target, and a hand-built Messekonfiguration archive is imported as well. The checks
 * pin down which values survive serialization and how file paths are rewritten to point into the
 * import folder. A last test reads the embedded resources of the editor and preview forms.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Compression;
using ElveZo.Libraries;
using ElveZo.Models;
using ElveZo.Templates;
using Xunit;

namespace ElveZo.Tests;

public class DesignTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own TestFolder, and
    /// Dispose ends it after that test.
    /// </summary>
    private readonly TestFolder _folder = new TestFolder();

    public void Dispose() => _folder.Dispose();

    /// <summary>
    /// Sets every property the tests check to a non-default value, so a value lost on save or load
    /// fails an assertion instead of matching a default. The template order matters because the
    /// assertions cast by position.
    /// </summary>
    private DesignTemplate CreateDesign()
    {
        var design = new DesignTemplate
        {
            Name = "Messe",
            Printer = "Primera LX610",
            PaperSize = new PaperSize("Etikett", 400, 300),
            Resolution = new PrinterResolution { X = 600, Y = 600 },
            HPGLPath = _folder.File("schnitt.plt", "IN;PU0,0;PD100,0;"),
            UseHpgl = true,
            PreviewImage = _folder.File("vorschau.png"),
            DisplayOffset = new Point(10, 20),
            DisplayScale = 0.5f,
            PrintLandscape = true,
            LoadingScreenType = LoadingScreenType.Movie_Image
        };
        // These are set through members of objects the design already holds, so these lines rely
        // on DesignTemplate creating Background and LoadingSettings non-null.
        design.Background.Pfad = _folder.File("hintergrund.png");
        design.LoadingSettings.Pfad = _folder.File("laden.mp4");
        design.LoadingSettings.Modus = BackgroundModus.Film;

        design.DisplayTemplates.Add(new InputTemplate { Identifier = "kInput", Show = true, Location = new PointF(100, 200), Width = 300, Placeholder = "Name" });
        design.DisplayTemplates.Add(new LabelTemplate { Identifier = "kLabel", Show = true, Text = "Hallo", Location = new PointF(5, 6) });
        design.DisplayTemplates.Add(new ChangeTextTemplate { Identifier = "kChange", Show = true, Text = "a\nb", ScrollSpeed = 42 });
        design.DisplayTemplates.Add(new ImageTemplate { Identifier = "kImage", Show = true, Image = _folder.File("bild.png"), Scale = 50 });
        design.DisplayTemplates.Add(new ImageButtonTemplate { Identifier = "kButton", Show = true, Image = _folder.File("knopf.png"), Function = ButtonFunctions.Print });
        design.DisplayTemplates.Add(new WebcamTemplate { Identifier = "kCam", Show = true, WebcamMoniker = "0", ResolutionIndex = 2, Rotation = 90 });
        // BoundIdentifier names the display templates kInput and kCam. The round trip only checks
        // that the string survives.
        design.PrintTemplates.Add(new InputTemplate { Identifier = "kPrintInput", BoundIdentifier = "kInput", Show = true, ZIndex = 2 });
        design.PrintTemplates.Add(new WebcamTemplate { Identifier = "kPrintCam", BoundIdentifier = "kCam", Show = true, SizingOptions = ImageSizingOptions.Absolute, Size = new SizeF(40, 30) });
        // Reuses the design's own HPGLPath, so the loaded cutline can be compared with
        // design.HPGLPath below.
        design.PrintTemplates.Add(new CutlineTemplate { Identifier = "kCut", Show = true, HPGLPath = design.HPGLPath, Location = new PointF(1, 2), Size = new SizeF(30, 20) });
        return design;
    }

    [Fact]
    public void SaveLoadDelete_KeepsEveryTemplateWithItsValues()
    {
        var design = CreateDesign();
        design.Save();

        // Single() needs exactly one design in the save location. The fresh folder per test and
        // the disabled test parallelization provide that.
        var loaded = DesignTemplate.LoadFromDirectory().Single();
        Assert.Equal(design.Identifier, loaded.Identifier);
        Assert.Equal("Messe", loaded.Name);
        Assert.Equal(400, loaded.PaperSize.Width);
        Assert.Equal(300, loaded.PaperSize.Height);
        Assert.Equal(600, loaded.Resolution.X);
        Assert.True(loaded.UseHpgl);
        Assert.True(loaded.PrintLandscape);
        Assert.Equal(new Point(10, 20), loaded.DisplayOffset);
        Assert.Equal(0.5f, loaded.DisplayScale);
        Assert.Equal(LoadingScreenType.Movie_Image, loaded.LoadingScreenType);
        Assert.Equal(BackgroundModus.Film, loaded.LoadingSettings.Modus);
        Assert.Equal(design.Background.Pfad, loaded.Background.Pfad);

        // Comparing the type sequences checks both count and order, so each positional cast below
        // hits the expected template type.
        Assert.Equal(design.DisplayTemplates.Select(x => x.GetType()), loaded.DisplayTemplates.Select(x => x.GetType()));
        Assert.Equal(design.PrintTemplates.Select(x => x.GetType()), loaded.PrintTemplates.Select(x => x.GetType()));
        Assert.Equal(new PointF(100, 200), ((InputTemplate)loaded.DisplayTemplates[0]).Location);
        Assert.Equal("Name", ((InputTemplate)loaded.DisplayTemplates[0]).Placeholder);
        Assert.Equal("Hallo", ((LabelTemplate)loaded.DisplayTemplates[1]).Text);
        Assert.Equal(42, ((ChangeTextTemplate)loaded.DisplayTemplates[2]).ScrollSpeed);
        Assert.Equal(50, ((ImageTemplate)loaded.DisplayTemplates[3]).Scale);
        Assert.Equal(ButtonFunctions.Print, ((ImageButtonTemplate)loaded.DisplayTemplates[4]).Function);
        Assert.Equal(90, ((WebcamTemplate)loaded.DisplayTemplates[5]).Rotation);
        Assert.Equal("kInput", ((InputTemplate)loaded.PrintTemplates[0]).BoundIdentifier);
        Assert.Equal(new SizeF(40, 30), ((WebcamTemplate)loaded.PrintTemplates[1]).Size);
        Assert.Equal(design.HPGLPath, ((CutlineTemplate)loaded.PrintTemplates[2]).HPGLPath);

        // A rename keeps the same file
        loaded.Name = "Umbenannt";
        // Single() after this save shows that renaming overwrote the existing design rather than
        // adding a second one.
        loaded.Save();
        Assert.Equal("Umbenannt", DesignTemplate.LoadFromDirectory().Single().Name);

        loaded.Delete();
        Assert.Empty(DesignTemplate.LoadFromDirectory());
        // A design never saved deletes nothing
        new DesignTemplate().Delete();
    }

    [Fact]
    public void ExportAndImport_RestoresDesignsOptionsAndFiles()
    {
        var design = CreateDesign();
        design.Save();
        var options = new GeneralOptions { MainBackground = _folder.File("main.png"), ShowMainBackground = true, DisplayWidth = 1280 };
        options.ScreenSaver.Pfad = _folder.File("schoner.mp4");
        // ToList walks the whole sequence Save returns, so any work done during enumeration runs
        // here.
        options.Save().ToList();

        string archive = Path.Combine(_folder.Root, "export.zip");
        new Exporter(GeneralOptions.Load(), DesignTemplate.LoadFromDirectory().ToList()).Export(archive);
        // Exporting again to the same file overwrites it, as the save dialog confirmed
        new Exporter(GeneralOptions.Load(), DesignTemplate.LoadFromDirectory().ToList()).Export(archive);
        // The design in memory keeps its own paths
        Assert.Equal(design.PreviewImage, DesignTemplate.LoadFromDirectory().Single().PreviewImage);

        // A fresh installation imports the archive
        Directory.Delete(GeneralOptions.SaveLocation, true);
        // An emptied SaveLocation imitates a fresh installation, so everything loaded afterwards
        // must come from the archive.
        Directory.CreateDirectory(GeneralOptions.SaveLocation);
        string target = Path.Combine(_folder.Root, "import");
        Exporter.Import(archive, target);
        // A second import of the same archive replaces the files
        var imported = Exporter.Import(archive, target);

        var importedDesign = DesignTemplate.LoadFromDirectory().Single();
        Assert.Equal(design.Identifier, importedDesign.Identifier);
        // Imported design files land in target/<design Identifier>/ under their own names, and the
        // general options' files land in target/General. For example, vorschau.png becomes
        // target/<Identifier>/vorschau.png.
        string designFolder = Path.Combine(target, design.Identifier);
        Assert.Equal(Path.Combine(designFolder, "vorschau.png"), importedDesign.PreviewImage);
        Assert.Equal(Path.Combine(designFolder, "hintergrund.png"), importedDesign.Background.Pfad);
        Assert.Equal(Path.Combine(designFolder, "laden.mp4"), importedDesign.LoadingSettings.Pfad);
        Assert.Equal(Path.Combine(designFolder, "bild.png"), ((ImageTemplate)importedDesign.DisplayTemplates[3]).Image);
        Assert.True(File.Exists(importedDesign.PreviewImage));

        var importedOptions = GeneralOptions.Load();
        Assert.Equal(1280, importedOptions.DisplayWidth);
        Assert.Equal(Path.Combine(target, "General", "main.png"), importedOptions.MainBackground);
        Assert.Equal(Path.Combine(target, "General", "schoner.mp4"), importedOptions.ScreenSaver.Pfad);
        Assert.True(File.Exists(importedOptions.MainBackground));
        // The options returned by Import must match those written to the save location.
        Assert.Equal(1280, imported.Options.DisplayWidth);
        // The archive's extracted copy is gone
        Assert.DoesNotContain(Directory.GetDirectories(Path.GetTempPath()), x => Directory.Exists(Path.Combine(x, design.Identifier)));

        // A second file of the same name gets its number before the last extension only
        var twice = _folder.File("doppelt.png.png");
        // The first copy takes the name doppelt.png.png in target. The second finds it taken and
        // yields doppelt.png_1.png, not doppelt_1.png.png.
        Exporter.Copy(twice, target);
        Assert.Equal(Path.Combine(target, "doppelt.png_1.png"), Exporter.Copy(twice, target));
    }

    [Fact]
    public void ImportMessekonfiguration_BringsDesignsAndGeneralSettings()
    {
        var design = CreateDesign();
        // An absolute path from another machine. After import it must become
        // target/Ressourcen/Bilder/vorschau.png, as asserted at the end.
        design.PreviewImage = "/alt/Ressourcen/Bilder/vorschau.png";

        // The zip is built from the messe folder without its base directory, so its entries start
        // with Messekonfiguration/ and contain Templates/<Identifier>.xml, Ressourcen/Bilder and
        // AllgemeineEinstellungen.xml.
        string source = Path.Combine(_folder.Root, "messe", "Messekonfiguration");
        Directory.CreateDirectory(Path.Combine(source, "Templates"));
        Directory.CreateDirectory(Path.Combine(source, "Ressourcen", "Bilder"));
        File.WriteAllText(Path.Combine(source, "Ressourcen", "Bilder", "vorschau.png"), "png");
        // Written with ToXml rather than Save, so this design exists only inside the archive until
        // the import.
        File.WriteAllText(Path.Combine(source, "Templates", design.Identifier + ".xml"), design.ToXml());
        File.WriteAllText(Path.Combine(source, "Ressourcen", "Bilder", "main.png"), "png");
        var messeOptions = new GeneralOptions { DisplayWidth = 1024, ShowTemplateNames = false, MainBackground = "/alt/Ressourcen/Bilder/main.png" };
        messeOptions.NextButtonTemplate = new ImageTemplate { Image = "/alt/Ressourcen/Bilder/vorschau.png" };
        File.WriteAllText(Path.Combine(source, "AllgemeineEinstellungen.xml"), messeOptions.ToXml());
        string archive = Path.Combine(_folder.Root, "messe.zip");
        ZipFile.CreateFromDirectory(Path.Combine(_folder.Root, "messe"), archive);

        string target = Path.Combine(_folder.Root, "import");
        // Nothing was saved before this call, so the design and options loaded below can only come
        // from the import.
        Exporter.Import(archive, target);

        var options = GeneralOptions.Load();
        Assert.Equal(1024, options.DisplayWidth);
        Assert.False(options.ShowTemplateNames);
        // The general settings' files point at the copied resources, as the designs' do
        Assert.Equal(Path.Combine(target, "Ressourcen", "Bilder", "main.png"), options.MainBackground);
        Assert.Equal(Path.Combine(target, "Ressourcen", "Bilder", "vorschau.png"), options.NextButtonTemplate.Image);
        var imported = DesignTemplate.LoadFromDirectory().Single();
        Assert.Equal("Messe", imported.Name);
        Assert.Equal(Path.Combine(target, "Ressourcen", "Bilder", "vorschau.png"), imported.PreviewImage);
    }

    [Fact]
    public void FormResources_LoadAsTheEditorAndPreviewReadThem()
    {
        // Konfiguration and PreviewForm read these through their ComponentResourceManager in InitializeComponent
        foreach (var form in new[] { "ElveZo.Konfiguration", "ElveZo.PreviewForm" })
        {
            // The base names match the forms' embedded .resources. Loading the invariant set
            // without parents reads the neutral resources only, and each value must come back
            // non-null.
            var resources = new System.Resources.ResourceManager(form, typeof(GeneralOptions).Assembly);
            foreach (System.Collections.DictionaryEntry entry in resources.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, false))
                Assert.NotNull(entry.Value);
            // "$this.Icon" is the key the Windows Forms designer uses for a form's own icon.
            Assert.IsType<Icon>(resources.GetObject("$this.Icon"));
        }
    }
}
