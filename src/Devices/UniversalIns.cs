/*
 * Adapts a generic INS device reached through a DeviceConnection. Text or byte commands get a CR
 * LF terminator and are sent only while connected, and helper methods wrap fixed text commands.
 * Incoming bytes are decoded as UTF-8 and routed by key words to orientation, accelerometer or
 * gyroscope parsers. Errors in sending or processing become an Error status instead of being
 * thrown.
 */
using System;
using System.Threading.Tasks;

namespace TelteVio.Devices
{
    /// <summary>
    /// Universal INS device adapter for other INS devices
    /// </summary>
    public class UniversalIns : BaseDevice
    {
        public UniversalIns(DeviceConnection connection)
        {
            // The id is "INS_" plus the first eight characters of a new GUID string, for example
            // "INS_1a2b3c4d", so each instance gets its own id.
            DeviceId = "INS_" + Guid.NewGuid().ToString().Substring(0, 8);
            DeviceType = "INS";
            InitializeConnection(connection);
        }

        public override async Task<bool> SendCommandAsync(string command, object parameters = null)
        {
            // Without an open connection, nothing is sent and false is returned with no status
            // change.
            if (!IsConnected || Connection == null) return false;

            try
            {
                string commandString = command;
                // Parameters are appended after one space via ToString, so command "SET_RATE" with
                // parameter 50 becomes "SET_RATE 50" before the terminator.
                if (parameters != null)
                {
                    commandString += " " + parameters.ToString();
                }
                
                int bytesSent = await Connection.SendAsync(commandString + "\r\n");
                // Any positive byte count counts as success; a zero count returns false without
                // raising an error status.
                return bytesSent > 0;
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, "INS command error: " + ex.Message);
                return false;
            }
        }

        public override async Task<bool> SendCommandAsync(byte[] command, object parameters = null)
        {
            if (!IsConnected || Connection == null) return false;

            try
            {
                if (parameters != null)
                {
                }

                // The payload is the command plus CR and LF, so a 3-byte command goes out as 5
                // bytes. A null command throws inside the try and ends as an Error status and
                // false.
                byte[] payload = new byte[command.Length + 2];
                Buffer.BlockCopy(command, 0, payload, 0, command.Length);
                payload[command.Length] = (byte)'\r';
                payload[command.Length + 1] = (byte)'\n';
                int bytesSent = await Connection.SendAsync(payload);
                return bytesSent > 0;
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, "INS command error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Start INS data streaming
        /// </summary>
        public async Task StartStreaming()
        {
            // The bool from SendCommandAsync is discarded, so this helper and the ones below
            // complete normally even when nothing was sent.
            await SendCommandAsync("START_STREAM");
        }

        /// <summary>
        /// Stop INS data streaming
        /// </summary>
        public async Task StopStreaming()
        {
            await SendCommandAsync("STOP_STREAM");
        }

        /// <summary>
        /// Calibrate INS sensors
        /// </summary>
        public async Task Calibrate()
        {
            await SendCommandAsync("CALIBRATE");
        }

        /// <summary>
        /// Set INS output rate
        /// </summary>
        public async Task SetOutputRate(int rateHz)
        {
            // The rate is written in decimal after a space, so 100 gives "SET_RATE 100".
            await SendCommandAsync($"SET_RATE {rateHz}");
        }

        /// <summary>
        /// Reset INS orientation
        /// </summary>
        public async Task ResetOrientation()
        {
            await SendCommandAsync("RESET_ORIENTATION");
        }

        protected override void OnConnectionDataReceived(object sender, byte[] data)
        {
            string dataString = System.Text.Encoding.UTF8.GetString(data);
            
            try
            {
                ProcessInsData(dataString);
                
                // Raw bytes reach the base handler on both the success and the error path, so
                // subscribers still get data the parsers failed on.
                base.OnConnectionDataReceived(sender, data);
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, "INS data processing error: " + ex.Message);
                
                base.OnConnectionDataReceived(sender, data);
            }
        }

        private void ProcessInsData(string data)
        {
            // Angle keys are tested first, then acceleration, then gyro. A chunk holding both
            // AngleX and AccX therefore goes only to the orientation parser, and chunks with none
            // of the keys are passed over here.
            if (data.Contains("AngleX") || data.Contains("AngleY") || data.Contains("AngleZ"))
            {
                // Orientation data
                ParseOrientationData(data);
            }
            else if (data.Contains("AccX") || data.Contains("AccY") || data.Contains("AccZ"))
            {
                // Accelerometer data
                ParseAccelerometerData(data);
            }
            else if (data.Contains("GyroX") || data.Contains("GyroY") || data.Contains("GyroZ"))
            {
                // Gyroscope data
                ParseGyroscopeData(data);
            }
        }

        private void ParseOrientationData(string data)
        {
            try
            {
                // A chunk may hold several lines, so each line split on LF is checked for its own
                // angle key.
                string[] lines = data.Split('\n');
                foreach (string line in lines)
                {
                    if (line.Contains("AngleX"))
                    {
                    }
                    else if (line.Contains("AngleY"))
                    {
                    }
                    else if (line.Contains("AngleZ"))
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, "Orientation data parsing error: " + ex.Message);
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
