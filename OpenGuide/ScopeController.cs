using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ScopeLib;
using SerialDriverLib;

namespace OpenGuide
{
    /// <summary>
    /// The drive's scope: its channel and timing parameters, and one ChQuene per channel that the
    /// drive's channel packets fill. X is the time in ms from the packets' sample counter, so a
    /// gap in the counter shows as lost samples.
    /// </summary>
    public class ScopeController
    {
        private DevCollection Servo;
        private double samplingTime = 0.2;
        // The drive's base sampling period and the shortest period the link can carry, in ms.
        private double BasePeriod = 0.125;
        private double MinSamplingTime = 0.125;
        // The sample counter each channel's next packet should start at.
        private long[] NextStamp;

        public DataView StatusDataView;
        public List<DataRowView> ChEnable = new List<DataRowView>();
        public List<DataRowView> ChDataType = new List<DataRowView>();
        public List<DataRowView> ChIndex = new List<DataRowView>();
        public DataRowView PWMFreq;
        public DataRowView Divide;
        public DataRowView Enable;
        public DataRowView WatchDog;
        public DataRowView DrvVer;
        public DataRowView DSPDataPeriod;
        public ChQuene[] ChSource;

        public ScopeController(DevCollection servo)
        {
            this.Servo = servo;
        }

        /// <summary>
        /// The sampling period in ms, a multiple of the drive's base period and no shorter than
        /// the link allows.
        /// </summary>
        public double SamplingTime
        {
            get { return samplingTime; }
            set
            {
                double period = Math.Max(value, MinSamplingTime);
                samplingTime = Math.Max(1, Math.Ceiling(period / BasePeriod - 1e-9)) * BasePeriod;
            }
        }

        public void Initialize()
        {
            ChSource = ChIndex.Select(row => new ChQuene()).ToArray();
            NextStamp = new long[ChSource.Length];
            Servo.RecvChannelData += RecvChannelData;
        }

        /// <summary>
        /// The base period from the drive's data period (us) or, without one, its PWM frequency
        /// (kHz); both are asked of the drive again.
        /// </summary>
        public void CheckBaseFreq()
        {
            int dataPeriod = Convert.ToInt32(DSPDataPeriod["Value"]);
            int pwmFreq = Convert.ToInt32(PWMFreq["Value"]);
            if (dataPeriod > 0)
                BasePeriod = dataPeriod / 1000.0;
            else if (pwmFreq > 0)
                BasePeriod = 1.0 / pwmFreq;
            if (Servo.IsConnected)
                Servo.ReadParam(ParamIdx.PWMFreq, ParamIdx.DSPDataPeriod, ParamIdx.DrvVer);
            CalcBandwidth();
        }

        /// <summary>
        /// The shortest period at which the link (about 10 bits a byte) carries the enabled
        /// channels: 2 or 4 bytes a sample and a packet's 6 bytes spread over its 31 samples.
        /// </summary>
        public void CalcBandwidth()
        {
            double bytes = 0;
            for (int i = 0; i < ChEnable.Count; i++)
                if (Convert.ToInt32(ChEnable[i]["Value"]) != 0)
                    bytes += (Convert.ToInt32(ChDataType[i]["Value"]) != 0 ? 4 : 2) + 6.0 / 31;
            int baud = Servo.GetBandwidth();
            MinSamplingTime = baud > 0 ? 1000 * bytes * 10 / baud : BasePeriod;
            SamplingTime = samplingTime;
        }

        /// <summary>
        /// Clears the channels, sends the channel rows and the divide for SamplingTime, then
        /// enables sampling.
        /// </summary>
        public void StartScope()
        {
            List<UARTData32> data = new List<UARTData32>();
            for (int i = 0; i < ChSource.Length; i++)
            {
                ChSource[i].Clear();
                ChSource[i].SamplingTime = samplingTime;
                ChSource[i].ChIndex = Convert.ToInt32(ChIndex[i]["Value"]);
                int row = StatusDataView.Find(ChSource[i].ChIndex);
                ChSource[i].ChName = row < 0 ? ChSource[i].ChIndex.ToString("X4") : StatusDataView[row]["DescriptionDisplay"].ToString();
                NextStamp[i] = 0;
            }
            foreach (DataRowView row in ChEnable.Concat(ChDataType).Concat(ChIndex))
                data.Add(new UARTData32(Convert.ToUInt16(row["Index"]), Convert.ToInt32(row["Value"])));
            data.Add(new UARTData32(ParamIdx.SC_Divide, (int)Math.Round(samplingTime / BasePeriod)));
            data.Add(new UARTData32(ParamIdx.SC_Enable, 1));
            Servo.WriteParam(data.ToArray());
        }

        public void StopScope()
        {
            Servo.WriteParam(ParamIdx.SC_Enable, 0);
        }

        /// <summary>
        /// The drive sets its scope watchdog when the scope link timed out; the scope is then
        /// stopped.
        /// </summary>
        public void CheckCommunicationTimeOut()
        {
            if (Convert.ToInt32(WatchDog["Value"]) != 0 && Convert.ToInt32(Enable["Value"]) != 0)
                StopScope();
        }

        private void RecvChannelData(int[] samples, UARTEventArgs e)
        {
            int ch = e.Header.ChID;
            if (ch >= ChSource.Length)
                return;
            // The 16-bit counter is unwrapped against the one expected.
            long stamp = NextStamp[ch] + (ushort)(e.Count - (ushort)NextStamp[ch]);
            ChSource[ch].LostNum += (int)(stamp - NextStamp[ch]);
            for (int i = 0; i < samples.Length; i++)
                ChSource[ch].Add((stamp + i) * samplingTime, samples[i]);
            NextStamp[ch] = stamp + samples.Length;
        }
    }
}
