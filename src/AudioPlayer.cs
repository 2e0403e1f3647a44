/*
 * Plays a sound file from the program's base directory through SoundPlayer. When the file is
 * missing or playback fails, it prints a console message instead of throwing. The static
 * constructor also switches the default culture for later threads to invariant.
 */
using System;
using System.Globalization;
using System.IO;
using System.Media;

namespace TelteVio
{
    public class AudioPlayer
    {
        /// <summary>
        /// Runs once before the class is first used; it changes the default culture only for
        /// threads whose culture is not set explicitly.
        /// </summary>
        static AudioPlayer()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        }
        // Метод для воспроизведения аудиофайла
        public static void PlayAudioFile(string fileName)
        {
            try
            {
                // Путь к аудиофайлу (в каталоге вывода проекта)
                string folderPath = AppDomain.CurrentDomain.BaseDirectory;
                // For example, "beep.wav" resolves to the base directory plus "beep.wav"; an
                // absolute fileName replaces the base path entirely.
                string audioFilePath = Path.Combine(folderPath, fileName);

                // Проверка наличия файла
                if (!File.Exists(audioFilePath))
                {
                    Console.WriteLine("Файл не найден: " + audioFilePath);
                    return;
                }

                // Воспроизведение аудиофайла
                using (SoundPlayer player = new SoundPlayer(audioFilePath))
                {
                    // Play starts playback and returns without waiting for it to finish.
                    player.Play();
                }
            }
            catch (Exception ex)
            {
                // Every exception ends here, so callers never see a failure.
                Console.WriteLine("Ошибка при воспроизведении аудиофайла: " + ex.Message);
            }
        }
    }
}
