namespace TelteVio
{
    /// <summary>
    /// Framing of Nikon / Trimble (Nikon-style) total-station commands. Replies from these
    /// instruments are packets that start with STX (0x02), which TS_protocol.ParseNikon and
    /// ParseTrimble split on; commands are sent the same way, one packet per line. The line end
    /// (CR LF) is added by the sender, and batches are joined with CR LF by TS_protocol, so the
    /// packet itself carries no line end.
    /// </summary>
    public class NikonProtocol
    {
        private const char STX = '\x02';

        /// <summary>
        /// "$MSR" becomes "\x02$MSR".
        /// </summary>
        public string NikonPrt(string command)
        {
            return STX + command;
        }
    }
}
