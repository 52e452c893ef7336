using System;

using Agilent.SA.AppCommon;
using Agilent.SA.Types;

namespace Agilent.SA.WCDMA
{
    /// <summary>
    /// The Mode Setup menu: its Radio and Demod keys branch to the mode's own panels.
    /// </summary>
    public class ModeSetupPanelInfo : SoftPanelInfo
    {
        private BranchSoftKey m_radioKey = new BranchSoftKey();
        private BranchSoftKey m_demodKey = new BranchSoftKey();

        /// <summary>
        /// When notifyOnCreate is true the handler is called once, with this panel info as
        /// sender, as soon as it is built.
        /// </summary>
        public ModeSetupPanelInfo(EventHandler handler, bool notifyOnCreate)
        {
            if (notifyOnCreate && handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public IBranchSoftKeyInfo RadioKey
        {
            get { return m_radioKey; }
        }

        public IBranchSoftKeyInfo DemodKey
        {
            get { return m_demodKey; }
        }
    }

    /// <summary>
    /// Mode Setup > Radio: the radio device.
    /// </summary>
    public class RadioPanel : SoftPanel
    {
        private SoftKey m_deviceKey;

        public RadioPanel(IDataDictionary data)
        {
            m_deviceKey = SoftKey.ForParameter(data, "Radio Device");
        }

        public SoftKey DeviceKey
        {
            get { return m_deviceKey; }
        }
    }

    /// <summary>
    /// Mode Setup > Demod: the HSDPA and HSPA+ enables.
    /// </summary>
    public class WcdmaDemodPanel : SoftPanel
    {
        private SoftKey m_hsdpaEnableKey;
        private SoftKey m_hspaPlusEnableKey;

        public WcdmaDemodPanel(IDataDictionary data)
        {
            m_hsdpaEnableKey = SoftKey.ForParameter(data, "Hsdpa Enable");
            m_hspaPlusEnableKey = SoftKey.ForParameter(data, "Hspa Plus Enable");
        }

        public SoftKey HsdpaEnableKey
        {
            get { return m_hsdpaEnableKey; }
        }

        public SoftKey HspaPlusEnableKey
        {
            get { return m_hspaPlusEnableKey; }
        }
    }
}
