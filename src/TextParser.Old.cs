/*
 * Turns a lowercased speech or text phrase into actions on the main form, in one of two modes
 * chosen by the form's Office checkbox. In command mode, Parse looks for a Russian or English wake
 * keyword, takes the text after it, and uses its first word to choose a command. Most commands
 * call a form button handler, set a checkbox, or send a named message through the form's serialTS
 * object, always inside mainForm.Invoke so the work runs on the form's thread. A few commands
 * speak a reply through a SpeechSynthesizer that is created per call, or play a sound file. In
 * Office mode the whole phrase is split into a code and an attribute and passed straight to the
 * form's surv method.
 */
using System.Speech.Synthesis;
using System;
using System.IO;
using System.Windows.Forms;

namespace TelteVio
{
    /// <summary>
    /// Keeps no state of its own except the form reference, so every command reads and writes
    /// fields, controls and flags that live on MainForm (laser_on, EGL_ON, Code, Atribute and
    /// others).
    /// </summary>
    public class TextParser
    {


        /// <summary>
        /// Set once in the constructor and used by every branch of Parse; a null form would make
        /// the first access, the Office checkbox check, throw.
        /// </summary>
        private MainForm mainForm;

        /// <summary>
        /// Runs once, before the first TextParser is created or any static member is used. It sets
        /// the default culture for new threads to invariant, so culture-sensitive calls on those
        /// threads, such as double.TryParse in the height command, expect a dot as the decimal
        /// separator.
        /// </summary>
        static TextParser()
        {
            // Устанавливаем культуру по умолчанию для всего приложения
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            // The UI culture is also set to invariant, so culture-dependent resource and format
            // lookups on new threads do not follow the system locale.
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Needs the live form because the parser reads its checkboxes and GNSS state and calls its
        /// handlers; the parser does not create or dispose the form.
        /// </summary>
        public TextParser(MainForm mainForm)
        {
            this.mainForm = mainForm;
        }

        /// <summary>
        /// Handles one phrase per call and returns nothing; results show up only as side effects on
        /// the form, the serial link, spoken replies and played sounds. A null text throws at the
        /// ToLower call.
        /// </summary>
        public void Parse(string text)
        {
            // Lowercasing first lets every case label below be written in lowercase and still
            // match phrases such as "Вера Старт" or "Vera START".
            text = text.ToLower();

            // Unchecked Office means voice-command mode with a wake keyword; checked Office skips
            // keyword and command matching and treats the phrase as survey input.
            if (!mainForm.Office.Checked)
            {
                // Find the index of the keyword
                string targetКeyword_ru = "вера";
                // Both wake keywords are searched for, so a phrase in either language is accepted
                // without a language setting.
                string targetКeyword_en = "vera";
                // Empty strings mean "keyword not found or nothing after it"; the checks below
                // rely on IsNullOrEmpty for this.
                string extractedText_ru = "";
                string extractedText_en = "";

                // Find the index of the keyword for RU
                int index = text.IndexOf(targetКeyword_ru);
                // IndexOf finds the first occurrence, so in "вера старт вера стоп" everything
                // after the first keyword, "старт вера стоп", becomes the command text.
                if (index != -1)
                {
                    // Skips past the keyword itself and trims, so for "вера  старт" (index 0,
                    // length 4) the result is "старт" with no leading spaces.
                    extractedText_ru = text.Substring(index + targetКeyword_ru.Length).Trim();
                }

                // Find the index of the keyword for EN
                index = text.IndexOf(targetКeyword_en);
                if (index != -1)
                {
                    extractedText_en = text.Substring(index + targetКeyword_en.Length).Trim();
                }

                // Stays empty when neither keyword is found, which later leads to a single empty
                // word and the default case, so phrases without a keyword do nothing.
                string extractedText = "";

                //check keyword. If keyword found - extract substring
                if (!string.IsNullOrEmpty(extractedText_ru))
                    extractedText = extractedText_ru.Trim();

                // Checked after the Russian result, so when a phrase contains both keywords and
                // both have text after them, the English extraction wins.
                if (!string.IsNullOrEmpty(extractedText_en))
                    extractedText = extractedText_en.Trim();

                // Splits on single spaces only, so double spaces produce empty entries in words;
                // an empty extractedText gives an array holding one empty string, so words[0] is
                // always safe to read.
                string[] words = extractedText.Split(' ');



                // The synthesizer is disposed at the end of each Parse call, and Speak blocks
                // until the speech finishes, so commands that speak delay the return of Parse.
                using (SpeechSynthesizer synth = new SpeechSynthesizer())
                {
                    // Only the first word after the keyword chooses the command; the remaining
                    // words are read as arguments by the cases that need them.
                    switch (words[0])
                    {
                        // Matches and deliberately does nothing, so a spoken cancel leaves the
                        // form untouched.
                        case "остановить":
                        case "cancel":
                            break;
                        // Each Invoke call runs its delegate on the form's owning thread and waits
                        // for it to finish, which keeps control access on that thread even when
                        // Parse is called from another one.
                        case "отмена":
                        case "undo":
                            mainForm.Invoke((MethodInvoker)delegate
                            {
                                mainForm.Button47_Click(null, EventArgs.Empty);
                            });
                            break;
                        case "вернуть":
                        case "redo":
                            mainForm.Invoke((MethodInvoker)delegate
                            {
                                mainForm.Button46_Click(null, EventArgs.Empty);
                            });
                            break;
                        // Several spellings map to one command so that recognition variants of the
                        // same word still match.
                        case "вправо":
                        case "право":
                        case "вправа":
                        case "права":
                        case "right":
                            // Counts repeats in the whole phrase: each word equal to вправо, право
                            // or right causes one click, so "вправо вправо вправо" moves three
                            // steps. The same loop pattern is used for left, up, down, in and out.
                            for (int i = 0; i < words.Length; ++i)
                            {
                                // The loop starts at index 0, so the command word itself is
                                // counted when it is one of the three listed spellings; a phrase
                                // starting with вправа matches the case but only later listed
                                // words trigger clicks.
                                if (words[i] == "вправо" || words[i] == "право" ||  words[i] == "right")
                                {
                                    mainForm.Invoke((MethodInvoker)delegate
                                    {
                                        mainForm.Button31_Click(null, EventArgs.Empty);
                                    });
                                }
                            }
                            break;
                        case "влево":
                        case "лево":
                        case "влева":
                        case "лева":
                        case "left":
                            for (int i = 0; i < words.Length; ++i)
                            {
                                if (words[i] == "влево" || words[i] == "лево" || words[i] == "left")
                                {
                                    mainForm.Invoke((MethodInvoker)delegate
                                    {
                                        mainForm.Button29_Click(null, EventArgs.Empty);
                                    });
                                }
                            }
                            break;
                        case "вверх":
                        case "верх":
                        case "up":
                            for (int i = 0; i < words.Length; ++i)
                            {
                                if (words[i] == "вверх" || words[i] == "верх" || words[i] == "up")
                                {
                                    mainForm.Invoke((MethodInvoker)delegate
                                    {
                                        mainForm.Button28_Click(null, EventArgs.Empty);
                                    });
                                }
                            }
                            break;
                        case "низ":
                        case "вниз":
                        case "down":
                            for (int i = 0; i < words.Length; ++i)
                            {
                                if (words[i] == "вниз" || words[i] == "низ" || words[i] == "down")
                                {
                                    mainForm.Invoke((MethodInvoker)delegate
                                    {
                                        mainForm.Button32_Click(null, EventArgs.Empty);
                                    });
                                }
                            }
                            break;
                        // Center, start, stop and create each trigger their handler exactly once,
                        // whatever words follow.
                        case "центр":
                        case "вцентр":
                        case "center":
                            mainForm.Invoke((MethodInvoker)delegate
                            {
                                mainForm.Button30_Click(null, EventArgs.Empty);
                            });
                            break;
                        // The button handlers are called with a null sender and empty event
                        // arguments, so they run as if the button had been clicked.
                        case "старт":
                        case "start":
                            mainForm.Invoke((MethodInvoker)delegate
                            {
                                mainForm.Button26_Click(null, EventArgs.Empty);
                            });
                            break;
                        case "стоп":
                        case "cтап":
                        case "stop":
                            mainForm.Invoke((MethodInvoker)delegate
                            {
                                mainForm.Button25_Click(null, EventArgs.Empty);
                            });
                            break;
                        case "создать":
                        case "саздать":
                        case "create":
                            mainForm.Invoke((MethodInvoker)delegate
                            {
                                mainForm.Button34_Click(null, EventArgs.Empty);
                            });
                            break;
                        case "сохранить":
                        case "сахранить":
                        case "save":
                            // "как"/"as" as the second word chooses save-as; any other phrase
                            // starting with save falls to the plain save handler in the else
                            // branch.
                            if (words.Length > 1 && (words[1] == "как" || words[1] == "as"))
                            {
                                // Сохранить файл как...
                                string substring = extractedText.Substring(words[0].Length + words[1].Length + 1).Trim();
                                // An empty name after "сохранить как" saves nothing and gives no
                                // spoken reply.
                                if (!string.IsNullOrEmpty(substring))
                                {
                                    // Формируем путь к файлу:
                                    string basePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                                    // The verbatim string keeps the backslash literal;
                                    // Path.Combine then builds a path under the user's roaming
                                    // application data folder.
                                    string relativeFolderPath = @"TelteVio\Project";
                                    string programPath = Path.Combine(basePath, relativeFolderPath);

                                    // The name is used as spoken after trimming, with ".dwg"
                                    // appended; for "save as site two" the file is site two.dwg in
                                    // the Project folder.
                                    string filename = Path.Combine(programPath, substring + ".dwg");
                                    // This call is made directly rather than through Invoke, so it
                                    // runs on whatever thread called Parse.
                                    mainForm.survey.command_SaveDrawing_Name(filename);
                                    // Speaking the name after saving confirms which file name was
                                    // recognized.
                                    synth.Speak(substring);
                                }
                            }
                            else
                            {
                                mainForm.Invoke((MethodInvoker)delegate
                                {
                                    mainForm.Button37_Click(null, EventArgs.Empty);
                                });
                            }
                            break;
                        case "открыть":
                        case "open":
                            // Takes everything after the first word and its space, so "open site
                            // 2" gives "site 2"; with only one word the name is empty and the path
                            // becomes just ".dwg".
                            string extractedName = words.Length > 1 ? extractedText.Substring(words[0].Length + 1).Trim() : "";
                            // Builds the same Project folder path as save-as, so a name saved by
                            // voice can be opened by voice.
                            string filepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelteVio", "Project");
                            string filename_download = Path.Combine(filepath, extractedName + ".dwg");

                            // The existence check runs before opening, so a misrecognized name
                            // leads to a spoken not-found phrase instead of an open attempt.
                            if (!System.IO.File.Exists(filename_download))
                            {
                                synth.Speak("файл не найден");
                            }
                            else
                            {
                                // Like the save call, the open call is made without Invoke; the
                                // name is spoken afterwards as confirmation.
                                mainForm.survey.command_OpenDrawing_filename(filename_download);
                                synth.Speak(extractedName);
                            }

                            break;
                        // Zoom in and out follow the same counting loop as the arrow commands, so
                        // "ближе ближе" triggers two clicks.
                        case "ближе":
                        case "in":
                            for (int i = 0; i < words.Length; ++i)
                            {
                                if (words[i] == "ближе" || words[i] == "in")
                                {
                                    mainForm.Invoke((MethodInvoker)delegate
                                    {
                                        mainForm.Button24_Click(null, EventArgs.Empty);
                                    });
                                }
                            }
                            break;
                        case "дальше":
                        case "out":
                            for (int i = 0; i < words.Length; ++i)
                            {
                                if (words[i] == "дальше" || words[i] == "out")
                                {
                                    mainForm.Invoke((MethodInvoker)delegate
                                    {
                                        mainForm.Button23_Click(null, EventArgs.Empty);
                                    });
                                }
                            }
                            break;
                        // Survey starts point recording; the second word is either a stop word or
                        // the point code, and any words after it form the attribute.
                        case "запись":
                        case "cапись":
                        case "запесь":
                        case "cапесь":
                        case "survey":
                            // With only the command word, surv receives two empty strings.
                            if (words.Length > 1)
                            {
                                string command = words[1].ToLower();
                                // The second word is already lowercase from the earlier ToLower,
                                // so this comparison sees the same text as words[1].
                                if (command == "stop" || command == "стоп" || command == "остановить")
                                {
                                    mainForm.Invoke((MethodInvoker)delegate
                                    {
                                        mainForm.Button21_Click(null, EventArgs.Empty);
                                    });
                                }
                                else
                                {
                                    // The code is stored on the form before the Invoke, and surv
                                    // then reads it back from Code and Atribute on the UI thread.
                                    mainForm.Code = words[1];
                                    // Atribute is only replaced when a third word exists; with
                                    // exactly two words it keeps the value it held from an earlier
                                    // command.
                                    if(words.Length > 2)
                                    {
                                        // Searches the whole command text for the first occurrence
                                        // of the code, so for "запись 12 угол дома" the attribute
                                        // is "угол дома".
                                        mainForm.Atribute = ExtractSubstringAfter(extractedText, words[1]);
                                    }
                                    // The delegate reads mainForm.Code and mainForm.Atribute when
                                    // it runs, not the local words, so both values come from the
                                    // form fields.
                                    mainForm.Invoke((MethodInvoker)delegate
                                    {
                                        mainForm.surv(mainForm.Code, mainForm.Atribute);
                                    });
                                }
                            }
                            else
                            {
                                // Passing empty code and attribute lets surv run with no values
                                // supplied.
                                mainForm.Invoke((MethodInvoker)delegate
                                {
                                    mainForm.surv("", "");
                                });
                            }

                            break;
                        // Height accepts any number of values; each word that parses as a double
                        // is handled in turn, and words that do not parse are skipped silently.
                        case "высота":
                        case "height":
                            if (words.Length > 1)
                            {
                                // Starts at index 1 so the command word itself is never treated as
                                // a value.
                                for (int i = 1; (i < words.Length); ++i)
                                {
                                    // Parsing uses the current culture, which the static
                                    // constructor makes invariant on new threads, so "1.85" parses
                                    // there while "1,85" does not parse as one and a half.
                                    if (double.TryParse(words[i], out double dms))
                                    {
                                        //Если включен GSM приемник, то в записываемое поле вводим полученное значение
                                        if (mainForm.GNSS_rb.Checked)
                                        {
                                            // The original word text, not the parsed double, is
                                            // written to the field, so the format the speaker used
                                            // is kept.
                                            mainForm.TextBox14_update(words[i]);
                                        }
                                        //Если включен Тахеометр, то в записываемое поле вводим полученное значение
                                        if (mainForm.TS_check.Checked)
                                        {
                                            // Both receiver checks are independent; if both are
                                            // checked, the same value goes to both fields.
                                            mainForm.TextBox32_update(words[i]);
                                        }

                                        // Each accepted value is spoken back, so "height 1.5 2"
                                        // updates the fields twice and speaks both numbers.
                                        synth.Speak(words[i]);
                                    }
                                }
                            }
                            break;
                        // Number takes positive integers; zero, negative values and non-numeric
                        // words are ignored, except the word for one.
                        case "номер":
                        case "number":
                            if (words.Length > 1)
                            {
                                for (int i = 1; i < words.Length; ++i)
                                {
                                    // For "number 5 7" the field is updated with "5" and then "7",
                                    // and both are spoken, in that order.
                                    if (int.TryParse(words[i], out int number) && number > 0)
                                    {
                                            mainForm.TextBox13_update(words[i]);
                                        synth.Speak(words[i]);
                                    }
                                    else
                                    {
                                        // The spelled word for one is mapped to "1" by hand; other
                                        // spelled numbers are not converted.
                                        if (words[i] == "один" || words[i] == "one")
                                        {
                                                mainForm.TextBox13_update("1");
                                            synth.Speak("1");
                                        }
                                    }
                                }
                            }
                            break;
                        // Plays a status sound instead of speaking; gps_solution values 4 and 15
                        // choose y_fix.wav and every other value chooses n_fix.wav.
                        case "решение":
                        case "решенее":
                        case "ришенее":
                        case "ришение":
                        case "solution":

                            string soundfile = "n_fix.wav";
                            // The solution value is read here without Invoke, on the thread that
                            // called Parse.
                            if (mainForm.gps_solution == 4 || mainForm.gps_solution == 15)
                            {
                                soundfile = "y_fix.wav";
                            }
                            // Only the file name is passed, so AudioPlayer must resolve it to a
                            // location.
                            AudioPlayer.PlayAudioFile(soundfile);

                            break;
                        // Close, clear, active and auto each call one handler once and ignore any
                        // further words.
                        case "закрыть":
                        case "сакрыть":
                        case "сокрыть":
                        case "close":
                        case "closed":
                            mainForm.Invoke((MethodInvoker)delegate
                            {
                                mainForm.Button42_Click(null, EventArgs.Empty);
                            });

                            break;
                        case "очистить":
                        case "отчистить":
                        case "чистить":
                        case "clear":
                            mainForm.Invoke((MethodInvoker)delegate
                            {
                                mainForm.Button38_Click(null, EventArgs.Empty);
                            });

                            break;
                        case "активный":
                        case "active":
                            mainForm.Invoke((MethodInvoker)delegate
                            {
                                mainForm.Button44_Click(null, EventArgs.Empty);
                            });

                            break;

                        // Forward sets the yaw offset so the IMU heading lines up with the way
                        // angle.
                        case "вперёд":
                        case "вперед":
                        case "перёд":
                        case "перед":
                        case "forward":
                            mainForm.Invoke((MethodInvoker)delegate
                            {
                                // The delta is the way angle minus the current IMU angle, for
                                // example 1.2 − 0.5 = 0.7 radians; both inputs are read on the UI
                                // thread when the delegate runs.
                                mainForm.imu_glas_DeltaAngleZ = mainForm.way_angleRadians - mainForm.imu_glas_AngleZ;
                            });
                            break;
                        // Search, lock, tracking, adjust and face each send one fixed message over
                        // serialTS, and only when the TS checkbox is checked; otherwise they do
                        // nothing.
                        case "поиск":
                        case "search":
                            // The checkbox is read outside Invoke, on the calling thread, before
                            // any message is sent.
                            if (mainForm.TS_check.Checked)
                            {
                                mainForm.Invoke((MethodInvoker)delegate
                                {
                                    mainForm.serialTS.SendMessage("search_right", null);
                                });
                            }
                            break;
                        case "захват":
                        case "lock":
                            if (mainForm.TS_check.Checked)
                            {
                                mainForm.Invoke((MethodInvoker)delegate
                                {
                                    mainForm.serialTS.SendMessage("LockState_on", null);
                                });
                            }
                            break;
                        case "слежение":
                        case "отслеживание":
                        case "tracking":
                            if (mainForm.TS_check.Checked)
                            {
                                mainForm.Invoke((MethodInvoker)delegate
                                {
                                    mainForm.serialTS.SendMessage("auto_tracking", null);
                                });
                            }
                            break;
                        case "наведение":
                        case "наводнение":
                        case "adjust":
                            if (mainForm.TS_check.Checked)
                            {
                                mainForm.Invoke((MethodInvoker)delegate
                                {
                                    mainForm.serialTS.SendMessage("fine_adjust", null);
                                });
                            }
                            break;
                        case "круг":
                        case "face":
                            if (mainForm.TS_check.Checked)
                            {
                                mainForm.Invoke((MethodInvoker)delegate
                                {
                                    mainForm.serialTS.SendMessage("rotate_face", null);
                                });
                            }
                            break;
                        // Joystick reads two more words: a direction and an optional speed of 1 to
                        // 3, where a missing speed means 1.
                        case "джойстик":
                        case "joystick":
                            if (mainForm.TS_check.Checked)
                            {
                                mainForm.Invoke((MethodInvoker)delegate
                                {
                                    // The whole joystick dispatch runs inside one Invoke, so the
                                    // argument checks and the send happen together on the UI
                                    // thread.
                                    if (words.Length > 1)
                                    {
                                        switch (words[1])
                                        {
                                            case "стоп":
                                            case "stop":
                                                mainForm.serialTS.SendMessage("stop_motor", null);
                                                break;
                                            case "вправо":
                                            case "право":
                                            case "вправа":
                                            case "права":
                                            case "right":
                                                // A speed word other than 1, 2, 3 or the word for
                                                // one matches no case, so nothing is sent, which
                                                // differs from the missing-speed default.
                                                if (words.Length > 2)
                                                {
                                                    switch (words[2])
                                                    {
                                                        case "1":
                                                        case "один":
                                                            mainForm.serialTS.SendMessage("motor_right1", null);
                                                            break;
                                                        case "2":
                                                            mainForm.serialTS.SendMessage("motor_right2", null);
                                                            break;
                                                        case "3":
                                                            mainForm.serialTS.SendMessage("motor_right3", null);
                                                            break;
                                                    }
                                                }
                                                else
                                                {
                                                    // "joystick right" with no speed sends motor_right1;
                                                    // the left, up and down branches follow the same
                                                    // rules with their own messages.
                                                    mainForm.serialTS.SendMessage("motor_right1", null);
                                                }
                                                break;
                                            case "влево":
                                            case "лево":
                                            case "влева":
                                            case "лева":
                                            case "left":
                                                if (words.Length > 2)
                                                {
                                                    switch (words[2])
                                                    {
                                                        case "1":
                                                        case "один":
                                                            mainForm.serialTS.SendMessage("motor_left1", null);
                                                            break;
                                                        case "2":
                                                            mainForm.serialTS.SendMessage("motor_left2", null);
                                                            break;
                                                        case "3":
                                                            mainForm.serialTS.SendMessage("motor_left3", null);
                                                            break;
                                                    }
                                                }
                                                else
                                                {
                                                    mainForm.serialTS.SendMessage("motor_left1", null);
                                                }
                                                break;
                                            case "вверх":
                                            case "верх":
                                            case "up":
                                                if (words.Length > 2)
                                                {
                                                    switch (words[2])
                                                    {
                                                        case "1":
                                                        case "один":
                                                            mainForm.serialTS.SendMessage("motor_up1", null);
                                                            break;
                                                        case "2":
                                                            mainForm.serialTS.SendMessage("motor_up2", null);
                                                            break;
                                                        case "3":
                                                            mainForm.serialTS.SendMessage("motor_up3", null);
                                                            break;
                                                    }
                                                }
                                                else
                                                {
                                                    mainForm.serialTS.SendMessage("motor_up1", null);
                                                }
                                                break;
                                            case "низ":
                                            case "вниз":
                                            case "down":
                                                if (words.Length > 2)
                                                {
                                                    switch (words[2])
                                                    {
                                                        case "1":
                                                        case "один":
                                                            mainForm.serialTS.SendMessage("motor_down1", null);
                                                            break;
                                                        case "2":
                                                            mainForm.serialTS.SendMessage("motor_down2", null);
                                                            break;
                                                        case "3":
                                                            mainForm.serialTS.SendMessage("motor_down3", null);
                                                            break;
                                                    }
                                                }
                                                else
                                                {
                                                    mainForm.serialTS.SendMessage("motor_down1", null);
                                                }
                                                break;
                                        }
                                    }
                                });
                            }
                            break;
                        // Laser toggles: it sends off or on based on the form's laser_on flag and
                        // then flips the flag, so the flag must match the device for the toggle to
                        // send the right message.
                        case "лазер":
                        case "laser":
                            if (mainForm.TS_check.Checked)
                            {
                                mainForm.Invoke((MethodInvoker)delegate
                                {
                                    // The flag is read and written inside the same Invoke, so two
                                    // laser commands processed in turn alternate between on and
                                    // off.
                                    if (mainForm.laser_on)
                                    {
                                        mainForm.serialTS.SendMessage("laser_off", null);
                                        mainForm.laser_on = false;
                                    }
                                    else
                                    {
                                        mainForm.serialTS.SendMessage("laser_on", null);
                                        mainForm.laser_on = true;
                                    }
                                });
                            }
                            break;
                        // Guide toggles the guide light with the same pattern as laser, using the
                        // EGL_ON flag on the form.
                        case "створ":
                        case "guide":
                            if (mainForm.TS_check.Checked)
                            {
                                mainForm.Invoke((MethodInvoker)delegate
                                {
                                    // The message is sent before the flag is updated; if
                                    // SendMessage throws, the flag keeps its old value.
                                    if (mainForm.EGL_ON)
                                    {
                                        mainForm.serialTS.SendMessage("EGL_OFF", null);
                                        mainForm.EGL_ON = false;
                                    }
                                    else
                                    {
                                        mainForm.serialTS.SendMessage("EGL_ON", null);
                                        mainForm.EGL_ON = true;
                                    }
                                });
                            }
                            break;
                        // Surface turns checkBox6 on, or off when the second word is выключить or
                        // off; any other second word turns it on.
                        case "рельеф":
                        case "поверхность":
                        case "surface":
                            if (words.Length > 1)
                            {
                                // The spoken reply repeats the off word when switching off and the
                                // command word when switching on.
                                if (words[1] == "выключить" || words[1] == "off")
                                {
                                    mainForm.Invoke((MethodInvoker)delegate
                                    {
                                        mainForm.checkBox6.Checked = false;
                                    });
                                    synth.Speak(words[1]);
                                }
                                else
                                {
                                    mainForm.Invoke((MethodInvoker)delegate
                                    {
                                        mainForm.checkBox6.Checked = true;
                                    });
                                    synth.Speak(words[0]);
                                }
                            }
                            else
                            {
                                mainForm.Invoke((MethodInvoker)delegate
                                {
                                    mainForm.checkBox6.Checked = true;
                                });
                                synth.Speak(words[0]);
                            }
                            break;
                        // Code works exactly like surface but drives checkBox3: on by default, off
                        // only with выключить or off as the second word.
                        case "знак":
                        case "знаки":
                        case "код":
                        case "коды":
                        case "code":
                            if (words.Length > 1)
                            {
                                if (words[1] == "выключить" || words[1] == "off")
                                {
                                    mainForm.Invoke((MethodInvoker)delegate
                                    {
                                        mainForm.checkBox3.Checked = false;
                                    });
                                    synth.Speak(words[1]);
                                }
                                else
                                {
                                    mainForm.Invoke((MethodInvoker)delegate
                                    {
                                        mainForm.checkBox3.Checked = true;
                                    });
                                    synth.Speak(words[0]);
                                }
                            }
                            else
                            {
                                mainForm.Invoke((MethodInvoker)delegate
                                {
                                    mainForm.checkBox3.Checked = true;
                                });
                                synth.Speak(words[0]);
                            }
                            break;
                        // Auto calls one handler once, with no arguments read from the phrase.
                        case "авто":
                        case "auto":
                            mainForm.Invoke((MethodInvoker)delegate
                            {
                                mainForm.button93_Click(null, EventArgs.Empty);
                            });

                            break;
                        // Unknown first words, including the empty word left when no keyword was
                        // found, are ignored with no spoken reply.
                        default:
                            break;
                    }
                }
            }
            else
            {
                // In Office mode there is no wake keyword; the whole lowercased phrase is used,
                // and Split always returns at least one element, even for an empty phrase.
                string[] words = text.Split(' ');
                string extractedText = "";
                string str1 = "";
                // This guard is always true after Split, so str1 is the first word, possibly
                // empty.
                if (words.Length > 0)
                {
                    str1 = words[0];
                }

                // With a single word, the attribute stays empty and only the code is passed.
                if (words.Length > 1)
                {
                    // The attribute is the text after the first occurrence of the first word, so
                    // "12 угол дома" gives code "12" and attribute "угол дома".
                    extractedText = ExtractSubstringAfter(text, words[0]);
                }

                // Unlike the survey command, this path passes the values straight to surv without
                // storing them in mainForm.Code or mainForm.Atribute.
                mainForm.Invoke((MethodInvoker)delegate
                {
                    mainForm.surv(str1, extractedText);
                });
            }
        }

        /// <summary>
        /// Returns the input from the first occurrence of keyword onward, keyword included; for
        /// "вера старт" and "старт" it returns "старт", and it returns an empty string when the
        /// keyword is absent.
        /// </summary>
        private string CutString(string input, string keyword)
        {
            int index = input.IndexOf(keyword);
            // The keyword is kept because Substring starts at the match index rather than after
            // it.
            return index >= 0 ? input.Substring(index) : string.Empty;
        }

        /// <summary>
        /// Returns the trimmed text after the first occurrence of substring, or an empty string
        /// when it is not found; it is static because it uses only its arguments.
        /// </summary>
        private static string ExtractSubstringAfter(string input, string substring)
        {
            int index = input.IndexOf(substring); // Find the index of the keyword or substring in the input text
            // Returns empty rather than throwing, so callers can store the result directly as an
            // attribute.
            if (index == -1)
            {
                return string.Empty; // If keyword or substring is not found, return an empty string
            }

            // For input "запись 12 угол" and substring "12", index is 7 and startIndex is 9, which
            // points at the space before "угол".
            int startIndex = index + substring.Length; // Calculate the start index of the extracted text

            // Trim removes that leading space, so the example gives "угол"; text after a match
            // that ends the input gives an empty string.
            string result = input.Substring(startIndex).Trim(); // Extract the text after the keyword or substring and remove leading/trailing spaces
            return result;
        }

        
    }
}
