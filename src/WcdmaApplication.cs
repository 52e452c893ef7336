/*
 * Builds the WCDMA measurement application. The constructor creates the mode's shared parameters
 * and their SCPI bindings. Initialize reads the platform database and the license, creates and
 * registers the measurements the instrument family allows, sets up state sharing and dependency
 * rules, and then enables or removes measurements by license. A private copy of the platform
 * database holds the license flags that DoStart, SetMeasurementLicense and the preset handler read
 * later, and two license subscriptions keep those flags, the HSDPA and HSPA+ switches and the
 * enabled measurement set current. An immediate action fills the IQ capture buffer from the
 * current measurement, the buffer's length sets a validity flag, and the buffer is released with
 * the application's resources.
 */
using System;
using System.Collections;

using System.Windows.Forms;

using Agilent.SA.Application;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.ChannelPower;
using Agilent.SA.Measurements.Acpr;
using Agilent.SA.Measurements.Sem;
using Agilent.SA.Measurements.MonitorSpectrum;
using Agilent.SA.Measurements.OccupiedBW;
using Agilent.SA.Measurements.SpuriousEmission;
using Agilent.SA.Measurements.CodeDomainWcdma;
using Agilent.SA.Measurements.PowerStep;
using Agilent.SA.Measurements.Waveform;
using Agilent.SA.Measurements.WcdmaDeps;
using Agilent.SA.Measurements.WcdmaRho;
using Agilent.SA.Measurements.ListPowerStep;
using Agilent.SA.Measurements.CombinedWcdma;
using Agilent.SA.Measurements.QpskEvm;

using Agilent.SA.InstInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;

using Agilent.SA.Measurements.Ccdf;
using Agilent.SA.Types;
using Agilent.SA.Utils;

using Xsa.Measurement.Core;
using Keysight.NativeMemory.Arrays;
using Keysight.SA.InstConfInterfaces;
using Keysight.SA.Data;

namespace Agilent.SA.WCDMA
{
    /// <summary>
    /// Measurement application that supports a set of measurements
    /// and results.
    /// </summary>
    public partial class WcdmaApplication : ApplicationBase, IIQCaptureApplication
    {
        #region Public Property

        /// <summary>
        /// IQ samples held for reuse as a data source. UpdateStatusForCaptureBuffer judges their
        /// length, and ReleaseCaptureBuffer disposes them and sets the property back to null.
        /// </summary>
        public SingleArray CaptureBuffer { get; set; }
        public Hashtable IQDataTable { get; set; }
        #endregion

        #region Member Variables

        /// <summary>
        /// Trace index limit passed to CalcDataCompPeak when InitializeComponent builds it.
        /// </summary>
        public const int MAX_NUM_OF_TRACE_INDEX = 50;
        public const double DIVS_TO_CENTER_FREQ_STEP = 1e3; // 1e3 Hz

        /// <summary>
        /// GetPlatformInformation also writes this value into the platform table as "CFDefault", so
        /// that entry holds 1e9 Hz whatever the system table carried.
        /// </summary>
        public const double MAX_CENTER_FREQ_STEP = 1e9; // 1 GHz
        public const double MIN_CENTER_FREQ_STEP = 1e3; // 1 kHz
        public const double STEP_CENTER_FREQ_STEP = 10e3; // 10 kHz
        public const double RPG_CENTER_FREQ_STEP = 1e3; // 1 kHz

        public const double CHIP_RATE_DEFAULT = 3.84e6;
        public const double SAMPLE_RATE_DEFAULT = 7.5e6;
        /// <summary>
        /// One slot is 2560 chips. At CHIP_RATE_DEFAULT of 3.84e6 chips per second that spans 2560
        /// / 3.84e6, about 666.7 microseconds.
        /// </summary>
        public const int NUM_OF_CHIPS_PER_SLOT = 2560;
        /// <summary>
        /// Minimum capture buffer length, in samples, that UpdateStatusForCaptureBuffer accepts as
        /// valid. It equals one slot of chips, so a 2559-sample buffer is flagged invalid and a
        /// 2560-sample buffer valid.
        /// </summary>
        public const int NUM_OF_SAMPLES_PER_SLOT_DEFAULT = NUM_OF_CHIPS_PER_SLOT;

        /// <summary>
        /// Private copy of the system platform database, extended with "CFDefault" and the
        /// HSDPALicense, HSPAPlusLicense and FCMALicense flags. It is published as
        /// "PlatformDatabase" in this application's data dictionary and read by Initialize,
        /// DoStart, SetMeasurementLicense and the preset handler.
        /// </summary>
        private Hashtable m_platformDBItems;
        CommonPreselectorCenter m_commonPreselCenter;

        /// <summary>
        /// The CCDF, waveform, monitor spectrum, spurious emission, combined and list power step
        /// fields stay null when Initialize takes the restricted-family branch. Spurious emission
        /// and list power step can also be null in the full branch, so code that uses them checks
        /// for null or runs only in the full branch.
        /// </summary>
        private AcprMeasurement m_acprMeasurement;
        private WcdmaCcdfMeasurement m_ccdfMeasurement;
        private SemMeasurement m_semMeasurement;
        private WcdmaQpskEvmMeasurement m_qpskEvmMeasurement;
        private ChpMeasurement m_chpMeasurement;
        private CdpWcdmaMeasurement m_cdpMeasurement;
        private RhoWcdmaMeasurement m_rhoMeasurement;
        private WcdmaWaveformMeas m_waveformMeasurement;
        private ObwMeasurement m_obwMeasurement;
        private MonitorSpecMeasurement m_monitorSpecMeasurement;
        private PowerStepMeas m_powerStepMeasurement;
        private SpuriousEmissionMeasurement m_spuriousEmissionMeasurement;
        private CombinedWcdmaMeasurement m_combinedWcdmaMeasurement;
        private LPSMeasurement m_lpsMeasurement;

        /// <summary>
        /// Both are created in InitializeComponent. m_calcClimitsFail is also handed to
        /// DataCollector.Collect in Initialize, and both add their SCPI nodes in AddScpi.
        /// </summary>
        CalcDataCompPeak m_calcDataCompPeak;
        CalcClimitsFail m_calcClimitsFail;

        private IEnumParameter<PowRfRangeOptCommandType> m_optAttenMinClip;
        private IRelativeAmplitudeParameter m_peakToMeanRatio;
        /// <summary>
        /// Fetched from the data dictionary as "Calculate Climits Fail" in Initialize, after
        /// DataCollector.Collect has run. MeasurementSwitched writes true to it on every
        /// measurement swap.
        /// </summary>
        private IBooleanParameter m_calcClimitsFailResult;
        /// <summary>
        /// Radio Device selection. IsBase reads it, and its ValueChanged event sets
        /// m_extGainValueSelect to BTS or MS.
        /// </summary>
        private IEnumParameter<RadioDevice> m_deviceSelection;
        private IBooleanParameter m_hsdpaEnable = null;
        private IBooleanParameter m_hspaPlusEnable = null;
        IEnumParameter<ExtGain> m_extGainValueSelect;
        /// <summary>
        /// Data source selector. MeasurementSwitched enables it only for IQ capture measurements;
        /// for any other measurement it forces the value to internal and disables it.
        /// </summary>
        private IEnumParameter<DataSourceSoapp> m_dataSource;
        private ImmediateAction m_currentMeasToCaptureBuffer;
        /// <summary>
        /// Recomputed by UpdateStatusForCaptureBuffer. It starts false and is not saved or
        /// recalled.
        /// </summary>
        private IBooleanParameter m_isCaptureBufferValid;
        /// <summary>
        /// Preselector center action. CommonPreselectorCenter is built around it, and its SCPI
        /// command is bound only when preselector SCPI is available.
        /// </summary>
        private ImmediateAction m_preselectorCenter;
        /// <summary>
        /// Noise floor extension state, created off. NoiseReducParamEvents ties it to the events
        /// manager.
        /// </summary>
        private IOnOffParameter m_noiseFloorExtension;
        private NoiseReducParamEvents m_noiseReducParamEvents;
        #endregion

