/*
 * Handles a set of MainForm UI events. Survey buttons forward to the survey object's asynchronous
 * calls, and single IMU and antenna-height windows are opened or brought forward. Selected tabs of
 * TabControl2 can be renamed by right click or by an 800 ms left-button hold, the laser is toggled
 * through the current GNSS receiver, the wait cursor can be set from any thread, and update checks
 * are started. The antenna-height flow spans two handlers: the checkbox handler creates the window
 * and disables the checkbox, and the window's FormClosed handler reads its result, sets imuison
 * and TextBox14, and re-enables the checkbox.
 */
using DotSpatial.Projections;
using MaxRev.Gdal.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using System.Threading;
using System.Windows.Forms;
using WindowsInput;
using WindowsInput.Native;
using Action = System.Action;

namespace TelteVio
{
    public partial class MainForm : Form
    {
        private void tableLayoutPanel19_Paint(object sender, PaintEventArgs e)
        {

        }

        private async void button27_Click(object sender, EventArgs e)
        {
            // Passes 1 to PICKAUTO, while button20 below passes 0 to the same call.
            await survey.PICKAUTO(1);
        }

        private async void button20_Click(object sender, EventArgs e)
        {            
            await survey.PICKAUTO(0);
        }

        private async void top_view_Click(object sender, EventArgs e)
        {
            await survey.SetTopView();
        }

        private void RadioButton6_Click(object sender, EventArgs e)
        {
            if (!RadioButton6.Focused) return;   // реагируем только на реальный клик
            // At most one window is kept in imuGlasForm: a null or disposed reference builds a new
            // one, and the FormClosed lambda clears the field so the next click creates a fresh
            // instance instead of touching a disposed form.
            if (imuGlasForm == null || imuGlasForm.IsDisposed)
            {
                imuGlasForm = new WitM_BLE(this);
                // при закрытии формы обнуляем переменную, чтобы можно было оконтрить заново
                imuGlasForm.FormClosed += (s, args) => imuGlasForm = null;
                imuGlasForm.Show();
            }
            else
            {
                imuGlasForm.Show();      // покажет, если вдруг спрятана
                imuGlasForm.Activate();  // и выведет на передний план
            }
        }

        /// <summary>
        /// Wires handlers on TabControl2 for the six listed pages. A right button opens the rename
        /// dialog at once, and a left button starts the timer, which releasing or leaving the
        /// control before 800 ms cancels. clickLocation and isLongPressActive are captured locals
        /// shared by all four lambdas, and each call to this method adds another timer and another
        /// set of handlers.
        /// </summary>
        private void InitializeTabEditing()
        {
            if (TabControl2 == null) return;

            // Страницы, для которых включены действия
            var editableTabs = new[]
            {
                TabPage5,
                TabPage6,
                TabPage7,
                TabPage9,
                TabPage11,
                TabPage12
            };

            // Таймер для долгого нажатия
            var longPressTimer = new System.Windows.Forms.Timer();
            longPressTimer.Interval = 800; // 800 мс для долгого нажатия

            Point clickLocation = Point.Empty;
            bool isLongPressActive = false;

            TabControl2.MouseDown += (s, e) =>
            {
                if (e.Button == MouseButtons.Right || e.Button == MouseButtons.Left)
                {
                    for (int i = 0; i < TabControl2.TabCount; i++)
                    {
                        var tab = TabControl2.TabPages[i];
                        // Headers of pages not in editableTabs are skipped, so clicks on them
                        // start nothing.
                        if (!editableTabs.Contains(tab)) continue;

                        Rectangle rect = TabControl2.GetTabRect(i);
                        if (rect.Contains(e.Location))
                        {
                            if (e.Button == MouseButtons.Right)
                            {
                                // Правая кнопка - мгновенное редактирование (как раньше)
                                ShowEditTabDialog(tab);
                            }
                            else if (e.Button == MouseButtons.Left)
                            {
                                // Левая кнопка - запускаем таймер долгого нажатия
                                clickLocation = e.Location;
                                longPressTimer.Start();
                                isLongPressActive = true;
                            }
                            break;
                        }
                    }
                }
            };

            // Сбрасываем таймер если отпустили кнопку мыши
            TabControl2.MouseUp += (s, e) =>
            {
                if (isLongPressActive)
                {
                    longPressTimer.Stop();
                    isLongPressActive = false;
                }
            };

            // Сбрасываем таймер если вышли за пределы панели
            TabControl2.MouseLeave += (s, e) =>
            {
                if (isLongPressActive)
                {
                    longPressTimer.Stop();
                    isLongPressActive = false;
                }
            };

            // Обработчик долгого нажатия
            longPressTimer.Tick += (s, e) =>
            {
                // Stopping first makes a hold fire once; a WinForms timer keeps ticking during the
                // modal dialog, so without this the dialog would reopen every 800 ms.
                longPressTimer.Stop();
                isLongPressActive = false;

                // Находим вкладку по координатам долгого нажатия
                for (int i = 0; i < TabControl2.TabCount; i++)
                {
                    var tab = TabControl2.TabPages[i];
                    if (!editableTabs.Contains(tab)) continue;

                    Rectangle rect = TabControl2.GetTabRect(i);
                    if (rect.Contains(clickLocation))
                    {
                        ShowEditTabDialog(tab);
                        break;
                    }
                }
            };
        }

