using DotSpatial.Projections;
using System;

namespace TelteVio
{
    /// <summary>
    /// Decodes one "$INS.NAVI" sentence into angles, velocities and a fix flag. An instance is
    /// reused, so each successful Parse overwrites the previous values.
    /// </summary>
    public class InsNaviParser
    {
        public string RawMessage { get; private set; }
        public bool IsValid { get; private set; }
        public string Checksum { get; private set; }

        public bool HasSolution { get; private set; }

        public double TimeOfWeek { get; private set; }
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        public double Altitude { get; private set; }

        public float NorthVelocity { get; private set; }
        public float EastVelocity { get; private set; }
        public float DownVelocity { get; private set; }

        public float RollRad { get; private set; }
        public float PitchRad { get; private set; }
        public float PathRad { get; private set; }

        public float SteeringAngle { get; private set; }
        public float AccelBiasX { get; private set; }
        public float AccelBiasY { get; private set; }
        public float AccelBiasZ { get; private set; }

        public float GyroBiasX { get; private set; }
        public float GyroBiasY { get; private set; }
        public float GyroBiasZ { get; private set; }

        public float SteeringAngleZBias { get; private set; }

        public uint StatusWord { get; private set; }
        public string SolutionType { get; private set; }



        /// <summary>
        /// RollRad and PitchRad are stored in radians. The *Deg members only convert them for
        /// display and for the tilt formulas.
        /// </summary>
        public double RollDeg => RollRad * (180.0 / Math.PI);
        public double PitchDeg => PitchRad * (180.0 / Math.PI);

        // Дирекционный угол (азимут направления движения)
        // Северу = 0°, Востоку = 90°, Югу = 180°, Западу = 270°
        public double HeadingDeg
        {
            // A speed below 0.001 on both axes returns 0, the same value as due north, so 0 alone
            // does not mean the rover is moving north. Example: N = -1 and E = 0 gives atan2(0,
            // -1) = 180°, which is south.
            get
            {
                // Если скорости нулевые, направление не определено
                if (Math.Abs(NorthVelocity) < 0.001 && Math.Abs(EastVelocity) < 0.001)
                    return 0.0;

                // Atan2(E, N) дает угол в системе N-E
                double angleRad = Math.Atan2(EastVelocity, NorthVelocity);

                // Перевод в градусы
                double angleDeg = angleRad * 180.0 / Math.PI;

                // Нормализация к [0, 360)
                angleDeg = angleDeg % 360.0;
                // Atan2 returns a value in (-180, 180], so the modulo leaves it unchanged. Only
                // the +360 step moves west headings, for example -90 becomes 270.
                if (angleDeg < 0) angleDeg += 360.0;

                return angleDeg;
            }
        }

        /// <summary>
        /// This is horizontal speed only. DownVelocity is left out on purpose.
        /// </summary>
        public double GroundSpeed => Math.Sqrt(NorthVelocity * NorthVelocity + EastVelocity * EastVelocity);

        public double TiltAngleDeg
        {
            // Example: roll = pitch = 0.1 rad gives cos 0.995 × 0.995 ≈ 0.990, so acos is about
            // 0.141 rad, or 8.1°. The result is always in [0, 180] and never signed.
            get
            {
                // Полный угол наклона выводим из формулы косинуса между осями:
                // cos(θ) = cos(roll) * cos(pitch)
                double cosRoll = Math.Cos(RollRad);
                double cosPitch = Math.Cos(PitchRad);
                // The clamp keeps acos from returning NaN when rounding pushes the product just
                // past ±1.
                double cosTotal = cosRoll * cosPitch;

                // Ограничиваем значение для acos в диапазоне [-1, 1]
                // из-за возможных ошибок округления
                cosTotal = Math.Max(-1.0, Math.Min(1.0, cosTotal));

                // acos возвращает угол в диапазоне [0, π], переводим в градусы
                double angleRad = Math.Acos(cosTotal);
                return angleRad * 180.0 / Math.PI;
            }
        }

