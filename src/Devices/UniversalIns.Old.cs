/*
 * Models an INS device as a BaseDevice that talks over a DeviceConnection using CR LF terminated
 * text commands. Helper methods send fixed command words for streaming, calibration, output rate
 * and orientation reset through SendCommandAsync. That method returns false without sending when
 * the device is not connected and reports send failures as an Error status. Incoming bytes are
 * decoded as UTF-8, routed by keyword to an orientation, accelerometer or gyroscope handler, and
 * then passed to the base class whether or not that routing threw.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace TelteVio.Devices
{
    public class UniversalIns : BaseDevice
    {
        public UniversalIns(DeviceConnection connection)
        {
            // The id is INS_ followed by the first 8 characters of a new GUID, such as
            // INS_3f2a9c1e, so each instance gets a fresh id.
            DeviceId = "INS_" + Guid.NewGuid().ToString().Substring(0, 8);
            DeviceType = "INS";

            InitializeConnection(connection);
        }

        public override async Task<bool> SendCommandAsync(string command, object parameters = null)
        {
            // Returns false without sending when the status is not connected or there is no
            // connection object.
            if (!IsConnected || Connection == null) return false;

            try
            {
                string commandString = command;
                // Parameters are appended after one space using ToString; for example, command
                // SET_RATE with parameters 50 goes out as "SET_RATE 50\r\n".
                if (parameters != null)
                {
                    commandString += " " + parameters.ToString();
                }

                int bytesSent = await Connection.SendAsync(commandString + "\r\n");
                // Success means the connection reported at least one byte written. A count of zero
                // gives false without any status change.
                return bytesSent > 0;
            }
            catch (Exception ex)
            {
                // Exceptions become an Error status event and a false result instead of reaching
                // the caller.
                OnStatusChanged(DeviceStatus.Error, $"INS command error: {ex.Message}");
                return false;
            }
        }

        public override async Task<bool> SendCommandAsync(byte[] command, object parameters = null)
        {
            if (!IsConnected || Connection == null) return false;

            try
            {
                byte[] commandString = command;

                // The bytes are decoded as UTF-8 text and sent as a CR LF terminated line.
                int bytesSent = await Connection.SendAsync(Encoding.UTF8.GetString(commandString) + "\r\n");
                return bytesSent > 0;
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, $"INS command error: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// These helpers ignore the bool that SendCommandAsync returns, so their callers cannot see
        /// a skipped or failed send.
        /// </summary>
        public async Task StartStreaming()
        {
            await SendCommandAsync("START_STREAM");
        }

        public async Task StopStreaming()
        {
            await SendCommandAsync("STOP_STREAM");
        }

        public async Task Calibrate()
        {
            await SendCommandAsync("CALIBRATE");
        }

        public async Task SetOutputRate(int rateHz)
        {
            // The rate is formatted straight into the text, so 100 gives "SET_RATE 100"; the value
            // is not range-checked here.
            await SendCommandAsync($"SET_RATE {rateHz}");
        }

        public async Task ResetOrientation()
        {
            await SendCommandAsync("RESET_ORIENTATION");
        }

        /// <summary>
        /// Decoding happens outside the try. The base handler runs in both branches, so the raw
        /// data reaches the base class even when keyword processing throws.
        /// </summary>
        protected override void OnConnectionDataReceived(object sender, byte[] data)
        {
            // Each chunk is decoded on its own, so a keyword split across two chunks is not
            // matched.
            string text = Encoding.UTF8.GetString(data);

            try
            {
                ProcessInsData(text);
                base.OnConnectionDataReceived(sender, data);
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, $"INS data processing error: {ex.Message}");
                base.OnConnectionDataReceived(sender, data);
            }
        }

        private void ProcessInsData(string data)
        {
            // Only the first matching group is handled. A chunk containing both AngleX and AccX
            // goes to orientation only, and text with none of the keywords is ignored here.
            if (data.Contains("AngleX") || data.Contains("AngleY") || data.Contains("AngleZ"))
            {
                ParseOrientationData(data);
            }
            else if (data.Contains("AccX") || data.Contains("AccY") || data.Contains("AccZ"))
            {
                ParseAccelerometerData(data);
            }
            else if (data.Contains("GyroX") || data.Contains("GyroY") || data.Contains("GyroZ"))
            {
                ParseGyroscopeData(data);
            }
        }

        private void ParseOrientationData(string data)
        {
            try
            {
                // Splitting on newline lets a chunk that holds several lines be checked line by
                // line; any carriage return stays at the end of each line.
                var lines = data.Split('\n');

                foreach (var line in lines)
                {
                    if (line.Contains("AngleX"))
                    {
                    }
                    if (line.Contains("AngleY"))
                    {
                    }
                    if (line.Contains("AngleZ"))
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, $"Orientation data parsing error: {ex.Message}");
            }
        }

        private void ParseAccelerometerData(string data)
        {
        }

        private void ParseGyroscopeData(string data)
        {
        }
    }
}
