/*
 * Defines a command sender that takes optional numeric parameters and reports its connection
 * state.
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
