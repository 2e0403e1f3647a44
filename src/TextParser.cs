/*
 * Turns a recognized voice phrase into actions on the main form. In command mode it looks for the
 * wake word "вера" or "vera" and splits the words after it on single spaces. The first word then
 * picks one of many actions: form button handlers, checkbox and combo-box settings, drawing save
 * and open, total-station serial messages, audio cues and spoken feedback. In office mode, chosen
 * by the form's Office checkbox, no wake word is needed and the whole phrase goes to the form's
 * survey routine as a code followed by an attribute. Most UI actions go through Control.Invoke, so
 * they run on the form's UI thread while the caller waits.
 */
using System;
using System.IO;
using System.Speech.Synthesis;
using System.Windows.Forms;
using System.Globalization;     

namespace TelteVio
{
    /// <summary>
    /// Keeps no parsing state between calls; each Parse call works only on its argument and on the
    /// form the parser was built with.
    /// </summary>
    public class TextParser
    {
        /// <summary>
        /// Form whose controls, handlers and public fields every command reads or changes; the
        /// constructor assigns it and nothing in this class replaces it.
        /// </summary>
        private MainForm mainForm;

        /// <summary>
        /// Runs once, before the first TextParser is built. It makes the invariant culture the
        /// default for threads in the process that have not set their own, so on those threads
        /// double.TryParse in the height command reads a period as the decimal separator.
        /// </summary>
        static TextParser()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// A null form makes the first Parse call fail when it reads the Office checkbox.
        /// </summary>
        public TextParser(MainForm mainForm)
        {
            this.mainForm = mainForm;
        }

