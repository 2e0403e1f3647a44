using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.Interop;

namespace TelteVio
{
    public partial class acad
    {
        // The AutoCAD application. It is dynamic because TryConnectToRunning assigns the plain
        // object from Marshal.GetActiveObject and reads its members late-bound.
        private dynamic acadApp;

        // The drawing that every command goes to.
        private AcadDocument doc;

        // True when this class started AutoCAD itself; Disconnect then quits it.
        private bool createdNewInstance;

        // The symbol library (block, linetype and multiline definitions) and the drawing
        // template, both beside the block files in Survey.folderPath.
        private string topolib = Path.Combine(Survey.folderPath, "topolib.dwg");
        private string topolib_dwt = Path.Combine(Survey.folderPath, "topolib.dwt");

        // Cache of snap points for GetNearestPoint2DCached.
        private List<double[]> _cachedPoints;
        private DateTime _lastCacheUpdate;

        public dynamic AcadApp => acadApp;

        public bool IsConnected => acadApp != null && doc != null;

        // Attaches to a running AutoCAD, or starts a new one when none is running.
        public bool Connect(string progId)
        {
            if (TryConnectToRunning(progId))
                return true;

            Console.WriteLine("Запускаем новый экземпляр AutoCAD...");
            return CreateNewInstance(progId);
        }

        private bool CreateNewInstance(string progId)
        {
            try
            {
                // new on the interop type starts AutoCAD through its CoClass.
                acadApp = new AcadApplication();
                // A copy started through COM is hidden by default, so it is made visible for
                // the user.
                acadApp.Visible = true;
                doc = acadApp.ActiveDocument;
                createdNewInstance = true;

                Console.WriteLine("Запущен новый экземпляр AutoCAD");
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка запуска AutoCAD: {ex.Message}");
                return false;
            }
        }

        private void MakeAutoCADWindowActive()
        {
            if (acadApp != null)
            {
                try
                {
                    ActivateWindow(new IntPtr(acadApp.HWND));
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Ошибка при активации окна AutoCAD: {ex.Message}");
                }
            }
        }

        internal static void ActivateWindow(IntPtr hWnd)
        {
            // SetForegroundWindow does not un-minimize, so a minimized window is restored first.
            if (NativeMethods.IsIconic(hWnd))
            {
                NativeMethods.ShowWindow(hWnd, 9); // SW_RESTORE
            }

            NativeMethods.SetForegroundWindow(hWnd);
            NativeMethods.BringWindowToTop(hWnd);
        }

        public void Enter()
        {
            if (doc != null)
            {
                try
                {
                    // An empty line is Enter on the command line: it ends or repeats a command.
                    doc.SendCommand("\n");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error sending Enter: " + ex.Message);
                }
            }
        }

        public void ShowSnapDialog()
        {
            if (doc != null)
            {
                try
                {
                    // The apostrophe runs OSNAP transparently, so the object snap settings also
                    // open in the middle of a command.
                    doc.SendCommand("'_OSNAP ");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error showing snap dialog: " + ex.Message);
                }
            }
        }

        public void DeleteSelectedObjects()
        {
            if (doc != null)
            {
                try
                {
                    dynamic selSet = doc.PickfirstSelectionSet;
                    if (selSet != null)
                    {
                        // From the last item down, so a set that drops deleted items does not
                        // skip any.
                        for (int i = selSet.Count - 1; i >= 0; i--)
                        {
                            selSet.Item(i).Delete();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error deleting selected objects: " + ex.Message);
                }
            }
        }

        public void Deactivate()
        {
            Deactivate1();
        }
    }
}
