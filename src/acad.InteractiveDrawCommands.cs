/*
 * Starts interactive drawing commands and resets drawing defaults on the shared doc object. The
 * polyline and multiline methods only queue a command with SendCommand, leaving the drawing to the
 * user. Each method writes exceptions to the console rather than rethrowing.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Windows.Forms;

namespace TelteVio
{
    public partial class acad
    {
        public void createPoliline_command()
        {

            if (doc != null)
            {
                try
                {
                    // The underscore picks the global command name, and the trailing space acts as
                    // Enter, so the command starts at once.
                    string command = "_pline ";

                    doc.SendCommand(command);
                }
                catch (Exception ex)
                {

                    Console.WriteLine("Error insert: " + ex.Message);
                }
            }
        }

        public void CreateMultiline_command(string styleName)
        {
            if (doc != null)
            {
                try
                {
                    // Устанавливаем текущий тип мультлинии
                    doc.SetVariable("CMLJUST", 1); // Выравнивание: 0 - top, 1 - center, 2 - bottom
                    // Scale multiplies the style's element offsets, so a style spanning 1 unit is
                    // drawn 0.5 units wide.
                    doc.SetVariable("CMLSCALE", 0.5); // Масштабирование мультлинии
                    doc.SetVariable("CMLSTYLE", styleName); // Стиль мультлинии

                    // Отправляем команду _mline в AutoCAD
                    string command = "_.mline ";
                    
                    // The variables above must be set before this call, because the command reads
                    // them when it starts.
                    doc.SendCommand(command);

                }
                catch (Exception ex)
                {
                    Console.WriteLine("Ошибка при установке MLinetype: " + ex.Message);
                }
            }
        }

        public void return_layer0()
        {
            try
            {
                // Index 0 takes the first layer in the collection, not a layer looked up by name.
                doc.ActiveLayer = doc.Layers.Item(0);

            }
            catch (Exception ex)
            {

                Console.WriteLine("Error insert: " + ex.Message);
            }
        }


        public void return_linetype0()
        {
            if (doc != null)
            {
                try
                {
                    doc.ActiveLinetype = doc.Linetypes.Item(0);
                }
                catch (System.Exception ex)
                {

                    Console.WriteLine("Error insert: " + ex.Message);
                }
            }
        }

    }
}
