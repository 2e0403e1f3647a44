/*
 * Switches the form's icons and images between light and dark themes, and docks the form and a
 * running AutoCAD window side by side on the primary screen. ApplyIconToButton tints one base icon
 * with a color picked from ThemeManager's per-button map. Theme_pictue1 and ApplySpecialImages
 * instead assign ready-made light or dark resource images, and both set pictureBox3.
 * Button41_Click reads and flips the shared _isLeft flag, so each click docks the form on the side
 * opposite to the previous click.
 */
using MathNet.Numerics.LinearAlgebra;
using Microsoft.Win32;
using Newtonsoft.Json;
using TelteVio.Properties;
using System;
using System.Drawing;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;

namespace TelteVio
{
    public partial class MainForm : Form
    {
        // ===== THEME HELPER METHODS =====

        private void ApplyIconToButton(Button button, Image baseIcon, string buttonName, bool isLightTheme)
        {
            // A null button or icon makes the call a silent no-op, so callers may pass controls or
            // resources that do not exist yet.
            if (button == null || baseIcon == null) return;

            // A name missing from ButtonColorMap is not an error; the else branch falls back to
            // the Neutral color type.
            if (ThemeManager.ButtonColorMap.TryGetValue(buttonName, out ThemeManager.IconColorType iconType))
            {
                Color iconColor = ThemeManager.GetColor(iconType, isLightTheme);
                button.Image = ThemeManager.ColorizeIcon(baseIcon, iconColor, 50);
            }
            else
            {
                // Both branches make the same ColorizeIcon call, so only the source of the color
                // differs between them.
                Color iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Neutral, isLightTheme);
                button.Image = ThemeManager.ColorizeIcon(baseIcon, iconColor, 50);
            }
        }

