/*
 * Builds outgoing command text for several total-station serial dialects and turns their replies
 * into TSData records, choosing the dialect by the protocol name given to the constructor.
 * FormatCommand and ParseResponse are the two entry points; each switches on selectedProtocol and
 * hands off to one private Format… or Parse… method per dialect. Formatting stores its result in
 * the public lastcommand field, and ParseLeicaGeoCom later picks its reply layout by that same
 * field, so a request must be formatted before its reply is parsed. Three parsers send follow-up
 * messages through SendMessage, and the stat fields together with station_command carry a
 * multi-step station upload across those round trips. Every builder also reads the mode and label
 * text of the main form at call time, and several choose their strings by it.
 */
using System;
using System.Linq;

public class TS_protocol
{
    /// <summary>
    /// The exact, case-sensitive key for the dispatch switches in FormatCommand and ParseResponse.
    /// Only the constructor sets it, so an instance speaks one dialect for its whole life. Any text
    /// not listed in those switches makes both entry points throw NotSupportedException on first
    /// use rather than at construction.
    /// </summary>
    private string selectedProtocol;
    private TelteVio.Survey survey;
    /// <summary>
    /// The serial transport used by SendMessage. When it is null, SendMessage uses device instead,
    /// and it throws only if both are null.
    /// </summary>
    public TelteVio.Serial_TS serialTs;
    /// <summary>
    /// Read only by SendMessage, and only when serialTs is null. The constructor does not set it,
    /// so a caller that wants the device path assigns this public field after construction.
    /// </summary>
    public TelteVio.Devices.UniversalTotalStation device;
    /// <summary>
    /// Source of the UI text every builder reads (TS_mode and label1), of the coomand_dist flag
    /// that the Trimble builder toggles and two parsers test, and of LogEvent, which the
    /// GeoCom-style parsers call after search and lock replies.
    /// </summary>
    private TelteVio.MainForm mainForm;
    /// <summary>
    /// One helper instance, reused for every call, through which the Nikon and Trimble builders
    /// pass each payload via NikonPrt before sending it.
    /// </summary>
    private TelteVio.NikonProtocol nikon = new TelteVio.NikonProtocol();
    /// <summary>
    /// Holds the most recently built command and is what every Format method returns.
    /// ParseLeicaGeoCom uses it as the key that chooses how a reply is read and empties it once a
    /// reply of the expected shape arrives, so the reply must be parsed before the next
    /// FormatCommand call replaces it.
    /// </summary>
    public string lastcommand;
    /// <summary>
    /// lastcommand1 to lastcommand3 hold single lines of a multi-line command before they are
    /// joined with CR+LF into lastcommand. Only FormatLeicaGeoComCommand and
    /// FormatFoifGeoComCommand clear them on entry; the other builders that fill them leave earlier
    /// values in place for verbs that do not touch them.
    /// </summary>
    public string lastcommand1;
    public string lastcommand2;
    public string lastcommand3;
    public bool flag_ok = false;
    /// <summary>
    /// statX to statHt keep the station values between the separate calls of a multi-step
    /// set_station upload in the two Topcon builders, because the later steps are formatted with no
    /// parameters. The Nikon and Trimble builders also copy their set_station arguments into these
    /// fields, but use them within the same call.
    /// </summary>
    public double statX = 0;
    public double statY = 0;
    public double statZ = 0;
    public double statHZ = 0;
    public double statHi = 0;
    public double statHt = 0;
    /// <summary>
    /// Step counter for the multi-step set_station upload of the two Topcon builders. At 0 the next
    /// set_station call sends the first header line; steps 1 to 5 alternate between data lines and
    /// headers; the last step sets it back to 0. ParseTopcon keeps the upload moving only while it
    /// is above 0.
    /// </summary>
    public int station_command = 0;

    /// <summary>
    /// Runs once, before the class is first used, so the double.Parse, double.TryParse, ToString
    /// and string.Format calls below use '.' as the decimal separator on threads that have not set
    /// a culture of their own. For example 1.5 is written and read as 1.5 rather than 1,5, which
    /// every numeric field in the command strings and replies depends on.
    /// </summary>
    static TS_protocol()
    {
        // Устанавливаем глобальную культуру для всех потоков
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
    }


    /// <summary>
    /// Only stores its arguments. Neither the protocol name nor the transport is checked here: the
    /// name is first tested by FormatCommand or ParseResponse, and a null serialTs is accepted so
    /// that SendMessage can use the device field instead.
    /// </summary>
    public TS_protocol(string selectedProtocol, TelteVio.Serial_TS serialTs, TelteVio.MainForm mainForm)
    {
        if (serialTs == null)
        {
        }

        this.selectedProtocol = selectedProtocol;
        this.serialTs = serialTs;
        this.mainForm = mainForm;
    }

    /// <summary>
    /// Routes to the builder for selectedProtocol. command is a short verb such as dist or
    /// set_prism, and parametr carries numeric arguments for the verbs that need them. An unknown
    /// verb gives an empty string in most builders and a string holding only the 0x03 terminator in
    /// the two Topcon builders, while FormatHiTargetCommand throws. The digit at the start of each
    /// NotSupportedException message tells which switch threw.
    /// </summary>
    public string FormatCommand(string command, double[] parametr=null)
    {
        System.Console.WriteLine("TS_protocol");
        System.Console.WriteLine(command);
        System.Console.WriteLine(command);
        System.Console.WriteLine(selectedProtocol);
        switch (selectedProtocol)
        {
            case "Leica GeoCom":
                return FormatLeicaGeoComCommand(command, parametr);
            case "Leica GSI":
                return FormatLeicaGSICommand(command, parametr);
            case "Sokkia/Topcon":
                return FormatSokkiaCommand(command, parametr);
            case "FOIF":
                return FormatFOIFCommand(command, parametr);
            case "Topcon 0.1":
                return FormatTopcon01Command(command, parametr);
            case "Topcon 1":
                return FormatTopcon1Command(command, parametr);
            // Two protocol names share one builder here and one parser in ParseResponse.
            case "EFT":
            case "Hi-Target":
                return FormatHiTargetCommand(command, parametr);
            case "Nikon":
                return FormatNikonCommand(command, parametr);
            case "Trimble":
                return FormatTrimbleCommand(command, parametr);
            case "Alfa GeoCom":
                return FormatFoifGeoComCommand(command, parametr);
            default:
                throw new NotSupportedException("1Selected protocol is not supported.");
        }
    }

    /// <summary>
    /// Dispatches a raw reply to the parser for selectedProtocol and returns a TSData created with
    /// true, in which only the fields present in the reply are filled; an absent value keeps
    /// whatever TSData(true) starts with. Several parsers also clear lastcommand, write to the
    /// form's log, play a sound or send a follow-up message.
    /// </summary>
    public TelteVio.TSData ParseResponse(string response)
    {
        System.Console.WriteLine("получил ParseResponse ///////////////////////////////////: " + response);
        switch (selectedProtocol)
        {
            case "Leica GeoCom":
                return ParseLeicaGeoCom(response);
            case "Leica GSI":
                return ParseLeicaGSI(response);
            case "Sokkia/Topcon":
                return ParseSokkia(response);
            case "FOIF":
                return ParseFOIF(response);
            // Both names at this case share ParseTopcon even though they have separate builders;
            // ParseTopcon tells the reply layouts apart by the first character and the reply
            // length.
            case "Topcon 1":
            case "Topcon 0.1":
                return ParseTopcon(response);
            case "EFT":
            case "Hi-Target":
                return ParseHiTarget(response);
            case "Nikon":
                return ParseNikon(response);
            case "Trimble":
                return ParseTrimble(response);
            case "Alfa GeoCom":
                return ParseFoifGeoCom(response);
            default:
                throw new NotSupportedException("3Selected protocol is not supported.");
        }
    }

    /// <summary>
    /// Builds request lines of the form %R1Q,&lt;code&gt;:&lt;arguments&gt;, joining the lines of
    /// multi-step verbs with CR+LF. All four lastcommand fields are cleared first, so no line of an
    /// earlier command ends up in the joined string. ParseLeicaGeoCom chooses how to read a reply
    /// by comparing it against the exact string built here.
    /// </summary>
    private string FormatLeicaGeoComCommand(string command, double[] parametr = null)
    {
        lastcommand = string.Empty;
        lastcommand1 = string.Empty;
        lastcommand2 = string.Empty;
        lastcommand3 = string.Empty;
        // Both UI texts are read on every call. mode selects the set_prism variant and leftOrRight
        // selects the variant for fine, norm, track and long; a label text other than the three
        // listed leaves lastcommand empty for those four verbs.
        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;

        switch (command)
        {
            //Комманды с мультинабором следующая за командой команда на запрос параметров передается через \n
            //В этом случае по умолчанию parseresponse применяется только для последней команды
            //Если нужно добавить обработку для распознавания команд из набора то следует заполнить lastcommand и lastcommand последней команды (далее по коду будет перепись)

            case "dist": //дистанция
                // The whole joined string, CR+LF included, is also a case label in
                // ParseLeicaGeoCom, so changing either line here needs the same change to that
                // label, or the distance reply will no longer be read.
                string part1dist = "%R1Q,2008:1,1";
                string part2dist = "%R1Q,2108:5000,1";
                lastcommand = part1dist + "\r\n" + part2dist;
                break;

            case "angle": //угол
                // ParseLeicaGeoCom has a case label for this exact string and reads only the two
                // angles from a seven-part reply.
                string command1 = "%R1Q,2108:0,1";
                lastcommand = command1;
                break;

            case "get_station": //запрос координат и высоты инструмента
                // ParseLeicaGeoCom expects an eight-part reply to this string and reads parts 4 to
                // 7 as station X, Y, Z and instrument height.
                lastcommand = "%R1Q,2009:"; //запрос координат станции
                break;

            case "get_bat": //запрос состояния батареи
                // ParseLeicaGeoCom takes the battery level from parts[4] of a seven-part reply to
                // this string.
                lastcommand = "%R1Q,5039:"; //запрос состояния батареи
                break;

            //далее для Leica как модели TS15 список режимов следующий
            // 0 - goto
            // 1 - отражатель
            // 2 - клёпка
            // 3 - отражательная плёнка
            // 4 - бесотражательная призма
            // 5 - отще

            case "fine": //точное (работает только для отражателей)
                // Keyed on the label text exactly as shown on the form; for example fine with the
                // label showing БО yields %R1Q,2020:5.
                switch (leftOrRight)
                {
                    case "ПР":
                        lastcommand = "%R1Q,2020:2";
                        break;
                    case "ПЛ":
                        lastcommand = "%R1Q,2020:1";
                        break;
                    case "БО":
                        lastcommand = "%R1Q,2020:5";
                        break;
                }

                break;
            case "norm":
                switch (leftOrRight)
                {
                    case "ПР":
                        lastcommand = "%R1Q,2020:3";
                        break;
                    case "ПЛ":
                        lastcommand = "%R1Q,2020:1";
                        break;
                    case "БО":
                        lastcommand = "%R1Q,2020:5";
                        break;
                }

                break;
            // For track the first two labels give the same code and only the third label differs.
            case "track": //трек (работает только для отражателей)
                switch (leftOrRight)
                {
                    case "ПР":
                        lastcommand = "%R1Q,2020:7";
                        break;
                    case "ПЛ":
                        lastcommand = "%R1Q,2020:7";
                        break;
                    case "БО":
                        lastcommand = "%R1Q,2020:8";
                        break;
                }

                break;
            // For long all three labels give the same code, but a label outside the three cases
            // still leaves the result empty.
            case "long": //длинное (работает только для отражателей)
                switch (leftOrRight)
                {
                    case "ПР":
                        lastcommand = "%R1Q,2020:4";
                        break;
                    case "ПЛ":
                        lastcommand = "%R1Q,2020:4";
                        break;
                    case "БО":
                        lastcommand = "%R1Q,2020:4";
                        break;
                }

                break;

            // Needs a non-null parametr with at least two elements; a null array throws
            // NullReferenceException. parametr[1] selects the reflector kind and is compared as a
            // double, so 1.0 matches case 1 while 1.5 matches no case and leaves the result empty.
            // parametr[0] is used only by kind 1.
            case "set_prism": //добавление отражателяX, отражательной пленки или без отражательной призмы

                // или для Leica TS60 тип отражателя
                // 0 - без отражательная призма
                // 1 - круглый отражатель
                // 2 - отражатель для безотражательной призмы
                // 3 - отражательная плёнка
                // 4 - клёпка
                // 5 - отще

                switch (parametr[1])
                {
                    // Kind 1 first takes a default mode line, which the mode switch replaces for
                    // the four known mode texts; an unknown mode keeps this default. The mode
                    // line, the value line and a third line are then joined and sent together.
                    case 1:
                        lastcommand1 = "%R1Q,2020:2";
                        switch (mode)
                        {
                            case "Точно":
                                lastcommand1 = "%R1Q,2020:2";
                                break;
                            case "Норм":
                                lastcommand1 = "%R1Q,2020:3";
                                break;
                            case "Трек":
                                lastcommand1 = "%R1Q,2020:7";
                                break;
                            case "Длин":
                                lastcommand1 = "%R1Q,2020:4";
                                break;
                        }

                        // parametr[0] is scaled by 0.001 and written with the invariant culture,
                        // e.g. -17.5 becomes -0.0175, and 1.ToString() writes 1. For the
                        // get_prism_corr reply, ParseLeicaGeoCom multiplies the value it reads by
                        // 1000.
                        lastcommand2 = "%R1Q,17032:\"RC_user\"," + (parametr[0] * 0.001).ToString() + "," + 1.ToString() + ",\"TelteVio\"";
                        string command3 = "%R1Q,17030:9,\"RC_user\"";
                        lastcommand = lastcommand1 + "\r\n" + lastcommand2 + "\r\n" + command3; // Combine commands with CR+LF
                        break;

                    // Kinds 2 and 3 send a single mode line and leave lastcommand1 and
                    // lastcommand2 empty; an unknown mode text leaves the whole result empty.
                    case 2:
                        switch (mode)
                        {
                            case "Точно":
                                lastcommand = "%R1Q,2020:1";
                                break;
                            case "Норм":
                                lastcommand = "%R1Q,2020:1";
                                break;
                            case "Трек":
                                lastcommand = "%R1Q,2020:7";
                                break;
                            case "Длин":
                                lastcommand = "%R1Q,2020:4";
                                break;
                        }

                        break;

                    // Kind 3 differs from kind 2 in its mode codes for Точно, Норм and Трек, but
                    // sends the same code for Длин.
                    case 3:
                        switch (mode)
                        {
                            case "Точно":
                                lastcommand = "%R1Q,2020:5";
                                break;
                            case "Норм":
                                lastcommand = "%R1Q,2020:5";
                                break;
                            case "Трек":
                                lastcommand = "%R1Q,2020:8";
                                break;
                            case "Длин":
                                lastcommand = "%R1Q,2020:4";
                                break;
                        }

                        break;
                }

                break;
            case "get_prism": //запрос текущего типа призмы
                lastcommand = "%R1Q,17009:";
                break;

            case "get_prism_corr": //запрос константы призмы
                // ParseLeicaGeoCom expects a six-part reply to this string and multiplies parts[5]
                // by 1000 before storing it as PrismConstant.
                lastcommand = "%R1Q,2126:";
                break;

            case "get_mode": //запрос режима измерений

                // ParseLeicaGeoCom folds the numeric code in the reply into MeasurementMode 1 to
                // 4.
                lastcommand = "%R1Q,2021:";
                break;

            case "stop_surv": //прерывание измерений;
                // This string is not a case label in ParseLeicaGeoCom, nor are the control strings
                // that follow it, apart from the search and auto_tracking strings. Their replies
                // produce an unfilled TSData, and lastcommand stays set until the next
                // FormatCommand call.
                lastcommand = "%R1Q,2008:3,1";
                break;
            case "get_surv": //запуск измерений (без ответа на 2024);
                // The same string as the second line of dist, and a separate case label in
                // ParseLeicaGeoCom, so its reply is read exactly like a distance reply.
                lastcommand = "%R1Q,2108:5000,1";
                break;
            case "power_on": //включить
                lastcommand = "%R1Q,112:1";
                break;

            case "power_off": //выключить
                lastcommand = "%R1Q,112:0";
                break;

            case "laser_on": //включить целеуказатель
                lastcommand = "%R1Q,1004:1"; //запуск лазера
                break;

            case "laser_off": //выключить целеуказатель
                lastcommand = "%R1Q,1004:0"; //выключение лазера
                break;

            case "search_range"://задаёт угловое поле для поиска
                // search_range and fine_adjust send the identical string.
                lastcommand = "%R1Q,9037:0.08,0.08,0";
                break;

            case "search_right"://Осуществляет поиск отражателя в угловом поле. После выполнения инструмент остается на месте
                // The right search sends -1 and the left one 1. ParseLeicaGeoCom treats a
                // four-part reply whose last part is 0 as success, logs it and plays the found
                // sound through search_comlete.
                lastcommand = "%R1Q,9051:-1,";
                break;

            case "search_left"://Осуществляет поиск отражателя в угловом поле. После выполнения инструмент остается на месте
                lastcommand = "%R1Q,9051:1,";
                break;

            case "stop_motor": //Останавливает двигатели без выключения автоматического режима
                lastcommand = "%R1Q,6002:4";
                break;

            case "auto_tracking": //Ручное сопровождение (автоматическое наведение на следующий найденный отражатель);
                // ParseLeicaGeoCom logs the reply to this string as success or failure and does
                // not play a sound.
                lastcommand = "%R1Q,9013:";
                break;

            case "rotate_face": //Поворачивает прибор вокруг вертикальной оси на 180 градусов
                lastcommand = "%R1Q,9028:0,0,0";
                break;

            case "fine_adjust": //Устанавливает угловое поле поиска
                lastcommand = "%R1Q,9037:0.08,0.08,0";
                break;

            case "LockState_on": //Включает захват цели
                lastcommand = "%R1Q,18007:1";
                break;
            case "LockState_off": //Выключает захват цели
                lastcommand = "%R1Q,18007:0";
                break;
            case "EGL_ON": //Включает створоуказатель EGL
                lastcommand = "%R1Q,1059:2";
                break;
            case "EGL_OFF": //Выключает створоуказатель EGL
                lastcommand = "%R1Q,1059:0";
                break;

            // Поворот на малые углы по горизонтали
            case "motor_left1":
                // Every motor_* verb sends the same first line, then a second line with a signed
                // pair. Left and right change the first value, up and down the second, and the
                // suffix 1, 2 or 3 picks 0.05, 0.4 or 0.75. Left and down use positive values,
                // right and up negative ones; for example motor_up2 sends 0,-0.4.
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0.05,0";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_left2":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0.4,0";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_left3":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0.75,0";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_right1":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:-0.05,0";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_right2":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:-0.4,0";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_right3":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:-0.75,0";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            // Поворот на малые углы по вертикали
            case "motor_up1":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0,-0.05";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_up2":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0,-0.4";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_up3":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0,-0.75";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_down1":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0,0.05";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_down2":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0,0.4";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_down3":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0,0.75";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

                // Следующая команда неактивна для Leica на 2025 год так что будет ошибка выполнения, для аналогии можно использовать команды начинающие с % пример %R1Q,2010:{0},{1},{2},{3} но варианте Leica сложнее
            case "set_station": //Lпримерная команда для аналогии
                // The first line takes parametr[0] to parametr[3] and the second line parametr[5],
                // both written by string.Format with the invariant culture from the static
                // constructor, e.g. 1234.5 stays 1234.5. When the array has fewer than five
                // elements only a console message is written and the result stays empty.
                if (parametr.Length >= 5)
                {
                    lastcommand1 = string.Format("%R1Q,2010:{0},{1},{2},{3}",
                                    parametr[0],
                                    parametr[1],
                                    parametr[2],
                            parametr[3]);
                    lastcommand2 = string.Format("%R1Q,2113:{0}", parametr[5]);
                    lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                }
                else
                {
                    Console.WriteLine("Массив parametr содержит недостаточно элементов.");
                }
                break;
        }
        TelteVio.TSData data = new TelteVio.TSData(true);
        return lastcommand;
    }

