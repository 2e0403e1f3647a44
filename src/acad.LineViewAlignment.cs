/*
 * Drives a running AutoCAD through its COM interop. It switches the model-space background between
 * white and black by sending a Visual LISP expression, and it gets a line from the user either
 * from the current pickfirst selection or through an interactive prompt. It then turns the active
 * viewport so it looks at that line side-on in elevation. The selection methods show their own
 * message and return null rather than throw, and AlignViewOrthoToLine returns quietly on a null
 * line, so a selection result can be passed to it directly. The shared doc field must be set
 * before SelectLine1 is called.
 */
using System;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using DotSpatial.Projections;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace TelteVio
{
    public partial class acad
    {
        public void ChangeBackgroundToWhiteOrBlack(bool isWhite)
        {

            // Without a running application and document nothing is sent; the reason goes only to
            // the console.
            if ((acadApp == null) || (doc == null))
            {
                Console.WriteLine("AutoCAD не запущен или документ не доступен.");
                return;
            }

            string command;

            // The colour is packed as R + G·2^8 + B·2^16, so white is 255 + 65280 + 16711680 =
            // 16777215 and black is 0. (vl-load-com) makes the vla- functions available, (princ)
            // suppresses the echo of the result, and the trailing space acts as Enter so the
            // expression is submitted.
            if (isWhite) { command = "(vl-load-com) (setq dspl_obj (vla-get-display (vla-get-Preferences (vlax-get-acad-object)))) (vla-put-GraphicsWinModelBackgrndColor dspl_obj (vlax-make-variant (+ 255 (* 255 (expt 2 8)) (* 255 (expt 2 16))) vlax-vbLong)) (princ) ";  }
            else { command = "(vl-load-com) (setq dspl_obj (vla-get-display (vla-get-Preferences (vlax-get-acad-object)))) (vla-put-GraphicsWinModelBackgrndColor dspl_obj (vlax-make-variant (+ 0 (* 0 (expt 2 8)) (* 0 (expt 2 16))) vlax-vbLong)) (princ) "; }

            try
            {
                // Only failures raised by the call itself reach the catch below.
                doc.SendCommand(command);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка при выполнении команды: " + ex.Message);
            }
        }


        // Метод для выбора линии в AutoCAD
        // Метод для выбора линии через pickfirst (без диалогового окна)
        public AcadLine SelectLine()
        {
            // This path needs the user to have selected the object before the method runs. A
            // COMException with that HRESULT is treated as a cancel and returns null without a
            // message.
            try
            {
                // Получаем выбранный объект через pickfirst
                dynamic pickfirstObject = GetSelectedObjectFromPickfirst();

                // Проверяем результат
                if (pickfirstObject == null)
                {
                    MessageBox.Show("Не выбран ни один объект.\n\nПожалуйста, выберите линию в AutoCAD (щелкните по ней) и попробуйте снова.", "Объект не выбран", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }
                // Проверяем тип объекта
                string objectType = GetObjectTypeName(pickfirstObject);

                // Выведем тип объекта для отладки
                Console.WriteLine($"Выбран объект типа: {objectType}");

                // Проверяем, является ли объект линией
                if (objectType.Contains("AcDbLine") || objectType.Contains(".Line"))
                {
                    // Преобразуем в AcadLine
                    AcadLine line = (AcadLine)pickfirstObject;
                    // The cast from dynamic fails with an exception for an object that does not
                    // support AcadLine, and that exception is reported by the general catch.
                    return line;
                }
                else
                {
                    // Если выбрана не линия
                    MessageBox.Show($"Выбран объект типа: {objectType}\n\nПожалуйста, выберите ЛИНИЮ.", "Неверный тип объекта", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // Сбрасываем выбор
                    ClearPickfirstSelection();
                    // Clearing the selection keeps the wrong object from being picked up again on
                    // the next call.
                    return null;
                }

            }
            catch (COMException ex) when (ex.ErrorCode == -2147352567)
            {
                // Пользователь отменил выбор
                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при выборе линии: " + ex.Message);
                return null;
            }
        }


        /// <summary>
        /// Выбирает линию в AutoCAD и возвращает объект типа AcadLine.
        /// </summary>
        /// <returns>Объект AcadLine или null, если выбор не удался.</returns>
        public AcadLine SelectLine1()
        {
            object selectedObject;
            object pickPoint;

            // A COMException with that HRESULT is treated as Cancel/Escape and returns null
            // without any message.
            try
            {
                // GetEntity waits until the user picks an object or cancels. The pick point is not
                // used.
                doc.Utility.GetEntity(out selectedObject, out pickPoint, "Выберите линию для выравнивания вида:");
                // `as` yields null for any entity that is not a line, which leads to the message
                // below.
                AcadLine line = selectedObject as AcadLine;
                if (line != null)
                {
                    return line;
                }
                else
                {
                    MessageBox.Show("Выбранный объект не является линией!");
                    return null;
                }
            }
            catch (COMException ex) when (ex.ErrorCode == -2147352567)
            {
                // Пользователь нажал Cancel/Escape
                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при выборе линии: " + ex.Message);
                return null;
            }
        }


        // Метод для выравнивания активного вида перпендикулярно выбранной линии
        public void AlignViewOrthoToLine(AcadLine line)
        {
            // Проверяем что документ существует
            if (doc == null || line == null)
            {
                return;
            }

            try
            {
                // 1) Берём активный вид (Direction + Target)
                AcadViewport vp = doc.ActiveViewport;

                // 2) Вычисляем ось X (направление линии)
                double[] p1 = (double[])line.StartPoint;

                double[] p2 = (double[])line.EndPoint;

                // Only the plan (XY) projection of the line is used, so a sloped line gives the
                // same view as its footprint.
                double[] xAxis = new double[3];
                xAxis[0] = p2[0] - p1[0];
                xAxis[1] = p2[1] - p1[1];
                xAxis[2] = 0;
                double lenXY = Math.Sqrt(xAxis[0] * xAxis[0] + xAxis[1] * xAxis[1]);

                // A line almost parallel to Z has no usable plan direction, so world X is used
                // instead.
                if (lenXY < 1e-4)
                {
                    // Если линия вертикальная, выбираем произвольную горизонталь
                    xAxis[0] = 1;
                    xAxis[1] = 0;
                }
                else
                {
                    xAxis[0] = xAxis[0] / lenXY;
                    xAxis[1] = xAxis[1] / lenXY;
                }
                xAxis[2] = 0;

                // Ось Y = Z x X (Z = (0,0,1))
                double[] Z = new double[] { 0, 0, 1 };
                double[] yAxis = new double[3];
                // These products evaluate to (x1, −x0, 0), a horizontal vector perpendicular to
                // the line in plan. For a line from (0,0,0) to (3,4,5), xAxis = (0.6, 0.8, 0),
                // yAxis = (0.8, −0.6, 0), and the view direction is (−0.8, 0.6, 0).
                yAxis[0] = xAxis[1] * Z[2] - xAxis[2] * Z[1];
                yAxis[1] = xAxis[2] * Z[0] - xAxis[0] * Z[2];
                yAxis[2] = xAxis[0] * Z[1] - xAxis[1] * Z[0];

                // Направление взгляда (Direction) = -Y
                double[] viewDir = new double[] { -yAxis[0], -yAxis[1], -yAxis[2] };

                // Точка центра (Target) = середина линии
                double[] midPoint = new double[] {
                    (p1[0] + p2[0]) / 2.0,
                    (p1[1] + p2[1]) / 2.0,
                    (p1[2] + p2[2]) / 2.0
                };

                // 3) Устанавливаем новый вид
                vp.Direction = viewDir;
                // The target is the 3D midpoint, including the average Z, so the view is centred
                // on the line.
                vp.Target = midPoint;
                // Assigning the viewport back to ActiveViewport is what applies the changed
                // Direction and Target to the screen.
                doc.ActiveViewport = vp;

                // 4) Перерисовываем
                doc.Application.Update();
            }
            catch (Exception ex)
            {
                // Failures from the COM calls are reported, and the view keeps whatever state it
                // had reached.
                MessageBox.Show("Ошибка при выравнивании вида: " + ex.Message);
            }
        }
    }
}