        /// <summary>
        /// Builds a fresh modal dialog on each call and disposes it through the using block. The
        /// tab text changes only on OK, chosen by the button or by Enter through AcceptButton.
        /// Cancel, Escape or closing the window keep the old title, and an empty text is applied as
        /// given.
        /// </summary>
        private void ShowEditTabDialog(TabPage tabPage)
        {
            if (tabPage == null) return;

            using (Form form = new Form())
            {
                form.Text = "Редактирование названия вкладки";
                form.Width = 600;
                form.Height = 300;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MaximizeBox = false;
                form.MinimizeBox = false;

                var font = new Font("Segoe UI", 22F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));

                TextBox textBox = new TextBox()
                {
                    Text = tabPage.Text,
                    Width = 540,
                    Height = 60,
                    Top = 40,
                    Left = 20,
                    Font = font,
                    TextAlign = HorizontalAlignment.Center
                };

                Button okButton = new Button()
                {
                    Text = "OK",
                    Top = 140,
                    Left = 180,
                    Width = 150,
                    Height = 60,
                    Font = font
                };

                Button cancelButton = new Button()
                {
                    Text = "Отмена",
                    Top = 140,
                    Left = 350,
                    Width = 150,
                    Height = 60,
                    Font = font
                };

                // Setting DialogResult on a modal form closes it and becomes the value ShowDialog
                // returns.
                okButton.Click += (s, e) => { form.DialogResult = DialogResult.OK; };
                cancelButton.Click += (s, e) => { form.DialogResult = DialogResult.Cancel; };

                form.Controls.AddRange(new Control[] { textBox, okButton, cancelButton });
                form.AcceptButton = okButton;
                form.CancelButton = cancelButton;

                // Selecting all of the current title lets typing replace it outright.
                textBox.SelectAll();
                textBox.Focus();

                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    tabPage.Text = textBox.Text;
                }
            }
        }

        /// <summary>
        /// Invoke blocks the calling thread until the UI thread has run the same method with the
        /// same flag.
        /// </summary>
        public void WaitCursor(bool istrue)
        {
            // Если не GUI‑тред — перепрыгиваем
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<bool>(WaitCursor), istrue);
                return;
            }
            if (istrue)
            {
                // Cursor.Current changes the pointer immediately, and this.Cursor keeps it while
                // the pointer is over this form.
                Cursor.Current = Cursors.WaitCursor;
                this.Cursor = Cursors.WaitCursor;
            }
            else
            {
                Cursor.Current = Cursors.Default;
                this.Cursor = Cursors.Default;
            }
        }

        private async void imu_pole_chek_CheckedChanged(object sender, EventArgs e)
        {

            if (imu_pole_chek.Checked)
            {

                // If a height window already exists, it is brought forward and the box is
                // unchecked again. That unchecking re-enters this handler through the else branch,
                // which closes that same window.
                if (antennaHeightForm != null && !antennaHeightForm.IsDisposed)
                {
                    antennaHeightForm.Activate();
                    imu_pole_chek.Checked = false;
                    return;
                }

                // The default height of 1.8 is kept when TextBox14 does not parse. With the
                // invariant culture and NumberStyles.Any, "1.75" reads as 1.75, but "1,75" treats
                // the comma as a group separator and reads as 175.
                double h = 1.8;
                if (double.TryParse(TextBox14.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out var h1)) h = h1;


                antennaHeightForm = new INS_AntennaHeight(h, CurrentGNSS);
                antennaHeightForm.FormClosed += AntennaHeightForm_FormClosed;

                // The checkbox stays disabled until AntennaHeightForm_FormClosed re-enables it, so
                // it cannot be toggled while the window is open.
                BlockUiWhileSetting();

                // Show is modeless and returns at once, so the chosen height is applied later in
                // AntennaHeightForm_FormClosed.
                antennaHeightForm.Show();

                TextBox14.Enabled = true;



            }
            else
            {
                // Unchecking drops the IMU pole mode, unlocks manual height entry and closes any
                // open height window.
                imuison = false;
                TextBox14.Enabled = true;
                if (antennaHeightForm != null && !antennaHeightForm.IsDisposed) {
                    antennaHeightForm.Close();
                }

            }

        }

        private void AntennaHeightForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            var form = sender as INS_AntennaHeight;
            // Only an OK result applies the height: imuison becomes true, TextBox14 takes
            // AntennaHeight in invariant format and is locked. Any other close unchecks the box,
            // which runs the CheckedChanged else branch, and resets imuison.
            if (form != null && form.DialogResult == DialogResult.OK)
            {
                imuison = true;
                var H = form.AntennaHeight;
                TextBox14.Text = H.ToString(CultureInfo.InvariantCulture);
                TextBox14.Enabled = false;
            }
            else
            {
                imu_pole_chek.Checked = false;
                imuison = false;
                TextBox14.Enabled = true;
            }
            UnblockUiAfterSetting();
            antennaHeightForm = null; // очищаем ссылку после закрытия
        }

        private void BlockUiWhileSetting()
        {
            imu_pole_chek.Enabled = false;
        }

        private void UnblockUiAfterSetting()
        {
            imu_pole_chek.Enabled = true;
            // разблокируем то, что блокировали выше
        }

        private void checkBox6_CheckedChanged_1(object sender, EventArgs e)
        {

        }

        public bool relief_ison()
        {
            if (checkBox6.Checked)
            {


                return true;
            }
            else
            {

                return false;
            }
        }

        public void button93_Click(object sender, EventArgs e)
        {
       
            // Sets the survey's autosurv_ison flag and turns the button red before calling surv
            // with the stored oldCode and oldAtribute.
            survey.autosurv_ison = true;
            button93.ForeColor = Color.Red;

            surv(oldCode, oldAtribute);
        }

        private async void laser_chek_CheckedChanged(object sender, EventArgs e)
        {
            // laserison follows the checkbox in every mode, but the receiver is commanded only
            // when GNSS_rb is selected.
            if (laser_chek.Checked)
                laserison = true;
            else
                laserison = false;

            if (GNSS_rb.Checked)
            {
                if (laser_chek.Checked)
                {
                    // A failure of Laser_ON or Laser_OFF is only logged, and the checkbox and
                    // laserison keep their new state.
                    try
                    {
                        await CurrentGNSS.Laser_ON();
                        LogEvent($"Измерение Лазером запущено");

                    }
                    catch (Exception ex)
                    {
                        LogEvent($"Ошибка измерения Лазером: {ex.Message}");
                    }
                }
                else
                {
                    try
                    {
                        await CurrentGNSS.Laser_OFF();
                        LogEvent($"Измерение Лазером остановлено");

                    }
                    catch (Exception ex)
                    {
                        LogEvent($"Ошибка измерения Лазером: {ex.Message}");
                    }
                }
            }
        }

        private void InitializeUpdater()
        {
            // The title shows _currentVersion, the same value passed to UpdateManager on the next
            // line.
            this.Text = $"TelteVio {_currentVersion}";


            _updateManager = new UpdateManager("http://updates.example/updates/update.xml", _currentVersion);
        }

        private async void button94_Click(object sender, EventArgs e)
        {
            // The button stays disabled during the await, so repeated clicks cannot start
            // overlapping checks.
            button94.Enabled = false;
            LogEvent("Проверка обновлений...");

            await _updateManager.CheckForUpdatesAsync();

            button94.Enabled = true;
            LogEvent("Готово");
        }

        private void ComboBox1_SelectedIndexChanged_1(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose call, not from a
            // finalizer; base.Dispose then releases the form's own resources in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
