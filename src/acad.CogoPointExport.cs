using System;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;
using Path = System.IO.Path;

namespace TelteVio
{
    public partial class acad
    {
        /// <summary>
        /// Экспортирует точки ЦМР (COGO Points) из AutoCAD в файл.
        /// Использует команду AutoCAD _AeccExportPoints для прямого экспорта из Civil 3D.
        /// </summary>
        /// <param name="filePath">Путь к файлу для сохранения экспорта</param>
        /// <param name="pointGroupName">Имя группы точек (опционально, можно оставить пустым для всех точек)</param>
        /// <param name="exportedCount">Количество экспортированных точек (не подсчитывается, всегда 0)</param>
        /// <returns>true если команда экспорта отправлена, false в противном случае</returns>
        public bool ExportCogoPoints(string filePath, string pointGroupName, out int exportedCount)
        {
            // The count is never computed, so callers always get 0.
            exportedCount = 0;
            
            // With no document, this returns false before CMDECHO is touched.
            if (doc == null)
            {
                Console.WriteLine("[ExportCogoPoints] Документ не доступен");
                return false;
            }
            
            try
            {
                Console.WriteLine($"[ExportCogoPoints] Экспорт точек в файл: {filePath}");
                
                // Сохраняем текущее состояние CMDECHO
                int currentCmdEcho = 1;
                try
                {
                    // If reading fails, the default of 1 is what gets restored afterwards.
                    currentCmdEcho = (int)doc.GetVariable("CMDECHO");
                }
                catch { }
                
                // Отключаем эхо команд
                doc.SetVariable("CMDECHO", 0);
                
                // Используем команду AutoCAD _AeccExportPoints для прямого экспорта COGO точек
                string exportCommand;
                // A null or empty group name exports all points; otherwise the name is answered at
                // the extra prompt. Each answer ends with a newline, and the trailing blank line
                // ends the command.
                if (string.IsNullOrEmpty(pointGroupName))
                {
                    // Экспорт всех COGO точек из документа
                    exportCommand = $"_AeccExportPoints\n{filePath}\n\n";
                }
                else
                {
                    // Экспорт точек из конкретной группы
                    exportCommand = $"_AeccExportPoints\n{filePath}\n{pointGroupName}\n\n";
                }
                
                // Отправляем команду
                doc.SendCommand(exportCommand);
                
                // Восстанавливаем CMDECHO
                doc.SetVariable("CMDECHO", currentCmdEcho);
                
                Console.WriteLine($"[ExportCogoPoints] Экспорт завершен");
                
                // True only means the command string was sent; nothing here checks the output file
                // or counts points.
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[ExportCogoPoints] Ошибка: {ex.Message}");
                
                // Восстанавливаем CMDECHO в случае ошибки
                try
                {
                    // The saved value is out of scope here, so echo is always reset to 1, even if
                    // it was 0 before.
                    doc.SetVariable("CMDECHO", 1);
                }
                catch { }
                
                return false;
            }
        }
    }
}
