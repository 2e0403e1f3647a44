/*
 * Keeps a live rover display up to date in a drawing and records surveyed points to a daily log.
 * mapAsync2 drops calls that come too soon after the last one. On a worker thread it then creates
 * or moves the rover block and its label, the line from the station and the stake guidance line
 * and block, and then recenters or refreshes the view. angleAsync and angleAsync2 tilt the view
 * around a position. gnss_survAsync and ts_survAsync each build one comma-separated record, add it
 * to the daily log and call save_point. The shared reference fields use null to mean "not drawn
 * yet", so the first call inserts each marker and later calls move it.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace TelteVio
{
    public partial class Survey
    { 
        private async Task mapAsync2(double x, double y, double h, double Quality)
        {
            // Ignore calls if the delay has not passed
            if ((DateTime.Now - lastMapAsyncCallTime).TotalSeconds < mapAsyncDelay)
            {
                return;
            }

            // The timestamp is set before the drawing work starts, so calls that arrive while a
            // slow redraw is still running are dropped until mapAsyncDelay seconds have passed.
            lastMapAsyncCallTime = DateTime.Now;


            await Task.Run(() =>
            {
                
                double viewsize = 1;
                acadInstance.Getviewsize(out viewsize);
                // The label shows one fifth of the view size, the same value used as the block
                // scale; a view size of 10 gives the text "2.000".
                double h_ = viewsize/5;
                int tick = 1;
                // tick is 3 when Quality equals 4 and 1 otherwise, and it is only passed on to
                // MoveBlock and MoveText.
                if (Quality == 4) { tick = 3; }

                
                // If either reference is null, both the block and the text are inserted again and
                // both fields are overwritten.
                if (blockRef == null || textRef==null)
                {
                    if (mainForm.checkBox4.Checked)
                    {
                        blockRef = acadInstance.InsertBlock1(Blockfile, x, y, h, viewsize / 5);
                        textRef = acadInstance.CreateText1(x + 0.1, y + 0.4, h, h_.ToString("F3"), viewsize / 20, "0");

                    }
                    else
                    {
                        blockRef = acadInstance.InsertBlock(Blockfile, x, y, h, viewsize / 5);
                        textRef = acadInstance.CreateText(x + 0.1, y + 0.4, h, h_.ToString("F3"), viewsize / 20, "0");

                    }

                    
                }
                else
                {

                    // This writes to the angleRadians field, not a local, so the zero stays for
                    // later calls until something else sets it.
                    if (mainForm.RadioButton6.Checked) { angleRadians = 0; }

                    acadInstance.MoveBlock(blockRef, x, y, h, tick, angleRadians, viewsize / 5);
                    // When moved, the label offset grows with the view (viewsize/50), while the
                    // first insert uses a fixed offset of 0.1 and 0.4.
                    acadInstance.MoveText(textRef, x + viewsize / 50, y + viewsize / 50, h, h_.ToString("F3"), (viewsize / 20), tick);
                }

                if (mainForm.TS_check.Checked)
                {
                    double[] p1 = { mainForm.station[0], mainForm.station[1], mainForm.station[2] };
                    double[] p2 = { x, y, h };
                    double[] newPointPos = long_point(p1, p2, 50000);
                    // The start point is fixed when the line is created. Later calls only move its
                    // end to the rover, so a later change to station does not move the start.
                    if (lineRef == null)
                    {
                         lineRef = acadInstance.Createline(p1, p2, 6);
                    }else
                    {
                        acadInstance.EndLine(lineRef, p2);
                    }


                }

                if (mainForm.stake_point_flag == true || mainForm.stake_line_flag == true)
                {
                    double[] StakepointToProcess = { stake_coord[0], stake_coord[1], stake_coord[2] };
                    double[] RoverpointToProcess = { x, y, h };
                    // Unlike the station line, both ends are rewritten on every call, so changes
                    // to stake_coord are followed.
                    if (lineStake == null)
                    {
                        lineStake = acadInstance.Createline(StakepointToProcess, RoverpointToProcess, 130);
                    }
                    else
                    {
                        acadInstance.EditLine(lineStake, StakepointToProcess, RoverpointToProcess);
                    }
           
                    if (blockStakeRef == null)
                    {
                           blockStakeRef = acadInstance.InsertBlock(BlockStakefile, x, y, h, viewsize / 5);
                    }
                    else
                    {
                        // Calcular el ángulo entre dos puntos
                        double angleStake = CalculateAngle(RoverpointToProcess[0], RoverpointToProcess[1], StakepointToProcess[0], StakepointToProcess[1]);
                        int tick_ = 130;
                        // The stake block is rotated by the angle CalculateAngle gives for the
                        // rover and stake XY, using the fixed value 130 as its tick.
                        acadInstance.MoveBlock(blockStakeRef, x, y, h, tick_, angleStake, viewsize / 5);
                      
                    }


                }

                if (mainForm.checkBox2.Checked)//centra camara
                {
                    command_center(x, y);
                }
                else
                {
                    acadInstance.update();
                }


            });

 
        }

       
        public async Task angleAsync(double angleRadians)
        {
            await Task.Run(() =>
            {
                if (blockRef != null)
                {
                     // Converts radians to degrees and flips the sign, so π/2 becomes -90.
                     // angleAsync2 below only flips the sign and does not convert.
                     angleRadians = -angleRadians*180.0/Math.PI;
                    double BIRDVIEW = 30.0;
                    acadInstance.SetViewByAngles(circular_rover_pos, angleRadians, BIRDVIEW);

                }
            });
        }

        public async Task angleAsync2(double[] cameraPos, double angleRadians)
        {
            await Task.Run(() =>
            {
                if (blockRef != null)
                {
                    double BIRDVIEW = 30.0;
                     angleRadians = -angleRadians;
                    acadInstance.SetViewByAngles(cameraPos, angleRadians, BIRDVIEW);

                }
            });
        }
        private async Task gnss_survAsync(double x, double y, double h, double Latitude, double Longitude,
                                         double Altitude, double Altitude_geoid, double dist)
        {
            await Task.Run(() =>
            {

                double intent_ = mainForm.GetTextBox14Value();
                // The value from textbox 14 is subtracted from the altitude, so 100.5 minus 2.0
                // logs 98.5. Latitude, longitude and geoid altitude are logged unrounded.
                double altitude_ = Altitude - intent_;

                string Name_ = mainForm.TextBox13.Text;
                double X_ = Math.Round(x, 3);
                double Y_ = Math.Round(y, 3);
                double H_ = Math.Round(h, 3);

                string Log = $"GNSS,{Name_},{X_:F3},{Y_:F3},{H_:F3},{Latitude},{Longitude},{altitude_},{Altitude_geoid},{mainForm.Code},{mainForm.Atribute},{dist}";

                Logger.AddToDailyLog(Log, LOGfolderPath);
                save_point(x, y, h);
            });
        }

        private async Task ts_survAsync(double x, double y, double h, double hz, double va, double dist, double ht)
        {
            await Task.Run(() =>
            {

                string Name_ = mainForm.TextBox13.Text;
                double X_ = Math.Round(x, 3);
                double Y_ = Math.Round(y, 3);
                double H_ = Math.Round(h, 3);
                // The slope distance keeps four decimals, while the coordinates are rounded to
                // three; hz, va and ht are logged as received.
                double S_ = Math.Round(dist, 4);

                string Log = $"TS,{Name_},{X_:F3},{Y_:F3},{H_:F3},{hz},{va},{S_:F4},{ht},{mainForm.Code},{mainForm.Atribute}";

                Logger.AddToDailyLog(Log, LOGfolderPath);
                save_point(x, y, h);
            });
        }
    }
}