    /// <summary>
    /// Builds word-oriented requests (GET, SET, CONF, PUT) and single-letter control strings. It
    /// clears only lastcommand, so lastcommand1 to lastcommand3 keep their earlier values unless a
    /// search or rotate verb refills them. ParseLeicaGSI decodes the replies by their word codes
    /// alone and does not look at lastcommand.
    /// </summary>
    private string FormatLeicaGSICommand(string command, double[] parametr = null)
    {
        lastcommand = string.Empty;
        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;
        switch (command)
        {
            //Комманды с мультинабором следующая за командой команда на запрос параметров передается через \n
            //В этом случае по умолчанию parseresponse применяется только для последней команды
            //Если нужно добавить обработку для распознавания команд из набора то следует заполнить lastcommand и lastcommand последней команды (далее по коду будет перепись)
            case "dist"://дистанция
                // The word codes requested here, 21, 22 and 31, are the ones ParseLeicaGSI turns
                // into horizontal angle, vertical angle and distance.
                lastcommand = "GET/M/WI21/WI22/WI31";
                break;
            case "angle"://угол
                // не возможно создать запрос угла
                break;
            case "get_station":
                // ParseLeicaGSI reads these four codes back as StationX, StationY, StationZ and
                // InstrumentHeight, each scaled by 0.001.
                lastcommand = "GET/I/WI84/WI85/WI86/WI88"; //запрос координат станции и высоты инструмента
                break;
            case "get_bat":
                lastcommand = "CONF/90"; //получение состояния батареи
                break;
            // As in the GeoCom builder, the variant is keyed on the label text, and a label
            // outside the three cases leaves the result empty.
            case "fine":
                switch (leftOrRight)
                {
                    case "ПР":
                        lastcommand = "SET/161/3"; //установка режима измерения точного отражателя
                        break;
                    case "ПЛ":
                        lastcommand = "SET/161/10"; //установка режима измерения Бесотражательного
                        break;
                    case "БО":
                        lastcommand = "SET/161/7"; //установка режима измерения длинного отражателя
                        break;
                }

                break;
            case "norm":
                switch (leftOrRight)
                {
                    case "ПР":
                        lastcommand = "SET/161/0"; //установка режима измерения нормального отражателя
                        break;
                    case "ПЛ":
                        lastcommand = "SET/161/10"; //установка режима измерения Бесотражательного
                        break;
                    case "БО":
                        lastcommand = "SET/161/7"; //установка режима измерения длинного отражателя
                        break;
                }

                break;
            case "track":
                switch (leftOrRight)
                {
                    case "ПР":
                        lastcommand = "SET/161/4"; //установка режима измерения трекингового
                        break;
                    case "ПЛ":
                        lastcommand = "SET/161/9"; //установка режима измерения быстрого Бесотражательного
                        break;
                    case "БО":
                        lastcommand = "SET/161/9"; //установка режима измерения быстрого длинного отражателя
                        break;
                }

                break;
            case "long":
                switch (leftOrRight)
                {
                    case "ПР":
                        lastcommand = "SET/161/0"; //установка режима измерения длинного
                        break;
                    case "ПЛ":
                        lastcommand = "SET/161/10"; //установка режима измерения Бесотражательного
                        break;
                    case "БО":
                        lastcommand = "SET/161/6"; //установка режима измерения длинного Бесотражательного
                        break;
                }

                break;
            // Only parametr[1] is read; parametr[0] is ignored here. Kinds 1, 2 and 3 map through
            // the mode text to a SET/161 value, so parametr must hold at least two elements. An
            // unknown kind or an unknown mode text leaves the result empty.
            case "set_prism":
                switch (parametr[1])
                {
                    case 1:
                        switch (mode)
                        {
                            case "Точно":
                                lastcommand = "SET/161/3";
                                break;
                            case "Норм":
                                lastcommand = "SET/161/0";
                                break;
                            case "Трек":
                                lastcommand = "SET/161/4";
                                break;
                            case "Длин":
                                lastcommand = "SET/161/0";
                                break;
                        }

                        break;
                    case 3:
                        switch (mode)
                        {
                            case "Точно":
                                lastcommand = "SET/161/6";
                                break;
                            case "Норм":
                                lastcommand = "SET/161/7";
                                break;
                            case "Трек":
                                lastcommand = "SET/161/9";
                                break;
                            case "Длин":
                                lastcommand = "SET/161/6";
                                break;
                        }

                        break;

                    case 2:
                        switch (mode)
                        {
                            case "Точно":
                                lastcommand = "SET/161/10";
                                break;
                            case "Норм":
                                lastcommand = "SET/161/10";
                                break;
                            case "Трек":
                                lastcommand = "SET/161/9";
                                break;
                            case "Длин":
                                lastcommand = "SET/161/10";
                                break;
                        }

                        break;
                }

                break;
            // get_refl and get_mode send the same CONF request, so both replies come back through
            // the same word parsing in ParseLeicaGSI.
            case "get_refl":
                lastcommand = "CONF/161";
                break;
            case "get_mode":
                lastcommand = "CONF/161";
                break;
            case "stop_surv":
                lastcommand = "c";
                break;
            // Sends six PUT lines, each made of a word code and the text
            // GeoCalc.DoubleToStringWithSign returns for arguments 16 and 1000. parametr[0], [1]
            // and [2] go to codes 84, 85 and 86, parametr[3] to 88, parametr[4] to 87 and
            // parametr[5] to 21. With too few elements only a console message is written and
            // nothing is sent.
            case "set_station":

                if (parametr.Length >= 5)
                {
                    string part1 = "PUT/84..10" + TelteVio.GeoCalc.DoubleToStringWithSign(parametr[0], 16, 1000);
                    string part2 = "PUT/85..10" + TelteVio.GeoCalc.DoubleToStringWithSign(parametr[1], 16, 1000);
                    string part3 = "PUT/86..10" + TelteVio.GeoCalc.DoubleToStringWithSign(parametr[2], 16, 1000);
                    string part4 = "PUT/88..10" + TelteVio.GeoCalc.DoubleToStringWithSign(parametr[3], 16, 1000);
                    string part5 = "PUT/87..10" + TelteVio.GeoCalc.DoubleToStringWithSign(parametr[4], 16, 1000);
                    string part6 = "PUT/21...4" + TelteVio.GeoCalc.DoubleToStringWithSign(parametr[5], 16, 1000);
                    lastcommand = part1 + "\r\n" + part2 + "\r\n" + part3 + "\r\n" + part4 + "\r\n" + part5 + "\r\n" + part6; // Combine commands with CR+LF
                }
                else
                {
                    Console.WriteLine("Массив parametr содержит недостаточно элементов.");
                }
                break;

            case "power_on":
                lastcommand = "a"; //включить тс
                break;

            case "power_off":
                lastcommand = "b"; //выключить тс
                break;

            case "laser_on": //включить целеуказатель
                lastcommand = "SET/36/1"; //запуск лазера
                break;

            case "laser_off": //выключить целеуказатель
                lastcommand = "SET/36/0"; //выключение лазера
                break;

            case "search_right"://Осуществляет поиск отражателя в угловом поле. После выполнения инструмент остается на месте
                // Both search directions send the same three lines, so this dialect does not tell
                // left from right.
                lastcommand1 = "GSI/EXTEND";
                lastcommand2 = "PASSWORD";
                lastcommand3 = "POSIT/S/360/10";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2 + "\r\n" + lastcommand3;
                break;

            case "search_left"://Осуществляет поиск отражателя в угловом поле. После выполнения инструмент остается на месте
                lastcommand1 = "GSI/EXTEND";
                lastcommand2 = "PASSWORD";
                lastcommand3 = "POSIT/S/360/10";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2 + "\r\n" + lastcommand3;
                break;

            case "stop_motor": //Останавливает двигатели без выключения автоматического режима
                lastcommand = "SET/158/0";
                break;

            case "auto_tracking": //Ручное сопровождение (автоматическое наведение на следующий найденный отражатель);
                lastcommand = "SET/158/1";
                break;

            case "rotate_face": //Поворачивает прибор вокруг вертикальной оси на 180 градусов
                // rotate_face sends the same two opening lines as the search verbs and a different
                // last line.
                lastcommand1 = "GSI/EXTEND";
                lastcommand2 = "PASSWORD";
                lastcommand3 = "CFACE";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2 + "\r\n" + lastcommand3;
                break;

            case "fine_adjust":


                break;
        }
        TelteVio.TSData data = new TelteVio.TSData(true);
        return lastcommand;
    }

