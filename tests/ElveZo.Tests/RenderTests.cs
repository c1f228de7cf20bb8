using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Text;
using ElveZo.Models;
using ElveZo.Templates;
using Xunit;

namespace ElveZo.Tests;

public class RenderTests : IDisposable
{
    private readonly TestFolder _folder = new TestFolder();
    private readonly System.Globalization.CultureInfo _culture = System.Globalization.CultureInfo.CurrentCulture;

    public RenderTests()
    {
        // The program runs in German; its font strings are written in that culture
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
    }

    public void Dispose()
    {
        System.Globalization.CultureInfo.CurrentCulture = _culture;
        _folder.Dispose();
    }

    private string CreateImage(string name, Color color)
    {
        var path = Path.Combine(_folder.Root, name);
        using var bitmap = new Bitmap(100, 50);
        using (var g = Graphics.FromImage(bitmap))
            g.Clear(color);
        bitmap.Save(path, ImageFormat.Png);
        return path;
    }

    private static TextSettings Font() => new TextSettings { FontString = TextSettings.FontToString(new Font("DejaVu Sans", 20)), FontColor = new XmlColor { Color = Color.Black } };

    /// <summary>
    /// A 4 x 3 inch label at 100 DPI (400 x 300 px): a text at 50/20 mm, an input field at 50/50 mm bound to "kInput",
    /// a red image at 5/60 mm (20 x 10 mm), a webcam picture at 70/55 mm (20 mm wide) bound to "kCam", and a green
    /// image button and a hidden green image that must not be printed.
    /// </summary>
    private DesignTemplate CreateDesign()
    {
        var design = new DesignTemplate { PaperSize = new PaperSize("Etikett", 400, 300), Resolution = new PrinterResolution { X = 100, Y = 100 } };
        design.PrintTemplates.Add(new LabelTemplate { Identifier = "kLabel", Show = true, Text = "HALLO", Location = new PointF(50, 20), TextSettings = Font() });
        design.PrintTemplates.Add(new InputTemplate { Identifier = "kPrintInput", BoundIdentifier = "kInput", Show = true, Location = new PointF(50, 50), Width = 80, Height = 10, TextSettings = Font() });
        design.PrintTemplates.Add(new ImageTemplate { Identifier = "kImage", Show = true, Image = CreateImage("rot.png", Color.Red), Location = new PointF(5, 60), SizingOptions = ImageSizingOptions.Absolute, Size = new SizeF(20, 10) });
        design.PrintTemplates.Add(new WebcamTemplate { Identifier = "kPrintCam", BoundIdentifier = "kCam", Show = true, Location = new PointF(70, 55), SizingOptions = ImageSizingOptions.Absolute, Size = new SizeF(20, 10) });
        design.PrintTemplates.Add(new ImageButtonTemplate { Identifier = "kButton", Show = true, Image = CreateImage("knopf.png", Color.Lime), Location = new PointF(5, 5) });
        design.PrintTemplates.Add(new ImageTemplate { Identifier = "kHidden", Show = false, Image = CreateImage("versteckt.png", Color.Lime), Location = new PointF(5, 5) });
        return design;
    }

    private static Dictionary<string, object> Data(string inputKey = "kInput", string camKey = "kCam")
    {
        var webcam = new Bitmap(160, 90);
        using (var g = Graphics.FromImage(webcam))
            g.Clear(Color.Yellow);
        return new Dictionary<string, object> { [inputKey] = "Welt", [camKey] = webcam };
    }