        public double TiltDirectionStandardDeg
        {
            // With pitch = 0 this returns a fixed 90 or 270 from the sign of roll. Otherwise it
            // uses atan2 with the result in [0, 360).
            get
            {
                double roll = RollRad;
                double pitch = PitchRad;

                // Компоненты z-оси
                double ax = Math.Sin(roll) * Math.Cos(pitch);  // компонента по X
                double ay = Math.Sin(pitch);                    // компонента по Y

                // Защита от деления на ноль
                if (Math.Abs(ay) < 1e-10)
                {
                    if (Math.Abs(ax) < 1e-10)
                        return 0.0; // нет наклона
                    else
                        return roll > 0 ? 90.0 : 270.0; // только roll, pitch = 0
                }

                // Вычисляем угол наклона через atan2(компонента_x, компонента_y)
                if (Math.Abs(ax) < 1e-10 && Math.Abs(ay) < 1e-10)
                    return 0.0;

                // The guard above already returns when ay is near zero. Only cases with a pitch
                // component reach this line.
                double angleRad = Math.Atan2(ax, ay);
                double angleDeg = angleRad * 180.0 / Math.PI;

                // Нормализация к [0, +360)
                angleDeg = angleDeg % 360.0;
                if (angleDeg < 0) angleDeg += 360.0;

                return angleDeg;
            }
        }



        // Угол наклона в локальной системе инструмента (относительно геометрического центра)
        // 0° = нос инструмента (ось Y), 90° = правый борт, 180° = корма, -90° = левый борт
        // В CAD: наклон вправо (roll > 0) дает = 90° (влево), наклон вперед (pitch > 0) дает = 0°
        // CCW (против часовой) = начиная с 0 и увеличиваясь
        public double TiltDirectionLocalDeg
        {
            // This returns a signed value in (-180, 180], unlike the other tilt directions, which
            // are in [0, 360). Code that compares or adds it must allow for negative values.
            get
            {
                double roll = RollRad;
                double pitch = PitchRad;

                // Если наклон нулевой, угол не определен
                if (Math.Abs(roll) < 1e-6 && Math.Abs(pitch) < 1e-6)
                    return 0.0;

                // Компоненты z-оси (Z-up, Y-forward) для инструмента в локальной системе
                // Когда roll = 0, pitch = 0: az = [0, 1, 0] (нос вверх, вперед)
                // Когда наклон вперед (pitch +): az = [0, cos(pitch), sin(pitch)]
                // Когда наклон вправо (roll +): az = [sin(roll), 0, cos(roll)] в наклоненной системе
                double ax = Math.Sin(roll) * Math.Cos(pitch);  // компонента по Y (право-лево)
                // Because of the sign flip, pitch alone gives ay < 0. Example: roll = 0.1, pitch =
                // 0 gives ax ≈ 0.0998 and atan2(0.0998, -0.0) = 90°.
                double ay = -Math.Sin(pitch);                  // компонента по Z (инверсия для совместимости с ГНСС)

                // Вычисляем угол через atan2 (Y-компонента как Y, X-компонента как X)
                // ax - это компонента вправо (Y), ay - это компонента вниз (Z)
                // atan2(ax, ay) дает правильный угол в плоскости XZ
                double angleRad = Math.Atan2(ax, ay);
                double angleDeg = angleRad * 180.0 / Math.PI;

                // Нормализация к (-180, +180]
                angleDeg = angleDeg % 360.0;
                // Atan2 already stays within [-180, 180]. These steps only turn an exact -180 into
                // 180.
                if (angleDeg > 180.0) angleDeg -= 360.0;
                if (angleDeg <= -180.0) angleDeg += 360.0;

                return angleDeg;
            }
        }


        // Угол наклона в геодезической системе (относительно курса/северо-востока)
        // 0° = Север, 90° = Восток, 180° = Юг, 270° = Запад
        // Рассчитывается как сумма: угол_курса + угол_наклона_в_инструменте
        // CCW по компасу (начиная с Севера, против часовой стрелки)
        public double TiltDirectionGeographicDeg
        {
            // PathRad is treated as the course in radians. The signed local direction is added to
            // it. Example: course 350° plus local 20° gives 370, which becomes 10°.
            get
            {
                double courseDeg = PathRad * 180.0 / Math.PI;
                double instrumentTiltDeg = TiltDirectionLocalDeg;

                double geoAngle = courseDeg + instrumentTiltDeg;
                geoAngle = geoAngle % 360.0;
                // Needed because a negative local direction can make the sum negative. Example:
                // course 10° plus local -30° gives -20, which becomes 340°.
                if (geoAngle < 0) geoAngle += 360.0;

                return geoAngle;
            }
        }

