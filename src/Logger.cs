using System;
using System.IO;

namespace TelteVio
{
    /// <summary>
    /// Журнал съемки: одна строка на точку, один файл *.log на день.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// Appends the line as given, plus a line end, to "yyyy-MM-dd.log" in the folder, creating
        /// the folder if needed. The line is not prefixed, because the importer in
        /// CoordinateTransformation reads the columns by position.
        /// </summary>
        public static void AddToDailyLog(string line, string folder)
        {
            lock (_lock)
            {
                Directory.CreateDirectory(folder);
                string filePath = Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log");
                File.AppendAllText(filePath, line + Environment.NewLine);
            }
        }
    }
}
