/*
 * Tests of loading and configuring the WCDMA mode: the measurements each product family gets and
 * which one is current, licence-driven locking of HSDPA and HSPA+, the radio device's effect on
 * gain settings, SCPI parsing, soft-panel navigation, data-source rules, save/recall panels, Start
 * and Stop corrections, preset preamp alignment and buffer release. Every test builds a fresh
 * application through ModeHost.Load, drives it through SCPI strings, data-dictionary parameters or
 * panel key presses, and reads results back by name. Name lists are compared as space-joined
 * strings, so order is part of each expectation.
 */
using System;
using System.Linq;
using Agilent.SA.Application.Controls;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Types;
using Agilent.SA.WCDMA;
using Keysight.NativeMemory.Arrays;
using Xunit;

namespace Wcdma.Tests
{
    public class WcdmaModeTests
    {
        /// <summary>
        /// Serves both as the full measurement list of the first two families below and as the
        /// enabled set checked for CXA_X; EVMQ comes before PCON here but after it in the longer
        /// lists.
        /// </summary>
        private const string Core = "CHP ACP SEM OBW CDP RHO EVMQ PCON";

        /// <summary>
        /// Families with the core list start on CHP; the two longer lists start on MON.
        /// </summary>
        [Theory]
        [InlineData(ProductFamilyEnum.CXA_X, "CHP", Core)]
        [InlineData(ProductFamilyEnum.MXA_X, "CHP", Core)]
        [InlineData(ProductFamilyEnum.UXA_X, "MON", "CHP ACP SEM SPUR OBW PST CDP RHO PCON EVMQ MON WAV")]
        [InlineData(ProductFamilyEnum.PXA_X, "MON", "CHP ACP SEM OBW PST CDP RHO PCON EVMQ MON WAV")]
        public void LoadingTheModeAddsTheFamilysMeasurementsEachWithItsView(ProductFamilyEnum family, string current, string names)
        {
            WcdmaApplication app = ModeHost.Load(family, out WcdmaAppDisplay display);

            Assert.Equal(names, string.Join(" ", app.Measurements.Select(m => m.Name)));
            Assert.Equal(current, app.CurrentMeasurement.Name);
            // The display's active view must track the current measurement here and after every
            // assignment in the loop below.
            Assert.Same(app.CurrentMeasurement, display.ActiveMeasurementView.Measurement);
            Assert.Equal("Wcdma.1.0", ((Measurement)app.CurrentMeasurement).SetupName);
            foreach (IMeasurement meas in app.Measurements)
            {
                app.CurrentMeasurement = meas;
                Assert.Same(meas, display.ActiveMeasurementView.Measurement);
            }
        }

        /// <summary>
        /// A named measurement is taken only if the family has it: PST is missing from the CXA_X
        /// list and CWCD from the UXA_X list, so both cases fall back to CHP.
        /// </summary>
        [Theory]
        [InlineData(ProductFamilyEnum.CXA_X, "EVMQ", "EVMQ")]
        [InlineData(ProductFamilyEnum.CXA_X, "PST", "CHP")]
        [InlineData(ProductFamilyEnum.UXA_X, "CWCD", "CHP")]
        public void AMeasurementNamedAtInitializeIsSelectedWhenTheFamilyHasIt(ProductFamilyEnum family, string named, string current)
        {
            WcdmaApplication app = ModeHost.Load(family, out WcdmaAppDisplay display, named);

            Assert.Equal(current, app.CurrentMeasurement.Name);
            Assert.Equal(current, display.ActiveMeasurementView.Measurement.Name);
        }

        [Fact]
        public void WithoutTheLicenceTheCombinedAndListPowerStepMeasurementsStayOutAfterAPreset()
        {
            WcdmaApplication app = ModeHost.Load(ProductFamilyEnum.UXA_X, out _);
            string enabled = "CHP ACP SEM SPUR OBW PST CDP RHO PCON EVMQ MON WAV";

            // The enabled list is the same before and after Preset(false), and CWCD and LPSTep are
            // absent altogether, even though Load leaves ListPowerStepMeasCanRun true.
            Assert.Equal(enabled, string.Join(" ", app.EnabledMeasurements.Select(m => m.Name)));
            app.Preset(false);
            Assert.Equal(enabled, string.Join(" ", app.EnabledMeasurements.Select(m => m.Name)));
            Assert.Null(app.GetMeasurement("CWCD"));
            Assert.Null(app.GetMeasurement("LPSTep"));
        }

