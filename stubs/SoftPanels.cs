// Stand-in for the analyzer host's soft-key menus and its own panels (Recall, Input/Output, data
// source, capture buffer save and recall), written from the WCDMA mode's calls. Not the host's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Agilent.SA.Application;
using Agilent.SA.AppCommon;
using Agilent.SA.Application.Controls;
using Agilent.SA.Types;
using Keysight.NativeMemory.Arrays;
using Keysight.SA.Data;

namespace Agilent.SA.AppCommon
{
    /// <summary>A soft key: a press does what it is for.</summary>
    public class SoftKey
    {
        private readonly Action m_press;

        public SoftKey(Action press = null)
        {
            m_press = press;
        }

        public int HelpContext { get; set; }
        public bool Visible { get; set; } = true;
        public string SupplementalText { get; set; } = "";

        public void Press()
        {
            m_press?.Invoke();
        }

        /// <summary>A key that steps the named parameter on each press; a disabled one refuses.</summary>
        public static SoftKey ForParameter(IDataDictionary data, string key)
        {
            return new SoftKey(() => ((IParameter)data[key]).Writable().Step());
        }
    }

    public interface IBranchSoftKeyInfo
    {
        SoftPanelActivationInfo BranchContext { get; set; }
        string SupplementalText { get; set; }
        bool Visible { get; set; }
        int HelpContext { get; set; }
    }

    public class BranchSoftKey : SoftKey, IBranchSoftKeyInfo
    {
        public SoftPanelActivationInfo BranchContext { get; set; }
    }

    public class SoftPanel
    {
        public int HelpContext { get; set; }

        /// <summary>The key this panel holds under a public member's name, or null.</summary>
        public SoftKey GetSoftKeyInfo(string name)
        {
            return (GetType().GetField(name)?.GetValue(this) ?? GetType().GetProperty(name)?.GetValue(this)) as SoftKey;
        }
    }

    /// <summary>A panel built by the container from its type when it is activated.</summary>
    public class SoftPanelInfo : SoftPanel { }

    public class SoftPanelActivationInfo
    {
        public SoftPanelActivationInfo(Type panelInfoType, object[] args)
        {
            PanelInfoType = panelInfoType;
            Args = args;
        }

        public SoftPanelActivationInfo(SoftPanel panel)
        {
            Panel = panel;
        }

        public Type PanelInfoType { get; }
        public object[] Args { get; }
        public SoftPanel Panel { get; }
    }

    public class PanelInfoCreatedEventArgs : EventArgs
    {
        public PanelInfoCreatedEventArgs(SoftPanelInfo info)
        {
            SoftPanelInfo = info;
        }

        public SoftPanelInfo SoftPanelInfo { get; }
    }

    public class SoftPanelContainer
    {
        public delegate void CreatePanelInfoEventHandler(object sender, PanelInfoCreatedEventArgs ea);

        public event CreatePanelInfoEventHandler PanelInfoCreated;

        /// <summary>The host's own panels.</summary>
        public Dictionary<Type, SoftPanel> AppPanelProvider { get; } = new Dictionary<Type, SoftPanel> { { typeof(RecallPanel), new RecallPanel() } };

        public SoftPanel Current { get; private set; }

        public void SetContext(SoftPanel panel)
        {
            Current = panel;
        }

        public void SetContext(SoftPanelActivationInfo info)
        {
            if (info.Panel != null)
            {
                SetContext(info.Panel);
                return;
            }
            SoftPanelInfo panelInfo = (SoftPanelInfo)Activator.CreateInstance(info.PanelInfoType, info.Args);
            PanelInfoCreated?.Invoke(this, new PanelInfoCreatedEventArgs(panelInfo));
            SetContext(panelInfo);
        }

        /// <summary>Presses a visible key of the current panel: a branch key opens its panel.</summary>
        public void Press(string keyName)
        {
            SoftKey key = Current?.GetSoftKeyInfo(keyName);
            if (key == null || !key.Visible)
            {
                throw new ArgumentException("No such key on this panel: " + keyName);
            }
            if (key is BranchSoftKey branch && branch.BranchContext != null)
            {
                SetContext(branch.BranchContext);
                return;
            }
            key.Press();
        }
    }
}

namespace Agilent.SA.Application.Controls
{
    public class RecallPanel : SoftPanel
    {
        public SoftKey StateButton { get; } = new SoftKey();
        public SoftKey TraceUpdateButton { get; } = new SoftKey();
    }

    public class IOPanelInfo : SoftPanelInfo
    {
        public BranchSoftKey _dataSourceBtn = new BranchSoftKey { Visible = false };
    }

    public class DataSourcePanel : SoftPanel
    {
        public DataSourcePanel(IApplication app, IDataDictionary data)
        {
            InputsButton = new SoftKey(() => ((IEnumParameter)data["DataSource"]).Writable().Value = DataSourceSoapp.INTernal);
            CaptureBufferButton = new SoftKey(() => ((IEnumParameter)data["DataSource"]).Writable().Value = DataSourceSoapp.CAPTure);
            CurrentMeasToCaptureBufferButton = new SoftKey(() => ((ImmediateAction)data["Current Meas To Capture Buffer"]).Execute());
        }

        public SoftKey InputsButton { get; }
        public SoftKey CaptureBufferButton { get; }
        public SoftKey CurrentMeasToCaptureBufferButton { get; }
    }

    /// <summary>Saves the application's capture buffer to a file.</summary>
    public class SoappExportPanel : SoftPanel
    {
        public SoappExportPanel(IDataDictionary data, IApplication app)
        {
            CaptureBufferBtn = new SoftKey(() =>
            {
                SingleArray buffer = ((IIQCaptureApplication)app).CaptureBuffer ?? throw new InvalidOperationException("The capture buffer is empty");
                byte[] bytes = new byte[buffer.Length * sizeof(float)];
                Buffer.BlockCopy(buffer.ToArray(), 0, bytes, 0, bytes.Length);
                File.WriteAllBytes(FileName, bytes);
            });
        }

        /// <summary>Where the capture buffer is saved, and recalled from, unless the host names a file.</summary>
        internal static readonly string DefaultFileName = Path.Combine(Path.GetTempPath(), "CaptureBuffer.bin");

        public string FileName { get; set; } = DefaultFileName;
        public SoftKey CaptureBufferBtn { get; }
    }

    /// <summary>Recalls a saved capture buffer into the application.</summary>
    public class SoappImportPanel : SoftPanel
    {
        public SoappImportPanel(IDataDictionary data, IApplication app)
        {
            CaptureBufferBtn = new SoftKey(() =>
            {
                IIQCaptureApplication iqApp = (IIQCaptureApplication)app;
                byte[] bytes = File.ReadAllBytes(FileName);
                float[] samples = new float[bytes.Length / sizeof(float)];
                Buffer.BlockCopy(bytes, 0, samples, 0, samples.Length * sizeof(float));
                iqApp.CaptureBuffer?.Dispose();
                iqApp.CaptureBuffer = new SingleArray(samples);
                iqApp.UpdateStatusForCaptureBuffer();
            });
        }

        public string FileName { get; set; } = SoappExportPanel.DefaultFileName;
        public SoftKey CaptureBufferBtn { get; }
    }
}
