using System.ComponentModel;
using System.IO.Ports;
using System.Threading;

namespace Программатор_ГМ2
{
    /// <summary>
    /// Mono's SerialPort never raises DataReceived. This port hides Open and DataReceived: after the
    /// base Open a background thread raises DataReceived (sender this, e null) whenever bytes are
    /// waiting, sleeping 1 ms otherwise, until the port closes. Nothing else changes.
    /// </summary>
    public class SerialPort : System.IO.Ports.SerialPort
    {
        public new event SerialDataReceivedEventHandler DataReceived;

        public SerialPort(IContainer container) : base(container)
        {
        }

        public SerialPort(string portName, int baudRate) : base(portName, baudRate)
        {
        }

        public new void Open()
        {
            base.Open();
            Thread thread = new Thread(() =>
            {
                try
                {
                    while (IsOpen)
                    {
                        if (BytesToRead > 0 && DataReceived != null)
                        {
                            DataReceived(this, null);
                        }
                        else
                        {
                            Thread.Sleep(1);
                        }
                    }
                }
                catch (System.Exception)
                {
                    // The port was closed while it was being read.
                }
            }) { IsBackground = true };
            thread.Start();
        }
    }
}
