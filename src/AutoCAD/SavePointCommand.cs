/*
 * Places one surveyed point in a drawing through an acad instance. It makes sure the label layers
 * exist, reads the first two characters of Code as a geometry instruction, then draws the point
 * and its text labels. Execute runs these steps in a fixed order. Geometry must come before the
 * point and the text because LA and LC replace UpdatedCode with "__" plus the line's layer, and
 * CreatePoint and GetDisplayCode read that value. Line references come in through the Topo*Ref
 * properties and go out through the Created*Ref properties and the callback, so a caller can carry
 * an open line from one point to the next.
 */
using System;
using TelteVio.AutoCAD;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для сохранения точки в AutoCAD
    /// </summary>
    public class SavePointCommand : IAutoCADCommand
    {
        /// <summary>
        /// Receives the three Created*Ref values after a successful run, or three nulls when
        /// Execute fails.
        /// </summary>
        private Action<dynamic, dynamic, dynamic> _onCompleteCallback; // CreatedPolylineRef, CreatedPolyline3DRef, CreatedMlineRef

        // Входные параметры
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public string PointNumber { get; set; }
        public string Code { get; set; }
        public string Attribute { get; set; }
        /// <summary>
        /// Is3DView chooses the "1"-suffixed acad calls for blocks, points and text; Is3DLine
        /// chooses between the 3D and 2D polyline branches.
        /// </summary>
        public bool Is3DView { get; set; }
        public bool Is3DLine { get; set; }

        // Ссылки на объекты линий (передаются из формы)
        public dynamic TopoPolylineRef { get; set; }
        /// <summary>
        /// These are the lines that LA and LC continue. LN clears all three, MN clears the 2D
        /// polyline and multiline ones, and a successful LC clears all three.
        /// </summary>
        public dynamic TopoPolyline3DRef { get; set; }
        public dynamic TopoMlineRef { get; set; }

        // Результат (для отслеживания созданных объектов)
        public dynamic CreatedPolylineRef { get; private set; }
        /// <summary>
        /// Only LN and MN set these, and LC sets them back to null. For any other code they keep
        /// whatever value they already had, which is null on a new instance.
        /// </summary>
        public dynamic CreatedPolyline3DRef { get; private set; }
        public dynamic CreatedMlineRef { get; private set; }
        /// <summary>
        /// Execute first sets this to Code. A successful LA or LC replaces it with "__" plus the
        /// layer of the line; for example, a line on layer "roads" gives "__roads".
        /// </summary>
        public string UpdatedCode { get; private set; } // Код после обработки геометрии

        /// <summary>
        /// The callback is optional; with null, Execute simply skips the notifications.
        /// </summary>
        public SavePointCommand(Action<dynamic, dynamic, dynamic> onComplete = null)
        {
            _onCompleteCallback = onComplete;
        }

        public void Execute(acad acadInstance)
        {
            // Each step below catches and logs its own errors. This outer catch therefore mainly
            // sees failures outside those steps, including an exception thrown by the callback
            // itself. In that case the callback is invoked a second time, with nulls.
            try
            {
                // Инициализируем UpdatedCode значением Code
                // Это важно для всех команд (BL, LN, LA, LC, и обычных точек)
                UpdatedCode = Code;

                System.Console.WriteLine($"[SavePointCommand] Сохранение точки {PointNumber}: [{X:F2}, {Y:F2}, {Z:F2}]");
                System.Console.WriteLine($"[SavePointCommand] Код: {Code}, Атрибут: {Attribute}");
                System.Console.WriteLine($"[SavePointCommand] 3D вид: {Is3DView}, 3D линия: {Is3DLine}");

                // 1. Создание слоев
                CreateLayers(acadInstance);

                // 2. Обработка геометрии (если код не пустой и длина >= 2)
                if (!string.IsNullOrEmpty(Code) && Code.Length >= 2)
                {
                    // The length check in the condition above guarantees Code has at least two
                    // characters, so the Substring(0, 2) inside ProcessGeometry cannot throw.
                    ProcessGeometry(acadInstance);
                }

                // 3. Создание точки
                CreatePoint(acadInstance);

                // 4. Создание текста
                CreateText(acadInstance);

                // Вызываем callback с результатами
                _onCompleteCallback?.Invoke(CreatedPolylineRef, CreatedPolyline3DRef, CreatedMlineRef);

                System.Console.WriteLine($"[SavePointCommand] Точка {PointNumber} успешно сохранена");
            }
            catch (Exception ex)
            {
                // Вызываем callback с null при ошибке
                _onCompleteCallback?.Invoke(null, null, null);
                System.Console.WriteLine($"[SavePointCommand] Ошибка: {ex.Message}");
                System.Console.WriteLine($"[SavePointCommand] StackTrace: {ex.StackTrace}");
                // A bare throw rethrows the original exception with its stack trace, after the
                // callback has already been told of the failure.
                throw;
            }
        }

        /// <summary>
        /// Создание необходимых слоев
        /// </summary>
        private void CreateLayers(acad acadInstance)
        {
            try
            {
                // CreateText writes to these exact layer names, so the two places must stay in
                // step. A failure here is only logged, and drawing continues.
                acadInstance.add_layer("rc_Number", 6);
                acadInstance.add_layer("rc_Code", 5);
                acadInstance.add_layer("rc_Height", 4);
                acadInstance.add_layer("rc_Atribute", 5);
                acadInstance.add_layer("rc_Point", 0);
                System.Console.WriteLine("[SavePointCommand] Слои созданы");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"[SavePointCommand] Ошибка создания слоев: {ex.Message}");
            }
        }

        /// <summary>
        /// Обработка геометрии точки (создание/добавление линий, блоков и т.д.)
        /// </summary>
        private void ProcessGeometry(acad acadInstance)
        {
            // The match is case-sensitive and exact. For example, "LNroads" gives prefix "LN" and
            // suffix "roads", "LA" gives suffix "", and "lnroads" falls through to default.
            string prefix = Code.Substring(0, 2);
            string suffix = Code.Length > 2 ? Code.Substring(2) : "";

            System.Console.WriteLine($"[SavePointCommand] Обработка геометрии: {prefix}, остаток: {suffix}");

            switch (prefix)
            {
                case "BL":
                    // For BL, the suffix is the block name, so "BLtree" inserts "tree". The fixed
                    // 0.5 is passed through as the last argument.
                    InsertBlock(acadInstance, suffix);
                    break;

                case "LN":
                    CreateNewLine(acadInstance, suffix);
                    break;

                case "LA":
                    // LA and LC ignore the suffix and act only on the line referenced by the
                    // Topo*Ref properties.
                    AddPointToLine(acadInstance);
                    break;

                case "LC":
                    CloseLine(acadInstance);
                    break;

                case "MN":
                    CreateNewMline(acadInstance, suffix);
                    break;

                // This also catches codes that already start with "__", such as one carried over
                // from an earlier LA, so those produce only a point and labels.
                default:
                    // Обычная точка с кодом - просто создать точку
                    System.Console.WriteLine("[SavePointCommand] Обычная точка с кодом");
                    break;
            }
        }

        /// <summary>
        /// Вставка блока
        /// </summary>
        private void InsertBlock(acad acadInstance, string blockName)
        {
            try
            {
                System.Console.WriteLine($"[SavePointCommand] Вставка блока: {blockName}");

                if (Is3DView)
                {
                    acadInstance.InsertBlock1(blockName, X, Y, Z, 0.5);
                }
                else
                {
                    acadInstance.InsertBlock(blockName, X, Y, Z, 0.5);
                }

                System.Console.WriteLine($"[SavePointCommand] Блок {blockName} вставлен");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"[SavePointCommand] Ошибка вставки блока {blockName}: {ex.Message}");
            }
        }

        /// <summary>
        /// Создание новой линии
        /// </summary>
        private void CreateNewLine(acad acadInstance, string layerName)
        {
            try
            {
                System.Console.WriteLine($"[SavePointCommand] Создание новой линии на слое: {layerName}");

                // Сбрасываем старые ссылки
                TopoPolylineRef = null;
                // All three references are cleared so that afterwards only the new line is
                // referenced; with Is3DLine set, the 2D polyline and multiline references end up
                // null.
                TopoPolyline3DRef = null;
                TopoMlineRef = null;

                if (Is3DLine)
                {
                    // Создаем 3D полилинию
                    double[] points = new double[] { X, Y, Z, X, Y, Z };
                    // The point is given twice as X, Y, Z triples, so the new 3D polyline starts
                    // with two coincident vertices at this position.
                    TopoPolyline3DRef = acadInstance.Create3DPolyline(points, layerName);
                    CreatedPolyline3DRef = TopoPolyline3DRef;
                    System.Console.WriteLine($"[SavePointCommand] Создана 3D полилиния на слое {layerName}");
                }
                else
                {
                    // Создаем 2D полилинию
                    double[] points = new double[] { X, Y, X, Y };
                    // The 2D polyline receives X, Y pairs only, with the point repeated; Z is not
                    // part of its vertices.
                    TopoPolylineRef = acadInstance.CreatePolyline(points, layerName);
                    CreatedPolylineRef = TopoPolylineRef;
                    System.Console.WriteLine($"[SavePointCommand] Создана 2D полилиния на слое {layerName}");
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"[SavePointCommand] Ошибка создания линии: {ex.Message}");
            }
        }

        /// <summary>
        /// Добавление точки к текущей линии
        /// </summary>
        private void AddPointToLine(acad acadInstance)
        {
            try
            {
                System.Console.WriteLine($"[SavePointCommand] Добавление точки в линию");

                // Is3DLine decides which polyline type is tried. The multiline branch is reached
                // only when that polyline reference is null; for example, with Is3DLine false,
                // TopoPolylineRef null and TopoMlineRef set, the point goes to the multiline.
                if (Is3DLine && TopoPolyline3DRef != null)
                {
                    acadInstance.AddPointTo3DPolyline(TopoPolyline3DRef, X, Y, Z);
                    UpdatedCode = "__" + acadInstance.Get3DPolyLayer(TopoPolyline3DRef);
                    System.Console.WriteLine($"[SavePointCommand] Точка добавлена в 3D полилинию. Новый код: {UpdatedCode}");
                }
                else if (!Is3DLine && TopoPolylineRef != null)
                {
                    acadInstance.AddPointToPolyline(TopoPolylineRef, X, Y);
                    UpdatedCode = "__" + acadInstance.GetPolLayer(TopoPolylineRef);
                    System.Console.WriteLine($"[SavePointCommand] Точка добавлена в 2D полилинию. Новый код: {UpdatedCode}");
                }
                else if (TopoMlineRef != null)
                {
                    acadInstance.AddPointToMline(TopoMlineRef, X, Y, Z);
                    UpdatedCode = "__" + acadInstance.GetMLayer(TopoMlineRef);
                    System.Console.WriteLine($"[SavePointCommand] Точка добавлена в мультилинию. Новый код: {UpdatedCode}");
                }
                else
                {
                    // UpdatedCode keeps the value of Code here, so CreatePoint falls back to the
                    // suffix of Code; "LAx" gives point code "x".
                    System.Console.WriteLine("[SavePointCommand] Нет активной линии для добавления точки");
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"[SavePointCommand] Ошибка добавления точки в линию: {ex.Message}");
            }
        }

        /// <summary>
        /// Закрытие текущей линии
        /// </summary>
        private void CloseLine(acad acadInstance)
        {
            try
            {
                System.Console.WriteLine($"[SavePointCommand] Закрытие линии");

                // This chooses a line the same way AddPointToLine does. The current point becomes
                // the last vertex before the line is closed.
                if (Is3DLine && TopoPolyline3DRef != null)
                {
                    acadInstance.AddPointTo3DPolyline(TopoPolyline3DRef, X, Y, Z);
                    acadInstance.Close3DPolyline(TopoPolyline3DRef);
                    UpdatedCode = "__" + acadInstance.Get3DPolyLayer(TopoPolyline3DRef);
                    System.Console.WriteLine($"[SavePointCommand] 3D полилиния закрыта. Новый код: {UpdatedCode}");
                }
                else if (!Is3DLine && TopoPolylineRef != null)
                {
                    acadInstance.AddPointToPolyline(TopoPolylineRef, X, Y);
                    acadInstance.ClosedPolyline(TopoPolylineRef);
                    UpdatedCode = "__" + acadInstance.GetPolLayer(TopoPolylineRef);
                    System.Console.WriteLine($"[SavePointCommand] 2D полилиния закрыта. Новый код: {UpdatedCode}");
                }
                else if (TopoMlineRef != null)
                {
                    acadInstance.AddPointToMline(TopoMlineRef, X, Y, Z);
                    acadInstance.ClosedMline(TopoMlineRef);
                    UpdatedCode = "__" + acadInstance.GetMLayer(TopoMlineRef);
                    System.Console.WriteLine($"[SavePointCommand] Мультилиния закрыта. Новый код: {UpdatedCode}");
                }
                else
                {
                    System.Console.WriteLine("[SavePointCommand] Нет активной линии для закрытия");
                    // Returning early skips the reset below, so a reference of the other polyline
                    // type stays set; for example, TopoPolylineRef survives when Is3DLine is true
                    // and TopoPolyline3DRef is null.
                    return;
                }

                // Сбрасываем ссылки после закрытия
                TopoPolylineRef = null;
                // Once a line is closed, nothing is active any more. A later LA finds no line
                // until LN or MN starts one, and the callback reports three nulls for this point.
                TopoPolyline3DRef = null;
                TopoMlineRef = null;
                CreatedPolylineRef = null;
                CreatedPolyline3DRef = null;
                CreatedMlineRef = null;
                System.Console.WriteLine($"[SavePointCommand] Ссылки на линии сброшены");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"[SavePointCommand] Ошибка закрытия линии: {ex.Message}");
            }
        }

        /// <summary>
        /// Создание новой мультилинии
        /// </summary>
        private void CreateNewMline(acad acadInstance, string layerName)
        {
            try
            {
                System.Console.WriteLine($"[SavePointCommand] Создание новой мультилинии на слое: {layerName}");

                // Сбрасываем старые ссылки
                TopoPolylineRef = null;
                // TopoPolyline3DRef is left as it is. Because AddPointToLine checks it before
                // TopoMlineRef when Is3DLine is set, this multiline gets LA points only when that
                // reference is null or Is3DLine is false.
                TopoMlineRef = null;

                // Создаем мультилинию (минимум 2 точки)
                double[] points = new double[] { X, Y, Z, X, Y, Z };
                // Vertices are X, Y, Z triples, and the point is repeated so the multiline starts
                // with two coincident vertices.
                TopoMlineRef = acadInstance.CreateMultiline(points, layerName);
                CreatedMlineRef = TopoMlineRef;
                System.Console.WriteLine($"[SavePointCommand] Мультилиния создана на слое {layerName}");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"[SavePointCommand] Ошибка создания мультилинии: {ex.Message}");
            }
        }

        /// <summary>
        /// Создание точки
        /// </summary>
        private void CreatePoint(acad acadInstance)
        {
            try
            {
                // Используем код без префикса (__)
                string codeToUse = Code ?? "";
                
                // Если код начинается с "__", убираем его для создания точки
                if (codeToUse.StartsWith("__") && codeToUse.Length > 2)
                {
                    // The "__" prefix is removed only when something follows it, so a bare "__" is
                    // kept unchanged. Codes such as "LNroads" or "BLtree" reach the drawing call
                    // unchanged.
                    codeToUse = codeToUse.Substring(2);
                }
                // Для команд LA/LC, если есть UpdatedCode, используем его (он может содержать актуальный слой линии)
                else if (codeToUse.Length >= 2 && (codeToUse.StartsWith("LA") || codeToUse.StartsWith("LC")))
                {
                    // After a successful LA on layer "roads", UpdatedCode is "__roads", so the
                    // point code is "roads". Without an active line, UpdatedCode still equals
                    // Code, so "LCx" gives "x".
                    if (!string.IsNullOrEmpty(UpdatedCode) && UpdatedCode.StartsWith("__"))
                    {
                        codeToUse = UpdatedCode.Substring(2);
                    }
                    else
                    {
                        codeToUse = Code.Substring(2);
                    }
                }

                System.Console.WriteLine($"[SavePointCommand] Создание точки с кодом: {codeToUse}");

                // The same X, Y, Z and code go to either call; Is3DView alone decides which one.
                if (Is3DView)
                {
                    acadInstance.CreatePoint1(X, Y, Z, codeToUse);
                }
                else
                {
                    acadInstance.CreatePoint(X, Y, Z, codeToUse);
                }

                System.Console.WriteLine($"[SavePointCommand] Точка создана");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"[SavePointCommand] Ошибка создания точки: {ex.Message}");
            }
        }

        /// <summary>
        /// Создание текста (код БЕЗ префикса __)
        /// </summary>
        private void CreateText(acad acadInstance)
        {
            try
            {
                // Labels are stacked 0.4 apart in Y, all at X + 0.1. For X=10, Y=20 the rows are:
                // number at (10.1, 20.4), code at (10.1, 20), height at (10.1, 19.6), and
                // attribute at (10.1, 19.2), the last only when Attribute is non-empty.
                double textHeight = 0.3;
                string displayCode = GetDisplayCode();

                System.Console.WriteLine($"[SavePointCommand] Создание текста: номер={PointNumber}, код={displayCode}, высота={Z:F2}");

                if (Is3DView)
                {
                    acadInstance.CreateText1(X + 0.1, Y + 0.4, Z, PointNumber, textHeight, "rc_Number");
                    acadInstance.CreateText1(X + 0.1, Y, Z, displayCode, textHeight, "rc_Code");
                    // Z is formatted with two decimals in the current culture, so 12.3 shows as
                    // "12.30", or "12,30" where the comma is the decimal separator.
                    acadInstance.CreateText1(X + 0.1, Y - 0.4, Z, Z.ToString("F2"), textHeight, "rc_Height");
                    
                    if (!string.IsNullOrEmpty(Attribute))
                    {
                        acadInstance.CreateText1(X + 0.1, Y - 0.8, Z, Attribute, textHeight, "rc_Atribute");
                    }
                }
                else
                {
                    acadInstance.CreateText(X + 0.1, Y + 0.4, Z, PointNumber, textHeight, "rc_Number");
                    acadInstance.CreateText(X + 0.1, Y, Z, displayCode, textHeight, "rc_Code");
                    acadInstance.CreateText(X + 0.1, Y - 0.4, Z, Z.ToString("F2"), textHeight, "rc_Height");
                    
                    if (!string.IsNullOrEmpty(Attribute))
                    {
                        acadInstance.CreateText(X + 0.1, Y - 0.8, Z, Attribute, textHeight, "rc_Atribute");
                    }
                }

                System.Console.WriteLine($"[SavePointCommand] Текст создан");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"[SavePointCommand] Ошибка создания текста: {ex.Message}");
            }
        }

        /// <summary>
        /// Получение кода для отображения (без префикса __)
        /// </summary>
        private string GetDisplayCode()
        {
            // Используем UpdatedCode если есть, иначе Code
            string codeToDisplay = !string.IsNullOrEmpty(UpdatedCode) ? UpdatedCode : (Code ?? "");

            // Убираем префикс __
            if (codeToDisplay.StartsWith("__"))
            {
                // The fallback to Code matters only when Code is null or empty, because Execute
                // first copies Code into UpdatedCode. Unlike CreatePoint, a bare "__" is shown as
                // an empty string here.
                return codeToDisplay.Substring(2);
            }

            // Убираем префиксы LA, LC, LN, MN
            if (codeToDisplay.Length >= 2 && (codeToDisplay.StartsWith("LA") || codeToDisplay.StartsWith("LC") || 
                                               codeToDisplay.StartsWith("LN") || codeToDisplay.StartsWith("MN")))
            {
                // Examples: "LNroads" shows "roads" and "MNx" shows "x". In contrast, the point
                // created for "LNroads" keeps the full code, because CreatePoint removes prefixes
                // only for "__", LA and LC.
                return codeToDisplay.Substring(2);
            }

            // Для BL тоже убираем префикс
            if (codeToDisplay.StartsWith("BL"))
            {
                // StartsWith("BL") already implies at least two characters, so the Substring is
                // safe without a length check; "BLtree" shows "tree", and codes like "PT5" are
                // returned unchanged.
                return codeToDisplay.Substring(2);
            }

            // Если готовый код, возвращаем как есть
            return codeToDisplay;
        }
    }
}
