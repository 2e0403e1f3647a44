/*
 * Wraps a DeviceConnection as an IDevice and turns its low-level events into device-level ones.
 * InitializeConnection must run first: it stores the connection and subscribes to it. Incoming
 * bytes are decoded as UTF-8 and raised through DataReceived. Connection state changes and errors
 * become Status changes raised through StatusChanged. ConnectAsync adds a 15-second timeout and
 * then runs the InitializeDeviceAsync hook. ReceiveNtripData forwards correction bytes to the
 * connection without waiting for the send.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using TelteVio.Devices;
using System.Windows.Forms;

public abstract class BaseDevice : IDevice
{
    public string DeviceId { get; protected set; }
    public string DeviceType { get; protected set; }
    public DeviceStatus Status { get; protected set; }
    /// <summary>
    /// Derived from Status, so it only changes when OnStatusChanged runs, never from the connection
    /// directly.
    /// </summary>
    public bool IsConnected => Status == DeviceStatus.Connected;
    public ConnectionType ConnectionType { get; protected set; }

    public abstract Task<bool> SendCommandAsync(string command, object parameters = null);

    #region Событие

    public event EventHandler<DeviceDataReceivedEventArgs> DataReceived;
    public event EventHandler<DeviceStatusChangedEventArgs> StatusChanged;

    #endregion Событие

    protected DeviceConnection Connection { get; set; }
    protected StringBuilder DataBuffer { get; set; }
    
    // Метод для получения подключения
    public DeviceConnection GetConnection()
    {
        return Connection;
    }

    protected BaseDevice()
    {
        DataBuffer = new StringBuilder();
        Status = DeviceStatus.Disconnected;
    }
    
    protected virtual void OnDataReceived(string data)
    {
        // RawData is re-encoded from the decoded string, not taken from the bytes the connection
        // delivered, so bytes that are not valid UTF-8 come back as replacement characters.
        DataReceived?.Invoke(this, new DeviceDataReceivedEventArgs
        {
            DeviceId = this.DeviceId,
            DeviceType = this.DeviceType,
            Data = data,
            RawData = Encoding.UTF8.GetBytes(data),
            Timestamp = DateTime.Now
        });
    }

    protected virtual void OnDataReceived(byte[] data)
    {
        string message = Encoding.UTF8.GetString(data);
        OnDataReceived(message);
    }

    protected virtual void OnStatusChanged(DeviceStatus newStatus, string message = "")
    {
        // The old status is captured before it is overwritten so the event can report both the
        // previous and the current status.
        var previousStatus = Status;
        Status = newStatus;

        StatusChanged?.Invoke(this, new DeviceStatusChangedEventArgs
        {
            DeviceId = this.DeviceId,
            PreviousStatus = previousStatus,
            CurrentStatus = newStatus,
            Message = message
        });
    }

    protected virtual void OnConnectionDataReceived(object sender, byte[] data)
    {
        OnDataReceived(data);
    }

    protected virtual void OnConnectionStateChanged(object sender, bool connected)
    {
        // Only Connected or Disconnected can come from this path. Connecting and Error are set by
        // ConnectAsync and OnConnectionError.
        OnStatusChanged(connected ? DeviceStatus.Connected : DeviceStatus.Disconnected);
    }

    protected virtual void OnConnectionError(object sender, string error)
    {
        OnStatusChanged(DeviceStatus.Error, error);
    }

    protected virtual void InitializeConnection(DeviceConnection connection)
    {
        Connection = connection;
        // These subscriptions are what route connection traffic into DataReceived and
        // StatusChanged; without this call the device raises no data events.
        Connection.DataReceived += OnConnectionDataReceived;
        Connection.ConnectionStateChanged += OnConnectionStateChanged;
        Connection.ErrorOccurred += OnConnectionError;

        ConnectionType = connection.ConnectionType;
    }

    public virtual async Task<bool> ConnectAsync()
    {
        // With no connection from InitializeConnection, the method fails without raising any
        // status event. An already connected device returns true with no events.
        if (Connection == null) return false;
        if (IsConnected) return true;

        try
        {
            OnStatusChanged(DeviceStatus.Connecting);

            var connectTask = Connection.ConnectAsync();
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(15));

            // Whichever finishes first wins. On timeout the status becomes Error, but the
            // connection attempt itself is not cancelled and keeps running.
            var completedTask = await Task.WhenAny(connectTask, timeoutTask);

            if (completedTask == timeoutTask)
            {
                OnStatusChanged(DeviceStatus.Error, "Таймаут подключения");
                return false;
            }

            // Awaiting the completed task rethrows any exception from the connection attempt,
            // which the catch below turns into an Error status.
            bool result = await connectTask;
            if (result)
            {
                OnStatusChanged(DeviceStatus.Connected);
                // Connected is raised first, then a one-second pause, and only then the subclass
                // initialization hook runs.
                await Task.Delay(1000);
                await InitializeDeviceAsync();
                return true;
            }

            OnStatusChanged(DeviceStatus.Error, "Connection failed");
            return false;
        }
        catch (Exception ex)
        {
            OnStatusChanged(DeviceStatus.Error, $"Connection error: {ex.Message}");
            return false;
        }
    }

    public virtual async Task<bool> DisconnectAsync()
    {
        if (Connection == null) return false;

        // Status is set to Disconnected whatever the connection returns. The returned flag
        // reflects only the connection's result, and exceptions are not caught here.
        bool result = await Connection.DisconnectAsync();
        OnStatusChanged(DeviceStatus.Disconnected);

        return result;
    }

    protected virtual async Task InitializeDeviceAsync()
    {
        await Task.CompletedTask;
    }

    public abstract Task<bool> SendCommandAsync(byte[] command, object parameters = null);

    public virtual void Dispose()
    {
        Connection?.Dispose();
    }

    public virtual void ReceiveNtripData(byte[] data)
    {
        // Null or empty payloads are dropped silently.
        if (data == null || data.Length == 0)
        {
            return;
        }

        try
        {
            if (Connection != null && Connection.IsConnected)
            {
                // The send is started on the thread pool and not awaited, so callers are never
                // blocked. Any send exception is swallowed inside the task.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        int bytesSent = await Connection.SendAsync(data);
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }
        catch (Exception)
        {
        }
    }
}
