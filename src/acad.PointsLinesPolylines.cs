/*
 * Adds points, lines and lightweight polylines to the model space of the AutoCAD document held in
 * doc, through COM interop. Points and polylines go on a named layer that GetOrCreateLayer is
 * asked for first, while lines get a color index. Createline returns the line so callers can later
 * move its ends with EndLine or EditLine. Errors are written to the console rather than thrown.
 */
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using System;
using System.Windows.Forms;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using Application = Autodesk.AutoCAD.Interop.AcadApplication;
using System.Runtime.InteropServices;
using WindowsInput.Native;
using DotSpatial.Projections;
using Encoding = System.Text.Encoding;
using Math = System.Math;
using Document = Autodesk.AutoCAD.Interop.AcadDocument;


namespace TelteVio
{
    public partial class acad
    {
 

        private void SetPointVisualStyle(AcadPoint point)
        {
            try
            {
                // SendCommand is bound at runtime; the trailing space in each command string acts
                // as Enter to finish the input.
                dynamic dynamicDoc = doc;

                dynamicDoc.SendCommand("_.PDMODE 3 ");
                dynamicDoc.SendCommand("_.PDSIZE 0.1 ");

            }
            catch { }
        }

        public void CreatePoint1(double x, double y, double z, string layerName)
        {
            if (doc != null)
            {
                try
                {
                    // Makes sure the layer exists before point.Layer refers to it by name.
                    AcadLayer layer = GetOrCreateLayer(layerName);
                    AcadPoint point = this.doc.ModelSpace.AddPoint(new double[] { x, y, z });
                    point.Layer = layerName;

                    
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error creating point: {ex.Message}");
                }
            }
        }

        public dynamic Createline(double[] start, double[] end, int ColorIndex)
        {
            if (doc != null)
            {
                try
                {
                    // The line is kept dynamic so color and, later, its endpoints can be set
                    // without casting.
                    dynamic line = doc.ModelSpace.AddLine(start, end);
                    line.color = ColorIndex;
                    return line;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error creating line: " + ex.Message);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public void EndLine(dynamic line, double[] endpoint)
        {

            try
            {
                // Any object lacking EndPoint fails here at runtime and lands in the catch.
                line.EndPoint = endpoint;

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error edit endpoint: " + ex.Message);
            }

        }

        public void EditLine(dynamic line, double[] startpoint, double[] endpoint)
        {


            try
            {
                line.StartPoint = startpoint;
                line.EndPoint = endpoint;

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error edit endpoint: " + ex.Message);
            }

        }

        public dynamic CreatePolyline(double[] coordinates, string layerName)
        {
            if (doc != null)
            {
                dynamic polyline = null;
                dynamic polylayer = GetOrCreateLayer(layerName);
                try
                {
                    // Coordinates are flat x,y pairs: {0,0, 10,0, 10,5} gives three vertices.
                    polyline = this.doc.ModelSpace.AddLightWeightPolyline(coordinates);
                    polyline.Layer = layerName;
                    // The linetype is looked up by the layer's name; if this assignment fails, the
                    // catch still returns the polyline already added.
                    polyline.Linetype = layerName;

                    return polyline;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Ошибка при создании полилинии: " + ex.Message);
                    // Null here means AddLightWeightPolyline itself failed.
                    return polyline;

                }
            }
            else
            {
                return null;
            }

        }
    }

}
