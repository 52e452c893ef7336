/*
 * Serves as the main view of the W-CDMA application and assembles its soft panels and measurement
 * views when constructed. The constructor registers save and recall panels, adds a view container
 * for each measurement the application exposes, and builds the mode-setup container. It then
 * adjusts the recall panel, creates the data-source panel, subscribes to panel-info creation and
 * finally assigns help ids. Each time an IOPanelInfo is created, its data-source key is labelled
 * from the DataSource parameter and made to branch into the single data-source panel. The
 * mode-setup key is routed to ModeSetupPanelContainer.
 */
using System.Windows.Forms;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.AppCommon;
using Agilent.SA.Types;
using Keysight.SA.Data;
using Agilent.SA.Measurements.Waveform;
using Agilent.SA.Measurements.Acpr;
using Agilent.SA.Measurements.ChannelPower;
using Agilent.SA.Measurements.OccupiedBW;
using Agilent.SA.Measurements.Ccdf;
using Agilent.SA.Measurements.Sem;
using Agilent.SA.Measurements.SpuriousEmission;
using Agilent.SA.Measurements.QpskEvm;
using Agilent.SA.Measurements.CodeDomainWcdma;
using Agilent.SA.Measurements.WcdmaRho;
using Agilent.SA.Measurements.MonitorSpectrum;
using Agilent.SA.Measurements.PowerStep;
using Agilent.SA.Measurements.ListPowerStep;
using Agilent.SA.Measurements.CombinedWcdma;
using System;

namespace Agilent.SA.WCDMA
{
	/// <summary>
	/// Summary description for WcdmaAppDisplay.
	/// </summary>
	public class WcdmaAppDisplay : ApplicationView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

        /// <summary>
        /// Created only by the themed constructor; after the parameterless one it stays null, and
        /// ProcessModeSetup would then throw.
        /// </summary>
        ModeSetupPanelContainer m_modeSetupPanelContainer;
        private SoappExportPanel     m_soappExportPanel;
        private SoappImportPanel     m_soappImportPanel;
        private DataSourcePanel m_dataSourcePanel;
    
