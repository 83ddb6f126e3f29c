/*
 * Connects Form1 to a panel through Ui.Connect and checks the link. It covers the system
 * information and load prompt after connecting, the port kept when the port list changes, the red
 * indicator when the panel is paused, and refusal without a port. The receive tests skip the port
 * and push bytes straight into the form's ReadInfo buffer before calling the receive handler.
 * Frame builds those byte sequences with their checksum.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Base;
using BaseWinForm;
using Xunit;
using Программатор_ГМ2;

namespace Tests
{
    [Collection("ui")]
    public class LinkTests : IDisposable
    {
        readonly Form1 form;

        public LinkTests()
        {
            Ui.WriteConfig();
            Ui.Panel("");
            form = Ui.NewForm();
        }

        public void Dispose()
        {
            Ui.Close(form);
        }

        [Fact]
        public void ConnectGetsSystemInfoAndAsksToLoadThenDisconnectCloses()
        {
            Ui.Connect(form);
            // After connecting, the form asks whether to load the configuration; that dialog is
            // cancelled within 10 seconds, and the system info must already give 30 zones and the
            // "ГМ2" name.
            Assert.NotNull(Ui.AnswerForm<CDialogEinlesenKonfig>(DialogResult.Cancel, 10));
            Assert.Equal(30, InfoAboutDevice.GetCountSH());
            Assert.Equal("ГМ2", InfoAboutDevice.GetNameDeviceText());
            Assert.True(Ui.WaitFor(() => form.Light == LightComPort.GREN_LIGHT, 5));
            Assert.True(Ui.WaitFor(() => Ui.Control<StatusStrip>(form, "statusStrip1").Items["toolStripStatusLabel2"].Text.Contains("Норма"), 5));

            // Disconnecting disables toolStripButton5, re-enables the port list and sets the
            // indicator to Error.
            Ui.Disconnect(form);
            Ui.Run(() =>
            {
                Assert.False(Ui.Control<ToolStripButton>(form, "toolStripButton5").Enabled);
                Assert.True(Ui.Control<ToolStripComboBox>(form, "toolStripComboBox1").Enabled);
                Assert.Equal(LightComPort.Error, form.Light);
            });
        }

        [Fact]
        public void ConnectOpensThePortTheListShowsWhenAPortAppearsLater()
        {
            // A port that sorts before the panel's appears after the list was filled.
            System.Diagnostics.Process.Start("ln", "-s /dev/null /dev/ttyUSB0").WaitForExit();
            try
            {
                Ui.Connect(form);
                // The form must keep the port it showed before /dev/ttyUSB0 appeared, not the one
                // that now sorts first.
                Assert.Equal("/dev/ttyUSB9", Ui.Run(() => ((System.IO.Ports.SerialPort)Ui.Field(form, "serialPort1")).PortName));
                Assert.NotNull(Ui.AnswerForm<CDialogEinlesenKonfig>(DialogResult.Cancel, 10));
            }
            finally
            {
                // The link is removed and the form disconnected in finally, so later tests see the
                // first port list again.
                System.IO.File.Delete("/dev/ttyUSB0");
                Ui.Disconnect(form);
            }
        }

        [Fact]
        public void SilentPanelTurnsTheIndicatorRed()
        {
            Ui.Connect(form);
            Ui.AnswerForm<CDialogEinlesenKonfig>(DialogResult.Cancel, 10);
            Ui.Panel("pause");
            try
            {
                Assert.True(Ui.WaitFor(() => form.Light == LightComPort.RED_LIGHT, 8));
                Assert.False(Ui.Run(() => Ui.Control<ToolStripButton>(form, "toolStripButton6").Enabled));
            }
            finally
            {
                // Resuming in finally leaves an answering panel for the next tests in the
                // collection.
                Ui.Panel("resume");
                Ui.Disconnect(form);
            }
        }

        [Fact]
        public void ConnectWithoutAPortIsRefused()
        {
            Ui.Run(() =>
            {
                ToolStripButton connect = Ui.Control<ToolStripButton>(form, "toolStripButton1");
                // The button is checked as a click would leave it; the handler must clear it again
                // and leave serialPort1 closed.
                connect.Checked = true;
                Ui.Call(form, "toolStripButton1_Click", connect, EventArgs.Empty);
                Assert.False(connect.Checked);
                Assert.False(((System.IO.Ports.SerialPort)Ui.Field(form, "serialPort1")).IsOpen);
            });
        }

        static byte[] Frame(params byte[] body)
        {
            // The frame is the body plus one checksum byte, the low 8 bits of the byte sum: a body
            // of { 1, 2, 255 } sums to 258 and gets checksum 2.
            byte[] frame = new byte[body.Length + 1];
            body.CopyTo(frame, 0);
            int sum = 0;
            foreach (byte b in body)
            {
                sum += b;
            }
            frame[body.Length] = (byte)sum;
            return frame;
        }

        /// <summary>Bytes as the receive handler gathers them, then one receive event (the port closed, so nothing more is read).</summary>
        void Receive(IEnumerable<byte> bytes)
        {
            ((List<byte>)Ui.Field(form, "ReadInfo")).AddRange(bytes);
            Ui.Call(form, "serialPort1_DataReceived", null, null);
        }

        [Fact]
        public void ReceiveDropsABadCrcAndWaitsForTheRestOfASplitFrame()
        {
            Ui.Run(() =>
            {
                // State and InfoAboutDevice are static, so they are reset first, and setting
                // bGetInfoSystem makes the system-info answer the one the handler expects.
                State.ResetDefaultState(form.m_eManualTypeDeviceGM);
                State.bGetInfoSystem = true;
                InfoAboutDevice.SetInfoDevice(new InfoDevice());
                byte[] info = Frame(170, 50, 0, 9, 7, 159, 1, 20, 3, 12, 2, 1);
                byte[] bad = (byte[])info.Clone();
                // Only the checksum byte changes, so the frame has the right length but fails the
                // check.
                bad[bad.Length - 1]++;
                Receive(new byte[] { 7, 7 });
                Receive(bad);
                // Both the stray bytes and the bad frame are dropped, and the answer is still
                // awaited.
                Assert.Empty((List<byte>)Ui.Field(form, "ReadInfo"));
                Assert.True(State.bGetInfoSystem);

                // An ArraySegment hands AddRange only its slice: the first 5 bytes stay buffered,
                // and the rest completes the frame.
                Receive(new ArraySegment<byte>(info, 0, 5));
                Assert.Equal(5, ((List<byte>)Ui.Field(form, "ReadInfo")).Count);
                Assert.True(State.bGetInfoSystem);
                Receive(new ArraySegment<byte>(info, 5, info.Length - 5));
                Assert.False(State.bGetInfoSystem);
                Assert.True(State.bSchowDlgFrage);
                Assert.Equal(20, InfoAboutDevice.GetCountSH());
                // The flag is cleared because State is static and would carry into later tests.
                State.bSchowDlgFrage = false;
            });
        }
    }
}
