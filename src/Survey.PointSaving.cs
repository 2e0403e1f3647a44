using System;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Forms;
using DotSpatial.Projections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using TelteVio.AutoCAD;
using System.Management;

#if NET48
using WindowsInput;
using WindowsInput.Native;
#endif

namespace TelteVio
{
    public partial class Survey
    {
        public async Task save_point(double x, double y, double h)
        {
            try
            {
                Console.WriteLine(string.Format("[Survey.save_point] Начало сохранения точки: [{0:F3}, {1:F3}, {2:F3}]", x, y, h));

                // 1. Инкрементируем номер точки
                string pointNumber = "";
                string currentPointNumber = mainForm.TextBox13.Text;

                if (int.TryParse(currentPointNumber, out int num))
                {
                    num++;
                    pointNumber = num.ToString();
                }
                else
                {
                    pointNumber = "1";
                }

                // Обновляем номер точки в UI
                if (mainForm.InvokeRequired)
                {
                    mainForm.Invoke(new Action(() =>
                    {
                        mainForm.TextBox13.Text = pointNumber;
                    }));
                }
                else
                {
                    mainForm.TextBox13.Text = pointNumber;
                }

                Console.WriteLine("[Survey.save_point] Номер точки: " + pointNumber);

                // 2. Подготавливаем код для записи - ЛОГИКА С TopoLib!
                Console.WriteLine("[Survey.save_point] Исходный код: " + mainForm.Code + ", Атрибут: " + mainForm.Atribute);

                string processedCode = mainForm.Code; // Сначала берем исходный код

                // 🔥 ТОЛЬКО если чекбокс checkBox3 включен - обрабатываем через TopoLib
                if (mainForm.checkBox3.Checked && !string.IsNullOrWhiteSpace(mainForm.Code))
                {
                    processedCode = TopoLib(mainForm.Code, mainForm.Atribute);
                    Console.WriteLine("[Survey.save_point] Код обработан TopoLib: " + processedCode);
                }
                else if (!string.IsNullOrWhiteSpace(mainForm.Code))
                {
                    // 🔥 ЕСЛИ чекбокс НЕ включен, добавляем префикс "__"
                    processedCode = "__" + mainForm.Code;
                    Console.WriteLine("[Survey.save_point] Код с префиксом: " + processedCode);
                }
                else
                {
                    processedCode = "";
                    Console.WriteLine("[Survey.save_point] Код пустой");
                }

                // 🔥 3. ВАЖНО: Начинаем группу отмены ПЕРЕД созданием объекта
                // Это гарантирует, что MULTILINE и все связанные операции
                // попадут в одну группу undo
                await command_StartUndo();

                // 4. Сохраняем ссылки
                dynamic lineIdBefore = topolineRef;
                dynamic line3dIdBefore = topolineRef3d;
                dynamic mlIdBefore = topoMlineRef;

                // 5. Создаем объект AutoCAD
                AutoCADService.SavePointResult result = null;

                try
                {
                    result = await _autocadService.SavePointAsync(
                        x: x,
                        y: y,
                        z: h,
                        pointNumber: currentPointNumber,
                        code: processedCode,
                        attribute: mainForm.Atribute,
                        is3DView: mainForm.checkBox4.Checked,
                        is3DLine: mainForm.checkBox1.Checked,
                        polylineRef: lineIdBefore,
                        polyline3DRef: line3dIdBefore,
                        mlineRef: mlIdBefore
                    );
                }
                catch (Exception)
                {
                    await command_EndUndo();
                    throw;
                }

                // 6. Обновляем ссылки если созданы новые объекты
                if (result != null)
                {
                    bool created = false;

                    if (result.CreatedPolylineRef != null)
                    {
                        topolineRef = result.CreatedPolylineRef;
                        created = true;
                        Console.WriteLine("[Survey.save_point] Обновлен topolineRef");
                    }

                    if (result.CreatedPolyline3DRef != null)
                    {
                        topolineRef3d = result.CreatedPolyline3DRef;
                        created = true;
                        Console.WriteLine("[Survey.save_point] Обновлен topolineRef3d");
                    }

                    if (result.CreatedMlineRef != null)
                    {
                        topoMlineRef = result.CreatedMlineRef;
                        topolineRef = null; // a new multiline ends the open polyline, as CreateNewMline does
                        created = true;
                        Console.WriteLine("[Survey.save_point] Обновлен topoMlineRef");
                    }

                    if (created)
                    {
                        Console.WriteLine("[Survey.save_point] Ссылки на объекты обновлены");
                    }

                    // Обновляем код из результата
                    if (!string.IsNullOrEmpty(result.UpdatedCode))
                    {
                        bool isClosed = result.UpdatedCode.StartsWith("__LC") ||
                                       result.UpdatedCode.StartsWith("LC") ||
                                       result.UpdatedCode.Contains("closed");

                        if (isClosed)
                        {
                            topolineRef = null;
                            topolineRef3d = null;
                            topoMlineRef = null;
                            Console.WriteLine("[Survey.save_point] Линия закрыта, ссылки сброшены");
                        }

                        processedCode = result.UpdatedCode;
                    }
                }

                // 7. Дополнительные операции
                if (!mapflag)
                {
                    // Центрируем вид на точке если включено
                    if (mainForm.checkBox2.Checked)
                    {
                        await command_center(x, y);
                    }
                }

                // 8. Создаем точку с использованием CreatePoint
                if (mainForm.relief_ison())
                {
                    string codeForCreatePoint = processedCode;
                    bool createdPoint = await CreatePointAsync(x, y, h, codeForCreatePoint);
                }

                // 9. Завершаем группу отмены (ВСЕ операции входят в одну группу)
                // Это гарантирует, что MULTILINE и все связанные операции
                // записываются в одну группу undo
                await command_EndUndo();

                Console.WriteLine("[Survey.save_point] Группа отмены завершена");

                // 10. Воспроизводим звуковой сигнал
                try
                {
                    string soundFile = "surv.wav";
                    AudioPlayer.PlayAudioFile(soundFile);
                    Console.WriteLine("[Survey.save_point] Звуковой сигнал воспроизведен");
                }
                catch (Exception exSound)
                {
                    Console.WriteLine("[Survey.save_point] Ошибка воспроизведения звука: " + exSound.Message);
                }

                // 11. Обновляем предыдущие значения
                mainForm.oldCode = mainForm.Code;
                mainForm.oldAtribute = mainForm.Atribute;
                previousSavePoint[0] = x;
                previousSavePoint[1] = y;
                previousSavePoint[2] = h;

                // 12. Логгируем событие
                string logMessage = string.Format("Точка {0} записана: {1:F3},{2:F3},{3:F3}", currentPointNumber, x, y, h);
                if (!string.IsNullOrEmpty(processedCode))
                {
                    logMessage += ", Код: " + processedCode;
                }

                mainForm.LogEvent(logMessage);
                Console.WriteLine("[Survey.save_point] Событие залогировано: " + logMessage);

                // 13. ПОЛНЫЙ СБРОС КОДА И АТРИБУТА
                if (mainForm.InvokeRequired)
                {
                    mainForm.Invoke(new Action(() =>
                    {
                        mainForm.Code = "";
                        mainForm.Atribute = "";
                    }));
                }
                else
                {
                    mainForm.Code = "";
                    mainForm.Atribute = "";
                }

                Console.WriteLine("[Survey.save_point] Код и атрибут сброшены на форме");

                Console.WriteLine("[Survey.save_point] Сохранение точки завершено успешно");
            }
            catch (Exception ex)
            {
                Console.WriteLine("[Survey.save_point] КРИТИЧЕСКАЯ ОШИБКА: " + ex.Message);
                Console.WriteLine("[Survey.save_point] StackTrace: " + ex.StackTrace);

                if (mainForm != null && !mainForm.IsDisposed)
                {
                    if (mainForm.InvokeRequired)
                    {
                        mainForm.Invoke(new Action(() =>
                        {
                            MessageBox.Show(mainForm, "Ошибка сохранения точки: " + ex.Message,
                                "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }));
                    }
                    else
                    {
                        MessageBox.Show(mainForm, "Ошибка сохранения точки: " + ex.Message,
                            "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
    }
}
