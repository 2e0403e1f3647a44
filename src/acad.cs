/*
 * Attaches to a running AutoCAD over COM, or starts one, and keeps the application object and its
 * active document in the shared fields acadApp and doc. It also sets the createdNewInstance flag,
 * which Disconnect reads to decide whether to quit AutoCAD. TryConnectToRunning only attaches,
 * trying a list of ProgIDs in turn. Connect3 hands any COM failure to CreateNewInstance, while
 * Connect1 creates the instance itself. CreatePoint does nothing until one of these calls has set
 * doc. Disconnect clears both fields, and the RunAsync wrappers move work onto the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio
{
    public partial class acad
    {
        // Попытка подключения к запущенному AutoCAD
        internal bool TryConnectToRunning(string preferredProgId = null)
        {
            // Список возможных ProgID для разных версий AutoCAD
            var progIds = new List<string>();

            // Если указан предпочтительный ProgID - пробуем его первым
            if (!string.IsNullOrEmpty(preferredProgId))
            {
                // If the preferred ProgID equals one of the standard entries below, that ProgID is
                // tried twice.
                progIds.Add(preferredProgId);
            }

            // Добавляем стандартные ProgID для разных версий
            progIds.AddRange(new[]
            {
        "AutoCAD.Application.26", // AutoCAD 2026
        "AutoCAD.Application.25", // AutoCAD 2025
        "AutoCAD.Application.24", // AutoCAD 2024
        "AutoCAD.Application.23", // AutoCAD 2023
        "AutoCAD.Application.22", // AutoCAD 2022
        "AutoCAD.Application.21", // AutoCAD 2021
        "AutoCAD.Application.20", // AutoCAD 2020
        "AutoCAD.Application.19", // AutoCAD 2019
        "AutoCAD.Application.18", // AutoCAD 2018
        "AutoCAD.Application.17", // AutoCAD 2017
        "AutoCAD.Application"     // Без версии
    });

            // The order runs from the newest versioned ProgID down to the version-less one, and
            // the first instance whose ActiveDocument is non-null wins.
            foreach (var progId in progIds)
            {
                try
                {
                    Console.WriteLine($"Пробуем подключиться к {progId}...");

                    // Пытаемся получить активный AutoCAD
                    acadApp = Marshal.GetActiveObject(progId);

                    // Если получилось - проверяем активный документ
                    if (acadApp != null)
                    {
                        // Проверяем через ActiveDocument
                        try
                        {
                            // An instance with no open document, or one that throws here, is
                            // skipped so the next ProgID is tried.
                            var activeDoc = acadApp.ActiveDocument;
                            if (activeDoc != null)
                            {
                                // Нашли! Подключаемся к текущему документу
                                doc = activeDoc;
                                // False means Disconnect will leave this already-running AutoCAD
                                // open.
                                createdNewInstance = false;
                                string version = acadApp.Version;
                                Console.WriteLine($"✓ Успешно! AutoCAD версия: {version}");
                               MakeAutoCADWindowActive();
                                return true;
                            }
                        }
                        catch
                        {
                            // Пробуем следующий ProgID
                        }
                    }
                }
                catch (COMException ex) when (ex.ErrorCode == -2147221021) // MK_E_UNAVAILABLE
                {
                    // AutoCAD не запущен с этим ProgID
                    Console.WriteLine($"  AutoCAD {progId} не запущен");
                }
                catch (COMException ex) when (ex.ErrorCode == -2147221020) // CO_E_CLASSSTRING
                {
                    Console.WriteLine($"  Неверный ProgID: {progId}");
                }
                catch (Exception ex)
                {
                    // Any other failure is only logged and the loop moves on to the next
                    // candidate.
                    Console.WriteLine($"  Ошибка: {ex.Message}");
                }
            }

            // Reached only when every candidate either threw or had no active document.
            Console.WriteLine("Запущенный AutoCAD не найден");
            return false;
        }

       /// <summary>
       /// Attaches using the given ProgID, or the generic one if progId is null or empty. Any
       /// COMException, including one raised while reading ActiveDocument, falls through to
       /// CreateNewInstance with the same progId. Other exceptions, such as a failed cast, return
       /// false without starting anything.
       /// </summary>
       public bool Connect3(string progId = null)
        {
            try
            {
                // Пытаемся получить активный экземпляр AutoCAD
                if (string.IsNullOrEmpty(progId))
                {
                    // Используем общий ProgID, если не указан конкретный
                    acadApp = (AcadApplication)Marshal.GetActiveObject("AutoCAD.Application");
                }
                else
                {
                    acadApp = (AcadApplication)Marshal.GetActiveObject(progId);
                }

                // Получаем активный документ
                doc = acadApp.ActiveDocument;
                createdNewInstance = false;

                Console.WriteLine("Подключились к существующему экземпляру AutoCAD");
                return true;
            }
            catch (COMException)
            {
                Console.WriteLine("Не удалось подключиться к существующему экземпляру, создаем новый...");
                return CreateNewInstance(progId);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка подключения: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Any exception while attaching leads to starting a new AutoCAD. A null progId means the
        /// generic ProgID is used for both attaching and creating, but an empty string is passed to
        /// GetTypeFromProgID as it is.
        /// </summary>
        public bool Connect1(string progId = null)
        {
            try
            {
                // Пытаемся подключиться к существующему AutoCAD
                if (string.IsNullOrEmpty(progId))
                {
                    // Используем общий ProgID, если не указан конкретный
                    acadApp = (AcadApplication)Marshal.GetActiveObject("AutoCAD.Application");
                }
                else
                {
                    acadApp = (AcadApplication)Marshal.GetActiveObject(progId);
                }

                doc = acadApp.ActiveDocument;
                return true;
            }
            catch
            {
                // Не удалось подключиться, создаем новый экземпляр
                try
                {
                    // Используем указанный ProgID или общий по умолчанию
                    Type acadType = Type.GetTypeFromProgID(progId ?? "AutoCAD.Application");

                    // GetTypeFromProgID returns null for an unknown ProgID, and CreateInstance
                    // then throws, so that case is caught below and returns false.
                    acadApp = (AcadApplication)Activator.CreateInstance(acadType);
                    // A newly created instance starts hidden, so it is made visible before its
                    // document is read.
                    acadApp.Visible = true;
                    doc = acadApp.ActiveDocument;
                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error creating AutoCAD instance: {ex.Message}");
                    return false;
                }
            }
        }

        /// <summary>
        /// Quits AutoCAD only if it was started by this code. The finally block clears both fields
        /// in every case, so CreatePoint becomes a no-op until the next connect.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (acadApp != null && createdNewInstance)
                {
                    Console.WriteLine("Закрываем созданный экземпляр AutoCAD");
                    try
                    {
                        acadApp.Quit();
                    }
                    catch
                    {
                        // Reflection fallback in case the direct Quit call throws. Its own failure
                        // is swallowed by TryInvokeMethod.
                        TryInvokeMethod(acadApp, "Quit");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка при отключении: {ex.Message}");
            }
            finally
            {
                acadApp = null;
                doc = null;
            }
        }

        /// <summary>
        /// Returns null both when the call fails and when the method returns nothing, so a caller
        /// cannot tell the two apart.
        /// </summary>
        private object TryInvokeMethod(object obj, string methodName, params object[] args)
        {
            try
            {
                return obj.GetType().InvokeMember(
                    methodName,
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    obj,
                    args);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Exceptions thrown by the action surface at the await.
        /// </summary>
        public async Task RunAsync(Action action)
        {
            await Task.Run(action);
        }

        public async Task<T> RunAsync<T>(Func<T> func)
        {
            return await Task.Run(func);
        }

        /// <summary>
        /// Returns silently when doc is null. The point is added before its layer is set, so if the
        /// layer step throws, the point stays in model space on its default layer and the error is
        /// only logged.
        /// </summary>
        public void CreatePoint(double x, double y, double z, string layerName)
        {
            if (doc == null) return;

            try
            {
                // The coordinates are passed as a three-element array, for example (1, 2, 0)
                // becomes { 1.0, 2.0, 0.0 }.
                var point = (AcadPoint)doc.ModelSpace.AddPoint(new double[] { x, y, z });
                var layer = (AcadLayer)GetOrCreateLayer(layerName);
                point.Layer = layer.Name;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error creating point: {ex.Message}");
            }
        }

       
    }
}
