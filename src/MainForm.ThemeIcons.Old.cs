/*
 * Recolours the main form's icons and text for a light or dark theme. Theme_picture is the entry
 * point and takes one flag that every call below receives unchanged. It first builds a name-keyed
 * set of resource images in GetBaseIcons and hands it to ApplyColoredIcons, which matches keys to
 * toolbar and navigation buttons. It then calls ApplySpecialImages, tints a fixed list of resource
 * images per control with ThemeManager.ColorizeIcon, and sets ForeColor on many buttons,
 * checkboxes, radio buttons and labels. Colours come from ThemeManager.GetColor using a semantic
 * role (Primary, Secondary, Success, Warning, Accent, Neutral) plus the flag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Management;
using System.Media;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Speech.Recognition;
using System.Speech.Recognition.SrgsGrammar;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Newtonsoft.Json;
using TelteVio.Properties;
using Color = System.Drawing.Color;
using Timer = System.Windows.Forms.Timer;
using WindowsInput;
using WindowsInput.Native;
using ListBox = System.Windows.Forms.ListBox;
using TreeView = System.Windows.Forms.TreeView;
using static System.Net.WebRequestMethods;
using System.Net.Http.Headers;
using ThreadState = System.Threading.ThreadState;
using ThreadingTimer = System.Threading.Timer;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using System.Drawing.Imaging;

namespace TelteVio
{
    public partial class MainForm : Form
    {
        #region Theme_pictures

        /// <summary>
        /// Runs four stages in a fixed order: base icons, keyed button icons, special images, then
        /// the per-control blocks. Because the per-control blocks come last, they overwrite
        /// anything the earlier stages put on the same control. Button3 is one such case: it gets
        /// an icon in ApplyColoredIcons and then another in its own block here. Each control is
        /// tested for null before use, so a designer field that is not created is skipped instead
        /// of throwing. Each block calls GetColor itself, so moving a control to another role only
        /// means changing its enum member.
        /// </summary>
        private void Theme_picture(bool isLightTheme)
        {
            // Получаем базовые иконки из ресурсов (черно-белые/серые)
            var baseIcons = GetBaseIcons();

            // Применяем цветные иконки с семантическими значениями
            ApplyColoredIcons(this, baseIcons, isLightTheme);

            // Особые случаи - иконки с определенными цветами по функциональности
            ApplySpecialImages(isLightTheme);

            // Кнопка 1 - приоритетная/главная (Primary)
            if (button1 != null)
            {
                // Every image block follows this pattern: get the colour for a role and theme,
                // read the resource image, tint it, and assign it. The third ColorizeIcon argument
                // is 50 in every call in this method.
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                var originalImage = Resources.circl50;
                // If the resource property yields null, the whole block is skipped. The control
                // then keeps whatever image it already had, which can be one tinted for the
                // previous theme.
                if (originalImage != null)
                {
                    // The source is read from Resources on each call, not from button1.Image. A
                    // second theme switch therefore tints from the resource image again rather
                    // than from an image that is already coloured.
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, primaryColor, 50);
                    button1.Image = coloredImage;
                    // ImageBeforeText puts the icon to the left of the caption. Only the first
                    // group of captioned buttons and toggles (button1 through Office) gets this
                    // layout set here.
                    button1.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }

            // Кнопка 8 - важная/предупреждение (Warning)
            if (button8 != null)
            {
                // button8 and BtnDeleteDevice both use the Warning role but take their pictures
                // from different resources. Each gets its own tinted copy from ColorizeIcon.
                Color warningColor = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme);
                var originalImage = Resources.add_60__1_;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, warningColor, 50);
                    button8.Image = coloredImage;
                    button8.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }

            // Кнопка удаления устройства (Warning)
            if (BtnDeleteDevice != null)
            {
                // Same pattern as button8: Warning colour, tinted delete resource, and the icon
                // placed before the text.
                Color warningColor = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme);
                var originalImage = Resources.icons8_del_48;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, warningColor, 50);
                    BtnDeleteDevice.Image = coloredImage;
                    BtnDeleteDevice.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }

            // Кнопка 44 (Success)
            if (Button44 != null)
            {
                // Button44 uses the Success role. button4 uses it too, a few blocks below, each
                // with its own resource.
                Color successColor = ThemeManager.GetColor(ThemeManager.IconColorType.Success, isLightTheme);
                var originalImage = Resources.dwg_60_6;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, successColor, 50);
                    Button44.Image = coloredImage;
                    Button44.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }

            // top_view (Secondary)
            if (top_view != null)
            {
                // top_view is the only control in this captioned group coloured with Secondary.
                // The rest use Primary, Warning or Success.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                var originalImage = Resources.top_view_40;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, secondaryColor, 50);
                    top_view.Image = coloredImage;
                    top_view.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }

            // button4 (Success)
            if (button4 != null)
            {
                // Success role again, tinted over the enterCAD_60 resource, with the
                // image-before-text layout.
                Color successColor = ThemeManager.GetColor(ThemeManager.IconColorType.Success, isLightTheme);
                var originalImage = Resources.enterCAD_60;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, successColor, 50);
                    button4.Image = coloredImage;
                    button4.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }

            // TS_check (Primary)
            if (TS_check != null)
            {
                // Resources.engineering is also tinted further down for PictureBox1, there with
                // the Secondary role. The same picture therefore appears in two colours, each from
                // a separate ColorizeIcon call.
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                var originalImage = Resources.engineering;
                if (originalImage != null)
                {
                    TS_check.Image = ThemeManager.ColorizeIcon(originalImage, primaryColor, 50);
                    // MiddleLeft pins the icon to the left edge, centred vertically. This block
                    // and the next two set it alongside ImageBeforeText; the buttons above set
                    // only the text-image relation.
                    TS_check.ImageAlign = ContentAlignment.MiddleLeft;
                    TS_check.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }

            // GNSS_rb (Primary)
            if (GNSS_rb != null)
            {
                // GNSS_rb is handled exactly like TS_check: Primary tint, left-aligned icon, and
                // the image placed before its caption.
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                var originalImage = Resources.satellite1;
                if (originalImage != null)
                {
                    GNSS_rb.Image = ThemeManager.ColorizeIcon(originalImage, primaryColor, 50);
                    GNSS_rb.ImageAlign = ContentAlignment.MiddleLeft;
                    GNSS_rb.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }

            // Office (Primary)
            if (Office != null)
            {
                // Office closes the group of toggles that get both an aligned icon and the
                // image-before-text layout.
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                var originalImage = Resources.lapto48_48;
                if (originalImage != null)
                {
                    Office.Image = ThemeManager.ColorizeIcon(originalImage, primaryColor, 50);
                    Office.ImageAlign = ContentAlignment.MiddleLeft;
                    Office.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }

            // PictureBox3 (Neutral)
            if (pictureBox3 != null)
            {
                // This is the only place Neutral is used. A PictureBox has no caption, so instead
                // of a text-image layout the block sets Zoom, which scales the tinted image to fit
                // the box while keeping its aspect ratio.
                Color neutralColor = ThemeManager.GetColor(ThemeManager.IconColorType.Neutral, isLightTheme);
                var originalImage = Resources.B_charg_1626419;
                if (originalImage != null)
                {
                    pictureBox3.Image = ThemeManager.ColorizeIcon(originalImage, neutralColor, 50);
                    pictureBox3.SizeMode = PictureBoxSizeMode.Zoom;
                }
            }

            // PictureBox1 (Secondary)
            if (PictureBox1 != null)
            {
                // This is the second tint of Resources.engineering, here with Secondary. Zoom
                // sizing matches pictureBox3.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                var originalImage = Resources.engineering;
                if (originalImage != null)
                {
                    PictureBox1.Image = ThemeManager.ColorizeIcon(originalImage, secondaryColor, 50);
                    PictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
                }
            }

            // Label5 (Success)
            if (Label5 != null)
            {
                // Only the Image is replaced on Label5. Its alignment and text placement stay as
                // they are configured elsewhere.
                Color successColor = ThemeManager.GetColor(ThemeManager.IconColorType.Success, isLightTheme);
                var originalImage = Resources.coord_48;
                if (originalImage != null)
                {
                    Label5.Image = ThemeManager.ColorizeIcon(originalImage, successColor, 50);
                }
            }

            // Button21 (Warning)
            if (Button21 != null)
            {
                // From Button21 through Button39 only Image is assigned; TextImageRelation and
                // ImageAlign are left untouched. Button21 and Button25 share the stop_40 resource
                // and the Warning role, so they end up looking the same.
                Color warningColor = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme);
                var originalImage = Resources.stop_40;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, warningColor, 50);
                    Button21.Image = coloredImage;
                }
            }

            // Button6 (Primary)
            if (Button6 != null)
            {
                // Button6 takes the Primary colour over the thumbtack resource. Only its image
                // changes.
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                var originalImage = Resources.B_thumbtack_5074129;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, primaryColor, 50);
                    Button6.Image = coloredImage;
                }
            }

            // Button3 (Primary)
            if (Button3 != null)
            {
                // Button3 already received the same headset resource from ApplyColoredIcons
                // earlier in this method. This later assignment replaces that image, so the
                // Primary tint here is the one left on screen.
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                var originalImage = Resources.B_headset_3917617__3_;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, primaryColor, 50);
                    Button3.Image = coloredImage;
                }
            }

            // Button48 (Primary)
            if (Button48 != null)
            {
                // Button48 uses Primary over the rpt301 resource. Its layout properties are left
                // alone.
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                var originalImage = Resources.rpt301;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, primaryColor, 50);
                    Button48.Image = coloredImage;
                }
            }

            // Button45 (Secondary)
            if (Button45 != null)
            {
                // Button45, button7 and button5 use the Secondary role, each with its own
                // resource.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                var originalImage = Resources.icons8_portraits_40;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, secondaryColor, 50);
                    Button45.Image = coloredImage;
                }
            }

            // button7 (Secondary)
            if (button7 != null)
            {
                // Secondary tint over the hand40 resource, image only.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                var originalImage = Resources.hand40;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, secondaryColor, 50);
                    button7.Image = coloredImage;
                }
            }

            // button5 (Secondary)
            if (button5 != null)
            {
                // Secondary tint over the screen38 resource, image only.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                var originalImage = Resources.screen38;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, secondaryColor, 50);
                    button5.Image = coloredImage;
                }
            }

            // Button26 (Primary)
            if (Button26 != null)
            {
                // Button26 uses the Primary role with the target_38 resource.
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                var originalImage = Resources.target_38;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, primaryColor, 50);
                    Button26.Image = coloredImage;
                }
            }

            // Button25 (Warning)
            if (Button25 != null)
            {
                // This is the second use of stop_40 with Warning, matching Button21 above.
                Color warningColor = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme);
                var originalImage = Resources.stop_40;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, warningColor, 50);
                    Button25.Image = coloredImage;
                }
            }

            // Button39 (Accent)
            if (Button39 != null)
            {
                // Button39 is the only image here tinted with Accent. Accent otherwise appears
                // only as button18's text colour below.
                Color accentColor = ThemeManager.GetColor(ThemeManager.IconColorType.Accent, isLightTheme);
                var originalImage = Resources.icons8_del_40;
                if (originalImage != null)
                {
                    var coloredImage = ThemeManager.ColorizeIcon(originalImage, accentColor, 50);
                    Button39.Image = coloredImage;
                }
            }

            // Цветовые кнопки (Primary)
            if (button19 != null)
            {
                // From here to the end no images are touched. Each block only sets ForeColor, so
                // the caption text follows the theme while any existing image stays as it is.
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                button19.ForeColor = primaryColor;
            }

            if (button93 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                button93.ForeColor = primaryColor;
            }

            if (Button38 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Button38.ForeColor = primaryColor;
            }

            // Цветовые кнопки (Accent, Warning)
            if (button18 != null)
            {
                // button18 and button94 are the only text colours outside Primary and Secondary:
                // Accent and Warning respectively.
                Color accentColor = ThemeManager.GetColor(ThemeManager.IconColorType.Accent, isLightTheme);
                button18.ForeColor = accentColor;
            }

            if (button94 != null)
            {
                Color warningColor = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme);
                button94.ForeColor = warningColor;
            }

            // Остальные цветовые кнопки (Primary)
            if (Button40 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Button40.ForeColor = primaryColor;
            }

            if (Button2 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Button2.ForeColor = primaryColor;
            }

            if (Button41 != null)
            {
                // Button41 sits among Primary buttons but is given the Secondary colour.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button41.ForeColor = secondaryColor;
            }

            if (button20 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                button20.ForeColor = primaryColor;
            }

            if (button27 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                button27.ForeColor = primaryColor;
            }

            // Радиокнопки (Primary)
            if (RadioButton3 != null)
            {
                // The radio buttons and option checkboxes in this run all take Primary for their
                // text.
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                RadioButton3.ForeColor = primaryColor;
            }

            if (RadioButton4 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                RadioButton4.ForeColor = primaryColor;
            }

            // Чекбоксы (Primary для основных опций)
            if (Parsec_chb != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Parsec_chb.ForeColor = primaryColor;
            }

            if (checkBox4 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                checkBox4.ForeColor = primaryColor;
            }

            if (checkBox1 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                checkBox1.ForeColor = primaryColor;
            }

            if (RadioButton6 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                RadioButton6.ForeColor = primaryColor;
            }

            if (radioButton1 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                radioButton1.ForeColor = primaryColor;
            }

            if (RadioButton5 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                RadioButton5.ForeColor = primaryColor;
            }

            // Кнопки второстепенных функций (Secondary)
            if (button43 != null)
            {
                // Secondary is used for the long runs of navigation and segment buttons below.
                // Every one of them is handled independently, so removing a control from the form
                // only removes its block's effect.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button43.ForeColor = secondaryColor;
            }

            // Кнопки навигации по объектам (Secondary)
            if (button49 != null)
            {
                // These three object-navigation buttons share the Secondary text colour.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button49.ForeColor = secondaryColor;
            }

            if (button50 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button50.ForeColor = secondaryColor;
            }

            if (button51 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button51.ForeColor = secondaryColor;
            }

            // Кнопки навигации по умным меткам (Secondary)
            if (button52 != null)
            {
                // Four smart-label navigation buttons, all Secondary.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button52.ForeColor = secondaryColor;
            }

            if (button53 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button53.ForeColor = secondaryColor;
            }

            if (button54 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button54.ForeColor = secondaryColor;
            }

            if (button55 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button55.ForeColor = secondaryColor;
            }

            // Кнопки навигации по точкам (Secondary)
            if (button43 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button43.ForeColor = secondaryColor;
            }

            // button56 and button59 complete the point-navigation set, also Secondary.
            if (button56 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button56.ForeColor = secondaryColor;
            }

            if (button59 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button59.ForeColor = secondaryColor;
            }

            // Кнопки навигации по линиям (Secondary)
            if (button69 != null)
            {
                // The eight line-navigation buttons, button69 through button76, all get Secondary
                // text.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button69.ForeColor = secondaryColor;
            }

            if (button70 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button70.ForeColor = secondaryColor;
            }

            if (button71 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button71.ForeColor = secondaryColor;
            }

            if (button72 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button72.ForeColor = secondaryColor;
            }

            if (button73 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button73.ForeColor = secondaryColor;
            }

            if (button74 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button74.ForeColor = secondaryColor;
            }

            if (button75 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button75.ForeColor = secondaryColor;
            }

            if (button76 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button76.ForeColor = secondaryColor;
            }

            // Кнопки навигации по полигонам (Secondary)
            if (button60 != null)
            {
                // Polygon navigation covers button60 plus button85 to button92, excluding
                // button89, which is coloured in the later group.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button60.ForeColor = secondaryColor;
            }

            if (button85 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button85.ForeColor = secondaryColor;
            }

            if (button86 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button86.ForeColor = secondaryColor;
            }

            if (button87 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button87.ForeColor = secondaryColor;
            }

            if (button88 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button88.ForeColor = secondaryColor;
            }

            if (button90 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button90.ForeColor = secondaryColor;
            }

            if (button91 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button91.ForeColor = secondaryColor;
            }

            if (button92 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button92.ForeColor = secondaryColor;
            }

            // Кнопки навигации по файлам (Secondary)
            if (button57 != null)
            {
                // The file-navigation buttons, button57 and button61 to button68, all use
                // Secondary.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button57.ForeColor = secondaryColor;
            }

            if (button61 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button61.ForeColor = secondaryColor;
            }

            if (button62 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button62.ForeColor = secondaryColor;
            }

            if (button63 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button63.ForeColor = secondaryColor;
            }

            if (button64 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button64.ForeColor = secondaryColor;
            }

            if (button65 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button65.ForeColor = secondaryColor;
            }

            if (button66 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button66.ForeColor = secondaryColor;
            }

            if (button67 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button67.ForeColor = secondaryColor;
            }

            if (button68 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button68.ForeColor = secondaryColor;
            }

            // Кнопки сегментов (Secondary)
            if (button58 != null)
            {
                // The segment buttons, button58 and button77 to button84, all use Secondary.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button58.ForeColor = secondaryColor;
            }

            if (button77 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button77.ForeColor = secondaryColor;
            }

            if (button78 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button78.ForeColor = secondaryColor;
            }

            if (button79 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button79.ForeColor = secondaryColor;
            }

            if (button80 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button80.ForeColor = secondaryColor;
            }

            if (button81 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button81.ForeColor = secondaryColor;
            }

            if (button82 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button82.ForeColor = secondaryColor;
            }

            if (button83 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button83.ForeColor = secondaryColor;
            }

            if (button84 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button84.ForeColor = secondaryColor;
            }

            // Кнопки навигации (Secondary)
            if (Button9 != null)
            {
                // The general navigation group runs from Button9 to Button17, with button89
                // inserted between Button14 and Button15.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button9.ForeColor = secondaryColor;
            }

            if (Button10 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button10.ForeColor = secondaryColor;
            }

            if (Button11 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button11.ForeColor = secondaryColor;
            }

            if (Button12 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button12.ForeColor = secondaryColor;
            }

            if (Button13 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button13.ForeColor = secondaryColor;
            }

            if (Button14 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button14.ForeColor = secondaryColor;
            }

            if (button89 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button89.ForeColor = secondaryColor;
            }

            if (Button15 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button15.ForeColor = secondaryColor;
            }

            if (Button16 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button16.ForeColor = secondaryColor;
            }

            if (Button17 != null)
            {
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button17.ForeColor = secondaryColor;
            }

            // Глобальные нулы референс точки (Secondary)
            if (label6 != null)
            {
                // label6 is the one label coloured Secondary; label1 below uses Primary.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                label6.ForeColor = secondaryColor;
            }

            // Чекбоксы (Primary)
            if (laser_chek != null)
            {
                // This last run mixes checkboxes, TS_mode and label1 on Primary. checkBox2 is the
                // exception and uses Secondary.
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                laser_chek.ForeColor = primaryColor;
            }

            if (imu_pole_chek != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                imu_pole_chek.ForeColor = primaryColor;
            }

            if (checkBox6 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                checkBox6.ForeColor = primaryColor;
            }

            if (checkBox3 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                checkBox3.ForeColor = primaryColor;
            }

            if (TS_mode != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                TS_mode.ForeColor = primaryColor;
            }

            if (label1 != null)
            {
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                label1.ForeColor = primaryColor;
            }

            if (checkBox2 != null)
            {
                // checkBox2 takes Secondary while its neighbours use Primary.
                Color secondaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                checkBox2.ForeColor = secondaryColor;
            }

            if (checkBox5 != null)
            {
                // checkBox5 is the final control coloured, closing the method. ApplySpecialImages
                // and ApplyColoredIcons have already run by this point.
                Color primaryColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                checkBox5.ForeColor = primaryColor;
            }
        }

        /// <summary>
        /// Builds a name-to-image map of the greyscale base icons. ApplyColoredIcons looks these up
        /// by the same string keys, so renaming a key here without changing it there leaves that
        /// button's icon as it was.
        /// </summary>
        private Dictionary<string, Image> GetBaseIcons()
        {
            // Each call creates a fresh dictionary, so nothing from a previous theme switch is
            // reused. Each key is written once, so no entry overwrites another.
            var icons = new Dictionary<string, Image>();

            // All nineteen reads share one try block. If one throws, the entries assigned before
            // it stay in the map and those after it are never added.
            try
            {
                // Only the key is guaranteed by a successful assignment. If a resource property
                // returns null, the key is still present with a null value.
                icons["add_document"] = Resources.B_add_document_3914213;
                icons["open_cover"] = Resources.B_open_cover_7720165;
                icons["disk_AS"] = Resources.B_disk_AS_3917394;
                icons["disk"] = Resources.B_disk_3917423;
                icons["add"] = Resources.B_add_3917631;
                icons["cross"] = Resources.B_cross_3917188;
                icons["triangle"] = Resources.B_triangle_7931068;
                icons["up"] = Resources.B_up_3916898;
                icons["zoom_in"] = Resources.B_zoom_in_3917413;
                icons["left"] = Resources.B_left_3916912;
                icons["plus"] = Resources.B_plus_3917163;
                icons["right"] = Resources.B_right_3916907;
                icons["down"] = Resources.B_down_3916903;
                icons["zoom_out"] = Resources.B_zoom_out_3917191;
                icons["headset"] = Resources.B_headset_3917617__3_;
                icons["turn_redo"] = Resources.B_turn_redo;
                icons["turn_back"] = Resources.B_turn_back;
                // B_tacheometer and theodolite are loaded into the map, but ApplyColoredIcons does
                // not look up either key.
                icons["B_tacheometer"] = Resources.B_tacheometer;
                icons["theodolite"] = Resources.theodolite;
            }
            catch (Exception ex)
            {
                // Instead of rethrowing, the error is shown to the user and execution continues.
                // The partly filled map is still returned, so theming goes on for whatever icons
                // did load.
                MessageBox.Show("Ошибка загрузки иконок: " + ex.Message);
            }

            // The map is never null. At worst it is empty, and then every ContainsKey test in
            // ApplyColoredIcons fails and no button there is changed.
            return icons;
        }

        /// <summary>
        /// Pairs each toolbar, navigation and undo button with a base icon key and passes the
        /// control, its image and its name as a string to ApplyIconToButton. A call is made only
        /// when both the control exists and the key is in the map. A key can be missing when
        /// GetBaseIcons failed partway, and then that button keeps its previous image.
        /// </summary>
        private void ApplyColoredIcons(Control container, Dictionary<string, Image> baseIcons, bool isLightTheme)
        {
            // Верхний инструментарий
            if (Button34 != null && baseIcons.ContainsKey("add_document"))
                ApplyIconToButton(Button34, baseIcons["add_document"], "Button34", isLightTheme);

            // The top toolbar group covers Button34 to Button37, Button33, Button42 and Button22,
            // each with its own key.
            if (Button35 != null && baseIcons.ContainsKey("open_cover"))
                ApplyIconToButton(Button35, baseIcons["open_cover"], "Button35", isLightTheme);

            if (Button36 != null && baseIcons.ContainsKey("disk_AS"))
                ApplyIconToButton(Button36, baseIcons["disk_AS"], "Button36", isLightTheme);

            if (Button37 != null && baseIcons.ContainsKey("disk"))
                ApplyIconToButton(Button37, baseIcons["disk"], "Button37", isLightTheme);

            if (Button33 != null && baseIcons.ContainsKey("add"))
                ApplyIconToButton(Button33, baseIcons["add"], "Button33", isLightTheme);

            if (Button42 != null && baseIcons.ContainsKey("cross"))
                ApplyIconToButton(Button42, baseIcons["cross"], "Button42", isLightTheme);

            // The triangle icon goes to Button22, the last of the top toolbar group.
            if (Button22 != null && baseIcons.ContainsKey("triangle"))
                ApplyIconToButton(Button22, baseIcons["triangle"], "Button22", isLightTheme);

            // Кнопки навигации
            if (Button28 != null && baseIcons.ContainsKey("up"))
                ApplyIconToButton(Button28, baseIcons["up"], "Button28", isLightTheme);

            // Zoom in and zoom out (Button24 and Button23) are handled in the same group as the
            // four arrow buttons.
            if (Button24 != null && baseIcons.ContainsKey("zoom_in"))
                ApplyIconToButton(Button24, baseIcons["zoom_in"], "Button24", isLightTheme);

            if (Button29 != null && baseIcons.ContainsKey("left"))
                ApplyIconToButton(Button29, baseIcons["left"], "Button29", isLightTheme);

            // Button30 takes the plus key, which is a separate key and resource from the add key
            // used by Button33.
            if (Button30 != null && baseIcons.ContainsKey("plus"))
                ApplyIconToButton(Button30, baseIcons["plus"], "Button30", isLightTheme);

            if (Button31 != null && baseIcons.ContainsKey("right"))
                ApplyIconToButton(Button31, baseIcons["right"], "Button31", isLightTheme);

            if (Button32 != null && baseIcons.ContainsKey("down"))
                ApplyIconToButton(Button32, baseIcons["down"], "Button32", isLightTheme);

            // zoom_out closes the navigation group. Button3 follows, and its result here is later
            // replaced by the Primary tint in Theme_picture.
            if (Button23 != null && baseIcons.ContainsKey("zoom_out"))
                ApplyIconToButton(Button23, baseIcons["zoom_out"], "Button23", isLightTheme);

            // Другие кнопки
            if (Button3 != null && baseIcons.ContainsKey("headset"))
                ApplyIconToButton(Button3, baseIcons["headset"], "Button3", isLightTheme);

            // Кнопки назад/вперед
            if (Button46 != null && baseIcons.ContainsKey("turn_redo"))
                ApplyIconToButton(Button46, baseIcons["turn_redo"], "Button46", isLightTheme);

            // Button46 and Button47 take the redo and back icons. No later block in Theme_picture
            // touches them, so what ApplyIconToButton sets here is what stays on screen.
            if (Button47 != null && baseIcons.ContainsKey("turn_back"))
                ApplyIconToButton(Button47, baseIcons["turn_back"], "Button47", isLightTheme);
        }
       #endregion
    }
}
