/*
 * Wraps a running AutoCAD application and its open document for closing, undo and redo, zooming,
 * and measuring the drawing's extent through COM. Each routine checks the shared doc or acadApp
 * field first and returns quietly when it is null. Every failure is caught and written to the
 * console rather than rethrown, so callers get no error signal. Results are available only through
 * return paths like GetModelSpaceSize's out parameters.
 */
using System;

namespace TelteVio
{
    public partial class acad
    {
        public void CloseDrawing()
        {
            // Properly handle the drawing closure
            if (doc != null)
            {
                try
                {
                    // Passing true asks AutoCAD to save changes while closing.
                    doc.Close(true);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error closing drawing: {ex.Message}");
                }
            }
        }

        public void CloseAutoCAD()
        {
            // Properly handle the AutoCAD application closure
            if (acadApp != null)
            {
                try
                {
                    // Quitting the application ends the whole session, so call CloseDrawing first
                    // if the drawing should be closed on its own.
                    acadApp.Quit();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error closing AutoCAD: {ex.Message}");
                }
            }
        }

        public void Undo()
        {
            // Perform the undo operation
            if (doc != null)
            {
                try
                {
                    // The trailing space ends the command input like pressing Enter; without it
                    // AutoCAD would keep waiting for more input.
                    doc.SendCommand("_UNDO 1 ");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error performing undo: {ex.Message}");
                }
            }
        }

        public void Redo()
        {
            // Perform the redo operation
            if (doc != null)
            {
                try
                {
                    // Uses the multiple-redo command with a count of one, again ended by the
                    // trailing space.
                    doc.SendCommand("_mredo 1 ");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error performing redo: {ex.Message}");
                }
            }
        }

        public void ZoomScale(double scale)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error zooming scale: {ex.Message}");
            }
        }

        public void Pan(double x, double y)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error panning: {ex.Message}");
            }
        }

        public void ZoomCenter(double x, double y, double scale)
        {
            if (acadApp != null)
            {
                // AutoCAD points are three-element arrays, so the 2D centre gets a zero Z.
                double[] centerPoint = { x, y, 0.0 };
                try
                {
                    acadApp.ZoomCenter(centerPoint, scale);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error zooming center: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Measures the bounding box of point entities only; lines, circles and other entities are
        /// ignored.
        /// </summary>
        public void GetModelSpaceSize(out double width, out double height)
        {
            // Zeros are set first so the out values are defined even when doc is null or an
            // exception is caught.
            width = 0;
            height = 0;

            if (doc != null)
            {
                try
                {
                    // Retrieve the Model Space
                    Autodesk.AutoCAD.Interop.Common.AcadModelSpace modelSpace = doc.ModelSpace;

                    // Create a selection set of all entities
                    Autodesk.AutoCAD.Interop.AcadSelectionSet selectionSet = doc.SelectionSets.Add("TempSelectionSet");
                    // The finally deletes the named selection set even if selecting or iterating
                    // throws.
                    try
                    {
                        selectionSet.Select(Autodesk.AutoCAD.Interop.Common.AcSelect.acSelectionSetAll, modelSpace);

                        // Mins start at MaxValue and maxes at MinValue, so the first point found
                        // replaces all four.
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;

                        foreach (Autodesk.AutoCAD.Interop.Common.AcadEntity entity in selectionSet)
                        {
                            if (entity is Autodesk.AutoCAD.Interop.Common.AcadPoint point)
                            {
                                double[] coords = point.Coordinates;
                                if (coords[0] < minX) minX = coords[0];
                                if (coords[1] < minY) minY = coords[1];
                                if (coords[0] > maxX) maxX = coords[0];
                                if (coords[1] > maxY) maxY = coords[1];
                            }
                        }

                        // With no points, maxX stays below minX and the size stays 0 by 0.
                        // Example: points (1,2) and (4,7) give width 3 and height 5.
                        if (maxX >= minX)
                        {
                            width = maxX - minX;
                            height = maxY - minY;
                        }
                    }
                    finally
                    {
                        // Clear the selection set
                        selectionSet.Delete();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error getting model space size: {ex.Message}");
                }
            }
        }
    }
}