        #region Public Member

        /// <summary>
        /// Constructor
        /// </summary>
        public WcdmaApplication()
        {
            base.ApplicationName = "WCDMA";
            this.HelpContext = 3530;

            //Initialize component nodes
            this.InitializeComponent();

            // Must follow InitializeComponent, because InitializeEvents subscribes to
            // m_deviceSelection and m_currentMeasToCaptureBuffer, which stay null until
            // InitializeComponent creates them.
            this.InitializeEvents();
        }

        #region ApplicationBase overridden

        /// <summary>
        /// Called after the application is created by the application manager.
        /// </summary>
        /// <param name="appInfo"></param>
        public override void Initialize(IApplicationInfo appInfo, string measName)
        {
            // base.Initialize runs first. GetPlatformInformation must then run before any
            // measurement is created, because the "ListPowerStepMeasCanRun" lookup below and
            // SetMeasurementLicense at the end read the platform table it builds.
            base.Initialize(appInfo, measName);

            // Of these settings, only the application version is used below, to form the setup
            // name passed to each measurement's ConstructRelationWithMac.
            AssemblySettings assemblySettings = new AssemblySettings();
            string factoryMacPort = assemblySettings["macFactoryPort"];
            string factoryMacHost = assemblySettings["macFactoryHost"];
            string factoryMacMode = assemblySettings["macFactoryMode"];
            string applicationVersion = assemblySettings["ApplicationVersion"];

            // Pick up the platform information
            this.GetPlatformInformation();
            // For an application version "2.0" the name becomes "Wcdma.2.0".
            string retrieveSetupName = "Wcdma" + "." + applicationVersion;

            // Measurements built with CreateMeasConfig support amplitude correction, and the IQ
            // ones built with CreateIqMeasConfig also support baseband IQ. Each measurement gets
            // ConstructRelationWithMac right after construction, and the swept ones also get
            // SetupHandler with the family-dependent SweepAllowFft and HandlerSpan values.
            m_acprMeasurement =
                new AcprMeasurement(this,
                                    this.CreateMeasConfig(), MeasMode.EditOnly,
                                    12
                                    );
            m_acprMeasurement.ConstructRelationWithMac(retrieveSetupName);
            m_acprMeasurement.SetupHandler(SweepAllowFft, true, HandlerSpan, false, OnOffAuto.Auto);

            m_semMeasurement =
                new SemMeasurement(this,
                                   this.CreateMeasConfig(), MeasMode.EditOnly,
                                   6
                    );
            m_semMeasurement.ConstructRelationWithMac(retrieveSetupName);
            m_semMeasurement.SetupHandler(SweepAllowFft, true, HandlerSpan, false, OnOffAuto.Auto);

            m_qpskEvmMeasurement =
                new WcdmaQpskEvmMeasurement("EVMQ", this,
                                   this.CreateIqMeasConfig());
            m_qpskEvmMeasurement.ConstructRelationWithMac(retrieveSetupName);

            m_chpMeasurement =
                new ChpMeasurement(this,
                                   this.CreateMeasConfig(), MeasMode.EditOnly);
            m_chpMeasurement.ConstructRelationWithMac(retrieveSetupName);
            m_chpMeasurement.SetupHandler(SweepAllowFft, true, HandlerSpan, false, OnOffAuto.Auto);

            m_obwMeasurement =
                new ObwMeasurement(this,
                                   this.CreateMeasConfig(), MeasMode.EditOnly);
            m_obwMeasurement.ConstructRelationWithMac(retrieveSetupName);
            m_obwMeasurement.SetupHandler(SweepAllowFft, true, HandlerSpan, false, OnOffAuto.Auto);

            m_cdpMeasurement =
                new CdpWcdmaMeasurement("CDP", this,
                                   this.CreateIqMeasConfig());
            m_cdpMeasurement.ConstructRelationWithMac(retrieveSetupName);

            m_rhoMeasurement =
                new RhoWcdmaMeasurement("RHO", this,
                                   this.CreateIqMeasConfig());
            m_rhoMeasurement.ConstructRelationWithMac(retrieveSetupName);

            m_powerStepMeasurement =
                new PowerStepMeas("PCON", this,
                                   this.CreateMeasConfig());
            m_powerStepMeasurement.ConstructRelationWithMac(retrieveSetupName);

            // Families other than the two named here get the full measurement set. The two named
            // families keep only channel power, ACP, SEM, OBW, code domain, rho, QPSK EVM and
            // power step, and take the else branch.
            if (LicenseUtil.InstrumentProductFamily != ProductFamilyEnum.CXA_X && LicenseUtil.InstrumentProductFamily != ProductFamilyEnum.MXA_X)
            {
                //Create CCDF measurements, and set up the handler for them.
                MeasConfig wcdmaCcdfMeasConfig = this.CreateIqMeasConfig();
                // CCDF alone adds auxiliary wideband support on top of the IQ configuration.
                wcdmaCcdfMeasConfig.SupportAuxWB = true;
                m_ccdfMeasurement = new WcdmaCcdfMeasurement(this, wcdmaCcdfMeasConfig);
                m_ccdfMeasurement.ConstructRelationWithMac(retrieveSetupName);

                m_waveformMeasurement =
                    new WcdmaWaveformMeas(this,
                                      this.CreateWaveformMeasConfig());
                m_waveformMeasurement.ConstructRelationWithMac(retrieveSetupName);

                m_monitorSpecMeasurement =
                    new MonitorSpecMeasurement(this,
                                       this.CreateMeasConfig(), MeasMode.EditOnly,
                                       10e6
                                       );
                m_monitorSpecMeasurement.ConstructRelationWithMac(retrieveSetupName);

                // Spurious emission is created only when the family lacks the market attribute
                // tested here, which is why later code checks m_spuriousEmissionMeasurement for
                // null.
                if (!ProductNames.ProductFamilyHasAttribute(LicenseUtil.InstrumentProductFamily, XFamilyMarket.PXA))
                {
                    m_spuriousEmissionMeasurement
                        = new SpuriousEmissionMeasurement("SPUR", this,
                                                          this.CreateMeasConfig(),
                                                          MeasMode.EditOnly);
                    m_spuriousEmissionMeasurement.ConstructRelationWithMac(retrieveSetupName);
                    m_spuriousEmissionMeasurement.SetupHandler(SweepAllowFft, true, HandlerSpan, false, OnOffAuto.Auto);
                }
                m_combinedWcdmaMeasurement =
                    new CombinedWcdmaMeasurement("CWCD", this, this.CreateMeasConfig());
                m_combinedWcdmaMeasurement.ConstructRelationWithMac(retrieveSetupName);
                m_combinedWcdmaMeasurement.SetupHandler(SweepAllowFft, true, HandlerSpan, false, OnOffAuto.Auto);

                // Unboxing needs a bool under this key. A missing entry yields null, and the cast
                // then throws NullReferenceException.
                if ((bool)m_platformDBItems["ListPowerStepMeasCanRun"])
                {
                    m_lpsMeasurement = new LPSMeasurement("LPSTep", this, this.CreateMeasConfig());
                    m_lpsMeasurement.ConstructRelationWithMac(retrieveSetupName);
                }

                // Fields that may be null are checked first, so only measurements that were
                // actually created get registered.
                base.AddMeasurement(m_chpMeasurement);
                base.AddMeasurement(m_acprMeasurement);
                base.AddMeasurement(m_semMeasurement);
                if (m_spuriousEmissionMeasurement != null)
                {
                    base.AddMeasurement(m_spuriousEmissionMeasurement);
                }
                base.AddMeasurement(m_obwMeasurement);
                base.AddMeasurement(m_ccdfMeasurement);
                base.AddMeasurement(m_cdpMeasurement);
                base.AddMeasurement(m_rhoMeasurement);
                base.AddMeasurement(m_powerStepMeasurement);
                base.AddMeasurement(m_qpskEvmMeasurement);
                base.AddMeasurement(m_monitorSpecMeasurement);
                base.AddMeasurement(m_waveformMeasurement);
                base.AddMeasurement(m_combinedWcdmaMeasurement);
                if (m_lpsMeasurement != null)
                {
                    base.AddMeasurement(m_lpsMeasurement);
                }
                // Monitor spectrum is passed as the default alongside the requested measName. The
                // restricted branch passes channel power instead.
                base.SetDefaultOrSelectedMeasurement(m_monitorSpecMeasurement, measName);
            }
            else
            {
                // Restricted-family registration. The measurements created only in the other
                // branch stay null.
                base.AddMeasurement(m_chpMeasurement);
                base.AddMeasurement(m_acprMeasurement);
                base.AddMeasurement(m_semMeasurement);
                base.AddMeasurement(m_obwMeasurement);
                base.AddMeasurement(m_cdpMeasurement);
                base.AddMeasurement(m_rhoMeasurement);
                base.AddMeasurement(m_qpskEvmMeasurement);
                base.AddMeasurement(m_powerStepMeasurement);
                base.SetDefaultOrSelectedMeasurement(m_chpMeasurement, measName);
            }

            // Order matters from here. The collected CalcClimitsFail data must exist before its
            // result is fetched from the dictionary, and the dependency infos must be added before
            // DependencyResolver.Init.
            DataCollector.Collect(m_calcClimitsFail, this, false, base.ScpiExtender);

            ConfParameterSharing();

            InitializeDataObjectByMode();

            // MeasurementSwitched writes to this field without a null check, so the entry must
            // already exist here as an IBooleanParameter.
            m_calcClimitsFailResult = base.DataDictionary["Calculate Climits Fail"] as IBooleanParameter;

            // Subscribed here and removed again in Dispose.
            base.MeasurementSwappedEvent += new EventHandler(MeasurementSwitched);
            AddDependencyInfos();
            this.DependencyResolver.Init();
            // A second subscription to the WCDMA license, after the one in GetPlatformInformation.
            // This handler updates the HSDPA and HSPA+ switches and re-runs SetMeasurementLicense.
            var license = LicenseHandlerHelper.GetLicenseHandler();
            license.Subscribe("WCDMA", WcdmaLicense_StateChanged);
            // Runs last because it looks up the registered measurements and reads the license
            // flags that GetPlatformInformation stored.
            SetMeasurementLicense();
        }

