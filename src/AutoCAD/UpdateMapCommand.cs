/*
 * Places or moves a marker block and a value label at the current X, Y, Z point in an AutoCAD
 * drawing, and optionally draws lines from a station point and a stake point to it. Execute is the
 * only public entry point: it reads the view size, which scales every object, creates the block
 * and text when BlockRef is null or moves them otherwise, then updates the station line and the
 * stake line and block, and finally zooms or refreshes. References passed in through the Ref
 * properties are reused, and newly created objects are also exposed through the Created
 * properties. The callback receives the current references so the caller can pass them back on the
 * next command.
 */
using System;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для обновления объектов на карте
    /// </summary>
    public class UpdateMapCommand : IAutoCADCommand
    {
        // Параметры координат
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        /// <summary>
        /// The value 4 selects colour 3 for the block and text; any other value selects colour 1.
        /// </summary>
        public double Quality { get; set; }

        // Параметры объектов
        public dynamic BlockRef { get; set; }
        public dynamic TextRef { get; set; }
        public double AngleRadians { get; set; }

        // Дополнительные параметры
        public bool Is3DView { get; set; }
        public bool ResetAngle { get; set; }
        public bool ShowTSLine { get; set; }
        /// <summary>
        /// Used only when it holds exactly three values; any other length or null skips the station
        /// line.
        /// </summary>
        public double[] StationCoords { get; set; }
        public dynamic LineRef { get; set; }

        // Параметры для уклонений
        public bool IsStakeMode { get; set; }
        public double[] StakeCoords { get; set; }
        public string StakeType { get; set; }
        public dynamic StakeBlockRef { get; set; }
        public dynamic StakeLineRef { get; set; }

        // Центрирование вида
        public bool CenterView { get; set; }

        // Пути к файлам блоков
        public string BlockFilePath { get; set; }
        public string StakeBlockFilePath { get; set; }

        // Созданные объекты и вычисленный угол
        public double CalculatedAngle { get; private set; }
        /// <summary>
        /// These stay null unless this instance created the object, so the callback falls back to
        /// the matching Ref property.
        /// </summary>
        public dynamic CreatedBlockRef { get; private set; }
        public dynamic CreatedTextRef { get; private set; }
        public dynamic CreatedLineRef { get; private set; }
        public dynamic CreatedStakeBlockRef { get; private set; }
        public dynamic CreatedStakeLineRef { get; private set; }

        // Делегат обратного вызова
        private Action<object, object, object, object, object> _onCompleteCallback;

        /// <summary>
        /// Создает новую команду обновления карты
        /// </summary>
        /// <param name="onComplete">Обратный вызов по завершении с объектами</param>
        public UpdateMapCommand(Action<object, object, object, object, object> onComplete = null)
        {
            // A null callback is allowed; both invocations in Execute use the null-conditional
            // call.
            _onCompleteCallback = onComplete;
        }

        /// <summary>
        /// Выполняет команду обновления
        /// </summary>
        public void Execute(acad acadInstance)
        {
            try
            {
                // Получение размера вида с проверками
                double a = 1;
                // The view size drives all scaling: with a size of 100, the block scale is 20, the
                // text height is 5 and the label reads "20.000".
                acadInstance.Getviewsize(out a);
                double textA = a / 5;
                int color = Quality == 4 ? 3 : 1;

                // Сброс угла, если нужно
                if (ResetAngle)
                {
                    // This runs before the move so that MoveMainObjects rotates the block to 0;
                    // the create path does not apply an angle.
                    AngleRadians = 0;
                }

                // Обновление основных объектов
                if (ShouldCreateNewObjects())
                {
                    // The choice depends only on BlockRef, so a set BlockRef with a null TextRef
                    // takes the move path, which then logs and changes nothing.
                    CreateMainObjects(acadInstance, a, textA, color);
                }
                else
                {
                    MoveMainObjects(acadInstance, a, textA, color);
                }

                // Обновление линии станции
                if (ShowTSLine && StationCoords != null && StationCoords.Length == 3)
                {
                    UpdateStationLine(acadInstance);
                }

                // Работа с объектами уклонения
                if (IsStakeMode && StakeCoords != null && StakeCoords.Length == 3)
                {
                    // The scale passed here sizes the stake block the same way as the main block,
                    // scale / 5.
                    UpdateStakeObjects(acadInstance, a);
                }

                // Центрирование или обновление вида
                if (CenterView)
                {
                    // Recenters on the current point and passes the view size read above as the
                    // zoom size.
                    acadInstance.ZoomCenter(X, Y, a);
                }
                else
                {
                    acadInstance.update();
                }

                // Уведомление 
                _onCompleteCallback?.Invoke(CreatedBlockRef ?? BlockRef, CreatedTextRef ?? TextRef,
                    CreatedLineRef ?? LineRef, CreatedStakeBlockRef ?? StakeBlockRef, CreatedStakeLineRef ?? StakeLineRef);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка в UpdateMapCommand: {ex.Message}");
                // The Ref properties already hold any objects created before the failure, because
                // creation assigns them too, and a failed move has set them to null.
                _onCompleteCallback?.Invoke(BlockRef, TextRef, LineRef, StakeBlockRef, StakeLineRef);
                // The exception is rethrown after the callback, so the caller still sees the
                // failure.
                throw;
            }
        }

        /// <summary>
        /// Проверяет, есть ли существующие объекты для перемещения
        /// </summary>
        private bool ShouldCreateNewObjects()
        {
            return BlockRef == null;
        }

        /// <summary>
        /// Создает новые объекты и сохраняет их ссылки
        /// </summary>
        private void CreateMainObjects(acad acadInstance, double scale, double textScale, int color)
        {
            // Предупреждение о возможном пересоздании объекта
            if (BlockRef != null)
            {
                // Nothing is created or recorded in this case, and the Created properties keep
                // their current values.
                Console.WriteLine($"Предупреждение: BlockRef уже существует, но вызван CreateMainObjects");
            }
            else
            {
                // Создание блока и текста
                if (Is3DView)
                {
                    // The 3D variants call InsertBlock1 and CreateText1. At creation the text is
                    // offset by a fixed 0.1 and 0.4, while a move offsets it by scale / 50, which
                    // is 2 for a view size of 100.
                    BlockRef = acadInstance.InsertBlock1(BlockFilePath, X, Y, Z, scale / 5);
                    TextRef = acadInstance.CreateText1(X + 0.1, Y + 0.4, Z,
                        textScale.ToString("F3"), scale / 20, "0");
                }
                else
                {
                    BlockRef = acadInstance.InsertBlock(BlockFilePath, X, Y, Z, scale / 5);
                    TextRef = acadInstance.CreateText(X + 0.1, Y + 0.4, Z,
                        textScale.ToString("F3"), scale / 20, "0");
                }

                Console.WriteLine($"Созданы объекты: BlockRef={BlockRef != null}, TextRef={TextRef != null}");

                // Сохраняем созданные объекты для ответа
                CreatedBlockRef = BlockRef;
                // Recording the text here lets the callback report it even when it replaces an
                // existing TextRef.
                CreatedTextRef = TextRef;
            }
        }

        /// <summary>
        /// Перемещает существующие объекты
        /// </summary>
        private void MoveMainObjects(acad acadInstance, double scale, double textScale, int color)
        {
            try
            {
                // Both early returns leave the objects where they were and report the unchanged
                // references.
                if (BlockRef == null)
                {
                    Console.WriteLine("Ошибка: BlockRef равен null в MoveMainObjects");
                    return;
                }

                if (TextRef == null)
                {
                    Console.WriteLine("Ошибка: TextRef равен null в MoveMainObjects");
                    return;
                }

                // Перемещение блока с углом поворота
                acadInstance.MoveBlock(BlockRef, X, Y, Z, color, AngleRadians, scale / 5);

                // Перемещение текста 
                acadInstance.MoveText(TextRef, X + scale / 50, Y + scale / 50, Z,
                    textScale.ToString("F3"), scale / 20, color);

                Console.WriteLine($"Перемещены объекты в [{X:F2}, {Y:F2}, {Z:F2}]");
            }
            catch (Exception ex)
            {
                // Clearing both references makes the callback hand back null, so the next command
                // takes the create path and inserts fresh objects.
                Console.WriteLine($"Ошибка перемещения объектов: {ex.Message}");
                BlockRef = null;
                TextRef = null;
            }
        }

        /// <summary>
        /// Обновляет линию станции
        /// </summary>
        private void UpdateStationLine(acad acadInstance)
        {
            // The station coordinates are copied into a new array, so the line is built from its
            // own point data.
            double[] p1 = new double[] { StationCoords[0], StationCoords[1], StationCoords[2] };
            double[] p2 = new double[] { X, Y, Z };

            if (LineRef == null)
            {
                // A new line runs from the station to the current point in colour 6.
                LineRef = acadInstance.Createline(p1, p2, 6);
                CreatedLineRef = LineRef;
            }
            else
            {
                // An existing line keeps its start point; only its end is moved to the current
                // point.
                acadInstance.EndLine(LineRef, p2);
            }
        }

        /// <summary>
        /// Обновляет объекты уклонений
        /// </summary>
        private void UpdateStakeObjects(acad acadInstance, double scale)
        {
            // Линия уклонения
            double[] p1 = new double[] { StakeCoords[0], StakeCoords[1], StakeCoords[2] };
            double[] p2 = new double[] { X, Y, Z };

            // Создаем или обновляем линию уклонения
            if (StakeLineRef == null)
            {
                // A new stake line runs from the stake point to the current point in colour 130,
                // the same colour the stake block uses when moved.
                StakeLineRef = acadInstance.Createline(p1, p2, 130);
                CreatedStakeLineRef = StakeLineRef;
                Console.WriteLine("Создана линия выноса");
            }
            else
            {
                // EditLine sets both ends, so changes to the stake point are applied, unlike the
                // station line.
                acadInstance.EditLine(StakeLineRef, p1, p2);
            }

            // Блок уклонения для режима stake
            if (IsStakeMode)
            {
                // Вычисляем угол
                double angle = CalculateAngle(p2[0], p2[1], p1[0], p1[1]);

                // Обновляем угол в CalculatedAngle, чтобы использовать позже
                CalculatedAngle = angle;

                Console.WriteLine($"StakeMode: Type={StakeType}, BlockRef={StakeBlockRef != null}");

                // A new block is inserted without rotation; the computed angle is applied only
                // when the block is moved on a later call. A failed insertion is logged and
                // swallowed, so the stake line update still stands.
                if (StakeBlockRef == null && !string.IsNullOrEmpty(StakeBlockFilePath))
                {
                    // Создаем блок заново если нужно
                    try
                    {
                        StakeBlockRef = acadInstance.InsertBlock(StakeBlockFilePath, X, Y, Z, scale / 5);
                        CreatedStakeBlockRef = StakeBlockRef;
                        Console.WriteLine($"Создан блок выноса: {StakeBlockRef != null}");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Ошибка создания блока выноса: {ex.Message}");
                    }
                }
                else
                {
                    // Обновляем существующий блок
                    if (StakeBlockRef != null)
                    {
                        // Перемещаем блок с учетом угла
                        acadInstance.MoveBlock(StakeBlockRef, X, Y, Z, 130, angle, scale / 5);
                        Console.WriteLine("Перемещен блок выноса");
                    }
                    else
                    {
                        // This branch is reached when there is neither a stake block reference nor
                        // a block file path.
                        Console.WriteLine($"Не могу создать блок выноса: StakeBlockFilePath={StakeBlockFilePath}, " +
                                         $"IsStakeMode={IsStakeMode}, StakeType={StakeType}");
                    }
                }
            }
            else
            {
                Console.WriteLine($"StakeMode неактивен: IsStakeMode={IsStakeMode}, StakeType={StakeType}");
            }
        }

        /// <summary>
        /// Обновляет объекты уклонений
        /// </summary>
        private void UpdateStakeObjects2(acad acadInstance, double scale)
        {
            // Линия уклонения
            double[] p1 = new double[] { StakeCoords[0], StakeCoords[1], StakeCoords[2] };
            // This variant gates the block on StakeType being "point" or "line" instead of on
            // IsStakeMode, and it lets insertion exceptions propagate to Execute.
            double[] p2 = new double[] { X, Y, Z };

            // Создаем или обновляем линию уклонения
            if (StakeLineRef == null)
            {
                StakeLineRef = acadInstance.Createline(p1, p2, 130);
                CreatedStakeLineRef = StakeLineRef;
            }
            else
            {
                acadInstance.EditLine(StakeLineRef, p1, p2);
            }

            // Блок уклонения для режима stake
            if (StakeType == "point" || StakeType == "line")
            {
                // Вычисляем угол
                double angle = CalculateAngle(p2[0], p2[1], p1[0], p1[1]);
                CalculatedAngle = angle;

                // An empty or null path prevents insertion; in that case an existing block is
                // moved to the current point with the computed angle.
                if (StakeBlockRef == null && !string.IsNullOrEmpty(StakeBlockFilePath))
                {
                    // Создаем блок заново если нужно
                    StakeBlockRef = acadInstance.InsertBlock(StakeBlockFilePath, X, Y, Z, scale / 5);
                    CreatedStakeBlockRef = StakeBlockRef;
                }
                else
                {
                    // Обновляем существующий блок
                    if (StakeBlockRef != null)
                        acadInstance.MoveBlock(StakeBlockRef, X, Y, Z, 130, angle, scale / 5);
                }
            }
        }

        /// <summary>
        /// Вычисляет угол между точками
        /// </summary>
        private double CalculateAngle(double x1, double y1, double x2, double y2)
        {
            // The result is the direction from the first point to the second in radians, in the
            // range -π to π. For example, the current point (0, 0) and the stake point (0, 10)
            // give π/2.
            return Math.Atan2(y2 - y1, x2 - x1);
        }
    }
}