        /// <summary>
        /// Only pictureBox3 is handled here, and a null pictureBox3 is skipped.
        /// </summary>
        private void ApplySpecialImages(bool isLightTheme)
        {
            try
            {
                if (pictureBox3 != null)
                {
                    pictureBox3.Image = isLightTheme
                        ? Properties.Resources.B_charg_1626419
                        : Properties.Resources.W_charg_1626419_;
                }
            }
            catch (Exception ex)
            {
                // A failed resource load shows the message and leaves the previous image in place
                // instead of throwing.
                MessageBox.Show($"Ошибка загрузки изображений: {ex.Message}");
            }
        }
        /// <summary>
        /// Unlike ApplyIconToButton, this uses pre-drawn images for each theme, with no tinting. No
        /// control is null-checked, so it must run only after the designer controls exist.
        /// </summary>
        private void Theme_pictue1(bool isLightTheme)
        {
            // Все иконки и изображения для переключения темы
            if (isLightTheme)
            {
                //Light Them icons
                Button34.Image = TelteVio.Properties.Resources.B_add_document_3914213;
                Button35.Image = TelteVio.Properties.Resources.B_open_cover_7720165;
                Button36.Image = TelteVio.Properties.Resources.B_disk_AS_3917394;
                Button37.Image = TelteVio.Properties.Resources.B_disk_3917423;
                Button33.Image = TelteVio.Properties.Resources.B_add_3917631;
                Button42.Image = TelteVio.Properties.Resources.B_cross_3917188;
                Button22.Image = TelteVio.Properties.Resources.B_triangle_7931068;
                Button28.Image = TelteVio.Properties.Resources.B_up_3916898;
                Button24.Image = TelteVio.Properties.Resources.B_zoom_in_3917413;
                Button29.Image = TelteVio.Properties.Resources.B_left_3916912;
                Button30.Image = TelteVio.Properties.Resources.B_plus_3917163;
                Button31.Image = TelteVio.Properties.Resources.B_right_3916907;
                Button32.Image = TelteVio.Properties.Resources.B_down_3916903;
                Button23.Image = TelteVio.Properties.Resources.B_zoom_out_3917191;
                Button3.Image = TelteVio.Properties.Resources.B_headset_3917617__3_;
                Button46.Image = TelteVio.Properties.Resources.B_turn_redo;
                Button47.Image = TelteVio.Properties.Resources.B_turn_back;
                //Другая инфа
                pictureBox3.Image = TelteVio.Properties.Resources.B_charg_1626419;
            }


            else
            {
                // The dark-theme resource names do not all follow the light-theme pattern (for
                // example W_add and W_down), so each pairing must be kept by hand when an icon
                // changes.
                Button34.Image = TelteVio.Properties.Resources.W_add;
                Button35.Image = TelteVio.Properties.Resources.W_open_cover_7720165;
                Button36.Image = TelteVio.Properties.Resources.W_disk_AS_3917394;
                Button37.Image = TelteVio.Properties.Resources.W_disk_3917423;
                Button33.Image = TelteVio.Properties.Resources.W_add_3917631;
                Button42.Image = TelteVio.Properties.Resources.W_cross_3917188;
                Button22.Image = TelteVio.Properties.Resources.W_ruler_triangle_7931068;
                Button28.Image = TelteVio.Properties.Resources.W_up_3916898;
                Button24.Image = TelteVio.Properties.Resources.W_zoom_in_3917413;
                Button29.Image = TelteVio.Properties.Resources.W_left_3916912;
                Button30.Image = TelteVio.Properties.Resources.W_plus_3917163;
                Button31.Image = TelteVio.Properties.Resources.W_right_3916907;
                Button32.Image = TelteVio.Properties.Resources.W_down;
                Button23.Image = TelteVio.Properties.Resources.W_zoom_out_3917191;
                Button3.Image = TelteVio.Properties.Resources.W_headset_3917617;
                Button46.Image = TelteVio.Properties.Resources.W_turn_redo;
                Button47.Image = TelteVio.Properties.Resources.W_turn_back;
                //Другая инфа
                pictureBox3.Image = TelteVio.Properties.Resources.W_charg_1626419_;
            }
        }
        /// <summary>
        /// Docks the form as a fixed-width sidebar on the side chosen by _isLeft. AutoCAD, if
        /// attached, gets the rest of the working area.
        /// </summary>
        private void Button41_Click(object sender, EventArgs e)
        {
            var screen = Screen.PrimaryScreen.WorkingArea;
            int screenWidth = screen.Width;
            int screenHeight = screen.Height;
            // The same width is used for the form and for the offset of AutoCAD. On a
            // 1920-pixel-wide working area, AutoCAD gets 1920 - 524 = 1396 pixels.
            int sidebarWidth = 524;

            // The form's bounds are set explicitly below, and this comes first because a maximized
            // form would not take them.
            this.WindowState = FormWindowState.Normal;
            // Blocks the UI thread briefly before the form is moved.
            Thread.Sleep(50);

            if (_isLeft)
            {
                this.Top = screen.Top;
                this.Left = screen.Left;
                this.Width = sidebarWidth;
                this.Height = screenHeight;

                // With no AutoCAD instance, only the form is moved, and the side still toggles.
                if (acadInstance.AcadApp != null)
                {
                    try
                    {
                        dynamic acadApp = acadInstance.AcadApp;
                        // HWND is read through dynamic binding, so a missing member or failed cast
                        // surfaces as an exception, which the catch below handles.
                        IntPtr hWnd = (IntPtr)acadApp.HWND;

                        // 1. СНАЧАЛА восстанавливаем окно из свернутого состояния
                        ShowWindow(hWnd, 9);
                        Thread.Sleep(300);

                        // 2. Теперь меняем размер и позицию
                        acadApp.WindowTop = screen.Top;
                        // AutoCAD's left edge is placed at the sidebar width, just right of the
                        // form.
                        acadApp.WindowLeft = sidebarWidth;
                        // AutoCAD's width is the working-area width minus the sidebar width.
                        acadApp.Width = screenWidth - sidebarWidth;
                        acadApp.Height = screenHeight;
                    }
                    catch (Exception ex)
                    {
                        // Failures are only written to the console. The form has already been
                        // repositioned, and _isLeft still flips.
                        Console.WriteLine("AutoCAD arrangement failed: " + ex.Message);
                    }
                }
            }
            else
            {
                this.Top = screen.Top;
                // Right-docking places the form's left edge at screen.Right - 524, so the sidebar
                // ends flush with the working area.
                this.Left = screen.Right - sidebarWidth;
                this.Width = sidebarWidth;
                this.Height = screenHeight;

                if (acadInstance.AcadApp != null)
                {
                    try
                    {
                        dynamic acadApp = acadInstance.AcadApp;
                        IntPtr hWnd = (IntPtr)acadApp.HWND;

                        // 1. СНАЧАЛА восстанавливаем окно из свернутого состояния
                        ShowWindow(hWnd, 9);
                        Thread.Sleep(300);

                        // 2. Теперь меняем размер и позицию
                        acadApp.WindowTop = screen.Top;
                        // With the form on the right, AutoCAD starts at the screen's left edge and
                        // ends where the sidebar begins.
                        acadApp.WindowLeft = screen.Left;
                        acadApp.Width = screenWidth - sidebarWidth;
                        acadApp.Height = screenHeight;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("AutoCAD arrangement failed: " + ex.Message);
                    }
                }
            }

            // Toggled at the end, so the next click docks to the opposite side, whether or not
            // AutoCAD was arranged.
            _isLeft = !_isLeft;
        }
    }
}