    /// <summary>
    /// Builds two-letter queries and slash-prefixed set commands, joining multi-line commands with
    /// CR+LF. FormatFOIFCommand produces the same string for every verb, so a change here needs the
    /// same change there. ParseSokkia reads the replies by their first two characters, not by
    /// lastcommand.
    /// </summary>
    private string FormatSokkiaCommand(string command, double[] parametr = null)
    {
        lastcommand = string.Empty;
        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;
        switch (command)
        {
            case "dist"://дистанция
                lastcommand = "Ea"; //запуск измерения базы наклонного расстояния
                break;

            case "angle"://угол
                lastcommand = "Ee"; //запуск измерения базы углов наклона
                break;

            case "get_station":
                // get_station sends four queries at once; ParseSokkia handles each reply line on
                // its own, picking the layout by the leading two characters (Da, De, B followed by
                // a space, C followed by a space).
                var part1 = "Da"; // координаты станции по Y(север), X(восток), высота станции
                var part2 = "De";  // высота инструмента, высота цели
                var part3 = "B";  // константа призмы
                var part4 = "C";  // тип призмы
                lastcommand = part1 + "\r\n" + part2 + "\r\n" + part3 + "\r\n" + part4;
                break;

            case "get_bat":
                lastcommand = "Ej"; //запрос состояния батареи
                break;

            case "fine":
                lastcommand = "Xa"; //точное
                break;

            case "norm":
                lastcommand = "Xc"; //норм

                break;
            case "track":
                lastcommand = "Xe"; //трек
                break;

            case "set_prism":
                // part1 starts as /C 2, the same value kind 3 gives, so a kind outside 1 to 3
                // falls back to it. ParseSokkia's C case maps 0, 1, 2 back to kinds 1, 2, 3.
                // parametr[0] is concatenated as written by double.ToString, e.g. -30 gives /B
                // 0,0,0,-30,0,0,0,0,0,0,0,0.
                part1 = "/C 2";

                switch (parametr[1])
                {
                    case 1:
                        part1 = "/C 0"; //призма торцевая (без отражателя)
                        break;

                    case 2:
                        part1 = "/C 1"; //миниотражатель призма 2.5см
                        break;

                    case 3:
                        part1 = "/C 2"; //стандартный отражатель призма 4.0
                        break;
                }

                part2 = "/B 0,0,0," + parametr[0] + ",0,0,0,0,0,0,0,0"; //константа призмы
                lastcommand = part1 + "\r\n" + part2; // Combine commands with CR+LF
                break;

            case "get_prism":
                part1 = "C"; //тип призмы
                part2 = "B";  // константа призмы
                lastcommand = part1 + "\r\n" + part2; // Combine commands with CR+LF
                break;

            case "stop_surv":
                // A single character with code 0x12 rather than a text command.
                lastcommand = ((char)0x12).ToString();
                break;

            case "power_on":
                lastcommand = "*PON"; //включить
                break;

            case "power_off":
                lastcommand = "*POFF"; //выключить
                break;

            case "laser_on": //включить целеуказатель
                lastcommand = "*GLON"; //запуск лазера
                break;

            case "laser_off": //выключить целеуказатель
                lastcommand = "*GLOFF"; //выключение лазера
                break;

            case "search_right":
                lastcommand = "*SJ3 2,1,50,0,,,,"; //поиск с правым вращением 
                break;

            case "search_left":
                lastcommand = "*SJ3 3,1,50,0,,,,"; //поиск с левым вращением 
                break;

            case "stop_motor":
                lastcommand = "*Q"; //остановка мотора
                break;

            case "auto_tracking":
                lastcommand = "*TBON"; //автоматическое наведение на отражатель
                break;

            case "rotate_face":
                lastcommand = "*DHF"; //разворот инструмента
                break;

            case "fine_adjust":
                lastcommand = "*SJ000000"; //точное наведение
                break;

            case "set_station":
                // Writes Y before X: parametr[1] comes first and parametr[0] second, which matches
                // ParseSokkia's Da case, where the first value becomes StationY. Each value uses
                // double.ToString with the invariant culture. With too few elements only a console
                // message is written and nothing is sent.
                if (parametr.Length >= 5)
                {
                    string yCoord = parametr[1].ToString(); // Floats обязаны быть в строках, а также в разном формате
                    string xCoord = parametr[0].ToString();
                    string zCoord = parametr[2].ToString();
                    string heightInstrument = parametr[3].ToString();
                    string heightReflector = parametr[4].ToString();
                    // parametr[5] is taken as radians, converted to degrees and then passed
                    // through ConvertDegToD_MS before it is placed after /Dc.
                    string hzCorner = TelteVio.GeoCalc.ConvertDegToD_MS(TelteVio.GeoCalc.RadiansToDegrees(parametr[5]));

                    part1 = "/Da " + yCoord + "," + xCoord + "," + zCoord;
                    part2 = "/Dc " + hzCorner;
                    part3 = "/De " + heightInstrument + "," + heightReflector + ",,15,1015";
                    lastcommand = part1 + "\r\n" + part2 + "\r\n" + part3; // Combine commands with CR+LF
                }
                else
                {
                    Console.WriteLine("Массив parametr содержит недостаточно элементов.");
                }
                break;
        }
        TelteVio.TSData data = new TelteVio.TSData(true);
        return lastcommand;
    }

    /// <summary>
    /// Produces exactly the string FormatSokkiaCommand produces for every verb, including the
    /// Y-before-X order of set_station; ParseFOIF reads the replies.
    /// </summary>
    private string FormatFOIFCommand(string command, double[] parametr = null)
    {
        lastcommand = string.Empty;
        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;
        switch (command)
        {
            case "dist"://дистанция
                lastcommand = "Ea"; //запуск измерения базы наклонного расстояния
                break;

            case "angle"://угол
                lastcommand = "Ee"; //запуск измерения базы углов наклона
                break;

            case "get_station":
                var part1 = "Da"; // координаты станции по Y(север), X(восток), высота станции
                var part2 = "De";  // высота инструмента, высота цели
                var part3 = "B";  // константа призмы
                var part4 = "C";  // тип призмы
                lastcommand = part1 + "\r\n" + part2 + "\r\n" + part3 + "\r\n" + part4;
                break;

            case "get_bat":
                lastcommand = "Ej"; //запрос состояния батареи
                break;

            case "fine":
                lastcommand = "Xa"; //точное
                break;

            case "norm":
                lastcommand = "Xc"; //норм

                break;
            case "track":
                lastcommand = "Xe"; //трек
                break;

            case "set_prism":
                part1 = "/C 2";

                switch (parametr[1])
                {
                    case 1:
                        part1 = "/C 0"; //призма торцевая (без отражателя)
                        break;

                    case 2:
                        part1 = "/C 1"; //миниотражатель призма 2.5см
                        break;

                    case 3:
                        part1 = "/C 2"; //стандартный отражатель призма 4.0
                        break;
                }

                part2 = "/B 0,0,0," + parametr[0] + ",0,0,0,0,0,0,0,0"; //константа призмы
                lastcommand = part1 + "\r\n" + part2; // Combine commands with CR+LF
                break;

            case "get_prism":
                part1 = "C"; //тип призмы
                part2 = "B";  // константа призмы
                lastcommand = part1 + "\r\n" + part2; // Combine commands with CR+LF
                break;

            case "stop_surv":
                lastcommand = ((char)0x12).ToString();
                break;

            case "power_on":
                lastcommand = "*PON"; //включить
                break;

            case "power_off":
                lastcommand = "*POFF"; //выключить
                break;

            case "laser_on": //включить целеуказатель
                lastcommand = "*GLON"; //запуск лазера
                break;

            case "laser_off": //выключить целеуказатель
                lastcommand = "*GLOFF"; //выключение лазера
                break;

            case "search_right":
                lastcommand = "*SJ3 2,1,50,0,,,,"; //поиск с правым вращением 
                break;

            case "search_left":
                lastcommand = "*SJ3 3,1,50,0,,,,"; //поиск с левым вращением 
                break;

            case "stop_motor":
                lastcommand = "*Q"; //остановка мотора
                break;

            case "auto_tracking":
                lastcommand = "*TBON"; //автоматическое наведение на отражатель
                break;

            case "rotate_face":
                lastcommand = "*DHF"; //разворот инструмента
                break;

            case "fine_adjust":
                lastcommand = "*SJ000000"; //точное наведение
                break;

            case "set_station":
                if (parametr.Length >= 5)
                {
                    string yCoord = parametr[1].ToString(); // Floats обязаны быть в строках, а также в разном формате
                    string xCoord = parametr[0].ToString();
                    string zCoord = parametr[2].ToString();
                    string heightInstrument = parametr[3].ToString();
                    string heightReflector = parametr[4].ToString();
                    string hzCorner = TelteVio.GeoCalc.ConvertDegToD_MS(TelteVio.GeoCalc.RadiansToDegrees(parametr[5]));

                    part1 = "/Da " + yCoord + "," + xCoord + "," + zCoord;
                    part2 = "/Dc " + hzCorner;
                    part3 = "/De " + heightInstrument + "," + heightReflector + ",,15,1015";
                    lastcommand = part1 + "\r\n" + part2 + "\r\n" + part3; // Combine commands with CR+LF
                }
                else
                {
                    Console.WriteLine("Массив parametr содержит недостаточно элементов.");
                }
                break;
        }
        TelteVio.TSData data = new TelteVio.TSData(true);
        return lastcommand;
    }


    /// <summary>
    /// Every result ends with a 0x03 character added after the switch, so an unknown verb returns
    /// only that character. The fixed strings already end in a three-digit checksum as CalculateBCC
    /// computes it: C067 is C followed by 067, the code of 'C', and Z34093 is Z34 followed by 90
    /// XOR 51 XOR 52 = 93.
    /// </summary>
    private string FormatTopcon01Command(string command, double[] parametr = null)
    {

        lastcommand = string.Empty;
        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;
        switch (command)
        {
            case "dist":
            case "get_surv":
                // dist and get_surv share this one measurement start. Its reply begins with '?' or
                // '(' and is read by ParseTopcon using fixed columns.
                lastcommand = "C067"; //запуск измерения
                break;

            case "angle":
                // не возможно создать запрос угла
                break;

            case "get_station":
                // ParseTopcon's 'L' case reads the station reply, picking the short or long layout
                // by length.
                lastcommand = "LR1047"; //запрос координат
                break;

            case "get_bat":
                lastcommand = ""; // команда отсутствует
                break;

            case "fine":
                lastcommand = "Z34093"; // установка режима точного измерения
                break;

            case "norm":
                lastcommand = "Z32091"; // запуск режима нормального
                break;

            case "track":
                lastcommand = "Z33090"; // запуск режима трекинг
                break;

            case "long":
                // отсутствует
                break;

            case "prism":
                // prism and tape send the same string. Its checksum checks out as 'Z' 90 XOR 'B'
                // 66 XOR '0' 48 = 40.
                lastcommand = "ZB0040"; // set prism
                break;

            case "rfls":
                lastcommand = "ZB1041";
                break;

            case "tape":
                lastcommand = "ZB0040"; // set prism
                break;

            case "set_prism":

                // With a null parametr or fewer than two elements, lastcommand stays empty and
                // only the terminator is sent. Kinds 1 and 2 send the same string, and any other
                // kind keeps the ZB1041 default set first.
                if (parametr != null && parametr.Length > 1)
                {
                    lastcommand = "ZB1041";

                    switch (parametr[1])
                    {
                        case 1:
                            lastcommand = "ZB0040"; // ставит безотражательную призму
                            break;

                        case 2:
                            lastcommand = "ZB0040"; // если появится отдельный код на миниотражатель
                            break;

                        case 3:
                            lastcommand = "ZB1041"; // ставит стандартный отражатель призма 40
                            break;
                    }
                }
                break;

            case "get_refl" : 
                lastcommand = ""; // Кода нет
                break;

            case "get_mode" : 
                lastcommand = ""; // Кода нет
                break;

            case "stop_surv":
                // The choice depends on the mode text. In track mode the result is N078, where 78
                // is the code of 'N'; otherwise it is a single character with code 0x04. Both
                // still get the 0x03 terminator.
                if (mode == "Трек")
                {
                    lastcommand = "N078"; // остановка трекинга
                }
                else
                {
                    lastcommand = ((char)0x04).ToString();
                }
                break;

            case "ok":
                // ParseTopcon sends this after every reply other than "006". Its first character
                // has code 6, and "006" is also what CalculateBCC returns for that single
                // character.
                lastcommand = "\u0006006"; // Ответ на любые данные, и стоп команда, но с подтверждением ее получения так как начинается с E6
                break;

            case "set_station":
                // The first call, with six parameters, copies them into the stat fields and sets
                // station_command to 0. ParseTopcon then calls set_station again with no
                // parameters each time the instrument answers "006", and those calls step through
                // the upload using the saved values. X takes parametr[1] and Y parametr[0]. A call
                // with parameters in the middle of an upload starts it again from step 0.
                if (parametr != null && parametr.Length >= 5)
                {
                    statX = parametr[1];
                    statY = parametr[0];
                    statZ = parametr[2];
                    statHZ = parametr[5];
                    statHi = parametr[3];
                    statHt = parametr[4];

                    station_command = 0;
                }

                // Even steps send a bare header with its checksum, e.g. LS2045, where 'L' 76 XOR
                // 'S' 83 XOR '2' 50 = 45. Odd steps send the data line for that header. Step 5
                // sets the counter back to 0, so ParseTopcon stops sending set_station after the
                // final acknowledgement.
                switch (station_command)
                {
                    case 0:
                        lastcommand = "LS2045"; // LS2 с контрольной суммой 045
                        station_command = 1;
                        break;

                    case 1:
                        var end = "m";
                        var part1 = "LS2";
                        // The three coordinates go through DoubleToStringWithSign with arguments
                        // 10 and 10000. The checksum is computed over the whole line, from LS2
                        // through the closing m.
                        string PL = TelteVio.GeoCalc.DoubleToStringWithSign(statX, 10, 10000);
                        string PN = TelteVio.GeoCalc.DoubleToStringWithSign(statY, 10, 10000);
                        string PE = TelteVio.GeoCalc.DoubleToStringWithSign(statZ, 10, 10000);
                        lastcommand = part1 + PL + PN + PE + end + CalculateBCC(part1 + PL + PN + PE + end);
                        station_command = 2;
                        break;

                    case 2:
                        lastcommand = "LS4043";
                        station_command = 3;
                        break;

                    case 3:
                        part1 = "LS4";
                        end = "m";
                        // Instrument and target height use arguments 7 and 10000, and the checksum
                        // covers LS4, both values and m.
                        string HI = TelteVio.GeoCalc.DoubleToStringWithSign(statHi, 7, 10000);
                        string HT = TelteVio.GeoCalc.DoubleToStringWithSign(statHt, 7, 10000);
                        lastcommand = part1 + HI + HT + end + CalculateBCC(part1 + HI + HT + end);
                        station_command = 4;
                        break;

                    case 4:
                        lastcommand = "LS1046";
                        station_command = 5;
                        break;

                    case 5:
                        part1 = "LS1";
                        end = "d";
                        // The angle goes from radians to degrees, through FormatDegreesToDMSS,
                        // back to a double parsed with the invariant culture, and then into
                        // DoubleToStringWithSign with arguments 8 and 1. FormatTopcon1Command uses
                        // FormatDegreesToDMS and 7 instead.
                        string HZ = TelteVio.GeoCalc.DoubleToStringWithSign(double.Parse(TelteVio.GeoCalc.FormatDegreesToDMSS(TelteVio.GeoCalc.RadiansToDegrees(statHZ))), 8, 1);
                        lastcommand = part1 + HZ + end + CalculateBCC(part1 + HZ + end);
                        station_command = 0;
                        break;
                }
                Console.WriteLine(station_command);
                Console.WriteLine(lastcommand);
                break;

        }
        TelteVio.TSData data = new TelteVio.TSData(true);
        // Added after every verb, so callers always get a 0x03-terminated string, even when no
        // case matched.
        lastcommand = lastcommand + "\x03";
        return lastcommand;
    }

    /// <summary>
    /// Uses the same checksummed strings as FormatTopcon01Command for the verbs it has, and
    /// likewise appends 0x03. It knows fewer verbs (for example no angle or get_station) and throws
    /// NotSupportedException for any verb it lacks instead of returning only the terminator.
    /// </summary>
    private string FormatHiTargetCommand(string command, double[] parametr = null)
    {
        lastcommand = string.Empty;
        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;
        switch (command)
        {
            case "dist":
                // In track mode a track command goes out through SendMessage before C067 is
                // assigned. If that nested send formats synchronously, it overwrites lastcommand,
                // so the assignment below has to stay after it for dist to return C067.
                if (mode == "Трек")
                {
                    SendMessage("track");
                }
                lastcommand = "C067"; //запуск измерения
                break;

            case "fine":
                lastcommand = "Z34093"; // установка режима точного измерения
                break;

            case "norm":
                lastcommand = "Z32091"; // запуск режима нормального
                break;

            case "track":
                lastcommand = "Z33090"; // запуск режима трекинг
                break;

            case "long":
                // отсутствует
                break;

            case "prism":
                lastcommand = "ZB0040"; // set prism
                break;

            case "rfls":
                lastcommand = "ZB1041";
                break;

            case "tape":
                lastcommand = "ZB0040"; // set prism
                break;

            case "set_prism":

                // Behaves like the set_prism of FormatTopcon01Command: fewer than two parameters
                // sends only the terminator, and kinds 1 and 2 share ZB0040.
                if (parametr != null && parametr.Length > 1)
                {
                    lastcommand = "ZB1041";

                    switch (parametr[1])
                    {
                        case 1:
                            lastcommand = "ZB0040"; // ставит безотражательную призму
                            break;

                        case 2:
                            lastcommand = "ZB0040"; // если появится отдельный код на миниотражатель
                            break;

                        case 3:
                            lastcommand = "ZB1041"; // ставит стандартный отражатель призма 40
                            break;
                    }
                }
                break;

            case "stop_surv":
                if (mode == "Трек")
                {
                    lastcommand = "N078"; // остановка трекинга
                }
                else
                {
                    lastcommand = ((char)0x04).ToString();
                }
                break;

            case "ok":
                lastcommand = "\u0006006"; // Ответ на любые данные, и стоп команда но с подтверждением ее получения так как начинается с E6
                break;
            default:
                throw new NotSupportedException("2Selected protocol is not supported.");
                
        }
        TelteVio.TSData data = new TelteVio.TSData(true);
        lastcommand = lastcommand + "\x03";
        return lastcommand;
    }


