/*
 * Drives a remote ValreTia editor over TCP by writing one text command per line, each starting
 * with '#' and ending in CRLF. Points, view centring, text, blocks and line ends are all encoded
 * as '#svp' point records. ConnectAsync must succeed first: it creates the streams and sets the
 * connected flag, and SendLine sends nothing while that flag is false. A failed write clears the
 * flag, so later commands are dropped until ConnectAsync runs again. Numbers are formatted
 * invariantly with three decimals.
 */
using Newtonsoft.Json;
using TelteVio.AutoCAD;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TelteVio.CADIntegration
{
    public class ValreTiaIntegration : ICADSystem
    {
        private TcpClient _tcpClient;
        private StreamWriter _writer;
        private StreamReader _reader;
        /// <summary>
        /// Used when ConnectAsync gets no string; values parsed from a string stay in these fields
        /// for later connects.
        /// </summary>
        private string _ipAddress = "127.0.0.1";
        private int _port = 5000;
        private bool _isConnected = false;
        public string SystemName => "ValreTia PRO";
        public CADSystemType SystemType => CADSystemType.ValreTia;
        public bool IsConnected => _isConnected;

        public async Task<bool> ConnectAsync(string connectionString = null)
        {
            try
            {
                if (!string.IsNullOrEmpty(connectionString))
                {
                    // For example, "myhost:6000" sets host and port, while a string without ':'
                    // changes only the host. A non-numeric port makes TryParse write 0 into _port.
                    var parts = connectionString.Split(':');
                    if (parts.Length >= 1) _ipAddress = parts[0];
                    if (parts.Length >= 2) int.TryParse(parts[1], out _port);
                }

                _tcpClient = new TcpClient();
                await _tcpClient.ConnectAsync(_ipAddress, _port);

                // No byte-order mark is written, so the first byte sent is the command's '#'.
                // AutoFlush is off because SendLine flushes after each line.
                _writer = new StreamWriter(_tcpClient.GetStream(), new UTF8Encoding(false)) { AutoFlush = false };
                _reader = new StreamReader(_tcpClient.GetStream(), Encoding.UTF8);

                _isConnected = true;
                Debug.WriteLine($"ValreTia: подключен к {_ipAddress}:{_port}");
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"ValreTia: ошибка подключения - {ex.Message}");
                _isConnected = false;
                return false;
            }
        }

        /// <summary>
        /// Each close has its own try, so one failure does not skip the others. The work is
        /// synchronous, and a completed task is returned.
        /// </summary>
        public Task DisconnectAsync()
        {
            _isConnected = false;
            try { _writer?.Close(); } catch { }
            try { _reader?.Close(); } catch { }
            try { _tcpClient?.Close(); } catch { }
            _writer = null;
            _reader = null;
            _tcpClient = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Lines are dropped silently while disconnected. A write or flush failure clears
        /// _isConnected, which makes HasActiveSystem false, so the dispatcher's later commands fail
        /// with a not-connected result.
        /// </summary>
        private void SendLine(string line)
        {
            if (!_isConnected || _writer == null) return;
            try
            {
                _writer.Write(line + "\r\n");
                _writer.Flush();
                Debug.WriteLine("ValreTia TX: " + line);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"ValreTia: ошибка отправки - {ex.Message}");
                _isConnected = false;
            }
        }

        public Task InsertPointAsync(string name, double north, double east, double height, string description = null)
        {
            if (!_isConnected) return Task.CompletedTask;

            var desc = (description ?? "").Replace(",", ";");
            // Same field layout as SavePointAsync: description fills the code slot, the attribute
            // is empty, relief is 1 and center is 0. Commas in name and description are sent as
            // semicolons.
            var safeName = (name ?? "").Replace(",", ";");
            // For example, name P1, north 100.5, east 200, height 10 and description "a,b" give
            // "#svp,100.500,200.000,10.000,P1,a;b,,1,0".
            var cmd = FormattableString.Invariant($"#svp,{north:F3},{east:F3},{height:F3},{safeName},{desc},,1,0");
            SendLine(cmd);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Points are sent one line each, in enumeration order. If a write fails partway, the flag
        /// is cleared and each remaining point is skipped by InsertPointAsync's check.
        /// </summary>
        public Task InsertPointsAsync(IEnumerable<SurveyPoint> points)
        {
            if (!_isConnected) return Task.CompletedTask;
            foreach (var p in points)
            {
                InsertPointAsync(p.Name, p.North, p.East, p.Height, p.Description);
            }
            return Task.CompletedTask;
        }

        public async Task<AutoCADService.SavePointResult> SavePointAsync(
            double x, double y, double z,
            string pointNumber, string code, string attribute,
            bool is3DView, bool is3DLine,
            object polylineRef = null, object polyline3DRef = null,
            object mlineRef = null, bool relief = false, bool center = false)
        {
            if (!_isConnected) return null;

            try
            {
                string reliefFlag = relief ? "1" : "0";
                string centerFlag = center ? "1" : "0";

                string safeCode = (code ?? "").Replace(",", ";");
                string safeAttribute = (attribute ?? "").Replace(",", ";");


                // For example, x 200, y 100, z 5, relief true and center false give
                // "#svp,100.000,200.000,5.000,…,1,0".
                var line = FormattableString.Invariant($"#svp,{y:F3},{x:F3},{z:F3},{pointNumber},{safeCode},{safeAttribute},{reliefFlag},{centerFlag}");

                SendLine(line);

                // UpdatedCode is the caller's code as given, not the semicolon-escaped text that
                // was sent.
                return new AutoCADService.SavePointResult { UpdatedCode = code };
            }
            catch (Exception ex)
            {
                Debug.WriteLine("ValreTia SavePoint error: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Zooming in and out uses fixed factors of 2 and 0.5 on the same '#zoom' command that
        /// ZoomScaledAsync uses.
        /// </summary>
        public Task ZoomInAsync()
        {
            SendLine("#zoom,2");
            return Task.CompletedTask;
        }

        public Task ZoomOutAsync()
        {
            SendLine("#zoom,0.5");
            return Task.CompletedTask;
        }

        public Task ZoomScaledAsync(double scaleFactor)
        {
            // Three decimals round very small factors away; for example, 0.0004 is sent as 0.000.
            SendLine(FormattableString.Invariant($"#zoom,{scaleFactor:F3}"));
            return Task.CompletedTask;
        }

        public Task ZoomExtentsAsync()
        {
            return Task.CompletedTask;
        }

        public Task UpdateViewAsync()
        {
            return Task.CompletedTask;
        }

        public Task SetTopViewAsync()
        {
            return Task.CompletedTask;
        }

        public Task CenterViewAsync(double north, double east)
        {
            // Centring reuses the point record with name CENTER, height 0, relief 0 and center 1.
            // ZoomToPointAsync and PanToPointAsync both route here.
            var cmd = FormattableString.Invariant($"#svp,{north:F3},{east:F3},0,CENTER,,,0,1");
            SendLine(cmd);
            return Task.CompletedTask;
        }

        public Task ZoomToPointAsync(double north, double east) => CenterViewAsync(north, east);
        public Task PanToPointAsync(double north, double east) => CenterViewAsync(north, east);
        public Task WindowLeftAsync()
        {
            SendLine("#window,left");
            return Task.CompletedTask;
        }

        public Task WindowRightAsync()
        {
            SendLine("#window,right");
            return Task.CompletedTask;
        }

        public Task SaveProjectAsync()
        {
            SendLine("#save");
            return Task.CompletedTask;
        }

        public Task StartLinearObjectAsync(string description) => Task.CompletedTask;
        public Task AddLinearPointAsync(string description, string pointName, double north, double east, double height) => Task.CompletedTask;
        public Task EndLinearObjectAsync(string description) => Task.CompletedTask;
        public Task StartAreaObjectAsync(string description) => Task.CompletedTask;
        public Task AddAreaPointAsync(string description, string pointName, double north, double east, double height) => Task.CompletedTask;
        public Task EndAreaObjectAsync(string description) => Task.CompletedTask;

        public Task CreateTextAsync(double north, double east, double height, string text, double textHeight, int colorIndex)
        {
            // Text becomes a point named from the current tick count, with the text in the
            // description slot, so two calls in the same tick produce the same name.
            return InsertPointAsync($"TEXT_{DateTime.Now.Ticks}", north, east, height, text);
        }

        public Task CreateBlockAsync(string blockFilePath, double north, double east, double height, double scale, double rotation = 0)
        {
            // Only the file name without its extension is sent; for example, "blocks/tree.dwg"
            // becomes "tree".
            var blockName = System.IO.Path.GetFileNameWithoutExtension(blockFilePath);
            return InsertPointAsync($"BLOCK_{DateTime.Now.Ticks}", north, east, height, blockName);
        }

        public Task CreateLineAsync(double north1, double east1, double height1, double north2, double east2, double height2)
        {
            var attr = "line_segment";
            // The two ends are marked by a '#' before the attribute on the first point and after
            // it on the second.
            InsertPointAsync($"L1_{DateTime.Now.Ticks}", north1, east1, height1, "#" + attr);
            InsertPointAsync($"L2_{DateTime.Now.Ticks}", north2, east2, height2, attr + "#");
            return Task.CompletedTask;
        }

        public Task CreatePolylineAsync(IEnumerable<SurveyPoint> points, bool closed = false)
        {
            return Task.CompletedTask;
        }

        public Task ClearAllAsync() => Task.CompletedTask;
        public Task UndoAsync() => Task.CompletedTask;

        public void Dispose()
        {
            // DisconnectAsync completes synchronously, so the one-second wait returns at once.
            DisconnectAsync().Wait(1000);
        }
    }
}
