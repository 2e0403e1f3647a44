using System;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio
{
    public partial class acad
    {
        /// <summary>
        /// Creates an MLine in AutoCAD on the specified layer.
        /// </summary>
        /// <param name="coordinates">Array of x,y coordinates.</param>
        /// <param name="layerName">Name of the layer to create the MLine on.</param>
        public void CreateMLine(double[] coordinates, string layerName)
        {
            // With no document this does nothing and reports nothing; errors are only written to
            // the console.
            if (doc != null)
            {
                try
                {
                    // Create or get layer
                    AcadLayer layer = GetOrCreateLayer(layerName);
                    // AddMLine has no layer argument, so the new mline takes the active layer,
                    // which must be set before the add.
                    doc.ActiveLayer = layer;

                    // Add MLine
                    double[] points = new double[coordinates.Length / 2 * 3];
                    for (int i = 0; i + 1 < coordinates.Length; i += 2)
                    {
                        points[i / 2 * 3] = coordinates[i];
                        points[i / 2 * 3 + 1] = coordinates[i + 1];
                    }
                    AcadMLine mline = doc.ModelSpace.AddMLine(points);
                    // Layers.Item(0) is the first layer in the collection, so whatever layer was
                    // active before the call is not restored.
                    doc.ActiveLayer = doc.Layers.Item(0); // Reset to default layer
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error creating mline: " + ex.Message);
                }
            }
        }

        public void AddPointToMLine(AcadMLine mline, double x, double y)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error adding point to mline: " + ex.Message);
            }
        }

        /// <summary>
        /// Creates text in AutoCAD on a specified layer.
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        /// <param name="z">Z coordinate</param>
        /// <param name="text">Text to display</param>
        /// <param name="height">Text height</param>
        /// <param name="layerName">Name of the layer to create the text on</param>
        /// <returns>The created text object</returns>
        public dynamic CreateText(double x, double y, double z, string text, double height, string layerName)
        {
            // Every failure returns null, including no open document, so callers must check the
            // result.
            if (doc == null)
                return null;

            try
            {
                // Create text
                dynamic txt = doc.ModelSpace.AddText(
                    text,
                    new double[] { x, y, z },
                    height
                );

                // Set the text layer
                dynamic layer = GetOrCreateLayer(layerName);
                // The layer is assigned after creation by name, so the text briefly sits on the
                // active layer; GetOrCreateLayer runs first so the name exists.
                txt.Layer = layer.Name;

                // Return the created text
                return txt;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error creating text: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Get the current view rotation angle from AutoCAD
        /// </summary>
        private double GetTextRotationForCurrentView()
        {
            // VIEWTWIST comes back boxed as a double in radians; negating it makes text drawn with
            // this angle read level on screen, e.g. a twist of 0.5 gives -0.5.
            try
            {
                // Get the current view twist angle
                double twistAngle = (double)doc.GetVariable("VIEWTWIST");

                // The text angle is the NEGATIVE of the twist angle
                return -twistAngle;
            }
            catch
            {
                // If we can't get the view twist, return 0
                return 0;
            }
        }
    }
}
