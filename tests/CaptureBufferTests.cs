/*
 * Tests for storing the current measurement into the capture buffer, for the validity flag
 * reported beside it, and for saving and recalling that buffer. Each test goes through Acquire,
 * which loads the mode with a named measurement and feeds it a given sample count through
 * SignalAnalyzer, then reads results back through CaptureBuffer and Value. SignalAnalyzer and the
 * save/recall service are reached statically, so tests share their state and rely on the
 * non-parallel setting in ModeHost.cs.
 */
using System.IO;
using Agilent.SA.Application.Controls;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Instrument.Shared;
using Agilent.SA.Types;
using Agilent.SA.WCDMA;
using Keysight.NativeMemory.Arrays;
using Xunit;

namespace Wcdma.Tests
{
    public class CaptureBufferTests
    {
        /// <summary>
        /// The named measurement becomes current at Initialize, so the acquired samples go to it;
        /// the display is handed back so callers can reach its panels.
        /// </summary>
        private static WcdmaApplication Acquire(string measName, int samples, out WcdmaAppDisplay display)
        {
            WcdmaApplication app = ModeHost.Load(ProductFamilyEnum.CXA_X, out display, measName);
            SignalAnalyzer.Acquire(app.CurrentMeasurement, samples);
            return app;
        }

        [Fact]
        public void StoringAnIqMeasurementFillsTheBufferValidFromOneSlot()
        {
            WcdmaApplication app = Acquire("EVMQ", 2560, out WcdmaAppDisplay display);

            // The flag flips at the boundary these asserts show: 2560 stored samples read as "1",
            // while 2559 stored through the data-source panel button read as "0".
            app.ScpiExtender.Execute(":FEED:DATA:STORe");
            Assert.Equal(2560, app.CaptureBuffer.Length);
            Assert.Equal("1", app.Value("IsCaptureBufferValid"));

            SignalAnalyzer.Acquire(app.CurrentMeasurement, 2559);
            new DataSourcePanel(app, app.DataDictionary).CurrentMeasToCaptureBufferButton.Press();
            Assert.Equal(2559, app.CaptureBuffer.Length);
            Assert.Equal("0", app.Value("IsCaptureBufferValid"));
        }

        [Fact]
        public void StoringASweptMeasurementLeavesTheBufferAlone()
        {
            WcdmaApplication app = Acquire("CDP", 3000, out _);
            app.ScpiExtender.Execute(":FEED:SOURce:STORe");
            SingleArray stored = app.CaptureBuffer;

            // ACP is swept, so the long-form store command that follows must leave the CDP buffer
            // object and its valid flag untouched; Assert.Same checks this by reference.
            app.CurrentMeasurement = app.GetMeasurement("ACP");
            SignalAnalyzer.Acquire(app.CurrentMeasurement, 100);
            app.ScpiExtender.Execute(":SENSe:FEED:DATA:STOR");
            Assert.Same(stored, app.CaptureBuffer);
            Assert.Equal("1", app.Value("IsCaptureBufferValid"));
        }

        [Fact]
        public void ThePreselectorCenterActionCentresTheInstrumentsPreselector()
        {
            WcdmaApplication app = ModeHost.Load(ProductFamilyEnum.CXA_X, out _);
            // The counter is shared and not reset between tests, so it is read first and only the
            // increase of one is checked.
            int before = SignalAnalyzer.PreselectorCenterings;

            app.ScpiExtender.Execute(":POWer:PCENter");
            Assert.Equal(before + 1, SignalAnalyzer.PreselectorCenterings);
        }

        [Fact]
        public void ASavedBufferIsRecalledAfterARelease()
        {
            WcdmaApplication app = Acquire("RHO", 3000, out WcdmaAppDisplay display);
            app.DoCurrentMeasToCaptureBuffer();
            float[] samples = app.CaptureBuffer.ToArray();
            ISaveRecallUI saveRecall = (ISaveRecallUI)InstrumentServiceProvider.GetService<ISaveRecallService>();
            SoappExportPanel save = (SoappExportPanel)saveRecall.GetPanel(SaveRecallPanelType.Save, "WCDMA");
            SoappImportPanel recall = (SoappImportPanel)saveRecall.GetPanel(SaveRecallPanelType.Recall, "WCDMA");
            save.FileName = recall.FileName = Path.GetTempFileName();

            save.CaptureBufferBtn.Press();
            // Overwriting the buffer with 10 samples and then releasing it means the final
            // contents can only come from the saved file.
            SignalAnalyzer.Acquire(app.CurrentMeasurement, 10);
            app.DoCurrentMeasToCaptureBuffer();
            app.ReleaseResources();
            recall.CaptureBufferBtn.Press();
            File.Delete(save.FileName);

            Assert.Equal(samples, app.CaptureBuffer.ToArray());
            Assert.Equal("1", app.Value("IsCaptureBufferValid"));
        }
    }
}
