/*
 * Draws a multi-channel oscilloscope on a ZedGraph control. Assigning ChannelSource wraps each
 * ChQuene in a ChPop buffer and builds one PointPairList, curve and Y axis per channel. The
 * DrawScreen methods then move buffered points into the series and redraw. DrawScreen_RealTime
 * keeps a scrolling window of DisplayTime and DisplayPoints, while the other draw methods copy
 * whole buffers. Mouse movement keeps ChCursorX and ChCursorY at the values under the pointer.
 * Individual-coordinate mode gives each channel its own colored Y axis, alternating left and
 * right.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using ZedGraph;

namespace ScopeLib
{
    public class ScopeScreen : ZedGraphControl
    {
        /// <summary>
        /// Default curve colors, indexed by channel number; SetChannelColor overwrites entries, so
        /// GetChannelColor reports the current color.
        /// </summary>
        private Color[] ChColor = new Color[] {  Color.Blue,
                                                 Color.Green,
                                                 Color.Red,
                                                 Color.Olive,
                                                 Color.Purple,
                                                 Color.Teal,
                                                 Color.Gold,
                                                 Color.Brown,
                                                 Color.Aqua,
                                                 Color.Lime,
                                                 Color.Maroon,
                                                 Color.Yellow,
                                                 Color.Navy,
                                                 Color.DarkGray,
                                                 Color.Fuchsia,
                                                 Color.Peru};

        /// <summary>
        /// Width of the X window: the X axis is reset to [0, DisplayTime], and real-time scrolling
        /// keeps Max - Min equal to it.
        /// </summary>
        public float DisplayTime            {   get{ return DispTime;}
                                                set{ DispTime=value;}}
        /// <summary>
        /// Most points each series keeps in real-time drawing; it also enters the ratio passed to
        /// ResetPop.
        /// </summary>
        public int DisplayPoints            {   get{ return DispPoints;}
                                                set{ DispPoints=value;}}

        private int chNum;
        private bool IsIndividualCoord=false;
        private float DispTime=10000;   //ms
        private int DispPoints=10000; 
        private bool[] ChEnable;
        private ChQuene[] ChSource; 
        /// <summary>
        /// Series i, buffer i, curve i, ChYAxes[i] and ChCursorY[i] all belong to channel i.
        /// </summary>
        public PointPairList[] ChSeries;
        public ChPop[] ChBuffer;
        public CurveList ChCurve=new CurveList();
        /// <summary>
        /// Entries 0 and 1 are the pane's own YAxis and Y2Axis; later entries are added in
        /// InitializeChartComponent.
        /// </summary>
        public List<Axis> ChYAxes=new List<Axis>();
        public double[] ChCursorY;
        public double ChCursorX;

        public DrawScreenHandler DrawScreenEvent;
        public EventHandler IndividualCoordinateChangedEvent;

        /// <summary>
        /// In individual mode, odd channels go to the Y2 side and channel i uses index i/2 in that
        /// side's list. For example, channel 5 uses Y2AxisList[2], which is ChYAxes[5].
        /// </summary>
        public bool IsIndividualCoordinate
        {
            set
            {
                if (this.IsIndividualCoord == value)
                    return;
                int i,j;
                // The field is assigned here before the branch, and SetChannelColor below reads
                // it, so axis labels get colored only after this store.
                if (this.IsIndividualCoord = value)
                {
                    IsShowVScrollBar = false;
                    ChYAxes[0].MajorTic.IsOpposite = false;
                    ChYAxes[0].MinorTic.IsOpposite = false;
                    ChYAxes[0].MajorTic.IsInside = false;
                    ChYAxes[0].MinorTic.IsInside = false;
                    for (i = 0; i < chNum; i++)
                    {
                        if(i%2==1)
                            ChCurve[i].IsY2Axis = true;
                        if(i>=2)
                            ChCurve[i].YAxisIndex = i / 2;
                        ChYAxes[i].IsVisible = ChEnable[i];
                        SetChannelColor(i, null);
                    }
                }
                else
                {
                    // Shared mode puts every curve back on ChYAxes[0] with auto scale and black
                    // labels, and hides the other axes, Y2 included; channel 0 is never moved, so
                    // the loop starts at 1.
                    IsShowVScrollBar = true;
                    ChYAxes[0].Scale.FontSpec.FontColor = Color.Black;
                    ChYAxes[0].Scale.MaxAuto = true;
                    ChYAxes[0].Scale.MinAuto = true;
                    ChYAxes[0].MajorTic.IsOpposite = true;
                    ChYAxes[0].MinorTic.IsOpposite = true;
                    ChYAxes[0].IsVisible = true;
                    for (j = 1; j < chNum; j++)
                    {
                        ChCurve[j].YAxisIndex = 0;
                        ChCurve[j].IsY2Axis = false;
                        ChYAxes[j].IsVisible = false;
                    }
                }
                // This event is raised without a null check, so a handler must be attached before
                // the mode is changed.
                IndividualCoordinateChangedEvent(this, new EventArgs());
                // AxisChange recomputes the scales for the new axis layout before the repaint.
                AxisChange();
                Refresh();
            }
            get{ return this.IsIndividualCoord;}
        }
        public bool IsShowMajorGrid
        {
            get{ return GraphPane.XAxis.MajorGrid.IsVisible = GraphPane.YAxis.MajorGrid.IsVisible;}
            // Only the X axis and the primary Y axis get the grid; the extra channel axes are not
            // touched.
            set{ GraphPane.XAxis.MajorGrid.IsVisible = GraphPane.YAxis.MajorGrid.IsVisible = value; Refresh();}
        }
        public int ChannelNum
        {
            get{ return chNum;}
        }
        public ChQuene[] ChannelSource
        {
            get{return ChSource;}
            // Setting a source rebuilds the curves and axes, then restyles them and clears the
            // data of every enabled channel.
            set
            {
                this.InitializeChartComponent(ChSource = value);
                InitializeChartAppearance();
            }
        }
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        /// <summary>
        /// Hooks MouseMove so the cursor values follow the pointer.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6,12);
            this.IsAutoScrollRange=true;
            this.IsScrollY2 = true;
            this.IsShowHScrollBar = true;
            this.IsShowVScrollBar = true;
            this.Name = "ScopeScreen";
            this.Size=new Size(640,480);
            this.MouseMove += new MouseEventHandler(ScopeScreen_MouseMove);
            this.ResumeLayout(false);
        }
        public ScopeScreen()
        {
            InitializeComponent();
            // Registering the default axes first makes ChYAxes[0] and [1] line up with channels 0
            // and 1.
            ChYAxes.Add(GraphPane.YAxis);
            ChYAxes.Add(GraphPane.Y2Axis);
        }
        /// <summary>
        /// Returns at once on a null or empty array, leaving chNum and the curves unchanged.
        /// </summary>
        private void InitializeChartComponent(ChQuene[] chSrc)
        {
            int i;
            if (chSrc == null || chSrc.Length == 0)
                return;
            chNum = chSrc.Length;
            // ChCurve is pointed at this cleared list below, so curve i is the one added for
            // channel i.
            GraphPane.CurveList.Clear();
            i = ChYAxes.Count;
            // Axes are added alternately as YAxis and Y2Axis after those already held (from index
            // 2 the first time, because the pane's default Y and Y2 axes already fill ChYAxes[0]
            // and [1]); this keeps ChYAxes[i] matching the i%2 and i/2 mapping used in
            // individual-coordinate mode.
            while(ChYAxes.Count<chNum)
            {
                if (i%2 == 0)
                {
                    ChYAxes.Add(new YAxis());
                    GraphPane.YAxisList.Add((YAxis)ChYAxes[i]);
                }
                else
                {
                    ChYAxes.Add(new Y2Axis());
                    GraphPane.Y2AxisList.Add((Y2Axis)ChYAxes[i]);
                }
                
                i++;
            }
            // A new source enables every channel again.
            ChEnable = new bool[chNum];
            ChBuffer = new ChPop[chNum];
            ChSeries = new PointPairList[chNum];
            ChCursorY = new double[chNum];
            ChCurve = GraphPane.CurveList;
            for (i = 0; i < chNum; i++)
            {
                ChEnable[i] = true;
                ChBuffer[i] = new ChPop(chSrc[i]);
                ChSeries[i] = new PointPairList();
                // Preallocating a large capacity avoids repeated growth while points are appended.
                ChSeries[i].Capacity = 1000000;
                GraphPane.AddCurve("CH"+i, ChSeries[i], ChColor[i],SymbolType.None);
            }
        }
        /// <summary>
        /// Sets 8-point fonts, hides titles, and turns off MagAuto so scales are not shown with a
        /// power-of-ten multiplier. Axes 1 and up start hidden, which matches shared mode. It ends
        /// with ResetChannel, so series are empty and X spans [0, DisplayTime].
        /// </summary>
        private void InitializeChartAppearance()
        {
            int i;
            GraphPane.Title.IsVisible = false;
            GraphPane.Legend.FontSpec.Size = 8;
            GraphPane.XAxis.Scale.MagAuto = false;
            GraphPane.XAxis.Title.IsVisible = false;
            GraphPane.XAxis.Scale.FontSpec.Size = 8;
            ChYAxes[0].Title.IsVisible = false;
            ChYAxes[0].Scale.MagAuto = false;
            ChYAxes[0].Scale.FontSpec.Size = 8;
            ChYAxes[0].MajorGrid.IsZeroLine = false;
            for (i = 1; i < chNum; i++)
            {
                ChYAxes[i].IsVisible = false;
                ChYAxes[i].Title.IsVisible = false;
                ChYAxes[i].Scale.MagAuto = false;
                ChYAxes[i].Scale.FontSpec.Size = 8;
                ChYAxes[i].MajorGrid.IsZeroLine = false;
                ChYAxes[i].MajorTic.IsOpposite = false;
                ChYAxes[i].MinorTic.IsOpposite = false;
                ChYAxes[i].MajorTic.IsInside = false;
                ChYAxes[i].MinorTic.IsInside = false;
            }
            ResetChannel();
        }
//================================================
        public void DrawScreen_RealTime()
        {
            double t,Tick;
            int i,j;
            Scale scaleX;
            t = 0;
            for (i = 0; i < chNum; i++)
            {
                if(ChBuffer[i].RemainPopCount!=0)
                {
                    // An empty series means the first draw since a reset; here the label is set
                    // and the buffer is reset with a step ratio.
                    if (ChSeries[i].Count == 0)
                    {
                        // With equal X in the first two buffered points no interval can be
                        // derived, so the channel waits for a later call.
                        if (ChBuffer[i][1].X == ChBuffer[i][0].X)
                            continue;
                        ChCurve[i].Label.Text = "Ch"+i +": "+ ChBuffer[i].ChName;
                        // The argument is the display interval DispTime/DispPoints divided by the
                        // sample interval. With 10000 ms, 10000 points and 0.1 ms samples this is
                        // 10; adding 0.5 gives 10.5, which Convert.ToInt32 rounds to even, 10.
                        ChBuffer[i].ResetPop(Convert.ToInt32(DispTime/(DispPoints*(ChBuffer[i][1].X-ChBuffer[i][0].X))+0.5));
                    }
                    // RemainPopCount is read once as the start value, so the loop pops exactly the
                    // points pending at that moment.
                    for (j = ChBuffer[i].RemainPopCount; j > 0; j--)
                        ChSeries[i].Add(ChBuffer[i].PopPoint);
                    // Drops the oldest points so the series holds at most DispPoints.
                    if (ChSeries[i].Count > DispPoints)
                        ChSeries[i].RemoveRange(0, ChSeries[i].Count-DispPoints);
                    if (t < ChBuffer[i].LastPoint.X)
                        t = ChBuffer[i].LastPoint.X;
                }
            }
            scaleX = GraphPane.XAxis.Scale;
            // The window scrolls only when data passes its right edge. Max goes to the next
            // tenth-of-window step above t, for example with DispTime 10000 and t 10350: Tick
            // 1000, Max 11000, Min 1000.
            if(t>scaleX.Max)
            {
                Tick = DispTime * 0.1f;
                scaleX.Max = Math.Floor(t / Tick) * Tick + Tick;
                scaleX.Min = scaleX.Max - DispTime;
            }
            AxisChange();
            Refresh();
            if (DrawScreenEvent != null)
                DrawScreenEvent(this, new EventArgs());
        }
        /// <summary>
        /// Copies whole buffers for every channel, enabled or not, without trimming to
        /// DisplayPoints.
        /// </summary>
        public void DrawScreen_AllPoints()
        {
            int i;
            for (i = 0; i < chNum; i++)
            {
                ChCurve[i].Label.Text = "Ch" + i + ": " + ChBuffer[i].ChName;
                BufferToChart(i);
            }
            AxisChange();
            Refresh();
            if (DrawScreenEvent != null)
                DrawScreenEvent(this, new EventArgs());
        }
        /// <summary>
        /// Shows channel 0 as magnitude against ChYAxes[0]; unlike the other draw methods it does
        /// not raise DrawScreenEvent.
        /// </summary>
        public void DrawScreen_BodeMgn()
        {
            int i;
            for (i = 0; i < chNum; i++)
                ChCurve[i].Label.IsVisible=false;
            ChYAxes[0].Title.Text = "Magnitude(dB)";
            ChYAxes[0].Title.IsVisible = true;
            BufferToChart(0);
            AxisChange();
            Refresh();
        }
        /// <summary>
        /// Shows channel 1 as phase; the axis title is shared with the magnitude view and is
        /// overwritten here.
        /// </summary>
        public void DrawScreen_BodePhase()
        {
            int i;
            for (i = 0; i < chNum; i++)
                ChCurve[i].Label.IsVisible = false;
            ChYAxes[0].Title.Text = "Phase(deg)";
            ChYAxes[0].Title.IsVisible = true;
            BufferToChart(1);
            AxisChange();
            Refresh();
        }

        /// <summary>
        /// Equal counts are taken to mean the series already mirrors the buffer.
        /// </summary>
        public void BufferToChart(int id)
        {
            int i;
            if (ChSeries[id].Count == ChBuffer[id].Count)
                return;
            // Rewinds the buffer, overwrites the existing PointPairs in place, then appends the
            // rest. For example, with 300 shown and 500 buffered, 300 are rewritten and 200 added.
            ChBuffer[id].ResetPop();
            for (i = 0; i < ChSeries[id].Count; i++)
            {
                PointD p = ChBuffer[id].PopXY;
                ChSeries[id][i].X = p.X;
                ChSeries[id][i].Y = p.Y;
            }
            while (ChBuffer[id].RemainPopCount > 0)
                ChSeries[id].Add(ChBuffer[id].PopPoint);
        }
        /// <summary>
        /// Out-of-range ids are ignored. Neither overload repaints, so a draw or Refresh must
        /// follow.
        /// </summary>
        public void ResetChannel(int id)
        {
            if (id < 0 || id >= chNum)
                return;
            ResetDataBuffer(id);
            ZoomOutAll(GraphPane);
            GraphPane.XAxis.Scale.Min = 0;
            GraphPane.XAxis.Scale.Max = DispTime;
            AxisChange();
        }
        /// <summary>
        /// Disabled channels keep their data; only the zoom and X range are reset for them.
        /// </summary>
        public void ResetChannel()
        {
            int i;
            for (i = 0; i < chNum; i++)
            {
                if (ChEnable[i])
                    ResetDataBuffer(i);
            }
            ZoomOutAll(GraphPane);
            GraphPane.XAxis.Scale.Min = 0;
            GraphPane.XAxis.Scale.Max = DispTime;
            AxisChange();
        }
        /// <summary>
        /// Clearing the series makes the next DrawScreen_RealTime take its first-draw path again.
        /// </summary>
        public void ResetDataBuffer(int id)
        {
            ChSeries[id].Clear();
            ChBuffer[id].ResetPop();
        }
        /// <summary>
        /// Returns every axis to auto scale, hidden channel axes included.
        /// </summary>
        public void ResetAllAxis()
        {
            ZoomOutAll(GraphPane);
            GraphPane.XAxis.Scale.MinAuto = true;
            GraphPane.XAxis.Scale.MaxAuto = true;
            for (int i = 0; i < ChYAxes.Count; i++)
            {
                ChYAxes[i].Scale.MinAuto = true;
                ChYAxes[i].Scale.MaxAuto = true;
            }
            AxisChange();
            Refresh();
        }
        public int GetLostNum(int id)
        {
            if (id >= chNum)
                return 0;
            return ChBuffer[id].LostNum;
        }
        /// <summary>
        /// The enable flag also decides which channels ResetChannel() clears. Axes are hidden with
        /// the channel only in individual mode.
        /// </summary>
        public void SetShowChannel(int id, bool En)
        {
            if (id < chNum)
            {
                ChEnable[id] = En;
                ChCurve[id].IsVisible = En;
                ChCurve[id].Label.IsVisible = En;
                if(IsIndividualCoord)
                    ChYAxes[id].IsVisible = En;
                AxisChange();
                Refresh();
            }
        }

        /// <summary>
        /// Returns null before any source is set or for an id outside the channels.
        /// </summary>
        public bool? GetShowChannel(int id)
        {
            if (ChEnable == null || id < 0 || id >= ChEnable.Length)
                return null;
            return ChEnable[id];
        }
        /// <summary>
        /// Writes one file per channel that holds data, named path + ".ch&lt;i&gt;.csv", and
        /// overwrites any existing file. Each file has three header lines, then one X,Y row per
        /// buffered point, with CRLF endings.
        /// </summary>
        public void SaveAsTextFile(string path)
        {
            if (ChBuffer == null)
                return;
            for (int i = 0; i < ChBuffer.Length;i++ )
            {
                if (ChBuffer[i].Count!=0)
                {
                    // Rewinds the buffer so that every buffered point is written from the first.
                    ChBuffer[i].ResetPop();
                    FileStream fs = File.Open(path + ".ch" + i + ".csv", FileMode.Create, FileAccess.Write);
                    StreamWriter sw = new StreamWriter(fs);
                    sw.Write("Name:" + ChBuffer[i].ChName+"\r\n");
                    sw.Write("Lost Number:" + ChBuffer[i].LostNum + "\r\n");
                    sw.Write("Time(ms), Index:" + ChBuffer[i].ChIndex + "\r\n");
                    while (ChBuffer[i].RemainPopCount > 0)
                    {
                        PointD p = ChBuffer[i].PopXY;
                        // The invariant culture keeps the decimal point, so the comma only separates.
                        sw.Write(p.X.ToString(CultureInfo.InvariantCulture) + "," + p.Y.ToString(CultureInfo.InvariantCulture) + "\r\n");
                    }
                    sw.Close();
                    fs.Close();
                }
            }
        }
        /// <summary>
        /// Loads the file into the channel's source and clears its display. Nothing is redrawn
        /// until a DrawScreen method runs. Returns false with no source or an id out of range.
        /// </summary>
        public bool ReadTextFileToBuffer(string path,int id)
        {
            if (ChSource == null || id < 0 || id >= chNum)
                return false;
            ChSource[id].ReadFile(path);
            ResetDataBuffer(id);
            return true;
        }

        /// <summary>
        /// A null color keeps the current one; in individual mode the channel's axis labels also
        /// take the channel color.
        /// </summary>
        public void SetChannelColor(int id, Color? color)
        {
            if (id < 0 || id >= chNum)
                return;
            if (color != null)//若参数非空
                ChCurve[id].Color = ChColor[id] = (Color)color;
            if (IsIndividualCoord)
                ChYAxes[id].Scale.FontSpec.FontColor = ChColor[id];
        }
        public Color? GetChannelColor(int id)
        {
            // Bounded by the 16-entry color table, not by the channel count.
            if (id < 0 || id >= ChColor.Length)
                return null;
            return ChColor[id];
        }
        /// <summary>
        /// Only channels with more than 8 points are updated. Channels whose estimated index falls
        /// outside the series keep their previous ChCursorY.
        /// </summary>
        private void ScopeScreen_MouseMove(object sender, MouseEventArgs e)
        {
            double x,y;
            GraphPane.ReverseTransform(e.Location, out x, out y);
            ChCursorX = x;
            for (int i = 0; i < chNum; i++)
            {
                if (ChSeries[i].Count > 8)
                {
                    if (x > int.MaxValue)
                        continue;
                    // Estimates the sample interval from the first nine points and assumes even
                    // spacing to index the cursor X.
                    double iTick = (ChSeries[i][8].X - ChSeries[i][0].X) / 8.0;
                    // Nine points at one time give no interval, and the channel is skipped.
                    if (iTick == 0)
                        continue;
                    // For example, with X0 = 0, X8 = 8 and cursor 3.6, the interval is 1 and 3.6
                    // rounds to index 4.
                    int iX = Convert.ToInt32((x - ChSeries[i][0].X) / iTick);
                    if (iX >= 0 && iX < ChSeries[i].Count)
                    {
                        // If the guessed point lies more than one interval right of the cursor,
                        // step back by that gap in intervals. For example, a point at X 6.0 and
                        // cursor 3.6 gives a gap of 2.4, so the index moves back 2.
                        if (ChSeries[i][iX].X - x > iTick)
                            iX -= Convert.ToInt32((ChSeries[i][iX].X - x) / iTick);
                        if (iX < 0)
                            continue;
                        ChCursorY[i] = ChSeries[i][iX].Y;
                    }
                }
            }
        }
    }
}