    /// <summary>
    /// Has the same verbs and checksummed fixed strings as FormatTopcon01Command, except
    /// get_station, which sends L076, and set_station, which here sends X/Y, Z and the angle as
    /// three header and data pairs with narrower fields and a factor of 1000.
    /// </summary>
    private string FormatTopcon1Command(string command, double[] parametr = null)
    {
        lastcommand = string.Empty;
        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;


        switch (command)
        {
            case "dist":
            case "get_surv":
                lastcommand = "C067"; //запуск измерения
                break;

            case "angle":
                // не возможно создать запрос угла
                break;

            case "get_station":
                lastcommand = "L076"; //запрос координат
                break;

            case "get_bat":
                lastcommand = ""; // команда отсутствует
                break;

            case "fine":
                lastcommand = "Z34093"; // установка режима точного измерения
                break;

            case "norm":
                lastcommand = "Z32091"; // запуск режима нормального
                break;

            case "track":
                lastcommand = "Z33090"; // запуск режима трекинг
                break;

            case "long":
                // отсутствует
                break;

            case "prism":
                lastcommand = "ZB0040"; // set prism
                break;

            case "rfls":
                lastcommand = "ZB1041";
                break;

            case "tape":
                lastcommand = "ZB0040"; // set prism
                break;

            case "set_prism":

                if (parametr != null && parametr.Length > 1)
                {
                    lastcommand = "ZB1041";

                    switch (parametr[1])
                    {
                        case 1:
                            lastcommand = "ZB0040"; // ставит безотражательную призму
                            break;

                        case 2:
                            lastcommand = "ZB0040"; // если появится отдельный код
                            break;

                        case 3:
                            lastcommand = "ZB1041"; // ставит стандартный отражатель призма 40
                            break;
                    }
                }
                break;

            case "get_refl":
                lastcommand = ""; // Кода нет
                break;

            case "get_mode":
                lastcommand = ""; // Кода нет
                break;

            case "stop_surv":
                if (mode == "Трек")
                {
                    lastcommand = "N078"; // остановка трекинга
                }
                else
                {
                    lastcommand = ((char)0x04).ToString();
                }
                break;

            case "ok":
                lastcommand = "\u0006006"; // Ответ на любые данные, и стоп команда, но с подтверждением ее получения так как начинается с E6
                break;

            case "set_station":
                // As in the other Topcon builder, the later steps come from ParseTopcon with no
                // parameters. This branch stores neither statHi nor statHt and sends no heights;
                // it takes X from parametr[1] and Y from parametr[0].
                if (parametr != null && parametr.Length >= 5)
                {
                    statX = parametr[1];
                    statY = parametr[0];
                    statZ = parametr[2] * -1; // в Топконах Z вниз
                    statHZ = parametr[5];

                    station_command = 0;
                }

                switch (station_command)
                {
                    case 0:
                        lastcommand = "I073"; // I с контрольной суммой 073
                        station_command = 1;
                        break;

                    case 1:
                        var end = "m";
                        var part1 = "I";
                        // The two plane coordinates use DoubleToStringWithSign with arguments 7
                        // and 1000, and the checksum covers I, both values and m.
                        string PL = TelteVio.GeoCalc.DoubleToStringWithSign(statX, 7, 1000);
                        string PN = TelteVio.GeoCalc.DoubleToStringWithSign(statY, 7, 1000);
                        lastcommand = part1 + PL + PN + end + CalculateBCC(part1 + PL + PN + end); // Вычисляем BCC и добавляем
                        station_command = 2;
                        break;

                    case 2:
                        lastcommand = "K075";
                        station_command = 3;
                        break;

                    case 3:
                        part1 = "K";
                        // The Z line ends in mz rather than m, and both letters are part of the
                        // checksummed text.
                        end = "mz";
                        string PE = TelteVio.GeoCalc.DoubleToStringWithSign(statZ, 7, 1000);
                        lastcommand = part1 + PE + end + CalculateBCC(part1 + PE + end);
                        station_command = 4;
                        break;

                    case 4:
                        lastcommand = "J074";
                        station_command = 5;
                        break;

                    case 5:
                        part1 = "J";
                        end = "d";
                        // The angle uses FormatDegreesToDMS and width argument 7, so its text is
                        // built differently from FormatTopcon01Command's LS1 line, which uses
                        // FormatDegreesToDMSS and 8.
                        string HZ = TelteVio.GeoCalc.DoubleToStringWithSign(double.Parse(TelteVio.GeoCalc.FormatDegreesToDMS(TelteVio.GeoCalc.RadiansToDegrees(statHZ))), 7, 1);
                        lastcommand = part1 + HZ + end + CalculateBCC(part1 + HZ + end);
                        station_command = 0;
                        break;
                }
                break;
        }
        TelteVio.TSData data = new TelteVio.TSData(true);
        lastcommand = lastcommand + "\x03";
        return lastcommand;
    }

    /// <summary>
    /// Passes every payload through nikon.NikonPrt and joins two-part commands with CR+LF. No
    /// terminator is added after the switch, and ParseNikon reads the replies without looking at
    /// lastcommand.
    /// </summary>
    private string FormatNikonCommand(string command, double[] parametr = null)
    {
        lastcommand = string.Empty;    
        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;

        switch (command)
        {
            case "dist":
                // dist always sends a measurement command followed by $DNX. The measurement
                // command depends on the mode text: $TRK for Норм, $HTR for Трек, and $MSR for
                // Точно, Длин or any other text.
                var part1 = nikon.NikonPrt("$DNX"); // Доп. пакет
                var part2 = nikon.NikonPrt("$MSR"); // Основной пакет

                switch (mode)
                {
                    case "Точно": part2 = nikon.NikonPrt("$MSR"); break;
                    case "Норм": part2 = nikon.NikonPrt("$TRK"); break;
                    case "Трек": part2 = nikon.NikonPrt("$HTR"); break;
                    case "Длин": part2 = nikon.NikonPrt("$MSR"); break;
                }

                lastcommand = part2 + "\r\n" + part1;
                break;

            case "angle":
                // не возможно создать запрос угла
                break;

            case "get_station":
                // The reply carries XB, YB, ZB and HI tokens, which ParseNikon reads into the
                // station fields.
                lastcommand = nikon.NikonPrt("*?BSE"); // запрос координат
                break;

            case "get_bat":
                lastcommand = nikon.NikonPrt("?BAT"); // запрос заряда батареи
                break;

            case "laser_on":
                lastcommand = nikon.NikonPrt("$LPT1"); // включение целеуказателя
                break;

            case "laser_off":
                lastcommand = nikon.NikonPrt("$LPT0"); // выключение целеуказателя
                break;

            case "set_ht":
                // set_ht reads parametr[0] without a null check, so the array must hold at least
                // one element. The value is written with arguments 6 and 10000.
                var b1 = TelteVio.GeoCalc.DoubleToStringWithSign(parametr[0], 6, 10000); // Число конвертируется в строку
                lastcommand = nikon.NikonPrt("*!H-T" + (b1)); // установка высоты цели
                break;

            case "set_prism":

                // The target line defaults to !TGTN, the same line kind 3 gives, and an unknown
                // kind keeps that default. parametr[0] is written with arguments 3 and 1 for the
                // second line. With fewer than two elements the result is empty.
                if (parametr != null && parametr.Length > 1)
                {
                    part1 = nikon.NikonPrt("!TGTN");

                    switch (parametr[1])
                    {
                        case 1:
                            part1 = nikon.NikonPrt("!TGTP"); // ставит безотражательную призму
                            break;

                        case 2:
                            part1 = nikon.NikonPrt("!TGTR");
                            break;

                        case 3:
                            part1 = nikon.NikonPrt("!TGTN"); // ставит стандартный отражатель призма 40
                            break;
                    }
                    var b2 = TelteVio.GeoCalc.DoubleToStringWithSign(parametr[0], 3, 1); // Число конвертируется в строку
                    part2 = nikon.NikonPrt("!PSM" + (b2));

                    lastcommand = part1 + "\r\n" + part2;
                }
                break;

            case "get_prism":
                lastcommand = nikon.NikonPrt("?PSM"); // запрос константы призмы
                break;

            case "get_ht":
                lastcommand = nikon.NikonPrt("*?H-T"); // запрос высоты призмы
                break;

            case "get_refl": // Кода нет
                break;

            case "get_mode": // Кода нет
                break;

            case "stop_surv":
                lastcommand = nikon.NikonPrt("$DOF"); // остановка трекинга
                break;

            case "set_station":
                // Unlike the Topcon builders, X is parametr[0] and Y parametr[1]. Both lines are
                // built in this one call, so station_command is not involved. With a null array or
                // fewer than five elements the result is empty.
                if (parametr != null && parametr.Length >= 5)
                {
                    statX = parametr[0];
                    statY = parametr[1];
                    statZ = parametr[2];
                    statHZ = parametr[5];
                    statHi = parametr[3];
                    statHt = parametr[4];

                    var c1 = TelteVio.GeoCalc.DoubleToStringWithSign(statX, 11, 10000);
                    var c2 = TelteVio.GeoCalc.DoubleToStringWithSign(statY, 11, 10000);
                    var c3 = TelteVio.GeoCalc.DoubleToStringWithSign(statZ, 11, 10000);
                    var c4 = TelteVio.GeoCalc.DoubleToStringWithSign(statHi, 6, 10000);
                    // The base line puts the instrument height first, written with arguments 6 and
                    // 10000, then X, Y and Z, each written with 11 and 10000, separated by single
                    // spaces.
                    part1 = nikon.NikonPrt("*!BSE" + (c4) + " " + (c1) + " " + (c2) + " " + (c3));

                    // The angle goes radians → degrees → FormatDegreesToDMS → double →
                    // DoubleToStringWithSign with 7 and 1, and Substring(1) then removes the first
                    // character of that text.
                    var c5 = TelteVio.GeoCalc.DoubleToStringWithSign(double.Parse(TelteVio.GeoCalc.FormatDegreesToDMS(TelteVio.GeoCalc.RadiansToDegrees(statHZ))), 7, 1).Substring(1);

                    part2 = nikon.NikonPrt("!HAN" + (c5));

                    lastcommand = part1 + "\r\n" + part2;
                }
                break;
        }
        TelteVio.TSData data = new TelteVio.TSData(true);

        return lastcommand;
    }