        [Fact]
        public void CxaKeepsTheCoreMeasurementsEnabled()
        {
            WcdmaApplication app = ModeHost.Load(ProductFamilyEnum.CXA_X, out _);

            Assert.Equal(Core, string.Join(" ", app.EnabledMeasurements.Select(m => m.Name)));
        }

        [Fact]
        public void HsdpaAndHspaPlusAreOffAndLockedWithoutTheLicence()
        {
            // The change reaches every mode this process loaded: on CXA each of them has its measurements.
            WcdmaApplication started = ModeHost.Load(ProductFamilyEnum.CXA_X, out WcdmaAppDisplay display);
            // This application is never started, and before the licence event its HSDPA switch
            // reads "1", so the later "0" shows the change reached it as well.
            WcdmaApplication loaded = ModeHost.Load(ProductFamilyEnum.CXA_X, out _, start: false);
            Assert.Equal("1", loaded.Value("Hsdpa Enable"));

            LicenseHandlerHelper.RaiseLicenseChanged("WCDMA");

            foreach (WcdmaApplication app in new[] { started, loaded })
            {
                foreach (string key in new[] { "Hsdpa Enable", "Hspa Plus Enable" })
                {
                    Assert.Equal("0", app.Value(key));
                    Assert.False(((IParameter)app.DataDictionary[key]).Enabled);
                }
                // A locked parameter fails with InvalidOperationException, unlike the
                // ArgumentException that a malformed command raises.
                Assert.Throws<InvalidOperationException>(() => app.ScpiExtender.Execute(":RADio:CONFigure:HSDPa ON"));
            }
            display.PressModeSetup();
            display.PanelBase.Press("DemodKey");
            // Pressing the locked key fails with the same exception type as the SCPI path.
            Assert.Throws<InvalidOperationException>(() => display.PanelBase.Press("HsdpaEnableKey"));
        }

        [Fact]
        public void TheRadioDeviceSetsExternalGainAndPeakToMeanRatio()
        {
            WcdmaApplication app = ModeHost.Load(ProductFamilyEnum.CXA_X, out WcdmaAppDisplay display);

            app.ScpiExtender.Execute(":RADio:STANdard:DEVice MOBile");
            // The lower-case abbreviated query without the STANdard node reads the same setting,
            // so headers match regardless of case and that node is optional.
            Assert.Equal("MOB", app.ScpiExtender.Execute("rad:dev?"));
            Assert.Equal("MS", app.Value("ExternalGainValueSelection"));
            Assert.Equal("MS", app.Value("ExtGainEnum"));
            Assert.Equal("6", app.Value("Peak To Mean Ratio For Standard"));

            display.PressModeSetup();
            display.PanelBase.Press("RadioKey");
            // One press of the device key moves from mobile back to base, and the gain selection
            // and ratio follow to "BTS" and 12.4.
            display.PanelBase.Press("DeviceKey");
            Assert.Equal("BASE", app.ScpiExtender.Execute(":SENSe:RADio:STANdard:DEVice?"));
            Assert.Equal("BTS", app.Value("ExtGainEnum"));
            Assert.Equal("12.4", app.Value("Peak To Mean Ratio For Standard"));
        }

        [Fact]
        public void ScpiRejectsUnknownHeadersAndValues()
        {
            WcdmaApplication app = ModeHost.Load(ProductFamilyEnum.CXA_X, out _);

            // "DEVi" and "MOBI" are neither the short nor the long form of their words, and the
            // device still reads BASE afterwards, so a rejected command changes nothing.
            Assert.Throws<ArgumentException>(() => app.ScpiExtender.Execute(":RADio:STANdard:DEVi MOB"));
            Assert.Throws<ArgumentException>(() => app.ScpiExtender.Execute(":RADio:DEVice MOBI"));
            Assert.Equal("BASE", app.ScpiExtender.Execute(":RADio:DEVice?"));
        }

