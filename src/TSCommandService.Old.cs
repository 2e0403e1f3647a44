/*
 * Sends text commands to a device over a serial port. The protocol object turns a command name and
 * optional numeric parameters into one line, which is written with a CRLF ending on a pool thread
 * inside a lock, so concurrent sends do not interleave on the port. The caller waits at most five
 * seconds. On a timeout the protocol's serial connection is disconnected, and any other failure is
 * written to the console; every failure is returned as false instead of being thrown.
 */
using System;
using System.IO.Ports;
using System.Threading.Tasks;

namespace TelteVio
{
    public class TSCommandService : ITSCommandService
    {
        private readonly SerialPort _serialPort;
        private readonly TS_protocol _tsProtocol;
        private readonly Action<string> _logEvent;
        private const int TimeoutMs = 5000;
        private readonly object _syncLock = new object();

        public TSCommandService(SerialPort serialPort, TS_protocol tsProtocol, Action<string> logEvent)
        {
            _serialPort = serialPort;
            _tsProtocol = tsProtocol;
            _logEvent = logEvent;
        }

        public bool IsConnected => _serialPort?.IsOpen ?? false;

        public async Task<bool> SendCommandAsync(string command, double[] parameters = null)
        {
            if (!IsConnected)
            {
                Console.WriteLine("Порт закрыт. Команда " + command + " не отправлена.");
                return false;
            }

            try
            {
                string formattedCommand = _tsProtocol.FormatCommand(command, parameters);

                // The write runs off the caller's thread, so a stalled port blocks only a pool
                // thread, and the lock covers the discard, the settings and the write as one unit.
                var sendTask = Task.Run(() =>
                {
                    lock (_syncLock)
                    {
                        _serialPort.DiscardOutBuffer();
                        _serialPort.WriteTimeout = TimeoutMs;
                        _serialPort.NewLine = "\r\n";
                        _serialPort.WriteLine(formattedCommand);
                        Console.WriteLine("отправил-" + formattedCommand);
                        return true;
                    }
                });

                // The write races a five-second delay. A write that passes its own WriteTimeout
                // throws TimeoutException from the awaited task and reaches the same catch as the
                // outer timeout.
                if (await Task.WhenAny(sendTask, Task.Delay(TimeoutMs)) == sendTask)
                    return await sendTask;

                throw new TimeoutException();
            }
            catch (TimeoutException)
            {
                Console.WriteLine("Таймаут команды " + command);
                _tsProtocol.serialTs.DisconnectTS();
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка при отправке " + command + ": " + ex.Message);
                return false;
            }
        }
    }
}
