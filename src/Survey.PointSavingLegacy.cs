/*
 * Records one surveyed point in the drawing: it advances the point counter on the form, interprets
 * the point code, draws any block, polyline or multiline, then places a point and four text labels
 * and writes a log entry. Codes carry a two-character prefix that is stripped with Substring(2)
 * before use. The fields topolineRef, topolineRef3d and topoMlineRef persist between calls, so a
 * line is built over several calls: LN or MN starts it, LA appends to it, and LC closes it.
 * Drawing is wrapped between command_StartUndo and command_EndUndo, and the form's Code and
 * Atribute are cleared at the end.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Timers;

namespace TelteVio
{
    public partial class Survey

    {
        private void save_point1(double x, double y, double h)
        {
            mainForm.SurvFlag = false;
            SurvFlag = false;
            String S_num = "";

            // Инкремент номера точки с использованием TryParse
            string text13Value = mainForm.TextBox13.Text;
            // The labels and log use the number as read, not the incremented one: text "41" labels
            // this point 41 and leaves 42 in the box; non-numeric text clears the box but still
            // labels the point with that text.
            int intValue;
            if (int.TryParse(text13Value, out intValue))
            {
                intValue++;
                S_num = intValue.ToString();
            }
            else
            {
                S_num = "";
            }

            // Обновляем TextBox13 в потоке интерфейса
            mainForm.Invoke((MethodInvoker)delegate
            {
                mainForm.TextBox13.Text = S_num;
            });

            // Without the checkbox or with a blank code, "__" is prepended so the later
            // Substring(2) gives back the raw code: "tree" becomes "__tree" and the labels show
            // "tree"; a null code becomes "__".
            if (mainForm.checkBox3.Checked && !String.IsNullOrWhiteSpace(mainForm.Code))
            {
                mainForm.Code = TopoLib(mainForm.Code, mainForm.Atribute);
            }
            else
            {
                mainForm.Code = "__" + mainForm.Code;
            }
            // The four label layers are requested before the undo group opens, so creating them
            // sits outside it.
            command_add_layer("rc_Number", 6);
            command_add_layer("rc_Code", 5);
            command_add_layer("rc_Height", 4);
            command_add_layer("rc_Atribute", 5);
            command_StartUndo();
            if (mainForm.checkBox3.Checked == true)
            {
                if (!string.IsNullOrEmpty(mainForm.Code))
                {
                    // The first two characters select the action and the rest is passed on as the
                    // block or layer name, so "BLwell" inserts block "well".
                    string subcode = mainForm.Code.Substring(0, 2);

                    if (subcode == "BL")
                    {
                        if (mainForm.checkBox4.Checked == true)
                        {
                            acadInstance.InsertBlock1(mainForm.Code.Substring(2), x, y, h, 0.5);
                        }
                        else
                        {
                            acadInstance.InsertBlock(mainForm.Code.Substring(2), x, y, h, 0.5);
                        }
                    }
                    // Starting a line drops every open reference, so a later LA or LC only extends
                    // this new line; checkBox1 picks a 3D polyline (x, y, h per vertex) or a 2D
                    // one (x, y), each seeded with this point twice.
                    if (subcode == "LN")
                    {
                        topolineRef = null;
                        topolineRef3d = null;
                        topoMlineRef = null;

                        double[] v1 = { x, y, x, y };
                        double[] p1 = { x, y, h, x, y, h };

                        if (mainForm.checkBox1.Checked == true)
                        {
                            topolineRef3d = acadInstance.Create3DPolyline(p1, mainForm.Code.Substring(2));
                        }
                        else
                        {
                            topolineRef = acadInstance.CreatePolyline(v1, mainForm.Code.Substring(2));
                        }
                    }
                    // Appending only works after an LN or MN has set a reference; otherwise
                    // nothing is drawn. Code is rewritten to "__" plus the line's layer, so the
                    // point and code label carry that layer name.
                    if (subcode == "LA")
                    {
                        if (mainForm.checkBox1.Checked == true)
                        {
                            if (topolineRef3d != null)
                            {
                                acadInstance.AddPointTo3DPolyline(topolineRef3d, x, y, h);
                                mainForm.Code = "__" + acadInstance.Get3DPolyLayer(topolineRef3d);
                            }
                        }
                        else
                        {
                            if (topolineRef != null)
                            {
                                acadInstance.AddPointToPolyline(topolineRef, x, y);
                                mainForm.Code = "__" + acadInstance.GetPolLayer(topolineRef);

                            }
                        }
                        if (topoMlineRef != null)
                        {
                            acadInstance.AddPointToMline(topoMlineRef, x, y, h);
                            mainForm.Code = "__" + acadInstance.GetMLayer(topoMlineRef);
                        }
                    }
                    // Same as LA but also closes the line, then clears all references so the next
                    // LA or LC does nothing until a new LN or MN.
                    if (subcode == "LC")
                    {
                        if (mainForm.checkBox1.Checked == true)
                        {
                            if (topolineRef3d != null)
                            {
                                acadInstance.AddPointTo3DPolyline(topolineRef3d, x, y, h);
                                acadInstance.Close3DPolyline(topolineRef3d);
                                mainForm.Code = "__" + acadInstance.Get3DPolyLayer(topolineRef3d);
                            }
                        }
                        else
                        {
                            if (topolineRef != null)
                            {
                                acadInstance.AddPointToPolyline(topolineRef, x, y);
                                acadInstance.ClosedPolyline(topolineRef);
                                mainForm.Code = "__" + acadInstance.GetPolLayer(topolineRef);
                            }
                        }
                        if (topoMlineRef != null)
                        {
                            acadInstance.AddPointToMline(topoMlineRef, x, y, h);
                            acadInstance.ClosedMline(topoMlineRef);
                            mainForm.Code = "__" + acadInstance.GetMLayer(topoMlineRef);
                        }
                        topolineRef3d = null;
                        topolineRef = null;
                        topoMlineRef = null;
                    }
                    // A multiline also clears the polyline references, so LA and LC afterwards
                    // extend only this multiline.
                    if (subcode == "MN")
                    {
                        topolineRef = null;
                        topolineRef3d = null;
                        topoMlineRef = null;
                        double[] p1 = { x, y, h, x, y, h };
                        topoMlineRef = acadInstance.CreateMultiline(p1, mainForm.Code.Substring(2));
                    }
                }
            }
            // codeF is the code without its two-character prefix; if Code is null or shorter than
            // two characters it stays empty.
            string codeF = "";
            string Point = "0";
            if (mainForm.Code != null)
            {
                if (mainForm.Code.Length >= 2)
                {
                    codeF = mainForm.Code.Substring(2);
                    Point = mainForm.Code.Substring(2);
                }
            }
            // checkBox4 picks the ...1 variants of point, text and block creation throughout this
            // method.
            if (mainForm.checkBox4.Checked == true)
            {
                acadInstance.CreatePoint1(x, y, h, codeF);
            }
            else
            {
                acadInstance.CreatePoint(x, y, h, codeF);
            }
            // Labels sit 0.1 right of the point: number 0.4 above, code level with it, height 0.4
            // below, all at text size 0.3; the height is shown with two decimals, so 123.456
            // becomes "123.46".
            double size = 0.3;
            if (mainForm.checkBox4.Checked == true)
            {
                acadInstance.CreateText1(x + 0.1, y + 0.4, h, text13Value, size, "rc_Number");
                acadInstance.CreateText1(x + 0.1, y - 0.0, h, codeF, size, "rc_Code");
                acadInstance.CreateText1(x + 0.1, y - 0.4, h, h.ToString("F2"), size, "rc_Height");
                acadInstance.CreateText1(x + 0.1, y - mapAsyncDelay, h, mainForm.Atribute, size, "rc_Atribute");
            }
            else
            {
                acadInstance.CreateText(x + 0.1, y + 0.4, h, text13Value, size, "rc_Number");
                acadInstance.CreateText(x + 0.1, y - 0.0, h, codeF, size, "rc_Code");
                acadInstance.CreateText(x + 0.1, y - 0.4, h, h.ToString("F2"), size, "rc_Height");
                acadInstance.CreateText(x + 0.1, y - mapAsyncDelay, h, mainForm.Atribute, size, "rc_Atribute");
            }
            // Closes the undo group opened before drawing, so the point, its labels and any line
            // change are grouped together.
            command_EndUndo();


            String s = "surv.wav";
            AudioPlayer.PlayAudioFile(s);
            // The view is centred on the point only when checkBox2 is set.
            if (mainForm.checkBox2.Checked == true)
            {
                command_center(x, y);
            }
            else
            {
            }
            mainForm.LogEvent("Точка " + text13Value + " записана:" + x.ToString("F3") + "," + y.ToString("F3") + "," + h.ToString("F3"));
            // Clearing Code and Atribute means the next point starts with no code unless one is
            // set again; the line references are kept.
            mainForm.Code = ""; mainForm.Atribute = "";

        }
    }

}