    /// <summary>The box of the pixels matching the colour test inside an area, in pixels; Empty when none.</summary>
    private static Rectangle Ink(Image image, Func<Color, bool> match, Rectangle area)
    {
        var bitmap = (Bitmap)image;
        int minX = int.MaxValue, minY = int.MaxValue, maxX = -1, maxY = -1;
        for (int y = Math.Max(0, area.Top); y < Math.Min(bitmap.Height, area.Bottom); y++)
            for (int x = Math.Max(0, area.Left); x < Math.Min(bitmap.Width, area.Right); x++)
                if (match(bitmap.GetPixel(x, y)))
                {
                    minX = Math.Min(minX, x); minY = Math.Min(minY, y);
                    maxX = Math.Max(maxX, x); maxY = Math.Max(maxY, y);
                }
        return maxX < 0 ? Rectangle.Empty : Rectangle.FromLTRB(minX, minY, maxX + 1, maxY + 1);
    }

    private static readonly Rectangle Everywhere = new Rectangle(0, 0, 1000, 1000);
    private static readonly Rectangle LabelArea = new Rectangle(100, 40, 200, 70);
    private static readonly Rectangle InputArea = new Rectangle(100, 170, 200, 40);
    private static bool Dark(Color c) => c.R < 100 && c.G < 100 && c.B < 100;
    private static bool Red(Color c) => c.R > 200 && c.G < 60 && c.B < 60;
    private static bool Yellow(Color c) => c.R > 200 && c.G > 200 && c.B < 60;
    private static bool Green(Color c) => c.G > 200 && c.R < 60 && c.B < 60;
    private static bool Blue(Color c) => c.B > 150 && c.B - c.R > 60 && c.B - c.G > 60;

    private static int Px(float mm) => (int)(mm / 25.4f * 100);

    // libgdiplus draws texts and pictures ignoring the page unit (millimetres), unlike Windows GDI+; it honours it for
    // lines and rectangles. So the GDI+ path is checked here for what it prints and its frames, and placement in
    // millimetres through the Skia path, which the kiosk prints with.

    [Fact]
    public void Render_PrintsShownPrintableTemplatesWithTheirData()
    {
        var design = CreateDesign();
        var image = design.Render(Data(), false, false, false);

        Assert.Equal(new Size(400, 300), image.Size);
        Assert.NotEqual(Rectangle.Empty, Ink(image, Red, Everywhere));
        Assert.NotEqual(Rectangle.Empty, Ink(image, Yellow, Everywhere));
        Assert.NotEqual(Rectangle.Empty, Ink(image, Dark, Everywhere));
        Assert.Equal(Rectangle.Empty, Ink(image, Green, Everywhere));
        Assert.Equal(Rectangle.Empty, Ink(image, Blue, Everywhere));

        design.PrintLandscape = true;
        Assert.Equal(new Size(300, 400), design.Render(Data(), false, false, false).Size);
    }

    [Fact]
    public void Render_DataByBoundIdentifierOrOwnIdentifier()
    {
        var design = CreateDesign();
        design.PrintTemplates.RemoveAll(x => x is LabelTemplate && x is not InputTemplate);

        Assert.NotEqual(Rectangle.Empty, Ink(design.Render(Data(), false, false, false), Yellow, Everywhere));
        var selfBound = design.Render(Data("kPrintInput", "kPrintCam"), false, false, true);
        Assert.NotEqual(Rectangle.Empty, Ink(selfBound, Dark, Everywhere));
        Assert.NotEqual(Rectangle.Empty, Ink(selfBound, Yellow, Everywhere));
        var wrongKeys = design.Render(Data(), false, false, true);
        Assert.Equal(Rectangle.Empty, Ink(wrongKeys, Dark, Everywhere));
        Assert.Equal(Rectangle.Empty, Ink(wrongKeys, Yellow, Everywhere));
    }