    /// <summary>
    /// Uses the same NikonPrt wrapping and mostly the same payloads as FormatNikonCommand, but
    /// sends dist as two separate calls. For set_prism and set_station it fills lastcommand1 and
    /// lastcommand2 rather than locals, and those keep their values from earlier calls.
    /// </summary>
    private string FormatTrimbleCommand(string command, double[] parametr = null)
    {
        lastcommand = string.Empty;
        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;
        switch (command)
        {

            case "dist":
                // mainForm.coomand_dist makes the dist verb alternate between two requests. When
                // it is 0, this call sends $DNX and sets it to 1; the next dist call sends the
                // mode-dependent measurement command and sets it back to 0. ParseTrimble sends
                // dist again while the flag is 1, which is what triggers the second half.
                if (mainForm.coomand_dist == 0)
                {
                    lastcommand = nikon.NikonPrt("$DNX");
                    mainForm.coomand_dist = 1;
                }
                else
                {
                    lastcommand = nikon.NikonPrt("$MSR");
                    switch (mode)
                    {
                        case "Точно": lastcommand = nikon.NikonPrt("$MSR"); break;
                        case "Норм": lastcommand = nikon.NikonPrt("$TRK"); break;
                        case "Трек": lastcommand = nikon.NikonPrt("$HTR"); break;
                        case "Длин": lastcommand = nikon.NikonPrt("$MSR"); break;
                    }
                    mainForm.coomand_dist = 0;
                }
                break;

            case "angle":
                // не возможно создать запрос угла
                break;

            case "get_station":
                lastcommand = nikon.NikonPrt("*?BSE"); // запрос координат
                break;

            case "get_bat":
                lastcommand = nikon.NikonPrt("?BAT"); // запрос заряда батареи
                break;

            case "laser_on":
                lastcommand = nikon.NikonPrt("$LPT1"); // включение целеуказателя
                break;

            case "laser_off":
                lastcommand = nikon.NikonPrt("$LPT0"); // выключение целеуказателя
                break;

            case "set_ht":
                var b1 = TelteVio.GeoCalc.DoubleToStringWithSign(parametr[0], 6, 10000); // Число конвертируется в строку
                lastcommand = nikon.NikonPrt("*!H-T" + (b1)); // установка высоты цели
                break;

            case "set_prism":

                if (parametr != null && parametr.Length > 1)
                {
                    lastcommand1 = nikon.NikonPrt("!TGTN");

                    switch (parametr[1])
                    {
                        case 1:
                            lastcommand1 = nikon.NikonPrt("!TGTP"); // ставит безотражательную призму
                            break;

                        case 2:
                            lastcommand1 = nikon.NikonPrt("!TGTR");
                            break;

                        case 3:
                            lastcommand1 = nikon.NikonPrt("!TGTN"); // ставит стандартный отражатель призма 40
                            break;
                    }
                    var b2 = TelteVio.GeoCalc.DoubleToStringWithSign(parametr[0], 3, 1); // Число конвертируется в строку
                    lastcommand2 = nikon.NikonPrt("!PSM" + (b2));

                    lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                }
                break;

            case "get_prism":
                lastcommand = nikon.NikonPrt("?PSM"); // запрос константы призмы
                break;

            case "get_ht":
                lastcommand = nikon.NikonPrt("*?H-T"); // запрос высоты призмы
                break;

            case "get_refl": // Кода нет
                break;

            case "get_mode": // Кода нет
                break;

            case "stop_surv":
                // stop_surv sends $DNX here, where the Nikon builder sends $DOF, and does not
                // change coomand_dist.
                lastcommand = nikon.NikonPrt("$DNX"); // остановка трекинга
                break;

            case "set_station":
                // Builds the same two lines as FormatNikonCommand's set_station, with X from
                // parametr[0] and Y from parametr[1]. With a null array or too few elements the
                // result is empty.
                if (parametr != null && parametr.Length >= 5)
                {
                    statX = parametr[0];
                    statY = parametr[1];
                    statZ = parametr[2];
                    statHZ = parametr[5];
                    statHi = parametr[3];
                    statHt = parametr[4];

                    var c1 = TelteVio.GeoCalc.DoubleToStringWithSign(statX, 11, 10000);
                    var c2 = TelteVio.GeoCalc.DoubleToStringWithSign(statY, 11, 10000);
                    var c3 = TelteVio.GeoCalc.DoubleToStringWithSign(statZ, 11, 10000);
                    var c4 = TelteVio.GeoCalc.DoubleToStringWithSign(statHi, 6, 10000);
                    lastcommand1 = nikon.NikonPrt("*!BSE" + (c4) + " " + (c1) + " " + (c2) + " " + (c3));

                    var c5 = TelteVio.GeoCalc.DoubleToStringWithSign(double.Parse(TelteVio.GeoCalc.FormatDegreesToDMS(TelteVio.GeoCalc.RadiansToDegrees(statHZ))), 7, 1).Substring(1);

                    lastcommand2 = nikon.NikonPrt("!HAN" + (c5));

                    lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                }
                break;
        }
        TelteVio.TSData data = new TelteVio.TSData(true);

        return lastcommand;
    }
    /// <summary>
    /// Many requests here repeat the request code in their second comma field, for example
    /// %R1Q,2009,2009:. ParseFoifGeoCom dispatches on the third field of a reply, not on
    /// lastcommand. Requests that carry 999 or 0 in that field have no matching case in
    /// ParseFoifGeoCom, so their replies produce an unfilled TSData.
    /// </summary>
    private string FormatFoifGeoComCommand(string command, double[] parametr = null)
    {
        lastcommand = string.Empty;
        lastcommand1 = string.Empty;
        lastcommand2 = string.Empty;
        lastcommand3 = string.Empty;
        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;

        switch (command)
        {
            //Комманды с мультинабором следующая за командой команда на запрос параметров передается через \n
            //В этом случае по умолчанию parseresponse применяется только для последней команды
            //Если нужно добавить обработку для распознавания команд из набора то следует заполнить lastcommand и lastcommand последней команды (далее по коду будет перепись)

            case "dist": //дистанция
                // ParseFoifGeoCom's 17017 case reads the measurement reply and converts the
                // vertical angle with ConvertToZeroAtZenith.
                lastcommand = "%R1Q,17017,17017:2";
                break;

            case "angle": //угол
                string command1 = "%R1Q,2108:0,1";
                lastcommand = command1;
                break;

            case "get_station": //запрос координат и высоты инструмента
                // ParseFoifGeoCom's 2009 case expects eight parts and reads station X, Y, Z and
                // instrument height from parts 4 to 7.
                lastcommand = "%R1Q,2009,2009:"; //запрос координат станции
                break;

            case "get_bat": //запрос состояния батареи
                lastcommand = "%R1Q,50005,50005:"; //запрос состояния батареи
                break;

            case "fine": //точное (работает только для отражателей)
                // These codes pair with the 2021 case of ParseFoifGeoCom: 2 reads back as
                // MeasurementMode 1, 1 as 2, 6 as 3 and 10 as 4, so a mode that is set can be
                // recognised when it is read back.
                lastcommand = "%R1Q,2020,2020:2";
                break;
            case "norm":
                lastcommand = "%R1Q,2020,2020:1";
                break;
            case "track": //трек (работает только для отражателей)
                lastcommand = "%R1Q,2020,2020:6";
                break;
            case "long": //длинное (работает только для отражателей)
                lastcommand = "%R1Q,2020,2020:10";
                break;

            case "set_prism": //добавление отражателя, отражательной пленки или без отражательной призмы

                // Kinds 1, 2 and 3 send 0, 2 and 1. The 50012 case of ParseFoifGeoCom maps 0, 2
                // and 1 back to 1, 2 and 3, so reading the prism back returns the kind that was
                // set. A null parametr throws, and an unknown kind leaves the result empty.
                switch (parametr[1])
                {
                    case 1:
                        lastcommand =  "%R1Q,50011,999:0";
                        break;
                    case 2:
                        lastcommand =  "%R1Q,50011,999:2";
                        break;

                    case 3:
                        lastcommand =  "%R1Q,50011,999:1";
                        break;
                }
                break;

            case "set_prism_corr": //добавление константы призмы
                // parametr[0] is appended as double.ToString writes it under the invariant
                // culture, e.g. -17.5 gives %R1Q,2024,999:-17.5.
                lastcommand =  "%R1Q,2024,999:" + parametr[0] ;
                break;

            case "get_prism": //запрос текущего типа призмы
                lastcommand = "%R1Q,50012,50012:";
                break;

            case "get_prism_corr": //запрос константы призмы
                lastcommand = "%R1Q,2023,2023:";
                break;

            case "get_mode": //запрос режима измерений

                lastcommand = "%R1Q,2021,2021:";
                break;

            case "stop_surv": //прерывание измерений;
                // stop_surv, laser, stop_motor and the 999 requests carry a field value that no
                // case in ParseFoifGeoCom matches, so their replies leave TSData unfilled.
                lastcommand = "%R1Q,2008,0:0,0";
                break;
            case "get_surv": //запуск измерений (без ответа на 2024);
                lastcommand = "%R1Q,2108:5000,1";
                break;
            case "power_on": //включить
                lastcommand = "%R1Q,112:1";
                break;

            case "power_off": //выключить
                lastcommand = "%R1Q,112:0";
                break;

            case "laser_on": //включить целеуказатель
                lastcommand = "%R1Q,1004,0:2"; //запуск лазера
                break;

            case "laser_off": //выключить целеуказатель
                lastcommand = "%R1Q,1004,0:0"; //выключение лазера
                break;

            case "search_range"://задаёт угловое поле для поиска
                lastcommand = "%R1Q,9037:0.08,0.08,0";
                break;

            case "search_right"://Осуществляет поиск отражателя в угловом поле. После выполнения инструмент остается на месте
                lastcommand = "%R1Q,9051:-1,";
                break;

            case "search_left"://Осуществляет поиск отражателя в угловом поле. После выполнения инструмент остается на месте
                lastcommand = "%R1Q,9051:1,";
                break;

            case "stop_motor": //Останавливает двигатели без выключения автоматического режима
                lastcommand = "%R1Q,9007,0:0.0000,0.0000,0";
                break;

            case "auto_tracking": //Ручное сопровождение (автоматическое наведение на следующий найденный отражатель);
                lastcommand = "%R1Q,9013:";
                break;

            case "rotate_face": //Поворачивает прибор вокруг вертикальной оси на 180 градусов
                lastcommand = "%R1Q,9028,9028:0,0,0";
                break;

            case "fine_adjust": //Устанавливает угловое поле поиска
                // Unlike search_range, fine_adjust sends its own pair of values, which differs
                // from the GeoCom builder, where both verbs send the same string.
                lastcommand = "%R1Q,9037,9037:0.1396,0.0698,0";
                break;

            case "LockState_on": //Включает захват цели
                lastcommand = "%R1Q,18007:1";
                break;
            case "LockState_off": //Выключает захват цели
                lastcommand = "%R1Q,18007:0";
                break;
            case "EGL_ON": //Включает створоуказатель EGL
                lastcommand = "%R1Q,1059:2";
                break;
            case "EGL_OFF": //Выключает створоуказатель EGL
                lastcommand = "%R1Q,1059:0";
                break;

            // Поворот на малые углы по горизонтали
            case "motor_left1":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0.05,0";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_left2":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0.4,0";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_left3":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0.75,0";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_right1":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:-0.05,0";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_right2":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:-0.4,0";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_right3":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:-0.75,0";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            // Поворот на малые углы по вертикали
            case "motor_up1":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0,-0.05";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_up2":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0,-0.4";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_up3":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0,-0.75";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_down1":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0,0.05";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_down2":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0,0.4";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            case "motor_down3":
                lastcommand1 = "%R1Q,6001:1";
                lastcommand2 = "%R1Q,6004:0,0.75";
                lastcommand = lastcommand1 + "\r\n" + lastcommand2;
                break;

            // This builder splits the station into two verbs: set_station sends parametr[0] to
            // parametr[3], and set_station_angle sends parametr[5]. Both are written with the
            // invariant culture, and with too few elements only a message is printed or nothing
            // happens.
            case "set_station": //установка координат станции
                if (parametr.Length >= 5)
                {
                    lastcommand = string.Format("%R1Q,2010,999:{0},{1},{2},{3}",
                                    parametr[0],
                                    parametr[1],
                                    parametr[2],
                            parametr[3]);
                }
                else
                {
                    Console.WriteLine("Массив parametr содержит недостаточно элементов.");
                }
                break;

            case "set_station_angle": //установка дирекционного угла станции
                if (parametr.Length >= 5)
                {
                    lastcommand = string.Format("%R1Q,2113,999:{0}", parametr[5]);
                }
                break;
        }
        TelteVio.TSData data = new TelteVio.TSData(true);
        return lastcommand;
    }
    
    /// <summary>
    /// Reads only the text from the last '%' onward, splits it on commas and colons, and chooses
    /// the layout by the exact lastcommand string rather than by the reply. A reply such as
    /// %R1P,0,0:0,1.2,1.5,10.0 splits into seven parts, so after a dist request it gives
    /// HorizontalAngle 1.2, VerticalAngle 1.5 and Distance 10.0 exactly as sent. A reply with the
    /// wrong part count is ignored and lastcommand stays for the next reply.
    /// </summary>
    private TelteVio.TSData ParseLeicaGeoCom(string response)
    {
        // Получаем текущий режим измерений
        string mode = mainForm.TS_mode.Text;
        // Пытаемся получить индекс последнего вхождения символа '%' в ответе
        int lastPercentIndex = response.LastIndexOf('%');
        // Инициализация переменной для хранения последней строки ответа
        string lastResponse = "";
        // Проверка на наличие '%' в ответе
        if (lastPercentIndex != -1)
        {
            // Получаем подстроку, начиная с последнего '%' до конца ответа
            lastResponse = response.Substring(lastPercentIndex);
        }

        // Разбиение текущей строки на части по разделителям: запятая и двоеточие
        var parts = lastResponse.Split(new[] { ',', ':' });

        // Создаем объект TSData для хранения данных
        TelteVio.TSData data = new TelteVio.TSData(true);
        Console.WriteLine("parts.Length" + parts.Length);
        // A lastcommand that matches no case, including the empty string left after a reply was
        // consumed, returns the TSData unfilled.
        switch (lastcommand)
        {
            // В зависимости от последней отправленной команды заполняем объект TSData

            // Пример для команд измерения дистанции и угла
            case "%R1Q,2008:1,1\r\n%R1Q,2108:5000,1":
            case "%R1Q,2108:5000,1":

                // Exactly seven parts are needed. Values are stored only when all three numbers
                // parse, but once the count matches, lastcommand is cleared either way, so a reply
                // with text in place of numbers still ends the wait for this request.
                if (parts.Length == 7)
                {
                    if (double.TryParse(parts[4], out double horizontalAngle) && double.TryParse(parts[5], out double verticalAngle) && double.TryParse(parts[6], out double distance))
                    {

                        data.HorizontalAngle = horizontalAngle;
                        data.VerticalAngle = verticalAngle;
                        data.Distance = distance;
                        Console.WriteLine($"TS DataLeicaGeoCom: HZ={data.HorizontalAngle}, VA={data.VerticalAngle}, D={data.Distance}");
                    }
                    else
                    {
                        Console.WriteLine("Ошибка: измерения не являются числами");
                    }
                    lastcommand = "";
                }
                break;

            // Измерение угла
            case "%R1Q,2108:0,1":
                // Needs the same seven parts as the distance case, but reads only parts 4 and 5
                // and leaves Distance unset.
                if (parts.Length == 7)
                {
                    if (double.TryParse(parts[4], out double horizontalAngle1) && double.TryParse(parts[5], out double verticalAngle1))
                    {
                        data.HorizontalAngle = horizontalAngle1;
                        data.VerticalAngle = verticalAngle1;

                        Console.WriteLine($"TS DataicaGeoCom: HZ={data.HorizontalAngle}, VA={data.VerticalAngle}");
                    }
                    else
                    {
                        Console.WriteLine("Ошибка: углы не являются числами");
                    }
                    lastcommand = "";
                }
                break;

            // Запрос координат и высоты станции
            case "%R1Q,2009:":
                // Ответ от returncode не смотрим, только содержание
                if (parts.Length == 8)
                {
                    // All four values must parse before any is stored, so a single bad field
                    // leaves every station field unset.
                    if (double.TryParse(parts[4], out double statx) && double.TryParse(parts[5], out double staty) && double.TryParse(parts[6], out double statz) && double.TryParse(parts[7], out double instrh))
                    {

                        data.StationX = statx;
                        data.StationY = staty;
                        data.StationZ = statz;
                        data.InstrumentHeight = instrh;
                    }
                    else
                    {
                        Console.WriteLine("Ошибка: координаты станции не являются числами");
                    }
                    lastcommand = "";
                }
                break;

            // Запрос состояния батареи
            case "%R1Q,5039:":
                // Ответ от returncode не смотрим, только содержание
                if (parts.Length == 7)
                {
                    // The battery level is stored as read from parts[4], without scaling.
                    if (double.TryParse(parts[4], out double batlevel))
                    {
                        data.BatteryLevel = batlevel;
                    }
                    else
                    {
                        Console.WriteLine("Ошибка: уровень заряда не являются числом");
                    }
                    lastcommand = "";
                }
                break;

            // Запрос константы призмы
            case "%R1Q,2126:":

                // Needs six parts and reads the last one, multiplying it by 1000; for example
                // 0.0175 becomes 17.5.
                if (parts.Length == 6)
                {
                    if (double.TryParse(parts[5], out double constr))
                    {
                        data.PrismConstant = constr * 1000;
                    }
                    else
                    {
                        Console.WriteLine("Ошибка: константа призмы не являются числом");
                    }
                    lastcommand = "";
                }
                break;

            // Запрос режима измерений
            case "%R1Q,2021:":



                // A reply like %R1P,0,0:0,3 has five parts, and parts[4] = 3 becomes
                // MeasurementMode 2. Codes 1, 2 and 5 map to 1; 6 to 9 map to 3; 4 maps to 4. Any
                // other code leaves MeasurementMode as TSData(true) set it.
                if (parts.Length == 5)
                {
                    if (double.TryParse(parts[4], out double meas))
                    {
                        switch (meas)
                        {
                            case 1: data.MeasurementMode = 1; break;
                            case 2: data.MeasurementMode = 1; break;
                            case 5: data.MeasurementMode = 1; break;
                            case 3: data.MeasurementMode = 2; break;
                            case 6: data.MeasurementMode = 3; break;
                            case 7: data.MeasurementMode = 3; break;
                            case 8: data.MeasurementMode = 3; break;
                            case 9: data.MeasurementMode = 3; break;
                            case 4: data.MeasurementMode = 4; break;

                        }
                    }
                    else
                    {
                        Console.WriteLine("Ошибка: тип измерений не корректен");
                    }
                    lastcommand = "";
                }
                break;


            // Поиск с левым или правым вращением
            case "%R1Q,9051:1,":
            case "%R1Q,9051:-1,":
                // A reply like %R1P,0,0:0 splits into four parts. A last part of 0 counts as
                // success and anything else as failure; lastcommand is cleared in both cases, and
                // only success plays the sound through search_comlete.
                if (parts.Length == 4)
                {
                    if (parts[3] == "0")
                    {
                        mainForm.LogEvent("Отражатель найден.");
                        lastcommand = "";
                        search_comlete();
                    }
                    else
                    {
                        mainForm.LogEvent("Поиск не выполнен.");
                        lastcommand = "";
                    }
                }
                break;


            case "%R1Q,9013:":
                // Uses the same four-part test as the search replies, but only logs the outcome
                // and plays no sound.
                if (parts.Length == 4)
                {
                    if (parts[3] == "0")
                    {
                        mainForm.LogEvent("Захват выполнен.");
                        lastcommand = "";

                    }
                    else
                    {
                        mainForm.LogEvent("Захват не выполнен.");
                        lastcommand = "";
                    }
                }
                break;
        }
        return data;
    }

