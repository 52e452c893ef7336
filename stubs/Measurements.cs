// Stand-in for the analyzer host's measurement library: the measurements and views the WCDMA mode
// builds, and the host helpers it calls while it sets itself up. Plain where nothing needs their
// work; not the host's own code.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Agilent.SA.Application;
using Agilent.SA.Common.DR;
using Agilent.SA.Instrument.Shared;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.NativeMemory.Arrays;
using Keysight.SA.Data;
using Xsa.Measurement.Core;

namespace Agilent.SA.Measurements
{
    public enum MeasMode { EditOnly, WCDMA }
    public enum OnOffAuto { Auto }

    public interface IMeasurement
    {
        string Name { get; }
    }

    public interface IIQCaptureMeasurement
    {
        void StoreRawdataToCaptureBuffer();
    }

    public class MeasConfig
    {
        public bool SupportAmpcor { get; set; }
        public bool SupportBBIQ { get; set; }
        public bool SupportAuxWB { get; set; }
    }

    public class WaveformMeasConfig : MeasConfig { }

    public class Measurement : IMeasurement
    {
        public Measurement(string name, ApplicationBase app, MeasConfig config)
        {
            Name = name;
            App = app;
            Config = config;
        }

        public string Name { get; }
        public ApplicationBase App { get; }
        public MeasConfig Config { get; }
        public string SetupName { get; private set; }
        public float[] LastAcquisition { get; set; }

        public void ConstructRelationWithMac(string setupName)
        {
            SetupName = setupName;
        }

        public void SetupHandler(bool sweepAllowFft, bool flag, double span, bool flag2, OnOffAuto mode)
        {
        }
    }

    /// <summary>A measurement that captures IQ data and can hand it to the capture buffer.</summary>
    public class IQMeasurement : Measurement, IIQCaptureMeasurement
    {
        public IQMeasurement(string name, ApplicationBase app, MeasConfig config) : base(name, app, config)
        {
        }

        public void StoreRawdataToCaptureBuffer()
        {
            if (LastAcquisition != null)
            {
                IIQCaptureApplication app = (IIQCaptureApplication)App;
                app.CaptureBuffer?.Dispose();
                app.CaptureBuffer = new SingleArray(LastAcquisition);
            }
        }
    }

    public interface IMeasurementViewContainer
    {
        IMeasurement Measurement { get; }
    }

