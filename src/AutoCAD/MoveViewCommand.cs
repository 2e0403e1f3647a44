/*
 * Pans the view by a quarter of its current size in one of four directions: it reads the view size
 * and center from acad, shifts the center, and recenters with ZoomCenter at the same size, so the
 * zoom level stays the same.
 */
namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для перемещения вида в определенном направлении
    /// </summary>
    public class MoveViewCommand : IAutoCADCommand
    {
        public enum Direction
        {
            Up,
            Down,
            Left,
            Right
        }

        public Direction MoveDirection { get; set; }

        public void Execute(acad acadInstance)
        {
            double viewSize = 1;
            acadInstance.Getviewsize(out viewSize);

            double centerX, centerY;
            acadInstance.Getviewctr(out centerX, out centerY);

            // For example, a view size of 100 with center (10, 20) and Direction.Up recenters at
            // (10, 45).
            double moveAmount = viewSize / 4;

            switch (MoveDirection)
            {
                case Direction.Up:
                    centerY += moveAmount;
                    break;
                case Direction.Down:
                    centerY -= moveAmount;
                    break;
                case Direction.Left:
                    centerX -= moveAmount;
                    break;
                case Direction.Right:
                    centerX += moveAmount;
                    break;
            }

            acadInstance.ZoomCenter(centerX, centerY, viewSize);
        }
    }
}