        /// <summary>
        /// True only on the one product family tested here. It is passed as the first SetupHandler
        /// argument of the swept measurements.
        /// </summary>
        private bool SweepAllowFft
        {
            get
            {
                bool sweepAllowFft = false;
                if (LicenseUtil.InstrumentProductFamily == ProductFamilyEnum.UXA_X)
                {
                    sweepAllowFft = true;
                }
                return sweepAllowFft;
            }
        }

        /// <summary>
        /// 1000 on the same family that SweepAllowFft allows, and 0 elsewhere. It is passed to
        /// SetupHandler next to SweepAllowFft.
        /// </summary>
        private double HandlerSpan
        {
            get
            {
                double handlerSpan = 0;
                if (LicenseUtil.InstrumentProductFamily == ProductFamilyEnum.UXA_X)
                {
                    handlerSpan = 1000;
                }
                return handlerSpan;
            }
        }

        /// <summary>
        /// Every measurement configuration starts here, so all of them support amplitude
        /// correction, which DoStart and DoStop switch on and off.
        /// </summary>
        private MeasConfig CreateMeasConfig()
        {
            MeasConfig measConfig = new MeasConfig();
            measConfig.SupportAmpcor = true;
            return measConfig;
        }

        /// <summary>
        /// Builds on CreateMeasConfig, so IQ configurations keep amplitude correction and add
        /// baseband IQ support.
        /// </summary>
        private MeasConfig CreateIqMeasConfig()
        {
            MeasConfig measConfig = this.CreateMeasConfig();
            measConfig.SupportBBIQ = true;
            return measConfig;
        }

        /// <summary>
        /// The waveform measurement uses its own config type but sets the same amplitude correction
        /// flag.
        /// </summary>
        private WaveformMeasConfig CreateWaveformMeasConfig()
        {
            WaveformMeasConfig config = new WaveformMeasConfig();
            config.SupportAmpcor = true;
            return config;
        }

        /// <summary>
        /// Runs when the "Current Meas To Capture Buffer" action executes, from either of its two
        /// SCPI store commands. If the current measurement is not an IIQCaptureMeasurement, nothing
        /// happens and the validity flag keeps its old value.
        /// </summary>
        public void DoCurrentMeasToCaptureBuffer()
        {
            IIQCaptureMeasurement iqMeas = CurrentMeasurement as IIQCaptureMeasurement;
            if (iqMeas != null)
            {
                iqMeas.StoreRawdataToCaptureBuffer();
                UpdateStatusForCaptureBuffer();
            }
        }

        public void UpdateStatusForCaptureBuffer()
        {
            // A null buffer counts as invalid. Otherwise the buffer must hold at least one slot's
            // worth of samples, 2560.
            m_isCaptureBufferValid.Value = (CaptureBuffer != null && CaptureBuffer.Length >= NUM_OF_SAMPLES_PER_SLOT_DEFAULT);
        }

        /// <summary>
        /// Handles every measurement swap raised by the base class.
        /// </summary>
        private void MeasurementSwitched(object sender, EventArgs e)
        {
            // Remote disable CalcClimitsFail common dataobject value so we can check it's dependency in next meas
            // when get its IsDependencyMet state
            m_calcClimitsFailResult.Value = true;

            // IQ capture measurements may read from the capture buffer, so they get an enabled
            // selector and keep their current data source.
            IIQCaptureMeasurement iqMeas = CurrentMeasurement as IIQCaptureMeasurement;
            if (iqMeas != null)
            {
                // if not WCDMA ACP, enable the data source selector
                m_dataSource.Enabled = true;
                return;
            }

            // if WCDMA ACP, use internal source and disable the data source selector
            m_dataSource.Value = DataSourceSoapp.INTernal;
            // The value is forced to internal before the selector is disabled, so a capture-buffer
            // source chosen for an IQ measurement does not carry over.
            m_dataSource.Enabled = false;
        }