    /// <summary>
    /// Scans the space-separated words of a reply, ignoring any leading '*'. Each word of at least
    /// seven characters is split into a two-character word code, an info part up to the first '+'
    /// or '-' after position 2, that sign, and the data. For the word 21.102+01234560 the code is
    /// 21 and the data 01234560, and the signed value 1234560 × 0.00001 = 12.3456 is read as
    /// 12°34'56" and stored as about 0.2196 radians. A later word with the same code overwrites an
    /// earlier one.
    /// </summary>
    private TelteVio.TSData ParseLeicaGSI(string response)
    {
        TelteVio.TSData data = new TelteVio.TSData(true);
        
        Console.WriteLine("ParseResponse ///////////////////////////////////: " + response);
        
        // Разбиваем ответ на "слова"
        string[] words = response.TrimStart('*').Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
        
        foreach (string word in words)
        {
            // Words shorter than seven characters are skipped without a message, and so are words
            // with no sign at or after position 2.
            if (word.Length < 7) continue;
            
            string wi = word.Substring(0, 2);
            
            // Находим позицию знака ('+' или '-')
            int signPos = -1;
            for (int i = 2; i < word.Length; i++)
            {
                if (word[i] == '+' || word[i] == '-')
                {
                    signPos = i;
                    break;
                }
            }
            
            if (signPos == -1) continue;
            
            // Извлекаем части
            string infoCode = word.Substring(2, signPos - 2);
            char sign = word[signPos];
            string dataPart = word.Substring(signPos + 1).Trim();
            
            // Удаляем возможные пробелы и символы \r\n
            if (dataPart.EndsWith(" "))
                dataPart = dataPart.Substring(0, dataPart.Length - 1);
            
            try
            {
                Console.WriteLine($"Слово: {word}");
                Console.WriteLine($"  WI: {wi}, Info: {infoCode}, Sign: {sign}, Data: '{dataPart}'");
                
                // Формируем полную строку числа со знаком
                string numberStr = sign.ToString() + dataPart;
                
                // Парсим в зависимости от кода WI
                switch (wi)
                {
                    case "21": // горизонтальный угол
                        // IsNumericData accepts digits only, so data containing a decimal point or
                        // any other character leaves the field unset without raising an exception.
                        if (IsNumericData(dataPart))
                        {
                            double horizontalAngleDMS = Convert.ToDouble(numberStr) * 0.00001;
                            
                            
                            data.HorizontalAngle = AngleDmsToRad(horizontalAngleDMS);
                            Console.WriteLine($"  Горизонтальный угол: {horizontalAngleDMS}");
                        }
                        break;
                        
                    case "22": // вертикальный угол
                        if (IsNumericData(dataPart))
                        {
                            double verticalAngleDMS = Convert.ToDouble(numberStr) * 0.00001;
                            
                            
                            data.VerticalAngle = AngleDmsToRad(verticalAngleDMS);
                            Console.WriteLine($"  Вертикальный угол: {verticalAngleDMS}");
                        }
                        break;
                        
                    case "31": // наклонное расстояние
                        if (IsNumericData(dataPart))
                        {
                            // Distance and the station values are scaled by 0.001, so the data
                            // 00012345 gives 12.345.
                            data.Distance = Convert.ToDouble(numberStr) * 0.001;
                            Console.WriteLine($"  Расстояние: {data.Distance}");
                        }
                        break;
                        
                    case "58": // константа призмы
                        // Applies value × 0.1 − 34.4, so the data 00000300 gives 30 − 34.4 = −4.4
                        // and 344 gives about 0.
                        if (IsNumericData(dataPart))
                        {
                            // Формула для интерполяции константы призмы
                            data.PrismConstant = Convert.ToDouble(numberStr) * 0.1 - 34.4;
                            Console.WriteLine($"  Постоянная призмы: {data.PrismConstant}");
                        }
                        break;
                        
                    case "84": // станция X
                        if (IsNumericData(dataPart))
                        {
                            data.StationX = Convert.ToDouble(numberStr) * 0.001;
                            Console.WriteLine($"  Станция X: {data.StationX}");
                        }
                        break;
                        
                    case "85": // станция Y
                        if (IsNumericData(dataPart))
                        {
                            data.StationY = Convert.ToDouble(numberStr) * 0.001;
                            Console.WriteLine($"  Станция Y: {data.StationY}");
                        }
                        break;
                        
                    case "86": // станция Z
                        if (IsNumericData(dataPart))
                        {
                            data.StationZ = Convert.ToDouble(numberStr) * 0.001;
                            Console.WriteLine($"  Станция Z: {data.StationZ}");
                        }
                        break;
                        
                    case "88": // высота инструмента
                        if (IsNumericData(dataPart))
                        {
                            data.InstrumentHeight = Convert.ToDouble(numberStr) * 0.001;
                            Console.WriteLine($"  Высота инструмента: {data.InstrumentHeight}");
                        }
                        break;
                        
                    case "01":
                        // Для кода 01 разбираем подкоды
                        if (dataPart.Length >= 2)
                        {
                            // Only the last two characters of the data are used and no digit check
                            // is made; ParsePrismAndMode sets both PrismType and MeasurementMode
                            // from them.
                            string subCode = dataPart.Substring(dataPart.Length - 2);
                            ParsePrismAndMode(subCode, data);
                            Console.WriteLine($"  Тип призмы/режим: {subCode}");
                        }
                        break;
                        
                    case "00": // уровень батареи
                        if (IsNumericData(dataPart))
                        {
                            // The battery value is multiplied by 10, so the data 00000009 gives
                            // 90.
                            data.BatteryLevel = Convert.ToDouble(numberStr) * 10;
                            Console.WriteLine($"  Уровень батареи: {data.BatteryLevel}%");
                        }
                        break;
                        
                    default:
                        Console.WriteLine($"  Пропущен код WI: {wi}");
                        break;
                }
                
            }
            catch (FormatException ex)
            {
                // Only FormatException is caught. The failing word is logged and the loop goes on
                // with the remaining words, so one bad word does not lose the others.
                Console.WriteLine($"ОШИБКА парсинга слова {wi}: '{word}'");
                Console.WriteLine($"  Info: {infoCode}, Data: '{dataPart}'");
                Console.WriteLine($"  Ошибка: {ex.Message}");
            }
        }
        
        return data;
    }
    
    private bool IsNumericData(string dataPart)
    {
        if (string.IsNullOrEmpty(dataPart)) return false;
        
        // Проверяем, состоит ли строка только из цифр
        foreach (char c in dataPart)
        {
            if (!char.IsDigit(c)) return false;
        }
        return true;
    }
    
    /// <summary>
    /// Maps the two-character code to a pair of PrismType and MeasurementMode. 00, 01 and 05 give
    /// type 1 with modes 1, 2 and 3; 06, 07 and 09 give type 3 with the same modes; 10 gives type 2
    /// with mode 1. Any other code is only logged and leaves both fields as TSData(true) set them.
    /// </summary>
    private void ParsePrismAndMode(string subCode, TelteVio.TSData data)
    {
        switch (subCode)
        {
            case "00": // Круглая призма, fine
                data.PrismType = 1;
                data.MeasurementMode = 1; // Fine
                break;
            case "01": // Круглая призма, normal
                data.PrismType = 1;
                data.MeasurementMode = 2; // Normal
                break;
            case "05": // Круглая призма, long
                data.PrismType = 1;
                data.MeasurementMode = 3; // Long
                break;
            case "06":
                data.PrismType = 3;
                data.MeasurementMode = 1;
                break;
            case "07":
                data.PrismType = 3;
                data.MeasurementMode = 2;
                break;
            case "09":
                data.PrismType = 3;
                data.MeasurementMode = 3;
                break;
            case "10":
                data.PrismType = 2;
                data.MeasurementMode = 1;
                break;
            default:
                Console.WriteLine("Неизвестный код режима: " + subCode);
                break;
        }
    }
    
    // Метод для более корректного конвертирования углов
    private static double AngleDmsToRad(double dms)
    {
        // Преобразуем в градусы, минуты, секунды и доли секунд
        double degrees = Math.Truncate(dms);
        // Reads dms as D.MMSS: the integer part is degrees, the next two decimals are minutes, and
        // the rest are seconds with their fraction. For 12.3456 this gives degrees 12, minutes 34,
        // seconds (0.3456 − 0.34) × 10000 = 56, so (56/60 + 34)/60 + 12 ≈ 12.5822° ≈ 0.2196 rad.
        // Math.Truncate rounds toward zero, so for a negative input every part keeps the sign.
        double minutes = Math.Truncate((dms - degrees) * 100);
        double seconds = (dms - degrees - minutes / 100) * 10000;
        
        // Конвертируем в градусы
        double angleInDegrees = (seconds / 60 + minutes) / 60 + degrees;
        
        // Конвертируем в радианы
        double angleInRadians = angleInDegrees * Math.PI / 180;
        
        return angleInRadians;
    }

    /// <summary>
    /// Splits one reply line on commas and chooses the layout by its first two characters. A text
    /// holding several reply lines is decoded by its first line only. The line must have at least
    /// two characters and as many comma fields as its case reads, e.g. seven for Ea. Angles are
    /// stored only when both pass double.TryParse and ConvertD_MSToRadians returns a value; a null
    /// from the converter leaves that angle unset.
    /// </summary>
    private TelteVio.TSData ParseSokkia(string response)
    {
        TelteVio.TSData data = new TelteVio.TSData(true);
        string[] parts = response.Split(',');
        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;

        switch (parts[0].Substring(0, 2))  // Выбор в зависимости от команды
        {
            case "Ea":  // Измерение расстояния
                // Fields of Ea: parts[2] target height, parts[4] slope distance, parts[5] vertical
                // angle and parts[6] horizontal angle. Distance and height are stored as parsed,
                // without scaling.
                string slopeDist = parts[4];
                string vAngle = parts[5];
                string hAngle = parts[6];
                string heightTarget = parts[2];

                if (double.TryParse(vAngle, out double vA) && double.TryParse(hAngle, out double hA))
                {
                    double? vAngleRad = TelteVio.GeoCalc.ConvertD_MSToRadians(vAngle);
                    if (vAngleRad.HasValue)
                    {
                        data.VerticalAngle = vAngleRad.Value;
                    }
                    double? hAngleRad = TelteVio.GeoCalc.ConvertD_MSToRadians(hAngle);
                    if (hAngleRad.HasValue)
                    {
                        data.HorizontalAngle = hAngleRad.Value;
                    }
                }
                else
                {
                    Console.WriteLine("Ошибка: углы не являются числами");
                }

                if (double.TryParse(slopeDist, out double sDist))
                {
                    data.Distance = sDist;
                }
                else
                {
                    Console.WriteLine("Ошибка: расстояние не являются числом");
                }

                if (double.TryParse(heightTarget, out double target))
                {
                    data.TargetHeight = target;
                }
                else
                {
                    Console.WriteLine("Ошибка: высота цели не являются числом");
                }

                // Positions 3 to 6 of the first field are tested as flags, so that field must be
                // at least seven characters long. Only positions 5 and 6 produce console output,
                // and none of the four changes the returned data.
                if (parts[0].Substring(3, 1) == "0") // Error command parameter
                {
                }

                if (parts[0].Substring(4, 1) == "0") // Неисправность измерения TS
                {
                }

                if (parts[0].Substring(5, 1) == "0")  // Положительный угол наклона, ноль на зените
                {
                    Console.WriteLine("*****Зенит********");
                }
                if (parts[0].Substring(5, 1) == "1")  // Положительный угол наклона, ноль на горизонте
                {
                    Console.WriteLine("*****Горизонт********");
                }

                if (parts[0].Substring(6, 1) == "0")  // Право круг
                {

                }

                if (parts[0].Substring(6, 1) == "1")  // Лево круг
                {
                    Console.WriteLine("*****левый круг********");
                }

                break;

            case "Ee":  // Измерение угла и наклонного расстояния
                // The fields of Ee sit one position earlier than those of Ea: vertical angle in
                // parts[4], horizontal angle in parts[5], and no distance.
                vAngle = parts[4];
                hAngle = parts[5];
                heightTarget = parts[2];

                if (double.TryParse(vAngle, out double vA1) && double.TryParse(hAngle, out double hA1))
                {
                    double? vAngleRad = TelteVio.GeoCalc.ConvertD_MSToRadians(vAngle);
                    if (vAngleRad.HasValue)
                    {
                        data.VerticalAngle = vAngleRad.Value ;
                    }
                    double? hAngleRad = TelteVio.GeoCalc.ConvertD_MSToRadians(hAngle);
                    if (hAngleRad.HasValue)
                    {
                        data.HorizontalAngle = hAngleRad.Value;
                    }
                }
                else
                {
                    Console.WriteLine("Ошибка: углы не являются числами");
                }

                if (double.TryParse(heightTarget, out double target1))
                {
                    data.TargetHeight = target1;
                }
                else
                {
                    Console.WriteLine("Ошибка: высота цели не являются числом");
                }
                break;

            case "Da":  // Координаты и высоты
                // The first value follows a space inside parts[0]; for example Da 100.5,200.25,30
                // gives StationY 100.5, StationX 200.25 and StationZ 30. All three must parse or
                // none is stored.
                var subparts = parts[0].Split(' ');
                string yCoord = subparts[1];  // Обратный порядок для координат
                string xCoord = parts[1];
                string hInstrument = parts[2];

                if (double.TryParse(yCoord, out double yCoordinate) && double.TryParse(xCoord, out double xCoordinate) && double.TryParse(hInstrument, out double zCoordinate))
                {
                    data.StationY = yCoordinate;
                    data.StationX = xCoordinate;
                    data.StationZ = zCoordinate;
                }
                else
                {
                    Console.WriteLine("Ошибка: координаты не являются числами");
                }
                break;

            case "De":  // Высоты инструмента и цели
                // Laid out the same way as Da; for example De 1.5,1.8 gives InstrumentHeight 1.5
                // and TargetHeight 1.8, stored only when both parse.
                subparts = parts[0].Split(' ');
                string heightInstrument = subparts[1];
                heightTarget = parts[1];

                if (double.TryParse(heightInstrument, out double hInstr) && double.TryParse(heightTarget, out double hTarget))
                {
                    data.InstrumentHeight = hInstr;
                    data.TargetHeight = hTarget;
                }
                else
                {
                    Console.WriteLine("Ошибка: высоты инструмента или цели не являются числами");
                }
                break;

            case "C ":  // Тип призмы
                // The third character selects the kind: 0, 1 and 2 map to 1, 2 and 3, which
                // reverses how FormatSokkiaCommand writes kinds 1, 2, 3 as /C 0, /C 1, /C 2. Any
                // other character gives 2.
                string Hh = parts[0].Substring(2, 1);
                int prismType = 2;

                switch (Hh)
                {
                    case "0":
                        prismType = 1;
                        break;

                    case "1":
                        prismType = 2;
                        break;
                    case "2":
                        prismType = 3;
                        break;
                }
                data.PrismType = prismType;
                break;

            case "Ej":  // Состояние батареи
                // The battery level is the third comma field and is stored without scaling.
                if (double.TryParse(parts[2], out double batteryLevel))
                {
                    data.BatteryLevel = batteryLevel;
                    Console.WriteLine(batteryLevel);
                }
                else
                {
                    Console.WriteLine("Ошибка: уровень заряда не корректен");
                }
                break;

            case "B ":  // Константа призмы
                // The prism constant is the fourth comma field and is stored as parsed.
                if (double.TryParse(parts[3], out double PrismConstant))
                {
                    data.PrismConstant = PrismConstant;
                }
                else
                {
                    Console.WriteLine("Ошибка: константа призмы не корректна");
                }
                break;
        }

        return data;
    }


