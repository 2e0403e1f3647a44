/*
 * Holds the latest IMU readings in static properties shared across the program: accelerometer,
 * gyroscope, angle and magnetometer, three axes each. SetData writes all twelve values in one
 * call, ClearData sets them all to zero, and PrintData writes them to the console.
 */
using System;
using System.Globalization;

namespace TelteVio
{
    public static class Imu_data_pole
    {
        /// <summary>
        /// The static constructor runs once, before any member of this class is first used. It sets
        /// the application's default thread culture to invariant, so numbers formatted on threads
        /// without a culture of their own use a dot as the decimal separator.
        /// </summary>
        static Imu_data_pole()
        {
            // Устанавливаем инвариантную культуру по умолчанию
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        }

        // Свойства для данных акселерометра
        public static double AccX { get; set; }
        public static double AccY { get; set; }
        public static double AccZ { get; set; }

        // Свойства для данных гироскопа
        public static double GyroX { get; set; }
        public static double GyroY { get; set; }
        public static double GyroZ { get; set; }

        // Свойства для данных угловых скоростей
        public static double AngleX { get; set; }
        public static double AngleY { get; set; }
        public static double AngleZ { get; set; }

        // Свойства для данных магнитометра
        public static double MagX { get; set; }
        public static double MagY { get; set; }
        public static double MagZ { get; set; }

        // Метод для установки всех данных IMU
        public static void SetData(double accX, double accY, double accZ,
                                 double gyroX, double gyroY, double gyroZ,
                                 double angleX, double angleY, double angleZ,
                                 double magX, double magY, double magZ)
        {
            // Arguments follow the same group order as the properties: acceleration, gyroscope,
            // angle, magnetometer, each as X, Y, Z.
            AccX = accX; AccY = accY; AccZ = accZ;
            GyroX = gyroX; GyroY = gyroY; GyroZ = gyroZ;
            AngleX = angleX; AngleY = angleY; AngleZ = angleZ;
            MagX = magX; MagY = magY; MagZ = magZ;
        }

        // Метод для очистки всех данных (устанавливает все значения в 0)
        public static void ClearData()
        {
            (AccZ, AccY, AccX) = (0, 0, 0);
            (GyroZ, GyroY, GyroX) = (0, 0, 0);
            (AngleZ, AngleY, AngleX) = (0, 0, 0);
            (MagZ, MagY, MagX) = (0, 0, 0);
        }

        // Метод для вывода всех данных (для отладки)
        public static void PrintData()
        {
            // Values use default interpolation formatting, so their decimal separator follows the
            // current thread culture.
            Console.WriteLine("Accelerometer Data:");
            Console.WriteLine($"AccX: {AccX}, AccY: {AccY}, AccZ: {AccZ}");

            Console.WriteLine("Gyroscope Data:");
            Console.WriteLine($"GyroX: {GyroX}, GyroY: {GyroY}, GyroZ: {GyroZ}");

            Console.WriteLine("Angle Data:");
            Console.WriteLine($"AngleX: {AngleX}, AngleY: {AngleY}, AngleZ: {AngleZ}");

            Console.WriteLine("Magnetometer Data:");
            Console.WriteLine($"MagX: {MagX}, MagY: {MagY}, MagZ: {MagZ}");
        }
    }
}