        /// <summary>
        /// Creates the application-level parameters and binds them to SCPI: the mechanical atten
        /// range option, the peak-to-mean ratio with a 12.4 default, the radio device (default
        /// base) with a command, alias and query, the HSDPA and HSPA+ switches (default on), the
        /// external gain selector (default BTS), the data source selector (default internal) with
        /// an alias, and the capture buffer validity flag and store action. It also creates the
        /// preselector center action, adds the mode trigger parameters and the noise floor
        /// extension state, and initializes the global center frequency and band limit states.
        /// </summary>
        private void InitializeComponent()
        {
            //Initialize the save/recall parameters of the shared states.
            base.ContinuousMode.SaveRecallType = SaveRecallTypeEnum.MeasSystem;

            m_peakToMeanRatio = AttenParamFactory.CreatePeakToAverageRatio(_scpiExtender, 12.4);

            m_optAttenMinClip = new EnumParameter<PowRfRangeOptCommandType>(true);
            m_optAttenMinClip.DefaultValue = PowRfRangeOptCommandType.MechanicalAttenuation;
            m_optAttenMinClip.DisabledErrorMessage = "";
            m_optAttenMinClip.FormatProvider = null;
            m_optAttenMinClip.Key = "Optimize Mechanical Atten Range";
            m_optAttenMinClip.Value = m_optAttenMinClip.DefaultValue;
            m_optAttenMinClip.WrapAround = true;
            m_optAttenMinClip.SaveRecallType = 0;

            m_calcClimitsFail = new CalcClimitsFail(this);
            m_calcClimitsFail.InitializeDataObject();

            m_calcDataCompPeak
                = new CalcDataCompPeak(MAX_NUM_OF_TRACE_INDEX, true, this);

            m_deviceSelection = new EnumParameter<RadioDevice>(true);
            m_deviceSelection.AllowReentrantCalls = false;
            m_deviceSelection.CustomerVisible = true;
            m_deviceSelection.DefaultValue = RadioDevice.BASE;
            m_deviceSelection.DisabledErrorMessage = "";
            m_deviceSelection.FormatProvider = null;
            m_deviceSelection.Key = "Radio Device";
            m_deviceSelection.Value = RadioDevice.BASE;
            m_deviceSelection.WrapAround = true;
            m_deviceSelection.SaveRecallType = SaveRecallTypeEnum.MeasSystem;

            this._scpiExtender.SetScpiCommand(m_deviceSelection, "[:SENSe]:RADio:STANdard:DEVice");
            this._scpiExtender.SetScpiAlias(m_deviceSelection, "[:SENSe]:RADio:DEVice", true, true);
            this._scpiExtender.SetScpiQuery(m_deviceSelection, "[:SENSe]:RADio:STANdard:DEVice");

            m_hsdpaEnable = new BooleanParameter();
            m_hsdpaEnable.Key = "Hsdpa Enable";
            m_hsdpaEnable.DefaultValue = true;
            m_hsdpaEnable.Value = true;
            m_hsdpaEnable.SaveRecallType = SaveRecallTypeEnum.MeasSystem;
            this._scpiExtender.SetScpiCommand(m_hsdpaEnable, "[:SENSe]:RADio:CONFigure:HSDPa[:STATe]");
            this._scpiExtender.SetScpiQuery(m_hsdpaEnable, "[:SENSe]:RADio:CONFigure:HSDPa[:STATe]");

            m_hspaPlusEnable = new BooleanParameter();
            m_hspaPlusEnable.Key = "Hspa Plus Enable";
            m_hspaPlusEnable.DefaultValue = true;
            m_hspaPlusEnable.Value = true;
            m_hspaPlusEnable.SaveRecallType = SaveRecallTypeEnum.MeasSystem;
            this._scpiExtender.SetScpiCommand(m_hspaPlusEnable, "[:SENSe]:RADio:CONFigure:EHSPa[:STATe]");
            this._scpiExtender.SetScpiQuery(m_hspaPlusEnable, "[:SENSe]:RADio:CONFigure:EHSPa[:STATe]");

            m_extGainValueSelect = new EnumParameter<ExtGain>(false);
            m_extGainValueSelect.Key = "ExternalGainValueSelection";
            m_extGainValueSelect.DefaultValue = ExtGain.BTS;
            m_extGainValueSelect.Value = m_extGainValueSelect.DefaultValue;
            m_extGainValueSelect.SaveRecallType = SaveRecallTypeEnum.MeasSystem;

            m_dataSource = new EnumParameter<DataSourceSoapp>(true);
            m_dataSource.Key = "DataSource";
            m_dataSource.DefaultValue = DataSourceSoapp.INTernal;
            m_dataSource.Value = m_dataSource.DefaultValue;
            m_dataSource.SaveRecallType = SaveRecallTypeEnum.MeasSystem;
            this._scpiExtender.SetScpiCommand(m_dataSource, "[:SENSe]:FEED:DATA");
            this._scpiExtender.SetScpiQuery(m_dataSource, "[:SENSe]:FEED:DATA");
            this._scpiExtender.SetScpiAlias(m_dataSource, "[:SENSe]:FEED:SOURce", true, true);

            m_isCaptureBufferValid = new BooleanParameter();
            m_isCaptureBufferValid.Key = "IsCaptureBufferValid";
            m_isCaptureBufferValid.DefaultValue = false;
            m_isCaptureBufferValid.Value = m_isCaptureBufferValid.DefaultValue;
            m_isCaptureBufferValid.SaveRecallType = 0;

            m_currentMeasToCaptureBuffer = new ImmediateAction();
            DataDictionary.Add("Current Meas To Capture Buffer", m_currentMeasToCaptureBuffer);
            this._scpiExtender.SetImmediateActionCommand(m_currentMeasToCaptureBuffer, "[:SENSe]:FEED:DATA:STORe");
            this._scpiExtender.SetImmediateActionCommand(m_currentMeasToCaptureBuffer, "[:SENSe]:FEED:SOURce:STORe");

            m_preselectorCenter = new ImmediateAction();
            m_commonPreselCenter = new CommonPreselectorCenter(m_preselectorCenter);
            this.DataDictionary.Add("Preselector Center", m_preselectorCenter);

            if (IoUtils.PreselScpiAvailable)
            {
                this._scpiExtender.SetImmediateActionCommand(m_preselectorCenter, ScpiStrings.SensPowRfPcen);
            }

            using (var stateFactoryManager =
               new StateFactoryManager(DataDictionary, _scpiExtender))
            {
                stateFactoryManager.Add(new Agilent.SA.Measurements.ModeTriggerParamFactory(DataDictionary, _scpiExtender), true);
            }

            m_noiseFloorExtension = NoiseReducStateFactory.CreateNfeState(false);
            NoiseReducStateFactory.AddNfeScpi(_scpiExtender, m_noiseFloorExtension, null);
            m_noiseReducParamEvents = new NoiseReducParamEvents(m_noiseFloorExtension, base.EventsManager);

            Agilent.SA.Measurements.GlobalStateUtility.InitGlobalCenterFrequencySupportedState(this.DataDictionary);
            Agilent.SA.Measurements.GlobalStateUtility.InitGlobalBandLimitExtensionSupportedState(this.DataDictionary);
        }

        /// <summary>
        /// Wires handlers to objects that InitializeComponent created. The radio device and preset
        /// handlers are removed again in Dispose.
        /// </summary>
        private void InitializeEvents()
        {
            m_deviceSelection.ValueChanged += new EventHandler(DeviceSelection_ValueChanged);
            m_currentMeasToCaptureBuffer.Executed += delegate { DoCurrentMeasToCaptureBuffer(); };
            DataDictionary.Presetted += new EventHandler(DataDictionary_Presetted);
        }

        /// <summary>
        /// Clones the system platform table so that later writes stay in this application's copy;
        /// Hashtable.Clone is shallow, so the contained objects are shared. It then sets
        /// "CFDefault", records the license and its feature flags when the WCDMA license is active,
        /// subscribes for license changes and publishes the copy under "PlatformDatabase".
        /// </summary>
        private void GetPlatformInformation()
        {
            ISystemDataService sysdataService = InstrumentServiceProvider.GetService<ISystemDataService>();
            Hashtable dbItems = sysdataService.DataDictionary.SafeGet<Hashtable>("PlatformDatabase");

            m_platformDBItems = (Hashtable)dbItems.Clone();

            m_platformDBItems["CFDefault"] = MAX_CENTER_FREQ_STEP;

            ILogicalLicenseHandler licenseHandler = LicenseHandlerHelper.GetLicenseHandler();
            ILogicalLicenseInfo licenseInfo = licenseHandler.GetLicenseInfo("WCDMA");

            // Without an active license the flag keys stay absent. DoStart then reads them through
            // Convert.ToBoolean, which turns null into false, and SetMeasurementLicense treats a
            // missing FCMALicense as false.
            if (licenseInfo != null && licenseInfo.State)
            {
                m_platformDBItems["WcdmaApplicationLicense"] = licenseInfo;
                this.CheckLicenses(licenseInfo);
            }
            licenseHandler.Subscribe("WCDMA", OnWcdmaLicenseStateChanged);

            DataDictionary["PlatformDatabase"] = m_platformDBItems;
        }

