/*
 * Builds the radio and demodulation mode-setup soft panels over one shared data dictionary, gives
 * them help ids, and on a mode-setup key press asks the soft-panel container to activate a
 * ModeSetupPanelInfo. A callback then points that panel's Radio and Demod keys at the two panels.
 * The order of calls matters: the two-argument constructor supplies the dictionary and container,
 * and Initialize must run before ProcessModeSetupKey. Both the help setup and the callback
 * dereference the panels, and those panels stay null until Initialize creates them.
 */
using Agilent.SA.Application;
using Agilent.SA.AppCommon;
using Agilent.SA.Instrument.Shared;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Types;
using System;
using System.Windows.Forms;

namespace Agilent.SA.WCDMA
{
	/// <summary>
	/// Summary description for ModeSetupPanelContainer.
	/// </summary>
	public class ModeSetupPanelContainer : UserControl
	{
        /// <summary>
        /// Handed to both panels when they are built; only the two-argument constructor sets it, so
        /// after the parameterless one it stays null.
        /// </summary>
        private IDataDictionary m_data;
		/// <summary>
		/// Container that switches the active soft panel; null after the parameterless constructor,
		/// in which case ProcessModeSetupKey throws a NullReferenceException.
		/// </summary>
		private SoftPanelContainer  m_panelBase;
        /// <summary>
        /// Created in CreateModeSetupPanels and reused for every branch from the mode-setup panel;
        /// null until Initialize runs.
        /// </summary>
        private RadioPanel          m_menuRadio;
        private WcdmaDemodPanel     m_menuDemod;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public ModeSetupPanelContainer() 
		{
			InitializeComponent();
		}

		public ModeSetupPanelContainer(IDataDictionary data, SoftPanelContainer panelBase) : this()
		{
            m_data = data;
            m_panelBase = panelBase;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null ) components.Dispose();
    		}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Panels must be created before SetupHelpContext, because SetupHelpId assigns help ids on
        /// them and would throw on null panels if the two calls were swapped.
        /// </summary>
        public void Initialize() 
        {
            CreateModeSetupPanels();
            SetupHelpContext();
        }

		private void CreateModeSetupPanels()
		{

            /////////////// Mode Setup Panels ////////////////////        

            // create radio panel
            m_menuRadio = new RadioPanel(m_data);

            // create demod panel
            m_menuDemod = new WcdmaDemodPanel(m_data);

		}

        private void SetupHelpContext()
        {
            SetupHelpId();
            SetupMoreKeyContext();
        }

        void SetupHelpId()
        {
            // Mode Setup panels //
            m_menuRadio.HelpContext                              = 4573;
            m_menuRadio.DeviceKey.HelpContext                    = 4500;

            m_menuDemod.HelpContext                            = 4574;
            m_menuDemod.HsdpaEnableKey.HelpContext             = 4504;        
            m_menuDemod.HspaPlusEnableKey.HelpContext          = 4999;       
        }

        void SetupMoreKeyContext()
        {
        }

        void OnModeSetupRadioPressed(object sender, System.EventArgs e)
        {
            m_panelBase.SetContext(m_menuRadio);
        }

        void OnModeSetupDemodPressed(object sender, System.EventArgs e)
        {
            m_panelBase.SetContext(m_menuDemod);
        }

        public void ProcessModeSetupKey() 
        {
            // The activation info carries the panel type plus an argument array with the
            // OnModeSetupPanel handler, so the container can call back once the panel info is
            // built; OnModeSetupPanel expects that ModeSetupPanelInfo as its sender.
            m_panelBase.SetContext(new SoftPanelActivationInfo(typeof(ModeSetupPanelInfo),
                new object[] { new EventHandler(OnModeSetupPanel), true }));
        }
        
        void OnModeSetupPanel(object sender, System.EventArgs ea)
        {
            // The as-cast means any other sender is silently ignored and no keys are wired.
            ModeSetupPanelInfo panelInfo = sender as ModeSetupPanelInfo;
            if (panelInfo != null)
            {
                panelInfo.HelpContext = 4536;

                panelInfo.RadioKey.HelpContext = 4573;
                panelInfo.DemodKey.HelpContext = 4574;

                // Both branch contexts wrap the instances built in Initialize, so each key press
                // opens the same panel object and keeps its state instead of getting a fresh
                // panel.
                panelInfo.RadioKey.BranchContext = new 
                    SoftPanelActivationInfo(m_menuRadio);
                panelInfo.DemodKey.BranchContext = new 
                    SoftPanelActivationInfo(m_menuDemod);
            }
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
