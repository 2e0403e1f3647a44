/*
 * Collects the vertex lists of linear drawing objects near the current view of an AutoCAD document
 * through the COM interop API, and switches the PICKAUTO system variable. The collector reads the
 * view centre and size from system variables and builds a square window around the centre. It
 * crossing-selects everything in that window into a temporary selection set and turns each line or
 * polyline-like entity into a list of 3D points. The shared doc field must be set before either
 * method does anything; when it is null, both methods return early.
 */
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using DotSpatial.Projections;
using MathNet.Numerics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Management;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Speech.Synthesis;
using System.Text.Json;
using System.Windows.Forms;
using WindowsInput;
using WindowsInput.Native;

namespace TelteVio
{
    public partial class acad
    {
        /// <summary>
        /// Returns one point list per entity, each point a double[] of x, y, z. Failures are
        /// written to the console rather than thrown, so the caller gets an empty or partial list
        /// instead of an exception.
        /// </summary>
        public List<List<double[]>> GetLinearObjectsInRadius1()
        {
            var lines = new List<List<double[]>>();

            if (doc == null)
            {
                Console.WriteLine("[acad] Документ не доступен");
                return lines;
            }

            // Получаем центр viewport и размер viewport
            var viewCenter = (double[])doc.GetVariable("VIEWCTR");
            // VIEWSIZE is used below as the half-width of the search square. So the window spans
            // twice this value in each direction.
            var viewSize = (double)doc.GetVariable("VIEWSIZE");

            // VIEWCTR must yield at least an x and a y. Otherwise the corner arithmetic below
            // would index past the array.
            if (doc == null || viewCenter == null || viewCenter.Length < 2)
            {
                Console.WriteLine("[acad] Ошибка: неверные параметры запроса");
                return lines;
            }

            try
            {
                // предварительный расчет обьектов которые  гарантировано можно пропустить
                var boundingBox = new double[]
                {
                    viewCenter[0] - viewSize,
                    viewCenter[1] - viewSize,
                    0,
                };
                // Opposite corner of the window. For centre (100, 50) and size 20, the corners are
                // (80, 30, 0) and (120, 70, 0).
                var boundingBox1 = new double[]
                {
                    viewCenter[0] + viewSize,
                    viewCenter[1] + viewSize,
                    0,
                };

                // The set is named "TempSelection" and deleted after the loop, also when an
                // exception leaves the selection or the loop early.
                AcadSelectionSet ss = doc.SelectionSets.Add("TempSelection");
                try
                {
                    // A crossing selection takes entities that touch the window as well as those
                    // inside it. An entity is therefore included when any part of it lies in the
                    // square, even if its vertices lie outside.
                    ss.Select(
                        AcSelect.acSelectionSetCrossing,
                        (double[])boundingBox,
                        (double[])boundingBox1
                    );
                    foreach (Autodesk.AutoCAD.Interop.Common.AcadEntity entity in ss)
                    {
                        // Each entity has its own try. One failing conversion is logged and
                        // skipped, and the loop goes on to the next entity.
                        try
                        {
                            var points = new List<double[]>();
                            // The flag stays false for any entity type not handled below, so such
                            // entities are silently left out of the result.
                            bool processed = false;
                            // Преобразуем объект в массив точек в зависимости от типа
                            if (entity is AcadLine line)
                            {
                                points.Add((double[])line.StartPoint);
                                points.Add((double[])line.EndPoint);
                                processed = true;
                            }
                            else if (entity is AcadLWPolyline lwPoly)
                            {
                                // Для 2D полилиний
                                var polyPoints = (double[])lwPoly.Coordinates;
                                // LWPolyline coordinates are flat x, y pairs, and z is set to 0.
                                // For example, [1, 2, 3, 4] becomes (1, 2, 0) and (3, 4, 0).
                                // Integer division drops any unpaired trailing value.
                                for (int i = 0; i < polyPoints.Length / 2; i++)
                                {
                                    points.Add(new double[] { polyPoints[i * 2], polyPoints[i * 2 + 1], 0 });
                                }
                                processed = true;
                            }
                            else if (entity is Acad3DPolyline poly3d)
                            {
                                // Для 3D полилиний
                                var polyPoints = (double[])poly3d.Coordinates;
                                // These coordinates are flat x, y, z triples. For example, six
                                // values give two points.
                                for (int i = 0; i < polyPoints.Length / 3; i++)
                                {
                                    points.Add(new double[] { polyPoints[i * 3], polyPoints[i * 3 + 1], polyPoints[i * 3 + 2] });
                                }
                                processed = true;
                            }
                            else if (entity is AcadMLine mline)
                            {
                                // Для мультилинии
                                var polyPoints = (double[])mline.Coordinates;
                                for (int i = 0; i < polyPoints.Length / 3; i++)
                                {
                                    points.Add(new double[] { polyPoints[i * 3], polyPoints[i * 3 + 1], polyPoints[i * 3 + 2] });
                                }
                                processed = true;
                            }
                            else if (entity is AcadPolyline poly)
                            {
                                // A failure here leaves processed false, so a partly filled list
                                // is not added.
                                try
                                {
                                    // Для полилинии (POLYLINE)
                                    var polyPoints = (double[])poly.Coordinates;
                                    for (int i = 0; i < polyPoints.Length / 3; i++)
                                    {
                                        points.Add(new double[] {
                                            polyPoints[i * 3],
                                            polyPoints[i * 3 + 1],
                                            polyPoints[i * 3 + 2]
                                        });
                                    }
                                    processed = true;
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("Ошибка обработки полилинии: " + ex.Message);
                                }
                            }

                            // Добавляем объект, если точки получены
                            if (processed && points.Count > 0)
                            {
                                lines.Add(points);
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Ошибка обработки объекта: " + ex.Message);
                        }
                    }
                }
                finally
                {
                    ss.Delete();
                }

                // Reports the count and the half-width used. Runs only if the selection and the
                // set deletion completed without throwing.
                Console.WriteLine($"[acad] Найдено {lines.Count} линейных объектов в радиусе {viewSize}");
            }
            catch (Exception ex)
            {
                Console.WriteLine("[acad] Ошибка при выборке объектов: " + ex.Message);
            }

            return lines;
        }

        /// <summary>
        /// Any nonzero value sets PICKAUTO to 1, and zero sets it to 0. Exceptions from sending the
        /// command are swallowed, so the caller gets no indication of failure.
        /// </summary>
        public void PICKAUTO(int value)
        {
            if (doc != null)
            {
                try
                {
                    if (value == 0)
                    {
                        // The trailing space in the command string acts as Enter, which finishes
                        // the value prompt.
                        doc.SendCommand("PICKAUTO 0 " );
                    }
                    else
                    {
                        doc.SendCommand("PICKAUTO 1 ");
                    }
                }
                catch (Exception)
                {
                }
            }

        }


    }



}