        /// <summary>
        /// Turns the license's feature state into bool flags. HSPA+ implies HSDPA: with HSDPA
        /// unlicensed and HSPA+ licensed, HSDPALicense is first set to false and then overwritten
        /// with true, so both flags end up true.
        /// </summary>
        private void CheckLicenses(ILogicalLicenseInfo info)
        {
            ILicenseState<WCDMAType> state = (ILicenseState<WCDMAType>)info.Property;

            if (state.IsLicensed(WCDMAType.HSDPA))
            {
                m_platformDBItems["HSDPALicense"] = true;
            }
            else
            {
                m_platformDBItems["HSDPALicense"] = false;
            }

            if (state.IsLicensed(WCDMAType.HSPA_PLUS))
            {
                m_platformDBItems["HSDPALicense"] = true;
                m_platformDBItems["HSPAPlusLicense"] = true;
            }
            else
            {
                m_platformDBItems["HSPAPlusLicense"] = false;
            }
            // FCMALicense decides in SetMeasurementLicense whether the combined and list power
            // step measurements stay enabled.
            if (state.IsLicensed(WCDMAType.FCMA))
            {
                m_platformDBItems["FCMALicense"] = true;
            }
            else
            {
                m_platformDBItems["FCMALicense"] = false;
            }
        }

        /// <summary>
        /// Keeps the platform flags in step with license changes. An active license re-runs
        /// CheckLicenses, and an inactive or null license clears HSDPALicense and FCMALicense.
        /// Events whose args are not LogicalLicenseChangedEventArgs change nothing.
        /// </summary>
        private void OnWcdmaLicenseStateChanged(object sender, EventArgs e)
        {
            LogicalLicenseChangedEventArgs args = e as LogicalLicenseChangedEventArgs;
            if (args != null)
            {
                ILogicalLicenseInfo info = args.Info;
                if (info != null && info.State)
                {
                    this.CheckLicenses(info);
                }
                else
                {
                    m_platformDBItems["HSDPALicense"] = false;
                    m_platformDBItems["FCMALicense"] = false;
                }
            }
        }

