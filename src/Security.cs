/*
 * Reads an encrypted license key from the current user's registry, decrypts it through
 * EncryptionHelper and requires exactly four pipe-separated fields, showing a message box and
 * returning false on any failure. It also hashes the running executable with SHA-256, and
 * separately can end the process when a debugger is attached.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;

namespace TelteVio
{
    public class Security
    {
        // Путь для хранения лицензионного ключа
        private const string LicenseKeyPath = @"HKEY_CURRENT_USER\Software\TelteVio\License";
        private const string LicenseKeyName = "LicenseKey";

        // Проверка лицензионного ключа
        public static bool CheckIntegrity()
        {
            try
            {
                // Чтение лицензионного ключа из реестра (зашифрованного)
                string encryptedLicenseKey = (string)Registry.GetValue(LicenseKeyPath, LicenseKeyName, null);

                // A missing key or value makes Registry.GetValue return the null default, so
                // absence and an empty string both end here.
                if (string.IsNullOrEmpty(encryptedLicenseKey))
                {
                    MessageBox.Show("Лицензионный ключ не найден.");
                    return false;
                }

                // Дешифрование ключа
                string licenseKey = EncryptionHelper.Decrypt(encryptedLicenseKey);

                var parts = licenseKey.Split('|');
                // "a|b|c|d" passes, while "a|b|c" or a key with a fifth pipe fails.
                if (parts.Length != 4)
                {
                    MessageBox.Show("Недействительный лицензионный ключ.");
                    return false;
                }

                // Получение текущего хэша программы
                string currentExeHash = CalculateFileHash(Application.ExecutablePath);

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from decryption, splitting or reading the executable become false
                // instead of propagating.
                MessageBox.Show("Ошибка при проверке целостности программы: " + ex.Message);
                return false;
            }
        }


        // Вычисление SHA256 хэша файла
        private static string CalculateFileHash(string filePath)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    byte[] hashBytes = sha256.ComputeHash(stream);
                    // Stripping dashes from "AB-CD-…" and lowering gives 64 lowercase hex
                    // characters for the 32-byte digest.
                    return BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
                }
            }
        }

        // Защита от отладки
        public static void AntiDebug()
        {
            // The check applies only at the moment of the call.
            if (Debugger.IsAttached)
            {
                Environment.Exit(0);
            }
        }
    }
}
