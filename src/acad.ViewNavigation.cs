/*
 * Reads the current view (the viewsize and viewctr system variables) and changes it through the
 * AutoCAD COM interop objects held in doc and acadApp. Each method catches its own exceptions and
 * writes them to the console instead of rethrowing. InteractiveZoomPoint chains GetPoint,
 * Getviewsize and ZoomCenter to move the view centre to a picked point. GetOrCreateLayer returns a
 * named layer from the document and adds it if the lookup fails.
 */
using System;
using DotSpatial.Projections;
using Autodesk.AutoCAD.Interop;
using Newtonsoft.Json.Linq;

using MathNet.Numerics.LinearAlgebra.Double;
using DialogResult = System.Windows.Forms.DialogResult;
using Point = System.Drawing.Point;
using Newtonsoft.Json;

namespace TelteVio
{
    public partial class acad
    {
        public void Getviewsize(out double viewsize)
        {
            // The output is set before the null check, so callers get 0 when there is no document
            // or the read fails.
            viewsize = 0;
            if (doc != null)
            {
                try
                {
                    viewsize = (double)doc.GetVariable("viewsize");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error viewsize: " + ex.Message);
                }
            }
        }

        public void Getviewctr(out double x, out double y)
        {
            x = 0;
            y = 0;
            if (doc != null)
            {
                try
                {
                    // Only the first two elements, X and Y, are used; any further elements are
                    // ignored.
                    double[] viewctr = (double[])doc.GetVariable("viewctr");
                    x = viewctr[0];
                    y = viewctr[1];
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error viewsize: " + ex.Message);
                }
            }
        }

        public void ZoomScaled(double scale)
        {
            if (acadApp != null)
            {
                try
                {
                    // The relative mode scales the current view, so 2 zooms in twofold and 0.5
                    // zooms out twofold.
                    acadApp.ZoomScaled(scale, Autodesk.AutoCAD.Interop.Common.AcZoomScaleType.acZoomScaledRelative);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error viewsize: " + ex.Message);
                }
            }
        }

        public void ZoomExtents()
        {
            // Проверяем, инициализировано ли приложение
            if (acadApp != null)
            {
                try
                {
                    acadApp.ZoomExtents();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in zoom extents: " + ex.Message);
                }
            }
        }

        public void InteractivePanWithCommand()
        {
            if (acadApp != null)
            {
                // The leading apostrophe runs PAN transparently, and the trailing space acts as
                // Enter.
                try
                {
                    // Отправляем команду PAN
                    doc.SendCommand("'_pan ");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error sending pan command: " + ex.Message);
                }
            }
        }

        public void InteractiveZoomPoint()
        {
            if (acadApp != null)
            {
                try
                {
                    GetPoint(out double[] point, "Укажите точку:");
                    if (point != null)
                    {
                        // Reusing the current view height moves only the centre; if the read
                        // fails, 0 is passed on.
                        Getviewsize(out double viewsize);
                        ZoomCenter(point[0], point[1], viewsize);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error sending pan command: " + ex.Message);
                }
            }
        }

        private dynamic GetOrCreateLayer(string layerName)
        {
            if (doc != null)
            {
                // An empty name falls back to layer "0"; null is not remapped.
                if (layerName == "")
                {
                    layerName = "0";
                }
                dynamic layers = doc.Layers;
                dynamic layer = null;

                try
                {
                    // Any failure of Item, not only a missing layer, leads to Add being tried.
                    layer = layers.Item(layerName);
                }
                catch
                {
                    layer = layers.Add(layerName);
                }

                return layer;
            }
            return null;
        }
    }
}