        /// <summary>
        /// Chooses which measurements are enabled. The two restricted families get the eight
        /// measurements they created. On other families an FCMA license enables every created
        /// measurement, including combined and list power step; without it the same set minus those
        /// two is enabled, and those two are removed. Runs again on preset and on each license
        /// change.
        /// </summary>
        private void SetMeasurementLicense()
        {
            // Stays false when the platform table or its FCMALicense key is absent.
            bool fcmaLicense = false;
            if (m_platformDBItems != null)
            {
                if (m_platformDBItems.ContainsKey("FCMALicense"))
                {
                    fcmaLicense = (bool)m_platformDBItems["FCMALicense"];
                }
            }

            // The family is tested before the license, so the restricted families reach only the
            // first branch, which touches none of the fields left null for them.
            if (LicenseUtil.InstrumentProductFamily == ProductFamilyEnum.CXA_X || LicenseUtil.InstrumentProductFamily == ProductFamilyEnum.MXA_X)
            {
                ArrayList enableMeasurements = new ArrayList();
                IMeasurement theMeasurement;
                theMeasurement = base.GetMeasurement(this.m_chpMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_acprMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_semMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_obwMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_cdpMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_rhoMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_qpskEvmMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_powerStepMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                base.EnableMeasurements(enableMeasurements);
            }
            else if (fcmaLicense == true)
            {
                ArrayList enableMeasurements = new ArrayList();
                IMeasurement theMeasurement;
                theMeasurement = base.GetMeasurement(this.m_chpMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_acprMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_semMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                // Spurious emission and list power step may not exist even in the full branch, so
                // each is added only when it was created.
                if (m_spuriousEmissionMeasurement != null)
                {
                    theMeasurement = base.GetMeasurement(this.m_spuriousEmissionMeasurement.Name);
                    enableMeasurements.Add(theMeasurement);
                }
                theMeasurement = base.GetMeasurement(this.m_obwMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_ccdfMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_cdpMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_rhoMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_powerStepMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_qpskEvmMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_monitorSpecMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_waveformMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_combinedWcdmaMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                if (m_lpsMeasurement != null)
                {
                    theMeasurement = base.GetMeasurement(this.m_lpsMeasurement.Name);
                    enableMeasurements.Add(theMeasurement);
                }
                base.EnableMeasurements(enableMeasurements);
            }
            else
            {
                ArrayList enableMeasurements = new ArrayList();
                IMeasurement theMeasurement;
                theMeasurement = base.GetMeasurement(this.m_chpMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_acprMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_semMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                if (m_spuriousEmissionMeasurement != null)
                {
                    theMeasurement = base.GetMeasurement(this.m_spuriousEmissionMeasurement.Name);
                    enableMeasurements.Add(theMeasurement);
                }
                theMeasurement = base.GetMeasurement(this.m_obwMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_ccdfMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_cdpMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_rhoMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_powerStepMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_qpskEvmMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_monitorSpecMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                theMeasurement = base.GetMeasurement(this.m_waveformMeasurement.Name);
                enableMeasurements.Add(theMeasurement);
                base.EnableMeasurements(enableMeasurements);

                // Without FCMA the combined measurement is removed, and list power step as well if
                // it was created.
                theMeasurement = base.GetMeasurement(this.m_combinedWcdmaMeasurement.Name);
                RemoveMeasurement(theMeasurement);
                if (m_lpsMeasurement != null)
                {
                    theMeasurement = base.GetMeasurement(this.m_lpsMeasurement.Name);
                    RemoveMeasurement(theMeasurement);
                }
            }
        }

        /// <summary>
        /// Registers the dependency rules. Initialize calls this just before
        /// DependencyResolver.Init.
        /// </summary>
        private void AddDependencyInfos()
        {
            base.DependencyResolver.Add(new Common.DR.PureSuperiorDepInfo(base.DataDictionary, "AmpcorTableEditorState", false));
            base.DependencyResolver.Add(new CorrectionStateDepInfo(base.DataDictionary));
            base.DependencyResolver.Add(new Common.DR.PureSuperiorDepInfo(base.DataDictionary, "MPAdapterAmpcorTableEditorState", false));
            base.DependencyResolver.Add(new MPAdapterCorrectionStateDepInfo(base.DataDictionary));

            base.DependencyResolver.Add(new HsdpaEnableDepInfo(base.DataDictionary));
            base.DependencyResolver.Add(new HspaPlusEnableCoupledDepInfo(base.DataDictionary));

            FixedCfStepHelper.ConfigDepInfo(this);

            base.DependencyResolver.Add(new Agilent.SA.Measurements.RadioDeviceDepInfo(base.DataDictionary));
            // External gain and the peak-to-mean ratio both name RadioDeviceDepInfo as a superior.
            // The peak-to-mean rule reads the radio device in its Adjust method.
            base.DependencyResolver.Add(new ExtGainEnumDepInfo(base.DataDictionary, new Type[] { typeof(Agilent.SA.Measurements.RadioDeviceDepInfo) }));
            base.DependencyResolver.Add(new WcdmaPeakToMeanRatioDepInfo(base.DataDictionary, new Type[] { typeof(Agilent.SA.Measurements.RadioDeviceDepInfo) }));
        }

        /// <summary>
        /// Adds the base tree and the init, pause and resume commands, then the nodes of the
        /// limits-fail and compressed-peak calculators, the trigger commands and the captured-data
        /// memory node.
        /// </summary>
        protected override void AddScpi(Keysight.Ccl.Api.UI.Scpi.ScpiTree theTree)
        {
            base.AddScpi(theTree);
            base.AddInitPauResCommands(theTree);

            m_calcClimitsFail.AddScpi(theTree);
            this.m_calcDataCompPeak.AddScpi(theTree);

            BwcTriggerCommands bwcSource = new BwcTriggerCommands(this);
            bwcSource.AddScpi(theTree);
            MmemCapturedScpiNode.AddScpiMmemCapturedNode(theTree);
        }

        /// <summary>
        /// Prepares gain and HSDPA state each time the application starts. Preamp gain is disabled
        /// and the MS and BTS gain and loss entries are enabled, each only if it exists in the
        /// dictionary.
        /// </summary>
        protected override void DoStart()
        {
            IRelativeAmplitudeParameter extGainSAPreampGainDb = base.DataDictionary["ExtGainPreampDb"] as IRelativeAmplitudeParameter;
            if (extGainSAPreampGainDb != null)
            {
                extGainSAPreampGainDb.Enabled = false;
            }
            IRelativeAmplitudeParameter extGainMS = base.DataDictionary["ExtGainMsDb"] as IRelativeAmplitudeParameter;
            if (extGainMS != null)
            {
                extGainMS.Enabled = true;
            }
            IRelativeAmplitudeParameter extGainBTS = base.DataDictionary["ExtGainBtsDb"] as IRelativeAmplitudeParameter;
            if (extGainBTS != null)
            {
                extGainBTS.Enabled = true;
            }
            IRelativeAmplitudeParameter extGainMSLoss = base.DataDictionary["ExtGainMsLossDb"] as IRelativeAmplitudeParameter;
            if (extGainMSLoss != null)
            {
                extGainMSLoss.Enabled = true;
            }
            IRelativeAmplitudeParameter extGainBTSLoss = base.DataDictionary["ExtGainBtsLossDb"] as IRelativeAmplitudeParameter;
            if (extGainBTSLoss != null)
            {
                extGainBTSLoss.Enabled = true;
            }
            // The SafeGet result is used without a null check, so "ExtGainEnum" must exist. A base
            // station selects BTS for both the shared ExtGainEnum and this application's selector;
            // any other device selects MS.
            IEnumParameter extGain = base.DataDictionary.SafeGet<IEnumParameter>("ExtGainEnum");
            if (this.IsBase())
            {
                extGain.Value = ExtGain.BTS;
                m_extGainValueSelect.Value = ExtGain.BTS;
            }
            else
            {
                extGain.Value = ExtGain.MS;
                m_extGainValueSelect.Value = ExtGain.MS;
            }
            // With HSDPALicense true the switch is enabled and keeps its current value. With the
            // flag false or absent the value is forced to false and the switch disabled. HSPA+
            // below follows the same pattern with HSPAPlusLicense.
            m_hsdpaEnable.Enabled = true;
            bool hsdpaEnabled = Convert.ToBoolean(m_platformDBItems["HSDPALicense"]);
            if (hsdpaEnabled == false)
            {
                m_hsdpaEnable.Value = hsdpaEnabled;
                m_hsdpaEnable.Enabled = hsdpaEnabled;
            }
            m_hspaPlusEnable.Enabled = true;
            bool hspaplusEnabled = Convert.ToBoolean(m_platformDBItems["HSPAPlusLicense"]);
            if (hspaplusEnabled == false)
            {
                m_hspaPlusEnable.Value = hspaplusEnabled;
                m_hspaPlusEnable.Enabled = hspaplusEnabled;
            }

            // Enable the Amp cor for this application.
            // Application must be prepared to handle SettingConflictEvents.
            base.SetAmplitudeCorrectionStates(true);
            base.DoStart();
        }

        protected override void DoStop()
        {
            // Disable the Amp cor when this application stops.
            // Application must be prepared to handle SettingConflictEvents.
            base.SetAmplitudeCorrectionStates(false);
            // Amplitude correction is switched off before the base stop runs.
            base.DoStop();
        }

        /// <summary>
        /// After the base preset, the enabled measurement set is rebuilt from the current license
        /// flags.
        /// </summary>
        public override void Preset(bool ieee)
        {
            base.Preset(ieee);
            SetMeasurementLicense();

        }
        #endregion//ApplicationBase overridden

        /// <summary>
        /// Maps data dictionary keys to SCPI commands for state shared with other applications.
        /// StateSharing.Configure at the end applies the complete table, so every entry must be
        /// added before that call.
        /// </summary>
        private void ConfParameterSharing()
        {
            _sharingTable.Add("Center Frequency",
                      new SharingInfo(
                          ScpiStrings.SensFreqCent
                          ));
            _sharingTable.Add("Center Frequency Step",
                              new SharingInfo(
                                  ScpiStrings.SensFreqCentStep
                                  ));
            _sharingTable.Add("Center Frequency Step State",
                              new SharingInfo(
                                  ScpiStrings.SensFreqCentStepAuto
                                  ));
            _sharingTable.Add("Video Trigger Level",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqVidLev
                                  ));
            _sharingTable.Add("Video Trigger Slope",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqVidSlop
                                  ));
            _sharingTable.Add("Video Trigger Delay",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqVidDel
                                  ));
            _sharingTable.Add("Video Trigger Delay State",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqVidDelStat
                                  ));
            _sharingTable.Add("Line Trigger Slope",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqLineSlop
                                  ));
            _sharingTable.Add("Line Trigger Delay",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqLineDel
                                  ));
            _sharingTable.Add("Line Trigger Delay State",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqLineDelStat
                                  ));
            _sharingTable.Add("External Array Trigger Level",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqExtLev
                                  ));
            _sharingTable.Add("External Array Trigger Slope",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqExtSlop
                                  ));
            _sharingTable.Add("External Array Trigger Delay",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqExtDel
                                  ));
            _sharingTable.Add("External Array Trigger Delay State",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqExtDelStat
                                  ));
            _sharingTable.Add("External Array Trigger Zero Span Delay Comp",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqExtDelComp
                                  ));
            _sharingTable.Add("RFBurst Trigger Level Abs",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqRfbLevAbs
                                  ));
            _sharingTable.Add("RFBurst Trigger Level Type",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqRfbLevType
                                  ));
            _sharingTable.Add("RFBurst Trigger Level Rel",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqRfbLevRel
                                  ));
            _sharingTable.Add("RFBurst Trigger Slope",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqRfbSlop
                                  ));
            _sharingTable.Add("RFBurst Trigger Delay",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqRfbDel
                                  ));
            _sharingTable.Add("RFBurst Trigger Delay State",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqRfbDelStat
                                  ));
            _sharingTable.Add("RFBurst Trigger Zero Span Delay Comp",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqRfbDelComp
                                  ));
            _sharingTable.Add("RFBurst Trigger Freq Selectivity",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqRfbFselStat
                                  ));
            _sharingTable.Add("Periodic Timer Period",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqFramPer
                                  ));
            _sharingTable.Add("Periodic Timer Offset RUI",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqFramAdj,
                                  false
                                  ));
            _sharingTable.Add("Periodic Timer Offset MUI",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqFramOffs
                                  ));
            _sharingTable.Add("Periodic Timer Reset Offset Display",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqFramOffsDispRes
                                  ));
            _sharingTable.Add("Periodic Timer Sync Source",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqFramSync
                                  ));
            _sharingTable.Add("GateFrameSyncHoldoff",
                               new SharingInfo(
                                   ScpiStrings.TrigSeqFramSyncHold
                                   ));
            _sharingTable.Add("GateFrameSyncHoldoffState",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqFramSyncHoldStat
                                  ));
            _sharingTable.Add("Periodic Timer Trigger Delay",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqFramDel
                                  ));
            _sharingTable.Add("Periodic Timer Trigger Delay State",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqFramDelStat
                                  ));
            _sharingTable.Add("Protocol Event Delay",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqProtEvtDel
                                  ));
            _sharingTable.Add("Protocol Event Delay State",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqProtEvtDelStat
                                  ));
            _sharingTable.Add("Protocol ChanDetection Event Delay",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqProtChDetDel
                                  ));
            _sharingTable.Add("Protocol ChanDetection Event Delay State",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqProtChDetDelStat
                                  ));
            _sharingTable.Add("Protocol FrameAligned Event Delay",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqProtFrameDel
                                  ));
            _sharingTable.Add("Protocol FrameAligned Event Delay State",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqProtFrameDelStat
                                  ));
            _sharingTable.Add("Automatic Trigger Time",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqAtrTime
                                  ));
            _sharingTable.Add("Automatic Trigger Time State",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqAtrStat
                                  ));
            _sharingTable.Add("Trigger Holdoff",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqHold
                                  ));
            _sharingTable.Add("Trigger Holdoff State",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqHoldStat
                                  ));
            _sharingTable.Add("Trigger Holdoff Type",
                              new SharingInfo(
                                  ScpiStrings.TrigSeqHoldType
                                  ));

            // These four entries write their SCPI paths out directly instead of taking them from
            // ScpiStrings.
            _sharingTable.Add("RFBurst Trigger Bandwidth",
                           new SharingInfo(":TRIGger[:SEQuence]:RFBurst:PATH"));
            _sharingTable.Add("RFBurst Trigger Bandwidth Auto",
                              new SharingInfo(":TRIGger[:SEQuence]:RFBurst:PATH:AUTO"));
            _sharingTable.Add("Period Timer RfBurst Trigger Bandwidth",
                            new SharingInfo(":TRIGger[:SEQuence]:FRAMe:PATH"));
            _sharingTable.Add("Period Timer RfBurst Trigger Bandwidth Auto",
                              new SharingInfo(":TRIGger[:SEQuence]:FRAMe:PATH:AUTO"));

            //--------------------------------------
            // Backplane parameters
            //--------------------------------------
            BackplaneTriggerParamSharing.AddSharingInfo(_sharingTable);

            //--------------------------------------
            // Internal parameters
            //--------------------------------------
            InternalTriggerParamSharing.AddSharingInfo(_sharingTable);

            // Stepped buckets related.
            SteppedBucketsParamSharing.AddSharingInfo(_sharingTable);

            // RF Inputs --> Mechanical Attenuation under Input / Output
            // Restored the Old name so it does not break LeftUI sharing
            _sharingTable.Add("Mechanical Atten",
                              new SharingInfo(
                                  IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfAtt : string.Empty
                                  ));
            // Attenuator, preamp, preselector and ranging entries get an empty command when
            // IoUtils reports the feature unavailable, but the key is still added to the table.
            _sharingTable.Add("Mechanical Atten Auto",
                      new SharingInfo(
                          IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfAttAuto : string.Empty
                          ));
            _sharingTable.Add("Electrical Atten",
                              new SharingInfo(
                                  IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfEatt : string.Empty
                                  ));
            _sharingTable.Add("Electrical Atten State",
                              new SharingInfo(
                                  IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfEattStat : string.Empty
                                  ));
            _sharingTable.Add("Pre-Adjust Atten",
                              new SharingInfo(
                                  ScpiStrings.SensPowRfRangOptAtt
                                  ));

            // RF Input Range
            _sharingTable.Add("RF Input Range",
                              new SharingInfo(
                                  IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfRangAuto : string.Empty
                                  ));
            // Mechanical Attenuation Step Size
            _sharingTable.Add("Mechanical Atten Step Size",
                              new SharingInfo(
                                  IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfAttStep : string.Empty
                                  ));
            // Internal Preamp
            _sharingTable.Add("Internal Preamp",
                              new SharingInfo(
                                  IoUtils.InternalPreampAvailable ? ScpiStrings.SensPowRfGainStat : string.Empty
                                  ));
            _sharingTable.Add("Internal Preamp Band",
                              new SharingInfo(
                                  IoUtils.InternalPreampAvailable ? ScpiStrings.SensPowRfGainBand : string.Empty
                                  ));
            // Preselector Adjust
            _sharingTable.Add("Preselector Adjust",
                              new SharingInfo(
                                  IoUtils.PreselScpiAvailable ? ScpiStrings.SensPowRfPadj : string.Empty
                                  ));
            // An entry that shares state with no SCPI command at all.
            _sharingTable.Add("IsBandZero",
                              new SharingInfo(
                                  string.Empty));

            _sharingTable.Add("FrontEnd Gain",
                              new SharingInfo(
                                  ScpiStrings.ServPowFeGain
                                  ));
            _sharingTable.Add("FrontEnd Gain Mode",
                              new SharingInfo(
                                  ScpiStrings.ServPowFeGainMode
                                  ));
            _sharingTable.Add("RangeInDbm",
                              new SharingInfo(
                                  IoUtils.RFInputPowerRangingAvailable ? ScpiStrings.SensPowRfRange : string.Empty
                                  ));
            _sharingTable.Add("Mixer Level Offset",
                              new SharingInfo(
                                  IoUtils.RFInputPowerRangingAvailable ? ScpiStrings.SensPowRfRangeMixOffset : string.Empty
                                  ));

            // The gate and baseband IQ sharing entries come from their helper classes.
            GateParamFactory.AddStateSharing(_sharingTable, true);
            BBIQParamSharing.AddSharingInfo(_sharingTable);

            // Microwave Path Control
            _sharingTable.Add("Microwave Path Control",
                              new SharingInfo(IoUtils.PreselScpiAvailable ? "[:SENSe]:POWer[:RF]:MW:PATH" : string.Empty));
            _sharingTable.Add("Microwave Preselector Bypass BWC",
                              new SharingInfo(IoUtils.PreselScpiAvailable ? "[:SENSe]:POWer[:RF]:MW:PRESelector[:STATe]" : string.Empty));

            StateSharing.Configure(this, _sharingTable);
        }

        /// <summary>
        /// Keeps the application's external gain selector matching the radio device: a base station
        /// gives BTS, any other device MS. The shared ExtGainEnum is set only in DoStart.
        /// </summary>
        private void DeviceSelection_ValueChanged(object sender, EventArgs e)
        {
            if (this.IsBase())
            {
                m_extGainValueSelect.Value = ExtGain.BTS;
            }
            else
            {
                m_extGainValueSelect.Value = ExtGain.MS;
            }
        }

        /// <summary>
        /// Second handler for the WCDMA license. An active license turns HSDPA on if it is licensed
        /// and otherwise forces it off and disabled; a licensed HSPA+ turns both switches on and
        /// enabled, overriding an unlicensed HSDPA. An inactive or null license forces both
        /// switches off and disabled. Each disabled switch is first enabled, then set to false,
        /// then disabled. SetMeasurementLicense reads FCMALicense, which OnWcdmaLicenseStateChanged
        /// maintains on the same subscription.
        /// </summary>
        private void WcdmaLicense_StateChanged(object sender, EventArgs e)
        {
            LogicalLicenseChangedEventArgs args = e as LogicalLicenseChangedEventArgs;
            if (args != null)
            {
                ILogicalLicenseInfo info = args.Info;
                if (info != null && info.State)
                {
                    ILicenseState<WCDMAType> state = (ILicenseState<WCDMAType>)info.Property;

                    if (state.IsLicensed(WCDMAType.HSDPA))
                    {
                        m_hsdpaEnable.Enabled = true;
                        m_hsdpaEnable.Value = true;
                    }
                    else
                    {
                        m_hsdpaEnable.Enabled = true;
                        m_hsdpaEnable.Value = false;
                        m_hsdpaEnable.Enabled = false;
                    }

                    if (state.IsLicensed(WCDMAType.HSPA_PLUS))
                    {
                        m_hsdpaEnable.Enabled = true;
                        m_hsdpaEnable.Value = true;
                        m_hspaPlusEnable.Enabled = true;
                        m_hspaPlusEnable.Value = true;
                    }
                    else
                    {
                        m_hspaPlusEnable.Enabled = true;
                        m_hspaPlusEnable.Value = false;
                        m_hspaPlusEnable.Enabled = false;
                    }
                }
                else
                {
                    m_hsdpaEnable.Enabled = true;
                    m_hsdpaEnable.Value = false;
                    m_hsdpaEnable.Enabled = false;

                    m_hspaPlusEnable.Enabled = true;
                    m_hspaPlusEnable.Value = false;
                    m_hspaPlusEnable.Enabled = false;
                }
            }
            // Runs for every event, even when the args are not license-change args.
            SetMeasurementLicense();
        }

        /// <summary>
        /// On preset, a zero PreampMaxFreq means no preamp, so both preamp entries are disabled and
        /// given the FTR0151 message. Otherwise they keep their enabled state and only get the
        /// MEAS_not_supported_for_MW_FE message.
        /// </summary>
        private void DataDictionary_Presetted(object sender, EventArgs e)
        {
            // Make sure that preamp state is aligned with preampable frequency during preset
            double preampMaxFreq = (double)m_platformDBItems["PreampMaxFreq"];
            // Unboxing needs a double under "PreampMaxFreq". A boxed int or a missing entry makes
            // the cast throw.
            bool preampIsAvailable = true;
            if (preampMaxFreq == 0)
            {
                preampIsAvailable = false;
            }

            IBooleanParameter internalPreampState = DataDictionary.SafeGet<IBooleanParameter>("Internal Preamp");
            IEnumParameter internalPreampBand = DataDictionary.SafeGet<IEnumParameter>("Internal Preamp Band");
            if (!preampIsAvailable)
            {
                internalPreampState.Enabled = false;
                internalPreampBand.Enabled = false;
                internalPreampState.DisabledErrorMessage = ApplicationResourceHelper.GetEnglishMessage(Agilent.SA.Application.ResourceCatalog.files.Common.CommonResources.FTR0151);
                internalPreampBand.DisabledErrorMessage = ApplicationResourceHelper.GetEnglishMessage(Agilent.SA.Application.ResourceCatalog.files.Common.CommonResources.FTR0151);
            }
            else
            {
                internalPreampState.DisabledErrorMessage = ApplicationResourceHelper.GetMessage(Agilent.SA.Application.ResourceCatalog.files.Common.CommonResources.MEAS_not_supported_for_MW_FE);
                internalPreampBand.DisabledErrorMessage = ApplicationResourceHelper.GetMessage(Agilent.SA.Application.ResourceCatalog.files.Common.CommonResources.MEAS_not_supported_for_MW_FE);
            }
        }

        /// <summary>
        /// This overrides base CurrentMeasurement so that setting it to null is ignored.
        /// </summary>
        public override IMeasurement CurrentMeasurement
        {
            get
            {
                return base.CurrentMeasurement;
            }
            set
            {
                // A null value is dropped, and the previous measurement stays current.
                if (value != null)
                {
                    base.CurrentMeasurement = value;
                }
            }
        }

        /// <summary>
        /// The capture buffer is freed before the base releases its resources.
        /// </summary>
        public override void ReleaseResources()
        {
            this.ReleaseCaptureBuffer();

            base.ReleaseResources();
        }

        /// <summary>
        /// Disposing the buffer and then nulling the reference makes a second call do nothing, and
        /// UpdateStatusForCaptureBuffer then reports the buffer as invalid.
        /// </summary>
        private void ReleaseCaptureBuffer()
        {
            if (this.CaptureBuffer != null)
            {
                CaptureBuffer.Dispose();
                CaptureBuffer = null;
            }
        }

        /// <summary>
        /// Managed cleanup removes the swap, radio device and preset handlers. The capture buffer
        /// is released whether or not disposing is true, before the base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate for the same method and target compares equal, so this removes
                // the handler that Initialize added.
                base.MeasurementSwappedEvent -= new EventHandler(MeasurementSwitched);

                if (null != m_deviceSelection)
                {
                    m_deviceSelection.ValueChanged -= new EventHandler(DeviceSelection_ValueChanged);
                }

                if (null != base.DataDictionary)
                {
                    base.DataDictionary.Presetted -= new EventHandler(DataDictionary_Presetted);
                }
            }
            ReleaseCaptureBuffer();
            base.Dispose(disposing);
        }

        /// <summary>
        /// True only for RadioDevice.BASE. DoStart and DeviceSelection_ValueChanged give every
        /// other device MS.
        /// </summary>
        private bool IsBase()
        {
            RadioDevice radioDev = m_deviceSelection.Value;
            return radioDev == RadioDevice.BASE;
        }

        /// <summary>
        /// Sets the HSPA+ license flag and the "Hspa Plus Enable" switch from the platform registry
        /// value "WcdmaEHspaEnable". A value of 1 turns the flag, the switch's enabled state and
        /// its value on; any other value turns all three off.
        /// </summary>
        private void InitializeByRegistryKey()
        {
            IBooleanParameter hspaPlus = DataDictionary.SafeGet<IBooleanParameter>("Hspa Plus Enable");

            try
            {
                Int32 hspaPlus_Key;
                // A NullReferenceException from any step in this block is swallowed, so
                // assignments made before it keep their effect.
                Xsa.InstConfiguration.RegHelper.TryGetKeyValue(Xsa.InstConfiguration.RegistryKeys.Platform,
                                    "WcdmaEHspaEnable", out hspaPlus_Key);
                m_platformDBItems["HSPAPlusLicense"] = (hspaPlus_Key == 1) ? true : false;
                hspaPlus.Enabled = (hspaPlus_Key == 1) ? true : false;
                hspaPlus.Value = (hspaPlus_Key == 1) ? true : false;
            }
            catch (NullReferenceException)
            {
                //eat up the exception for IT if the HspaPlus key is not in CFT
            }
        }
        /// <summary>
        /// Dependency rule that sets "Peak To Mean Ratio For Standard" from the radio device: 12.4
        /// for a base station and 6.0 for any other device. The base value matches the default that
        /// InitializeComponent gives the ratio.
        /// </summary>
        public class WcdmaPeakToMeanRatioDepInfo : Common.DR.DataObjDepInfo
        {
            /// <summary>
            /// Binds the rule to the dictionary's peak-to-mean entry and to its superiors.
            /// AddDependencyInfos passes RadioDeviceDepInfo as the superior.
            /// </summary>
            public WcdmaPeakToMeanRatioDepInfo(IDataDictionary data, Type[] superiors)
                : base(data.SafeGet<IRelativeAmplitudeParameter>("Peak To Mean Ratio For Standard"),
                       data, superiors)
            {

            }

            public override void Adjust()
            {
                // Reads the entry keyed "Radio Device", the key m_deviceSelection uses.
                IEnumParameter<RadioDevice> radioDev = _data.SafeGet<IEnumParameter<RadioDevice>>("Radio Device");
                if (radioDev.Value == RadioDevice.BASE)
                {
                    // 3GPP TS 25.212 V9.3.0 4.2.2.1 CPICH
                    ((IRelativeAmplitudeParameter)_externalObj).Value = 12.4;
                }
                else
                {
                    // 3GPP TS 25.101 V9.3.0 6.7.1.2.1 and 3GPP TS 25.213 V10.0.0 4.2.1 and 5.2.1
                    ((IRelativeAmplitudeParameter)_externalObj).Value = 6.0;
                }
            }
        }
        #endregion
    }
}