        // Геодезический угол наклона как CARDINAL (N, NE, E, SE, S, SW, W, NW) - для удобства
        public string TiltDirectionCardinal
        {
            // Each sector covers 45° centred on its direction. The ranges include the lower bound
            // and exclude the upper one, so 22.5 belongs to NE and 337.5 to N.
            get
            {
                double geo = TiltDirectionGeographicDeg;

                // 8 основных направлений (компас)
                if (geo >= 337.5 || geo < 22.5) return "С";      // Север
                else if (geo >= 22.5 && geo < 67.5) return "СВ"; // Северо-Восток
                else if (geo >= 67.5 && geo < 112.5) return "В"; // Восток
                else if (geo >= 112.5 && geo < 157.5) return "ЮВ"; // Юго-Восток
                else if (geo >= 157.5 && geo < 202.5) return "Ю"; // Юг
                else if (geo >= 202.5 && geo < 247.5) return "ЮЗ"; // Юго-Запад
                else if (geo >= 247.5 && geo < 292.5) return "З"; // Запад
                else return "СЗ"; // Северо-Запад
            }
        }

        // Локальный угол наклона как CARDINAL (относительно инструмента)
        public string TiltDirectionRelative
        {
            get
            {
                double local = TiltDirectionLocalDeg;
                // Shifts the signed local angle into [0, 360) so the same 45° sectors as the
                // compass can be used.
                if (local < 0) local += 360.0;

                // 8 основных направлений (локальная ось инструмента)
                if (local >= 337.5 || local < 22.5) return "Вперед";        // Спереди (ось Y инструмента)
                else if (local >= 22.5 && local < 67.5) return "Вперед-Вправо"; // Спереди-Справа
                else if (local >= 67.5 && local < 112.5) return "Вправо";   // Справа (ось X инструмента)
                else if (local >= 112.5 && local < 157.5) return "Назад-Вправо"; // Сзади-Справа
                else if (local >= 157.5 && local < 202.5) return "Назад";   // Сзади (-ось Y инструмента)
                else if (local >= 202.5 && local < 247.5) return "Назад-Влево"; // Сзади-Слева
                else if (local >= 247.5 && local < 292.5) return "Влево";   // Слева (-ось X инструмента)
                else return "Вперед-Влево"; // Спереди-Слева
            }
        }

        // Локальный угол наклона в диапазоне [-180, +180]
        public double TiltDirectionSignedDeg
        {
            get
            {
                // TiltDirectionLocalDeg never exceeds 180, so the value normally passes through
                // unchanged.
                double angle = TiltDirectionLocalDeg;
                if (angle > 180.0)
                    return angle - 360.0;
                return angle;
            }
        }


        // Угол между направлением наклона и направлением движения
        // Значение >0: движение вправо от направления наклона
        // Значение <0: движение влево от направления наклона
        // 0°: движение в направлении наклона
        // ±180°: движение против/перпендикулярно направлению наклона
        public double TiltToHeadingAngleDeg
        {
            get
            {
                // The result is the local tilt direction itself. No heading value takes part in
                // it.
                double tiltDir = TiltDirectionLocalDeg;

                // Приводим tiltDir к диапазону [-180, +180]
                if (tiltDir > 180.0)
                    tiltDir -= 360.0;

                // Теперь tiltDir в диапазоне [-180, +180]
                // Положительное значение = наклон вправо (по часовой стрелке от центра)
                // Отрицательное значение = наклон влево (против часовой стрелки от центра)

                return tiltDir;
            }
        }



