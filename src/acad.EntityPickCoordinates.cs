/*
 * Prompts the AutoCAD user to pick one entity in the active document and returns a type label
 * together with that entity's vertices as XYZ triples. The single method branches on the COM
 * interface the picked object implements. For a line it reads the start and end points; for the
 * polyline kinds and the multiline it slices the flat Coordinates array into points. Unsupported
 * picks and errors are only written to the console, and a tuple is still returned.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio
{
    public partial class acad
    {
        /// <summary>
        /// When doc is null, the pick fails or the type is unsupported, the label stays "Unknown"
        /// and the list is empty; if an error occurs after a branch sets the label, the label is
        /// kept with whatever points were added before the error.
        /// </summary>
        public (string fetureType, List<double[]> coords) SelectAndGetCoordinates1()
        {
            // GetEntity fills obj with the pick point, and nothing below reads it.
            object line = null, obj = null;
            List<double[]> result = new List<double[]>();
            string fetureType = "Unknown";
            // Проверяем, не является ли doc пустым
            if (doc != null)
            {
                try
                {
                    // Приглашаем пользователя выбрать объект
                    doc.Utility.Prompt("Выберите линию, полилинию, 3D полилинию или мультилинию: ");
                    // Blocks until the user picks, then the selected entity arrives in line and is
                    // tested against each supported interface in turn.
                    doc.Utility.GetEntity(out line, out obj);
                    if (line is AcadLine)
                    {
                        AcadLine selectedLine = (AcadLine)line;
                        fetureType = "Line";
                        // StartPoint and EndPoint each expose three values, which are copied into
                        // a new array so the result always holds XYZ triples.
                        result.Add(new double[] { selectedLine.StartPoint[0], selectedLine.StartPoint[1], selectedLine.StartPoint[2] });
                        result.Add(new double[] { selectedLine.EndPoint[0], selectedLine.EndPoint[1], selectedLine.EndPoint[2] });
                    }
                    else if (line is AcadLWPolyline)
                    {
                        AcadLWPolyline selectedPolyline = (AcadLWPolyline)line;
                        fetureType = "LWPolyline";
                        // Получаем координаты вершин полилинии
                        dynamic coordinates = selectedPolyline.Coordinates;
                        // Обрабатываем координаты с учетом XY
                        for (int i = 0; i < coordinates.Length; i += 2)
                        {
                            // Coordinates here is a flat X,Y sequence, so the loop steps by 2; for
                            // example, [0,0,5,2] yields (0,0,0) and (5,2,0), with Z padded to 0 to
                            // keep every entry three long.
                            double X = coordinates[i];
                            double Y = coordinates[i + 1];
                            result.Add(new double[] { X, Y, 0 });
                            Console.WriteLine($"X: {X}, Y: {Y}");
                        }
                    }
                    else if (line is AcadPolyline)
                    {
                        AcadPolyline selectedPolyline = (AcadPolyline)line;
                        fetureType = "Polyline";
                        // Получаем координаты вершин полилинии
                        dynamic coordinates = selectedPolyline.Coordinates;
                        // Обрабатываем координаты с учетом XYZ
                        for (int i = 0; i < coordinates.Length; i += 3)
                        {
                            // This branch reads the flat array in steps of 3; for example,
                            // [1,2,3,4,5,6] yields (1,2,3) and (4,5,6).
                            double X = coordinates[i];
                            double Y = coordinates[i + 1];
                            double Z = coordinates[i + 2];
                            result.Add(new double[] { X, Y, Z });
                            Console.WriteLine($"X: {X}, Y: {Y}, Z: {Z}");
                        }
                    }
                    else if (line is Acad3DPolyline)
                    {
                        Acad3DPolyline selected3DPolyline = (Acad3DPolyline)line;
                        fetureType = "3DPolyline";
                        // Получаем координаты вершин 3D полилинии
                        dynamic coordinates = selected3DPolyline.Coordinates;
                        // Обрабатываем координаты с учетом XYZ
                        for (int i = 0; i < coordinates.Length; i += 3)
                        {
                            double X = coordinates[i];
                            double Y = coordinates[i + 1];
                            double Z = coordinates[i + 2];
                            result.Add(new double[] { X, Y, Z });
                            Console.WriteLine($"X: {X}, Y: {Y}, Z: {Z}");
                        }
                    }
                    else if (line is AcadMLine)
                    {
                        AcadMLine selectedMLine = (AcadMLine)line;
                        fetureType = "Multiline";
                        // Получаем координаты вершин мультилинии
                        dynamic coordinates = selectedMLine.Coordinates;
                        // Обрабатываем координаты с учетом XYZ
                        for (int i = 0; i < coordinates.Length; i += 3)
                        {
                            // Uses the same three-value stride as the polyline branches above.
                            double X = coordinates[i];
                            double Y = coordinates[i + 1];
                            double Z = coordinates[i + 2];
                            result.Add(new double[] { X, Y, Z });
                            Console.WriteLine($"X: {X}, Y: {Y}, Z: {Z}");
                        }
                    }
                    else
                    {
                        // Nothing is added here, so the caller receives "Unknown" and an empty
                        // list.
                        Console.WriteLine("Выбранный объект не является линией, полилинией, 3D полилинией или мультилинией.");
                    }
                }
                catch (System.Exception ex)
                {
                    // The exception is swallowed, so the caller cannot tell a failed pick from an
                    // empty entity except by the label and the list count.
                    Console.WriteLine("Ошибка при выборе объекта: " + ex.Message);
                }
            }
            // The tuple is returned on every path, including when doc is null.
            return (fetureType, result);
        }
    }
}
