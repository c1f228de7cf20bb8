// Stand-in for the Primera printer SDK (Primera.Print, Primera.Print.Registration), which is a
// vendor device SDK that no package registry serves. It offers only the members that
// Libraries/PrimeraExtension.cs calls and finds no Primera printer attached: the printer list is
// always empty, so no ink or material level is ever reported.
using System.Collections.Generic;
using Primera.Print.Registration;

namespace Primera.Print
{
    public enum SystemStatus
    {
        Offline,
        Online
    }

    public class PrinterDriver
    {
        public string DriverName { get; set; } = string.Empty;
    }

    public class InkLevel
    {
        /// <summary>The lowest remaining ink level of all colours, 0..1.</summary>
        public double Minimum { get; set; }
    }

    public class PrintHead
    {
        public InkLevel InkPercentRemaining { get; set; } = new InkLevel();
    }

    public class PaperChip
    {
        /// <summary>Remaining material, 0..1.</summary>
        public double MediaPercentRemaining { get; set; }
    }

    public interface IPrimeraPrinter
    {
        SystemStatus CurrentState { get; }
        PrinterDriver Driver { get; }
    }

    public abstract class PrimeraPrinter : IPrimeraPrinter
    {
        public SystemStatus CurrentState { get; set; } = SystemStatus.Offline;
        public PrinterDriver Driver { get; set; } = new PrinterDriver();
        public PrintHead PrintHead { get; set; } = new PrintHead();
    }

    public class LX500 : PrimeraPrinter { }
    public class LX600 : PrimeraPrinter { }
    public class LX610 : PrimeraPrinter
    {
        public PaperChip PaperChip { get; set; } = new PaperChip();
    }
    public class LX910 : PrimeraPrinter { }

    public class PrinterManager
    {
        public static PrinterManager Instance { get; } = new PrinterManager();

        private readonly List<IRegistration<IPrimeraPrinter>> _registrations = new List<IRegistration<IPrimeraPrinter>>();
        private readonly List<IPrimeraPrinter> _printers = new List<IPrimeraPrinter>();

        public void Register(IRegistration<IPrimeraPrinter> registration)
        {
            if (!_registrations.Contains(registration))
                _registrations.Add(registration);
        }

        /// <summary>Looks for attached printers of the registered models; this stand-in finds none.</summary>
        public int RefreshPrinterList()
        {
            _printers.Clear();
            return _printers.Count;
        }

        public IEnumerable<IPrimeraPrinter> GetAllPrinters()
        {
            return _printers;
        }
    }
}

namespace Primera.Print.Registration
{
    public interface IRegistration<out T>
    {
        string Model { get; }
    }

    internal class Registration<T> : IRegistration<T>
    {
        public string Model { get; }

        public Registration(string model)
        {
            Model = model;
        }
    }

    public static class PrimeraRegistry
    {
        public static IRegistration<IPrimeraPrinter> IP60 { get; } = new Registration<IPrimeraPrinter>("IP60");
        public static IRegistration<IPrimeraPrinter> LX500 { get; } = new Registration<IPrimeraPrinter>("LX500");
        public static IRegistration<IPrimeraPrinter> LX600 { get; } = new Registration<IPrimeraPrinter>("LX600");
        public static IRegistration<IPrimeraPrinter> LX610 { get; } = new Registration<IPrimeraPrinter>("LX610");
        public static IRegistration<IPrimeraPrinter> LX910 { get; } = new Registration<IPrimeraPrinter>("LX910");
    }
}
