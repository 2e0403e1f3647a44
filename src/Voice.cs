/*
 * Drives hands-free dictation into a text box. While running, it keeps the form and box focused,
 * sends Win+H to open Windows voice typing, and hands each burst of dictated text to a TextParser.
 * Three System.Timers timers fire on thread-pool threads and share isRunning and
 * lastTextChangeTime with the UI event handlers, so control access goes through mainForm.Invoke.
 * Handlers do nothing until Start is called. Stop ends the session, and Dispose releases the
 * timers and detaches the box handlers.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using Timer = System.Timers.Timer;
using WindowsInput;
using WindowsInput.Native;

namespace TelteVio
{
    public class Voice : IDisposable
    {
        /// <summary>
        /// Makes the invariant culture the default for the process's threads; this runs once,
        /// before the first Voice is created.
        /// </summary>
        static Voice()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        }

        // Интервалы (в миллисекундах)
        private const int silenceInterval = 20000; // 20 секунд тишины
        private const int doublePressInterval = 500; // 0.5 секунды между нажатиями

        private readonly TextBox textBox;
        public readonly RadioButton radioButton;
        private readonly MainForm mainForm;
        private readonly InputSimulator simulator;
        private readonly TextParser textParser;

        private readonly Timer silenceTimer;
        private readonly Timer parseTimer;
        private readonly Timer focusLostTimer;
        /// <summary>
        /// Set only by Start and Stop. Every handler checks it first, because timer callbacks and
        /// UI events can still arrive after Stop.
        /// </summary>
        private bool isRunning;
        private string lastText = string.Empty;
        /// <summary>
        /// Reset by text changes, focus changes and restarts; the silence check measures 20 seconds
        /// from it.
        /// </summary>
        private DateTime lastTextChangeTime = DateTime.Now;

        public RadioButton RadioButton => radioButton;
        public Timer FocusLostTimer => focusLostTimer;

        public bool IsRunning => isRunning;

        public Voice(TextBox textBox, RadioButton radioButton, MainForm mainForm)
        {
            this.textBox = textBox ?? throw new ArgumentNullException(nameof(textBox));
            this.radioButton = radioButton ?? throw new ArgumentNullException(nameof(radioButton));
            this.mainForm = mainForm ?? throw new ArgumentNullException(nameof(mainForm));

            simulator = new InputSimulator();
            textParser = new TextParser(mainForm);
            // silenceTimer ticks every second while running. parseTimer and focusLostTimer are
            // one-shot delays that events restart.
            silenceTimer = new Timer(1000) { AutoReset = true };
            parseTimer = new Timer(500) { AutoReset = false };
            focusLostTimer = new Timer(1000) { AutoReset = false };

            silenceTimer.Elapsed += SilenceTimer_Elapsed;
            parseTimer.Elapsed += ParseTimer_Elapsed;
            focusLostTimer.Elapsed += FocusLostTimer_Elapsed;

            // Подписываемся на событие загрузки формы
            mainForm.Load += (s, e) =>
            {
                textBox.TextChanged += TextBox_TextChanged;
                textBox.Enter += TextBox_Enter;
                textBox.Leave += TextBox_Leave;
            };

            // Также подпишемся при создании handle
            textBox.HandleCreated += (s, e) =>
            {
                // If HandleCreated arrives off the UI thread, the subscription is marshalled to
                // it.
                if (textBox.InvokeRequired)
                {
                    textBox.BeginInvoke(new Action(() => SubscribeToTextBoxEvents()));
                }
                else
                {
                    SubscribeToTextBoxEvents();
                }
            };

            // Если handle уже создан, подпишемся сразу
            if (textBox.IsHandleCreated)
            {
                SubscribeToTextBoxEvents();
            }
        }

        /// <summary>
        /// Detaching first means a repeated call leaves one copy of each handler instead of adding
        /// another.
        /// </summary>
        private void SubscribeToTextBoxEvents()
        {
            textBox.TextChanged -= TextBox_TextChanged;
            textBox.Enter -= TextBox_Enter;
            textBox.Leave -= TextBox_Leave;

            textBox.TextChanged += TextBox_TextChanged;
            textBox.Enter += TextBox_Enter;
            textBox.Leave += TextBox_Leave;
        }

        public void Start()
        {
            if (isRunning) return;

            isRunning = true;

            silenceTimer.Start();
            // Runs after isRunning is set, because RestartVoiceInput returns early while it is
            // false.
            RestartVoiceInput();
            UpdateButtonColor(Color.Red);
        }

        public void Stop()
        {
            if (!isRunning) return;

            isRunning = false;
            silenceTimer.Stop();
            parseTimer.Stop();
            focusLostTimer.Stop();
            // Restores the idle colour by copying Button38's ForeColor.
            UpdateButtonColor(mainForm.Button38.ForeColor);
        }

        public void RestartVoiceInput()
        {
            if (!isRunning) return;

            lastTextChangeTime = DateTime.Now;

            // Invoke blocks the calling timer thread until the UI thread has focused the box and
            // sent the keystroke.
            mainForm.Invoke(new Action(() =>
            {
                if (!mainForm.ContainsFocus)
                {
                    mainForm.Activate();
                }
                textBox.Focus();
                // Win+H opens Windows voice typing, which writes into the focused text box.
                simulator.Keyboard.ModifiedKeyStroke(VirtualKeyCode.LWIN, VirtualKeyCode.VK_H);
            }));
        }

        private void UpdateButtonColor(Color color)
        {
            mainForm.Invoke(new Action(() => mainForm.voice_color(color)));
        }

        private void UpdateButtonFocus()
        {
            mainForm.Invoke(new Action(() => mainForm.voice_focus()));
        }

        private void SilenceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!isRunning) return;

            // Example: with the last change at 0 s, the one-second ticks see 19 s and then 20 s.
            // At 20 s the timestamp is reset and the focus action runs, so it repeats at most once
            // per 20 s of quiet.
            if ((DateTime.Now - lastTextChangeTime).TotalMilliseconds >= silenceInterval)
            {
                lastTextChangeTime = DateTime.Now;
                HandleDoubleKeyPress();
            }
        }

        private void ParseTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!isRunning) return;

            string textToParse = string.Empty;

            try
            {
                // Reading and clearing happen together on the UI thread. Clearing raises
                // TextChanged again, which restarts the timer, and that next tick finds the box
                // empty and does nothing.
                mainForm.Invoke(new Action(() =>
                {
                    textToParse = textBox.Text;
                    if (!string.IsNullOrEmpty(textToParse))
                    {
                        textBox.Text = string.Empty;
                    }
                }));

                if (!string.IsNullOrEmpty(textToParse))
                {
                    // Parsing runs on the timer thread, outside the Invoke, so the UI is not held
                    // while TextParser works.
                    textParser.Parse(textToParse);
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console, and the session keeps running.
                Console.WriteLine("Parse error: " + ex.Message);
            }
        }

        private void FocusLostTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Console.WriteLine("************** Потеря фокуса *******************");
            if (!isRunning) return;

            RestartVoiceInput();
        }

        /// <summary>
        /// Only asks the form to run voice_focus on the UI thread; it sends no keys itself.
        /// </summary>
        private void HandleDoubleKeyPress()
        {
            if (!isRunning) return;

            mainForm.Invoke(new Action(() =>
            {
                UpdateButtonFocus();
            }));
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            if (!isRunning) return;

            lastText = textBox.Text;
            lastTextChangeTime = DateTime.Now;

            // Stop then Start restarts the 500 ms countdown, so parsing waits until the text has
            // been still for half a second. For example, changes at 0, 300 and 600 ms lead to one
            // parse at about 1100 ms.
            parseTimer.Stop();
            parseTimer.Start();
        }

        private void TextBox_Enter(object sender, EventArgs e)
        {
            if (!isRunning) return;
            lastTextChangeTime = DateTime.Now;
        }

        private void TextBox_Leave(object sender, EventArgs e)
        {
            if (!isRunning) return;

            lastTextChangeTime = DateTime.Now;

            // A checked radio button ends the session when the box loses focus. Otherwise
            // RestartVoiceInput runs one second later to refocus the box and reopen voice typing,
            // and leaving again within that second pushes the delay back.
            if (radioButton.Checked)
            {
                Stop();
            }
            else
            {
                focusLostTimer.Stop();
                focusLostTimer.Start();
            }
        }

        /// <summary>
        /// Disposing the timers first stops further callbacks. The handlers are then removed on the
        /// UI thread through Invoke, which needs the form's handle to still exist.
        /// </summary>
        public void Dispose()
        {
            silenceTimer?.Dispose();
            parseTimer?.Dispose();
            focusLostTimer?.Dispose();

            mainForm.Invoke(new Action(() =>
            {
                textBox.TextChanged -= TextBox_TextChanged;
                textBox.Enter -= TextBox_Enter;
                textBox.Leave -= TextBox_Leave;
            }));
        }
    }
}
