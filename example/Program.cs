// A short host for the WCDMA mode: loads it in a window, then answers typed lines until the end of input.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Instrument.Shared;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Agilent.SA.WCDMA;

namespace WcdmaExample
{
    /// <summary>
    /// Console host that parses its arguments, loads the mode and its display, then dispatches one
    /// typed command per line until end of input, after which it tears everything down.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The arguments are used in order: the product family first, then the platform settings,
        /// then the measurement name, all before the mode starts. For example, "MXA_X ACP Foo=2"
        /// selects MXA_X, stores Foo as 2.0 and asks for the ACP measurement.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: WcdmaExample FAMILY [MEAS] [NAME=VALUE ...]");
                return;
            }
            // The parse ignores case, so "mxa_x" selects MXA_X. An unknown family throws here,
            // before any window exists.
            LicenseUtil.InstrumentProductFamily = (ProductFamilyEnum)Enum.Parse(typeof(ProductFamilyEnum), args[0], true);
            Hashtable platform = InstrumentServiceProvider.GetService<ISystemDataService>().DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
            // The split is limited to two pieces, so a value may itself contain '='. For example,
            // "A=B=C" stores key "A" with value "B=C".
            foreach (string[] pair in args.Skip(1).Where(a => a.Contains("=")).Select(a => a.Split(new[] { '=' }, 2)))
            {
                // "true" or "False" is stored as a bool and anything else as an invariant-culture
                // double, so "1.5" becomes 1.5 on any locale. A value that is neither throws, and
                // that throw is not caught.
                platform[pair[0]] = bool.TryParse(pair[1], out bool flag) ? (object)flag : double.Parse(pair[1], CultureInfo.InvariantCulture);
            }

            WcdmaApplication app = new WcdmaApplication();
            // The first argument after the family that has no '=' names the measurement. With
            // none, the name is null.
            app.Initialize(null, args.Skip(1).FirstOrDefault(a => !a.Contains("=")));
            Form window = new Form { Text = "WCDMA", Width = 480, Height = 320 };
            WcdmaAppDisplay display = new WcdmaAppDisplay(new InstrumentStyle(), app) { Dock = DockStyle.Fill };
            window.Controls.Add(display);
            window.Show();
            // Start runs only after the display has been built around the application and the
            // window shown, so the view exists when the mode starts.
            app.Start();
            Console.WriteLine("WCDMA mode started on " + LicenseUtil.InstrumentProductFamily + ", measurement " + app.CurrentMeasurement.Name);

            string line;
            // ReadLine returns null only at end of input, which ends the loop and leads to the
            // teardown below.
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                try
                {
                    Answer(app, display, line.Trim());
                }
                catch (Exception e)
                {
                    // One level of InnerException is unwrapped so the underlying message is
                    // printed. The loop then carries on with the next line.
                    Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
                // No Application.Run message loop exists here, so pending window messages are
                // pumped once after each command.
                System.Windows.Forms.Application.DoEvents();
            }

            // Teardown order is: stop the mode, release its resources, then dispose the display
            // before the application and the window last.
            app.Stop();
            app.ReleaseResources();
            display.Dispose();
            app.Dispose();
            window.Dispose();
            Console.WriteLine("WCDMA mode stopped, resources released, display and application disposed");
        }

        /// <summary>
        /// The whole line is checked against the four two-word hard keys first; otherwise the first
        /// word picks the case. So "key save" opens the Save panel, while "KEY Amplitude" reaches
        /// the KEY case and presses "Amplitude". An unrecognised first word sends the whole line as
        /// SCPI.
        /// </summary>
        private static void Answer(WcdmaApplication app, WcdmaAppDisplay display, string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            ISaveRecallUI saveRecall = (ISaveRecallUI)InstrumentServiceProvider.GetService<ISaveRecallService>();
            string hardKey = line.ToUpperInvariant();
            switch (new[] { "KEY MODE SETUP", "KEY INPUT/OUTPUT", "KEY SAVE", "KEY RECALL" }.Contains(hardKey) ? hardKey : words[0].ToUpperInvariant())
            {
                case "MEAS":
                    // Only enabled measurements are searched, by name and ignoring case. An
                    // unknown or disabled name throws, and the loop reports it.
                    app.CurrentMeasurement = app.EnabledMeasurements.FirstOrDefault(m => string.Equals(m.Name, rest, StringComparison.OrdinalIgnoreCase))
                        ?? throw new ArgumentException("no such measurement: " + rest);
                    break;
                case "KEY MODE SETUP":
                    display.PressModeSetup();
                    break;
                case "KEY INPUT/OUTPUT":
                    display.PanelBase.SetContext(new SoftPanelActivationInfo(typeof(IOPanelInfo), null));
                    break;
                case "KEY SAVE":
                    display.PanelBase.SetContext(saveRecall.GetPanel(SaveRecallPanelType.Save, app.Name));
                    break;
                case "KEY RECALL":
                    display.PanelBase.SetContext(saveRecall.GetPanel(SaveRecallPanelType.Recall, app.Name));
                    break;
                case "KEY":
                    display.PanelBase.Press(rest);
                    break;
                case "PRESET":
                    app.Preset(false);
                    break;
                case "ACQUIRE":
                    // The argument must be an integer. Otherwise the parse throws and the loop
                    // prints the error.
                    SignalAnalyzer.Acquire(app.CurrentMeasurement, int.Parse(rest));
                    break;
                case "SHOW":
                    Show(app, display);
                    break;
                case "GET":
                    object item = app.DataDictionary[rest];
                    // A parameter prints its formatted value plus whether it is enabled, or the
                    // reason it is disabled. Any other entry prints its ToString, and a missing
                    // key prints "no such entry".
                    Console.WriteLine(item is IParameter p ? p.Format() + (p.Enabled ? " (enabled)" : " (disabled: " + p.DisabledErrorMessage + ")") : item?.ToString() ?? "no such entry");
                    break;
                default:
                    string answer = app.ScpiExtender.Execute(line);
                    // A null answer means the command returned nothing, so nothing is printed.
                    if (answer != null)
                    {
                        Console.WriteLine(answer);
                    }
                    break;
            }
        }

        /// <summary>
        /// Prints the measurement state, then, only if a soft panel is current, that panel and its
        /// keys.
        /// </summary>
        private static void Show(WcdmaApplication app, WcdmaAppDisplay display)
        {
            Console.WriteLine("measurement: " + app.CurrentMeasurement.Name + " (view: " + display.ActiveMeasurementView?.Measurement.Name + ")");
            Console.WriteLine("enabled: " + string.Join(" ", app.EnabledMeasurements.Select(m => m.Name)));
            Console.WriteLine("preselector centrings: " + SignalAnalyzer.PreselectorCenterings);
            SoftPanel panel = display.PanelBase.Current;
            if (panel == null)
            {
                return;
            }
            Console.WriteLine("panel: " + panel.GetType().Name + " (help " + panel.HelpContext + ")");
            // GetMembers returns only public members, and only fields and properties are kept.
            // Each one that the panel reports as a soft key is printed.
            foreach (MemberInfo member in panel.GetType().GetMembers().Where(m => m is FieldInfo || m is PropertyInfo))
            {
                if (panel.GetSoftKeyInfo(member.Name) is SoftKey key)
                {
                    // A branch key names the panel it opens: the panel's own type once it is
                    // built, otherwise its info type.
                    SoftPanelActivationInfo branch = (key as BranchSoftKey)?.BranchContext;
                    Console.WriteLine("  key " + member.Name + ": text \"" + key.SupplementalText + "\", " + (key.Visible ? "visible" : "hidden")
                        + ", help " + key.HelpContext + (branch != null ? ", branches to " + (branch.Panel?.GetType() ?? branch.PanelInfoType).Name : ""));
                }
            }
        }
    }
}