        [Fact]
        public void TheModeSetupKeyOpensTheRadioAndDemodMenus()
        {
            ModeHost.Load(ProductFamilyEnum.CXA_X, out WcdmaAppDisplay display);

            display.PressModeSetup();
            ModeSetupPanelInfo modeSetup = Assert.IsType<ModeSetupPanelInfo>(display.PanelBase.Current);
            Assert.Equal(4536, modeSetup.HelpContext);
            Assert.Equal(4573, modeSetup.RadioKey.HelpContext);
            Assert.Equal(4574, modeSetup.DemodKey.HelpContext);

            display.PanelBase.Press("RadioKey");
            RadioPanel radio = Assert.IsType<RadioPanel>(display.PanelBase.Current);
            Assert.Equal(4500, radio.DeviceKey.HelpContext);
            // The demod key is pressed from the mode-setup menu, so that menu is reopened after
            // the radio menu.
            display.PressModeSetup();
            display.PanelBase.Press("DemodKey");
            WcdmaDemodPanel demod = Assert.IsType<WcdmaDemodPanel>(display.PanelBase.Current);
            Assert.Equal(4999, demod.HspaPlusEnableKey.HelpContext);
        }

        [Fact]
        public void TheDataSourceIsLockedToInputsOutsideIqMeasurementsAndShownOnTheInputOutputPanel()
        {
            WcdmaApplication app = ModeHost.Load(ProductFamilyEnum.CXA_X, out WcdmaAppDisplay display);

            // With the default measurement current, the capture source is refused and the source
            // stays at INT; CDP then accepts it.
            Assert.Throws<InvalidOperationException>(() => app.ScpiExtender.Execute(":FEED:DATA CAPT"));
            Assert.Equal("INT", app.ScpiExtender.Execute(":FEED:DATA?"));
            app.CurrentMeasurement = app.GetMeasurement("CDP");
            app.ScpiExtender.Execute(":FEED:DATA CAPTure");
            Assert.Equal("Capture Buffer", OpenInputOutput(display)._dataSourceBtn.SupplementalText);
            // Switching to ACP puts the source back to INT, read here through the :FEED:SOURce?
            // form, and the capture source is refused again.
            app.CurrentMeasurement = app.GetMeasurement("ACP");
            Assert.Equal("INT", app.ScpiExtender.Execute(":FEED:SOURce?"));
            Assert.Throws<InvalidOperationException>(() => app.ScpiExtender.Execute(":FEED:DATA CAPT"));

            IOPanelInfo io = OpenInputOutput(display);
            Assert.Equal("Inputs", io._dataSourceBtn.SupplementalText);
            Assert.True(io._dataSourceBtn.Visible);
            display.PanelBase.Press("_dataSourceBtn");
            DataSourcePanel dataSource = Assert.IsType<DataSourcePanel>(display.PanelBase.Current);
            Assert.Equal(3095, dataSource.HelpContext);
            // Under ACP the capture-buffer key throws; after switching to RHO the same press sets
            // the source to CAPT.
            Assert.Throws<InvalidOperationException>(() => display.PanelBase.Press("CaptureBufferButton"));
            app.CurrentMeasurement = app.GetMeasurement("RHO");
            display.PanelBase.Press("CaptureBufferButton");
            Assert.Equal("CAPT", app.ScpiExtender.Execute(":FEED:DATA?"));
        }

        /// <summary>
        /// Activates the input/output panel directly through SetContext rather than through a key
        /// chain, then casts whatever panel is current, so the cast fails if activation lands
        /// elsewhere.
        /// </summary>
        private static IOPanelInfo OpenInputOutput(WcdmaAppDisplay display)
        {
            display.PanelBase.SetContext(new Agilent.SA.AppCommon.SoftPanelActivationInfo(typeof(IOPanelInfo), null));
            return (IOPanelInfo)display.PanelBase.Current;
        }

        [Fact]
        public void HspaPlusGoesOffWhenHsdpaGoesOff()
        {
            // Not started, so HSDPA still reads on; the key press turns it off and pulls HSPA+ to
            // "0", and turning HSDPA back on through SCPI does not bring HSPA+ back.
            WcdmaApplication app = ModeHost.Load(ProductFamilyEnum.CXA_X, out WcdmaAppDisplay display, start: false);

            display.PressModeSetup();
            display.PanelBase.Press("DemodKey");
            display.PanelBase.Press("HsdpaEnableKey");
            Assert.Equal("0", app.Value("Hspa Plus Enable"));
            app.ScpiExtender.Execute(":RADio:CONFigure:HSDPa:STATe ON");
            Assert.Equal("0", app.Value("Hspa Plus Enable"));
        }

