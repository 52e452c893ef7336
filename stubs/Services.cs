// Stand-in for the analyzer host's services, licence server, platform utilities and instrument,
// written from the WCDMA mode's calls. The licence stand-in always refuses. Not the host's code.
using System;
using System.Collections;
using System.Collections.Generic;
using Agilent.SA.AppCommon;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Types;

namespace Agilent.SA.InstInterfaces
{
    public enum SaveRecallPanelType { Save, Recall }

    public interface ISystemDataService
    {
        IDataDictionary DataDictionary { get; }
    }

    public interface ISaveRecallService { }

    public interface ISaveRecallUI
    {
        void Register(SaveRecallPanelType type, string appName, SoftPanel panel);
        SoftPanel GetPanel(SaveRecallPanelType type, string appName);
    }

    public static class InstrumentServiceProvider
    {
        private static readonly object[] s_services = { new SystemDataService(), new SaveRecallService() };

        public static T GetService<T>() where T : class
        {
            foreach (object service in s_services)
            {
                if (service is T found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Holds the instrument's figures in "PlatformDatabase"; the host may change them.</summary>
        private class SystemDataService : ISystemDataService
        {
            public SystemDataService()
            {
                DataDictionary["PlatformDatabase"] = new Hashtable { { "ListPowerStepMeasCanRun", true }, { "PreampMaxFreq", 3.6e9 } };
            }

            public IDataDictionary DataDictionary { get; } = new DataObjectDictionary();
        }

        private class SaveRecallService : ISaveRecallService, ISaveRecallUI
        {
            private readonly Dictionary<Tuple<SaveRecallPanelType, string>, SoftPanel> m_panels = new Dictionary<Tuple<SaveRecallPanelType, string>, SoftPanel>();

            public void Register(SaveRecallPanelType type, string appName, SoftPanel panel)
            {
                m_panels[Tuple.Create(type, appName)] = panel;
            }

            public SoftPanel GetPanel(SaveRecallPanelType type, string appName)
            {
                return m_panels.TryGetValue(Tuple.Create(type, appName), out SoftPanel panel) ? panel : null;
            }
        }
    }
}

namespace Agilent.SA.LogicalLicenseInterfaces
{
    public interface ILogicalLicenseInfo
    {
        bool State { get; }
        object Property { get; }
    }

    public interface ILicenseState<T>
    {
        bool IsLicensed(T feature);
    }

    public class LogicalLicenseChangedEventArgs : EventArgs
    {
        public LogicalLicenseChangedEventArgs(ILogicalLicenseInfo info)
        {
            Info = info;
        }

        public ILogicalLicenseInfo Info { get; }
    }
}

namespace Agilent.SA.LicenseHandlerInterfaces
{
    public interface ILogicalLicenseHandler
    {
        ILogicalLicenseInfo GetLicenseInfo(string name);
        void Subscribe(string name, EventHandler handler);
    }

    /// <summary>
    /// Stands for the licence server, so it always refuses: every licence it reports is off and
    /// nothing here can turn one on.
    /// </summary>
    public static class LicenseHandlerHelper
    {
        private static readonly RefusingLicenseHandler s_handler = new RefusingLicenseHandler();

        public static ILogicalLicenseHandler GetLicenseHandler()
        {
            return s_handler;
        }

        /// <summary>Sends the subscribers of a licence a change, which reports it off.</summary>
        public static void RaiseLicenseChanged(string name)
        {
            s_handler.Raise(name);
        }

        private class RefusingLicenseHandler : ILogicalLicenseHandler
        {
            private readonly Dictionary<string, EventHandler> m_subscribers = new Dictionary<string, EventHandler>();

            public ILogicalLicenseInfo GetLicenseInfo(string name)
            {
                return new RefusedLicense();
            }

            public void Subscribe(string name, EventHandler handler)
            {
                m_subscribers.TryGetValue(name, out EventHandler handlers);
                m_subscribers[name] = handlers + handler;
            }

            public void Raise(string name)
            {
                if (m_subscribers.TryGetValue(name, out EventHandler handlers))
                {
                    handlers(this, new LogicalLicenseChangedEventArgs(GetLicenseInfo(name)));
                }
            }
        }

        private class RefusedLicense : ILogicalLicenseInfo
        {
            public bool State => false;
            public object Property => null;
        }
    }
}

namespace Agilent.SA.Utils
{
    public static class LicenseUtil
    {
        /// <summary>Set by the host for the instrument it runs on.</summary>
        public static ProductFamilyEnum InstrumentProductFamily { get; set; }
    }

    public static class ProductNames
    {
        public static bool ProductFamilyHasAttribute(ProductFamilyEnum family, XFamilyMarket market)
        {
            return market == XFamilyMarket.PXA && family == ProductFamilyEnum.PXA_X;
        }
    }

    /// <summary>The instrument's abilities: all present.</summary>
    public static class IoUtils
    {
        public static bool AttenIsAvailable => true;
        public static bool InternalPreampAvailable => true;
        public static bool PreselScpiAvailable => true;
        public static bool RFInputPowerRangingAvailable => true;
    }
}

namespace Xsa.InstConfiguration
{
    public enum RegistryKeys { Platform }

    /// <summary>There is no registry here: no key is ever found.</summary>
    public static class RegHelper
    {
        public static bool TryGetKeyValue(RegistryKeys root, string name, out int value)
        {
            value = 0;
            return false;
        }
    }
}

namespace Keysight.NativeMemory.Arrays
{
    /// <summary>A float buffer standing for native memory: it can be released only once.</summary>
    public class SingleArray : IDisposable
    {
        private float[] m_data;

        public SingleArray(float[] data)
        {
            m_data = (float[])data.Clone();
        }

        public int Length => Data.Length;

        public float[] ToArray()
        {
            return (float[])Data.Clone();
        }

        public void Dispose()
        {
            if (m_data == null)
            {
                throw new ObjectDisposedException(nameof(SingleArray), "released twice");
            }
            m_data = null;
        }

        private float[] Data => m_data ?? throw new ObjectDisposedException(nameof(SingleArray));
    }
}

namespace Keysight.SA.Data
{
    using Keysight.NativeMemory.Arrays;

    public interface IIQCaptureApplication
    {
        SingleArray CaptureBuffer { get; set; }
        Hashtable IQDataTable { get; set; }
        void DoCurrentMeasToCaptureBuffer();
        void UpdateStatusForCaptureBuffer();
    }
}

namespace Agilent.SA.Instrument.Shared
{
    /// <summary>Stands for the instrument: it acquires samples and centres the preselector.</summary>
    public static class SignalAnalyzer
    {
        public static int PreselectorCenterings { get; private set; }

        /// <summary>Hands a measurement count IQ samples of a test tone, as a measurement run would.</summary>
        public static void Acquire(IMeasurement measurement, int count)
        {
            float[] samples = new float[count];
            for (int i = 0; i < count; i++)
            {
                samples[i] = (float)Math.Cos(2 * Math.PI * i / 16);
            }
            ((Measurement)measurement).LastAcquisition = samples;
        }

        public static void CenterPreselector()
        {
            PreselectorCenterings++;
        }
    }
}