    /// <summary>A measurement's view: it shows the measurement's name.</summary>
    public class MeasurementViewContainer : UserControl, IMeasurementViewContainer
    {
        public MeasurementViewContainer(IMeasurement meas)
        {
            Measurement = meas;
            Controls.Add(new Label { Text = meas.Name, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
        }

        public IMeasurement Measurement { get; }
    }

    /// <summary>The host's preselector centring, joined to the action that asks for it.</summary>
    public class CommonPreselectorCenter
    {
        public CommonPreselectorCenter(ImmediateAction action)
        {
            action.Executed += (sender, e) => SignalAnalyzer.CenterPreselector();
        }
    }

    public static class AttenParamFactory
    {
        public static IRelativeAmplitudeParameter CreatePeakToAverageRatio(ScpiExtender scpi, double defaultValue)
        {
            return new RelativeAmplitudeParameter { Key = "Peak To Mean Ratio For Standard", DefaultValue = defaultValue, Value = defaultValue };
        }
    }

    public class CalcClimitsFail
    {
        private BooleanParameter m_result;

        public CalcClimitsFail(ApplicationBase app) { }

        public void InitializeDataObject()
        {
            m_result = new BooleanParameter { Key = "Calculate Climits Fail" };
        }

        public void AddScpi(ScpiTree tree) { }
    }

    public class CalcDataCompPeak
    {
        public CalcDataCompPeak(int traceCount, bool flag, ApplicationBase app) { }
        public void AddScpi(ScpiTree tree) { }
    }

    public class BwcTriggerCommands
    {
        public BwcTriggerCommands(ApplicationBase app) { }
        public void AddScpi(ScpiTree tree) { }
    }

    public static class MmemCapturedScpiNode
    {
        public static void AddScpiMmemCapturedNode(ScpiTree tree) { }
    }

    public class StateFactoryManager : IDisposable
    {
        public StateFactoryManager(IDataDictionary data, ScpiExtender scpi) { }
        public void Add(object factory, bool flag) { }
        public void Dispose() { }
    }

    public class ModeTriggerParamFactory
    {
        public ModeTriggerParamFactory(IDataDictionary data, ScpiExtender scpi) { }
    }

    public static class NoiseReducStateFactory
    {
        public static IOnOffParameter CreateNfeState(bool state)
        {
            return new BooleanParameter { Key = "Noise Floor Extension", DefaultValue = state, Value = state };
        }

        public static void AddNfeScpi(ScpiExtender scpi, IOnOffParameter state, object extra) { }
    }

    public class NoiseReducParamEvents
    {
        public NoiseReducParamEvents(IOnOffParameter state, EventsManager events) { }
    }

    public static class GlobalStateUtility
    {
        public static void InitGlobalCenterFrequencySupportedState(IDataDictionary data) { }
        public static void InitGlobalBandLimitExtensionSupportedState(IDataDictionary data) { }
    }

    public static class GateParamFactory
    {
        public static void AddStateSharing(Dictionary<string, SharingInfo> table, bool flag) { }
    }

    public static class BackplaneTriggerParamSharing
    {
        public static void AddSharingInfo(Dictionary<string, SharingInfo> table) { }
    }

    public static class InternalTriggerParamSharing
    {
        public static void AddSharingInfo(Dictionary<string, SharingInfo> table) { }
    }

    public static class SteppedBucketsParamSharing
    {
        public static void AddSharingInfo(Dictionary<string, SharingInfo> table) { }
    }

    public static class BBIQParamSharing
    {
        public static void AddSharingInfo(Dictionary<string, SharingInfo> table) { }
    }

    public static class FixedCfStepHelper
    {
        public static void ConfigDepInfo(ApplicationBase app) { }
    }

    public class CorrectionStateDepInfo : DataObjDepInfo
    {
        public CorrectionStateDepInfo(IDataDictionary data) : base(null, data, null) { }
    }

    public class MPAdapterCorrectionStateDepInfo : DataObjDepInfo
    {
        public MPAdapterCorrectionStateDepInfo(IDataDictionary data) : base(null, data, null) { }
    }

    /// <summary>The superior for "Radio Device".</summary>
    public class RadioDeviceDepInfo : DataObjDepInfo
    {
        public RadioDeviceDepInfo(IDataDictionary data) : base(data["Radio Device"], data, null) { }
    }

    /// <summary>Sets the host's "ExtGainEnum" to the mode's external gain selection.</summary>
    public class ExtGainEnumDepInfo : DataObjDepInfo
    {
        public ExtGainEnumDepInfo(IDataDictionary data, Type[] superiors) : base(data["ExtGainEnum"], data, superiors) { }

        public override void Adjust()
        {
            ((IEnumParameter)_externalObj).Value = ((IEnumParameter)_data["ExternalGainValueSelection"]).Value;
        }
    }
}

namespace Agilent.SA.Measurements.Acpr
{
    public class AcprMeasurement : Measurement
    {
        public AcprMeasurement(ApplicationBase app, MeasConfig config, MeasMode mode, int offsets) : base("ACP", app, config) { }
    }

