// Stand-in for the analyzer host's application framework: what a measurement mode derives from and
// what it calls to add measurements, build its SCPI, resolve dependencies, preset, start and stop.
// Written from the WCDMA mode's calls; not the host's own code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Agilent.SA.AppCommon;
using Agilent.SA.Application.ResourceCatalog.files.Common;
using Agilent.SA.Common.DR;
using Agilent.SA.Measurements;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI.Scpi;
using Xsa.Measurement.Core;

namespace Agilent.SA.Application
{
    public interface IApplicationInfo { }

    public class InstrumentStyle { }

    public interface IApplication
    {
        string Name { get; }
        IMeasurement GetMeasurement(string name);
        IMeasurement CurrentMeasurement { get; set; }
    }

    public class ApplicationBase : IApplication, IDisposable
    {
        protected ScpiExtender _scpiExtender = new ScpiExtender();
        protected Dictionary<string, SharingInfo> _sharingTable = new Dictionary<string, SharingInfo>();
        private readonly List<IMeasurement> m_measurements = new List<IMeasurement>();
        private IMeasurement m_currentMeasurement;

        public event EventHandler MeasurementSwappedEvent;

        /// <summary>Holds the host's shared input state that a mode reads.</summary>
        public ApplicationBase()
        {
            DataDictionary.Add("ExtGainEnum", new EnumParameter<ExtGain>(true) { Key = "ExtGainEnum" });
            foreach (string key in new[] { "ExtGainPreampDb", "ExtGainMsDb", "ExtGainBtsDb", "ExtGainMsLossDb", "ExtGainBtsLossDb" })
            {
                DataDictionary.Add(key, new RelativeAmplitudeParameter { Key = key });
            }
            DataDictionary.Add("Internal Preamp", new BooleanParameter { Key = "Internal Preamp" });
            DataDictionary.Add("Internal Preamp Band", new EnumParameter<PreampBand>(true) { Key = "Internal Preamp Band" });
        }

        public string ApplicationName { get; set; }
        public string Name => ApplicationName;
        public int HelpContext { get; set; }
        public IDataDictionary DataDictionary { get; } = new DataObjectDictionary();
        public ScpiExtender ScpiExtender => _scpiExtender;
        public BooleanParameter ContinuousMode { get; } = new BooleanParameter { Key = "Continuous Mode" };
        public EventsManager EventsManager { get; } = new EventsManager();
        public DependencyResolver DependencyResolver { get; } = new DependencyResolver();
        public IApplicationInfo ApplicationInfo { get; private set; }
        public List<IMeasurement> EnabledMeasurements { get; } = new List<IMeasurement>();
        public bool AmplitudeCorrectionState { get; private set; }

        public IEnumerable<IMeasurement> Measurements => m_measurements;

        public virtual void Initialize(IApplicationInfo appInfo, string measName)
        {
            ApplicationInfo = appInfo;
            AddScpi(new ScpiTree());
        }

        protected virtual void AddScpi(ScpiTree theTree)
        {
        }

        protected void AddInitPauResCommands(ScpiTree theTree)
        {
        }

        public void AddMeasurement(IMeasurement measurement)
        {
            m_measurements.Add(measurement);
        }

        public void RemoveMeasurement(IMeasurement measurement)
        {
            if (measurement != null)
            {
                m_measurements.Remove(measurement);
                EnabledMeasurements.Remove(measurement);
                if (measurement == m_currentMeasurement)
                {
                    CurrentMeasurement = EnabledMeasurements.FirstOrDefault();
                }
            }
        }

