using Microsoft.Win32;
using System;
using System.Windows.Forms;
using System.IO;


namespace TelteVio
{
    public partial class Help : Form
    {
        /// <summary>
        /// The full hive path is required because Registry.GetValue takes the root key name as part
        /// of the path.
        /// </summary>
        private const string LicenseKeyPath = @"HKEY_CURRENT_USER\Software\TelteVio\License";
        private const string LicenseExpiryName = "ExpiryDate";



        /// <summary>
        /// Cодержит путь к файлу,с которым в данный момент связан экземпляр
        /// </summary>
        private string Helpfile = Path.Combine(MainForm.appDataPath, "Голосовое_управление.pdf");

        // Конструктор
        public Help()
        {
            InitializeComponent();
            // Читаем дату окончания активации и отображаем ее в label3
            string expiryDate = ReadExpiryDateFromRegistry();
            // A null result shows an empty label, because WinForms turns a null Text into an empty
            // string.
            label3.Text = expiryDate;
        }

        public string ReadExpiryDateFromRegistry()
        {
            try
            {
                // Registry.GetValue returns null when the key does not exist, and the passed
                // default when the value is missing, so both cases take the null branch.
                object keyValue = Registry.GetValue(LicenseKeyPath, LicenseExpiryName, null!);
                if (keyValue != null)
                {
                    return keyValue.ToString()!;
                }
                else
                {
                    return null!; // Возвращаем null, если значение не найдено
                }
            }
            catch (Exception ex)
            {
                // Обработка ошибок чтения из реестра
                Console.WriteLine("Ошибка при чтении из реестра: " + ex.Message);
                // Read errors are only written to the console, and the caller gets the same null
                // as for a missing value.
                return null!;
            }
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {


        }

        /// <summary>
        /// The PDF is opened through the shell with its associated program. The existence check
        /// runs first so that a missing file gets its own message.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Пытаемся открыть PDF
            try
            {
                // Проверяем, существует ли файл
                if (File.Exists(Helpfile))
                {
                    // Открываем PDF в ассоциированной программе
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = Helpfile,
                        UseShellExecute = true // Важно для работы с файлами
                    });
                }
                else
                {
                    // Показываем сообщение, если файл не найден
                    MessageBox.Show(
                        "Файл справки не найден:\n" + Helpfile,
                        "Ошибка",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                }
            }
            catch (Exception ex)
            {
                // Обрабатываем другие ошибки (например, если нет программы для открытия PDF)
                MessageBox.Show(
                    "Не удалось открыть файл PDF:\n" + ex.Message,
                    "Ошибка",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
        }
    }
}
