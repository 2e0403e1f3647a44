/*
 * Collects 3D points from drawing entities around the current view center of `doc`. It reads the
 * center and size from system variables and selects entities crossing a square window around that
 * center, using a temporary selection set. Each entity type yields its own representative points:
 * vertices, endpoints, circle center and quadrants, or the insertion point. Only `AcadPoint`
 * entities are tested against the radius; the other handled types add all of their points. Errors
 * on a single entity are logged and skipped, and the selection set is deleted whatever happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio
{
    public partial class acad
    {
        /// <summary>
        /// Returns an empty list when `doc` is null or the center is unusable; if selection fails
        /// partway, the points gathered so far are still returned.
        /// </summary>
        public List<double[]> GetPointsInRadius1()
        {
            List<double[]> result = new List<double[]>();

            if (doc == null)
            {
                Console.WriteLine("[acad] Документ не доступен");
                return result;
            }

            // These casts run outside the try block, so a variable of another type makes the
            // exception leave the method.
            double[] center = (double[])doc.GetVariable("VIEWCTR");
            double radius = (double)doc.GetVariable("VIEWSIZE");

            if (center == null || center.Length < 2)
            {
                Console.WriteLine("[acad] Ошибка: неверные параметры запроса");
                return result;
            }

            AcadSelectionSet selectionSet = null;
            try
            {
                // The corners are offset by the radius in X and Y, with Z at 0. For example,
                // center (10,20) and radius 5 give the corners (5,15,0) and (15,25,0).
                double[] p1 = { center[0] - radius, center[1] - radius, 0 };
                double[] p2 = { center[0] + radius, center[1] + radius, 0 };

                // A set with this name must not already exist in the document; deleting it in
                // `finally` lets the next call add it again.
                selectionSet = doc.SelectionSets.Add("TempSelection");
                selectionSet.Select(AcSelect.acSelectionSetCrossing, p1, p2);

                int totalObjects = 0;
                int pointsInRadius = 0;

                foreach (AcadEntity entity in selectionSet)
                {
                    totalObjects++;
                    // Catching per entity keeps one unreadable entity from ending the whole loop.
                    try
                    {
                        switch (entity)
                        {
                            case null: break;
                            case AcadPoint point:
                                // Points are the only entities filtered by distance; they are kept
                                // only when `IsPointInRadius` accepts them.
                                var coords = (double[])point.Coordinates;
                                if (IsPointInRadius(coords, center, radius))
                                {
                                    result.Add(coords);
                                    pointsInRadius++;
                                }
                                break;

                            case AcadLine line:
                                var start = (double[])line.StartPoint;
                                var end = (double[])line.EndPoint;
                                result.Add(new[] { start[0], start[1], start[2] });
                                result.Add(new[] { end[0], end[1], end[2] });
                                break;

                            case AcadLWPolyline lwPoly:
                                var lwCoords = (double[])lwPoly.Coordinates;
                                // The coordinates are flat (x,y) pairs, so a length of 6 gives 3
                                // vertices. Z is set to 0, and each vertex adds to
                                // `pointsInRadius`.
                                for (int i = 0; i < lwCoords.Length / 2; i++)
                                {
                                    result.Add(new[] { lwCoords[i * 2], lwCoords[i * 2 + 1], 0 });
                                    pointsInRadius++;
                                }
                                break;

                            case Acad3DPolyline poly3D:
                                var poly3DCoords = (double[])poly3D.Coordinates;
                                // The coordinates are flat (x,y,z) triples; integer division drops
                                // any incomplete trailing triple.
                                for (int i = 0; i < poly3DCoords.Length / 3; i++)
                                    result.Add(new[] {
                                        poly3DCoords[i * 3],
                                        poly3DCoords[i * 3 + 1],
                                        poly3DCoords[i * 3 + 2]
                                    });
                                break;

                            case AcadMLine mline:
                                var mlineCoords = (double[])mline.Coordinates;
                                for (int i = 0; i < mlineCoords.Length / 3; i++)
                                    result.Add(new[] { mlineCoords[i * 3], mlineCoords[i * 3 + 1], mlineCoords[i * 3 + 2] });
                                break;

                            case AcadCircle circle:
                                var circleCenter = (double[])circle.Center;
                                var circleRadius = circle.Radius;
                                result.Add(new[] { circleCenter[0], circleCenter[1], circleCenter[2] });
                                // Along with the center, four quadrant points are added, offset by
                                // the circle radius along +X, -X, +Y and -Y.
                                result.Add(new[] { circleCenter[0] + circleRadius, circleCenter[1], circleCenter[2] });
                                result.Add(new[] { circleCenter[0] - circleRadius, circleCenter[1], circleCenter[2] });
                                result.Add(new[] { circleCenter[0], circleCenter[1] + circleRadius, circleCenter[2] });
                                result.Add(new[] { circleCenter[0], circleCenter[1] - circleRadius, circleCenter[2] });
                                break;

                            case AcadArc arc:
                                var arcCenter = (double[])arc.Center;
                                var arcRadius = arc.Radius;
                                result.Add(new[] { arcCenter[0], arcCenter[1], arcCenter[2] });
                                // The arc endpoints keep their own X and Y but take Z from the arc
                                // center.
                                result.Add(new[] { ((double[])arc.StartPoint)[0], ((double[])arc.StartPoint)[1], arcCenter[2] });
                                result.Add(new[] { ((double[])arc.EndPoint)[0], ((double[])arc.EndPoint)[1], arcCenter[2] });
                                break;

                            case AcadBlockReference block:
                                // Only the insertion point is added; the entities inside the block
                                // are not read.
                                var blockPos = (double[])block.InsertionPoint;
                                result.Add(new[] { blockPos[0], blockPos[1], blockPos[2] });
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Ошибка обработки объекта: {ex.Message}");
                    }
                }

                // The count covers only accepted points and lightweight polyline vertices, not
                // every entry added to `result`.
                Console.WriteLine($"[acad] Найдено {pointsInRadius} точек в радиусе {radius}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[acad] Ошибка при выборке объектов: {ex.Message}");
            }
            finally
            {
                // `selectionSet` is null only if `Add` failed, so in every other case the
                // temporary set is removed on both success and error.
                if (selectionSet != null)
                    selectionSet.Delete();
            }

            return result;
        }

        /// <summary>
        /// Compares the squared planar distance with the squared radius, ignoring Z, and counts the
        /// boundary as inside. For example, point (3,4) and center (0,0) give 25, which is inside
        /// radius 5. Both arrays need at least two elements.
        /// </summary>
        private bool IsPointInRadius1(double[] point, double[] center, double radius)
        {
            if (point == null || center == null) return false;

            double dx = point[0] - center[0];
            double dy = point[1] - center[1];
            return dx * dx + dy * dy <= radius * radius;
        }
    }
}
