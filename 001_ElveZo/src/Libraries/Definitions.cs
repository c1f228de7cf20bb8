/*
 * Builds three static lookup tables by reflecting over the executing assembly, and converts
 * between millimetres, inches and pixels. It also creates and checks string identifiers.
 * Initialize fills the tables with Dictionary.Add, so a second Initialize call, or two entries
 * with the same key, throws ArgumentException. The two scans for template controls each count a
 * type as a control when it implements ITemplateControl. Conversions without a DPI argument read
 * the screen DPI from a Graphics created for window handle zero, and each call creates and
 * disposes that Graphics.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using WF = System.Windows.Forms;
using WM = System.Windows;


namespace ElveZo.Libraries
{
    /// <summary>
    /// Pairs a display name with the configuration modes of one template control type; ToString
    /// returns the name, so the object shows as that name wherever it is turned into text.
    /// </summary>
    public class TemplateControlSpecification
    {
        public string Name { get; set; }
        public List<KonfigurationsModus> Modi { get; set; } = new List<KonfigurationsModus>();

        public TemplateControlSpecification(string name, List<KonfigurationsModus> modi)
        {
            this.Name = name;
            // The passed list replaces the empty default list, so passing null leaves Modi null.
            this.Modi = modi;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }

    public static class Definitions
    {
        /// <summary>
        /// Keyed by template control type; filled only by InitializeMappedTemplateControls.
        /// </summary>
        public static Dictionary<Type, TemplateControlSpecification> ControlTypeSpecification = new Dictionary<Type, TemplateControlSpecification>();
        /// <summary>
        /// Key is the type named in a control's CorrespondingTypeAttribute, value is the control
        /// class that carries the attribute; control types without the attribute get no entry.
        /// </summary>
        public static Dictionary<Type, Type> TypeToTemplateControlMap = new Dictionary<Type, Type>();
        /// <summary>
        /// Keys are boxed enum values from every enum in the assembly. Boxed enums compare type and
        /// value, so equal numbers from two different enums are still separate keys.
        /// </summary>
        public static Dictionary<object, string> ButtonFunctionNameMap = new Dictionary<object, string>();

        /// <summary>
        /// The three steps read nothing from one another, so their order does not matter. Each step
        /// only appends, though, so repeating Initialize hits Add with keys already present.
        /// </summary>
        public static void Initialize()
        {
            InitializeMappedTemplateControls();
            InitializeTypeToTemplateControlMap();
            InitializeButtonFunctionNameMap();
        }

        private static void InitializeMappedTemplateControls()
        {
            var allTemplateControlTypes = from t in Assembly.GetExecutingAssembly().GetTypes()
                                          where t.GetInterfaces().Contains(typeof(ElveZo.Controls.ITemplateControl))
                                          select t;

            foreach (var type in allTemplateControlTypes)
            {
                var attr = Attribute.GetCustomAttribute(type, typeof(NameAttribute)) as NameAttribute;
                // Without a NameAttribute the name is type.ToString(), the namespace-qualified
                // type name.
                string name = type.ToString();
                if (attr != null)
                {
                    name = attr.Name;
                }

                var konfigurationsModus = Attribute.GetCustomAttribute(type, typeof(KonfigurationsModusAttribute)) as KonfigurationsModusAttribute;
                // A type without KonfigurationsModusAttribute gets an empty list, never null.
                List<KonfigurationsModus> modi = new List<KonfigurationsModus>();
                if (konfigurationsModus != null)
                {
                    modi.AddRange(konfigurationsModus.Modi);
                }

                ControlTypeSpecification.Add(type, new TemplateControlSpecification(name, modi));
            }
        }

        private static void InitializeTypeToTemplateControlMap()
        {
            var allTemplateControlTypes = from t in Assembly.GetExecutingAssembly().GetTypes()
                                          where t.GetInterfaces().Contains(typeof(ElveZo.Controls.ITemplateControl))
                                          select t;

            foreach (var type in allTemplateControlTypes)
            {
                var attr = Attribute.GetCustomAttribute(type, typeof(CorrespondingTypeAttribute)) as CorrespondingTypeAttribute;

                if (attr != null)
                {
                    // If two control classes name the same corresponding type, the second Add
                    // throws.
                    TypeToTemplateControlMap.Add(attr.Type, type);
                }
            }
        }

        private static void InitializeButtonFunctionNameMap()
        {
            // Every enum in the assembly is taken, not only enums used for buttons.
            var enums = from t in Assembly.GetExecutingAssembly().GetTypes()
                        where t.IsEnum == true
                        select t;

            foreach (var @enum in enums)
            {
                foreach (var value in Enum.GetNames(@enum))
                {
                    // Each name goes through Enum.Parse. Two names with the same value in one enum
                    // parse to equal keys, and the second Add throws.
                    ButtonFunctionNameMap.Add(Enum.Parse(@enum, value),
                        EnumToString(@enum, value));
                }
            }
        }

        private static string EnumToString(Type t, string e)
        {
            // GetField finds the public static field that backs the enum member. A NameAttribute
            // declared directly on that field gives the display text; otherwise the member name
            // itself is used.
            var memberInfo = t.GetField(e);

            if (memberInfo.IsDefined(typeof(NameAttribute), false) == false)
                return e;
            else
                return ((NameAttribute)memberInfo.GetCustomAttributes(typeof(NameAttribute), false)[0]).Name;
        }

        public static int mmToPx(float mm, float ppi)
        {
            // 25.4 mm per inch. Example: 10 mm at 96 ppi is 0.3937 in, which gives 37.8 px; inToPx
            // truncates this to 37.
            return inToPx(mm / 25.4f, ppi);
        }

        public static int inToPx(float inch, float ppi)
        {
            // The cast truncates toward zero rather than rounding.
            return (int)(inch * ppi);
        }

        public static Point mmToPx(System.Drawing.PointF point)
        {
            using (var gfx = Graphics.FromHwnd(IntPtr.Zero))
            {
                // X uses the horizontal DPI and Y uses the vertical DPI.
                return new Point(Definitions.mmToPx(point.X, gfx.DpiX), Definitions.mmToPx(point.Y, gfx.DpiY));
            }
        }
        public static System.Drawing.Size mmToPx(System.Drawing.SizeF size)
        {
            using (var gfx = Graphics.FromHwnd(IntPtr.Zero))
            {
                return new System.Drawing.Size(Definitions.mmToPx(size.Width, gfx.DpiX), Definitions.mmToPx(size.Height, gfx.DpiY));
            }
        }

        public static int mmToPx(float mm)
        {
            using (var gfx = Graphics.FromHwnd(IntPtr.Zero))
            {
                // Only the horizontal screen DPI is used, whichever axis the value belongs to.
                return inToPx(mm / 25.4f, gfx.DpiX);
            }
        }

        public static float pxToMm(float px)
        {
            using (var gfx = Graphics.FromHwnd(IntPtr.Zero))
            {
                return (px / gfx.DpiX) * 25.4f;
            }
        }

        public static float pxToMm(float px, float dpi)
        {
            // A non-positive DPI falls back to 96, so pxToMm(96, 0) returns 25.4 instead of
            // dividing by zero.
            if (dpi <= 0) dpi = 96f;
            return (px / dpi) * 25.4f;
        }
        public static float mmToPxF(float mm, float dpi)
        {
            if (dpi <= 0) dpi = 96f;
            // The result stays a float and is not truncated: 10 mm at 300 dpi gives 118.11.
            return (mm / 25.4f) * dpi;
        }

        /// <summary>
        /// Ermittelt die DPI (dots per inch) der ersten verbundenen Displayanzeige
        /// </summary>
        public static int GetDisplayDPI()
        {
            using (var gfx = Graphics.FromHwnd(IntPtr.Zero))
            {
                return (int)gfx.DpiX;
            }
        }
        /// <summary>
        /// Erzeugt eine GUID, welche als ID im Programm verwendet werden kann
        /// </summary>
        public static string GetUniqueGUID(List<string> existingGuids)
        {
            string returnValue = string.Empty;
            do
            {
                // The "k" prefix makes the first character a letter, and turning hyphens into
                // underscores leaves only letters, digits and underscores, so the result passes
                // IsGuidValid. A collision with the given list draws a new GUID.
                returnValue = "k" + Guid.NewGuid().ToString().Replace("-", "_");
            } while (existingGuids.Contains(returnValue));

            return returnValue;
        }

        /// <summary>
        /// Prüft ob eine GUID den Namenskonventionen entspricht (erster Buchstabe ein Buchstabe + danach alphanumerisch)
        /// </summary>
        /// <param name="guid">GUID</param>
        /// <returns>True, falls gültig. False, falls nicht</returns>
        public static bool IsGuidValid(string guid)
        {
            // An empty string yields false here. Char.IsLetter also accepts non-ASCII letters, but
            // those then fail the character count below.
            bool firstLetterIsInEnglishAlphabet = (string.IsNullOrEmpty(guid) == false ? Char.IsLetter(guid[0]) : false);

            // Counts the characters matching the allowed class and compares the count with the
            // length. "k1_a" has 4 matches of 4 and starts with a letter, so it is valid; "k-1"
            // has 2 of 3, so it is not; "1abc" fails the first-letter test.
            return Regex.Matches(guid, "[a-zA-Z0-9_]").Count == guid.Length && firstLetterIsInEnglishAlphabet;
        }
    }
}