        /// <summary>
        /// Lowercases the whole phrase first, which is why every case label below is written in
        /// lower case, then branches on the Office checkbox. Null text throws at ToLower.
        /// </summary>
        public void Parse(string text)
        {
            text = text.ToLower();
            // Office unchecked selects command mode, which needs the wake word; checked selects
            // office mode in the else branch.
            if ( !mainForm.Office.Checked)
            {
            
            // The wake word and its Latin spelling; only the text after the first occurrence of
            // each is treated as a command.
            string commonCommand = "вера";
            string translit = "vera";


            string vera = "";
            string vera_translit = "";
            // For "ок вера вправо вправо" the index is 3, and the text after the four wake-word
            // letters, trimmed, is "вправо вправо".
            int commonCommandIndex = text.IndexOf(commonCommand);
            if (commonCommandIndex != -1)
            {
                vera = text.Substring(commonCommandIndex + commonCommand.Length).Trim();
            }

            commonCommandIndex = text.IndexOf(translit);
            if (commonCommandIndex != -1)
            {
                vera_translit = text.Substring(commonCommandIndex + translit.Length).Trim();
            }

            // When both wake words are heard, the Latin one wins because it is assigned second;
            // when neither is heard, text1 stays empty.
            string text1 = "";
            if (!string.IsNullOrEmpty(vera))
            {
                text1 = vera.Trim();
            }

            if (!string.IsNullOrEmpty(vera_translit))
            {
                text1 = vera_translit.Trim();
            }


            // Splitting on single spaces keeps empty entries for doubled spaces, and those match
            // no label. An empty text1 splits into one empty word, so textl[0] always exists and
            // the switch ends without any action.
            string[] textl = text1.Split(' ');

            // One synthesizer per Parse call, disposed when the switch ends. Its Speak calls are
            // synchronous, so the calling thread waits until each phrase has been spoken.
            using (var speechSynthesizer = new SpeechSynthesizer())
            {


                // Only the first word picks the command; later words serve as repeat counts,
                // arguments or file names, depending on the case.
                switch (textl[0])
                {
                    // A stop word ends the command without doing anything.
                    case "остановить":
                    case "cancel":
                        break;
                    case "отмени":
                    case "отменить":
                    case "отмена":
                    case "undo":
                        // Invoke runs the handler on the form's UI thread and waits for it;
                        // handlers get a null sender and empty event arguments.
                        mainForm.Invoke((MethodInvoker)(() => { mainForm.Button47_Click(null, EventArgs.Empty); }));
                        
                        break;
                    case "вернуть":
                    case "redo":
                    mainForm.Invoke((MethodInvoker)(() => { mainForm.Button46_Click(null, EventArgs.Empty); }));
                        break;
                

                    case "вправо":
                    case "право":
                    case "вправа":
                    case "права":
                    case "right":

                        // Each right word anywhere in the phrase, the first included, fires the
                        // handler once. "вправо вправо вправо" clicks three times, while words for
                        // other directions are skipped.
                        for (int i = 0; i < textl.Length; i++)
                    {
                        if (textl[i] == "вправо" || textl[i] == "право" ||
                            textl[i] == "вправа" || textl[i] == "права" ||
                            textl[i] == "right")
                        {
                            mainForm.Invoke((MethodInvoker)(() => { mainForm.Button31_Click(null, EventArgs.Empty); }));

                        }
                    }
                    break;
                    case "влево":
                    case "лево":
                    case "влева":
                    case "лева":
                    case "left":

                        // Same counting as the right case: every left word, in any position, adds
                        // one click.
                        for (int i = 0; i < textl.Length; i++)
                    {
                        if (textl[i] == "влево" || textl[i] == "лево" ||
                            textl[i] == "влева" || textl[i] == "лева" ||
                            textl[i] == "left")
                        {
                            mainForm.Invoke((MethodInvoker)(() => { mainForm.Button29_Click(null, EventArgs.Empty); }));

                        }
                    }
                    break;
                    case "вверх":
                    case "верх":
                    case "up":

                    // Each up word adds one call to Button28_Click.
                    for (int i = 0; i < textl.Length; i++)
                    {
                        if (textl[i] == "вверх" || textl[i] == "верх" ||
                            textl[i] == "up")
                        {
                            mainForm.Invoke((MethodInvoker)(() => { mainForm.Button28_Click(null, EventArgs.Empty); }));

                        }
                    }
                    break;

                    case "низ":
                    case "вниз":
                    case "down":

                        // Each down word adds one call to Button32_Click.
                        for (int i = 0; i < textl.Length; i++)
                    {
                        if (textl[i] == "вниз" || textl[i] == "низ" || textl[i] == "down")
                        {
                            mainForm.Invoke((MethodInvoker)(() => { mainForm.Button32_Click(null, EventArgs.Empty); }));

                        }
                    }
                    break;

                    case "центр":
                    case "вцентр":
                    case "center":

                        // Only sets checkBox2; unlike the stake command, no button handler is
                        // called afterwards.
                        mainForm.Invoke((MethodInvoker)(() => { mainForm.checkBox2.Checked = true; }));

                    break;

                case "старт":
                    case "start":
                        mainForm.Invoke((MethodInvoker)(() => { mainForm.Button26_Click(null, EventArgs.Empty); }));
                        break;
                    case "стоп":
                    case "cтап":
                    case "stop":
                        mainForm.Invoke((MethodInvoker)(() => { mainForm.Button25_Click(null, EventArgs.Empty); }));
                        break;
                    case "создать":
                    case "саздать":
                    case "create":
                        mainForm.Invoke((MethodInvoker)(() => { mainForm.Button34_Click(null, EventArgs.Empty); }));
                        break;
                    case "сохранить":
                    case "сахранить":
                    case "save":
                        // Drawings are kept under the roaming application-data folder in
                        // TelteVio\Project, and .dwg is appended to the spoken name.
                        var savePath1 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        var savePath = Path.Combine(savePath1, "TelteVio", "Project");
                        // Only "сохранить как" or "save as" takes a name. For "сохранить как план"
                        // the offset is 9 + 3 + 1 = 13, which leaves " план". Trim gives "план",
                        // and the drawing is saved to ...\TelteVio\Project\план.dwg. Any words
                        // after the name stay part of it.
                        if (textl.Length > 1 && (textl[1] == "как" || textl[1] == "as"))
                        {
                            // Извлекаем имя файла после "сохранить как"
                            string filename = text1.Substring(textl[0].Length + textl[1].Length + 1).Trim();


                            // With nothing after "as", nothing is saved and nothing is spoken.
                            if (!string.IsNullOrEmpty(filename))
                            {
                                var currentFilePath = Path.Combine(savePath, filename + ".dwg");
                                // Called directly on the parsing thread rather than through
                                // Invoke; the name is then read back aloud.
                                mainForm.survey.command_SaveDrawing_Name(currentFilePath);
                                speechSynthesizer.Speak(filename);
                            }
                        }
                        else
                        {
                            // Если команда не "сохранить как", выполняем обычное сохранение
                            mainForm.Invoke((MethodInvoker)(() => { mainForm.Button37_Click(null, EventArgs.Empty); }));
                        }
                        break;
                case "открыть":
                    case "open":

                        string filenam;

                        // Everything after the first word and one space is the file name. "open
                        // plan 2" becomes "plan 2", which is looked up as
                        // ...\TelteVio\Project\plan 2.dwg.
                        filenam = text1.Substring(textl[0].Length).Trim();

                        // Uses the same folder and extension as save, so a name stored with "save
                        // as" opens with the same words.
                        var savepath1 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        var savepath = Path.Combine(savepath1, "TelteVio", "Project", filenam + ".dwg");

                        // Проверка на существование файла
                        if (!File.Exists(savepath))
                        {
                            // Only a spoken notice; no open call is made.
                            speechSynthesizer.Speak("файл не найден");
                        }
                        else
                        {
                            // Открываем чертёж из найденного файла
                            mainForm.survey.command_OpenDrawing_filename(savepath);

                            // Reading the name back tells the user which file was opened.
                            speechSynthesizer.Speak(filenam);
                        }
                        break;
                    case "ближе":
                    case "in":

                        // Every "ближе" or "in" word in the phrase adds one call to
                        // Button24_Click.
                        for (int i = 0; i < textl.Length; i++)
                    {
                        if (textl[i] == "ближе" || textl[i] == "in")
                        {
                            mainForm.Invoke((MethodInvoker)(() => { mainForm.Button24_Click(null, EventArgs.Empty); }));

                        }


                    }
                    break;
                    case "дальше":
                    case "out":

                        // Every "дальше" or "out" word in the phrase adds one call to
                        // Button23_Click.
                        for (int i = 0; i < textl.Length; i++)
                    {
                        if (textl[i] == "дальше" || textl[i] == "out")
                        {
                            mainForm.Invoke((MethodInvoker)(() => { mainForm.Button23_Click(null, EventArgs.Empty); }));
                        }


                    }
                    break;

                case "запись":
                    case "cапись":

                    case "запесь":
                    case "cапесь":
                    case "survey":





                    // A second word is either a stop word, which calls Button21_Click, or a point
                    // code. A bare survey word calls surv with an empty code and attribute.
                    if (textl.Length > 1)
                        {
                            string nextWord = textl[1].ToLower(); // Приводим к нижнему регистру для сравнения

                            if (nextWord == "stop" || nextWord == "стоп" || nextWord == "остановить")

                            {
                                mainForm.Invoke((MethodInvoker)(() => { mainForm.Button21_Click(null, EventArgs.Empty); }));
                            }
                            else
                            {

                                // Code is stored on the form before surv is called, so the form
                                // keeps it after this command.
                                mainForm.Code = textl[1];
                                // The attribute is everything after the first occurrence of the
                                // code in text1: "запись столб 1.5 м" gives the code "столб" and
                                // the attribute "1.5 м". With only a code, Atribute is not
                                // assigned here, so surv receives whatever value the form already
                                // held.
                                if (textl.Length > 2) { mainForm.Atribute = ExtractSubstringAfter(text1, textl[1]); }



                                // Both values are read from the form inside the UI-thread
                                // delegate.
                                mainForm.Invoke((MethodInvoker)(() => { mainForm.surv(mainForm.Code, mainForm.Atribute); }));
                            }
                        }
                        else mainForm.Invoke((MethodInvoker)(() => { mainForm.surv("",""); }));

                        break;

                    case "высота":
                    case "height":
                        // Each word after the first that parses as a double is applied and spoken,
                        // so several numbers are applied in turn. The original word is passed on,
                        // not the parsed value: "высота 1.8" sends "1.8".
                        if (textl.Length > 1)
                        {
                            for (int i = 1; i < textl.Length; i++)
                            {
                                double parsedValue;

                                if (double.TryParse(textl[i], out parsedValue))
                                {


                                    // GNSS_rb and TS_check are tested separately. With both
                                    // checked, the same value goes to TextBox14 and TextBox32;
                                    // with neither checked, it is only spoken.
                                    if (mainForm.GNSS_rb.Checked)
                                    {
                                        mainForm.TextBox14_update(textl[i]);
                                    }

                                    if (mainForm.TS_check.Checked)
                                    {
                                        mainForm.TextBox32_update(textl[i]);
                                    }

                                    speechSynthesizer.Speak(textl[i]);
                                }

                            }
                        }
                        break;


                    case "номер":
                    case "number":
                        if (textl.Length > 1)
                        {
                            // Only positive integers are taken: "номер 0" and "номер -3" do
                            // nothing, "номер 12" passes "12". The words "один" and "one" are
                            // accepted as 1. Several numbers are passed one after another.
                            for (int i = 1; i < textl.Length; i++)
                            {
                                int parsedNumber;

                                if (int.TryParse(textl[i], out parsedNumber))
                                {

                                    if (parsedNumber > 0)
                                    {
                                        mainForm.TextBox13_update(textl[i]);

                                        speechSynthesizer.Speak(textl[i]);
                                    }
                                }
                                else if (textl[i] == "один" || textl[i] == "one")
                                {
                                    mainForm.TextBox13_update("1");
                                    speechSynthesizer.Speak("1");
                                }
                            }
                        }
                        break;
                    case "решение":
                    case "решенее":
                    case "ришенее":
                    case "ришение":
                    case "solution":


                        // The y_fix.wav sound plays only when gps_solution is 4 or 15; every other
                        // value plays n_fix.wav.
                        var solutiongpsSound = "n_fix.wav";
                        if (mainForm.gps_solution == 4 || mainForm.gps_solution == 15)
                        {
                            solutiongpsSound = "y_fix.wav";
                        }
                        AudioPlayer.PlayAudioFile(solutiongpsSound);

                        break;

              case "закрыть":
                     case "сакрыть":
                    case "сокрыть":
                    case "close":
                    case "closed":

                        mainForm.Invoke((MethodInvoker)(() => { mainForm.Button42_Click(null, EventArgs.Empty); }));
                        break;
                    case "очистить":
                    case "отчистить":
                    case "чистить":
                    case "clear":
                        mainForm.Invoke((MethodInvoker)(() => { mainForm.Button38_Click(null, EventArgs.Empty); }));

                        break;
                        case "активный":
                    case "чертёж":
                    case "чертеж":
                    case "active":
                    case "drawing":
                    mainForm.Invoke((MethodInvoker)(() => { mainForm.Button44_Click_1(null, EventArgs.Empty); }));
                    break;

                    case "вынос":
                    case "разбивки":
                    case "разбивка":
                    case "stake":
                    // Scans every word. A point word sets checkBox2 and checkBox5 and the combo
                    // text "Точка"; a line word does the same with "Линия". If both kinds are
                    // spoken, the one later in the phrase wins, because the combo text is set
                    // last.
                    for (int i = 0; i < textl.Length; i++)
                    {
                        if (textl[i] == "точка" || textl[i] == "точки" || textl[i] == "точек" || textl[i] == "point" || textl[i] == "points")
                        {
                            mainForm.Invoke((MethodInvoker)(() => { mainForm.checkBox2.Checked = true; }));

                            mainForm.Invoke((MethodInvoker)(() => { mainForm.checkBox5.Checked = true; }));
                            mainForm.Invoke((MethodInvoker)(() => { mainForm.comboBox2.Text = "Точка"; }));
                        }

                        if (textl[i] == "линии" || textl[i] == "линий" || textl[i] == "line" || textl[i] == "lines")
                        {

                            mainForm.Invoke((MethodInvoker)(() => { mainForm.checkBox2.Checked = true; }));

                            mainForm.Invoke((MethodInvoker)(() => { mainForm.checkBox5.Checked = true; }));
                            mainForm.Invoke((MethodInvoker)(() => { mainForm.comboBox2.Text = "Линия"; }));
                        }




                    }
                    // Runs once after the scan, even when no point or line word was heard; in that
                    // case the combo keeps its previous text.
                    mainForm.Invoke((MethodInvoker)(() => { mainForm.Button22_Click(null, EventArgs.Empty); }));


                    break;




                case "вперёд":
                case "вперед":
                case "перёд":
                case "перед":

                case "forward":
                    // Stores the difference between the route angle and the current Z angle. A
                    // route angle of 1.2 and a current angle of 0.5 give a delta of 0.7. Both are
                    // read and the result written inside one UI-thread delegate.
                    mainForm.Invoke((MethodInvoker)(() => { mainForm.imu_glas_DeltaAngleZ = mainForm.way_angleRadians - mainForm.imu_glas_AngleZ; }));
                    break;


                        case "поиск":
                        case "search":


                            // Total-station commands are sent only when TS_check is checked;
                            // otherwise the words are ignored, with no spoken feedback.
                            if (mainForm.TS_check.Checked) { mainForm.Invoke((MethodInvoker)(() => { mainForm.serialTS.SendMessage("search_right"); })); }

                        break;
                    case "захват":
                    case "lock":


                        if (mainForm.TS_check.Checked) { mainForm.Invoke((MethodInvoker)(() => { mainForm.serialTS.SendMessage("LockState_on"); })); }
                        break;
                        case "слежение":
                        case "отслеживание":
                        case "tracking":


                        if (mainForm.TS_check.Checked) { mainForm.Invoke((MethodInvoker)(() => { mainForm.serialTS.SendMessage("auto_tracking"); })); }


                        break;

                    case "наведение":
                    case "наводнение":
                    case "adjust":

                        if (mainForm.TS_check.Checked) { mainForm.Invoke((MethodInvoker)(() => { mainForm.serialTS.SendMessage("fine_adjust"); })); }

                        break;
                    case "круг":
                    case "face":

                        if (mainForm.TS_check.Checked) { mainForm.Invoke((MethodInvoker)(() => { mainForm.serialTS.SendMessage("rotate_face"); })); }
                        break;
                        case "джойстик":
                    case "joystick":

                            // The whole sub-command parse runs inside one UI-thread delegate. The
                            // second word picks stop or a direction, and the third picks speed 1,
                            // 2 or 3, where "один" also means 1. A bare joystick word or an
                            // unknown second word sends nothing.
                            if (mainForm.TS_check.Checked)
                            {
                                mainForm.Invoke((MethodInvoker)(() =>
                                {
                                    if (textl.Length > 1)
                                    {
                                        switch (textl[1])
                                        {

                                            case "стоп":
                                            case "stop":
                                                // Any words after the stop word are ignored.
                                                mainForm.serialTS.SendMessage("stop_motor");

                                                break;

                                            case "вправо":
                                            case "право":
                                            case "вправа":
                                            case "права":
                                            case "right":
                                                // With no third word, motor_right1 is sent; an
                                                // unrecognized third word sends nothing. The other
                                                // three directions follow the same rule.
                                                if (textl.Length > 2)
                                                {
                                                    switch (textl[2])
                                                    {
                                                        case "1":
                                                        case "один":
                                                            mainForm.serialTS.SendMessage("motor_right1");
                                                            break;
                                                        case "2":
                                                            mainForm.serialTS.SendMessage("motor_right2");
                                                            break;
                                                        case "3":
                                                            mainForm.serialTS.SendMessage("motor_right3");
                                                            break;
                                                        default:

                                                            break;
                                                    }
                                                }


                                                else
                                                {
                                                    mainForm.serialTS.SendMessage("motor_right1");
                                                }


                                                break;

                                            case "влево":
                                            case "лево":
                                            case "влева":
                                            case "лева":

                                            case "left":
                                                if (textl.Length > 2)
                                                {
                                                    switch (textl[2])
                                                    {
                                                        case "1":
                                                        case "один":
                                                            mainForm.serialTS.SendMessage("motor_left1");
                                                            break;
                                                        case "2":
                                                            mainForm.serialTS.SendMessage("motor_left2");
                                                            break;
                                                        case "3":
                                                            mainForm.serialTS.SendMessage("motor_left3");
                                                            break;
                                                        default:

                                                            break;
                                                    }
                                                }


                                                else
                                                {
                                                    mainForm.serialTS.SendMessage("motor_left1");
                                                }

                                                break;

                                            case "вверх":
                                            case "верх":
                                            case "up":
                                                if (textl.Length > 2)
                                                {
                                                    switch (textl[2])
                                                    {
                                                        case "1":
                                                        case "один":
                                                            mainForm.serialTS.SendMessage("motor_up1");
                                                            break;
                                                        case "2":
                                                            mainForm.serialTS.SendMessage("motor_up2");
                                                            break;
                                                        case "3":
                                                            mainForm.serialTS.SendMessage("motor_up3");
                                                            break;
                                                        default:

                                                            break;
                                                    }
                                                }


                                                else
                                                {
                                                    mainForm.serialTS.SendMessage("motor_up1");
                                                }


                                                break;

                                            case "низ":
                                            case "вниз":
                                            case "down":
                                                if (textl.Length > 2)
                                                {
                                                    switch (textl[2])
                                                    {
                                                        case "1":
                                                        case "один":
                                                            mainForm.serialTS.SendMessage("motor_down1");
                                                            break;
                                                        case "2":
                                                            mainForm.serialTS.SendMessage("motor_down2");
                                                            break;
                                                        case "3":
                                                            mainForm.serialTS.SendMessage("motor_down3");
                                                            break;
                                                        default:

                                                            break;
                                                    }
                                                }


                                                else
                                                {
                                                    mainForm.serialTS.SendMessage("motor_down1");
                                                }
                                                break;

                                        }
                                    }


                                }));
                            }

                        break;

                    case "лазер":
                    case "laser":


                        if (mainForm.TS_check.Checked)
                        {
                            mainForm.Invoke((MethodInvoker)(() =>
                            {
                                // laser_on is the form's record of the laser state. Each spoken
                                // laser word sends the opposite message to the last one and flips
                                // the flag in the same UI-thread call.
                                if (mainForm.laser_on)
                                {
                                    mainForm.serialTS.SendMessage("laser_off");
                                    mainForm.laser_on = false; 
                                }
                                else
                                {
                                    mainForm.serialTS.SendMessage("laser_on");
                                     mainForm.laser_on = true;
                                }
                            }));
                        }
                        break;
                    case "створ":
                    case "guide":

                        if (mainForm.TS_check.Checked)
                        {
                            mainForm.Invoke((MethodInvoker)(() =>
                            {
                                // Same toggle scheme as the laser, with EGL_ON as the flag.
                                if (mainForm.EGL_ON)
                                {
                                    mainForm.serialTS.SendMessage("EGL_OFF");
                                    mainForm.EGL_ON = false;
                                }
                                else
                                {
                                    mainForm.serialTS.SendMessage("EGL_ON");
                                    mainForm.EGL_ON = true;
                                }
                            }));
                        }
                        break;


                    case "рельеф":
                        case "поверхность":
                        case "surface":

                            // "выключить" or "off" as the second word clears checkBox6 and speaks
                            // that word. Any other phrase that starts with a surface word, extra
                            // words included, checks it and speaks the first word.
                            if (textl.Length > 1 && (textl[1] == "выключить" || textl[1] == "off")) 
                        {
                            mainForm.Invoke((MethodInvoker)(() => { mainForm.checkBox6.Checked = false; }));
                            speechSynthesizer.Speak(textl[1]);
                            
                        }
                        else
                        {
                            mainForm.Invoke((MethodInvoker)(() =>{mainForm.checkBox6.Checked = true; }));
                            speechSynthesizer.Speak(textl[0]);
                            
                        }
                        break;
                        case "знак":
                        case "знаки":
                        case "код":
                        case "коды":
                        case "code":
                            // Same on/off scheme as the surface command, applied to checkBox3.
                            if (textl.Length > 1 && (textl[1] == "выключить" || textl[1] == "off"))
                            {
                                mainForm.Invoke((MethodInvoker)(() =>{mainForm.checkBox3.Checked = false;}));
                                speechSynthesizer.Speak(textl[1]);

                            }
                            else
                            {
                                mainForm.Invoke((MethodInvoker)(() => { mainForm.checkBox3.Checked = true; }));
                                speechSynthesizer.Speak(textl[0]);

                            }
                            break;
                    case "авто":
                    case "auto":
                    mainForm.Invoke((MethodInvoker)(() => { mainForm.button93_Click(null, EventArgs.Empty);}));
                    break;

                }
            }
            }
            else
            {
                // Office mode: no wake word, and the whole lowercased phrase is the survey entry.
                // "столб 1.5 м" gives Code "столб" and Atribute "1.5 м"; a single word leaves
                // Atribute empty.
                string[] textl = text.Split(' ');
                string Code = "";
                string Atribute = "";

                if (textl.Length > 0)
                {
                    Code = textl[0];
                }

                // Если команда содержит дополнительные данные (например, высоту)
                if (textl.Length > 1) { Atribute = ExtractSubstringAfter(text, textl[0]); }
                // Local copies are used here, so unlike command mode this branch does not assign
                // the form's Code and Atribute fields.
                mainForm.Invoke((MethodInvoker)(() => { mainForm.surv(Code, Atribute); }));


            }




        }








