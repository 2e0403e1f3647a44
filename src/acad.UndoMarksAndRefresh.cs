/*
 * Drives a CAD application through late-bound COM calls. connetacad copies the application's
 * active document into doc, and the other members act on doc or acadApp: they refresh the display,
 * bracket edits in an undo group, create or recolor a layer and clear the selection. Each member
 * catches its own exceptions and writes them to the console, so callers never see a failure.
 */
using System;
namespace TelteVio
{
    public partial class acad
    {
        public void update()
        {
            try
            {
                if (doc != null)
                {
                    // Обновляем интерфейс AutoCAD
                    dynamic ZwCadApp = doc.Application;
                    // Called through dynamic, so a member missing on the object fails only at run
                    // time and lands in the catch below.
                    ZwCadApp.Update();
                }
                else
                {
                    Console.WriteLine("Error Update: Document is null");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error Update: " + ex.Message);
            }
        }
        // Запись операции

        public void StartUndo()
        {
            // Has no effect when doc is null. Call it before the edits and EndUndo after, so the
            // edits form one undo step.
            if (doc != null)
            {
                try
                {
                    // Устанавливаем точку для возможного отката (undo)
                    doc.StartUndoMark();


                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error StartUndoMark: " + ex.Message);
                }
            }
        }

        public void EndUndo()
        {
            if (doc != null)
            {
                try
                {


                    // Завершаем запись операций
                    doc.EndUndoMark();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error EndUndoMark: " + ex.Message);
                }
            }
        }
        // Add layer
        public void add_layer(string name, int colorIndex)
        {
            if (doc != null)
            {
                try
                {
                    dynamic layer = null;
                    // Item throws when the layer is absent, so that failure is what triggers Add.
                    // Any other lookup error also leads to Add.
                    try
                    {
                        // Пытаемся получить существующий слой
                        layer = doc.Layers.Item(name);
                    }
                    catch
                    {
                        // Если слой не существует, создаем новый
                        layer = doc.Layers.Add(name);
                    }

                    // Устанавливаем цвет слоя
                    layer.color = colorIndex;

                    Console.WriteLine($"Слой '{name}' создан/обновлен, цвет: {colorIndex}");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error in add_layer for '{name}': " + ex.Message);
                }
            }
        }

        // Clear selection
        public void unselect()
        {
            if (acadApp != null)
            {
                try
                {
                    // Сброс выделения объектов

                    // Отправка команды отмены выделения
                    dynamic zcadCommand = acadApp.GetInterfaceObject("AutoCAD.Application");
                    // Deselection goes through the object returned for the "AutoCAD.Application"
                    // ProgID rather than through acadApp itself.
                    zcadCommand.DoModalCommand("AI_DESELECT");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error Update: " + ex.Message);
                }
            }
        }
        // Connect

        public void connetacad()
        {
            try
            {
                // Must run before the doc-based members, which otherwise do nothing. A null
                // acadApp throws here and is only logged, leaving doc unchanged.
                doc = acadApp.ActiveDocument;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error initializing AutoCAD: " + ex.Message);
            }
        }
    }

}
