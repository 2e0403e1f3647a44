/*
 * Maps button names to color roles, turns a role into a concrete color for the light or dark
 * palette, and recolors icon images with that color. The parts connect through IconColorType:
 * ButtonColorMap yields a role, GetColor turns a role and a theme flag into a Color, and
 * ColorizeIcon applies a Color to an image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace TelteVio
{
    public class ThemeManager
    {
        public enum IconColorType
        {
            Primary,
            Secondary,
            Accent,
            Neutral,
            Success,
            Warning
        }

        // Параметры темы для светлой темы
        private static class LightColors
        {
            /// <summary>
            /// These palette fields are static and not readonly, so an assignment anywhere changes
            /// the color GetColor returns to every later caller.
            /// </summary>
            public static Color Primary = Color.FromArgb(0, 120, 215);
            public static Color Secondary = Color.FromArgb(16, 137, 62);
            public static Color Accent = Color.FromArgb(232, 17, 35);
            public static Color Neutral = Color.FromArgb(70, 70, 70);
            public static Color Success = Color.FromArgb(16, 124, 16);
            public static Color Warning = Color.FromArgb(247, 99, 12);
        }

        // Параметры темы для темной темы
        private static class DarkColors
        {
            public static Color Primary = Color.FromArgb(0, 151, 251);
            public static Color Secondary = Color.FromArgb(48, 222, 105);
            public static Color Accent = Color.FromArgb(255, 92, 97);
            public static Color Neutral = Color.FromArgb(230, 230, 230);
            public static Color Success = Color.FromArgb(72, 239, 103);
            public static Color Warning = Color.FromArgb(255, 183, 77);
        }

        // Сопоставление кнопок и типов иконок
        private static Dictionary<string, IconColorType> _buttonColorMap = null;
        /// <summary>
        /// Built on first read and reused afterwards. The initializer entries go through Add, so a
        /// duplicated key would throw ArgumentException on that first read. Names that are not
        /// listed are absent, so a plain indexer lookup throws KeyNotFoundException for them.
        /// </summary>
        public static Dictionary<string, IconColorType> ButtonColorMap
        {
            get
            {
                if (_buttonColorMap == null)
                {
                    _buttonColorMap = new Dictionary<string, IconColorType>
                    {
                        // Кнопки с основным цветом
                        { "Button34", IconColorType.Primary },
                        { "Button35", IconColorType.Primary },
                        { "Button36", IconColorType.Primary },
                        { "Button37", IconColorType.Primary },
                        
                        // Кнопки с вторичным цветом
                        { "Button33", IconColorType.Secondary },
                        { "Button46", IconColorType.Secondary },
                        { "Button47", IconColorType.Secondary },
                        
                        // Кнопки с акцентным цветом
                        { "Button42", IconColorType.Accent },
                        
                        // Кнопки с предупреждающим цветом
                        { "Button22", IconColorType.Warning },
                        
                        // Прочие кнопки с вторичным цветом
                        { "Button28", IconColorType.Secondary },
                        { "Button29", IconColorType.Secondary },
                        { "Button30", IconColorType.Secondary },
                        { "Button31", IconColorType.Secondary },
                        { "Button32", IconColorType.Secondary },
                        { "Button24", IconColorType.Secondary },
                        { "Button23", IconColorType.Secondary },
                    };
                }
                return _buttonColorMap;
            }
        }

        // Получение цвета по типу и текущей теме
        public static Color GetColor(IconColorType type, bool isLightTheme)
        {
            if (isLightTheme)
            {
                switch (type)
                {
                    case IconColorType.Primary: return LightColors.Primary;
                    case IconColorType.Secondary: return LightColors.Secondary;
                    case IconColorType.Accent: return LightColors.Accent;
                    case IconColorType.Neutral: return LightColors.Neutral;
                    case IconColorType.Success: return LightColors.Success;
                    case IconColorType.Warning: return LightColors.Warning;
                    // Reached only for values cast from integers outside the enum; these fall back
                    // to Neutral, and the dark branch does the same.
                    default: return LightColors.Neutral;
                }
            }
            else
            {
                switch (type)
                {
                    case IconColorType.Primary: return DarkColors.Primary;
                    case IconColorType.Secondary: return DarkColors.Secondary;
                    case IconColorType.Accent: return DarkColors.Accent;
                    case IconColorType.Neutral: return DarkColors.Neutral;
                    case IconColorType.Success: return DarkColors.Success;
                    case IconColorType.Warning: return DarkColors.Warning;
                    default: return DarkColors.Neutral;
                }
            }
        }

        // Метод для перекрашивания иконок
        public static Image ColorizeIcon(Image original, Color newColor, int threshold = 50)
        {
            // Null input gives null rather than an exception. The caller owns the returned bitmap;
            // the original image is not modified and not disposed.
            if (original == null) return null;
            
            Bitmap bmp = new Bitmap(original);
            // Every pixel of the result is written in the loop, so its initial content does not
            // matter.
            Bitmap result = new Bitmap(bmp.Width, bmp.Height);
            
            for (int x = 0; x < bmp.Width; x++)
            {
                for (int y = 0; y < bmp.Height; y++)
                {
                    // Three cases: alpha below 10 becomes fully transparent, alpha above 10 with
                    // R, G and B all under threshold is recolored, and everything else is copied
                    // as is. That includes a pixel whose alpha is exactly 10, since neither test
                    // accepts it. A threshold of 0 or less recolors nothing.
                    Color pixel = bmp.GetPixel(x, y);
                    
                    // Проверяем, является ли пиксель достаточно темным (предполагаем, что иконки имеют темные линии)
                    // и при этом не является полностью прозрачным
                    if (pixel.A < 10)
                    {
                        // Если пиксель почти полностью прозрачный, делаем его прозрачным
                        result.SetPixel(x, y, Color.Transparent);
                    }
                    else if (pixel.R < threshold && pixel.G < threshold && pixel.B < threshold && pixel.A > 10)
                    {
                        // Для непрозрачных или полупрозрачных темных пикселей применяем новый цвет
                        // с учетом их прозрачности
                        
                        // Коэффициент яркости исходного пикселя (чем темнее, тем ярче будет новый цвет)
                        // Также учитываем альфа-канал, чтобы сохранить полупрозрачность
                        float intensity = pixel.A / 255f;
                        // Brightness is one minus the weighted luminance (0.3, 0.59, 0.11), so
                        // darker source pixels give a stronger color. Example with threshold 50
                        // and target (0, 120, 215): an opaque (20, 20, 20) pixel has luminance
                        // about 0.078 and brightness about 0.922, and becomes (0, 110, 198).
                        float brightness = 1.0f - (pixel.R / 255f * 0.3f + pixel.G / 255f * 0.59f + pixel.B / 255f * 0.11f);
                        
                        // Уменьшаем яркость пропорционально прозрачности пикселя
                        if (intensity < 1.0f)
                        {
                            // Semi-transparent pixels are dimmed twice, once by this factor and
                            // once by keeping their alpha. The same (20, 20, 20) pixel at alpha
                            // 128 gets brightness about 0.463 and becomes (0, 55, 99) with alpha
                            // 128.
                            brightness *= intensity;
                        }
                        
                        // Создаем новый цвет, сохраняя альфа-канал из исходного пикселя
                        int r = Math.Min(255, (int)(newColor.R * brightness));
                        int g = Math.Min(255, (int)(newColor.G * brightness));
                        int b = Math.Min(255, (int)(newColor.B * brightness));
                        int a = pixel.A; // Сохраняем исходный альфа-канал
                        
                        result.SetPixel(x, y, Color.FromArgb(a, r, g, b));
                    }
                    else
                    {
                        // Сохраняем другие пиксели без изменений
                        result.SetPixel(x, y, pixel);
                    }
                }
            }
            
            // Only the working copy is disposed here; the result stays live for the caller.
            bmp.Dispose();
            return result;
        }
    }
}
