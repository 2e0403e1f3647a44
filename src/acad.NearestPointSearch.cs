/*
 * Finds the drawing point closest to a 2D search position and also points the active viewport
 * along a direction given by camera angles. GetNearestPoint2D walks every ModelSpace entity, gets
 * candidate XY points from its geometry through GetEntityPoints2D, measures each with
 * CalculateDistance2D, and keeps the closest one inside a tolerance. Both public methods rely on
 * the class's doc field holding an open document. SetViewByAngles shares no state with the search.
 */
using Autodesk.AutoCAD.Interop.Common;
using System;

namespace TelteVio
{
    public partial class acad
    {
        // Метод для установки вида по углам камеры
        public void SetViewByAngles(double[] cameraPos, double azimuth, double elevationDeg)
        {
            // Only elevation is converted from degrees; azimuth goes straight into Cos and Sin, so
            // it must already be in radians.
            double elevationRad = elevationDeg * (Math.PI / 180);

            // Spherical to Cartesian: azimuth 0 and elevation 90 give roughly (0, 0, 1), a vector
            // along +Z; elevation 0 keeps the vector in the XY plane.
            double viewX = Math.Cos(azimuth) * Math.Cos(elevationRad);
            double viewY = Math.Sin(azimuth) * Math.Cos(elevationRad);
            double viewZ = Math.Sin(elevationRad);

            // Нормализация
            double length = Math.Sqrt(viewX * viewX + viewY * viewY + viewZ * viewZ);
            viewX /= length;
            viewY /= length;
            viewZ /= length;

            // The target sits 5 units from cameraPos along the unit direction, so (0, 0, 1) from
            // (1, 2, 3) gives the target (1, 2, 8).
            double distance = 5.0;
            double[] targetPoint = {
                cameraPos[0] + viewX * distance,
                cameraPos[1] + viewY * distance,
                cameraPos[2] + viewZ * distance
            };

            double[] centerPoint = { cameraPos[0], cameraPos[1] };

            var viewport = doc.ActiveViewport;
            viewport.Direction = new double[] { viewX, viewY, viewZ };
            viewport.Target = targetPoint;
            viewport.Center = centerPoint;

            // The changed viewport object is assigned back to ActiveViewport before ZoomAll runs.
            doc.ActiveViewport = viewport;
            doc.Application.ZoomAll();
        }

        // Метод для поиска ближайшей точки в 2D
        public double[] GetNearestPoint2D(double[] searchPoint, double tolerance = 0)
        {
            // A missing document or a search point without at least X and Y returns null, the same
            // result as finding nothing.
            if (doc == null || searchPoint == null || searchPoint.Length < 2)
                return null;

            try
            {
                // Если tolerance не задан, вычисляем его автоматически
                if (tolerance <= 0)
                {
                    // Получаем высоту viewport
                    var viewport = (AcadViewport)doc.ActiveViewport;
                    // With no positive tolerance, the radius comes from the current view: a
                    // viewport height of 200 gives a tolerance of 60 drawing units.
                    double viewportHeight = viewport.Height;

                    // Толеранс = 30% от высоты viewport
                    tolerance = viewportHeight * 0.3;
                }

                double[] nearestPoint = null;
                double minDistance = double.MaxValue;

                // Поиск в ModelSpace
                foreach (var entity in (System.Collections.IEnumerable)doc.ModelSpace)
                {
                    // Every ModelSpace item is cast to AcadEntity before its points are gathered.
                    AcadEntity acadEntity = (AcadEntity)entity;

                    // Получаем точки объекта с учетом его типа
                    var entityPoints = GetEntityPoints2D(acadEntity);

                    foreach (var point in entityPoints)
                    {
                        double distance = CalculateDistance2D(searchPoint, point);
                        // The strict less-than keeps the first point found when two are equally
                        // close. Points farther than the tolerance are ignored even when nothing
                        // else is found.
                        if (distance < minDistance && distance <= tolerance)
                        {
                            minDistance = distance;
                            nearestPoint = point;
                        }
                    }
                }

                // Null means no candidate fell within the tolerance. Otherwise the result is the
                // coordinate array built by GetEntityPoints2D.
                return nearestPoint;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка при поиске ближайшей точки: " + ex.Message);
                // Any COM or cast failure during the scan also returns null, so callers cannot
                // tell an error from an empty result.
                return null;
            }
        }

