/*
 * Finds the point nearest to a given 2D location among X,Y candidates gathered from the drawing's
 * model-space entities. GetNearestPoint2DCached decides whether to rebuild the candidate list,
 * UpdatePointsCache fills it, and FindNearestInCache scans it linearly. The fields _cachedPoints
 * and _lastCacheUpdate keep the list and its build time between calls, so repeated searches reuse
 * one pass over model space. Errors are written to the console and become a null result.
 */
using System;
using System.Collections.Generic;

namespace TelteVio
{
    public partial class acad
    {
        /// <summary>
        /// Returns the closest cached X,Y pair, or null when there is no document, the point has
        /// fewer than two values, nothing is cached, or an error occurs.
        /// </summary>
        public double[] GetNearestPoint2DCached(double[] searchPoint, bool forceUpdateCache = false)
        {
            // Если документ или точка отсутствуют, возвращаем null
            if (doc == null || searchPoint == null || searchPoint.Length < 2)
                return null;

            try
            {
                // Если кэш пуст, устарел или принудительное обновление
                if (_cachedPoints == null || forceUpdateCache || (DateTime.Now - _lastCacheUpdate).TotalMinutes > 5)
                {
                    UpdatePointsCache();
                    // The time is stamped only after a rebuild finishes, so a rebuild that throws
                    // is retried on the next call.
                    _lastCacheUpdate = DateTime.Now;
                }

                // Находим ближайшую точку в кэше
                return FindNearestInCache(searchPoint);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка при поиске ближайшей точки: {ex.Message}");
                return null;
            }
        }

        private void UpdatePointsCache()
        {
            // A fresh list replaces the old one, so points from deleted entities do not survive a
            // rebuild.
            _cachedPoints = new List<double[]>();

            foreach (dynamic ent in doc.ModelSpace)
            {
                // This cast sits outside the per-entity try, so an exception here ends the rebuild
                // and reaches the caller's catch.
                var acadEnt = (Autodesk.AutoCAD.Interop.Common.AcadEntity)ent;

                // Each entity is read in its own try, so one unreadable entity is skipped without
                // losing the others.
                try
                {
                    if (acadEnt is Autodesk.AutoCAD.Interop.Common.AcadPoint point)
                    {
                        double[] coords = (double[])point.Coordinates;
                        _cachedPoints.Add(new double[] { coords[0], coords[1] });
                    }
                    else if (acadEnt is Autodesk.AutoCAD.Interop.Common.AcadLine line)
                    {
                        double[] startPoint = (double[])line.StartPoint;
                        double[] endPoint = (double[])line.EndPoint;
                        _cachedPoints.Add(new double[] { startPoint[0], startPoint[1] });
                        _cachedPoints.Add(new double[] { endPoint[0], endPoint[1] });
                    }
                    else if (acadEnt is Autodesk.AutoCAD.Interop.Common.AcadLWPolyline lwPolyline)
                    {
                        double[] vertices = (double[])lwPolyline.Coordinates;
                        // Lightweight polyline coordinates are flat X,Y pairs, so 6 values give 3
                        // vertices.
                        for (int i = 0; i < vertices.Length / 2; i++)
                        {
                            _cachedPoints.Add(new double[] { vertices[i * 2], vertices[i * 2 + 1] });
                        }
                    }
                    else if (acadEnt is Autodesk.AutoCAD.Interop.Common.Acad3DPolyline polyline3d)
                    {
                        double[] vertices = (double[])polyline3d.Coordinates;
                        // 3D polyline coordinates come as X,Y,Z triples, and only X and Y are
                        // kept, so 9 values give 3 candidates.
                        for (int i = 0; i < vertices.Length / 3; i++)
                        {
                            _cachedPoints.Add(new double[] { vertices[i * 3], vertices[i * 3 + 1] });
                        }
                    }
                    else if (acadEnt is Autodesk.AutoCAD.Interop.Common.AcadMLine mline)
                    {
                        double[] vertices = (double[])mline.Coordinates;
                        for (int i = 0; i < vertices.Length / 3; i++)
                        {
                            _cachedPoints.Add(new double[] { vertices[i * 3], vertices[i * 3 + 1] });
                        }
                    }
                    else if (acadEnt is Autodesk.AutoCAD.Interop.Common.AcadCircle circle)
                    {
                        double[] center = (double[])circle.Center;
                        double radius = circle.Radius;
                        // A circle adds its center and four points on its axes: center (10,5) with
                        // radius 2 adds (10,5), (12,5), (8,5), (10,7) and (10,3).
                        _cachedPoints.Add(new double[] { center[0], center[1] });
                        _cachedPoints.Add(new double[] { center[0] + radius, center[1] });
                        _cachedPoints.Add(new double[] { center[0] - radius, center[1] });
                        _cachedPoints.Add(new double[] { center[0], center[1] + radius });
                        _cachedPoints.Add(new double[] { center[0], center[1] - radius });
                    }
                    else if (acadEnt is Autodesk.AutoCAD.Interop.Common.AcadArc arc)
                    {
                        double[] center = (double[])arc.Center;
                        double radius = arc.Radius;
                        _cachedPoints.Add(new double[] { center[0], center[1] });
                        _cachedPoints.Add(new double[] { ((double[])arc.StartPoint)[0], ((double[])arc.StartPoint)[1] });
                        _cachedPoints.Add(new double[] { ((double[])arc.EndPoint)[0], ((double[])arc.EndPoint)[1] });
                    }
                    else if (acadEnt is Autodesk.AutoCAD.Interop.Common.AcadBlockReference blockRef)
                    {
                        double[] insertionPoint = (double[])blockRef.InsertionPoint;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Ошибка при кэшировании точек объекта: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Relies on searchPoint holding at least two values, which GetNearestPoint2DCached checks.
        /// </summary>
        private double[] FindNearestInCache(double[] searchPoint)
        {
            if (_cachedPoints == null || _cachedPoints.Count == 0)
                return null;

            double[] nearestPoint = null;
            double minDistance = double.MaxValue;

            foreach (var point in _cachedPoints)
            {
                double dx = searchPoint[0] - point[0];
                double dy = searchPoint[1] - point[1];
                // Squared distance ranks points the same as true distance without a square root:
                // from (0,0), (3,4) scores 25 and (1,1) scores 2, so (1,1) wins.
                double distance = dx * dx + dy * dy;

                // The strict comparison keeps the first of equally near points.
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestPoint = point;
                }
            }

            // The returned array is the one stored in the cache, so changing it changes later
            // results.
            return nearestPoint;
        }
    }
}