    /// <summary>
    /// Reads the same field positions as ParseSokkia in every case, but has no flag checks after
    /// Ea, so a change to a layout in one parser needs the same change in the other.
    /// </summary>
    private TelteVio.TSData ParseFOIF(string response)
    {
        TelteVio.TSData data = new TelteVio.TSData(true);
        string[] parts = response.Split(',');
        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;

        switch (parts[0].Substring(0, 2))  // Выбор в зависимости от команды
        {
            case "Ea":  // Измерение расстояния
                string slopeDist = parts[4];
                string vAngle = parts[5];
                string hAngle = parts[6];
                string heightTarget = parts[2];

                if (double.TryParse(vAngle, out double vA) && double.TryParse(hAngle, out double hA))
                {
                    double? vAngleRad = TelteVio.GeoCalc.ConvertD_MSToRadians(vAngle);
                    if (vAngleRad.HasValue)
                    {
                        data.VerticalAngle = vAngleRad.Value;
                    }
                    double? hAngleRad = TelteVio.GeoCalc.ConvertD_MSToRadians(hAngle);
                    if (hAngleRad.HasValue)
                    {
                        data.HorizontalAngle = hAngleRad.Value;
                    }
                }
                else
                {
                    Console.WriteLine("Ошибка: углы не являются числами");
                }

                if (double.TryParse(slopeDist, out double sDist))
                {
                    data.Distance = sDist;
                }
                else
                {
                    Console.WriteLine("Ошибка: расстояние не являются числом");
                }

                if (double.TryParse(heightTarget, out double target))
                {
                    data.TargetHeight = target;
                }
                else
                {
                    Console.WriteLine("Ошибка: высота цели не являются числом");
                }
                break;

            case "Ee":  // Измерение угла и наклонного расстояния
                vAngle = parts[4];
                hAngle = parts[5];
                heightTarget = parts[2];

                data.TargetHeight = double.Parse(heightTarget);

                if (double.TryParse(vAngle, out double vA1) && double.TryParse(hAngle, out double hA1))
                {
                    double? vAngleRad = TelteVio.GeoCalc.ConvertD_MSToRadians(vAngle);
                    if (vAngleRad.HasValue)
                    {
                        data.VerticalAngle = vAngleRad.Value;
                    }
                    double? hAngleRad = TelteVio.GeoCalc.ConvertD_MSToRadians(hAngle);
                    if (hAngleRad.HasValue)
                    {
                        data.HorizontalAngle = hAngleRad.Value;
                    }
                }
                else
                {
                    Console.WriteLine("Ошибка: углы не являются числами");
                }

                if (double.TryParse(heightTarget, out double target1))
                {
                    data.TargetHeight = target1;
                }
                else
                {
                    Console.WriteLine("Ошибка: высота цели не являются числом");
                }
                break;

            case "Da":  // Координаты и высоты
                var subparts = parts[0].Split(' ');
                string yCoord = subparts[1];  // Обратный порядок для координат
                string xCoord = parts[1];
                string hInstrument = parts[2];

                if (double.TryParse(yCoord, out double yCoordinate) && double.TryParse(xCoord, out double xCoordinate) && double.TryParse(hInstrument, out double zCoordinate))
                {
                    data.StationY = yCoordinate;
                    data.StationX = xCoordinate;
                    data.StationZ = zCoordinate;
                }
                else
                {
                    Console.WriteLine("Ошибка: координаты не являются числами");
                }
                break;

            case "De":  // Высоты инструмента и цели
                subparts = parts[0].Split(' ');
                string heightInstrument = subparts[1];
                heightTarget = parts[1];

                if (double.TryParse(heightInstrument, out double hInstr) && double.TryParse(heightTarget, out double hTarget))
                {
                    data.InstrumentHeight = hInstr;
                    data.TargetHeight = hTarget;
                }
                else
                {
                    Console.WriteLine("Ошибка: высоты инструмента или цели не являются числами");
                }
                break;

            case "C ":  // Тип призмы
                string Hh = parts[0].Substring(2, 1);
                int prismType = 2;

                switch (Hh)
                {
                    case "0":
                        prismType = 1;
                        break;

                    case "1":
                        prismType = 2;
                        break;
                    case "2":
                        prismType = 3;
                        break;
                }
                data.PrismType = prismType;
                break;

            case "Ej":  // Состояние батареи
                if (double.TryParse(parts[2], out double batteryLevel))
                {
                    data.BatteryLevel = batteryLevel;
                }
                else
                {
                    Console.WriteLine("Ошибка: уровень заряда не корректен");
                }
                break;

            case "B ":  // Константа призмы
                if (double.TryParse(parts[3], out double PrismConstant))
                {
                    data.PrismConstant = PrismConstant;
                }
                else
                {
                    Console.WriteLine("Ошибка: константа призмы не корректна");
                }
                break;
        }

        return data;
    }
  
    /// <summary>
    /// Chooses a fixed-column layout by the first character of the reply: '?' and '(' carry
    /// distance, angles and prism constant, 'L' carries station values, and a reply equal to "006"
    /// moves a pending set_station upload on. After the switch, every reply other than "006" is
    /// answered with the ok command, including lines this parser could not use. An empty reply
    /// throws on response[0].
    /// </summary>
    private TelteVio.TSData ParseTopcon(string response)
    {
        TelteVio.TSData data = new TelteVio.TSData(true);
 

        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;

        switch (response[0])  // Выбор в зависимости от команды
        {
            case '?':
                // Replies of 40 characters or fewer are ignored, but still get the ok reply.
                // Distance is taken from columns 1 to 9 and passed to sign_digit with 1000; the
                // vertical and horizontal angles come from columns 11 to 17 and 19 to 25 and go
                // through ConvertAngleToRadians7d.
                if (response.Length > 40)
                {
                    string distStr = response.Substring(1, 9);
                    string vAngleStr = response.Substring(11, 7);
                    string hAngleStr = response.Substring(19, 7);

                    double dist = TelteVio.GeoCalc.sign_digit(distStr, 1000);  // Расстояние

                    // The sign of the prism constant is '+' whenever the reply contains a '+'
                    // anywhere, otherwise '-'. Its digits are the last segment between '+' and '-'
                    // characters minus its final three characters, so a last segment 0030123 gives
                    // +0030, which parses to 30.
                    char prismSign = response.Contains('+') ? '+' : '-';

                    string[] splitParts = response.Split(new[] { '+', '-' }, StringSplitOptions.RemoveEmptyEntries);
                    string prismConstStr = "";

                    if (splitParts.Length > 0)
                    {
                        string splitPart = splitParts.Last();
                        prismConstStr = (prismSign + splitPart.Substring(0, splitPart.Length - 3)).Trim();

                        // When the reply ends in '-', RemoveEmptyEntries drops the empty piece
                        // after it, so the segment used is the one before that '-', and the
                        // constant is made negative.
                        if (response.EndsWith("-"))
                        {
                            prismConstStr = "-" + splitPart.Substring(0, splitPart.Length - 3);
                        }
                    }

                    // double.Parse throws FormatException when the extracted text is not a number;
                    // the exception leaves the method, so the ok reply below is not sent either.
                    data.PrismConstant = double.Parse(prismConstStr);  // Константа призмы

                    data.HorizontalAngle = TelteVio.GeoCalc.ConvertAngleToRadians7d(hAngleStr);  // Горизонтальный угол

                    data.VerticalAngle = TelteVio.GeoCalc.ConvertAngleToRadians7d(vAngleStr);  // Вертикальный угол

                    data.Distance = dist; // Расстояние
                }
                break;

            case '(':
                if (response.Length > 40)
                {
                    // The '(' layout is one column wider per field: distance from columns 1 to 10
                    // with 10000, angles from 12 to 19 and 21 to 28 through
                    // ConvertAngleToRadians8d. The prism constant is extracted the same way as in
                    // the '?' case.
                    string distStr = response.Substring(1, 10);
                    string vAngleStr = response.Substring(12, 8);
                    string hAngleStr = response.Substring(21, 8);

                    double dist = TelteVio.GeoCalc.sign_digit(distStr, 10000);  // Расстояние

                    char prismSign = response.Contains('+') ? '+' : '-';

                    string[] splitParts = response.Split(new[] { '+', '-' }, StringSplitOptions.RemoveEmptyEntries);
                    string prismConstStr = "";

                    if (splitParts.Length > 0)
                    {
                        string splitPart = splitParts.Last();
                        prismConstStr = (prismSign + splitPart.Substring(0, splitPart.Length - 3)).Trim();
                        if (response.EndsWith("-"))
                        {
                            prismConstStr = "-" + splitPart.Substring(0, splitPart.Length - 3);
                        }
                    }

                    data.PrismConstant = double.Parse(prismConstStr);  // Константа призмы

                    data.HorizontalAngle = TelteVio.GeoCalc.ConvertAngleToRadians8d(hAngleStr);  // Горизонтальный угол

                    data.VerticalAngle = TelteVio.GeoCalc.ConvertAngleToRadians8d(vAngleStr);  // Вертикальный угол

                    data.Distance = dist; // Расстояние
                }
                break;

            case 'L': // Координаты станции; формат строки зависит от её длины
                Console.WriteLine(response.Length);
                // Below 55 characters the reply is read as three nine-character fields at
                // positions 10, 19 and 29 with factor 1000; it must then be at least 38 characters
                // long.
                if (response.Length < 55)
                {
                    
                    string distStr = response.Substring(10, 9);
                    string vAngleStr = response.Substring(19, 9);
                    string hAngleStr = response.Substring(29, 9);
                    // The field at position 19 becomes StationX and the one at 10 StationY,
                    // whatever the local names suggest.
                    data.StationX  = TelteVio.GeoCalc.sign_digit(vAngleStr, 1000);
                    data.StationY = TelteVio.GeoCalc.sign_digit(distStr, 1000);
                    data.StationZ = TelteVio.GeoCalc.sign_digit(hAngleStr, 1000);
                    
                }
                else
                {
                    // Replies of 55 characters or more use eleven-character fields at 11, 22 and
                    // 33 plus an eight-character height at 57, all with factor 10000, so they must
                    // be at least 65 characters long.
                    string distStr = response.Substring(11, 11);
                    string vAngleStr = response.Substring(22, 11);
                    string hAngleStr = response.Substring(33, 11);
                    string heightStr = response.Substring(57, 8);
                    data.StationX = TelteVio.GeoCalc.sign_digit(vAngleStr, 10000);
                    data.StationY = TelteVio.GeoCalc.sign_digit(distStr, 10000);
                    data.StationZ = TelteVio.GeoCalc.sign_digit(hAngleStr, 10000);
                    data.InstrumentHeight = TelteVio.GeoCalc.sign_digit(heightStr, 10000);
                }
                
                break;

            case '0': // Подтверждение приёма команды
                // "006" keeps the station upload going: while station_command is above 0, each
                // acknowledgement sends the next set_station step. The Topcon builders then format
                // that step from the saved stat fields, since no parameters are passed.
                if (response == "006")
                {
                    if (station_command > 0)
                    {
                        SendMessage("set_station");
                    }

                }
                break;

            default:
                Console.WriteLine("Первый символ неизвестен, строка не будет обработана.");
                break;
        }

        // "006" is excluded, so an acknowledgement never causes another ok to be sent.
        if (response != "006") // Подтверждение получения данных
        {
            SendMessage("ok");
        }

        return data;
    }
    /// <summary>
    /// Handles only the seven-column '?' layout and the "006" acknowledgement, with the same column
    /// positions and prism-constant extraction as ParseTopcon, and no station upload. Like
    /// ParseTopcon it answers every other reply with ok, and an empty reply throws on response[0].
    /// </summary>
    private TelteVio.TSData ParseHiTarget(string response)
    {
        TelteVio.TSData data = new TelteVio.TSData(true);
          
        switch (response[0])  // Выбор в зависимости от команды
        {
            case '?':
                if (response.Length > 40)
                {
                    string distStr = response.Substring(1, 9);
                    string vAngleStr = response.Substring(11, 7);
                    string hAngleStr = response.Substring(19, 7);

                    double dist = TelteVio.GeoCalc.sign_digit(distStr, 1000);  // Расстояние

                    char prismSign = response.Contains('+') ? '+' : '-';

                    string[] splitParts = response.Split(new[] { '+', '-' }, StringSplitOptions.RemoveEmptyEntries);
                    string prismConstStr = "";

                    if (splitParts.Length > 0)
                    {
                        string splitPart = splitParts.Last();
                        prismConstStr = (prismSign + splitPart.Substring(0, splitPart.Length - 3)).Trim();

                        if (response.EndsWith("-"))
                        {
                            prismConstStr = "-" + splitPart.Substring(0, splitPart.Length - 3);
                        }
                    }

                    data.PrismConstant = double.Parse(prismConstStr);  // Константа призмы

                    data.HorizontalAngle = TelteVio.GeoCalc.ConvertAngleToRadians7d(hAngleStr);  // Горизонтальный угол

                    data.VerticalAngle = TelteVio.GeoCalc.ConvertAngleToRadians7d(vAngleStr);  // Вертикальный угол

                    data.Distance = dist; // Расстояние

                }
                break;

            case '0': // Подтверждение приёма команды
                  // On "006" it sends dist again while mainForm.coomand_dist is 1; the flag is not
                  // changed here.
                  if (response == "006")
                  {
                     if (mainForm.coomand_dist == 1)
                     {
                       SendMessage("dist");
                     }
                      
                  }
                 break;

            default:
                Console.WriteLine("Первый символ неизвестен, строка не будет обработана.");
                break;
        }

        if (response != "006") // Подтверждение получения данных
        {
            SendMessage("ok");
        }

        return data;
    }