        // Метод для получения всех точек объекта (для 2D координат)
        private System.Collections.Generic.List<double[]> GetEntityPoints2D(AcadEntity entity)
        {
            var points = new System.Collections.Generic.List<double[]>();

            try
            {
                // Entity types without a case below contribute an empty list and can never be
                // chosen.
                switch (entity)
                {
                    case AcadPoint point:
                        double[] coords = (double[])point.Coordinates;
                        points.Add(new double[] { coords[0], coords[1] });
                        break;

                    case AcadLine line:
                        double[] start = (double[])line.StartPoint;
                        double[] end = (double[])line.EndPoint;
                        points.Add(new double[] { start[0], start[1] });
                        points.Add(new double[] { end[0], end[1] });
                        break;

                    case AcadLWPolyline poly:
                        double[] polyCoords = (double[])poly.Coordinates;
                        // Coordinates alternate X and Y, so six values give three vertices; an odd
                        // trailing value is dropped by integer division.
                        for (int i = 0; i < polyCoords.Length / 2; i++)
                        {
                            points.Add(new double[] { polyCoords[i * 2], polyCoords[i * 2 + 1] });
                        }
                        break;

                    case Acad3DPolyline poly3d:
                        double[] poly3dCoords = (double[])poly3d.Coordinates;
                        // Vertices come in X, Y, Z triples, so nine values give three points, and
                        // Z is discarded.
                        for (int i = 0; i < poly3dCoords.Length / 3; i++)
                        {
                            points.Add(new double[] { poly3dCoords[i * 3], poly3dCoords[i * 3 + 1] });
                        }
                        break;

                    case AcadMLine mline:
                        double[] mlineCoords = (double[])mline.Coordinates;
                        for (int i = 0; i < mlineCoords.Length / 3; i++)
                        {
                            points.Add(new double[] { mlineCoords[i * 3], mlineCoords[i * 3 + 1] });
                        }
                        break;

                    case AcadCircle circle:
                        double[] center = (double[])circle.Center;
                        double radius = circle.Radius;
                        // Добавляем центр и несколько точек на окружности
                        points.Add(new double[] { center[0], center[1] });
                        // Only the center and the four axis-aligned quadrant points are
                        // candidates: center (10, 5) with radius 2 adds (12, 5), (8, 5), (10, 7)
                        // and (10, 3).
                        points.Add(new double[] { center[0] + radius, center[1] });
                        points.Add(new double[] { center[0] - radius, center[1] });
                        points.Add(new double[] { center[0], center[1] + radius });
                        points.Add(new double[] { center[0], center[1] - radius });
                        break;

                    case AcadArc arc:
                        double[] arcCenter = (double[])arc.Center;
                        double arcRadius = arc.Radius;
                        // Arcs offer the center and the two endpoints, not their quadrant points.
                        points.Add(new double[] { arcCenter[0], arcCenter[1] });
                        // Начальная и конечная точки дуги
                        points.Add(new double[] { ((double[])arc.StartPoint)[0], ((double[])arc.StartPoint)[1] });
                        points.Add(new double[] { ((double[])arc.EndPoint)[0], ((double[])arc.EndPoint)[1] });
                        break;

                    case AcadBlockReference block:
                        double[] blockInsert = (double[])block.InsertionPoint;
                        // The insertion point is read but not added, so block references yield no
                        // candidates.
                        break;
                }
            }
            catch (Exception ex)
            {
                // Points added before the failure are still returned, so a partly read entity can
                // still take part in the search.
                Console.WriteLine("Ошибка при получении точек объекта: " + ex.Message);
            }

            return points;
        }

        // Вспомогательный метод для расчета расстояния в 2D
        private double CalculateDistance2D(double[] p1, double[] p2)
        {
            // Only indices 0 and 1 are read, so 3D arrays are compared by their XY projection.
            double dx = p1[0] - p2[0];
            double dy = p1[1] - p2[1];
            return Math.Sqrt(dx * dx + dy * dy);
        }

    }
}
