// Stands in for Windows.Devices.Sensors and Windows.Foundation (WinRT tablet sensors). This machine
// has no sensors: GetDefault() answers null, as on a PC without them.
using Windows.Foundation;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Devices.Sensors
{
    public sealed class Accelerometer
    {
        private Accelerometer()
        {
        }

        public static Accelerometer GetDefault()
        {
            return null;
        }

        public event TypedEventHandler<Accelerometer, AccelerometerReadingChangedEventArgs> ReadingChanged
        {
            // Handlers added here are dropped, so ReadingChanged never fires, where WinRT raises
            // it for each new reading.
            add { }
            remove { }
        }

        public uint MinimumReportInterval { get; }

        public uint ReportInterval { get; set; }

        public AccelerometerReading GetCurrentReading()
        {
            return null;
        }
    }

    public sealed class AccelerometerReading
    {
        public double AccelerationX { get; }
        public double AccelerationY { get; }
        public double AccelerationZ { get; }
    }

    public sealed class AccelerometerReadingChangedEventArgs
    {
    }

    public sealed class Compass
    {
        private Compass()
        {
        }

        public static Compass GetDefault()
        {
            return null;
        }

        public event TypedEventHandler<Compass, CompassReadingChangedEventArgs> ReadingChanged
        {
            add { }
            remove { }
        }

        public uint MinimumReportInterval { get; }

        public uint ReportInterval { get; set; }

        public CompassReading GetCurrentReading()
        {
            return null;
        }
    }

    public sealed class CompassReading
    {
        public double HeadingMagneticNorth { get; }
    }

    public sealed class CompassReadingChangedEventArgs
    {
    }
}