    /// <summary>
    /// Splits the reply on 0x02 characters and then on spaces, and reads each token by its
    /// two-letter prefix at fixed offsets. Tokens with other prefixes are skipped, and a later
    /// token overwrites an earlier one with the same prefix. Every token must be at least two
    /// characters long, and each known token long enough for its slice. HI, HT and the coordinates
    /// are checked with double.TryParse but take their value from sign_digit with 10000.
    /// </summary>
    private TelteVio.TSData ParseNikon(string response)
    {
        TelteVio.TSData data = new TelteVio.TSData(true);
        
        // Разделяем ответ на части по \x02
        string[] Parts = response.Split('\x02');

        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;

        foreach (var part in Parts)
        {
            // Разделяем каждую часть на подкоманды по пробелу
            string[] subcommands = part.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var subcommand in subcommands)
            {
                switch (subcommand.Substring(0, 2))  // Выбор в зависимости от команды
                {
                    case "SD":  // Измерение расстояния
                        // SD uses characters 3 to 11, multiplied by 0.0001, so the slice 000123450
                        // gives 12.345.
                        string slopeDist = subcommand.Substring(3, 9);

                        if (double.TryParse(slopeDist, out double sDist))
                        {
                            data.Distance = sDist * 0.0001;
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: расстояние не является числом");
                        }
                        break;

                    case "HA":  // Дирекционный угол гор.
                        // The angles come from characters 4 to 11 and are converted by
                        // ConvertAngleToRadians8d only after the slice passes double.TryParse.
                        string hAngle = subcommand.Substring(4, 8);

                        if (double.TryParse(hAngle, out double hA))
                        {
                            data.HorizontalAngle = TelteVio.GeoCalc.ConvertAngleToRadians8d(hAngle);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: гор.угол не является числом");
                        }
                        break;

                    case "VA":  // Дирекционный угол верт.
                        string vAngle = subcommand.Substring(4, 8);

                        if (double.TryParse(vAngle, out double vA))
                        {
                            data.VerticalAngle = TelteVio.GeoCalc.ConvertAngleToRadians8d(vAngle);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: верт.угол не является числом");
                        }
                        break;

                    case "HI":  // Высота инструмента
                        // Heights use characters 3 to 9, and a slice that fails double.TryParse
                        // leaves the field unset.
                        string heightInstrument = subcommand.Substring(3, 7);

                        if (double.TryParse(heightInstrument, out double hInstr))
                        {
                            data.InstrumentHeight = TelteVio.GeoCalc.sign_digit(heightInstrument, 10000);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: высота инструмента не является числом");
                        }
                        break;

                    case "HT":  // Высота цели 
                        string heightTarget = subcommand.Substring(3, 7);

                        if (double.TryParse(heightTarget, out double hTarget))
                        {
                            data.TargetHeight = TelteVio.GeoCalc.sign_digit(heightTarget, 10000);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: высота цели не является числом");
                        }
                        break;

                    case "XB":  // Координата X
                        // XB fills StationX and YB fills StationY, each from characters 3 to 14.
                        string yCoord = subcommand.Substring(3, 12);

                        if (double.TryParse(yCoord, out double yCoordinate))
                        {
                            data.StationX = TelteVio.GeoCalc.sign_digit(yCoord, 10000);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: координата X не является числом");
                        }
                        break;

                    case "YB":  // Координата Y
                        string xCoord = subcommand.Substring(3, 12);

                        if (double.TryParse(xCoord, out double xCoordinate))
                        {
                            data.StationY = TelteVio.GeoCalc.sign_digit(xCoord, 10000);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: координата Y не является числом");
                        }
                        break;

                    case "ZB":  // Координата Z
                        string zCoord = subcommand.Substring(3, 12);

                        if (double.TryParse(zCoord, out double zCoordinate))
                        {
                            data.StationZ = TelteVio.GeoCalc.sign_digit(zCoord, 10000);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: координата Z не является числом");
                        }
                        break;

                    case "PS":  // Константа призмы
                        // PS uses characters 4 to 7 and stores them without scaling.
                        string PrismConstant = subcommand.Substring(4, 4);

                        if (double.TryParse(PrismConstant, out double PrismConst))
                        {
                            data.PrismConstant = double.Parse(PrismConstant);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: константа призмы не является числом");
                        }
                        break;

                    case "BA":  // Состояние батареи
                        // BA takes the single digit at position 4 and multiplies it by 20, so 4
                        // gives 80.
                        if (double.TryParse(subcommand.Substring(4, 1), out double batteryLevel))
                        {
                            data.BatteryLevel = batteryLevel * 20;
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: уровень заряда не является числом");
                        }
                        break;
                }
            }
        }

        return data;
    }
    /// <summary>
    /// Reads the same tokens, offsets and scales as ParseNikon. Each known prefix ends with
    /// continue, which moves straight to the next token, so only a token with an unknown prefix
    /// reaches the check after the switch.
    /// </summary>
    private TelteVio.TSData ParseTrimble(string response)
    {
        TelteVio.TSData data = new TelteVio.TSData(true);

        // Разделяем ответ на части по \x02
        string[] Parts = response.Split('\x02');

        string mode = mainForm.TS_mode.Text;
        string leftOrRight = mainForm.label1.Text;

        foreach (var part in Parts)
        {
            // Разделяем каждую часть на подкоманды по пробелу
            string[] subcommands = part.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var subcommand in subcommands)
            {
                switch (subcommand.Substring(0, 2))  // Выбор в зависимости от команды
                {
                    case "SD":  // Измерение расстояния
                        string slopeDist = subcommand.Substring(3, 9);

                        if (double.TryParse(slopeDist, out double sDist))
                        {
                            data.Distance = sDist * 0.0001;
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: расстояние не является числом");
                        }
                        continue;

                    case "HA":  // Дирекционный угол гор.
                        string hAngle = subcommand.Substring(4, 8);

                        if (double.TryParse(hAngle, out double hA))
                        {
                            data.HorizontalAngle = TelteVio.GeoCalc.ConvertAngleToRadians8d(hAngle);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: гор.угол не является числом");
                        }
                        continue;

                    case "VA":  // Дирекционный угол верт.
                        string vAngle = subcommand.Substring(4, 8);

                        if (double.TryParse(vAngle, out double vA))
                        {
                            data.VerticalAngle = TelteVio.GeoCalc.ConvertAngleToRadians8d(vAngle);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: верт.угол не является числом");
                        }
                        continue;

                    case "HI":  // Высота инструмента
                        string heightInstrument = subcommand.Substring(3, 7);

                        if (double.TryParse(heightInstrument, out double hInstr))
                        {
                            data.InstrumentHeight = TelteVio.GeoCalc.sign_digit(heightInstrument, 10000);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: высота инструмента не является числом");
                        }
                        continue;

                    case "HT":  // Высота цели 
                        string heightTarget = subcommand.Substring(3, 7);

                        if (double.TryParse(heightTarget, out double hTarget))
                        {
                            data.TargetHeight = TelteVio.GeoCalc.sign_digit(heightTarget, 10000);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: высота цели не является числом");
                        }
                        continue;

                    case "XB":  // Координата X
                        string yCoord = subcommand.Substring(3, 12);

                        if (double.TryParse(yCoord, out double yCoordinate))
                        {
                            data.StationX = TelteVio.GeoCalc.sign_digit(yCoord, 10000);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: координата X не является числом");
                        }
                        continue;

                    case "YB":  // Координата Y
                        string xCoord = subcommand.Substring(3, 12);

                        if (double.TryParse(xCoord, out double xCoordinate))
                        {
                            data.StationY = TelteVio.GeoCalc.sign_digit(xCoord, 10000);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: координата Y не является числом");
                        }
                        continue;

                    case "ZB":  // Координата Z
                        string zCoord = subcommand.Substring(3, 12);

                        if (double.TryParse(zCoord, out double zCoordinate))
                        {
                            data.StationZ = TelteVio.GeoCalc.sign_digit(zCoord, 10000);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: координата Z не является числом");
                        }
                        continue;

                    case "PS":  // Константа призмы
                        string PrismConstant = subcommand.Substring(4, 4);

                        if (double.TryParse(PrismConstant, out double PrismConst))
                        {
                            data.PrismConstant = double.Parse(PrismConstant);
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: константа призмы не является числом");
                        }
                        continue;

                    case "BA":  // Состояние батареи
                        if (double.TryParse(subcommand.Substring(4, 1), out double batteryLevel))
                        {
                            data.BatteryLevel = batteryLevel * 20;
                        }
                        else
                        {
                            Console.WriteLine("Ошибка: уровень заряда не является числом");
                        }
                        continue;
                }
                // Reached only for a token that matched no case. While coomand_dist is 1, which
                // the first half of FormatTrimbleCommand's dist verb sets, it sends dist again;
                // that call formats the measurement request and sets the flag back to 0.
                if (mainForm.coomand_dist == 1) // Пакет для нестабильной работы передается раз в неоределенное время, нужно запустить повторно
                {
                    SendMessage("dist");
                }
            }
        }

        return data;
    }
    /// <summary>
    /// Splits the reply from its last '%' like ParseLeicaGeoCom, but dispatches on parts[2] rather
    /// than lastcommand. A reply such as %R1P,0,2009:0,1,2,3,4 has parts[2] = 2009 and eight parts,
    /// giving StationX 1, StationY 2, StationZ 3 and InstrumentHeight 4. A reply without '%', or
    /// with fewer than three parts, throws on the parts[2] reads below.
    /// </summary>
    private TelteVio.TSData ParseFoifGeoCom(string response)
    {
        // Получаем текущий режим измерений
        string mode = mainForm.TS_mode.Text;
        // Пытаемся получить индекс последнего вхождения символа '%' в ответе
        int lastPercentIndex = response.LastIndexOf('%');
        // Инициализация переменной для хранения последней строки ответа
        string lastResponse = "";
        // Проверка на наличие '%' в ответе
        if (lastPercentIndex != -1)
        {
            // Получаем подстроку, начиная с последнего '%' до конца ответа
            lastResponse = response.Substring(lastPercentIndex);
        }

        // Разбиение текущей строки на части по разделителям: запятая и двоеточие
        var parts = lastResponse.Split(new[] { ',', ':' });

        // Создаем объект TSData для хранения данных
        TelteVio.TSData data = new TelteVio.TSData(true);
        Console.WriteLine("parts.Length" + parts.Length);
        Console.WriteLine(parts[2]);

        switch (parts[2])
        {
            //получение измерений с ALFA TS, так как ответ нестандартный и только для данного ТС
            case "17017":

                // 17017 needs eight parts. The vertical angle goes through ConvertToZeroAtZenith,
                // the horizontal angle and distance are stored as read, and lastcommand is left as
                // it is.
                if (parts.Length == 8)
                {
                    if (double.TryParse(parts[4], out double horizontalAngle1) && double.TryParse(parts[5], out double verticalAngle1) && double.TryParse(parts[6], out double distance))
                    {
                        data.HorizontalAngle = horizontalAngle1;
                        data.VerticalAngle = TelteVio.GeoCalc.ConvertToZeroAtZenith(verticalAngle1);
                        data.Distance = distance;
                        Console.WriteLine($"TS DataAlfaGeoCom: HZ={data.HorizontalAngle}, VA={data.VerticalAngle}, D={data.Distance}");
                    }
                    else
                    {
                        Console.WriteLine("Ошибка: измерения не являются числами");
                    }
                }

                break;

            // Измерение угла
            case "%R1Q,2108:0,1":
                if (parts.Length == 7)
                {
                    if (double.TryParse(parts[4], out double horizontalAngle1) && double.TryParse(parts[5], out double verticalAngle1))
                    {
                        data.HorizontalAngle = horizontalAngle1;
                        data.VerticalAngle = verticalAngle1;

                        Console.WriteLine($"TS DataicaGeoCom: HZ={data.HorizontalAngle}, VA={data.VerticalAngle}");
                    }
                    else
                    {
                        Console.WriteLine("Ошибка: углы не являются числами");
                    }
                    lastcommand = "";
                }
                break;

            // Запрос координат и высоты станции
            case "2009":
                // Ответ от returncode не смотрим, только содержание
                if (parts.Length == 8)
                {
                    // All four values must parse before any is stored.
                    if (double.TryParse(parts[4], out double statx) && double.TryParse(parts[5], out double staty) && double.TryParse(parts[6], out double statz) && double.TryParse(parts[7], out double instrh))
                    {

                        data.StationX = statx;
                        data.StationY = staty;
                        data.StationZ = statz;
                        data.InstrumentHeight = instrh;
                    }
                    else
                    {
                        Console.WriteLine("Ошибка: координаты станции не являются числами");
                    }
                    lastcommand = "";
                }
                break;

            // Запрос состояния батареи
            case "50005":
                // Ответ от returncode не смотрим, только содержание
                if (parts.Length == 5)
                {
                    // Needs five parts and takes the battery level from parts[4] without scaling;
                    // unlike most cases it does not clear lastcommand.
                    if (double.TryParse(parts[4], out double batlevel))
                    {
                        data.BatteryLevel = batlevel;

                    }
                    else
                    {
                        Console.WriteLine("Ошибка: уровень заряда не являются числом");
                    }
                }
                break;

            // Запрос константы призмы
            case "2023":

                if (parts.Length == 5)
                {
                    // The prism constant is stored as read, without the factor of 1000 that
                    // ParseLeicaGeoCom applies.
                    if (double.TryParse(parts[4], out double constr))
                    {
                        data.PrismConstant = constr;
                    }
                    else
                    {
                        Console.WriteLine("Ошибка: константа призмы не являются числом");
                    }
                    lastcommand = "";
                }
                break;

            // Запрос типа призмы
            case "50012":

                if (parts.Length == 5)
                {
                    // int.Parse first stores the raw code, and codes 0, 2 and 1 are then replaced
                    // by kinds 1, 2 and 3. Any other integer stays as the raw value, and text that
                    // is not an integer throws FormatException.
                    data.PrismType = int.Parse(parts[4]);

                    switch (double.Parse(parts[4]))
                    {
                        case 0:
                            data.PrismType = 1;
                            break;
                        case 2:
                            data.PrismType = 2;
                            break;
                        case 1:
                            data.PrismType = 3;
                            break;
                    }
                    lastcommand = "";
                }
                break;


            // Запрос режима измерений
            case "2021":

                // There is no part-count check here, so the reply must have at least five parts.
                // Codes 1, 2, 6 and 10 become MeasurementMode 2, 1, 3 and 4, matching what
                // FormatFoifGeoComCommand sends for norm, fine, track and long; any other code
                // leaves the mode unset.
                if (double.TryParse(parts[4], out double meas))
                {
                    switch (meas)
                    {
                        case 1: data.MeasurementMode = 2; break;
                        case 2: data.MeasurementMode = 1; break;
                        case 6: data.MeasurementMode = 3; break;
                        case 10: data.MeasurementMode = 4; break;
                    }
                }
                else
                {
                    Console.WriteLine("Ошибка: тип измерений не корректен");
                }
                lastcommand = "";
                break;


            // Поиск с левым или правым вращением
            case "%R1Q,9051:1,":
            case "%R1Q,9051:-1,":
                if (parts.Length == 4)
                {
                    if (parts[3] == "0")
                    {
                        mainForm.LogEvent("Отражатель найден.");
                        lastcommand = "";
                        search_comlete();
                    }
                    else
                    {
                        mainForm.LogEvent("Поиск не выполнен.");
                        lastcommand = "";
                    }
                }
                break;


            case "%R1Q,9013:":
                if (parts.Length == 4)
                {
                    if (parts[3] == "0")
                    {
                        mainForm.LogEvent("Захват выполнен.");
                        lastcommand = "";
                    }
                    else
                    {
                        mainForm.LogEvent("Захват не выполнен.");
                        lastcommand = "";
                    }
                }
                break;

        }
        return data;
    }



    /// <summary>
    /// Forwards to the serial layer or, for a protocol built for a device link, to that device;
    /// both call FormatCommand. It throws if neither was supplied.
    /// </summary>
    public void SendMessage(string message, double[] parametr = null)
    {
        // serialTs takes precedence when both transports are set. The device call is started and
        // its task is discarded, so this method returns before that send finishes and any
        // exception it raises is not seen here.
        if (serialTs == null && device != null)
        {
            // A protocol built for a device link answers on that link.
            _ = device.SendCommandAsync(message, parametr);
            return;
        }
        if (serialTs == null)
        {
            throw new NullReferenceException("Serial_TS instance is not initialized.");
        }
        serialTs.SendMessage(message, parametr);
       
    }

    /// <summary>
    /// XORs the UTF-16 code of every character and writes the result with at least three digits.
    /// "LS2" gives 76 ^ 83 ^ 50 = 45, returned as "045", and an empty string gives "000". For ASCII
    /// input the XOR stays below 128, so the result is always exactly three characters; characters
    /// above 999 can make it longer.
    /// </summary>
    public string CalculateBCC(string bccBuffer)
    {
        // Вычисление контрольной суммы
        int sum = 0;
        for (int i = 0; i < bccBuffer.Length; i++)
        {
            int byteValue = (int)bccBuffer[i];
            sum = byteValue ^ sum; // Побитовая операция XOR
        }

        // Преобразование целого числа в строку с фиксированной длиной 3 символа, добавление нулей в начале при необходимости
        string bccValue = sum.ToString("000");

        return bccValue;
    }
    /// <summary>
    /// Plays the found-reflector sound. Its only callers are the search-success branches of
    /// ParseLeicaGeoCom and ParseFoifGeoCom, and it passes a relative file name, so which file is
    /// found depends on how AudioPlayer resolves that name.
    /// </summary>
    private void search_comlete()
    {
        string audioFilePath = "y_fix.wav";
        TelteVio.AudioPlayer.PlayAudioFile(audioFilePath);
    }


}