        /// <summary>
        /// Returns true when the prefix matches and there are at least 19 fields. On any false
        /// return, only RawMessage, IsValid and HasSolution are reset, and the numeric properties
        /// keep the last values.
        /// </summary>
        public bool Parse(string message)
        {
            RawMessage = message ?? string.Empty;
            IsValid = false;
            HasSolution = false;

            if (string.IsNullOrWhiteSpace(message))
                return false;

            try
            {
                // The text after '*' is the hex XOR of the characters between '$' and '*', checked
                // as the $laser sentences are; a mismatch is rejected. A '*' at index 0 is ignored.
                // Without a '*', Checksum keeps its previous value.
                int checksumPos = message.LastIndexOf('*');
                if (checksumPos > 0)
                {
                    Checksum = message.Substring(checksumPos + 1);
                    message = message.Substring(0, checksumPos);
                    if (!new LaserMessageParser().ValidateChecksum(message, Checksum))
                        return false;
                }

                if (!message.StartsWith("$INS.NAVI,"))
                    return false;

                string data = message.Substring("$INS.NAVI,".Length);
                string[] parts = data.Split(',');

                // The first 19 fields (indices 0 to 18) are required. SolutionType is optional as
                // field 19.
                if (parts.Length < 19)
                    return false;

                // A field that cannot be read as a number becomes 0 instead of failing. An empty
                // field therefore looks like a real zero.
                TimeOfWeek = ParseDouble(parts[0]);
                Latitude = ParseDouble(parts[1]);
                Longitude = ParseDouble(parts[2]);
                Altitude = ParseDouble(parts[3]);

                NorthVelocity = ParseFloat(parts[4]);
                EastVelocity = ParseFloat(parts[5]);
                DownVelocity = ParseFloat(parts[6]);

                RollRad = ParseFloat(parts[7]);
                PitchRad = ParseFloat(parts[8]);
                PathRad = ParseFloat(parts[9]);

                SteeringAngle = ParseFloat(parts[10]);
                AccelBiasX = ParseFloat(parts[11]);
                AccelBiasY = ParseFloat(parts[12]);
                AccelBiasZ = ParseFloat(parts[13]);

                GyroBiasX = ParseFloat(parts[14]);
                GyroBiasY = ParseFloat(parts[15]);
                GyroBiasZ = ParseFloat(parts[16]);

                SteeringAngleZBias = ParseFloat(parts[17]);

                // This is always true after the length check above. A status that cannot be parsed
                // leaves the previous StatusWord in place.
                if (parts.Length > 18)
                {
                    if (uint.TryParse(parts[18], out uint status))
                    {
                        StatusWord = status;
                    }
                }

                // When field 19 is missing, HasSolution stays false, but SolutionType keeps the
                // string from the last message that had one.
                if (parts.Length > 19)
                {
                    SolutionType = parts[19];
                    // Only an ordinal prefix counts as a fix. For example, "001E0402" gives true
                    // and "0A1C0001" gives false.
                    HasSolution = !string.IsNullOrEmpty(SolutionType) &&
                                  SolutionType.StartsWith("001E04", StringComparison.Ordinal);
                }

                IsValid = true;
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка парсинга: {ex.Message}");
                return false;
            }
        }

        private double ParseDouble(string value)
        {
            // The invariant culture keeps '.' as the decimal point whatever the Windows regional
            // settings are.
            return double.TryParse(value,
                System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture,
                out double result) ? result : 0.0;
        }

        private float ParseFloat(string value)
        {
            return float.TryParse(value,
                System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture,
                out float result) ? result : 0.0f;
        }

        public bool CheckStatusBit(StatusBits bit)
        {
            // Returns true if any bit of the mask is set, not only when all of them are.
            return (StatusWord & (uint)bit) != 0;
        }

        // Проверка - было ли найдено решение позиционирования
        public bool HasValidSolution()
        {
            return HasSolution;
        }

