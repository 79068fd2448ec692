/*
 * Drives a relay board over a serial port by writing four-byte command frames and logging its
 * replies. Open switches the port, SetPort sends a relay bit mask, and replies arrive on
 * DataReceived, which the SerialPort class raises on a background thread rather than the caller's.
 * Writes are skipped while the port is closed, and failures are logged instead of thrown.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace CalteTor.Relay
{
    public class ConradBoard : IRelayBoard
    {
        private SerialPort _port;

        public ConradBoard()
        {
            _port = new SerialPort();
            _port.ReadTimeout = 500;
            _port.Handshake = Handshake.None;
            _port.BaudRate = 19200;
            _port.DataBits = 8;
            _port.Parity = Parity.None;
            _port.StopBits = StopBits.One;
            _port.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(port_DataReceived);
            // The port is not open yet, so this returns inside SendCommand without writing
            // anything.
            SetPort(0);
        }

        /// <summary>
        /// Each bit of status drives one relay; the value is cast to a byte, so only bits 0–7 reach
        /// the board, e.g. 0x07 for the lowest three.
        /// </summary>
        public void SetPort(int status)
        {
            SendCommand(Command.SetPort, 0x00, (byte)status);
        }

        public void Open(string port)
        {
            // Acts only when the name differs from the current PortName; the old port is closed
            // first because PortName cannot be changed while the port is open.
            if (port != _port.PortName)
            {
                try
                {
                    Shutdown();
                    _port.PortName = port;
                    if (!String.IsNullOrEmpty(port))
                    {
                        _port.Open();
                    }
                }
                catch (Exception e)
                {
                    Log.ErrorException("Initializing conrad board with port " + port, e, LogSection._HEAP);
                }
            }
        }

        public void Shutdown()
        {
            try
            {
                _port.Close();
            }
            catch { }
        }

        private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                switch (e.EventType)
                {
                    case SerialData.Chars:
                        int readed = _port.BytesToRead;
                        // A reply split after its first byte is read with the next byte's event.
                        if (readed < 2)
                            break;
                        byte[] executeBuffer = new byte[readed];
                        _port.Read(executeBuffer, 0, readed);
                        Log.Trace("Readed: " + readed, LogSection._HEAP);
                        // A reply starting with 0x01 carries a count in its second byte, which is
                        // logged minus one.
                        if (executeBuffer[0] == 0x01)
                            Log.Info("Relay boards: " + (executeBuffer[1] - 1).ToString(), LogSection._HEAP);
                        if (executeBuffer[0] == 0xFF)
                        {
                            Log.Error("Relay board error", LogSection._HEAP);
                            for (int i = 0; i < readed; i++)
                                Log.Error(executeBuffer[i].ToString(), LogSection._HEAP);
                        }
                        break;
                    case SerialData.Eof:
                        break;
                }
            }
            catch (Exception exc)
            {
                Log.ErrorException("RelayBoard: DataReceived", exc, LogSection._HEAP);
            }
        }

        private void SendCommand(Command command, byte address, byte data)
        {
            if (!_port.IsOpen)
                return;
            try
            {
                int delay = 1;
                byte[] send = new byte[4];
                send[0] = (byte)command;
                send[1] = address;
                send[2] = data;
                // The last byte is the XOR of the other three, e.g. SetPort (3), address 0 and
                // data 0x07 give 0x04.
                send[3] = (byte)(send[0] ^ send[1] ^ send[2]);
                _port.Write(send, 0, send.Length);
                // Blocks the calling thread for 18 ms after each frame before another write can
                // follow.
                Thread.Sleep(delay * 8 + 10);
            }
            catch (Exception e)
            {
                Log.ErrorException("Conrad board error", e, LogSection._HEAP);
            }
        }
    }
}