    public class AcprViewContainer : MeasurementViewContainer
    {
        public AcprViewContainer(IMeasurement meas) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.ChannelPower
{
    public class ChpMeasurement : Measurement
    {
        public ChpMeasurement(ApplicationBase app, MeasConfig config, MeasMode mode) : base("CHP", app, config) { }
    }

    public class ChpViewContainer : MeasurementViewContainer
    {
        public ChpViewContainer(IMeasurement meas) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.OccupiedBW
{
    public class ObwMeasurement : Measurement
    {
        public ObwMeasurement(ApplicationBase app, MeasConfig config, MeasMode mode) : base("OBW", app, config) { }
    }

    public class ObwViewContainer : MeasurementViewContainer
    {
        public ObwViewContainer(IMeasurement meas) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.Sem
{
    public class SemMeasurement : Measurement
    {
        public SemMeasurement(ApplicationBase app, MeasConfig config, MeasMode mode, int offsets) : base("SEM", app, config) { }
    }

    public class SemMeasurementViewContainer : MeasurementViewContainer
    {
        public SemMeasurementViewContainer(IMeasurement meas, ApplicationView display, MeasMode mode) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.MonitorSpectrum
{
    public class MonitorSpecMeasurement : Measurement
    {
        public MonitorSpecMeasurement(ApplicationBase app, MeasConfig config, MeasMode mode, double span) : base("MON", app, config) { }
    }

    public class MonitorSpecViewContainer : MeasurementViewContainer
    {
        public MonitorSpecViewContainer(IMeasurement meas) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.Ccdf
{
    public class WcdmaCcdfMeasurement : IQMeasurement
    {
        public WcdmaCcdfMeasurement(ApplicationBase app, MeasConfig config) : base("PST", app, config) { }
    }

    public class WcdmaCcdfViewContainer : MeasurementViewContainer
    {
        public WcdmaCcdfViewContainer(IMeasurement meas) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.Waveform
{
    public class WcdmaWaveformMeas : Measurement
    {
        public WcdmaWaveformMeas(ApplicationBase app, WaveformMeasConfig config) : base("WAV", app, config) { }
    }

    public class WcdmaWaveformViewContainer : MeasurementViewContainer
    {
        public WcdmaWaveformViewContainer(IMeasurement meas) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.QpskEvm
{
    public class WcdmaQpskEvmMeasurement : IQMeasurement
    {
        public WcdmaQpskEvmMeasurement(string name, ApplicationBase app, MeasConfig config) : base(name, app, config) { }
    }

    public class WcdmaQpskEvmViewContainer : MeasurementViewContainer
    {
        public WcdmaQpskEvmViewContainer(IMeasurement meas) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.CodeDomainWcdma
{
    public class CdpWcdmaMeasurement : IQMeasurement
    {
        public CdpWcdmaMeasurement(string name, ApplicationBase app, MeasConfig config) : base(name, app, config) { }
    }

    public class CdpWcdmaViewContainer : MeasurementViewContainer
    {
        public CdpWcdmaViewContainer(IMeasurement meas) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.WcdmaRho
{
    public class RhoWcdmaMeasurement : IQMeasurement
    {
        public RhoWcdmaMeasurement(string name, ApplicationBase app, MeasConfig config) : base(name, app, config) { }
    }

    public class RhoWcdmaViewContainer : MeasurementViewContainer
    {
        public RhoWcdmaViewContainer(IMeasurement meas) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.PowerStep
{
    public class PowerStepMeas : Measurement
    {
        public PowerStepMeas(string name, ApplicationBase app, MeasConfig config) : base(name, app, config) { }
    }

    public class PowerStepViewContainer : MeasurementViewContainer
    {
        public PowerStepViewContainer(IMeasurement meas) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.SpuriousEmission
{
    public class SpuriousEmissionMeasurement : Measurement
    {
        public SpuriousEmissionMeasurement(string name, ApplicationBase app, MeasConfig config, MeasMode mode) : base(name, app, config) { }
    }

    public class SpuriousEmissionViewContainer : MeasurementViewContainer
    {
        public SpuriousEmissionViewContainer(IMeasurement meas) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.CombinedWcdma
{
    public class CombinedWcdmaMeasurement : Measurement
    {
        public CombinedWcdmaMeasurement(string name, ApplicationBase app, MeasConfig config) : base(name, app, config) { }
    }

    public class CombinedWcdmaViewContainer : MeasurementViewContainer
    {
        public CombinedWcdmaViewContainer(IMeasurement meas) : base(meas) { }
    }
}

namespace Agilent.SA.Measurements.ListPowerStep
{
    public class LPSMeasurement : Measurement
    {
        public LPSMeasurement(string name, ApplicationBase app, MeasConfig config) : base(name, app, config) { }
    }

    public class LPSViewContainer : MeasurementViewContainer
    {
        public LPSViewContainer(IMeasurement meas) : base(meas) { }
    }
}