        // Методы вывода
        public override string ToString()
        {


            if (!IsValid) return "Невалидное сообщение";

            string solStatus = HasSolution ? "ЕСТЬ РЕШЕНИЕ" : "НЕТ РЕШЕНИЯ";

            return $"Время: {TimeOfWeek:F3} с | " +
                  $"Координаты: {Latitude:F6}°, {Longitude:F6}° | " +
                  $"Высота: {Altitude:F2} м\n" +
                  $"Крен: {RollDeg:F2}° | Тангаж: {PitchDeg:F2}° | Общий наклон: {TiltAngleDeg:F1}°\n" +
                  $"Направление движения: {HeadingDeg:F1}° | Скорость: {GroundSpeed:F3} м/с\n" +
                  $"Дирекционный угол наклона: {TiltDirectionGeographicDeg:F1}° ({TiltDirectionCardinal})\n" +
                  $"Относительно инструмента: {TiltDirectionRelative} ({TiltDirectionLocalDeg:F1}°)\n" +
                  $"Смещение от курса: {TiltToHeadingAngleDeg:+0.0;-0.0;0.0}°\n" +
                  $"Статус: 0x{StatusWord:X8} | Тип решения: {SolutionType}\n" +
                  $"Статус решения: {solStatus}";
        }

        public void PrintDataForComparison()
        {
            if (!IsValid)
            {
                Console.WriteLine("Нет данных");
                return;
            }
            // Fixed-width columns, 14 characters each, so consecutive lines line up for
            // side-by-side comparison.
            Console.WriteLine(
                $"{TimeOfWeek,14:F3} " +
                $"{Latitude,14:F9} " +
                $"{Longitude,14:F9} " +
                $"{Altitude,14:F6} " +
                $"{NorthVelocity,14:F6} " +
                $"{EastVelocity,14:F6} " +
                $"{DownVelocity,14:F6} " +
                $"{RollRad,14:F6} " +
                $"{PitchRad,14:F6} " +
                $"{PathRad,14:F6} " +
                $"{SteeringAngle,14:F6} " +
                $"{AccelBiasX,14:F6} " +
                $"{AccelBiasY,14:F6} " +
                $"{AccelBiasZ,14:F6} " +
                $"{GyroBiasX,14:F6} " +
                $"{GyroBiasY,14:F6} " +
                $"{GyroBiasZ,14:F6} " +
                $"{SteeringAngleZBias,14:F6} " +
                $"0x{StatusWord,10:X8} " +
                $"{SolutionType,14} " +
                $"{(HasSolution ? "1" : "0"),3}");
        }
    }


    // Пример использования
    public static class ExampleUsageWithSolution
    {
        public static void RunExample()
        {
            // Пример сообщения с решением
            string withSolution = "$INS.NAVI,122430.000,43.797216934,39.462678941,21.555948878,-0.226228,0.009794,0.012066,-0.181881,0.357829,0.401338,0.018516,-0.000760,-0.016303,0.015702,0.001825,0.001503,-0.002548,33.212563,1967106,001E0402*34";

            // Пример сообщения без решения
            string withoutSolution = "$INS.NAVI,122439.000,43.797189727,39.462662587,23.220446660,0.001751,0.054114,-0.455434,-0.013073,1.199706,9.999900,-1.000000,0.000000,0.000000,0.000000,0.000000,0.000000,0.000000,33.212563,169607169,0A1C0001*4C";

            // One parser serves every sample. Each result must be read before the next Parse
            // overwrites it.
            var parser = new InsNaviParser();

            Console.WriteLine("=== ТЕСТ 1: СООБЩЕНИЕ С РЕШЕНИЕМ ===");
            if (parser.Parse(withSolution))
            {
                Console.WriteLine(parser.ToString());
            }

            Console.WriteLine("\n=== ТЕСТ 2: СООБЩЕНИЕ БЕЗ РЕШЕНИЯ ===");
            if (parser.Parse(withoutSolution))
            {
                Console.WriteLine(parser.ToString());
            }

            // Пример фильтрации сообщений с решением
            Console.WriteLine("\n=== ФИЛЬТРАЦИЯ СООБЩЕНИЙ ===");
            string[] messages = { withSolution, withoutSolution };

            foreach (var msg in messages)
            {
                if (parser.Parse(msg))
                {
                    if (parser.HasValidSolution())
                    {
                        Console.WriteLine($"✓ Найдено решение в {parser.TimeOfWeek:F3} сек");
                    }
                    else
                    {
                        Console.WriteLine($"✗ Нет решения в {parser.TimeOfWeek:F3} сек");
                    }
                }
            }
        }
    }
}