            /// <summary>
            /// Returns the input from the first occurrence of keyword to the end, keyword included
            /// and not trimmed, or an empty string if the keyword is absent. CutString("сохранить
            /// как план", "как") gives "как план". An empty keyword matches at 0 and returns the
            /// whole input.
            /// </summary>
            string CutString(string input, string keyword)
        {
            // Находим индекс первого вхождения ключевого слова
            int index = input.IndexOf(keyword);

            // Если ключевое слово найдено, вырезаем часть строки после него
            return index >= 0 ? input.Substring(index) : string.Empty;
        }

        /// <summary>
        /// Returns the trimmed text after the first occurrence of substring, or an empty string if
        /// it is absent. With ("запись столб 1.5 м", "столб"), the match is at 7 and the cut starts
        /// at 12, so " 1.5 м" trims to "1.5 м". Only the first match counts, so a substring that
        /// also appears earlier in the input cuts from that earlier spot.
        /// </summary>
        static string ExtractSubstringAfter(string input, string substring)
        {
            // Найдем индекс первого вхождения подстроки
            int index = input.IndexOf(substring);

            // Если подстрока не найдена, возвращаем пустую строку
            if (index == -1)
            {
                return string.Empty;
            }

            // Найдем индекс, с которого начинается желаемая подстрока
            int startIndex = index + substring.Length;

            // Выделим и вернем желаемую подстроку
            string result = input.Substring(startIndex).Trim();

            return result;
        }
    }
}
