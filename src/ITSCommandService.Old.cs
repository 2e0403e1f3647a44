/*
 * Contract for sending a command with optional numeric parameters and reporting whether the
 * service is connected.
 */
using System.Threading.Tasks;

namespace TelteVio
{
    public interface ITSCommandService
    {
        Task<bool> SendCommandAsync(string command, double[] parameters = null);
        bool IsConnected { get; }
    }
}