    [Fact]
    public void RenderWithSkia_PlacesTextsAndPicturesInMillimetres()
    {
        var image = CreateDesign().RenderWithSkia(Data(), false, false, false);

        Assert.Equal(new Size(400, 300), image.Size);
        Assert.Equal(Rectangle.FromLTRB(Px(5), Px(60), Px(25), Px(70)), Ink(image, Red, Everywhere), new RectangleTolerance(2));
        Assert.Equal(Rectangle.FromLTRB(Px(70), Px(55), Px(90), Px(55 + 20 / (16f / 9f))), Ink(image, Yellow, Everywhere), new RectangleTolerance(2));
        Assert.Equal(Rectangle.Empty, Ink(image, Green, Everywhere));

        // Texts centred on their location; 20 pt are about 7 mm (28 px), so a capital is about 20 px high
        foreach (var (area, y) in new[] { (LabelArea, 20f), (InputArea, 50f) })
        {
            var text = Ink(image, Dark, area);
            Assert.InRange(text.Left + text.Width / 2, Px(50) - 4, Px(50) + 4);
            Assert.InRange(text.Top + text.Height / 2, Px(y) - 4, Px(y) + 4);
            Assert.InRange(text.Height, 15, 30);
        }
    }

    [Fact]
    public void RenderWithSkia_SameFramesAsRender()
    {
        var design = CreateDesign();
        var gdi = design.Render(Data(), false, true, false);
        var skia = design.RenderWithSkia(Data(), false, true, false);

        // The input field's frame: 80 x 10 mm around 50/50 mm
        var frame = new Rectangle(Px(10) - 3, Px(45) - 3, Px(80) + 6, Px(10) + 6);
        Assert.Equal(Ink(gdi, Red, frame), Ink(skia, Red, frame), new RectangleTolerance(2));
        Assert.Equal(Rectangle.FromLTRB(Px(10), Px(45), Px(90), Px(55)), Ink(skia, Red, frame), new RectangleTolerance(2));
        Assert.Equal(Rectangle.Empty, Ink(design.RenderWithSkia(Data(), false, false, false), Blue, Everywhere));

        // A transparent 100 x 50 px picture at 200 %: its pixels count as 96 dpi, as RenderSK draws it (53 x 26 mm).
        // libgdiplus draws these thin frames light, so any bluish pixel counts.
        var scaled = new DesignTemplate { PaperSize = new PaperSize("Etikett", 400, 300), Resolution = new PrinterResolution { X = 100, Y = 100 } };
        scaled.PrintTemplates.Add(new ImageTemplate { Identifier = "kScaled", Show = true, Image = CreateImage("skaliert.png", Color.Transparent), Location = new PointF(10, 10), Scale = 200 });
        var scaledFrame = Ink(scaled.Render(null, false, true, false), c => c.B - c.R > 10 && c.B - c.G > 10, Everywhere);
        Assert.Equal(Rectangle.FromLTRB(Px(10), Px(10), Px(10 + 200 * 25.4f / 96), Px(10 + 100 * 25.4f / 96)), scaledFrame, new RectangleTolerance(2));

        // A photo turned a quarter is framed 9 mm wide and 16 mm high; one at 50 % (160 x 90 px at 96 dpi) 21 x 12 mm.
        // At 300 dpi the thin frames are a pixel wide.
        var cams = new DesignTemplate { PaperSize = new PaperSize("Etikett", 400, 300), Resolution = new PrinterResolution { X = 300, Y = 300 } };
        cams.PrintTemplates.Add(new WebcamTemplate { Identifier = "kTurned", Show = true, Location = new PointF(10, 10), SizingOptions = ImageSizingOptions.Absolute, Size = new SizeF(16, 9), Rotation = 90 });
        cams.PrintTemplates.Add(new WebcamTemplate { Identifier = "kHalf", Show = true, Location = new PointF(50, 10), SizingOptions = ImageSizingOptions.Scale, Scale = 50 });
        var photos = new Dictionary<string, object> { ["kTurned"] = new Bitmap(160, 90), ["kHalf"] = new Bitmap(160, 90) };
        foreach (var framed in new[] { cams.Render(photos, false, true, true), cams.RenderWithSkia(photos, false, true, true) })
        {
            Assert.Equal(Rectangle.FromLTRB(3 * Px(10), 3 * Px(10), 3 * Px(19), 3 * Px(26)), Ink(framed, c => c.B - c.R > 10 && c.B - c.G > 10, new Rectangle(0, 0, 3 * Px(40), 400)), new RectangleTolerance(4));
            Assert.Equal(Rectangle.FromLTRB(3 * Px(50), 3 * Px(10), 3 * Px(50 + 80 * 25.4f / 96), 3 * Px(10 + 45 * 25.4f / 96)), Ink(framed, c => c.B - c.R > 10 && c.B - c.G > 10, new Rectangle(3 * Px(40), 0, 400, 400)), new RectangleTolerance(4));
        }
    }