        public IMeasurement GetMeasurement(string name)
        {
            return m_measurements.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void EnableMeasurements(ArrayList measurements)
        {
            EnabledMeasurements.Clear();
            EnabledMeasurements.AddRange(measurements.OfType<IMeasurement>());
        }

        public void SetDefaultOrSelectedMeasurement(IMeasurement defaultMeasurement, string measName)
        {
            CurrentMeasurement = GetMeasurement(measName) ?? defaultMeasurement;
        }

        public virtual IMeasurement CurrentMeasurement
        {
            get { return m_currentMeasurement; }
            set
            {
                if (value != m_currentMeasurement)
                {
                    m_currentMeasurement = value;
                    MeasurementSwappedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Puts the mode's own data objects, its parameter fields, into the data dictionary.</summary>
        protected void InitializeDataObjectByMode()
        {
            DataCollector.Collect(this, this, false, _scpiExtender);
        }

        /// <summary>Makes the current measurement active, as a change of measurement does, then starts the mode.</summary>
        public void Start()
        {
            MeasurementSwappedEvent?.Invoke(this, EventArgs.Empty);
            DoStart();
        }

        public void Stop()
        {
            DoStop();
        }

        protected virtual void DoStart()
        {
        }

        protected virtual void DoStop()
        {
        }

        public virtual void Preset(bool ieee)
        {
            DataDictionary.Preset();
        }

        protected void SetAmplitudeCorrectionStates(bool state)
        {
            AmplitudeCorrectionState = state;
        }

        public virtual void ReleaseResources()
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public static class DataCollector
    {
        /// <summary>Puts the data objects held in the source's fields into the application's dictionary.</summary>
        public static void Collect(object source, ApplicationBase app, bool flag, ScpiExtender scpi)
        {
            for (Type type = source.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(source) is IParameter item && item.Key != null)
                    {
                        app.DataDictionary.Add(item.Key, item);
                    }
                }
            }
        }
    }

    /// <summary>Adjusts each dependency whose superior's data object changed, in the order added.</summary>
    public class DependencyResolver
    {
        private readonly List<DataObjDepInfo> m_infos = new List<DataObjDepInfo>();

        public void Add(DataObjDepInfo info)
        {
            m_infos.Add(info);
        }

        public void Init()
        {
            foreach (DataObjDepInfo info in m_infos)
            {
                if (info.DataObject is IParameter item)
                {
                    Type superior = info.GetType();
                    item.ValueChanged += (sender, e) => AdjustInferiors(superior);
                }
                if (info.Superiors.Length > 0)
                {
                    info.Adjust();
                }
            }
        }

        private void AdjustInferiors(Type superior)
        {
            foreach (DataObjDepInfo info in m_infos.Where(i => i.Superiors.Contains(superior)).ToList())
            {
                info.Adjust();
            }
        }
    }

    public class EventsManager { }

    public class SharingInfo
    {
        public SharingInfo(string scpi, bool shared = true)
        {
            Scpi = scpi;
            Shared = shared;
        }

        public string Scpi { get; }
        public bool Shared { get; }
    }

    public static class StateSharing
    {
        public static void Configure(ApplicationBase app, Dictionary<string, SharingInfo> table) { }
    }

    /// <summary>Reads the appSettings of the calling assembly's own config file.</summary>
    public class AssemblySettings
    {
        private readonly Dictionary<string, string> m_settings;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssemblySettings()
        {
            string path = new Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath + ".config";
            m_settings = File.Exists(path)
                ? XDocument.Load(path).Descendants("appSettings").Elements("add").ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"))
                : new Dictionary<string, string>();
        }

        public string this[string key] => m_settings.TryGetValue(key, out string value) ? value : null;
    }

    /// <summary>No message text is held here: a message answers its id's own name.</summary>
    public static class ApplicationResourceHelper
    {
        public static string GetMessage(CommonResources id) => id.ToString();
        public static string GetEnglishMessage(CommonResources id) => id.ToString();
    }

    public class ApplicationView : UserControl
    {
        protected IApplication _application;
        protected Control _currentMeasView;
        private readonly Dictionary<IMeasurement, Control> m_views = new Dictionary<IMeasurement, Control>();
        private IMeasurementViewContainer m_activeView;

        public ApplicationView()
        {
        }

        /// <summary>The active view follows the application's current measurement.</summary>
        public ApplicationView(InstrumentStyle theStyle, IApplication theApp)
        {
            _application = theApp;
            if (theApp is ApplicationBase app)
            {
                app.MeasurementSwappedEvent += (sender, e) =>
                {
                    if (app.CurrentMeasurement != null && m_views.TryGetValue(app.CurrentMeasurement, out Control view))
                    {
                        ActiveMeasurementView = (IMeasurementViewContainer)view;
                    }
                };
            }
        }

        public IApplication Application => _application;
        public IDataDictionary DataDictionary => (_application as ApplicationBase)?.DataDictionary;
        public SoftPanelContainer PanelBase { get; } = new SoftPanelContainer();

        public IMeasurementViewContainer ActiveMeasurementView
        {
            get { return m_activeView; }
            set
            {
                m_activeView = value;
                Controls.Clear();
                Controls.Add((Control)value);
            }
        }

        /// <summary>Builds the view with the arguments, or with the measurement when there are none.</summary>
        protected void AddView(IMeasurement meas, Type viewType, object[] args)
        {
            Control view = (Control)Activator.CreateInstance(viewType, args ?? new object[] { meas });
            view.Dock = DockStyle.Fill;
            m_views[meas] = view;
            if (meas == _application.CurrentMeasurement)
            {
                _currentMeasView = view;
            }
        }

        protected virtual void ProcessModeSetup()
        {
        }

        /// <summary>The host's Mode Setup hard key.</summary>
        public void PressModeSetup()
        {
            ProcessModeSetup();
        }
    }
}

namespace Agilent.SA.Application.ResourceCatalog.files.Common
{
    public enum CommonResources { FTR0151, MEAS_not_supported_for_MW_FE }
}
