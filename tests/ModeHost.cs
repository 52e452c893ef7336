/*
 * Loads the WCDMA application for a test after writing the platform database entries and the
 * instrument product family, and reads data-dictionary parameters back as formatted text. Because
 * Load writes this process-wide state, the assembly attribute turns off parallel test runs.
 */
using System.Collections;
using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Agilent.SA.WCDMA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Wcdma.Tests
{
    /// <summary>Joins the mode as the host does: application, Initialize, display, Start.</summary>
    public static class ModeHost
    {
        public static WcdmaApplication Load(ProductFamilyEnum family, out WcdmaAppDisplay display, string measName = null,
            bool start = true, bool listPowerStepCanRun = true, double preampMaxFreq = 3.6e9)
        {
            // Every call rewrites both entries, so a value set by an earlier test does not carry
            // into the next one.
            Hashtable platform = InstrumentServiceProvider.GetService<ISystemDataService>().DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
            platform["ListPowerStepMeasCanRun"] = listPowerStepCanRun;
            platform["PreampMaxFreq"] = preampMaxFreq;
            LicenseUtil.InstrumentProductFamily = family;
            WcdmaApplication app = new WcdmaApplication();
            app.Initialize(null, measName);
            display = new WcdmaAppDisplay(new InstrumentStyle(), app);
            if (start)
            {
                app.Start();
            }
            return app;
        }

        public static string Value(this WcdmaApplication app, string key)
        {
            return ((IParameter)app.DataDictionary[key]).Format();
        }
    }
}
