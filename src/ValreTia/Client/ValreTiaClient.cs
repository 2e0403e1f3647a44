/*
 * Provides a synchronous client that sends commands to a ValreTia server over TCP and reads its
 * replies, one JSON object per line in each direction. Connect opens the socket, and it must
 * succeed before any command is sent. Each high-level method builds a Dictionary command and
 * serializes it with SimpleJson. SendCommand then writes it and polls for the newline-terminated
 * reply under a lock, and the parsed reply is mapped onto the small result, point and line
 * classes. Failures in transport surface as ValreTiaException, and a timeout also drops the
 * connection. A non-ok status is returned in the result, not thrown, unless EnsureSuccess or
 * GetServerInfo converts it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net.Sockets;
using System.Text;

namespace ValreTia.Client
{
    /// <summary>
    /// Result of a ValreTia server ping.
    /// </summary>
    public class ValreTiaServerInfo
    {
        public string Version { get; set; }
        public string Server { get; set; }
        public string ProtocolVersion { get; set; }
    }

    /// <summary>
    /// Result of a ValreTia operation.
    /// </summary>
    public class ValreTiaResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public int Id { get; set; }
        public string PointNumber { get; set; }
        public string PolylineRef { get; set; }
        public int PointCount { get; set; }
        /// <summary>Raw JSON string from the server response (for debugging).</summary>
        public string RawJson { get; set; }

        /// <summary>
        /// Every key is optional: a missing key yields an empty string or 0. Success is true only
        /// when "status" is exactly the string "ok". A status holding a non-string value makes the
        /// (string) cast throw InvalidCastException.
        /// </summary>
        internal static ValreTiaResult FromDict(Dictionary<string, object> dict)
        {
            var r = new ValreTiaResult();
            r.Success = dict.ContainsKey("status") && (string)dict["status"] == "ok";
            r.Message = dict.ContainsKey("message") ? Convert.ToString(dict["message"]) : "";
            // Convert.ToInt32 accepts the int or long that SimpleJson produces, and throws
            // OverflowException beyond int range. A double is rounded to the nearest even integer,
            // so 2.5 becomes 2 and 3.5 becomes 4.
            r.Id = dict.ContainsKey("id") ? Convert.ToInt32(dict["id"]) : 0;
            r.PointNumber = dict.ContainsKey("point_number") ? Convert.ToString(dict["point_number"]) : "";
            r.PolylineRef = dict.ContainsKey("polyline_ref") ? Convert.ToString(dict["polyline_ref"]) : "";
            r.PointCount = dict.ContainsKey("point_count") ? Convert.ToInt32(dict["point_count"]) : 0;
            return r;
        }
    }

    /// <summary>
    /// Represents a ValreTia point.
    /// </summary>
    public class ValreTiaPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public string PointNumber { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// Represents a ValreTia line/polyline.
    /// </summary>
    public class ValreTiaLine
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public List<double[]> Points { get; set; }
    }

    /// <summary>
    /// Thrown when the ValreTia server returns an error.
    /// </summary>
    public class ValreTiaException : Exception
    {
        public ValreTiaException(string message) : base(message) { }
    }

    /// <summary>
    /// TCP client for communicating with ValreTia.
    /// </summary>
    public class ValreTiaClient : IDisposable
    {
        /// <summary>
        /// Client-side constant copied into ValreTiaServerInfo; it is never read from the server.
        /// </summary>
        public const string ProtocolVersion = "1.1";
        
        private TcpClient _tcp;
        private NetworkStream _stream;
        /// <summary>
        /// These defaults are always overwritten by the constructor, whose parameters carry the
        /// same values.
        /// </summary>
        private readonly int _connectTimeoutMs = 3000;
        private readonly int _readTimeoutMs = 10000;

        /// <summary>
        /// TcpClient.Connected reflects the last socket operation, so a server that has closed may
        /// still read as connected until the next write or read fails.
        /// </summary>
        public bool IsConnected => _tcp != null && _tcp.Connected;
        public string Host { get; private set; }
        public int Port { get; private set; }

        /// <summary>
        /// Serialises SendCommand and Disconnect, so one request's reply is fully read before
        /// another request is written and the stream is never disposed mid-exchange.
        /// </summary>
        private readonly object _lock = new object();

        public ValreTiaClient(int connectTimeoutMs = 3000, int readTimeoutMs = 10000)
        {
            _connectTimeoutMs = connectTimeoutMs;
            _readTimeoutMs = readTimeoutMs;
        }

        /// <summary>
        /// Returns false rather than throwing on refusal, error or timeout. Any existing connection
        /// is dropped first, even if the new attempt fails. Host and Port record the last target
        /// tried, not necessarily a live one.
        /// </summary>
        public bool Connect(string host = "127.0.0.1", int port = 9800)
        {
            Disconnect();
            Host = host;
            Port = port;
            
            try
            {
                _tcp = new TcpClient();
                // The polling loop in SendCommand enforces its own read timeout, since it only
                // calls Read after DataAvailable reports bytes.
                _tcp.ReceiveTimeout = _readTimeoutMs;
                _tcp.SendTimeout = 5000;
                
                // BeginConnect with a bounded wait limits connect time to _connectTimeoutMs,
                // because the synchronous connect has no timeout parameter.
                var result = _tcp.BeginConnect(host, port, null, null);
                if (!result.AsyncWaitHandle.WaitOne(_connectTimeoutMs))
                {
                    _tcp.Close();
                    _tcp = null;
                    return false;
                }
                // EndConnect rethrows a refused or failed attempt, which the catch below turns
                // into false.
                _tcp.EndConnect(result);
                _stream = _tcp.GetStream();
                return true;
            }
            catch
            {
                _tcp?.Close();
                _tcp = null;
                return false;
            }
        }

        /// <summary>
        /// Can be called repeatedly or before any Connect. Errors while closing are swallowed, and
        /// both fields end null so IsConnected reads false afterwards.
        /// </summary>
        public void Disconnect()
        {
            lock (_lock)
            {
                try { _stream?.Dispose(); } catch { }
                try { _tcp?.Close(); } catch { }
                _stream = null;
                _tcp = null;
            }
        }

        public void Dispose() => Disconnect();

        /// <summary>
        /// Sends one request line and returns the first reply line without its newline. It throws
        /// ValreTiaException when not connected, when the server closes the connection, on timeout,
        /// or wrapping any other I/O error.
        /// </summary>
        public string SendCommand(string json)
        {
            lock (_lock)
            {
                if (!IsConnected)
                    throw new ValreTiaException("Not connected to ValreTia");

                try
                {
                    // The newline is the message delimiter. WriteString escapes '\n' inside
                    // strings, so a serialized object never contains a raw newline.
                    string wire = json + "\n";
                    byte[] data = Encoding.UTF8.GetBytes(wire);
                    System.Diagnostics.Debug.WriteLine("[TCP SEND] " + json);
                    _stream.Write(data, 0, data.Length);
                    _stream.Flush();

                    var responseSb = new StringBuilder();
                    byte[] buffer = new byte[4096];
                    // A Decoder keeps state between reads, so a multi-byte UTF-8 character split
                    // across two reads is joined instead of becoming replacement characters.
                    Decoder decoder = Encoding.UTF8.GetDecoder();
                    // Sized for the worst case of one char per byte plus decoder leftovers, so
                    // GetChars cannot overrun the array.
                    char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
                    DateTime start = DateTime.Now;
                    // The timeout is measured from after the write and polled every 10 ms. With
                    // the default 10000 ms, about a thousand empty polls pass before giving up.
                    while ((DateTime.Now - start).TotalMilliseconds < _readTimeoutMs)
                    {
                        if (_stream.DataAvailable)
                        {
                            int read = _stream.Read(buffer, 0, buffer.Length);
                            // A zero-byte read after DataAvailable means the server closed the
                            // connection in an orderly way.
                            if (read == 0)
                                throw new ValreTiaException("Connection closed by ValreTia");
                            int charCount = decoder.GetChars(buffer, 0, read, chars, 0);
                            responseSb.Append(chars, 0, charCount);
                            string accumulated = responseSb.ToString();
                            // The whole accumulated text is rescanned after each chunk. Only the
                            // text before the first newline is returned; anything after it in the
                            // same chunk is dropped and not kept for the next call.
                            if (accumulated.Contains("\n"))
                            {
                                string firstLine = accumulated.Split('\n')[0];
                                System.Diagnostics.Debug.WriteLine("[TCP RECV] " + firstLine);
                                return firstLine;
                            }
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(10);
                        }
                    }
                    // The connection is dropped on timeout, because a late reply would otherwise
                    // be read as the answer to the next command.
                    Disconnect();
                    throw new ValreTiaException($"Read timeout: no response for {_readTimeoutMs}ms");
                }
                catch (ValreTiaException)
                {
                    // Our own exceptions pass through unchanged, so they are not wrapped by the
                    // generic handler below.
                    throw;
                }
                catch (Exception ex)
                {
                    // Only the message of the underlying exception is kept; its type and stack are
                    // lost.
                    throw new ValreTiaException("Communication error: " + ex.Message);
                }
            }
        }

        // --- high-level API ---

        private Dictionary<string, object> Send(Dictionary<string, object> cmd)
        {
            // Runs the full round trip. Deserialize does not check the reply's shape, so an empty
            // or malformed line usually yields an empty or partly filled dictionary rather than an
            // exception.
            string json = SimpleJson.Serialize(cmd);
            string response = SendCommand(json);
            return SimpleJson.Deserialize(response);
        }

        private ValreTiaResult SendResult(Dictionary<string, object> cmd)
        {
            var resp = Send(cmd);
            var result = ValreTiaResult.FromDict(resp);
            // RawJson is rebuilt from the parsed dictionary, so it shows what the parser
            // understood, with numbers re-formatted, rather than the exact bytes received.
            result.RawJson = SimpleJson.Serialize(resp);
            return result;
        }

        /// <summary>
        /// Never throws: not being connected, a timeout, a parse problem or a non-ok status all
        /// yield false with both outputs left empty.
        /// </summary>
        public bool Ping(out string version, out string server)
        {
            version = "";
            server = "";
            try
            {
                var resp = Send(new Dictionary<string, object> { { "cmd", "ping" } });
                if (resp.ContainsKey("status") && (string)resp["status"] == "ok")
                {
                    version = resp.ContainsKey("version") ? (string)resp["version"] : "";
                    server = resp.ContainsKey("server") ? Convert.ToString(resp["server"]) : "";
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike Ping, a non-ok reply throws ValreTiaException carrying the server's message, or
        /// "ping failed" when it sent none. Transport errors from Send propagate as well.
        /// </summary>
        public ValreTiaServerInfo GetServerInfo()
        {
            var resp = Send(new Dictionary<string, object> { { "cmd", "ping" } });
            if (!resp.ContainsKey("status") || (string)resp["status"] != "ok")
            {
                string msg = resp.ContainsKey("message") ? Convert.ToString(resp["message"]) : "ping failed";
                throw new ValreTiaException(msg);
            }
            return new ValreTiaServerInfo
            {
                Version = resp.ContainsKey("version") ? Convert.ToString(resp["version"]) : "",
                Server = resp.ContainsKey("server") ? Convert.ToString(resp["server"]) : "",
                ProtocolVersion = ValreTiaClient.ProtocolVersion,
            };
        }

        /// <summary>
        /// On a failed ping the socket is closed again, so a false return never leaves the client
        /// connected. info is null whenever false is returned.
        /// </summary>
        public bool TryConnectAndPing(out ValreTiaServerInfo info, string host = "127.0.0.1", int port = 9800)
        {
            info = null;
            if (!Connect(host, port))
                return false;
            try
            {
                info = GetServerInfo();
                return true;
            }
            catch
            {
                Disconnect();
                return false;
            }
        }

        /// <summary>
        /// Drawing lifecycle commands. A non-ok status comes back in the result without throwing;
        /// pass it to EnsureSuccess to turn it into an exception.
        /// </summary>
        public ValreTiaResult CreateDrawing() => SendResult(new Dictionary<string, object> { { "cmd", "create_drawing" } });
        public ValreTiaResult OpenDrawing(string path) => SendResult(new Dictionary<string, object> { { "cmd", "open_drawing" }, { "path", path } });
        public ValreTiaResult SaveDrawing() => SendResult(new Dictionary<string, object> { { "cmd", "save_drawing" } });
        public ValreTiaResult CloseDrawing() => SendResult(new Dictionary<string, object> { { "cmd", "close_drawing" } });

        public ValreTiaResult AddPoint(double x, double y, double z, string pointNumber, string code = "", string attribute = "",
            bool is3DView = false, bool is3DLine = true, bool is3DPoint = true, bool inRelief = true,
            string polylineRef = null, string polyline3DRef = null, string mlineRef = null)
        {
            // Every key is always sent; a null reference argument goes out as JSON null, and
            // booleans as true or false.
            var cmd = new Dictionary<string, object>
            {
                { "cmd", "add_point" },
                { "x", x },
                { "y", y },
                { "z", z },
                { "point_number", pointNumber },
                { "code", code },
                { "attribute", attribute },
                { "is_3d_view", is3DView },
                { "is_3d_line", is3DLine },
                { "is_3d_point", is3DPoint },
                { "in_relief", inRelief },
                { "polyline_ref", polylineRef },
                { "polyline_3d_ref", polyline3DRef },
                { "mline_ref", mlineRef },
            };
            if (polylineRef != null) cmd["polyline_ref"] = polylineRef;
            if (polyline3DRef != null) cmd["polyline_3d_ref"] = polyline3DRef;
            if (mlineRef != null) cmd["mline_ref"] = mlineRef;
            return SendResult(cmd);
        }
        
        public ValreTiaResult DeletePoint(string pointNumber) => 
            SendResult(new Dictionary<string, object> { { "cmd", "delete_point" }, { "point_number", pointNumber } });
        
        /// <summary>
        /// Returns null for a non-ok status. An ok reply lacking x, y, z or point_number throws
        /// KeyNotFoundException; only "code" is optional.
        /// </summary>
        public ValreTiaPoint GetPoint(string pointNumber)
        {
            var resp = Send(new Dictionary<string, object> { { "cmd", "get_point" }, { "point_number", pointNumber } });
            if (!resp.ContainsKey("status") || (string)resp["status"] != "ok")
                return null;
            return new ValreTiaPoint
            {
                X = Convert.ToDouble(resp["x"]),
                Y = Convert.ToDouble(resp["y"]),
                Z = Convert.ToDouble(resp["z"]),
                PointNumber = Convert.ToString(resp["point_number"]),
                Code = resp.ContainsKey("code") ? Convert.ToString(resp["code"]) : ""
            };
        }

        /// <summary>
        /// Returns an empty list when "points" is absent or not an array. Entries that are not
        /// objects are skipped, and an entry lacking a coordinate or point_number throws
        /// KeyNotFoundException.
        /// </summary>
        public List<ValreTiaPoint> GetAllPoints()
        {
            var resp = Send(new Dictionary<string, object> { { "cmd", "get_all_points" } });
            var list = new List<ValreTiaPoint>();
            if (!resp.ContainsKey("points")) return list;
            var arr = resp["points"] as List<object>;
            if (arr == null) return list;
            foreach (var item in arr)
            {
                var d = item as Dictionary<string, object>;
                if (d == null) continue;
                list.Add(new ValreTiaPoint
                {
                    X = Convert.ToDouble(d["x"]),
                    Y = Convert.ToDouble(d["y"]),
                    Z = Convert.ToDouble(d["z"]),
                    PointNumber = Convert.ToString(d["point_number"]),
                    Code = d.ContainsKey("code") ? Convert.ToString(d["code"]) : ""
                });
            }
            return list;
        }

        /// <summary>
        /// Each vertex keeps however many numbers the server sent. For example, points
        /// [[1,2],[3,4,5]] give a double[2] and a double[3]; vertices that are not arrays are
        /// skipped. "id", "type" and "points" must be present in every line object.
        /// </summary>
        public List<ValreTiaLine> GetAllLines()
        {
            var resp = Send(new Dictionary<string, object> { { "cmd", "get_all_lines" } });
            var list = new List<ValreTiaLine>();
            if (!resp.ContainsKey("lines")) return list;
            var arr = resp["lines"] as List<object>;
            if (arr == null) return list;
            foreach (var item in arr)
            {
                var d = item as Dictionary<string, object>;
                if (d == null) continue;
                var line = new ValreTiaLine
                {
                    Id = Convert.ToInt32(d["id"]),
                    Type = Convert.ToString(d["type"]),
                    Points = new List<double[]>()
                };
                var pts = d["points"] as List<object>;
                if (pts != null)
                {
                    foreach (var p in pts)
                    {
                        var pArr = p as List<object>;
                        if (pArr == null) continue;
                        double[] coords = new double[pArr.Count];
                        for (int i = 0; i < pArr.Count; i++)
                            coords[i] = Convert.ToDouble(pArr[i]);
                        line.Points.Add(coords);
                    }
                }
                list.Add(line);
            }
            return list;
        }

                /// <summary>
                /// The color key is added only when a color is given; it is written as a JSON
                /// integer array, so {255,0,0} becomes [255,0,0].
                /// </summary>
                public ValreTiaResult InsertText(double x, double y, double z, string text, double height = 2.5, int[] color = null)
        {
            var cmd = new Dictionary<string, object>
            {
                { "cmd", "insert_text" },
                { "x", x },
                { "y", y },
                { "text", text },
                { "height", height },
            };
            if (color != null) cmd["color"] = color;
            return SendResult(cmd);
        }

        /// <summary>
        /// Color is always sent here, and a null array goes out as JSON null.
        /// </summary>
        public ValreTiaResult ChangeTextColor(int id, int[] color) =>
            SendResult(new Dictionary<string, object> { { "cmd", "change_text_color" }, { "id", id }, { "color", color } });

        public ValreTiaResult MoveText(int id, double x, double y, double z = 0) =>
            SendResult(new Dictionary<string, object> { { "cmd", "move_text" }, { "id", id }, { "x", x }, { "y", y } });

        /// <summary>
        /// Scale and rotation are serialized with the invariant culture like every other double, so
        /// the decimal separator is always '.'.
        /// </summary>
        public ValreTiaResult InsertBlock(double x, double y, double z, string blockName, double scale = 1, double rotation = 0) =>
            SendResult(new Dictionary<string, object>
            {
                { "cmd", "insert_block" },
                { "x", x },
                { "y", y },
                { "z", z },
                { "block_name", blockName },
                { "scale", scale },
                { "rotation", rotation },
            });

        public ValreTiaResult MoveBlock(int id, double x, double y, double z = 0) =>
            SendResult(new Dictionary<string, object>
            {
                { "cmd", "move_block" },
                { "id", id },
                { "x", x },
                { "y", y },
            });

        public ValreTiaResult ChangeBlockColor(int id, int[] color) =>
            SendResult(new Dictionary<string, object> { { "cmd", "change_block_color" }, { "id", id }, { "color", color } });

        /// <summary>
        /// Turns a failed or null result into an exception. For example, operationName "save" with
        /// message "no drawing" throws "save failed: no drawing", and a null name reads "operation
        /// failed: ...".
        /// </summary>
        public static void EnsureSuccess(ValreTiaResult result, string operationName)
        {
            if (result == null || !result.Success)
            {
                string msg = result != null ? result.Message : "empty result";
                throw new ValreTiaException(($"{operationName ?? "operation"} failed: {msg}"));
            }
        }

        // --- view control ---
        public ValreTiaResult ZoomIn() => SendResult(new Dictionary<string, object> { { "cmd", "zoom_in" } });
        /// <summary>
        /// View commands. Pan passes the direction string through unchanged, so its accepted values
        /// are whatever the server defines.
        /// </summary>
        public ValreTiaResult ZoomOut() => SendResult(new Dictionary<string, object> { { "cmd", "zoom_out" } });
        public ValreTiaResult Pan(string direction) => SendResult(new Dictionary<string, object> { { "cmd", "pan" }, { "direction", direction } });
        public ValreTiaResult ZoomTo(double x, double y) => SendResult(new Dictionary<string, object> { { "cmd", "zoom_to" }, { "x", x }, { "y", y } });
        public ValreTiaResult RebuildTin() => SendResult(new Dictionary<string, object> { { "cmd", "rebuild_tin" } });
    }

    /// <summary>
    /// Minimal JSON writer and reader for single-line messages.
    /// </summary>
    internal static class SimpleJson
    {
        /// <summary>
        /// Writes compact JSON with no whitespace by recursing through WriteValue. The output is a
        /// single line as long as strings carry only the escaped control characters.
        /// </summary>
        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            WriteValue(sb, obj);
            return sb.ToString();
        }

        /// <summary>
        /// Assumes the text starts with an object and never checks that the first character is '{'.
        /// An empty string returns an empty dictionary.
        /// </summary>
        public static Dictionary<string, object> Deserialize(string json)
        {
            int idx = 0;
            return ReadObject(json, ref idx);
        }

        static void WriteValue(StringBuilder sb, object val)
        {
            if (val == null) { sb.Append("null"); return; }
            if (val is string s) { WriteString(sb, s); return; }
            if (val is bool b) { sb.Append(b ? "true" : "false"); return; }
            if (val is int iv) { sb.Append(iv); return; }
            if (val is long l) { sb.Append(l); return; }
            // The invariant culture keeps '.' as the decimal separator on any machine locale, so
            // 1.5 is never written as "1,5".
            if (val is double d) { sb.Append(d.ToString(CultureInfo.InvariantCulture)); return; }
            if (val is float f) { sb.Append(f.ToString(CultureInfo.InvariantCulture)); return; }
            // Arrays are matched by exact type because int[] and double[] are not List<object>,
            // which only covers parsed arrays.
            if (val is int[] ia)
            {
                sb.Append('[');
                for (int i = 0; i < ia.Length; i++) { if (i > 0) sb.Append(','); sb.Append(ia[i]); }
                sb.Append(']');
                return;
            }
            if (val is double[] da)
            {
                sb.Append('[');
                for (int i = 0; i < da.Length; i++) { if (i > 0) sb.Append(','); sb.Append(da[i].ToString(CultureInfo.InvariantCulture)); }
                sb.Append(']');
                return;
            }
            if (val is Dictionary<string, object> dict)
            {
                WriteObject(sb, dict);
                return;
            }
            if (val is List<object> list)
            {
                sb.Append('[');
                for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); WriteValue(sb, list[i]); }
                sb.Append(']');
                return;
            }
            // Any other type is written as its invariant string without quotes.
            sb.Append(Convert.ToString(val, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Only quote, backslash, newline, carriage return and tab are escaped; every other
        /// character is copied as is.
        /// </summary>
        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default: sb.Append(c); break;
                }
            }
            sb.Append('"');
        }

        static void WriteObject(StringBuilder sb, Dictionary<string, object> dict)
        {
            sb.Append('{');
            bool first = true;
            foreach (var kv in dict)
            {
                // The first flag puts commas only between pairs, so an empty dictionary becomes
                // {}.
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, kv.Key);
                sb.Append(':');
                WriteValue(sb, kv.Value);
            }
            sb.Append('}');
        }

        static void SkipWhitespace(string json, ref int idx)
        {
            while (idx < json.Length && char.IsWhiteSpace(json[idx])) idx++;
        }

        /// <summary>
        /// Dispatches on the first non-space character. Literals are recognised by their first
        /// letter alone and the index jumps by the length of true, false or null without checking
        /// the rest. Input that ends early yields null.
        /// </summary>
        static object ReadValue(string json, ref int idx)
        {
            SkipWhitespace(json, ref idx);
            if (idx >= json.Length) return null;
            char c = json[idx];
            if (c == '{') return ReadObject(json, ref idx);
            if (c == '[') return ReadArray(json, ref idx);
            if (c == '"') return ReadString(json, ref idx);
            if (c == 't') { idx += 4; return true; }
            if (c == 'f') { idx += 5; return false; }
            if (c == 'n') { idx += 4; return null; }
            return ReadNumber(json, ref idx);
        }

        /// <summary>
        /// Expects idx on '{' and skips that character without checking it. Parsing stops at the
        /// first character that is neither ',' nor '}', returning the pairs read so far. A
        /// duplicate key keeps its last value.
        /// </summary>
        static Dictionary<string, object> ReadObject(string json, ref int idx)
        {
            var dict = new Dictionary<string, object>();
            idx++; // skip '{'
            SkipWhitespace(json, ref idx);
            if (idx < json.Length && json[idx] == '}') { idx++; return dict; }
            while (idx < json.Length)
            {
                SkipWhitespace(json, ref idx);
                string key = ReadString(json, ref idx);
                SkipWhitespace(json, ref idx);
                // The separator is skipped blindly, whatever character it is.
                idx++; // skip ':'
                object val = ReadValue(json, ref idx);
                dict[key] = val;
                SkipWhitespace(json, ref idx);
                if (idx < json.Length && json[idx] == ',') { idx++; }
                else if (idx < json.Length && json[idx] == '}') { idx++; break; }
                else break;
            }
            return dict;
        }

        /// <summary>
        /// Same structure as ReadObject: it expects idx on '[' and stops early at an unexpected
        /// separator, returning the elements read so far.
        /// </summary>
        static List<object> ReadArray(string json, ref int idx)
        {
            var list = new List<object>();
            idx++; // skip '['
            SkipWhitespace(json, ref idx);
            if (idx < json.Length && json[idx] == ']') { idx++; return list; }
            while (idx < json.Length)
            {
                list.Add(ReadValue(json, ref idx));
                SkipWhitespace(json, ref idx);
                if (idx < json.Length && json[idx] == ',') { idx++; }
                else if (idx < json.Length && json[idx] == ']') { idx++; break; }
                else break;
            }
            return list;
        }

        static string ReadString(string json, ref int idx)
        {
            idx++; // skip opening '"'
            var sb = new StringBuilder();
            while (idx < json.Length)
            {
                char c = json[idx++];
                if (c == '"') return sb.ToString();
                if (c == '\\' && idx < json.Length)
                {
                    char next = json[idx++];
                    switch (next)
                    {
                        case '"': sb.Append('"'); break;
                        case '\\': sb.Append('\\'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case '/': sb.Append('/'); break;
                        case 'u': {
                            if (idx + 4 <= json.Length)
                            {
                                string hex = json.Substring(idx, 4);
                                // Convert.ToInt32 with base 16 throws FormatException when the
                                // four characters are not hex digits.
                                sb.Append((char)Convert.ToInt32(hex, 16));
                                idx += 4;
                            }
                        } break;
                        // Unlisted escapes keep just the letter, so \b yields 'b' and \f yields
                        // 'f'.
                        default: sb.Append(next); break;
                    }
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Scans sign, digits, fraction and exponent. A fraction or exponent yields a double, so
        /// "1e3" gives 1000.0. Otherwise "42" gives int 42 and "3000000000" gives a long. A
        /// character that starts no number, such as '+', leaves an empty span and long.Parse throws
        /// FormatException. Digits beyond the range of long throw OverflowException.
        /// </summary>
        static object ReadNumber(string json, ref int idx)
        {
            int start = idx;
            bool isDouble = false;
            if (idx < json.Length && json[idx] == '-') idx++;
            while (idx < json.Length && char.IsDigit(json[idx])) idx++;
            if (idx < json.Length && json[idx] == '.') { isDouble = true; idx++; while (idx < json.Length && char.IsDigit(json[idx])) idx++; }
            if (idx < json.Length && (json[idx] == 'e' || json[idx] == 'E')) { isDouble = true; idx++; if (idx < json.Length && (json[idx] == '+' || json[idx] == '-')) idx++; while (idx < json.Length && char.IsDigit(json[idx])) idx++; }
            string s = json.Substring(start, idx - start);
            if (isDouble) return double.Parse(s, CultureInfo.InvariantCulture);
            long l = long.Parse(s, CultureInfo.InvariantCulture);
            // Integers that fit become int, so they re-serialize through the int branch of
            // WriteValue.
            if (l >= int.MinValue && l <= int.MaxValue) return (int)l;
            return l;
        }
    }
}
