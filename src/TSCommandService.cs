/*
 * Sends text commands to the total station over a shared serial port. The protocol object first
 * turns a command name and optional parameters into one line. That line is then written on a pool
 * thread under a lock and ended with CR LF. The caller waits at most five seconds. On a timeout it
 * returns false and tells the protocol's serial connection to disconnect, and any other error is
 * printed and also returns false. Nothing is read back, so true only means the line was written.
 */
using System;
using System.IO.Ports;
using System.Threading.Tasks;


namespace TelteVio
{
    /// <summary>
    /// Сервис для отправки команд тахеометра
    /// </summary>
    public class TSCommandService : ITSCommandService
    {
        private readonly SerialPort _serialPort;
        private readonly TS_protocol _tsProtocol;
        private readonly System.Action<string> _logEvent;
        private const int TimeoutMs = 5000;

        /// <summary>
        /// This lock makes concurrent calls take turns, so their bytes never interleave on the
        /// port.
        /// </summary>
        private readonly object _syncLock = new object();

        public TSCommandService(SerialPort serialPort, TS_protocol tsProtocol, System.Action<string> logEvent)
        {
            _serialPort = serialPort;
            _tsProtocol = tsProtocol;
            _logEvent = logEvent;
        }

        public bool IsConnected => _serialPort?.IsOpen == true;

        public async Task<bool> SendCommandAsync(string command, double[] parameters = null)
        {
            if (!IsConnected)
            {
                System.Console.WriteLine($"Порт закрыт. Команда {command} не отправлена.");
                return false;
            }

            try
            {
                var formattedCommand = _tsProtocol.FormatCommand(command, parameters);

                var sendTask = Task.Run(() =>
                {
                    lock (_syncLock)
                    {
                        // Any bytes still waiting in the output buffer are dropped, so a leftover
                        // partial command is not sent ahead of this one.
                        _serialPort.DiscardOutBuffer();
                        _serialPort.WriteTimeout = TimeoutMs;
                        _serialPort.NewLine = "\r\n";
                        _serialPort.WriteLine(formattedCommand);

                        System.Console.WriteLine("отправил-" + formattedCommand);
                        return true;
                    }
                });

                // The write races a 5000 ms delay, and WriteTimeout is also 5000 ms. If the port
                // times out inside the task, awaiting it rethrows TimeoutException, which the
                // handler below catches just like the delay winning.
                if (await Task.WhenAny(sendTask, Task.Delay(TimeoutMs)) == sendTask)
                {
                    return await sendTask;
                }
                throw new TimeoutException();
            }
            catch (TimeoutException)
            {
                System.Console.WriteLine($"Таймаут команды {command}");
                _tsProtocol.serialTs.DisconnectTS();
                return false;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"Ошибка при отправке {command}: {ex.Message}");
                return false;
            }
        }



    }

}