    [Fact]
    public void Webcam_MirroredOnceForEachRender()
    {
        var previous = GeneralOptions.Current;
        new GeneralOptions { CameraSettings = new CameraSettings { MirrorPreview = true } }.RefreshCache();
        try
        {
            var design = new DesignTemplate { PaperSize = new PaperSize("Etikett", 400, 300), Resolution = new PrinterResolution { X = 100, Y = 100 } };
            design.PrintTemplates.Add(new WebcamTemplate { Identifier = "kPrintCam", Show = true, Location = new PointF(10, 10), SizingOptions = ImageSizingOptions.Absolute, Size = new SizeF(32, 18) });
            // Red on the left, yellow on the right
            var photo = new Bitmap(160, 90);
            using (var g = Graphics.FromImage(photo))
            {
                g.Clear(Color.Yellow);
                g.FillRectangle(Brushes.Red, 0, 0, 80, 90);
            }
            var data = new Dictionary<string, object> { ["kPrintCam"] = photo };

            // The preview and then its print: each shows the photo mirrored, and the photo itself stays as it is
            for (int i = 0; i < 2; i++)
            {
                design.Render(data, false, false, true);
                var image = (Bitmap)design.RenderWithSkia(data, false, false, true);
                Assert.True(Yellow(image.GetPixel(Px(12), Px(15))));
                Assert.True(Red(image.GetPixel(Px(40), Px(15))));
            }
            Assert.True(Red(photo.GetPixel(0, 0)));
        }
        finally
        {
            previous.RefreshCache();
        }
    }

