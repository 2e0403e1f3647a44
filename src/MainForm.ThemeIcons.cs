/*
 * Recolors the form's icons and text to match a light or dark theme. Theme_picture is the entry
 * point: it builds a key-to-image table with GetBaseIcons, hands it to ApplyColoredIcons for a
 * fixed set of buttons, calls ApplySpecialImages, and then works through a long list of individual
 * controls itself. Each image control gets a resource image passed through
 * ThemeManager.ColorizeIcon with a color that ThemeManager.GetColor returns for a role such as
 * Primary or Warning and the theme flag. Text-only controls just get that color as ForeColor.
 * Every step first checks the control for null, and because the steps run in sequence, a later
 * assignment to the same control replaces an earlier one.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using TelteVio;

namespace TelteVio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Rebuilds the themed images and text colors for the given theme in a fixed order: shared
        /// icons through ApplyColoredIcons, then ApplySpecialImages, then the per-control blocks
        /// below. The method keeps no state of its own between calls, so calling it again with the
        /// other flag repaints every control it reaches. isLightTheme is passed unchanged to every
        /// GetColor call, and it is the only input that makes the two results differ.
        /// </summary>
        private void Theme_picture(bool isLightTheme)
        {
            // The dictionary is built anew on each call. If a resource getter throws, GetBaseIcons
            // reports it and returns only the entries added before the failure. ApplyColoredIcons
            // then still themes the buttons whose keys exist, and this method goes on to the
            // per-control blocks instead of stopping.
            var baseIcons = GetBaseIcons();
            
            // Применяем цвета ко всем иконкам
            ApplyColoredIcons(this, baseIcons, isLightTheme);
            
            // Для специальных изображений
            ApplySpecialImages(isLightTheme);
            
            // Применяем правильный цвет для кнопок

            if (button1 != null) {
                // Pattern shared by every image block below: pick the role color for the current
                // theme, fetch the resource, and only when it is non-null replace the control's
                // Image with what ColorizeIcon returns. When the resource is null the control
                // keeps its previous image, which after a theme switch means an icon colored for
                // the other theme.
                Color colorBtn1 = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                // A null resource is treated as nothing to apply rather than as an error. No
                // message is shown, unlike a failure inside GetBaseIcons.
                Image img = Properties.Resources.circl50;
                if (img != null) {
                    // The third argument is 50 in every ColorizeIcon call of this method, so all
                    // these icons are produced with the same setting and only the color differs
                    // from control to control.
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn1, 50);
                    button1.Image = coloredImage;
                    // ImageBeforeText puts the icon ahead of the caption instead of drawing both
                    // in the same area. The line sits inside the null check, so a control whose
                    // resource is missing also keeps its earlier layout.
                    button1.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }
            
            if (button8 != null) {
                // button8 and BtnDeleteDevice both take the Warning role, so their icons change
                // together whenever the Warning color for a theme changes.
                Color colorBtn8 = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme);
                Image img = Properties.Resources.add_60__1_;
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn8, 50);
                    button8.Image = coloredImage;
                    button8.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }          
            
            if (BtnDeleteDevice != null) {
                // The local is named after button8 but belongs to this block only. Each block
                // declares its own color and image locals, so a block can be moved or deleted
                // without touching the others.
                Color colorBtn8 = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme);
                Image img = Properties.Resources.icons8_del_48;
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn8, 50);
                    BtnDeleteDevice.Image = coloredImage;
                    BtnDeleteDevice.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }   
            if (Button44 != null) {
                // Success role; button4 further down uses the same role, so these two icons share
                // a tint in each theme.
                Color colorBtn44 = ThemeManager.GetColor(ThemeManager.IconColorType.Success, isLightTheme);
                Image img = Properties.Resources.dwg_60_6;
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn44, 50);
                    Button44.Image = coloredImage;
                    Button44.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }
            
            if (top_view != null) {
                // Among the image controls, Secondary is used for top_view, PictureBox1, Button45,
                // button7 and button5. It is also the role for most of the text-only controls at
                // the end.
                Color colorTopView = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Image img = Properties.Resources.top_view_40;
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorTopView, 50);
                    top_view.Image = coloredImage;
                    top_view.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }
            
            if (button4 != null) {
                Color colorAddLayer= ThemeManager.GetColor(ThemeManager.IconColorType.Success, isLightTheme);
                Image img = Properties.Resources.enterCAD_60;
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorAddLayer, 50);
                    button4.Image = coloredImage;
                    button4.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }
            // TS_check, GNSS_rb and Office also set ImageAlign to MiddleLeft. Combined with
            // ImageBeforeText, this anchors the icon at the left edge, centered vertically, with
            // the caption following it.
            if (TS_check != null) {
                Color colorBtnTS_check = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                // The engineering resource also feeds PictureBox1 below with the Secondary color,
                // so one source picture appears in two tints, each from its own ColorizeIcon call.
                Image img = Properties.Resources.engineering;
                if (img != null) {
                    TS_check.Image = ThemeManager.ColorizeIcon(img, colorBtnTS_check, 50);
                    TS_check.ImageAlign = ContentAlignment.MiddleLeft;
                    TS_check.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }
            if (GNSS_rb != null) {
                Color colorBtnGNSS_rb = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Image img = Properties.Resources.satellite1;
                if (img != null) {
                    // Same Primary role as TS_check and Office, so the three controls in this
                    // group share one tint and differ only by picture.
                    GNSS_rb.Image = ThemeManager.ColorizeIcon(img, colorBtnGNSS_rb, 50);
                    GNSS_rb.ImageAlign = ContentAlignment.MiddleLeft;
                    GNSS_rb.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }
            
            if (Office != null) {
                Color colorBtnOffice = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Image img = Properties.Resources.lapto48_48;
                if (img != null) {
                    Office.Image = ThemeManager.ColorizeIcon(img, colorBtnOffice, 50);
                    Office.ImageAlign = ContentAlignment.MiddleLeft;
                    Office.TextImageRelation = TextImageRelation.ImageBeforeText;
                }
            }
           
            // Picture boxes get a size mode instead of a text relation. Zoom scales the colored
            // image to fit the box while keeping its proportions, so the result suits whatever
            // size the box has.
            if (pictureBox3 != null) {
                // Neutral appears only here, which makes pictureBox3 the one control in this
                // method whose tint follows that role.
                Color colorBtnpb3= ThemeManager.GetColor(ThemeManager.IconColorType.Neutral, isLightTheme);
                Image img = Properties.Resources.B_charg_1626419;
                if (img != null) {
                    pictureBox3.Image = ThemeManager.ColorizeIcon(img, colorBtnpb3, 50);
                    // SizeMode is set inside the null check, so a box without a resource keeps its
                    // previous scaling as well as its previous image.
                    pictureBox3.SizeMode = PictureBoxSizeMode.Zoom;
                }
            }
            
           if (PictureBox1 != null) {
                Color colorBtn= ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Image img = Properties.Resources.engineering;
                if (img != null) {
                    PictureBox1.Image = ThemeManager.ColorizeIcon(img, colorBtn, 50);
                    PictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
                }
            }

            // Label - используем цветную иконку

            if (Label5 != null) {
                // Label5 has only its Image replaced; alignment and text relation stay as already
                // set on the label.
                Color colorLabel5 = ThemeManager.GetColor(ThemeManager.IconColorType.Success, isLightTheme);
                Image img = Properties.Resources.coord_48;
                if (img != null) {
                    Label5.Image = ThemeManager.ColorizeIcon(img, colorLabel5, 50);
                }
            }
            
            // Специальные кнопки с текстом

            if (Button21 != null) {
                // From here on, the image blocks set only Image and leave text layout and
                // alignment as they are. Button21 and Button25 both use stop_40 with the Warning
                // role, so they look identical in either theme.
                Color colorBtn22 = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme);
                Image img = Properties.Resources.stop_40; 
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn22, 50);
                    Button21.Image = coloredImage;
                }
            }         
            if (Button6 != null) {
                Color colorBtn6 = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Image img = Properties.Resources.B_thumbtack_5074129;
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn6, 50);
                    Button6.Image = coloredImage;
                }
            }   
            
            // ApplyColoredIcons has already given Button3 the headset image through
            // ApplyIconToButton. This block runs later and overwrites it with headset colored in
            // Primary, so among the code here this block decides Button3's final image. A change
            // to the image chosen there is overwritten as long as this block stays.
            if (Button3 != null) {
                Color colorBtn3 = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Image img = Properties.Resources.B_headset_3917617__3_;
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn3, 50);
                    Button3.Image = coloredImage;
                }
            }
            if (Button48 != null) {
                Color colorBtn48 = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Image img = Properties.Resources.rpt301;
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn48, 50);
                    Button48.Image = coloredImage;
                }
            }            
            
           if (Button45 != null) {
                Color colorBtnCross = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Image img = Properties.Resources.icons8_portraits_40;
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtnCross, 50);
                    Button45.Image = coloredImage;
                }
            }           
            
            if (button7 != null) {
                Color colorBtn = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Image img = Properties.Resources.hand40; 
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn, 50);
                    button7.Image = coloredImage;
                }
            }
            if (button5 != null) {
                // button7 and button5 get images in the same Secondary tint as Button45. Only
                // Image is set, so their text layout is not changed.
                Color colorBtn = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Image img = Properties.Resources.screen38; 
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn, 50);
                    button5.Image = coloredImage;
                }
            }     
            
            if (Button26 != null) {
                Color colorBtn = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Image img = Properties.Resources.target_38; 
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn, 50);
                    Button26.Image = coloredImage;
                }
            }
            
            if (Button25 != null) {
                Color colorBtn25 = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme);
                // Same resource and role as Button21 above. The two blocks call ColorizeIcon
                // separately, so each button receives its own returned image.
                Image img = Properties.Resources.stop_40; 
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn25, 50);
                    Button25.Image = coloredImage;
                }
            }             
            
            if (Button39 != null) {
                // Accent is used here for the image and later for the ForeColor of button18; no
                // other control in this method takes that role.
                Color colorBtn39 = ThemeManager.GetColor(ThemeManager.IconColorType.Accent, isLightTheme);
                Image img = Properties.Resources.icons8_del_40;
                if (img != null) {
                    Image coloredImage = ThemeManager.ColorizeIcon(img, colorBtn39, 50);
                    Button39.Image = coloredImage;
                }
            }
            
            // Специальные кнопки с текстом
            if (button19 != null) {
                // Text-only section: these controls get no image, only the role color as
                // ForeColor, so their captions follow the theme. A control left out of this list
                // keeps its current ForeColor across a theme switch.
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                button19.ForeColor = buttonColor;
            }
            if (button93 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                button93.ForeColor = buttonColor;
            }
            if (Button38 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Button38.ForeColor = buttonColor;
            }           
            if (button18 != null) {
                // button18 (Accent) and button94 (Warning) are the only text controls here whose
                // role is neither Primary nor Secondary.
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Accent, isLightTheme);
                button18.ForeColor = buttonColor;
            }
            if (button94 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme);
                button94.ForeColor = buttonColor;
            }
            if (Button40 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Button40.ForeColor = buttonColor;
            }               
            if (Button2 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Button2.ForeColor = buttonColor;
            }
            if (Button41 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button41.ForeColor = buttonColor;
            }
            if (button20 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                button20.ForeColor = buttonColor;
            }          
            if (button27 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                button27.ForeColor = buttonColor;
            }            
            
            if (RadioButton3 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                RadioButton3.ForeColor = buttonColor;
            }            
            
            if (RadioButton4 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                RadioButton4.ForeColor = buttonColor;
            }
            if (Parsec_chb != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                Parsec_chb.ForeColor = buttonColor;
            }
            if (checkBox4 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                checkBox4.ForeColor = buttonColor;
            }
            if (checkBox1 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                checkBox1.ForeColor = buttonColor;
            }
            if (RadioButton6 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                RadioButton6.ForeColor = buttonColor;
            }
            if (radioButton1 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                radioButton1.ForeColor = buttonColor;
            }
            if (RadioButton5 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                RadioButton5.ForeColor = buttonColor;
            }
            if (button43 != null) {
                // A long run of buttons all take Secondary. The order of these blocks does not
                // change the outcome, because each block writes a ForeColor that depends only on
                // the role and the theme flag.
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button43.ForeColor = buttonColor;
            }
            if (button49 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button49.ForeColor = buttonColor;
            }
            if (button50 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button50.ForeColor = buttonColor;
            }
            if (button51 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button51.ForeColor = buttonColor;
            }
            if (button52 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button52.ForeColor = buttonColor;
            }
            if (button53 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button53.ForeColor = buttonColor;
            }
            if (button54 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button54.ForeColor = buttonColor;
            }
            if (button55 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button55.ForeColor = buttonColor;
            }            
            if (button43 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button43.ForeColor = buttonColor;
            }
            if (button56 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button56.ForeColor = buttonColor;
            }
            if (button59 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button59.ForeColor = buttonColor;
            }
            if (button69 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button69.ForeColor = buttonColor;
            }
            if (button70 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button70.ForeColor = buttonColor;
            }
            if (button71 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button71.ForeColor = buttonColor;
            }
            if (button72 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button72.ForeColor = buttonColor;
            }
            if (button73 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button73.ForeColor = buttonColor;
            }
            if (button74 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button74.ForeColor = buttonColor;
            }
            if (button75 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button75.ForeColor = buttonColor;
            }
            if (button76 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button76.ForeColor = buttonColor;
            }
            if (button60 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button60.ForeColor = buttonColor;
            }
            if (button85 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button85.ForeColor = buttonColor;
            }
            if (button86 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button86.ForeColor = buttonColor;
            }
            if (button87 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button87.ForeColor = buttonColor;
            }
            if (button88 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button88.ForeColor = buttonColor;
            }
            if (button90 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button90.ForeColor = buttonColor;
            }
            if (button91 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button91.ForeColor = buttonColor;
            }
            if (button92 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button92.ForeColor = buttonColor;
            }
            if (button57 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button57.ForeColor = buttonColor;
            }
             if (button61 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button61.ForeColor = buttonColor;
            }
            if (button62 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button62.ForeColor = buttonColor;
            }
            if (button63 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button63.ForeColor = buttonColor;
            }
            if (button64 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button64.ForeColor = buttonColor;
            }
            if (button65 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button65.ForeColor = buttonColor;
            }
            if (button66 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button66.ForeColor = buttonColor;
            }
            if (button67 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button67.ForeColor = buttonColor;
            }
            if (button68 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button68.ForeColor = buttonColor;
            }
            if (button58 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button58.ForeColor = buttonColor;
            }
            if (button77 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button77.ForeColor = buttonColor;
            }
            if (button78 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button78.ForeColor = buttonColor;
            }
            if (button79 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button79.ForeColor = buttonColor;
            }
            if (button80 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button80.ForeColor = buttonColor;
            }
            if (button81 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button81.ForeColor = buttonColor;
            }
            if (button82 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button82.ForeColor = buttonColor;
            }
            if (button83 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button83.ForeColor = buttonColor;
            }
            if (button84 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button84.ForeColor = buttonColor;
            }
            if (Button9 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button9.ForeColor = buttonColor;
            }
            if (Button10 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button10.ForeColor = buttonColor;
            }
            if (Button11 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button11.ForeColor = buttonColor;
            }
            if (Button12 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button12.ForeColor = buttonColor;
            }
            if (Button13 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button13.ForeColor = buttonColor;
            }
            if (Button14 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button14.ForeColor = buttonColor;
            }
            if (button89 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                button89.ForeColor = buttonColor;
            }
            if (Button15 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button15.ForeColor = buttonColor;
            }
            if (Button16 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button16.ForeColor = buttonColor;
            }
            if (Button17 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                Button17.ForeColor = buttonColor;
            }            
            if (label6 != null) {
                // Labels are themed through the same ForeColor path as buttons: label6 takes
                // Secondary and label1 further down takes Primary.
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                label6.ForeColor = buttonColor;
            }            
            if (laser_chek != null) {
                // laser_chek, imu_pole_chek, checkBox6, checkBox3, TS_mode and label1 all take
                // Primary, matching the radio buttons and check boxes earlier in this section.
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                laser_chek.ForeColor = buttonColor;
            }            
            if (imu_pole_chek != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                imu_pole_chek.ForeColor = buttonColor;
            } 
            if (checkBox6 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                checkBox6.ForeColor = buttonColor;
            }
            if (checkBox3 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                checkBox3.ForeColor = buttonColor;
            }
             if (TS_mode != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                TS_mode.ForeColor = buttonColor;
            }
            if (label1 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                label1.ForeColor = buttonColor;
            }
            if (checkBox2 != null) {
                // Unlike checkBox1, checkBox3, checkBox4, checkBox5 and checkBox6, which take
                // Primary, checkBox2 takes Secondary.
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                checkBox2.ForeColor = buttonColor;
            }
            if (checkBox5 != null) {
                Color buttonColor = ThemeManager.GetColor(ThemeManager.IconColorType.Primary, isLightTheme);
                checkBox5.ForeColor = buttonColor;
            }                
        }

        /// <summary>
        /// Returns a new dictionary that maps short string keys to resource images, which
        /// ApplyColoredIcons looks up by key. A key renamed here must be renamed there as well.
        /// Otherwise its ContainsKey check fails and that button is skipped without any message.
        /// </summary>
        private Dictionary<string, Image> GetBaseIcons()
        {
            var icons = new Dictionary<string, Image>();
            
            // All assignments share one try block. An exception from any resource getter stops the
            // remaining assignments, while the entries already stored stay in the returned
            // dictionary. Example: if the getter for zoom_in throws, the eight keys from
            // add_document to up are returned. ApplyColoredIcons then skips Button24 and every
            // button whose key comes after zoom_in.
            try
            {
                // Assignment uses the indexer rather than Add. A repeated key overwrites the
                // earlier entry instead of throwing, so a duplicate line here cannot reach the
                // catch block.
                icons["add_document"] = Properties.Resources.B_add_document_3914213;
                icons["open_cover"] = Properties.Resources.B_open_cover_7720165;
                icons["disk_AS"] = Properties.Resources.B_disk_AS_3917394;
                icons["disk"] = Properties.Resources.B_disk_3917423;
                icons["add"] = Properties.Resources.B_add_3917631;
                icons["cross"] = Properties.Resources.B_cross_3917188;
                icons["triangle"] = Properties.Resources.B_triangle_7931068;
                icons["up"] = Properties.Resources.B_up_3916898;
                icons["zoom_in"] = Properties.Resources.B_zoom_in_3917413;
                icons["left"] = Properties.Resources.B_left_3916912;
                icons["plus"] = Properties.Resources.B_plus_3917163;
                icons["right"] = Properties.Resources.B_right_3916907;
                icons["down"] = Properties.Resources.B_down_3916903;
                icons["zoom_out"] = Properties.Resources.B_zoom_out_3917191;
                // This is the same headset resource that Theme_picture later assigns to Button3
                // directly with its own Primary tint.
                icons["headset"] = Properties.Resources.B_headset_3917617__3_;
                icons["turn_redo"] = Properties.Resources.B_turn_redo;
                icons["turn_back"] = Properties.Resources.B_turn_back;
                icons["B_tacheometer"] = Properties.Resources.B_tacheometer;
                icons["theodolite"] = Properties.Resources.theodolite;
            }
            catch (Exception ex)
            {
                // The error is shown in a modal message box that blocks until it is dismissed.
                // Execution then falls through to return the partial dictionary, and the exception
                // is not rethrown, so the caller carries on.
                MessageBox.Show("Ошибка загрузки иконок: " + ex.Message);
            }
            
            // The dictionary created at the top is returned in every case, never null; after a
            // failure it simply holds fewer entries.
            return icons;
        }
        /// <summary>
        /// Applies the base icons to a fixed list of buttons by key. Each entry runs only if the
        /// button field is non-null and the key exists in baseIcons, so keys missing after a
        /// partial load in GetBaseIcons skip their buttons instead of throwing
        /// KeyNotFoundException. Each match calls ApplyIconToButton with the base image, the
        /// button's name as a hand-written string, and the theme flag. Rename that string together
        /// with the field if a button is renamed. Button3's result is later overwritten by
        /// Theme_picture.
        /// </summary>
        private void ApplyColoredIcons(Control container, Dictionary<string, Image> baseIcons, bool isLightTheme)
        {
            // Button34
            if (Button34 != null && baseIcons.ContainsKey("add_document"))
                ApplyIconToButton(Button34, baseIcons["add_document"], "Button34", isLightTheme);

            // Button35
            if (Button35 != null && baseIcons.ContainsKey("open_cover"))
                ApplyIconToButton(Button35, baseIcons["open_cover"], "Button35", isLightTheme);

            // Button36
            if (Button36 != null && baseIcons.ContainsKey("disk_AS"))
                ApplyIconToButton(Button36, baseIcons["disk_AS"], "Button36", isLightTheme);

            // Button37
            if (Button37 != null && baseIcons.ContainsKey("disk"))
                ApplyIconToButton(Button37, baseIcons["disk"], "Button37", isLightTheme);

            // Button33
            if (Button33 != null && baseIcons.ContainsKey("add"))
                ApplyIconToButton(Button33, baseIcons["add"], "Button33", isLightTheme);

            // Button42
            if (Button42 != null && baseIcons.ContainsKey("cross"))
                ApplyIconToButton(Button42, baseIcons["cross"], "Button42", isLightTheme);
                       
            // Button22
            if (Button22 != null && baseIcons.ContainsKey("triangle"))
                ApplyIconToButton(Button22, baseIcons["triangle"], "Button22", isLightTheme);

            // Button28 (up)
            if (Button28 != null && baseIcons.ContainsKey("up"))
                ApplyIconToButton(Button28, baseIcons["up"], "Button28", isLightTheme);

            // Button24 (zoom_in)
            if (Button24 != null && baseIcons.ContainsKey("zoom_in"))
                ApplyIconToButton(Button24, baseIcons["zoom_in"], "Button24", isLightTheme);

            // Button29 (left)
            if (Button29 != null && baseIcons.ContainsKey("left"))
                ApplyIconToButton(Button29, baseIcons["left"], "Button29", isLightTheme);

            // Button30 (plus)
            if (Button30 != null && baseIcons.ContainsKey("plus"))
                ApplyIconToButton(Button30, baseIcons["plus"], "Button30", isLightTheme);

            // Button31 (right)
            if (Button31 != null && baseIcons.ContainsKey("right"))
                ApplyIconToButton(Button31, baseIcons["right"], "Button31", isLightTheme);

            // Button32 (down)
            if (Button32 != null && baseIcons.ContainsKey("down"))
                ApplyIconToButton(Button32, baseIcons["down"], "Button32", isLightTheme);

            // Button23 (zoom_out)
            if (Button23 != null && baseIcons.ContainsKey("zoom_out"))
                ApplyIconToButton(Button23, baseIcons["zoom_out"], "Button23", isLightTheme);

            // Button3 (headset)
            if (Button3 != null && baseIcons.ContainsKey("headset"))
                ApplyIconToButton(Button3, baseIcons["headset"], "Button3", isLightTheme);

            // Button46 (turn_redo)
            if (Button46 != null && baseIcons.ContainsKey("turn_redo"))
                ApplyIconToButton(Button46, baseIcons["turn_redo"], "Button46", isLightTheme);

            // Button47 (turn_back)
            if (Button47 != null && baseIcons.ContainsKey("turn_back"))
                ApplyIconToButton(Button47, baseIcons["turn_back"], "Button47", isLightTheme);
        }
    }
}
