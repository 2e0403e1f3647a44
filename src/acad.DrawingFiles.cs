/*
 * Creates, opens and saves drawings through the shared acadApp and doc fields. Some methods call
 * the application's document objects directly; others send command text to the current document,
 * which starts the host's own interactive command. Each method does nothing when the field it
 * needs is null. Any exception is caught and only written to the console, so callers get no
 * failure signal.
 */
using System;

namespace TelteVio
{
    public partial class acad : object
    {
        public void CreateNewDrawing()
        {
            if (acadApp != null)
            {
                try
                {
                    // The new drawing is based on the template path held in topolib_dwt; the
                    // returned document is not stored in doc.
                    acadApp.Documents.Add(topolib_dwt);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error creating new drawing: " + ex.Message);
                }
            }
        }
        public void OpenDrawingDialog()
        {
            if (doc != null)
            {
                try
                {
                    // The trailing space submits the command like Enter, and the host's open
                    // dialog then handles file choice.
                    doc.SendCommand("_open ");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error opening drawing dialog: " + ex.Message);
                }
            }
        }

        public void OpenDrawing_filename(string fullfilename)
        {
            if (acadApp != null)
            {
                try
                {
                    // The path is passed as given, with no dialog; a missing or invalid file only
                    // produces the console message.
                    acadApp.Documents.Open(fullfilename);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error opening drawing dialog: " + ex.Message);
                }
            }
        }


        public void SaveDrawingDialog()
        {
            if (doc != null)
            {
                try
                {
                    // The leading underscore asks for the command by its global name.
                    doc.SendCommand("_saveas ");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error saving drawing dialog: " + ex.Message);
                }
            }
        }
        public void SaveDrawing()
        {
            if (doc != null)
            {
                try
                {
                    doc.SendCommand("_qsave ");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error saving drawing: " + ex.Message);
                }
            }
        }
        public void SaveDrawing_Name(string FullFileName)
        {
            if (doc != null)
            {
                try
                {
                    // Writes directly to the given path without prompting.
                    doc.SaveAs(FullFileName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error saving drawing: " + ex.Message);
                }
            }
        }
        public void Deactivate1()
        {
            if (acadApp != null)
            {
                try
                {
                    // Both assignments run in order, so the window is hidden and then left
                    // visible.
                    acadApp.Visible = false;
                    acadApp.Visible = true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error deactivating: " + ex.Message);
                }
            }
        }
    }


}