    [Fact]
    public void RemBg_ChildFillingItsErrorPipeEndsAndKeepsThePhoto()
    {
        // A python that fails after a long traceback, more than a pipe holds
        var bin = Directory.CreateDirectory(Path.Combine(_folder.Root, "bin")).FullName;
        var python = Path.Combine(bin, "python");
        File.WriteAllText(python, "#!/bin/sh\nhead -c 300000 /dev/zero >&2\nexit 1\n");
        File.SetUnixFileMode(python, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        try
        {
            using var photo = new Bitmap(16, 9);
            var removal = Task.Run(() => new ElveZo.Libraries.Background.RemBgBackgroundRemover().RemoveBackground(photo));
            Assert.True(removal.Wait(TimeSpan.FromSeconds(30)));
            Assert.Same(photo, removal.Result);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [Fact]
    public void CutJob_PrimeraHeaderAndHpglMovedByTheCutline()
    {
        var hpgl = Path.Combine(_folder.Root, "schnitt.plt");
        File.WriteAllText(hpgl, "IN;PU0,0;PD1000,0;PD1000,500;");
        var design = new DesignTemplate { PaperSize = new PaperSize("Etikett", 400, 300), UseHpgl = true, HPGLPath = hpgl };
        // 1000 HPGL units are 25 mm: a cutline 25 mm wide is not scaled
        design.PrintTemplates.Add(new CutlineTemplate { Identifier = "kCut", Show = true, HPGLPath = hpgl, Location = new PointF(10, 5), Size = new SizeF(25, 12.5f) });
        // A hidden cutline is not printed, so it is not cut either
        design.PrintTemplates.Add(new CutlineTemplate { Identifier = "kHiddenCut", Show = false, HPGLPath = hpgl, Location = new PointF(50, 50), Size = new SizeF(25, 12.5f) });

        var jobs = design.GetCutJobs();

        Assert.Equal(2, jobs.Count);
        byte[] header = jobs[0][..16];
        Assert.Equal(new byte[] { 0x1B, 0x2A, 0x12, 0x0C, 0x40, 0x01, 0x2C, 0x01, 0x90, 0, 0, 0, 0, 0, 0 }, header[..15]);
        Assert.Equal((byte)header[..15].Sum(b => b), header[15]);
        Assert.Equal("IN;PU0,0;PD984,0;PD984,492;PU0,0;EX;", Encoding.ASCII.GetString(jobs[0][16..]));
        Assert.Equal(header, jobs[1][..16]);
        Assert.Equal("IN;PU394,197;PD1378,197;PD1378,689;PU0,0;EX;", Encoding.ASCII.GetString(jobs[1][16..]));

        // A new cut file replaces the size read from the old one: 2000 units are scaled to the same 25 mm
        var wide = Path.Combine(_folder.Root, "breit.plt");
        File.WriteAllText(wide, "IN;PU0,0;PD2000,0;PD2000,1000;");
        ((CutlineTemplate)design.PrintTemplates[0]).HPGLPath = wide;
        Assert.Equal("IN;PU394,197;PD1378,197;PD1378,689;PU0,0;EX;", Encoding.ASCII.GetString(design.GetCutJobs()[1][16..]));

        design.UseHpgl = false;
        Assert.Single(design.GetCutJobs());
    }

    [Fact]
    public void RenderWithSkia_PhotoEdgesAndInputStylesAsConfigured()
    {
        // Font strings are written and read in the PC's culture, here one whose list separator is ","
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
        var bold = new TextSettings { FontString = TextSettings.FontToString(new Font("DejaVu Sans", 40, FontStyle.Bold)), FontColor = new XmlColor { Color = Color.Black } };
        Assert.Equal("DejaVu Sans", bold.GetFont().Name);
        Assert.True(bold.GetFont().Bold);

        var design = new DesignTemplate { PaperSize = new PaperSize("Etikett", 400, 300), Resolution = new PrinterResolution { X = 100, Y = 100 } };
        design.PrintTemplates.Add(new ImageTemplate { Identifier = "kBlack", Show = true, ZIndex = 1, Image = CreateImage("schwarz.png", Color.Black), Location = new PointF(5, 5), SizingOptions = ImageSizingOptions.Absolute, Size = new SizeF(30, 20) });
        design.PrintTemplates.Add(new WebcamTemplate { Identifier = "kPrintCam", Show = true, ZIndex = 2, Location = new PointF(10, 10), SizingOptions = ImageSizingOptions.Absolute, Size = new SizeF(16, 9) });
        design.PrintTemplates.Add(new InputTemplate
        {
            Identifier = "kPrintInput", Show = true, ZIndex = 3, Location = new PointF(50, 50), Width = 48, Height = 20, AutoDownscaling = true, TextSettings = bold,
            UsePrefix = true, Prefix = "M",
            PrefixSettings = new TextSettings { FontString = TextSettings.FontToString(new Font("DejaVu Sans", 20)), FontColor = new XmlColor { Color = Color.Red }, Orientation = RelativeTextOrientation.Top }
        });
        // A long name shrunk into a narrow field, and as labels at 6 and 12 pt
        const string name = "Maximilian Mustermann-Schulze";
        design.PrintTemplates.Add(new InputTemplate { Identifier = "kLongInput", Show = true, ZIndex = 4, Location = new PointF(50, 70), Width = 30, Height = 10, AutoDownscaling = true, TextSettings = bold });
        foreach (var (size, y) in new[] { (6, 2.5f), (12, 30f) })
            design.PrintTemplates.Add(new LabelTemplate { Identifier = "kLabel" + size, Show = true, Text = name, Location = new PointF(50, y), TextSettings = new TextSettings { FontString = TextSettings.FontToString(new Font("DejaVu Sans", size)), FontColor = new XmlColor { Color = Color.Black } } });
        // A background-removed photo: white at half opacity
        var photo = new Bitmap(160, 90);
        using (var g = Graphics.FromImage(photo))
            g.Clear(Color.FromArgb(128, 255, 255, 255));

        var image = (Bitmap)design.RenderWithSkia(new Dictionary<string, object> { ["kPrintCam"] = photo, ["kPrintInput"] = "HALLO", ["kLongInput"] = name }, false, false, true);

        // The photo's half-transparent white over the black backdrop is grey
        Assert.InRange(image.GetPixel(Px(18), Px(14.5f)).G, 108, 148);
        // The bold text shrinks until it fits its 48 mm
        var text = Ink(image, Dark, new Rectangle(0, Px(35), 400, Px(30)));
        Assert.InRange(text.Width, Px(30), Px(48) + 2);
        // A prefix at the top shares the text's top edge (centred it would start 12 px lower; Skia's glyph bounds are
        // whole units, here millimetres, so some pixels off)
        Assert.InRange(Ink(image, Red, Everywhere).Top, text.Top - 5, text.Top + 5);
        // Letters advance by their unrounded widths: the long name fills its 30 mm field (with advances rounded to
        // whole millimetres it took 20 mm), and at twice the size a label is twice as wide
        Assert.InRange(Ink(image, Dark, new Rectangle(0, Px(66), 400, Px(10))).Width, Px(26), Px(30) + 2);
        var small = Ink(image, Dark, new Rectangle(0, 0, 400, Px(4.5f)));
        Assert.InRange(Ink(image, Dark, new Rectangle(0, Px(27), 400, Px(6))).Width, 2 * small.Width - 3, 2 * small.Width + 3);

        // A half-transparent white Skia pixel is white to GDI+, and a saved picture replaces a larger file whole
        using var translucent = new SkiaSharp.SKBitmap(new SkiaSharp.SKImageInfo(1, 1, SkiaSharp.SKColorType.Bgra8888, SkiaSharp.SKAlphaType.Premul));
        translucent.SetPixel(0, 0, new SkiaSharp.SKColor(255, 255, 255, 128));
        Assert.InRange(ElveZo.Libraries.SkiaRenderer.ToBitmap(translucent).GetPixel(0, 0).R, 250, 255);
        var saved = _folder.File("gross.png", new string('x', 100000));
        ElveZo.Libraries.SkiaRenderer.SaveToFile(translucent, saved);
        Assert.True(new FileInfo(saved).Length < 1000);
    }

    [Fact]
    public void GifLoad_StaticGifWithoutLoopOrDelayIsNotLooped()
    {
        var path = Path.Combine(_folder.Root, "statisch.gif");
        using (var bitmap = new Bitmap(20, 10))
        {
            using (var g = Graphics.FromImage(bitmap))
                g.Clear(Color.Red);
            bitmap.Save(path, ImageFormat.Gif);
        }

        var gif = ElveZo.Libraries.Gif.Load(path);

        Assert.False(gif.IsLooped);
        Assert.Equal(0, Assert.Single(gif.Frames).Delay);
    }

    private class RectangleTolerance : IEqualityComparer<Rectangle>
    {
        private readonly int _pixels;
        public RectangleTolerance(int pixels) => _pixels = pixels;
        public bool Equals(Rectangle a, Rectangle b) =>
            Math.Abs(a.Left - b.Left) <= _pixels && Math.Abs(a.Top - b.Top) <= _pixels &&
            Math.Abs(a.Right - b.Right) <= _pixels && Math.Abs(a.Bottom - b.Bottom) <= _pixels;
        public int GetHashCode(Rectangle r) => 0;
    }
}