		public WcdmaAppDisplay()
		{
			InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="theStyle"></param>
        /// <param name="theApp"></param>
        public WcdmaAppDisplay(InstrumentStyle theStyle, IApplication theApp)
            : base(theStyle, theApp)
        {
            // Required for Windows Form Designer support
            InitializeComponent();

            // Must come before SetupHelpId, which sets help ids on the export and import panels
            // created here.
            AddSaveRecallStuff();

            CreateMeasurementDisplay();

            // Built after the base constructor has run, so DataDictionary and PanelBase are
            // available; Initialize is called at once because the mode-setup callback dereferences
            // the panels it creates.
            m_modeSetupPanelContainer = new ModeSetupPanelContainer(base.DataDictionary, base.PanelBase);
            m_modeSetupPanelContainer.Initialize();

            InitializeRecallSoftPanel();
            InitializeDataSource(theApp);

            // Subscribed only after m_dataSourcePanel exists, because the handler makes the
            // data-source key branch into that instance.
            base.PanelBase.PanelInfoCreated +=
                new SoftPanelContainer.CreatePanelInfoEventHandler(OnPanelCreated);

            // Runs last because it dereferences the panels made by AddSaveRecallStuff and
            // InitializeDataSource; moving it earlier would throw on null panels.
            SetupHelpId();
        }

        void AddSaveRecallStuff()
        {
            // The service is cast directly, so an object that does not implement ISaveRecallUI
            // throws InvalidCastException here.
            ISaveRecallUI saveRecallUI = (ISaveRecallUI)InstrumentServiceProvider.GetService<ISaveRecallService>();

            // create & register our save panel
            m_soappExportPanel = new SoappExportPanel(this.DataDictionary, base.Application);
            // Registration is keyed by panel type and application name, so Save and Recall each
            // get their own entry for this application.
            saveRecallUI.Register(SaveRecallPanelType.Save, _application.Name, m_soappExportPanel);

            // create & register our recall panel
            m_soappImportPanel = new SoappImportPanel(this.DataDictionary, base.Application);
            saveRecallUI.Register(SaveRecallPanelType.Recall, _application.Name, m_soappImportPanel);
        }

        private void InitializeDataSource(IApplication theApp)
        {
            m_dataSourcePanel = new DataSourcePanel(theApp, DataDictionary);
            // this panel will be branched from an OutputInputSetup soft key (Clone of Input/Output Setup
            // or the new Input/Output Setup (OutPut Only)
        }


  		/// <summary>
		/// Create the measurement views.
        /// </summary>
        private void CreateMeasurementDisplay()
        {
            // Without an application, no views are added and ActiveMeasurementView is left
            // untouched.
            if (null != base.Application)
            {
                IMeasurement meas;

                // Retrieve measurment object using the unique abbreviation.
                meas = base.Application.GetMeasurement("ACP");
                // Each measurement is looked up by abbreviation, and a null result adds no view,
                // so the views created follow exactly what the application registered; the same
                // pattern repeats for every abbreviation below.
                if (null != meas)
                {
                    base.AddView(meas, typeof(AcprViewContainer), null);
                }
                meas = base.Application.GetMeasurement("CHP");
                if (null != meas)
                {
                    base.AddView(meas, typeof(ChpViewContainer), null);
                }
                meas = base.Application.GetMeasurement("OBW");
                if (null != meas)
                {
                    base.AddView(meas, typeof(ObwViewContainer), null);
                }
                meas = base.Application.GetMeasurement("WAV");
                if (null != meas)
                {
                    base.AddView(meas, typeof(WcdmaWaveformViewContainer), null);
                }
                meas = base.Application.GetMeasurement("PST");
                if (null != meas)
                {
                    base.AddView(meas, typeof(WcdmaCcdfViewContainer), null);
                }
                meas = base.Application.GetMeasurement("SEM");
                if (null != meas)
                {
                    // Only the SEM container gets explicit construction arguments (the
                    // measurement, this view and MeasMode.WCDMA); every other AddView call passes
                    // null.
                    base.AddView(meas, typeof(SemMeasurementViewContainer), new object[] { meas, this, MeasMode.WCDMA });
                }

                meas = base.Application.GetMeasurement("EVMQ");
                if (null != meas)
                {
                    base.AddView(meas, typeof(WcdmaQpskEvmViewContainer), null);
                }
                meas = base.Application.GetMeasurement("CDP");
                if (null != meas)
                {
                    base.AddView(meas, typeof(CdpWcdmaViewContainer), null);
                }
                meas = base.Application.GetMeasurement("RHO");
                if (null != meas)
                {
                    base.AddView(meas, typeof(RhoWcdmaViewContainer), null);
                }
                meas = base.Application.GetMeasurement("MON");
                if (null != meas)
                {
                    base.AddView(meas, typeof(MonitorSpecViewContainer), null);
                }

                meas = base.Application.GetMeasurement("PCON"); 
                if (null != meas)
                {
                    base.AddView(meas, typeof(PowerStepViewContainer), null);
                }

                meas = base.Application.GetMeasurement("SPUR");
                if (null != meas)
                {
                    base.AddView(meas, typeof(SpuriousEmissionViewContainer), null);
                }

                meas = base.Application.GetMeasurement("CWCD");
                if (null != meas)
                {
                    base.AddView(meas, typeof(CombinedWcdmaViewContainer), null);
                }

                meas = base.Application.GetMeasurement("LPSTep");
                if (null != meas)
                {
                    base.AddView(meas, typeof(LPSViewContainer), null);
                }

                // _currentMeasView comes from the base class; when set, it is made active only
                // after all views exist, and the direct cast throws if it is not an
                // IMeasurementViewContainer.
                if (null != _currentMeasView)
                {
                    base.ActiveMeasurementView = (IMeasurementViewContainer)_currentMeasView;
                }                       
            } // if (null != base.Application)
        }

        protected override void ProcessModeSetup()
        {
            // The container builds a new activation info on every press, and its callback rewires
            // the Radio and Demod branches each time.
            m_modeSetupPanelContainer.ProcessModeSetupKey();
        }

     
        private void InitializeRecallSoftPanel()
        {
            // remove Recall panel's trace update button - doesn't apply to z-wcdma
            RecallPanel recallPanel = PanelBase.AppPanelProvider[typeof(RecallPanel)] as RecallPanel;
            // The lookup uses an as-cast, so a missing or differently typed provider entry leaves
            // the recall panel unchanged; otherwise the trace update button is hidden and the
            // state button's supplemental text is emptied.
            if (recallPanel != null)
            {
                recallPanel.TraceUpdateButton.Visible = false;
                recallPanel.StateButton.SupplementalText = "";
            }
        }

        private void OnPanelCreated(object sender, PanelInfoCreatedEventArgs ea)
        {
            // Null event data is ignored, and of the created panel infos only IOPanelInfo
            // instances are customised; all others pass through untouched.
            if (ea == null)
            {
                return;
            }

            IOPanelInfo info = ea.SoftPanelInfo as IOPanelInfo;
            if (info != null)
            {
                SetupIOPanelInfo(info);
            }
        }

        private void SetupIOPanelInfo(IOPanelInfo info)
        {
            // Looked up by the key name "_dataSourceBtn"; if it is absent or not a branch key, the
            // IO panel info is left as created.
            IBranchSoftKeyInfo dataSourceBtn = info.GetSoftKeyInfo("_dataSourceBtn") as IBranchSoftKeyInfo;

            // This needs to have the context of the data source panel since it is not the default
            if (dataSourceBtn != null)
            {
                // Assumes the dictionary holds an IEnumParameter named "DataSource"; if it does
                // not, dataSource is null and the next line throws.
                IEnumParameter dataSource = base.DataDictionary["DataSource"] as IEnumParameter;

                // Any value other than INTernal is shown as the capture buffer.
                if ((DataSourceSoapp)dataSource.Value == DataSourceSoapp.INTernal)
                {
                    // For example, Value INTernal gives "Inputs", while any other DataSourceSoapp
                    // value gives "Capture Buffer".
                    dataSourceBtn.SupplementalText = "Inputs";
                }
                else
                {
                    dataSourceBtn.SupplementalText = "Capture Buffer";
                }

                // Reapplied on every IO panel creation, so the key is always visible and always
                // branches to the one data-source panel built in InitializeDataSource.
                dataSourceBtn.Visible = true;
                dataSourceBtn.BranchContext = new SoftPanelActivationInfo(m_dataSourcePanel);
            }
        }

        //--------------help---------------//
        void SetupHelpId()
        {
            // SaveRecall
            m_soappExportPanel.CaptureBufferBtn.HelpContext      = 16713;
            // Needs AddSaveRecallStuff to have run first, since both CaptureBufferBtn references
            // belong to panels created there.
            m_soappImportPanel.CaptureBufferBtn.HelpContext      = 16712;

            // data source - inputs/captureBuffer
            m_dataSourcePanel.HelpContext                             = 3095;
            // Needs InitializeDataSource to have run, since each button belongs to
            // m_dataSourcePanel.
            m_dataSourcePanel.InputsButton.HelpContext                = 3096;
            m_dataSourcePanel.CaptureBufferButton.HelpContext         = 3097;
            m_dataSourcePanel.CurrentMeasToCaptureBufferButton.HelpContext  = 3099;        
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Only the designer container is disposed here; base.Dispose still runs on both
				// the disposing and finalizer paths.
				if(components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
        }

		#endregion
    }
}
