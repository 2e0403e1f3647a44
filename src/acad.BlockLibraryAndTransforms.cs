/*
 * Drives AutoCAD through COM interop to load a block library into the active drawing and to place,
 * restyle and rotate block references. InsertBlock_layer first calls Topolib_command to send a
 * LISP INSERT of the library path. It then inserts the requested block on the chosen layer. Every
 * method catches its own exceptions and writes them to the console rather than throwing.
 */
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using System;

namespace TelteVio
{
    public partial class acad
    {
        public void Topolib_command()
        {

          
            if (doc != null)
            {
                // Backslashes and quotes are escaped so the path stays intact inside a LISP string
                // literal, e.g. C:\lib\a.dwg becomes C:\\lib\\a.dwg.
                string strFilePath = topolib.Replace(@"\", @"\\").Replace("\"", "\\\"");

                try
                {
                    doc.SetVariable("CMDECHO", 0);
                    doc.SetVariable("INSUNITS", 6);
                    doc.SetVariable("LTSCALE", 0.5);

                    // The argument-less (command) after INSERT ends the pending insertion prompts.
                    string cmd = "(command \"_.INSERT\" \"" + strFilePath + "\")(command) ";
                    doc.SendCommand(cmd);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error insert: " + ex.Message);
                }

            }
        }
        public void InsertBlock_layer(string filePath,double x , double y , double z , double scale, string layerName)
        {


            if (doc != null)
            {
                // The library INSERT runs again on every call, before the layer switch and
                // placement.
                Topolib_command();

                // Ensure the target layer exists
                try
                {
                    // The active layer is switched only for the insertion, then set to
                    // Layers.Item(0), not back to whichever layer was active before.
                    AcadLayer targetLayer = GetOrCreateLayer(layerName);

                    // Set target layer as active (so inserted block inherits it)
                    doc.ActiveLayer = targetLayer;

                    // Insert the block
                    AcadBlockReference blockRef = doc.ModelSpace.InsertBlock(
                        new double[] { x, y, z },
                        filePath,
                        scale, scale, scale,
                        0
                    );

                    // Set the active layer back to the first layer
                    doc.ActiveLayer = doc.Layers.Item(0);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error inserting block: " + ex.Message);
                }
               

            }

        }

        /// <summary>
        /// Move shifts the block by the offset from its current insertion point to (x, y, z). A
        /// rotation of 0 leaves the existing rotation unchanged. The scale replaces all three
        /// factors rather than multiplying them.
        /// </summary>
        public void MoveBlock(dynamic blockRef, double x, double y, double z, int colorIndex, double rotation, double scale)
        {
            try
            {
                // Move block to new position
                blockRef.Move(blockRef.InsertionPoint, new double[] { x, y, z });

                // Set block color (0 = ByBlock, 1–255 = AutoCAD colors)
                blockRef.color = colorIndex;

                // Apply rotation
                if (rotation != 0)
                    blockRef.Rotation = rotation;

                // Apply scaling
                blockRef.XScaleFactor = scale;
                blockRef.YScaleFactor = scale;
                blockRef.ZScaleFactor = scale;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error moving block: " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike MoveBlock, this sets the rotation even when it is 0.
        /// </summary>
        public void RotateBlock(AcadBlockReference blockRef, double rotation)
        {
            try
            {
              

                // Apply rotation
                blockRef.Rotation = rotation;

               
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error moving block: " + ex.Message);
            }

        }
    }
}
