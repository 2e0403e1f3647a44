/*
 * Changes the view of the drawing in `doc`, repositions a block reference together with its text
 * label, and creates points by typing a manual point-creation command. The view methods and the
 * point methods do nothing when `doc` is null. `CreateCogoPoints` calls `CreateCogoPoint` once per
 * point, counts the successes and pauses between sends. Errors are written to the console: the
 * view methods rethrow them, while the other methods swallow them.
 */
using System;
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio
{
    public partial class acad
    {
        /// <summary>
        /// The block is moved by the displacement from its current insertion point to the target,
        /// then recoloured and rescaled; because exceptions are only logged, steps completed before
        /// a failing one stay applied.
        /// </summary>
        public void MoveBlockAndText(AcadBlockReference blockRef, AcadText textRef, double blockX, double blockY, double blockZ, double textX, double textY, double textZ, int colorIndex, double rotation, double scale, string text, double textHeight)
        {
            try
            {
                blockRef.Move(blockRef.InsertionPoint, new double[] { blockX, blockY, blockZ });
                blockRef.color = (ACAD_COLOR)colorIndex;
                // A rotation of exactly 0 keeps the block's existing rotation, so this method
                // cannot reset a rotated block back to zero.
                if (rotation != 0.0)
                {
                    blockRef.Rotation = rotation;
                }
                // The same factor on all three axes keeps the block's proportions.
                blockRef.XScaleFactor = scale;
                blockRef.YScaleFactor = scale;
                blockRef.ZScaleFactor = scale;
                // With a null `textRef`, only the block is updated.
                if (textRef != null)
                {
                    textRef.Move(textRef.InsertionPoint, new double[] { textX, textY, textZ });
                    textRef.TextString = text;
                    textRef.color = (ACAD_COLOR)colorIndex;
                    textRef.Height = textHeight;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error moving block and text: " + ex.Message);
            }
        }

        public void SetTopView()
        {
            try
            {
                if (doc != null)
                {
                    // The `_` prefix selects the English command name, `-` selects the
                    // command-line form, and the trailing space acts as Enter to finish the
                    // command.
                    doc.SendCommand("_-VIEW _TOP ");
                    doc.Regen(0);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка SetTopView: {ex.Message}");
                // Rethrowing lets callers see the failure, unlike `MoveBlockAndText`, which only
                // logs it.
                throw;
            }
        }

        public void SetIsometricView()
        {
            try
            {
                if (doc != null)
                {
                    doc.SendCommand("_-VIEW _SEISO ");
                    doc.Regen(0);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка SetIsometricView: {ex.Message}");
                throw;
            }
        }

        public void SetViewDirection(double dirX, double dirY, double dirZ)
        {
            try
            {
                if (doc != null)
                {
                    // This scales the direction to unit length, e.g. (3,4,0) gives length 5 and
                    // becomes (0.6,0.8,0). A zero vector skips the division and is passed on
                    // unchanged.
                    double length = Math.Sqrt(dirX * dirX + dirY * dirY + dirZ * dirZ);
                    if (length > 0)
                    {
                        dirX /= length;
                        dirY /= length;
                        dirZ /= length;
                    }

                    // The viewport is edited and then assigned back as the active viewport, which
                    // is how the change is applied to the display.
                    var activeViewport = doc.ActiveViewport;
                    activeViewport.Direction = new double[] { dirX, dirY, dirZ };
                    doc.ActiveViewport = activeViewport;
                    doc.Regen(0);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка SetViewDirection: {ex.Message}");
                throw;
            }
        }

        public bool CreateCogoPoint(double x, double y, double z, string description, string pointGroupName = null)
        {
            if (doc == null)
            {
                Console.WriteLine("[CreateCogoPoint] Документ не доступен");
                return false;
            }

            try
            {
                Console.WriteLine($"[CreateCogoPoint] Создание точки: X={x}, Y={y}, Z={z}, Описание='{description}'");

                // Запятая как разделитель для координат, перенос строки вместо пробела для описания
                string xStr = x.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // Invariant culture always writes a decimal point, so a value like 10.5 cannot
                // appear as 10,5 and be split by the comma that separates X from Y.
                string yStr = y.ToString(System.Globalization.CultureInfo.InvariantCulture);
                string zStr = z.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // Each `\n` in the command acts as Enter, so a line break inside the description
                // would end that prompt early; a null description is inserted as an empty answer.
                string safeDescription = description?.Replace("\r", " ").Replace("\n", " ");
                
                // For x=10.5, y=20, z=3 and description "A", the command sends "10.5,20", then
                // "A", then "3", and a final empty Enter ends the command.
                string command = $"_AeccCreatePointManual\n{xStr},{yStr}\n{safeDescription}\n{zStr}\n\n";

                Console.WriteLine($"[CreateCogoPoint] Отправка команды создания...");
                doc.SendCommand(command);

                // True means only that the command string was sent without an exception.
                Console.WriteLine("[CreateCogoPoint] Точка успешно создана");
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[CreateCogoPoint] Ошибка: {ex.Message}");
                return false;
            }
        }

        public int CreateCogoPoints(System.Collections.Generic.List<(double x, double y, double z, string description)> points, string pointGroupName = null)
        {
            if (doc == null || points == null)
                return 0;

            int createdCount = 0;

            try
            {
                Console.WriteLine($"[CreateCogoPoints] Начало создания {points.Count} точек");

                foreach (var point in points)
                {
                    if (CreateCogoPoint(point.x, point.y, point.z, point.description, pointGroupName))
                    {
                        createdCount++;
                    }

                    // This adds 50 ms per point, so 100 points wait about 5 seconds in total.
                    System.Threading.Thread.Sleep(50);
                }

                Console.WriteLine($"[CreateCogoPoints] Создано {createdCount} точек из {points.Count}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[CreateCogoPoints] Ошибка: {ex.Message}");
            }

            // If an exception occurs partway through the loop, the count of points created so far
            // is still returned.
            return createdCount;
        }
    }
}
