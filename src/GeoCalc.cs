using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TelteVio
{
    /// <summary>
    /// Stateless geometry helpers for stake-out. Points are double arrays indexed [0]=X, [1]=Y,
    /// [2]=height. Most methods read index 2 without checking the length, so 2D points make them
    /// throw IndexOutOfRangeException.
    /// </summary>
    public class GeoCalc
    {
        /// <summary>
        /// Sets the default culture to invariant for every thread created later in the process, so
        /// that double.Parse and ToString in this class and elsewhere read and write '.' as the
        /// decimal separator. Threads that already exist keep their culture unless they never set
        /// one.
        /// </summary>
        static GeoCalc()
        {
            // Устанавливаем CultureInfo.InvariantCulture как текущую культуру по умолчанию
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        }
        /// <summary>
        /// Plan distance from X and Y only; height is ignored. Null or short arrays return 0 rather
        /// than throwing, so callers cannot tell bad input from two coincident points. Example:
        /// (0,0) to (3,4) gives 5.
        /// </summary>
        public static double HorizontalDistance(double[] point1, double[] point2)
        {
            if (point1 == null || point2 == null || point1.Length < 2 || point2.Length < 2)
            {
                return 0;
            }
            double distance = Math.Sqrt(Math.Pow(point2[0] - point1[0], 2) + Math.Pow(point2[1] - point1[1], 2));
            return distance;
        }

        /// <summary>
        /// Returns point2 height minus point1 height, so the result is positive when point2 is
        /// higher. Null or arrays shorter than 3 return 0.
        /// </summary>
        public static double ElevationDifference(double[] point1, double[] point2)
        {
            if (point1 == null || point2 == null || point1.Length < 3 || point2.Length < 3)
            {
                return 0;
            }
            double elevationDiff = point2[2] - point1[2];
            return elevationDiff;
        }
        /// <summary>
        /// Treats the first two points as an infinite line; any further points are ignored.
        /// Positive distance means the point lies left of the direction p1→p2, and negative means
        /// right. If p1 and p2 coincide in plan, the divisions give NaN or infinity with no
        /// exception.
        /// </summary>
        public static (double signedDistance, double[] closestPointOnPerpendicular) HorizontalDistanceToLine(double[] point, List<double[]> linePoints)
        {
            if (linePoints == null || linePoints.Count < 2)
            {
                Console.WriteLine("Для определения прямой необходимо как минимум две точки.");
                throw new ArgumentException("Для определения прямой необходимо как минимум две точки.");
            }

            // Выбираем первые две точки для определения направляющего вектора линии
            double[] p1 = linePoints[0];
            double[] p2 = linePoints[1];

            // Вычисляем направляющий вектор линии
            double[] AB = { p2[0] - p1[0], p2[1] - p1[1] };

            // Вычисляем вектор от начальной точки линии до заданной точки
            double[] AP = { point[0] - p1[0], point[1] - p1[1] };

            // 3. Расчёт знака и расстояния
            double left = AB[0] * AP[1] - AB[1] * AP[0];  // Знак (левый/правый ориент.)
            // This is the length of AB, not of the cross product. Dividing the cross product by
            // |AB| turns it into a perpendicular distance. Example: AB=(10,0), AP=(3,2) gives
            // cross 20, |AB| 10, distance +2.
            double crossProductMagnitude = Math.Sqrt(Math.Pow(AB[0], 2) + Math.Pow(AB[1], 2));

            // The sign comes straight from the cross product, so swapping the first two line
            // points flips the sign of every result.
            double signedDistance = left / crossProductMagnitude;

            // Вычисляем проекционный вектор на линию
            double t = (AP[0] * AB[0] + AP[1] * AB[1]) / (AB[0] * AB[0] + AB[1] * AB[1]);

            // Вычисляем координаты ближайшей точки на линии
            double[] closestPointOnLine = { p1[0] + t * AB[0], p1[1] + t * AB[1] };

            return (signedDistance, closestPointOnLine);
        }
        /// <summary>
        /// Same signed distance as HorizontalDistanceToLine, without the foot point. The sign
        /// convention is identical: left of p1→p2 is positive.
        /// </summary>
        public static double HorizontalDistanceToLine1(double[] point, List<double[]> linePoints)
        {
            if (linePoints == null || linePoints.Count < 2)
            {
                throw new ArgumentException("Для определения прямой необходимо как минимум две точки.");
            }

            // Выбираем первые две точки для определения направляющего вектора линии
            double[] p1 = linePoints[0];
            double[] p2 = linePoints[1];

            // Вычисляем направляющий вектор линии
            double[] AB = { p2[0] - p1[0], p2[1] - p1[1] };

            // Вычисляем вектор от начальной точки линии до заданной точки
            double[] AP = { point[0] - p1[0], point[1] - p1[1] };

            // Вычисляем векторное произведение для определения расстояния и знака
            double left = AB[0] * AP[1] - AB[1] * AP[0];
            double crossProductMagnitude = Math.Sqrt(Math.Pow(AB[0], 2) + Math.Pow(AB[1], 2));

            double signedDistance = left / crossProductMagnitude;

            return signedDistance;
        }

        /// <summary>
        /// Projects the point onto the 3D line through the first two points, with t unclamped, and
        /// returns point height minus the line height at the foot. Because the projection is 3D, a
        /// steep line moves the foot away from the plan-perpendicular foot. Identical p1 and p2
        /// give 0/0 = NaN.
        /// </summary>
        public static double ElevationDifferenceToLine(double[] point, List<double[]> linePoints)
        {
            if (linePoints == null || linePoints.Count < 2)
            {
                throw new ArgumentException("Для определения прямой необходимо как минимум две точки.");
            }

            // Выбираем первые две точки для определения направляющего вектора линии
            double[] p1 = linePoints[0];
            double[] p2 = linePoints[1];

            // Вычисляем направляющий вектор линии
            double[] AB = { p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2] };

            // Вычисляем вектор от начальной точки линии до заданной точки
            double[] AP = { point[0] - p1[0], point[1] - p1[1], point[2] - p1[2] };

            // Вычисляем проекционный вектор на линию
            double t = (AP[0] * AB[0] + AP[1] * AB[1] + AP[2] * AB[2]) / (Math.Pow(AB[0], 2) + Math.Pow(AB[1], 2) + Math.Pow(AB[2], 2));

            // Вычисляем координаты ближайшей точки на линии
            double[] closestPointOnLine = { p1[0] + t * AB[0], p1[1] + t * AB[1], p1[2] + t * AB[2] };

            // Вычисляем разницу высот
            double elevationDifference = point[2] - closestPointOnLine[2];

            return elevationDifference;
        }
        /// <summary>
        /// Closest-segment search over consecutive vertex pairs; the polyline is open, so the last
        /// vertex is not joined back to the first. Ties keep the earlier segment because the
        /// comparison is strict. The returned distance keeps the sign of the winning segment, and
        /// the point is that segment's 2D foot.
        /// </summary>
        public static (double signedDistance, double[] closestPointOnPolyline) DistanceToPolyline(double[] point, List<double[]> polylinePoints)
        {
            // This line dereferences polylinePoints before the null check below, so a null list
            // throws NullReferenceException here rather than ArgumentException.
            Console.WriteLine("polylinePoints.Count " + polylinePoints.Count);
            if (polylinePoints == null || polylinePoints.Count < 2)
            {
                throw new ArgumentException("Для определения полилинии необходимо как минимум две точки.");
            }

            // MaxValue seeds the minimum. Every segment distance is finite for finite input, so
            // the first segment always replaces it and the returned point is never null.
            double minDistance = double.MaxValue;
            double[] closestPointOnPolyline = null;

            // Проходим по всем сегментам полилинии
            for (int i = 0; i < polylinePoints.Count - 1; i++)
            {
                double[] p1 = polylinePoints[i];
                double[] p2 = polylinePoints[i + 1];

                // Вычисляем расстояние от точки до текущего сегмента
                var (signedDistance, closestPointOnSegment) = HorizontalDistanceToSegment(point, p1, p2);

                // Обновляем минимальное расстояние и ближайшую точку на линии, если текущее расстояние меньше
                if (Math.Abs(signedDistance) < Math.Abs(minDistance))
                {
                    minDistance = signedDistance;
                    closestPointOnPolyline = closestPointOnSegment;
                }
            }

            return (minDistance, closestPointOnPolyline);
        }
        /// <summary>
        /// Plan distance from a point to a segment, with the foot clamped to the ends. The result
        /// is positive when the point is left of p1→p2 or on the line, and negative when right. A
        /// zero-length segment returns a positive distance and a copy of its start point, so
        /// callers may modify that copy freely.
        /// </summary>
        private static (double signedDistance, double[] closestPointOnSegment) HorizontalDistanceToSegment(double[] point, double[] segmentPoint1, double[] segmentPoint2)
        {
            // Вычисляем направляющий вектор сегмента
            double[] AB = { segmentPoint2[0] - segmentPoint1[0], segmentPoint2[1] - segmentPoint1[1] };

            // Вычисляем вектор от начальной точки сегмента до заданной точки
            double[] AP = { point[0] - segmentPoint1[0], point[1] - segmentPoint1[1] };

            // Проверяем, не является ли длина сегмента нулевой
            double Denominator = AB[0] * AB[0] + AB[1] * AB[1];
            // Exact zero test. A very short but nonzero segment still goes through the division,
            // which is fine because t is clamped afterwards.
            if (Denominator == 0)
            {
                // Если длина сегмента равна нулю, точка на сегменте совпадает с начальной точкой
                double distance = Math.Sqrt(AP[0] * AP[0] + AP[1] * AP[1]);
                return (distance, (double[])segmentPoint1.Clone());
            }

            // Вычисляем проекционный вектор на сегмент, ограничивая его значением от 0 до 1
            double t = (AP[0] * AB[0] + AP[1] * AB[1]) / Denominator;
            // Clamping keeps the foot on the segment. Past an end, the distance becomes the
            // distance to that end point, not the perpendicular distance.
            t = Math.Max(0, Math.Min(1, t));

            // Вычисляем координаты ближайшей точки на сегменте
            double[] closestPointOnSegment = { segmentPoint1[0] + t * AB[0], segmentPoint1[1] + t * AB[1] };

            // Определяем знак расстояния
            double Left = AB[0] * AP[1] - AB[1] * AP[0];
            double signedDistance = Math.Sqrt(Math.Pow(point[0] - closestPointOnSegment[0], 2) + Math.Pow(point[1] - closestPointOnSegment[1], 2));


            // Left >= 0 makes points exactly on the line count as positive.
            return (Left >= 0 ? signedDistance : -signedDistance, closestPointOnSegment);
        }
        /// <summary>
        /// Distance-only twin of DistanceToPolyline, with the same open polyline, sign convention
        /// and tie rule.
        /// </summary>
        public static double DistanceToPolyline1(double[] point, List<double[]> polylinePoints)
        {
            // Reads Count before the null check, so a null list throws NullReferenceException
            // instead of ArgumentException.
            Console.WriteLine("polylinePoints.Count " + polylinePoints.Count);
            if (polylinePoints == null || polylinePoints.Count < 2)
            {
                throw new ArgumentException("Для определения полилинии необходимо как минимум две точки.");
            }

            double minDistance = double.MaxValue;

            // Проходим по всем сегментам полилинии
            for (int i = 0; i < polylinePoints.Count - 1; i++)
            {
                double[] p1 = polylinePoints[i];
                double[] p2 = polylinePoints[i + 1];

                // Вычисляем расстояние от точки до текущего сегмента
                double distance = HorizontalDistanceToSegment1(point, p1, p2);

                // Обновляем минимальное расстояние, если текущее расстояние меньше
                if (Math.Abs(distance) < Math.Abs(minDistance))
                {
                    minDistance = distance;
                }
            }

            return minDistance;
        }
        /// <summary>
        /// Distance-only twin of HorizontalDistanceToSegment, with the same clamping and sign
        /// rules. A zero-length segment returns an unsigned, non-negative distance.
        /// </summary>
        private static double HorizontalDistanceToSegment1(double[] point, double[] segmentPoint1, double[] segmentPoint2)
        {
            // Вычисляем направляющий вектор сегмента
            double[] AB = { segmentPoint2[0] - segmentPoint1[0], segmentPoint2[1] - segmentPoint1[1] };

            // Вычисляем вектор от начальной точки сегмента до заданной точки
            double[] AP = { point[0] - segmentPoint1[0], point[1] - segmentPoint1[1] };

            // Проверяем, не является ли длина сегмента нулевой
            double Denominator = AB[0] * AB[0] + AB[1] * AB[1];
            if (Denominator == 0)
            {
                // Если длина сегмента равна нулю, точка на сегменте совпадает с начальной точкой
                return Math.Sqrt(AP[0] * AP[0] + AP[1] * AP[1]);
            }

            // Вычисляем проекционный вектор на сегмент, ограничивая его значением от 0 до 1
            double t = (AP[0] * AB[0] + AP[1] * AB[1]) / Denominator;
            t = Math.Max(0, Math.Min(1, t));

            // Вычисляем координаты ближайшей точки на сегменте
            double[] closestPointOnSegment = { segmentPoint1[0] + t * AB[0], segmentPoint1[1] + t * AB[1] };

            // Определяем знак расстояния
            double Left = AB[0] * AP[1] - AB[1] * AP[0];
            double signedDistance = Math.Sqrt(Math.Pow(point[0] - closestPointOnSegment[0], 2) + Math.Pow(point[1] - closestPointOnSegment[1], 2));

            // Возвращаем расстояние со знаком, определяя его по векторному произведению
            return Left >= 0 ? signedDistance : -signedDistance;
        }


        /// <summary>
        /// Chooses the segment that is closest in plan, then returns point height minus the height
        /// interpolated along that segment at the plan foot. Positive means the point is above the
        /// polyline. Every vertex needs a height at index 2.
        /// </summary>
        public static double HeightDifferenceToPolyline(double[] point, List<double[]> polylinePoints)
        {
            if (polylinePoints == null || polylinePoints.Count < 2)
            {
                throw new ArgumentException("Для определения полилинии необходимо как минимум две точки.");
            }

            double minDistance = double.MaxValue;
            double[] closestPointOnPolyline = null;

            // Проходим по всем сегментам полилинии
            for (int i = 0; i < polylinePoints.Count - 1; i++)
            {
                double[] p1 = polylinePoints[i];
                double[] p2 = polylinePoints[i + 1];

                // Вычисляем расстояние от точки до текущего сегмента
                var (distanceToSegment, closestPointOnSegment) = HorizontalDistanceToSegment(point, p1, p2);

                // Обновляем минимальное расстояние и ближайшую точку на линии, если текущее расстояние меньше
                if (Math.Abs(distanceToSegment) < Math.Abs(minDistance))
                {
                    minDistance = distanceToSegment;
                    // Определяем ближайшую точку на сегменте с учетом высоты
                    closestPointOnPolyline = GetClosestPointOnSegment(point, p1, p2);
                }
            }

            // Вычисляем перепад высот между заданной точкой и найденной точкой
            if (closestPointOnPolyline != null)
            {
                return point[2] - closestPointOnPolyline[2];
            }
            else
            {
                // This is reachable only if every segment distance is NaN, because finite
                // distances always beat MaxValue.
                throw new InvalidOperationException("Не удалось найти ближайшую точку на полилинии.");
            }
        }


        /// <summary>
        /// 2D projection with t clamped to 0..1, with height interpolated linearly by the same t.
        /// Example: from height 10 to 20 at t=0.25, the height is 12.5. A zero-length segment
        /// returns the caller's own start array, not a copy.
        /// </summary>
        private static double[] GetClosestPointOnSegment(double[] point, double[] segmentPoint1, double[] segmentPoint2)
        {
            // Вычисляем направляющий вектор сегмента
            double[] AB = { segmentPoint2[0] - segmentPoint1[0], segmentPoint2[1] - segmentPoint1[1] };

            // Вычисляем вектор от начальной точки сегмента до заданной точки
            double[] AP = { point[0] - segmentPoint1[0], point[1] - segmentPoint1[1] };

            // Вычисляем проекционный вектор на сегмент, ограничивая его значением от 0 до 1
            double denominator = AB[0] * AB[0] + AB[1] * AB[1];
            if (denominator == 0)
            {
                // Если длина сегмента равна нулю, точка на сегменте совпадает с начальной точкой
                return segmentPoint1;
            }

            double t = (AP[0] * AB[0] + AP[1] * AB[1]) / denominator;
            t = Math.Max(0, Math.Min(1, t));

            // Вычисляем координаты ближайшей точки на сегменте с учетом высоты points[2]
            double[] closestPoint = { segmentPoint1[0] + t * AB[0], segmentPoint1[1] + t * AB[1], segmentPoint1[2] + t * (segmentPoint2[2] - segmentPoint1[2]) };

            return closestPoint;
        }

        /// <summary>
        /// Reads a sign-prefixed number such as "+123" or "-0456" and divides it by delitel. The
        /// first character is always treated as the sign slot and skipped, whatever it holds; only
        /// '-' negates. An empty string throws, and parsing follows the current culture.
        /// </summary>
        public static double sign_digit(string  digit, double delitel = 1)
        {
            char sign = digit[0];                 // Первый символ - знак
            string numberString = digit.Substring(1);
            double value = double.Parse(numberString)/ delitel;           // Оставшаяся часть - число
            if (sign == '-') 
                    {
                        value = -value;
                    }                
            return value;
        }

        /// <summary>
        /// Scales and rounds the value to a whole number, then writes it as a sign followed by
        /// exactly maxLength digits. Short numbers are zero-padded on the left; long ones keep only
        /// their last maxLength digits, so high digits are lost. Example: 12.345 with multiplier
        /// 100 and length 6 gives "+001235". Zero formats as "+000000".
        /// </summary>
        public static string DoubleToStringWithSign(double value, int maxLength, double multiplier = 1.0)
        {
            // Применяем множитель, затем округляем
            long scaledValue = (long)Math.Round(value * multiplier);

            // Преобразуем в строку
            string result = scaledValue.ToString("+0;-0");

            // Получаем длину без знака
            int currentLength = result.Length - 1; // Длина числа без знака

            // Дополняем или обрезаем строку до нужной длины
            string numberPart = result.Substring(1);
            if (currentLength < maxLength)
            {
                numberPart = numberPart.PadLeft(maxLength, '0');
            }
            else if (currentLength > maxLength)
            {
                // Drops leading digits. With maxLength 3, 12345 becomes "+345".
                numberPart = numberPart.Substring(currentLength - maxLength); // Сохраняем последние maxLength цифр
            }

            // Составляем итоговую строку
            result = result[0] + numberPart;

            return result;
        }
        public static double RadiansToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }
        /// <summary>
        /// Produces compact DDDMMSS-style text with no separators. Degrees have no padding, and
        /// seconds are formatted with "00", which rounds them. Example: 39.25 gives "391500".
        /// Seconds near 60 can round to "60", which is not carried into minutes.
        /// </summary>
        public static string FormatDegreesToDMS(double degrees)
        {
            int d = (int)degrees;
            double fractionalPart = degrees - d;
            int m = (int)(fractionalPart * 60);
            double s = (fractionalPart * 60 - m) * 60;

            return $"{d}{m:00}{s:00}";
        }
        /// <summary>
        /// Produces the D.MMSS text used by surveyors. Example: 39.2489 gives 39°14'56.04", written
        /// "39.1456". Seconds are rounded to whole seconds and carried into minutes and then
        /// degrees. An input just below 360 can therefore become "360.0000".
        /// </summary>
        public static string ConvertDegToD_MS(double decimalDegrees)
        {
            // Проверка корректности входных данных
            if (decimalDegrees < 0 || decimalDegrees >= 360)
            {
                throw new ArgumentOutOfRangeException(nameof(decimalDegrees), "Угол должен быть в диапазоне от 0 до 360 градусов.");
            }

            int d = (int)decimalDegrees;
            double fractionalPart = decimalDegrees - d;
            double totalMinutes = fractionalPart * 60;

            int m = (int)totalMinutes;
            double remainingMinutes = (totalMinutes - m) * 60;
            // Rounding can give 60, for example 59.6 seconds. The carries below turn that into 0
            // seconds and add one minute.
            int s = (int)Math.Round(remainingMinutes);

            // Корректировка для случая, когда секунды >= 60
            if (s >= 60)
            {
                s = 0;
                m++;
            }

            // Корректировка для случая, когда минуты >= 60
            if (m >= 60)
            {
                m = 0;
                d++;
            }

            string timeCode = $"{d}.{m:00}{s:00}";
            return timeCode;
        }
        /// <summary>
        /// Like FormatDegreesToDMS, but seconds are truncated to tenths and padded to three digits.
        /// Example: 39.2491 gives 39°14'56.76", written "3914567".
        /// </summary>
        public static string FormatDegreesToDMSS(double degrees)
        {
            int d = (int)degrees;
            double fractionalPart = degrees - d;
            int m = (int)(fractionalPart * 60);
            double s = (fractionalPart * 60 - m) * 60;

            int ss = (int)(s * 10); // Преобразование секунд в десятые секунды

            return $"{d}{m:00}{ss:000}";
        }

        /// <summary>
        /// Fixed layout DDDMMSS with exactly three degree digits. Shorter text makes Substring
        /// throw. There is no range check on minutes or seconds.
        /// </summary>
        public static double ConvertAngleToRadians7d(string angleDeg) //0391456   039°14'56''
        {
            // Извлечение градусов, минут и секунд из строки                       
            int degrees = int.Parse(angleDeg.Substring(0, 3));
            int minutes = int.Parse(angleDeg.Substring(3, 2));
            int seconds = int.Parse(angleDeg.Substring(5, 2));
            // Преобразование градусов, минут и секунд в десятичную степень
            double decimalDegrees = degrees + minutes / 60.0 + seconds / 3600.0;

            // Преобразование градусов в радианы
            double radians = decimalDegrees * Math.PI / 180.0;
            return radians;
        }
        /// <summary>
        /// Fixed layout DDDMMSSs, where the last digit is tenths of a second: "03914567" is
        /// 39°14'56.7".
        /// </summary>
        public static double ConvertAngleToRadians8d(string angle) //03914567   039°14'56.7''
        {
            // Извлечение градусов, минут и секунд из строки
            int degrees = int.Parse(angle.Substring(0, 3));
            int minutes = int.Parse(angle.Substring(3, 2));
            double seconds = double.Parse(angle.Substring(5, 3)) / 10;

            // Преобразование градусов, минут и секунд в десятичную степень
            double decimalDegrees = degrees + minutes / 60.0 + seconds / 3600.0;

            // Преобразование градусов в радианы
            double radians = decimalDegrees * Math.PI / 180.0;
            return radians;
        }

        /* Наиболее полный и корректный метод преобразования углов.
        * Обрабатывает различные форматы строки (с/без ведущих нулей,
        * с корректным и некорректным количеством знаков после точки).
        * Включает проверки на корректность входных данных.
        */
        public static double? ConvertD_MSToRadians(string angleInDegrees)
        {
            try
            {
                // Проверка на null и пустую строку
                if (string.IsNullOrEmpty(angleInDegrees))
                {
                    Console.WriteLine("Ошибка: Входная строка не может быть пустой.");
                    return null;
                }

                angleInDegrees = angleInDegrees.Trim(); // Удаление пробелов по краям

                // Проверка наличия точки
                if (!angleInDegrees.Contains('.'))
                {
                    Console.WriteLine($"Ошибка: Некорректный формат угла '{angleInDegrees}'. Ожидается формат с точкой.");
                    return null;
                }

                // Text with more than one '.' is accepted: anything after the second dot is
                // ignored silently.
                string[] parts = angleInDegrees.Split('.');

                // Проверка градусов
                if (!int.TryParse(parts[0], out int degrees))
                {
                    Console.WriteLine($"Ошибка: Некорректный формат градусов в '{angleInDegrees}'.");
                    return null;
                }

                if (string.IsNullOrEmpty(parts[1]))
                {
                    Console.WriteLine($"Ошибка: Отсутствует дробная часть угла в '{angleInDegrees}'.");
                    return null;
                }

                // Проверка длины дробной части (минимум 4 цифры)
                if (parts[1].Length < 4)
                {
                    Console.WriteLine($"Ошибка: Некорректный формат угла '{angleInDegrees}'. После точки должно быть минимум 4 цифры.");
                    return null;
                }

                // Дополняем дробную часть нулями, если она короче 4 символов
                string minSec = parts[1].Length >= 4 ? parts[1] : parts[1].PadRight(4, '0');

                // Проверка минут
                if (!int.TryParse(minSec.Substring(0, 2), out int minutes) || minutes < 0 || minutes >= 60)
                {
                    Console.WriteLine($"Ошибка: Некорректный формат минут в '{angleInDegrees}'. Должны быть от 00 до 59.");
                    return null;
                }

                // Проверка секунд и десятых долей
                double seconds = 0;
                if (!int.TryParse(minSec.Substring(2, 2), out int secondsInt) || secondsInt < 0 || secondsInt >= 60)
                {
                    Console.WriteLine($"Ошибка: Некорректный формат секунд в '{angleInDegrees}'. Должны быть от 00 до 59.");
                    return null;
                }
                seconds = secondsInt; // Целая часть секунд

                // Digits after the first four are read as decimal fractions of a second:
                // "39.145675" gives 56.75". This parse follows the current culture, which the
                // static constructor makes invariant on new threads.
                if (minSec.Length > 4)
                {
                    string fractionalPart = "0." + minSec.Substring(4);
                    if (!double.TryParse(fractionalPart, out double fractionalSeconds))
                    {
                        Console.WriteLine($"Ошибка: Некорректный формат десятичных долей секунд в '{angleInDegrees}'.");
                        return null;
                    }
                    seconds += fractionalSeconds; //  десятых долей секунд
                }


                // Преобразование в десятичные градусы
                double decimalDegrees = degrees + minutes / 60.0 + seconds / 3600.0;

                // Преобразование в радианы
                double radians = decimalDegrees * Math.PI / 180.0;

                return radians;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Неожиданная ошибка при преобразовании угла '{angleInDegrees}': {ex.Message}");
                return null;
            }
        }


        /// <summary>
        /// Strict D.MMSS parser: exactly one dot and exactly four digits after it. It throws rather
        /// than returning null. Minutes and seconds are not range-checked, so "1.7099" is accepted
        /// as 70' 99".
        /// </summary>
        public static double ConvertD_MSToRadians2(string angleInDegrees)
        {
            if (string.IsNullOrEmpty(angleInDegrees))
            {
                throw new ArgumentException("Входная строка не может быть пустой.");
            }

            string[] parts = angleInDegrees.Split('.');
            if (parts.Length != 2 || parts[1].Length != 4)
            {
                Console.WriteLine("ConvertD_MSToRadians="+angleInDegrees);
                throw new FormatException("Некорректный формат угла. Ожидается формат Г.ММСС, ГГ.ММСС или ГГГ.ММСС.");
            }

            // Извлечение градусов, минут и секунд из строки
            int degrees;
            if (!int.TryParse(parts[0], out degrees))
            {
                throw new FormatException("Некорректный формат градусов.");
            }

            string minSec = parts[1];
            string minutesStr = minSec.Substring(0, 2);
            string secondsStr = minSec.Substring(2, 2);

            int minutes, seconds;
            if (!int.TryParse(minutesStr, out minutes) || !int.TryParse(secondsStr, out seconds))
            {
                throw new FormatException("Некорректный формат минут или секунд.");
            }

            // Преобразование градусов, минут и секунд в десятичную степень
            double decimalDegrees = degrees + minutes / 60.0 + seconds / 3600.0;

            // Преобразование градусов в радианы
            double radians = decimalDegrees * Math.PI / 180.0;
            return radians;
        }
        /*
           lateralDisplacement - бинормальное отклонение
           longitudinalDisplacement - тангенциальное отклонение
        */
        public static void CalculateDeviations1(double[] point1, double[] point2, double[] point3, out double lateralDisplacement, out double longitudinalDisplacement, out string angleDeviation)
        {
            // Вычисление вектора AB
            double abX = point3[0] - point1[0];
            double abY = point3[1] - point1[1];

            // Вычисление вектора AP
            double apX = point2[0] - point3[0];
            double apY = point2[1] - point3[1];

            // Вычисление длины вектора AB
            double lengthAB = Math.Sqrt(abX * abX + abY * abY);
            // Проверка на нулевую длину вектора AB
            if (lengthAB < 1e-10)
            {
                // Если point1 = point3, используем point1 и point2 для направления
                abX = point2[0] - point1[0];
                abY = point2[1] - point1[1];
                lengthAB = Math.Sqrt(abX * abX + abY * abY);

                if (lengthAB < 1e-10)
                {
                    // Если и point1 = point2, возвращаем нулевые отклонения
                    lateralDisplacement = 0;
                    longitudinalDisplacement = 0;
                    angleDeviation = "0°00'00\"";
                    return;
                }
            }

            // Нормализация вектора AB
            double normAbX = abX / lengthAB;
            double normAbY = abY / lengthAB;

            // Вычисление перпендикулярного вектора
            double perpX = -normAbY;
            double perpY = normAbX;

            // Вычисление продольного и поперечного отклонений
            longitudinalDisplacement = -(apX * normAbX + apY * normAbY);
            // The negation makes the lateral value positive when point2 is right of the
            // point1→point3 direction. Example: point1 (0,0), point3 (0,10), point2 (1,10): the
            // direction is north, the left normal is (-1,0), and lateral = -(1·-1) = +1.
            lateralDisplacement = -(apX * perpX + apY * perpY);

            // Вычисление угла между AB и AP
            double angleABPoint = Math.Atan2(point2[1] - point1[1], point2[0] - point1[0]);
            double angleABPoint3 = Math.Atan2(abY, abX);

            double angleDiff = angleABPoint - angleABPoint3;
            double angleInDegrees = angleDiff * (180.0 / Math.PI);

            // Нормализация угла в диапазон [-180, 180]
            angleInDegrees %= 360;
            if (angleInDegrees > 180)
                angleInDegrees -= 360;
            else if (angleInDegrees < -180)
                angleInDegrees += 360;

            // Корректировка знака угла на основе направления отклонения
            if (lateralDisplacement < 0)
            {
                angleInDegrees = -Math.Abs(angleInDegrees);
            }
            else
            {
                angleInDegrees = Math.Abs(angleInDegrees);
            }

            // Преобразование в градусы, минуты и секунды
            int degrees = (int)angleInDegrees;
            double minutesDecimal = Math.Abs(angleInDegrees - degrees);
            int minutes = (int)(minutesDecimal * 60);
            double seconds = (minutesDecimal * 60 - minutes) * 60;

            // Форматирование в строку
            string minStr = minutes.ToString("00");
            // Seconds are rounded by "00" without carrying, so 59.6" shows as "60".
            string sStr = seconds.ToString("00");
            // A positive angle gets "→" and a negative one "←". The degree number is shown without
            // sign, so only the arrow shows direction.
            string dir = angleInDegrees >= 0 ? "→" : "←";
            angleDeviation = $"{dir}{Math.Abs(degrees)}°{minStr}'{sStr}\"";
        }
        /// <summary>
        /// Same as CalculateDeviations1, but null or short points leave the zero outputs set above.
        /// Any exception is swallowed, so callers always get defined outputs even when those are
        /// defaults.
        /// </summary>
        public static void CalculateDeviations(double[] point1, double[] point2, double[] point3, out double lateralDisplacement, out double longitudinalDisplacement, out string angleDeviation)
        {
            lateralDisplacement = 0;
            longitudinalDisplacement = 0;
            angleDeviation = "0°00'00\"";

            try
            {
                if (point1 == null || point2 == null || point3 == null)
                {
                    return;
                }

                if (point1.Length < 2 || point2.Length < 2 || point3.Length < 2)
                {
                    return;
                }

                // Вычисление вектора AB
                double abX = point3[0] - point1[0];
                double abY = point3[1] - point1[1];

                // Вычисление вектора AP
                double apX = point2[0] - point3[0];
                double apY = point2[1] - point3[1];

                // Вычисление длины вектора AB
                double lengthAB = Math.Sqrt(abX * abX + abY * abY);
                // Проверка на нулевую длину вектора AB
                if (lengthAB < 1e-10)
                {
                    // Если point1 = point3, используем point1 и point2 для направления
                    abX = point2[0] - point1[0];
                    abY = point2[1] - point1[1];
                    lengthAB = Math.Sqrt(abX * abX + abY * abY);

                    if (lengthAB < 1e-10)
                    {
                        // Если и point1 = point2, возвращаем нулевые отклонения
                        return;
                    }
                }

                // Нормализация вектора AB
                double normAbX = abX / lengthAB;
                double normAbY = abY / lengthAB;

                // Вычисление перпендикулярного вектора
                double perpX = -normAbY;
                double perpY = normAbX;

                // Вычисление продольного и поперечного отклонений
                longitudinalDisplacement = -(apX * normAbX + apY * normAbY);
                lateralDisplacement = -(apX * perpX + apY * perpY);

                // Вычисление угла между AB и AP
                double angleABPoint = Math.Atan2(point2[1] - point1[1], point2[0] - point1[0]);
                double angleABPoint3 = Math.Atan2(abY, abX);

                double angleDiff = angleABPoint - angleABPoint3;
                double angleInDegrees = angleDiff * (180.0 / Math.PI);

                // Нормализация угла в диапазон [-180, 180]
                angleInDegrees %= 360;
                if (angleInDegrees > 180)
                    angleInDegrees -= 360;
                else if (angleInDegrees < -180)
                    angleInDegrees += 360;

                // Корректировка знака угла на основе направления отклонения
                if (lateralDisplacement < 0)
                {
                    angleInDegrees = -Math.Abs(angleInDegrees);
                }
                else
                {
                    angleInDegrees = Math.Abs(angleInDegrees);
                }

                // Преобразование в градусы, минуты и секунды
                int degrees = (int)angleInDegrees;
                double minutesDecimal = Math.Abs(angleInDegrees - degrees);
                int minutes = (int)(minutesDecimal * 60);
                double seconds = (minutesDecimal * 60 - minutes) * 60;

                // Форматирование в строку
                string minStr = minutes.ToString("00");
                string sStr = seconds.ToString("00");
                string dir = angleInDegrees >= 0 ? "→" : "←";
                angleDeviation = $"{dir}{Math.Abs(degrees)}°{minStr}'{sStr}\"";
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Turns a counter-clockwise angle in degrees into a clockwise angle in radians in [0, 2π).
        /// Only one 360 is added, so inputs below -360 stay negative before the flip. Example: 90°
        /// gives 3π/2, and 0° gives 2π, which the modulo then turns to 0.
        /// </summary>
        public static double DegreesToRadians_Imu_Clock(double degrees)
        {
            // Преобразуем угол в диапазон от 0 до 360
            if (degrees < 0)
            {
                degrees += 360;
            }

            // Преобразуем градусы в радианы
            double radians = degrees * (Math.PI / 180.0);

            // Меняем направление вращения
            radians = 2 * Math.PI - radians;

            // Убеждаемся, что результат находится в диапазоне от 0 до 2π
            radians = radians % (2 * Math.PI);

            // Корректируем значение, если попав на 360 градусов
            if (radians == (2 * Math.PI))
            {
                radians = 0;
            }

            return radians;
        }
        /// <summary>
        /// Floor, not truncation, so negative angles come out as e.g. -1°30′ for -0.5°. Minutes are
        /// rounded to whole minutes and a rounded 60 is carried into degrees.
        /// </summary>
        public static string RadiansToDegreesMinutes(double radians)
        {
            // Перевод радианов в градусы

            double degrees = radians * (180.0 / Math.PI);

            // Разделение градусов на целую и дробную часть
            int wholeDegrees = (int)Math.Floor(degrees);
            double fraction = degrees - wholeDegrees;

            // Перевод дробной части в минуты
            double minutes = fraction * 60;

            // Округление минут
            int roundedMinutes = (int)Math.Round(minutes);
            // Корректировка округления минут до 60
            if (roundedMinutes >= 60)
            {
                roundedMinutes = 0;
                wholeDegrees += 1;
            }

            // Форматирование строки
            return $"{wholeDegrees}°{roundedMinutes:D2}′";
        }
        /// <summary>
        /// Mathematical angle: counter-clockwise from +X, in [0, 2π). Coincident points give 0.
        /// </summary>
        public static double CalculateHorizontalAngle(double x0, double y0, double x1, double y1)
        {
            // Разница координат между центром и целевой точкой
            double dx = x1 - x0;
            double dy = y1 - y0;

            // Вычисление угла по формуле арктангенса
            double angle = Math.Atan2(dy, dx);

            // Коррекция угла в диапазоне [0, 2π]
            if (angle < 0)
            {
                angle += 2 * Math.PI;
            }

            return angle;
        }
        /// <summary>
        /// Swapping the arguments to Atan2(dx, dy) measures the bearing clockwise from +Y (north)
        /// toward +X (east). Example: a target due east gives π/2.
        /// </summary>
        public static double CalculateCompassAngle(double x0, double y0, double x1, double y1)
        {
            // Разница координат между центром и целевой точкой
            double dy = y1 - y0;
            double dx = x1 - x0;

            // Вычисление угла по формуле арктангенса, обратный порядок аргументов для коррекции полярных координат
            double angle = Math.Atan2(dx, dy);

            // Коррекция угла в диапазоне [0, 2π]
            if (angle < 0)
            {
                angle += 2 * Math.PI;
            }

            return angle;
        }

        /// <summary>
        /// Same clockwise-from-+Y bearing as CalculateCompassAngle, built as π/2 minus the
        /// mathematical angle and wrapped into [0, 2π). It rejects NaN and infinite inputs up
        /// front.
        /// </summary>
        public static double CalculateAngle_Clock_2pi(double x1, double y1, double x2, double y2)
        {
            // 0. Проверки входных данных

            if (double.IsNaN(x1) || double.IsNaN(y1) || double.IsNaN(x2) || double.IsNaN(y2))
                throw new ArgumentException("Входные данные содержат нечисловые значения (NaN).");

            if (double.IsInfinity(x1) || double.IsInfinity(y1) || double.IsInfinity(x2) || double.IsInfinity(y2))
                throw new ArgumentException("Входные данные содержат бесконечные значения (Infinity).");

            // 1. Вычисление разницы координат

            double dx = x2 - x1;
            double dy = y2 - y1;

            // 2. Вычисление угла по формуле арктангенса
            double angle = Math.Atan2(dy, dx);

            // 3. Корректировка угла для системы координат "часы"
            angle = Math.PI / 2 - angle; // Поворот на 90 градусов по часовой
            if (angle < 0)
                angle += 2 * Math.PI; // Положительный диапазон [0, 2π]
            else if (angle >= 2 * Math.PI)
                angle -= 2 * Math.PI;

            // 4. Проверки выходных данных
            if (double.IsNaN(angle) || double.IsInfinity(angle))
                throw new InvalidOperationException("Результат вычисления угла недопустим.");

            return angle;
        }
        public double CalculateDistance(double[] point1, double[] point2)
        {
            // Вычисляем Евклидово расстояние между двумя точками
            double deltaX = point1[0] - point2[0];
            double deltaY = point1[1] - point2[1];
            return Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
        }

        /// <summary>
        /// Instance method, unlike the rest of the class. A zero-length segment gives 0/0 = NaN,
        /// and the NaN flows through Max and Min, so the returned point contains NaN. The returned
        /// distance is in plan only, even though the point gets an interpolated height, or 0 if the
        /// start has no height.
        /// </summary>
        public (double minimalDistance, double[] nearestPoint) FindNearestPointOnSegment(double[] point, double[] segmentStart, double[] segmentEnd)
        {
            // Вычисляем направляющий вектор прямой
            double deltaX = segmentEnd[0] - segmentStart[0];
            double deltaY = segmentEnd[1] - segmentStart[1];

            // Вычисляем вектор от начала сегмента до заданной точки
            double pointToStartX = point[0] - segmentStart[0];
            double pointToStartY = point[1] - segmentStart[1];

            // Вычисляем скалярное произведение векторов
            double dotProduct = deltaX * deltaX + deltaY * deltaY;
            double pointToStartDotProduct = pointToStartX * deltaX + pointToStartY * deltaY;

            // Определяем проекцию точки на прямую
            double projectionScalar = pointToStartDotProduct / dotProduct;

            // Корректируем проекцию, чтобы она находилась в пределах сегмента
            projectionScalar = Math.Max(0, Math.Min(1, projectionScalar));

            // Вычисляем координаты ближайшей точки
            double[] nearestPoint = new double[3];
            nearestPoint[0] = segmentStart[0] + projectionScalar * deltaX;
            nearestPoint[1] = segmentStart[1] + projectionScalar * deltaY;
            nearestPoint[2] = (segmentStart.Length > 2) ? segmentStart[2] + projectionScalar * (segmentEnd[2] - segmentStart[2]) : 0;

            // Вычисляем минимальное расстояние
            double minimalDistance = CalculateDistance(point, nearestPoint);

            return (minimalDistance, nearestPoint);
        }
       
        /// <summary>
        /// Reflects the angle about π, so an input of π (for example a vertical angle measured from
        /// the nadir) becomes 0. Inputs above 2π stay negative after the correction.
        /// </summary>
        public static double ConvertToZeroAtZenith(double verticalAngle)
        {
            // Преобразуем угол в систему, где 0 градусов находится в зените
            double result = Math.PI - verticalAngle;
            if (result < 0) result += 2 * Math.PI;
            return result;
        }

        /// <summary>
        /// Builds the plane through the first three points with a unit normal of AB×AC, so the sign
        /// of the distance depends on the point order: counter-clockwise seen from above gives an
        /// upward normal. A positive distance means the point lies on the normal side. The foot is
        /// found by moving the point back along the normal by that distance.
        /// </summary>
        public static (double perpendicularDistance, double[] perpendicularPoint, double[] normal) DistanceToPlane(double[] point, List<double[]> planePoints)
        {
            if (planePoints == null || planePoints.Count < 3)
            {
                throw new ArgumentException("Для определения плоскости необходимо как минимум три точки.");
            }

            double[] p1 = planePoints[0];
            double[] p2 = planePoints[1];
            double[] p3 = planePoints[2];

            // Проверка, что точки не лежат на одной прямой
            if (ArePointsCollinear(p1, p2, p3))
            {
                throw new ArgumentException("Точки плоскости не должны лежать на одной прямой.");
            }

            // Вычисление векторов AB и AC
            double[] AB = { p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2] };
            double[] AC = { p3[0] - p1[0], p3[1] - p1[1], p3[2] - p1[2] };

            // Вычисление векторного произведения AB и AC (нормаль к плоскости)
            double[] normal = {
                AB[1] * AC[2] - AB[2] * AC[1],
                AB[2] * AC[0] - AB[0] * AC[2],
                AB[0] * AC[1] - AB[1] * AC[0]
            };

            // Вычисление модуля нормального вектора для дальнейшей нормализации
            double normalMagnitude = Math.Sqrt(normal[0] * normal[0] + normal[1] * normal[1] + normal[2] * normal[2]);

            // Нормализация нормального вектора
            double[] normalizedNormal = { normal[0] / normalMagnitude, normal[1] / normalMagnitude, normal[2] / normalMagnitude };

            // Уравнение плоскости: Ax + By + Cz + D = 0, где (A, B, C) - нормаль, D - смещение
            double A = normalizedNormal[0];
            double B = normalizedNormal[1];
            double C = normalizedNormal[2];
            double D = -(A * p1[0] + B * p1[1] + C * p1[2]);

            // Расстояние от точки до плоскости
            double distance = A * point[0] + B * point[1] + C * point[2] + D;

            // Вычисление проекции точки на плоскость
            double[] perpendicularPoint = {
                point[0] - distance * normalizedNormal[0],
                point[1] - distance * normalizedNormal[1],
                point[2] - distance * normalizedNormal[2]
            };

            return (distance, perpendicularPoint, normalizedNormal);
        }


        public static (double perpendicularDistance, double[] perpendicularPoint, double[] normal) DistanceToPlane(double[] point, double[] planePoint1, double[] planePoint2, double[] planePoint3)
        {
            // Перегрузка для принятия точек плоскости напрямую
            return DistanceToPlane(point, new List<double[]> { planePoint1, planePoint2, planePoint3 });
        }
        /// <summary>
        /// Accepts a plane that is not normalised. Distance and foot are scaled by |(A,B,C)|, so
        /// multiplying all four coefficients by a positive number gives the same result.
        /// </summary>
        public static (double perpendicularDistance, double[] perpendicularPoint, double[] normal) DistanceToPlane(double[] point, double A, double B, double C, double D)
        {
            // Вычисление модуля нормального вектора
            double normalMagnitude = Math.Sqrt(A * A + B * B + C * C);

            // Проверка, что нормальный вектор не равен нулю
            if (Math.Abs(normalMagnitude) < 1e-10)
            {
                throw new ArgumentException("Коэффициенты A, B, C не должны быть одновременно равны нулю.");
            }

            // Нормализация нормального вектора
            double[] normalizedNormal = { A / normalMagnitude, B / normalMagnitude, C / normalMagnitude };

            // Вычисление расстояния от точки до плоскости
            double distance = (A * point[0] + B * point[1] + C * point[2] + D) / normalMagnitude;

            // Вычисление перпендикулярной точки на плоскости
            double[] perpendicularPoint = {
                point[0] - distance * normalizedNormal[0],
                point[1] - distance * normalizedNormal[1],
                point[2] - distance * normalizedNormal[2]
            };

            return (distance, perpendicularPoint, normalizedNormal);
        }

        /// <summary>
        /// The test uses an absolute 1e-10 on |AB×AC|, which is twice the triangle area. It does
        /// not scale with size, so a very large near-degenerate triangle can pass and very small
        /// valid triangles fail.
        /// </summary>
        public static bool ArePointsCollinear(double[] point1, double[] point2, double[] point3)
        {
            // Вычисляем векторы между точками
            double[] vectorA = { point2[0] - point1[0], point2[1] - point1[1], point2[2] - point1[2] };
            double[] vectorB = { point3[0] - point1[0], point3[1] - point1[1], point3[2] - point1[2] };

            // Вычисляем нормальный вектор (векторное произведение)
            double[] normal = {
                vectorA[1] * vectorB[2] - vectorA[2] * vectorB[1],
                vectorA[2] * vectorB[0] - vectorA[0] * vectorB[2],
                vectorA[0] * vectorB[1] - vectorA[1] * vectorB[0]
            };

            // Вычисляем модуль нормального вектора
            double normalMagnitude = Math.Sqrt(normal[0] * normal[0] + normal[1] * normal[1] + normal[2] * normal[2]);

            // Если модуль нормального вектора близок к нулю, точки лежат на одной прямой
            return normalMagnitude < 1e-10;
        }

        /// <summary>
        /// Coefficients are not normalised. A, B and C have the size of AB×AC, so plugging a point
        /// into the equation gives the distance times twice the triangle area, not the distance
        /// itself.
        /// </summary>
        public static (double A, double B, double C, double D) GetPlaneEquation(List<double[]> planePoints)
        {
            if (planePoints == null || planePoints.Count < 3)
            {
                throw new ArgumentException("Для определения плоскости необходимо как минимум три точки.");
            }

            double[] p1 = planePoints[0];
            double[] p2 = planePoints[1];
            double[] p3 = planePoints[2];

            // Проверка, что точки не лежат на одной прямой
            if (ArePointsCollinear(p1, p2, p3))
            {
                throw new ArgumentException("Точки плоскости не должны лежать на одной прямой.");
            }

            // Вычисление векторов AB и AC
            double[] AB = { p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2] };
            double[] AC = { p3[0] - p1[0], p3[1] - p1[1], p3[2] - p1[2] };

            // Вычисление векторного произведения AB и AC (нормаль к плоскости)
            double A = AB[1] * AC[2] - AB[2] * AC[1];
            double B = AB[2] * AC[0] - AB[0] * AC[2];
            double C = AB[0] * AC[1] - AB[1] * AC[0];

            // Вычисление D для уравнения плоскости: Ax + By + Cz + D = 0
            double D = -(A * p1[0] + B * p1[1] + C * p1[2]);

            return (A, B, C, D);
        }
        public static (double A, double B, double C, double D) GetPlaneEquation(double[] point1, double[] point2, double[] point3)
        {
            // Перегрузка для принятия точек плоскости напрямую
            return GetPlaneEquation(new List<double[]> { point1, point2, point3 });
        }

        /// <summary>
        /// The 1e-10 tolerance applies to the unnormalised value, so the "on plane" band gets
        /// thinner as the triangle gets larger.
        /// </summary>
        public static int PointSideOfPlane(double[] point, List<double[]> planePoints)
        {
            // Получаем уравнение плоскости
            var (A, B, C, D) = GetPlaneEquation(planePoints);

            // Подставляем точку в уравнение плоскости
            double result = A * point[0] + B * point[1] + C * point[2] + D;

            // В зависимости от результата возвращаем сторону
            if (Math.Abs(result) < 1e-10) return 0; // Точка на плоскости
            else if (result > 0) return 1; // Точка по одну сторону
            else return -1; // Точка по другую сторону
        }

        /// <summary>
        /// Uses only X and Y: the triangle is tested in plan, whatever the heights. Points on an
        /// edge or vertex count as inside. A degenerate triangle accepts every point on its line.
        /// </summary>
        public static bool IsPointInTriangle(double[] point, List<double[]> trianglePoints)
        {
            if (trianglePoints == null || trianglePoints.Count < 3)
            {
                throw new ArgumentException("Для определения треугольника необходимо три точки.");
            }

            double[] p1 = trianglePoints[0];
            double[] p2 = trianglePoints[1];
            double[] p3 = trianglePoints[2];

            double d1 = VectorCrossProductSign(p1, p2, point);
            double d2 = VectorCrossProductSign(p2, p3, point);
            double d3 = VectorCrossProductSign(p3, p1, point);

            bool hasNeg = (d1 < 0) || (d2 < 0) || (d3 < 0);
            bool hasPos = (d1 > 0) || (d2 > 0) || (d3 > 0);

            // Если есть хотя бы одно положительное и одно отрицательное значение, точка вне треугольника
            return !(hasNeg && hasPos);
        }

        private static double VectorCrossProductSign(double[] a, double[] b, double[] p)
        {
            // Вычисляем векторное произведение (со знаком)
            return (b[0] - a[0]) * (p[1] - a[1]) - (b[1] - a[1]) * (p[0] - a[0]);
        }
        /// <summary>
        /// The inside test is done in plan, on the foot of the 3D perpendicular.
        /// </summary>
        public static (double perpendicularDistance, double[] perpendicularPoint, double[] normal, bool isInsideContour) DistanceToPlaneWithContourCheck(double[] point, List<double[]> planePoints)
        {
            // Вычисляем расстояние до плоскости и перпендикулярную точку
            var (distance, perpendicularPoint, normal) = DistanceToPlane(point, planePoints);

            // Проверяем, лежит ли перпендикулярная точка внутри контура треугольника
            bool isInsideContour = IsPointInTriangle(perpendicularPoint, planePoints);

            return (distance, perpendicularPoint, normal, isInsideContour);
        }
        /// <summary>
        /// Returns 0 when the point is inside in plan. Otherwise it returns the 3D distance to the
        /// nearest edge, heights included, so the two branches measure in different spaces.
        /// </summary>
        public static double DistanceToPlaneContour(double[] point, List<double[]> planePoints)
        {
            if (planePoints == null || planePoints.Count < 3)
            {
                throw new ArgumentException("Для определения плоскости необходимо как минимум три точки.");
            }

            // Проверка, находится ли точка внутри контура треугольника
            if (IsPointInTriangle(point, planePoints))
            {
                return 0; // Если точка внутри контура, расстояние до контура равно 0
            }

            double minDistance = double.MaxValue;

            // Проходим по всем сторонам треугольника
            for (int i = 0; i < 3; i++)
            {
                int nextIndex = (i + 1) % 3;
                double[] edgePoint1 = planePoints[i];
                double[] edgePoint2 = planePoints[nextIndex];

                // Вычисляем расстояние от точки до текущей стороны треугольника
                double distanceToEdge = DistanceToEdge(point, edgePoint1, edgePoint2);

                // Обновляем минимальное расстояние, если текущее расстояние меньше
                if (Math.Abs(distanceToEdge) < Math.Abs(minDistance))
                {
                    minDistance = distanceToEdge;
                }
            }

            return Math.Abs(minDistance);
        }


        private static double DistanceToEdge(double[] point, double[] edgePoint1, double[] edgePoint2)
        {
            // Вычисляем направляющий вектор стороны
            double[] edgeVector = { edgePoint2[0] - edgePoint1[0], edgePoint2[1] - edgePoint1[1], edgePoint2[2] - edgePoint1[2] };

            // Вычисляем вектор от начальной точки стороны до заданной точки
            double[] pointVector = { point[0] - edgePoint1[0], point[1] - edgePoint1[1], point[2] - edgePoint1[2] };

            // Проверяем, не является ли длина стороны нулевой
            double Denominator = edgeVector[0] * edgeVector[0] + edgeVector[1] * edgeVector[1] + edgeVector[2] * edgeVector[2];
            if (Denominator == 0)
            {
                // Если длина стороны равна нулю, точка на стороне совпадает с начальной точкой
                return Math.Sqrt(pointVector[0] * pointVector[0] + pointVector[1] * pointVector[1] + pointVector[2] * pointVector[2]);
            }

            // Вычисляем проекционный вектор на сторону, ограничивая его значением от 0 до 1
            double t = (pointVector[0] * edgeVector[0] + pointVector[1] * edgeVector[1] + pointVector[2] * edgeVector[2]) / Denominator;
            t = Math.Max(0, Math.Min(1, t));

            // Вычисляем координаты ближайшей точки на стороне
            double[] closestPointOnEdge = {
                edgePoint1[0] + t * edgeVector[0],
                edgePoint1[1] + t * edgeVector[1],
                edgePoint1[2] + t * edgeVector[2]
            };

            // Вычисляем Евклидово расстояние до ближайшей точки на стороне
            double distance = Math.Sqrt(
                Math.Pow(point[0] - closestPointOnEdge[0], 2) +
                Math.Pow(point[1] - closestPointOnEdge[1], 2) +
                Math.Pow(point[2] - closestPointOnEdge[2], 2)
            );

            return distance;
        }
        /// <summary>
        /// The second value is a signed 3D distance from the plane foot to the triangle edges:
        /// negative inside, positive outside, with inside judged in plan. x and y are the foot's
        /// coordinates in the plane frame (p1 origin, x along p1→p2).
        /// </summary>
        public static (double distanceFromPerpendicularPointToPlane, double distanceFromQueryPointToContour, double[] perpendicularPoint, double[] closestPointOnContour, double[] normal, double x, double y) DistanceToPlaneAndContour(double[] point, List<double[]> planePoints)
        {
            // Вычисляем расстояние от точки до плоскости и перпендикулярную точку
            var (distanceToPlane, perpendicularPoint, normal) = DistanceToPlane(point, planePoints);

            // Расстояние от перпендикулярной точки до контура треугольника
            double signedDistanceToContour = CalculateSignedDistanceToContour(perpendicularPoint, planePoints);

            // Нахождение ближайшей точки на контуре
            double[] closestPointOnContour = FindClosestPointOnContour(perpendicularPoint, planePoints);

            // Вычисление координат перпендикулярной точки в плоскости
            var (x, y) = GetPlaneCoordinates(perpendicularPoint, planePoints);

            return (distanceToPlane, signedDistanceToContour, perpendicularPoint, closestPointOnContour, normal, x, y);
        }


        private static double CalculateSignedDistanceToContour(double[] point, List<double[]> planePoints)
        {
            if (planePoints == null || planePoints.Count < 3)
            {
                throw new ArgumentException("Для определения плоскости необходимо как минимум три точки.");
            }

            // Проверка, находится ли точка внутри треугольника
            if (IsPointInTriangle(point, planePoints))
            {
                double minDistance = double.MaxValue;

                // Проходим по всем границам треугольника
                for (int i = 0; i < 3; i++)
                {
                    int nextIndex = (i + 1) % 3;
                    double[] edgePoint1 = planePoints[i];
                    double[] edgePoint2 = planePoints[nextIndex];

                    // Вычисляем расстояние от точки до текущей стороны треугольника
                    double distanceToEdge = DistanceFromPointToEdge(point, edgePoint1, edgePoint2);

                    // Обновляем минимальное расстояние
                    if (distanceToEdge < minDistance)
                    {
                        minDistance = distanceToEdge;
                    }
                }

                return -minDistance; // Возвращаем расстояние со знаком отрицательным, так как точка внутри контура
            }
            else
            {
                double minDistance = double.MaxValue;

                // Проходим по всем границам треугольника
                for (int i = 0; i < 3; i++)
                {
                    int nextIndex = (i + 1) % 3;
                    double[] edgePoint1 = planePoints[i];
                    double[] edgePoint2 = planePoints[nextIndex];

                    // Вычисляем расстояние от точки до текущей стороны треугольника
                    double distanceToEdge = DistanceFromPointToEdge(point, edgePoint1, edgePoint2);

                    // Обновляем минимальное расстояние
                    if (distanceToEdge < minDistance)
                    {
                        minDistance = distanceToEdge;
                    }
                }

                return minDistance; // Возвращаем расстояние со знаком положительным, так как точка за пределами контура
            }
        }

        /// <summary>
        /// The in-plane frame has its origin at p1, x along the unit vector of p1→p2, and y along
        /// (AB×AC)×AB normalised, which points toward p3's side. Example: p1 (0,0,0), p2 (2,0,0),
        /// p3 (0,1,0): the point (1,1,0) gives x=1, y=1. Collinear points give a zero perpendicular
        /// and NaN.
        /// </summary>
        public static (double x, double y) GetPlaneCoordinates(double[] point, List<double[]> planePoints)
        {
            if (planePoints == null || planePoints.Count < 3)
            {
                throw new ArgumentException("Для определения плоскости необходимо как минимум три точки.");
            }
            double[] p1 = planePoints[0];
            double[] p2 = planePoints[1];
            double[] p3 = planePoints[2];

            // Вычисление векторов AB и AC
            double[] AB = { p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2] };
            double ABMagnitude = Math.Sqrt(AB[0] * AB[0] + AB[1] * AB[1] + AB[2] * AB[2]);
            double[] unitAB = { AB[0] / ABMagnitude, AB[1] / ABMagnitude, AB[2] / ABMagnitude };

            // Вычисление вектора AC
            double[] AC = { p3[0] - p1[0], p3[1] - p1[1], p3[2] - p1[2] };

            // Векторное произведение для получения нормали к плоскости
            double[] normal = {
        AB[1] * AC[2] - AB[2] * AC[1],
        AB[2] * AC[0] - AB[0] * AC[2],
        AB[0] * AC[1] - AB[1] * AC[0]
    };

            // Вычисление перпендикулярного вектора к AB и нормали
            double[] perpendicular = {
        normal[1] * unitAB[2] - normal[2] * unitAB[1],
        normal[2] * unitAB[0] - normal[0] * unitAB[2],
        normal[0] * unitAB[1] - normal[1] * unitAB[0]
    };
            double perpendicularMagnitude = Math.Sqrt(perpendicular[0] * perpendicular[0] + perpendicular[1] * perpendicular[1] + perpendicular[2] * perpendicular[2]);
            double[] unitPerpendicular = { perpendicular[0] / perpendicularMagnitude, perpendicular[1] / perpendicularMagnitude, perpendicular[2] / perpendicularMagnitude };

            // Вычисление координат перпендикулярной точки в плоскости
            double[] relativePoint = { point[0] - p1[0], point[1] - p1[1], point[2] - p1[2] };
            double x = relativePoint[0] * unitAB[0] + relativePoint[1] * unitAB[1] + relativePoint[2] * unitAB[2];
            double y = relativePoint[0] * unitPerpendicular[0] + relativePoint[1] * unitPerpendicular[1] + relativePoint[2] * unitPerpendicular[2];

            return (x, y);
        }



        private static double DistanceFromPointToEdge(double[] point, double[] edgePoint1, double[] edgePoint2)
        {
            // Вычисление расстояния от заданной точки до отрезка (границы треугольника)
            double[] edgeVector = { edgePoint2[0] - edgePoint1[0], edgePoint2[1] - edgePoint1[1], edgePoint2[2] - edgePoint1[2] };
            double[] pointVector = { point[0] - edgePoint1[0], point[1] - edgePoint1[1], point[2] - edgePoint1[2] };

            double edgeLength = edgeVector[0] * edgeVector[0] + edgeVector[1] * edgeVector[1] + edgeVector[2] * edgeVector[2];

            if (edgeLength == 0) // Если длина стороны равна нулю, возвращаем расстояние до начальной точки
            {
                return Math.Sqrt(pointVector[0] * pointVector[0] + pointVector[1] * pointVector[1] + pointVector[2] * pointVector[2]);
            }
            else{
                double t = ((pointVector[0] * edgeVector[0] + pointVector[1] * edgeVector[1] + pointVector[2] * edgeVector[2]) / edgeLength);
                t = Math.Max(0, Math.Min(1, t));

                // Вычисляем координаты ближайшей точки на стороне
                double[] closestPointOnEdge = { edgePoint1[0] + t * edgeVector[0], edgePoint1[1] + t * edgeVector[1], edgePoint1[2] + t * edgeVector[2] };
                                        
                double distance = Math.Sqrt(Math.Pow(point[0] - closestPointOnEdge[0], 2) + Math.Pow(point[1] - closestPointOnEdge[1], 2) + Math.Pow(point[2] - closestPointOnEdge[2], 2));

                return distance;
            }
          
        }

        /// <summary>
        /// On ties the earlier edge wins. Edge order is p1→p2, p2→p3, p3→p1.
        /// </summary>
        private static double[] FindClosestPointOnContour(double[] point, List<double[]> planePoints)
        {
            if (planePoints == null || planePoints.Count < 3)
            {
                throw new ArgumentException("Для определения плоскости необходимо как минимум три точки.");
            }

            double minDistance = double.MaxValue;
            double[] closestPointOnContour = null;

            // Проходим по всем сторонам треугольника
            for (int i = 0; i < 3; i++)
            {
                int nextIndex = (i + 1) % 3;
                double[] edgePoint1 = planePoints[i];
                double[] edgePoint2 = planePoints[nextIndex];

                // Вычисляем расстояние от точки до текущей стороны треугольника
                var (distanceToEdge, closestPoint) = FindClosestPointOnEdge(point, edgePoint1, edgePoint2);

                // Обновляем минимальное расстояние и ближайшую точку, если текущее расстояние меньше
                if (distanceToEdge < minDistance)
                {
                    minDistance = distanceToEdge;
                    closestPointOnContour = closestPoint;
                }
            }

            return closestPointOnContour;
        }

        private static (double distance, double[] closestPoint) FindClosestPointOnEdge(double[] point, double[] edgePoint1, double[] edgePoint2)
        {
            // Вычисляем направляющий вектор стороны
            double[] edgeVector = { edgePoint2[0] - edgePoint1[0], edgePoint2[1] - edgePoint1[1], edgePoint2[2] - edgePoint1[2] };

            // Вычисляем вектор от начальной точки стороны до заданной точки
            double[] pointVector = { point[0] - edgePoint1[0], point[1] - edgePoint1[1], point[2] - edgePoint1[2] };

            // Проверяем, не является ли длина стороны нулевой
            double Denominator = edgeVector[0] * edgeVector[0] + edgeVector[1] * edgeVector[1] + edgeVector[2] * edgeVector[2];
            if (Denominator == 0)
            {
                // Если длина стороны равна нулю, точка на стороне совпадает с начальной точкой
                double distance = Math.Sqrt(pointVector[0] * pointVector[0] + pointVector[1] * pointVector[1] + pointVector[2] * pointVector[2]);
                return (distance, (double[])edgePoint1.Clone());
            }

            // Вычисляем проекционный вектор на сторону, ограничивая его значением от 0 до 1
            double t = (pointVector[0] * edgeVector[0] + pointVector[1] * edgeVector[1] + pointVector[2] * edgeVector[2]) / Denominator;
            t = Math.Max(0, Math.Min(1, t));

            // Вычисляем координаты ближайшей точки на стороне
            double[] closestPoint = {
        edgePoint1[0] + t * edgeVector[0],
        edgePoint1[1] + t * edgeVector[1],
        edgePoint1[2] + t * edgeVector[2]
    };

            // Вычисляем Евклидово расстояние до ближайшей точки на стороне
            double distanceToPoint = Math.Sqrt(
                Math.Pow(point[0] - closestPoint[0], 2) +
                Math.Pow(point[1] - closestPoint[1], 2) +
                Math.Pow(point[2] - closestPoint[2], 2)
            );

            return (distanceToPoint, closestPoint);
        }
    }
}