        [Fact]
        public void TheModeRegistersItsSaveAndRecallPanelsAndTrimsTheHostsRecallPanel()
        {
            ModeHost.Load(ProductFamilyEnum.CXA_X, out WcdmaAppDisplay display);
            ISaveRecallUI saveRecall = (ISaveRecallUI)InstrumentServiceProvider.GetService<ISaveRecallService>();

            Assert.Equal(16713, Assert.IsType<SoappExportPanel>(saveRecall.GetPanel(SaveRecallPanelType.Save, "WCDMA")).CaptureBufferBtn.HelpContext);
            Assert.Equal(16712, Assert.IsType<SoappImportPanel>(saveRecall.GetPanel(SaveRecallPanelType.Recall, "WCDMA")).CaptureBufferBtn.HelpContext);
            // The host's own recall panel is fetched from the panel provider to check that loading
            // the mode hid its trace-update key.
            RecallPanel recall = (RecallPanel)display.PanelBase.AppPanelProvider[typeof(RecallPanel)];
            Assert.False(recall.TraceUpdateButton.Visible);
        }

        [Fact]
        public void StartSetsExternalGainFromTheDeviceAndCorrectionsFollowStartAndStop()
        {
            // Mobile device with ExtGainEnum forced to BTS leaves a mismatch that Start resolves
            // from the device: it sets "MS", disables the preamp gain entry, enables the mobile
            // loss entry and turns corrections on until Stop.
            WcdmaApplication app = ModeHost.Load(ProductFamilyEnum.CXA_X, out _, start: false);
            app.ScpiExtender.Execute(":RADio:DEVice MOB");
            ((IParameter)app.DataDictionary["ExtGainEnum"]).Parse("BTS");

            app.Start();
            Assert.Equal("MS", app.Value("ExtGainEnum"));
            Assert.False(((IParameter)app.DataDictionary["ExtGainPreampDb"]).Enabled);
            Assert.True(((IParameter)app.DataDictionary["ExtGainMsLossDb"]).Enabled);
            Assert.True(app.AmplitudeCorrectionState);
            app.Stop();
            Assert.False(app.AmplitudeCorrectionState);
        }

        /// <summary>
        /// With a preamp limit of 0 both preamp parameters end disabled with one message; with
        /// 3.6e9 they stay enabled yet carry a different message, so the message is set either way.
        /// </summary>
        [Theory]
        [InlineData(0.0, false, "FTR0151")]
        [InlineData(3.6e9, true, "MEAS_not_supported_for_MW_FE")]
        public void PresetAlignsThePreampWithThePreampableFrequency(double preampMaxFreq, bool enabled, string message)
        {
            WcdmaApplication app = ModeHost.Load(ProductFamilyEnum.CXA_X, out _, preampMaxFreq: preampMaxFreq);

            app.Preset(false);
            foreach (string key in new[] { "Internal Preamp", "Internal Preamp Band" })
            {
                IParameter preamp = (IParameter)app.DataDictionary[key];
                Assert.Equal(enabled, preamp.Enabled);
                Assert.Equal(message, preamp.DisabledErrorMessage);
            }
        }

        [Fact]
        public void ReleaseAndDisposeReleaseTheCaptureBufferOnce()
        {
            WcdmaApplication app = ModeHost.Load(ProductFamilyEnum.CXA_X, out _);
            SingleArray buffer = new SingleArray(new float[4]);
            // The buffer is assigned directly so the test keeps its own reference and can see that
            // the release disposed it.
            app.CaptureBuffer = buffer;

            app.ReleaseResources();
            Assert.Null(app.CaptureBuffer);
            Assert.Throws<ObjectDisposedException>(() => buffer.Length);
            // Dispose runs after the release has already nulled and disposed the buffer; the test
            // passes only if that second pass does not throw.
            app.Dispose();
        }
    }
}
