/*
 * A modal dialog for picking a device type string and a ConnectionType from two touch-sized
 * drop-down lists. InitializeComponent lays the controls out top-down with a running y offset,
 * preselects the first entry of each list and sets up OK and Cancel as the accept and cancel
 * buttons. When the dialog closes with OK, OnFormClosing copies the choices into
 * SelectedDeviceType and SelectedConnectionType. Callers should read those properties only after
 * ShowDialog returns OK.
 */
using System.Windows.Forms;
using System.Drawing;

namespace TelteVio.Devices
{
    public class AddDeviceDialog : Form
    {
        private ComboBox cmbDeviceType;
        private ComboBox cmbConnectionType;

        public ConnectionType SelectedConnectionType { get; private set; }
        public string SelectedDeviceType { get; private set; }

        public AddDeviceDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Size = new Size(500, 300);
            this.Text = "Добавить устройство";
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Font = new Font("Segoe UI", 14, FontStyle.Regular);

            // Увеличиваем отступы и размеры для более читаемых контролов
            int yPos = 20;
            int verticalSpacing = 65; // Увеличиваем расстояние между элементами
            int labelWidth = 180;     // Увеличиваем ширину меток
            int comboWidth = 250;     // Увеличиваем ширину комбобоксов
            int controlHeight = 45;   // Увеличиваем высоту контролов для touch

            // Тип устройства - увеличиваем шрифт
            Label lblDeviceType = new Label
            {
                Text = "Тип устройства:",
                Location = new Point(20, yPos),
                Size = new Size(labelWidth, controlHeight),
                Font = new Font("Segoe UI", 14, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleLeft
            };

            cmbDeviceType = new ComboBox
            {
                Location = new Point(20 + labelWidth + 10, yPos),
                Size = new Size(comboWidth, controlHeight),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 14, FontStyle.Regular)
            };
            cmbDeviceType.Items.AddRange(new object[] { "TotalStation", "GNSS", "RTK", "INS" });

            yPos += verticalSpacing;

            // Тип подключения - увеличиваем шрифт
            Label lblConnection = new Label
            {
                Text = "Тип подключения:",
                Location = new Point(20, yPos),
                Size = new Size(labelWidth, controlHeight),
                Font = new Font("Segoe UI", 14, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleLeft
            };

            cmbConnectionType = new ComboBox
            {
                Location = new Point(20 + labelWidth + 10, yPos),
                Size = new Size(comboWidth, controlHeight),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 14, FontStyle.Regular)
            };
            cmbConnectionType.Items.AddRange(new object[] {
        ConnectionType.BluetoothClassic,
        ConnectionType.Serial,
        ConnectionType.TcpIp,
        ConnectionType.NTRIP
    });

            yPos += verticalSpacing + 10; // Дополнительный отступ перед кнопками

            // Кнопки - увеличиваем размер для touch
            int buttonWidth = 120;
            int buttonHeight = 50;
            int buttonSpacing = 20;

            // Вычисляем общую ширину кнопок с отступом между ними
            int totalButtonsWidth = buttonWidth * 2 + buttonSpacing;

            // Вычисляем стартовую позицию для горизонтального центрирования кнопок
            int startX = (this.ClientSize.Width - totalButtonsWidth) / 2;

            Button btnOK = new Button
            {
                Text = "OK",
                Location = new Point(startX, yPos),
                Size = new Size(buttonWidth, buttonHeight),
                DialogResult = DialogResult.OK,
                Font = new Font("Segoe UI", 14, FontStyle.Regular),
                UseMnemonic = false
            };

            Button btnCancel = new Button
            {
                Text = "Отмена",
                Location = new Point(startX + buttonWidth + buttonSpacing, yPos),
                Size = new Size(buttonWidth, buttonHeight),
                DialogResult = DialogResult.Cancel,
                Font = new Font("Segoe UI", 14, FontStyle.Regular),
                UseMnemonic = false
            };

            this.Controls.AddRange(new Control[] {
        lblDeviceType, cmbDeviceType,
        lblConnection, cmbConnectionType,
        btnOK, btnCancel
    });

            // Устанавливаем значения по умолчанию
            cmbDeviceType.SelectedIndex = 0;
            cmbConnectionType.SelectedIndex = 0;

            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;

            // 🔥 НАСТРОЙКИ ДЛЯ TOUCH - Make dropdowns more touch-friendly
            ConfigureForTouch();
        }

        private void ConfigureForTouch()
        {
            // Увеличиваем область кликабельности для кнопок и ComboBox
            foreach (Control control in this.Controls)
            {
                if (control is Button btn)
                {
                    btn.Padding = new Padding(10); // Больше отступ для touch
                }
                else if (control is ComboBox cmb)
                {
                    cmb.DropDownHeight = 300; // Больше высота выпадающего списка
                }
            }

            // Двойная буферизация и масштабирование по DPI
            this.DoubleBuffered = true;
            this.AutoScaleMode = AutoScaleMode.Dpi;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                // If either list has no selection, the close is cancelled and the dialog stays
                // open for the user to correct it.
                if (cmbDeviceType.SelectedItem == null || cmbConnectionType.SelectedItem == null)
                {
                    MessageBox.Show("Пожалуйста, выберите тип устройства и тип подключения.",
                                  "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                    return;
                }

                SelectedDeviceType = cmbDeviceType.SelectedItem.ToString();
                // A direct cast works here because this list holds ConnectionType values, not
                // their text.
                SelectedConnectionType = (ConnectionType)cmbConnectionType.SelectedItem;
            }

            base.OnFormClosing(e);
        }
    }
}
