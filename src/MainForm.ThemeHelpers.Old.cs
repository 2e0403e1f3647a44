/*
 * Sets theme-dependent images on the form's buttons and picture box, and places the form beside a
 * second application window. ApplyIconToButton tints one base icon with a color chosen through
 * ThemeManager. Theme_pictue1 instead swaps in whole prebuilt light or dark resource images, and
 * ApplySpecialImages sets only pictureBox3. Button41_Click reads and then flips the shared _isLeft
 * field, so successive clicks alternate the form between the left and right edges of the primary
 * screen's working area.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using TelteVio.Properties;
using Newtonsoft.Json;
using System.Net.Http;
using DotSpatial.Projections;
using Clipboard = System.Windows.Forms.Clipboard;
using System.Net.Sockets;
using InTheHand.Net.Sockets;
using InTheHand.Net;
using System.Collections.Concurrent;
using System.Speech.Recognition;
using MathNet.Numerics;

namespace TelteVio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Returns without changing anything when the button or the base icon is null.
        /// </summary>
        private void ApplyIconToButton(Button button, Image baseIcon, string buttonName, bool isLightTheme)
        {
            if (button == null || baseIcon == null) return;

            // A button whose name is a key in ButtonColorMap gets its mapped color type. Any other
            // name falls back to the Neutral color, so every non-null button still receives a
            // tinted icon.
            if (ThemeManager.ButtonColorMap.TryGetValue(buttonName, out var colorType))
            {
                var color = ThemeManager.GetColor(colorType, isLightTheme);
                button.Image = ThemeManager.ColorizeIcon(baseIcon, color, 50);
            }
            else
            {
                var neutralColor = ThemeManager.GetColor(ThemeManager.IconColorType.Neutral, isLightTheme);
                button.Image = ThemeManager.ColorizeIcon(baseIcon, neutralColor, 50);
            }
        }

        private void ApplySpecialImages(bool isLightTheme)
        {
            // Any exception raised while loading the resource is shown in a message box instead of
            // reaching the caller.
            try
            {
                if (pictureBox3 != null)
                {
                    // The light theme uses the B_ variant and the dark theme the W_ variant, the
                    // same pair that Theme_pictue1 assigns.
                    pictureBox3.Image = isLightTheme
                        ? Resources.B_charg_1626419 
                        : Resources.W_charg_1626419_;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка загрузки изображений: " + ex.Message);
            }
        }

        private void Theme_pictue1(bool isLightTheme)
        {
            // Unlike ApplyIconToButton, this assigns prebuilt resource images directly with no
            // null checks, so every listed control must already exist.
            if (isLightTheme)
            {
                Button34.Image = Resources.B_add_document_3914213;
                Button35.Image = Resources.B_open_cover_7720165;
                Button36.Image = Resources.B_disk_AS_3917394;
                Button37.Image = Resources.B_disk_3917423;
                Button33.Image = Resources.B_add_3917631;
                Button42.Image = Resources.B_cross_3917188;
                Button22.Image = Resources.B_triangle_7931068;
                Button28.Image = Resources.B_up_3916898;
                Button24.Image = Resources.B_zoom_in_3917413;
                Button29.Image = Resources.B_left_3916912;
                Button30.Image = Resources.B_plus_3917163;
                Button31.Image = Resources.B_right_3916907;
                Button32.Image = Resources.B_down_3916903;
                Button23.Image = Resources.B_zoom_out_3917191;
                Button3.Image = Resources.B_headset_3917617__3_;
                Button46.Image = Resources.B_turn_redo;
                Button47.Image = Resources.B_turn_back;
                pictureBox3.Image = Resources.B_charg_1626419;
            }
            else
            {
                Button34.Image = Resources.W_add;
                Button35.Image = Resources.W_open_cover_7720165;
                Button36.Image = Resources.W_disk_AS_3917394;
                Button37.Image = Resources.W_disk_3917423;
                Button33.Image = Resources.W_add_3917631;
                Button42.Image = Resources.W_cross_3917188;
                Button22.Image = Resources.W_ruler_triangle_7931068;
                Button28.Image = Resources.W_up_3916898;
                Button24.Image = Resources.W_zoom_in_3917413;
                Button29.Image = Resources.W_left_3916912;
                Button30.Image = Resources.W_plus_3917163;
                Button31.Image = Resources.W_right_3916907;
                Button32.Image = Resources.W_down;
                Button23.Image = Resources.W_zoom_out_3917191;
                Button3.Image = Resources.W_headset_3917617;
                Button46.Image = Resources.W_turn_redo;
                Button47.Image = Resources.W_turn_back;
                pictureBox3.Image = Resources.W_charg_1626419_;
            }
        }

        private void Button41_Click(object sender, EventArgs e)
        {
            // WorkingArea excludes the taskbar, so the form and the other window together fill
            // only the usable height.
            Rectangle screenBounds = Screen.PrimaryScreen.WorkingArea;
            int screenWidth = screenBounds.Width;
            int screenHeight = screenBounds.Height;
            // This is the fixed form width in pixels, and the other window gets the rest. With a
            // working area 1920 wide starting at 0, the form takes 524 and the other window takes
            // 1396.
            int autoCadWidth = 524;

            // Bounds set on a maximized form do not take visible effect, so the form is first
            // returned to Normal. The UI thread then blocks for 50 ms.
            this.WindowState = FormWindowState.Normal;
            Thread.Sleep(50);

            // In left mode the form sits at the left edge and the other window starts at x = 524.
            if (_isLeft)
            {
                this.Top = screenBounds.Top;
                this.Left = screenBounds.Left;
                this.Width = autoCadWidth;
                this.Height = screenHeight;

                // When no application object is held, this is skipped and only the form moves.
                if (acadInstance.AcadApp != null)
                {
                    try
                    {
                        // Access is late-bound through dynamic. A missing member or failing call
                        // throws, is caught below and is logged to the console, and the form stays
                        // where it was already moved.
                        dynamic acadApp = acadInstance.AcadApp;
                        IntPtr hwnd = (IntPtr)acadApp.HWND;
                        ShowWindow(hwnd, 9);
                        // Waits 300 ms after ShowWindow before setting the other window's position
                        // and size.
                        Thread.Sleep(300);
                        acadApp.WindowTop = screenBounds.Top;
                        acadApp.WindowLeft = autoCadWidth;
                        acadApp.Width = screenWidth - autoCadWidth;
                        acadApp.Height = screenHeight;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("AutoCAD arrangement failed: " + ex.Message);
                    }
                }
            }
            else
            {
                this.Top = screenBounds.Top;
                // In right mode, using the 1920 example, the form's Left is 1920 - 524 = 1396, and
                // the other window starts at the working area's left edge.
                this.Left = screenBounds.Right - autoCadWidth;
                this.Width = autoCadWidth;
                this.Height = screenHeight;

                if (acadInstance.AcadApp != null)
                {
                    try
                    {
                        dynamic acadApp = acadInstance.AcadApp;
                        IntPtr hwnd = (IntPtr)acadApp.HWND;
                        ShowWindow(hwnd, 9);
                        Thread.Sleep(300);
                        acadApp.WindowTop = screenBounds.Top;
                        acadApp.WindowLeft = screenBounds.Left;
                        acadApp.Width = screenWidth - autoCadWidth;
                        acadApp.Height = screenHeight;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("AutoCAD arrangement failed: " + ex.Message);
                    }
                }
            }

            // Flipped after arranging, so the next click places the form on the other side.
            _isLeft = !_isLeft;
        }
    }
}
