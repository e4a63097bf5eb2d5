/*
 * Measures a servo drive's speed ripple during a fixed-speed jog, derives a phase and an amplitude
 * from it, and writes them to the encoder through the EncAddress, EncValue and EncCmd parameters.
 * A button click picks one of three encoder cases and starts BigwaveCompensationAllFlowChart on a
 * worker thread. Each state then either chains to the next by setting m_BigWaveCalFlag and
 * starting a fresh thread, or hands a multi-tick encoder read or write to the 100 ms
 * m_ReadWriteTimer, whose last step starts the thread again with the next flag. The host does the
 * scope capture through the four events and supplies the captured channels through
 * ChTimeDomainSource. Results and failures are reported through AlarmShow, which also writes the
 * saved loop gains back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using SerialDriverLib;
using ExtMathLib;
using ScopeLib;
using System.Timers;


namespace OpenGuide
{
    public partial class FormScopeSinErr : Form
    {
        
        /// <summary>
        /// Raised at the start of StartJog. Like StartScope, StopScope and GetDataFromScope, it is
        /// invoked without a null check, so the host must subscribe all four before a run reaches
        /// the Jog state.
        /// </summary>
        public delegate void SelectScopeChannelDelegate();
        public event SelectScopeChannelDelegate SelectScopeChannel;
        /// <summary>
        /// Receives the ramp allowance in milliseconds computed in StartJog, after the scope has
        /// been stopped.
        /// </summary>
        public delegate void GetDataFromScopeDelegate(int nJogTime);
        public event GetDataFromScopeDelegate GetDataFromScope;
        public delegate void StartScopeDelegate();
        public event StartScopeDelegate StartScope;
        public delegate void StopScopeDelegate();
        public event StopScopeDelegate StopScope;
        /// <summary>
        /// X window handed to SortOutDataFromScope. The host sets it, and only samples from
        /// m_ScreenXmin up to the index nearest m_ScreenXmax are used.
        /// </summary>
        public double m_ScreenXmin;
        public double m_ScreenXmax;
        /// <summary>
        /// Set by the button that started the run. Later steps branch on it to choose encoder 1 or
        /// encoder 2 parameters and the read, write and second command codes.
        /// </summary>
        public CompasationCase m_SinErrCompastionCase;
        /// <summary>
        /// Both values are in milliseconds. The steady jog lasts m_nJogTime, and StartJog adds two
        /// m_nJogTimeBuffer lengths plus the ramp allowance before writing AuxMode back to 0.
        /// </summary>
        public int m_nJogTime = 10000;
        public int m_nJogTimeBuffer = 2000;
        public bool m_isAlarmFlag;
        /// <summary>
        /// Sample period in milliseconds, set by the host. CheckDataCount, CheckDataStable and
        /// LockInFilter use 1000 / m_SamplingTime as samples per second, while FilterLP_Cal and the
        /// inverse filter read the period from the first time buffer instead.
        /// </summary>
        public double m_SamplingTime;

        private SerialDriverLib.DevCollection m_Driver;
        /// <summary>
        /// Parallel arrays with one entry per channel: each ChPop reads a raw source and each
        /// ChQuene holds the resampled data. The calculations treat index 0 as speed and index 1 as
        /// angle.
        /// </summary>
        private ChQuene[] m_ChDataSourceQuene;
        private ChPop[] m_ChTimeBufferQuene;

        private DrvResource m_DrvRes;
        /// <summary>
        /// m_InputDataList holds channel 0 as a rad/s deviation from its mean. m_InverseDataList is
        /// that list after the case's inverse filter, and LockInFilter consumes it.
        /// </summary>
        private List<double> m_InputDataList;
        private List<double> m_InverseDataList;

        private double m_EncMotOffset = 0;
        private double m_DataAverage;
        private double m_EncoderResolution;
        private bool m_isEncoderPolarity;
        /// <summary>
        /// Decimal text of the words read at 0x077 and 0x078. DataAnalysed nulls them and
        /// ReadMagneticAngle empties them before the timer reads fill them.
        /// </summary>
        private string m_szEncMotOffsetHighBit = null;
        private string m_szEncMotOffsetLowBit = null;

        /// <summary>
        /// Carries the loop gains that DataAnalysed copies for the inverse filter. It also holds
        /// the Phase and Amp, which are zeroed before the jog and computed by LockInFilter.
        /// </summary>
        private EncSinErrTuning m_EncSinErrTuning = new EncSinErrTuning() ;
        /// <summary>
        /// Once enabled, it fires on a thread-pool thread. Each handler disables it on entry and
        /// re-enables it only when another step is due, so the 100 ms are counted from the end of a
        /// step.
        /// </summary>
        private System.Timers.Timer m_ReadWriteTimer = new System.Timers.Timer(100);
        /// <summary>
        /// Jog attempt limit: the Jog state gives up when m_nConnectErrorCount reaches it, so at
        /// most three jogs are made.
        /// </summary>
        private int m_nMaxTryErrorTimes = 3;
        /// <summary>
        /// Jog speed in rpm. CheckDataStable and CheckTurnSpeedCorrect compare the measured speed
        /// with it, and LockInFilter divides it by 60 to get revolutions per second.
        /// </summary>
        private int m_nRotorSpeed = 1000;
        private ReadWriteFlag m_ReadWriteFlag;
        private int m_nProcess = 0;
        /// <summary>
        /// Address, read command and value for the current timer sequence. WriteProcess moves from
        /// 0x075 to 0x076 by itself, and ReadProcess moves from 0x077 to 0x078.
        /// </summary>
        private int m_nReadWriteAddress;
        private int m_ReadCommand;
        private int m_nWriteValue;
        /// <summary>
        /// Shared counter for permission and key attempts, jog attempts and timer ticks without
        /// progress. Each phase resets it before use, so its meaning depends on m_BigWaveCalFlag.
        /// </summary>
        private int m_nConnectErrorCount;
        /// <summary>
        /// Gains saved before the test values are written. A nonzero m_nPos_KP also tells AlarmShow
        /// that they still need to be written back.
        /// </summary>
        private int m_nPos_KP;
        private int m_nSPD_KP;
        private int m_nSpeedLoopIntTimeConst;
        private int m_nSpeedFilterTimeConst;
        private int m_nTorqueIntTimeConst;
        private int m_nChNum;
        /// <summary>
        /// Always the newest worker, because each state starts a new thread for the next one. The
        /// click handlers, the alarm handler and form closing check or abort only this one.
        /// </summary>
        private Thread m_BigwaveCompensationThread;
        private BigWaveCalFlag m_BigWaveCalFlag;
        /// <summary>
        /// Decimal text of the word read at 0x0FC. LockInFilter scales it so that 10000 maps to 360
        /// degrees.
        /// </summary>
        private string m_szPitchErrOffset;

        /// <summary>
        /// Rebuilds both per-channel arrays from the given sources; null is ignored and keeps the
        /// old arrays. It must be set before a run reaches the Jog state, and CheckSelectedChannel
        /// indexes channel 1, so at least two channels are needed.
        /// </summary>
        public ChQuene[] ChTimeDomainSource
        {
            set
            {
                int i;
                if (value == null) return;
                m_nChNum = value.Length;
                m_ChDataSourceQuene = new ChQuene[m_nChNum];
                m_ChTimeBufferQuene = new ChPop[m_nChNum];
                for (i = 0; i < m_nChNum; i++)
                {
                    m_ChDataSourceQuene[i] = new ChQuene();
                    m_ChTimeBufferQuene[i] = new ChPop(value[i]);
                }
            }
        }

        public FormScopeSinErr()
        {
            InitializeComponent();
            // This static switch turns off the cross-thread check for every control in the
            // process. The run shows message boxes from worker threads and from timer callbacks.
            Control.CheckForIllegalCrossThreadCalls = false;
        }
        /// <summary>
        /// Only this constructor sets the driver and wires the timer, so the compensation flow
        /// needs it. The timer stays off until a state enables it.
        /// </summary>
        public FormScopeSinErr(DrvResource drvRes) : this()
        {
            m_Driver = drvRes.Servo;
            m_DrvRes = drvRes;
            m_ReadWriteTimer.Elapsed += new ElapsedEventHandler(ReadWriteEncoderTimer);
            m_ReadWriteTimer.AutoReset = true;
            m_ReadWriteTimer.Enabled = false;
        }

        /// <summary>
        /// Runs one state per call, chosen by m_BigWaveCalFlag. States that finish here set the
        /// next flag and start a new thread on this same method. States that need encoder access
        /// enable the timer and return, and the timer sequence starts the next thread itself. The
        /// order is ParaSetting, SetBigWaveAmpPhaseZero, Jog, ReadMagneticAngle,
        /// ReadPitchErrOffset, Calculate, WriteResultToMemory, Finish.
        /// </summary>
        private void BigwaveCompensationAllFlowChart()
        {
            switch (m_BigWaveCalFlag)
            {
                default:
                    break;
                case BigWaveCalFlag.ParaSetting:
                    m_isAlarmFlag = false;
                    m_nConnectErrorCount = 0;

                    // Writes the fixed permission value and rereads it until the cached PermPW
                    // value is 1. Each try takes about 110 ms, and after 100 failed tries the run
                    // stops through AlarmShow.
                    while (Convert.ToInt16(m_DrvRes.ParamDict[ParamIdx.PermPW]["Value"]) != 1)
                    {
                        m_Driver.WriteParam(ParamIdx.PermPW, 5566);
                        Thread.Sleep(10);
                        m_Driver.ReadParam(new ushort[] { ParamIdx.PermPW });
                        System.Threading.Thread.Sleep(100);
                        if (m_nConnectErrorCount >= 100)
                        {
                            AlarmShow("設定權限出現問題，請重新上下電，再次補償");
                            return;
                        }
                        m_nConnectErrorCount++;
                    }
                    m_nConnectErrorCount = 0;

                    // Saves the gains before the key and enable steps, so any later AlarmShow
                    // finds m_nPos_KP set and writes the saved gains back.
                    if (!MachingTunningParameterSet())
                    {
                        return;
                    }

                    if (!InputEncKey())
                    {
                        return;
                    }

                    OpenBigWaveCompensation();

                    // Hands over to a new thread instead of continuing here; the current thread
                    // ends when this method returns.
                    m_BigWaveCalFlag = BigWaveCalFlag.SetBigWaveAmpPhaseZero;
                    m_BigwaveCompensationThread = null;
                    m_BigwaveCompensationThread = new System.Threading.Thread(this.BigwaveCompensationAllFlowChart);
                    m_BigwaveCompensationThread.Start();
                    break;

                case BigWaveCalFlag.SetBigWaveAmpPhaseZero:
                    SetBigWaveAmpPhaseZero();
                    break;

                // Here m_nConnectErrorCount counts failed jogs. DataAnalysed raises it by one for
                // a retry, or sets it to the limit for a hard failure, and then restarts this
                // state on a new thread.
                case BigWaveCalFlag.Jog:
                    if (m_nConnectErrorCount >= m_nMaxTryErrorTimes)
                    {
                        CloseBigWaveCompensation();
                        AlarmShow("大波補償失敗，請確定電機是否可正常吋動");
                        return;
                    }
                    // StartJog blocks this thread for the whole jog, the ramp and the deceleration
                    // wait before DataAnalysed checks the data.
                    StartJog();
                    // On failure DataAnalysed has already started the retry thread, so this one
                    // just ends.
                    if (!DataAnalysed())
                    {
                        return;
                    }
                    m_BigWaveCalFlag = BigWaveCalFlag.ReadMagneticAngle;
                    m_BigwaveCompensationThread = null;
                    m_BigwaveCompensationThread = new System.Threading.Thread(this.BigwaveCompensationAllFlowChart);
                    m_BigwaveCompensationThread.Start();
                    break;

                case BigWaveCalFlag.ReadMagneticAngle:
                    ReadMagneticAngle();
                    break;

                case BigWaveCalFlag.ReadPitchErrOffset:
                    ReadPitchErrOffset();
                    break;

                // Order matters. GetEncMotOffset needs the words from the two timer reads.
                // InversedTransferFunction builds m_InverseDataList, and LockInFilter then reads
                // both that list and m_EncMotOffset.
                case BigWaveCalFlag.Calculate:
                    GetEncMotOffset();
                    InversedTransferFunction();
                    LockInFilter();
                    m_BigWaveCalFlag = BigWaveCalFlag.WriteResultToMemory;
                    m_BigwaveCompensationThread = null;
                    m_BigwaveCompensationThread = new System.Threading.Thread(this.BigwaveCompensationAllFlowChart);
                    m_BigwaveCompensationThread.Start();
                    break;

                case BigWaveCalFlag.WriteResultToMemory:
                    WriteBigWaveResultToMemory();
                    break;

                // Reached from InitialPitchErrCompasationTableProcess after the result has been
                // written.
                case BigWaveCalFlag.Finish:
                    LoadPreviousParameterSetting();
                    break;
            }
            
        }

        /// <summary>
        /// Starts the FirstControlFirstTune case. Clicks are ignored while a worker thread is alive
        /// or the timer runs, which covers both ways a run can be in progress. Encoder 1 must be
        /// present and must read type 13.
        /// </summary>
        private void btn_SelfTune_FisrtContol_Click(object sender, EventArgs e)
        {
            if (m_BigwaveCompensationThread != null && m_BigwaveCompensationThread.IsAlive == true)
            {
                return;
            }
            if (m_ReadWriteTimer.Enabled == true)
            {
                return;
            }
            if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Enc1Type]["value"]) == 0) //第一回授無訊號
            {
                AlarmShow("無第一回授");
                return;
            }
            if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Enc1Type]["value"]) != 13) //第一回授非新代編碼器
            {
                AlarmShow("第一回授非新代編碼器");
                return;
            }
            // The alarm handler is attached for the run and removed by AlarmShow, which every
            // exit path calls, or on close.
            m_Driver.AlarmDetected += AlarmDetectedEvent;

            // The case must be set before the thread starts, because every state reads it.
            m_SinErrCompastionCase = CompasationCase.FirstControlFirstTune;
            m_BigWaveCalFlag = BigWaveCalFlag.ParaSetting;
            m_BigwaveCompensationThread = null;
            m_BigwaveCompensationThread = new System.Threading.Thread(this.BigwaveCompensationAllFlowChart);
            m_BigwaveCompensationThread.Start();
        }

        /// <summary>
        /// Starts FirstControlSecondTune. Encoder 1 must be present, and encoder 2 must be present
        /// and of type 13. This case uses encoder 2 settings, its own channel pair and command
        /// codes, and a geared jog speed.
        /// </summary>
        private void btn_TuneByFisrtContol_Click(object sender, EventArgs e)
        {
            if (m_BigwaveCompensationThread != null && m_BigwaveCompensationThread.IsAlive == true)
            {
                return;
            }
            if (m_ReadWriteTimer.Enabled == true)
            {
                return;
            }
            if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Enc1Type]["value"]) == 0) //第一回授無訊號
            {
                AlarmShow("無第一回授");
                return;
            }
            if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Enc2Type]["value"]) == 0) //第二回授無訊號
            {
                AlarmShow("無第二回授");
                return;
            }
            if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Enc2Type]["value"]) != 13) //第二回授非新代編碼器
            {
                AlarmShow("第二回授非新代編碼器");
                return;
            }

            m_Driver.AlarmDetected += AlarmDetectedEvent;

            m_SinErrCompastionCase = CompasationCase.FirstControlSecondTune;
            m_BigWaveCalFlag = BigWaveCalFlag.ParaSetting;
            m_BigwaveCompensationThread = null;
            m_BigwaveCompensationThread = new System.Threading.Thread(this.BigwaveCompensationAllFlowChart);
            m_BigwaveCompensationThread.Start();
        }

        /// <summary>
        /// Starts SecondControlSecondTune. Encoder 1 must be switched off (type 0), and encoder 2
        /// must be of type 13.
        /// </summary>
        private void btn_SelfTune_SecondContol_Click(object sender, EventArgs e)
        {
            if (m_BigwaveCompensationThread != null && m_BigwaveCompensationThread.IsAlive == true)
            {
                return;
            }
            if (m_ReadWriteTimer.Enabled == true)
            {
                return;
            }
            if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Enc1Type]["value"]) != 0) //第一回授未關閉
            {
                AlarmShow("請關閉第一回授");
                return;
            }
            if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Enc2Type]["value"]) == 0) //第二回授無訊號
            {
                AlarmShow("無第二回授");
                return;
            }
            if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Enc2Type]["value"]) != 13) //第二回授非新代編碼器
            {
                AlarmShow("第二回授非新代編碼器");
                return;
            }

            m_Driver.AlarmDetected += AlarmDetectedEvent;

            m_SinErrCompastionCase = CompasationCase.SecondControlSecondTune;
            m_BigWaveCalFlag = BigWaveCalFlag.ParaSetting;
            m_BigwaveCompensationThread = null;
            m_BigwaveCompensationThread = new System.Threading.Thread(this.BigwaveCompensationAllFlowChart);
            m_BigwaveCompensationThread.Start();
        }

        /// <summary>
        /// Writes 0 to the selected encoder's protect entry, saves five loop parameters from the
        /// cached dictionary, and writes fixed test values. A zero in any cached value is treated
        /// as parameters never read, and the run stops before any test value is written.
        /// </summary>
        private bool MachingTunningParameterSet()
        {
            switch (m_SinErrCompastionCase)
            {
                case CompasationCase.FirstControlFirstTune:
                    m_Driver.WriteParam(ParamIdx.Enc1ParameterProtect, 0);
                    break;
                case CompasationCase.SecondControlSecondTune:
                case CompasationCase.FirstControlSecondTune:
                    m_Driver.WriteParam(ParamIdx.Enc2ParameterProtect, 0);
                    break;
            }
            System.Threading.Thread.Sleep(10);
            m_nPos_KP = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Pos_KP]["Value"]);
            m_nSPD_KP = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.SPD_KP]["Value"]);
            m_nSpeedLoopIntTimeConst = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.SpeedLoopIntTimeConst]["Value"]);
            m_nSpeedFilterTimeConst = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.SpeedFilterTimeConst]["Value"]);
            m_nTorqueIntTimeConst = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.TorqueIntTimeConst]["Value"]);

            if (m_nPos_KP == 0 || m_nSPD_KP == 0 || m_nSpeedLoopIntTimeConst == 0 || m_nSpeedFilterTimeConst == 0 || m_nTorqueIntTimeConst == 0)
            {
                AlarmShow("驅動器參數未進行讀取");
                return false;
            }

            // Fixed test values replace the saved gains for the jog; AlarmShow writes the saved
            // ones back.
            m_Driver.WriteParam(ParamIdx.Pos_KP, 0x64);
            System.Threading.Thread.Sleep(10);
            m_Driver.WriteParam(ParamIdx.SPD_KP, 0x64);
            System.Threading.Thread.Sleep(10);
            m_Driver.WriteParam(ParamIdx.SpeedLoopIntTimeConst, 15915);
            System.Threading.Thread.Sleep(10);
            m_Driver.WriteParam(ParamIdx.SpeedFilterTimeConst, 1);
            System.Threading.Thread.Sleep(10);
            m_Driver.WriteParam(ParamIdx.TorqueIntTimeConst, 1);
            System.Threading.Thread.Sleep(10);

            return true;
        }

        /// <summary>
        /// Writes 1 to the sine-error enable entry of the encoder chosen by the case.
        /// CloseBigWaveCompensation writes 0 to the same entry.
        /// </summary>
        private void OpenBigWaveCompensation()
        {
            switch (m_SinErrCompastionCase)
            {
                case CompasationCase.FirstControlFirstTune:
                    m_Driver.WriteParam(ParamIdx.Enc1SinErr_Enable, 1);
                    break;
                case CompasationCase.SecondControlSecondTune:
                case CompasationCase.FirstControlSecondTune:
                    m_Driver.WriteParam(ParamIdx.Enc2SinErr_Enable, 1);
                    break;
            }
            System.Threading.Thread.Sleep(10);
        }

        /// <summary>
        /// Called when the jog attempts run out, on a drive alarm and on form closing.
        /// </summary>
        private void CloseBigWaveCompensation()
        {
            switch (m_SinErrCompastionCase)
            {
                case CompasationCase.FirstControlFirstTune:
                    m_Driver.WriteParam(ParamIdx.Enc1SinErr_Enable, 0);
                    break;
                case CompasationCase.SecondControlSecondTune:
                case CompasationCase.FirstControlSecondTune:
                    m_Driver.WriteParam(ParamIdx.Enc2SinErr_Enable, 0);
                    break;
            }
            System.Threading.Thread.Sleep(10);
        }

        /// <summary>
        /// Writes the three fixed key words in order, rereading after each one, until the cached
        /// EncKey value reads 3. The same 100-try limit and message as the permission loop apply.
        /// </summary>
        private bool InputEncKey()
        {
            m_nConnectErrorCount = 0;
            while (Convert.ToInt16(m_DrvRes.ParamDict[ParamIdx.EncKey]["Value"]) != 3)
            {
                m_Driver.WriteParam(ParamIdx.EncKey, 0x208);
                System.Threading.Thread.Sleep(10);
                m_Driver.ReadParam(new ushort[] { ParamIdx.EncKey });
                m_Driver.WriteParam(ParamIdx.EncKey, 0x226);
                System.Threading.Thread.Sleep(10);
                m_Driver.ReadParam(new ushort[] { ParamIdx.EncKey });
                m_Driver.WriteParam(ParamIdx.EncKey, 0x15BE);
                System.Threading.Thread.Sleep(10);
                m_Driver.ReadParam(new ushort[] { ParamIdx.EncKey });
                System.Threading.Thread.Sleep(100);
                if (m_nConnectErrorCount >= 100)
                {
                    AlarmShow("設定權限出現問題，請重新上下電，再次補償");
                    return false;
                }
                m_nConnectErrorCount++;
            }
            m_nConnectErrorCount = 0;
            return true;
        }

        /// <summary>
        /// Zeroes the stored phase and amplitude and starts a timer write at 0x075. WriteProcess
        /// then writes the amplitude, also 0, at 0x076, sends the second command and runs the table
        /// step, after which the flow moves to Jog.
        /// </summary>
        private void SetBigWaveAmpPhaseZero()
        {
            m_EncSinErrTuning.Phase = 0;
            m_EncSinErrTuning.Amp = 0;
            m_nReadWriteAddress = 0x075;
            m_ReadWriteFlag = ReadWriteFlag.Write;
            m_nWriteValue = (int)m_EncSinErrTuning.Phase;
            m_nProcess = 1;
            m_nConnectErrorCount = 0;
            m_ReadWriteTimer.Enabled = true;
        }

        /// <summary>
        /// Blocks the calling worker thread for the whole jog. It sets speed and direction, sets
        /// AuxMode to 1, waits, sets AuxMode back to 0, waits out the ramp allowance, and then has
        /// the host collect the scope data.
        /// </summary>
        private void StartJog()
        {
            SelectScopeChannel();
            int nRotorSpeed=0;
            int nJogSign = 1;
            switch (m_SinErrCompastionCase)
            {
                case CompasationCase.FirstControlFirstTune:
                case CompasationCase.SecondControlSecondTune:
                    nRotorSpeed = m_nRotorSpeed;
                    break;
                // Scales the speed by Screw_Gear / Motor_Gear. For example, Motor_Gear 2 and
                // Screw_Gear 1 give 1000 · 1 / 2 = 500.
                case CompasationCase.FirstControlSecondTune:
                    double nXn = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Motor_Gear]["value"]);
                    double nG2 = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Screw_Gear]["value"]);
                    nRotorSpeed = Convert.ToInt32(m_nRotorSpeed * nG2 / nXn);
                    break;
            }
            m_Driver.WriteParam(ParamIdx.JOG_Speed, nRotorSpeed);
            System.Threading.Thread.Sleep(10);

            // The jog direction is -1 when controller and encoder polarity disagree:
            // ControllerPolar 1 with encoder polarity off, or 0 with it on.
            GetEncoderPolarity();
            if (((int)m_DrvRes.ParamDict[ParamIdx.ControllerPolar]["Value"] == 1 && m_isEncoderPolarity == false) ||
                ((int)m_DrvRes.ParamDict[ParamIdx.ControllerPolar]["Value"] == 0 && m_isEncoderPolarity == true))
            {
                nJogSign = -1;
            }
            m_Driver.WriteParam(ParamIdx.JOG_Dir, nJogSign);
            System.Threading.Thread.Sleep(10);

            m_Driver.WriteParam(ParamIdx.AuxMode, 1);
            System.Threading.Thread.Sleep(10);

            int nMotHighSpeed = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.MotHighSpeed]["value"]);
            int nAccTime = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.AccMax]["value"]);
            // The ramp allowance is nRotorSpeed / nMotHighSpeed · nAccTime, plus 1000 ms. For
            // example, 1000 / 8 · 10 + 1000 = 2250 ms. With the defaults the motor then runs 2250
            // + 10000 + 2·2000 = 16250 ms.
            int nJogTimeExeptNoneJogTime = Convert.ToInt32((double)nRotorSpeed / nMotHighSpeed * nAccTime) + 1000;

            // The scope starts after AuxMode is set to 1 and stops only after the second wait. The
            // capture therefore spans the first wait and the wait after AuxMode returns to 0.
            StartScope();

            DateTime start = DateTime.Now;
            double pastTime;
            // Busy-waits on DateTime.Now instead of sleeping, so this worker thread stays fully
            // occupied for the whole interval.
            do
            {
                TimeSpan gap = DateTime.Now - start;
                pastTime = gap.TotalMilliseconds;
            } while (pastTime <= nJogTimeExeptNoneJogTime + m_nJogTime + 2 * m_nJogTimeBuffer);

            // The second wait gives the same ramp allowance again before the scope stops.
            m_Driver.WriteParam(ParamIdx.AuxMode, 0);

            start = DateTime.Now;
            do
            {
                TimeSpan gap = DateTime.Now - start;
                pastTime = gap.TotalMilliseconds;
            } while (pastTime <= nJogTimeExeptNoneJogTime);

            StopScope();
            GetDataFromScope(nJogTimeExeptNoneJogTime);
        }

        /// <summary>
        /// Sets m_isEncoderPolarity only when the selected encoder's polarity entry is exactly 1.
        /// StartJog, SortOutDataFromScope, CheckDataStable and LockInFilter all branch on it.
        /// </summary>
        private void GetEncoderPolarity()
        {
            m_isEncoderPolarity = false;
            switch (m_SinErrCompastionCase)
            {
                default:
                    break;
                case CompasationCase.FirstControlFirstTune:
                    if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Enc1Polar]["value"]) == 1)
                    {
                        m_isEncoderPolarity = true;
                    }
                    break;
                case CompasationCase.SecondControlSecondTune:
                case CompasationCase.FirstControlSecondTune:
                    if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Enc2Polar]["value"]) == 1)
                    {
                        m_isEncoderPolarity = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Resamples each channel between Min and Max into its ChQuene, filling gaps. It then turns
        /// channel 0 into m_InputDataList as a sign-corrected speed deviation in rad/s.
        /// </summary>
        private void SortOutDataFromScope(double Min, double Max)
        {
            int i;
            m_InputDataList = new List<double>();
            m_DataAverage = 0;

            for (i = 0; i < m_ChTimeBufferQuene.Length; i++)
            {
                // Moves the reader back to the sample at Min and clears the output queue, so each
                // call starts from empty data.
                m_ChTimeBufferQuene[i].ResetPop(Min, 1);
                ResetChannel(i);

                int nIndex = m_ChTimeBufferQuene[i].FindNearestIndex(Max);
                // nFloor is the number of samples to pop. If it is more than what remains, it is
                // halved: for example, 30000 wanted with 20000 remaining becomes 15000.
                int nFloor = nIndex - m_ChTimeBufferQuene[i].CurrIndex;
                if (nFloor > m_ChTimeBufferQuene[i].RemainPopCount)
                {
                    nFloor >>= 1;
                }

                double samplingFilter = m_ChTimeBufferQuene[i].SamplingTime * 1.5;
                // X is rescaled so that nFloor steps span the sample rate. With a 0.5 ms period,
                // samplingHz is 2000, and nFloor 20000 gives a step of 0.1.
                double samplingHz = 1000 / m_ChTimeBufferQuene[i].SamplingTime;
                double samplingXScale = samplingHz / nFloor;
                ZedGraph.PointD CurrData = new ZedGraph.PointD();
                ZedGraph.PointD PrevData = new ZedGraph.PointD();

                for (int j = 0; j < nFloor; j++)
                {
                    CurrData = m_ChTimeBufferQuene[i].PopXY;

                    // A gap over 1.5 periods is filled by linear interpolation. With a 1 ms period
                    // and a 3 ms gap, nInterpolatorCount is 3, and two points are added at one
                    // third and two thirds of the Y step. Each added point advances j, so fewer
                    // real samples are popped in total.
                    if ((j > 0) && (CurrData.X - PrevData.X) > samplingFilter)
                    {
                        int nInterpolatorCount = Convert.ToInt32((CurrData.X - PrevData.X) / m_ChTimeBufferQuene[i].SamplingTime);
                        double nInterpolatorYRatio = (CurrData.Y - PrevData.Y) / nInterpolatorCount;
                        while (nInterpolatorCount-- > 1)
                        {
                            m_ChDataSourceQuene[i].Add(samplingXScale * j++, PrevData.Y += nInterpolatorYRatio);
                        }
                    }
                    // The real sample goes in at the index after any filled points.
                    m_ChDataSourceQuene[i].Add(samplingXScale * j, CurrData.Y);
                    PrevData = CurrData;
                }

                // Later channels search up to the largest X reached so far.
                if (Max < CurrData.X)
                {
                    Max = CurrData.X;
                }
            }

            //平均值計算
            double nAverageQue = 0;
            // Both polarity-on branches negate channel 0 the same way, so for ControllerPolar 0 or
            // 1 the sign depends only on encoder polarity. Any other ControllerPolar value uses
            // the plain sum.
            if ((int)m_DrvRes.ParamDict[ParamIdx.ControllerPolar]["Value"] == 1 && m_isEncoderPolarity == true)
            {
                for (int i1 = 0; i1 < m_ChDataSourceQuene[0].Length; i1++)
                {
                    nAverageQue = nAverageQue + (-m_ChDataSourceQuene[0].YData[i1]);
                }
            }
            else if ((int)m_DrvRes.ParamDict[ParamIdx.ControllerPolar]["Value"] == 0 && m_isEncoderPolarity == true)
            {
                for (int i2 = 0; i2 < m_ChDataSourceQuene[0].Length; i2++)
                {
                    nAverageQue = nAverageQue + (-m_ChDataSourceQuene[0].YData[i2]);
                }
            }
            else
            {
                for (int i3 = 0; i3 < m_ChDataSourceQuene[0].Length; i3++)
                {
                    nAverageQue = nAverageQue + m_ChDataSourceQuene[0].YData[i3];
                }
            }
            // With an empty channel 0 this is 0 / 0, giving NaN, and CheckDataCount then rejects
            // the data.
            m_DataAverage=nAverageQue / m_ChDataSourceQuene[0].Length;

            //數據整理
            for (int i4 = 0; i4<m_ChDataSourceQuene[0].Length ;i4++)
            {
                if ((int)m_DrvRes.ParamDict[ParamIdx.ControllerPolar]["Value"] == 1 && m_isEncoderPolarity == true)
                {
                    // Mean-removed speed times -2π / 60. For example, a signed sample of 1003 with
                    // a mean of 1000 gives 3 · -2π / 60 ≈ -0.314 rad/s.
                    m_InputDataList.Add((-m_ChDataSourceQuene[0].YData[i4] - m_DataAverage) * (-2 * Math.PI) / 60); // Turn to rad/s
                }
                else if ((int)m_DrvRes.ParamDict[ParamIdx.ControllerPolar]["Value"] == 0 && m_isEncoderPolarity == true)
                {
                    m_InputDataList.Add((-m_ChDataSourceQuene[0].YData[i4] - m_DataAverage) * (-2 * Math.PI) / 60); // Turn to rad/s
                }
                else
                {
                    m_InputDataList.Add((m_ChDataSourceQuene[0].YData[i4] - m_DataAverage) * (-2 * Math.PI) / 60); // Turn to rad/s
                }
            }           
        }

        /// <summary>
        /// Rejects data unless channel 0 and channel 1 carry the fixed index pair expected for the
        /// case. It needs at least two channels.
        /// </summary>
        private bool CheckSelectedChannel()
        {
            switch (m_SinErrCompastionCase)
            {
                case CompasationCase.FirstControlFirstTune:
                case CompasationCase.SecondControlSecondTune:
                    if (m_ChDataSourceQuene[0].ChIndex != 0x0d27 || m_ChDataSourceQuene[1].ChIndex != 0x0d24)
                    {
                        return false;
                    }
                    break;
                case CompasationCase.FirstControlSecondTune:
                    if (m_ChDataSourceQuene[0].ChIndex != 0x0d3f || m_ChDataSourceQuene[1].ChIndex != 0x0d3d)
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Requires at least ten seconds of samples. With a 0.5 ms period that is (1000 / 0.5) · 10
        /// = 20000 values.
        /// </summary>
        private bool CheckDataCount()
        {
            if (m_InputDataList.Count < ((1000 / m_SamplingTime) * 10) )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Averages one revolution of samples at each end of channel 0 and requires both averages
        /// to be within 10 of the commanded speed, with the sign set by polarity. CommandMs is
        /// samples per revolution: 1000 rpm is 16.67 rev/s, so a 0.5 ms period gives 2000 / 16.67 =
        /// 120 samples.
        /// </summary>
        private bool CheckDataStable()
        {
            int nRotorSpeedStartSum = 0;
            int nRotorSpeedEndSum = 0;

            var SpeedCmd = m_nRotorSpeed / 60.0;
            var CommandMs = Convert.ToInt32(1000 / m_SamplingTime * 1 / SpeedCmd);

            if (m_ChDataSourceQuene[0].Length < ((1000 / m_SamplingTime) * 10))
            {
                return false;
            }

            // Each sample is truncated to int before summing, and the averages use integer
            // division.
            for (int i = 0; i < CommandMs; i++)
            {
                nRotorSpeedStartSum = nRotorSpeedStartSum + (int)m_ChDataSourceQuene[0].YData[i];
                nRotorSpeedEndSum = nRotorSpeedEndSum + (int)m_ChDataSourceQuene[0].YData[m_ChDataSourceQuene[0].Length - 1 - i];
            }

            // With encoder polarity on, the feedback is expected to be negative. A start sum of
            // -120000 over 120 samples gives -1000, and |-1000 + 1000| = 0 passes.
            if ((int)m_DrvRes.ParamDict[ParamIdx.ControllerPolar]["Value"] == 1 && m_isEncoderPolarity == true)
            {
                //檢查運轉方向值與回授符號是否一致!
                if (Math.Abs(((nRotorSpeedStartSum / CommandMs) + m_nRotorSpeed)) > 10)
                {
                    return false;
                }
                else if (Math.Abs(((nRotorSpeedEndSum / CommandMs) + m_nRotorSpeed)) > 10)
                {
                    return false;
                }
            }
            else if ((int)m_DrvRes.ParamDict[ParamIdx.ControllerPolar]["Value"] == 0 && m_isEncoderPolarity == true)
            {
                //檢查運轉方向值與回授符號是否一致!
                if (Math.Abs(((nRotorSpeedStartSum / CommandMs) + m_nRotorSpeed)) > 10)
                {
                    return false;
                }
                else if (Math.Abs(((nRotorSpeedEndSum / CommandMs) + m_nRotorSpeed)) > 10)
                {
                    return false;
                }
            }
            else
            {
                //檢查運轉方向值與回授符號是否一致!
                if (Math.Abs(((nRotorSpeedStartSum / CommandMs) - m_nRotorSpeed)) > 10)
                {
                    return false;
                }
                else if (Math.Abs(((nRotorSpeedEndSum / CommandMs) - m_nRotorSpeed)) > 10)
                {
                    return false;
                }
                
            }
            return true;
        }

        /// <summary>
        /// m_DataAverage already carries the polarity sign from SortOutDataFromScope, so it must
        /// lie within 5 of +m_nRotorSpeed. For example, 997 passes and 994 fails.
        /// </summary>
        private bool CheckTurnSpeedCorrect()
        {
            
            if (Math.Abs(m_DataAverage - m_nRotorSpeed) > 5)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the speed-loop values from the cached dictionary for the inverse filter, prepares
        /// the data and runs the checks. Too few samples or unsteady speed counts as one retry. A
        /// wrong channel pair or a wrong average speed sets the counter to the limit, so the next
        /// Jog pass stops the run. In both cases it starts the Jog state again itself and returns
        /// false.
        /// </summary>
        private bool DataAnalysed()
        {
            m_EncSinErrTuning.nSPD_LoopGain = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.SPD_KP]["value"]);
            m_EncSinErrTuning.nSpeedLoopIntTimeConst = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.SpeedLoopIntTimeConst]["value"]);
            m_EncSinErrTuning.nSpeedFilterTimeConst = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.SpeedFilterTimeConst]["value"]);
            m_EncSinErrTuning.nTorqueIntTimeConst = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.TorqueIntTimeConst]["value"]);
            m_szEncMotOffsetLowBit = null;
            m_szEncMotOffsetHighBit = null;

            SortOutDataFromScope(m_ScreenXmin, m_ScreenXmax);
            bool isCheckingSelectedChannelOK = CheckSelectedChannel();
            bool isCheckingCountOK = CheckDataCount();
            bool isCheckingDataStableOK = CheckDataStable();

            // The count and stability checks decide first, so a short or unsteady capture is
            // retried even when the channels are also wrong.
            if (!isCheckingCountOK|| !isCheckingDataStableOK)
            {
                m_nConnectErrorCount++;
                m_BigwaveCompensationThread = new System.Threading.Thread(this.BigwaveCompensationAllFlowChart);
                m_BigwaveCompensationThread.Start();
                return false;
            }

            bool isCheckingTurnSpeedCorrectOK = CheckTurnSpeedCorrect();
            if (!isCheckingSelectedChannelOK || !isCheckingTurnSpeedCorrectOK)
            {
                m_nConnectErrorCount = m_nMaxTryErrorTimes;
                m_BigwaveCompensationThread = new System.Threading.Thread(this.BigwaveCompensationAllFlowChart);
                m_BigwaveCompensationThread.Start();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts a timer read of the word at 0x077. ReadProcess then reads 0x078 with the same
        /// command and moves on to ReadPitchErrOffset.
        /// </summary>
        private void ReadMagneticAngle()
        {
            m_nReadWriteAddress = 0x077;
            m_ReadWriteFlag = ReadWriteFlag.Read;
            m_szEncMotOffsetHighBit = "";
            m_szEncMotOffsetLowBit = "";
            m_nConnectErrorCount = 0;
            switch (m_SinErrCompastionCase)
            {
                case CompasationCase.FirstControlFirstTune:
                case CompasationCase.SecondControlSecondTune:
                    m_ReadCommand = 0x01;
                    break;
                case CompasationCase.FirstControlSecondTune:
                    m_ReadCommand = 0x0b;
                    break;
            }
            m_nProcess = 1;
            m_ReadWriteTimer.Enabled = true;
        }

        /// <summary>
        /// Starts a timer read of the single word at 0x0FC. When it completes, ReadProcess moves
        /// the flow to the Calculate state.
        /// </summary>
        private void ReadPitchErrOffset()
        {
            m_ReadCommand = 0x0;
            m_nReadWriteAddress = 0x0FC;
            m_ReadWriteFlag = ReadWriteFlag.Read;
            m_szPitchErrOffset = "";
            m_nConnectErrorCount = 0;
            switch (m_SinErrCompastionCase)
            {
                case CompasationCase.FirstControlFirstTune:
                case CompasationCase.SecondControlSecondTune:
                    m_ReadCommand = 0x01;
                    break;
                case CompasationCase.FirstControlSecondTune:
                    m_ReadCommand = 0x0b;
                    break;
            }
            m_nProcess = 1;
            m_ReadWriteTimer.Enabled = true;
        }

        /// <summary>
        /// Joins the two words as the high and low 16 bits and converts counts to degrees. High 1
        /// and low 0 give 65536, which with a resolution of 1048576 is 65536 / 1048576 · 360 =
        /// 22.5. A high word of 0x8000 or more makes the parsed 32-bit binary text negative.
        /// </summary>
        private void GetEncMotOffset()
        {
            GetEncoderResolution();

            m_szEncMotOffsetHighBit = Convert.ToString(Convert.ToInt32(m_szEncMotOffsetHighBit), 2);
            m_szEncMotOffsetLowBit = Convert.ToString(Convert.ToInt32(m_szEncMotOffsetLowBit), 2);
            m_szEncMotOffsetHighBit = m_szEncMotOffsetHighBit.PadLeft(16, '0');
            m_szEncMotOffsetLowBit = m_szEncMotOffsetLowBit.PadLeft(16, '0');
            string szEncMotOffsetBit = m_szEncMotOffsetHighBit + m_szEncMotOffsetLowBit;
            int nMotOffset = Convert.ToInt32(szEncMotOffsetBit, 2);
            
            m_EncMotOffset = nMotOffset / m_EncoderResolution * 360;
        }

        /// <summary>
        /// Takes the resolution used as the full-turn count in GetEncMotOffset from the encoder 1
        /// or encoder 2 entry, chosen by the case.
        /// </summary>
        private void GetEncoderResolution()
        {
            switch (m_SinErrCompastionCase)
            {
                default:
                    break;
                case CompasationCase.FirstControlFirstTune:
                    m_EncoderResolution = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Enc1Resolution]["value"]);
                    break;
                case CompasationCase.SecondControlSecondTune:
                case CompasationCase.FirstControlSecondTune:
                    m_EncoderResolution = Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.Enc2Resolution]["value"]);
                    break;
            }
        }

        /// <summary>
        /// The two directly measured cases run the complete inverse filter. FirstControlSecondTune
        /// passes the speed data through unchanged.
        /// </summary>
        private void InversedTransferFunction()
        {
            switch (m_SinErrCompastionCase)
            {
                default:
					break;
                case CompasationCase.FirstControlFirstTune:
                case CompasationCase.SecondControlSecondTune:
                    GetInverseData_CompleteGH();
                    break;
                case CompasationCase.FirstControlSecondTune:
                    GetInverseData_H();
                    break;
            }
        }

        /// <summary>
        /// Lock-in detection. The speed signal is multiplied by doubled sine and cosine of an angle
        /// built from channel 1 plus the two read offsets, and each product is low-pass filtered
        /// twice. The 0.01 Hz pair gives the phase and the 0.5 Hz pair the amplitude. Over the last
        /// CommandMs samples, the phase is averaged as a unit vector and the amplitude is summed.
        /// </summary>
        private void LockInFilter()
        {
            double SinQ = 0;
			double CosQ = 0;
			double SinQ_LPF = 0;
			double CosQ_LPF = 0;
			double Theta_Diff = 0;
			double SinusSum = 0;
			double CosinSum = 0;
            double SinQTime = 0;
            double CosQTime = 0;
            double Idx_D = 0;
            double SinQMinus = 0;
            double CosMinus = 0;

			m_EncSinErrTuning.Phase = 0;
			m_EncSinErrTuning.Amp = 0;
			// Scales the 0x0FC word so that 10000 maps to 360 degrees; for example, 2500 gives 90.
			double PitchErrOffset=Convert.ToInt32(m_szPitchErrOffset) /10000.0*360;
			var SpeedCmd = m_nRotorSpeed / 60.0;
			// A 50-revolution averaging window: 120 samples per revolution at 0.5 ms and 1000 rpm
			// gives 6000 samples.
			var CommandMs = Convert.ToInt32(1000 / m_SamplingTime * 1 / SpeedCmd) * 50;
            // With encoder polarity on, the reference angle is mirrored as 360 minus the sum,
            // which reverses its direction. Every branch needs channel 1 to hold at least as many
            // samples as the inverse data list.
            if ((int)m_DrvRes.ParamDict[ParamIdx.ControllerPolar]["Value"] == 1 && m_isEncoderPolarity == true)
            {
                for (int i = 0; i < m_InverseDataList.Count; i++)
                {
                    // Channel 1 is scaled so that 10000 maps to 360 degrees, then the offsets are
                    // added and the sum is converted to radians.
                    Theta_Diff = (360 * m_ChDataSourceQuene[1].YData[i] / 10000);
                    Theta_Diff = Math.PI * (360 - (Theta_Diff + m_EncMotOffset + PitchErrOffset)) / 180;
                    SinQMinus = 2 * Math.Sin(Theta_Diff);
                    // A sine shifted by π/2 is the cosine, so this is the quadrature reference.
                    CosMinus = 2 * Math.Sin(Theta_Diff + Math.PI / 2);
                    SinQTime = SinQMinus * m_InverseDataList[i];
                    CosQTime = CosMinus * m_InverseDataList[i];

                    SinQ = FilterLP_Cal(SinQTime, SinQ, 0.01);
                    CosQ = FilterLP_Cal(CosQTime, CosQ, 0.01);
                    SinQ_LPF = FilterLP_Cal(SinQTime, SinQ_LPF, 0.5);
                    CosQ_LPF = FilterLP_Cal(CosQTime, CosQ_LPF, 0.5);

                    m_EncSinErrTuning.Phase = Math.Atan2(CosQ, SinQ);
                    m_EncSinErrTuning.Amp = Math.Sqrt(Math.Pow(SinQ_LPF, 2) + Math.Pow(CosQ_LPF, 2));

                    // Only the final window enters the sums; earlier iterations just let both
                    // filter pairs settle.
                    if (i > (m_InverseDataList.Count - CommandMs))
                    {
                        SinusSum = SinusSum + Math.Sin(m_EncSinErrTuning.Phase);
                        CosinSum = CosinSum + Math.Cos(m_EncSinErrTuning.Phase);
                        Idx_D = Idx_D + m_EncSinErrTuning.Amp;
                    }
                }
            }
            else if ((int)m_DrvRes.ParamDict[ParamIdx.ControllerPolar]["Value"] == 0 && m_isEncoderPolarity == true)
            {
                for (int i = 0; i < m_InverseDataList.Count; i++)
                {
                    Theta_Diff = (360 * m_ChDataSourceQuene[1].YData[i] / 10000);
                    Theta_Diff = Math.PI * (360 - (Theta_Diff + m_EncMotOffset + PitchErrOffset)) / 180;
                    SinQMinus = 2 * Math.Sin(Theta_Diff);
                    CosMinus = 2 * Math.Sin(Theta_Diff + Math.PI / 2);
                    SinQTime = SinQMinus * m_InverseDataList[i];
                    CosQTime = CosMinus * m_InverseDataList[i];

                    SinQ = FilterLP_Cal(SinQTime, SinQ, 0.01);
                    CosQ = FilterLP_Cal(CosQTime, CosQ, 0.01);
                    SinQ_LPF = FilterLP_Cal(SinQTime, SinQ_LPF, 0.5);
                    CosQ_LPF = FilterLP_Cal(CosQTime, CosQ_LPF, 0.5);

                    m_EncSinErrTuning.Phase = Math.Atan2(CosQ, SinQ);
                    m_EncSinErrTuning.Amp = Math.Sqrt(Math.Pow(SinQ_LPF, 2) + Math.Pow(CosQ_LPF, 2));

                    if (i > (m_InverseDataList.Count - CommandMs))
                    {
                        SinusSum = SinusSum + Math.Sin(m_EncSinErrTuning.Phase);
                        CosinSum = CosinSum + Math.Cos(m_EncSinErrTuning.Phase);
                        Idx_D = Idx_D + m_EncSinErrTuning.Amp;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_InverseDataList.Count; i++)
                {
                    Theta_Diff = (360 * m_ChDataSourceQuene[1].YData[i] / 10000);
                    Theta_Diff = Math.PI * (Theta_Diff + m_EncMotOffset + PitchErrOffset) / 180;
                    SinQMinus = 2 * Math.Sin(Theta_Diff);
                    CosMinus = 2 * Math.Sin(Theta_Diff + Math.PI / 2);
                    SinQTime = SinQMinus * m_InverseDataList[i];
                    CosQTime = CosMinus * m_InverseDataList[i];

                    SinQ = FilterLP_Cal(SinQTime, SinQ, 0.01);
                    CosQ = FilterLP_Cal(CosQTime, CosQ, 0.01);
                    SinQ_LPF = FilterLP_Cal(SinQTime, SinQ_LPF, 0.5);
                    CosQ_LPF = FilterLP_Cal(CosQTime, CosQ_LPF, 0.5);

                    m_EncSinErrTuning.Phase = Math.Atan2(CosQ, SinQ);
                    m_EncSinErrTuning.Amp = Math.Sqrt(Math.Pow(SinQ_LPF, 2) + Math.Pow(CosQ_LPF, 2));

                    if (i > (m_InverseDataList.Count - CommandMs))
                    {
                        SinusSum = SinusSum + Math.Sin(m_EncSinErrTuning.Phase);
                        CosinSum = CosinSum + Math.Cos(m_EncSinErrTuning.Phase);
                        Idx_D = Idx_D + m_EncSinErrTuning.Amp;
                    }
                }
            }

			// Circular mean of the window phases in degrees, shifted by -90 and wrapped once.
			// Atan2 lies in (-180, 180], so after the -90 a single +360 brings any negative value
			// into [0, 360); for example, -120 becomes 240.
			m_EncSinErrTuning.Phase = 180*Math.Atan2(SinusSum, CosinSum)/Math.PI;
            m_EncSinErrTuning.Phase -= 90;

			if (m_EncSinErrTuning.Phase < 0)
			{
				m_EncSinErrTuning.Phase += 360;
			}
            // The leading 2 and the /2 cancel, leaving the mean amplitude Idx_D / CommandMs times
            // 360 · 3600 / (2π · 2π · SpeedCmd). A mean of 0.01 at 16.67 rev/s gives 0.01 ·
            // 1296000 / 658 ≈ 19.7, which is later written as 20.
            m_EncSinErrTuning.Amp = 2 * ((Idx_D * 360) * 3600) / 2 / Math.PI /2/ Math.PI / SpeedCmd / CommandMs;
        }

        /// <summary>
        /// Starts a timer write of the rounded phase at 0x075. WriteProcess then writes the rounded
        /// amplitude at 0x076, sends the second command, runs the table step and moves the flow to
        /// Finish. Clearing the counter after enabling the timer is in time, because the first tick
        /// comes 100 ms later.
        /// </summary>
        private void WriteBigWaveResultToMemory()
        {
            m_nReadWriteAddress = 0x075;
            m_ReadWriteFlag = ReadWriteFlag.Write;
            m_nWriteValue = Convert.ToInt32(m_EncSinErrTuning.Phase);
            m_nProcess = 1;
            m_ReadWriteTimer.Enabled = true;
            m_nConnectErrorCount = 0;
        }


        /// <summary>
        /// First-order low-pass step y = x + e^(-2π·f·T)(y − x), with T from the first time buffer
        /// converted to seconds. With a 0.5 ms period the factor is about 0.99843 at 0.5 Hz and
        /// 0.99997 at 0.01 Hz, so each sample moves the output only that small fraction toward the
        /// input.
        /// </summary>
        private double FilterLP_Cal(double MixedData, double nQue, double Hz)
        {
            double WcTs = 2 * Math.PI * Hz;
            double mTimes = m_ChTimeBufferQuene[0].SamplingTime / 1000;
            double Exp1 = Math.Exp(-1 * WcTs * mTimes);
            nQue = MixedData + Exp1 * (nQue - MixedData);
            return nQue;
        }

        /// <summary>
        /// One step of a second-order difference equation from the bilinear transform of (A0 s² +
        /// B0 s + B1) / (C0 s² + E1 s + E2), whose denominator is Ti (s + ω)² with ω = 2π · 2.5. F0
        /// scales the current output's coefficient to 1. The caller passes the three inputs and two
        /// past outputs, and the coefficients are rebuilt on each call from the same values.
        /// </summary>
        private double CompleteInversed_Diff_Function_GH(double DataIn, double DataIn1, double DataIn2, double DataQue, double DataQue2)
        {
            double mTimes = m_ChTimeBufferQuene[0].SamplingTime / 1000;
            // Kp is the speed gain times 0.1 · 2π, and Ti is the integral setting converted to
            // seconds. For example, a gain of 100 gives 62.8, and a setting of 15915 gives 0.159
            // s.
            double Velocity_Kp = m_EncSinErrTuning.nSPD_LoopGain * 0.1 * (2 * Math.PI);
            double Velocity_Ti = m_EncSinErrTuning.nSpeedLoopIntTimeConst * 0.01 / 1000;
            double Velocity_Vibf = 2.5;
            double filerfreqw = Velocity_Vibf * 2 * Math.PI;
            double A0 = Velocity_Ti;
            double B0 = Velocity_Ti * filerfreqw + Velocity_Ti * Velocity_Kp;
            double B1 = Velocity_Kp;
            double C0 = Velocity_Ti;
            double E1 = 2 * Velocity_Ti * filerfreqw;
            double E2 = Velocity_Ti * filerfreqw * filerfreqw;
            double F0 = 4 * C0 + 2 * E1 * mTimes + E2 * mTimes * mTimes;
            double F1 = (4 * A0 + 2 * B0 * mTimes + B1 * mTimes * mTimes) / F0; //inputQ0
            double F2 = (-8 * A0 + 2 * B1 * mTimes * mTimes) / F0; //inputQ1
            double F3 = (4 * A0 - 2 * B0 * mTimes + B1 * mTimes * mTimes) / F0; //inputQ2
            double F4 = (-8 * C0 + 2 * E2 * mTimes * mTimes) / F0; //OutputQ1
            double F5 = (4 * C0 - 2 * E1 * mTimes + E2 * mTimes * mTimes) / F0; //OutputQ2
            // DataQue and DataQue2 are the two previous outputs fed back through F4 and F5.
            double DataOut = F1 * DataIn + F2 * DataIn1 + F3 * DataIn2 - F4 * DataQue - F5 * DataQue2;

            return DataOut;
        }

        /// <summary>
        /// Runs each speed sample through the filter in order, shifting the two-sample input and
        /// output histories first. The histories start at zero, so the first outputs carry the
        /// filter's start-up transient.
        /// </summary>
        private void GetInverseData_CompleteGH()
        {
            double QueDataOut = 0;
            double QueDataOut2 = 0;
            double QueDataIn = 0;
            double QueDataIn1 = 0;
            double QueDataIn2 = 0;
            double DataOut = 0;
            m_InverseDataList = new List<double>();
            for (int i = 0; i < m_InputDataList.Count; i++)
            {
                QueDataIn2 = QueDataIn1;
                QueDataIn1 = QueDataIn;
                QueDataOut2 = QueDataOut;
                QueDataOut = DataOut;
                QueDataIn = m_InputDataList[i];
                DataOut = CompleteInversed_Diff_Function_GH(QueDataIn, QueDataIn1, QueDataIn2, QueDataOut, QueDataOut2);
                m_InverseDataList.Add(DataOut);

            }
        }

        /// <summary>
        /// Copies the list so LockInFilter reads m_InverseDataList in every case.
        /// </summary>
        private void GetInverseData_H()
        {
            m_InverseDataList = new List<double>();

            for (int i = 0; i < m_InputDataList.Count; i++)
            {
                m_InverseDataList.Add(m_InputDataList[i]);
            }
        }


        /// <summary>
        /// Clears the output queue and calls CopyInfo on it from the channel's source.
        /// CheckSelectedChannel later reads ChIndex from these queues.
        /// </summary>
        private void ResetChannel(int id)
        {
            m_ChDataSourceQuene[id].Clear();
            m_ChTimeBufferQuene[id].Source.CopyInfo(m_ChDataSourceQuene[id]);
        }

        /// <summary>
        /// One tick of a read. Step 1 writes the address and command and marks both State entries
        /// 1, step 2 waits until both are 0 again or falls back to step 1, and step 3 polls until
        /// EncCmd reads 0 and then takes EncValue. The counter grows on every tick and is cleared
        /// only when a word is taken, so one word gets about 100 ticks.
        /// </summary>
        private void ReadProcess()
        {
            m_ReadWriteTimer.Enabled = false;
            lock (m_DrvRes.ParamDict)
            {
                m_nConnectErrorCount++;
                if (m_nConnectErrorCount > 100)
                {
                    AlarmShow("設定參數出現問題，請重新上下電，再次補償");
                    return;
                }
                switch (m_nProcess)
                {
                    case 1:
                        m_Driver.WriteParam(ParamIdx.EncAddress, m_nReadWriteAddress);
                        System.Threading.Thread.Sleep(10);
                        m_DrvRes.ParamDict[ParamIdx.EncAddress]["State"] = 1;
                        m_Driver.WriteParam(ParamIdx.EncCmd, m_ReadCommand);
                        System.Threading.Thread.Sleep(10);
                        m_DrvRes.ParamDict[ParamIdx.EncCmd]["State"] = 1;
                        m_nProcess++;
                        m_ReadWriteTimer.Enabled = true;
                        break;
                    case 2:
                        if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncCmd]["State"]) == 0 && Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncAddress]["State"]) == 0)
                        {
                            m_nProcess++;
                        }
                        else
                        {
                            m_nProcess--;
                        }
                        m_ReadWriteTimer.Enabled = true;
                        break;
                    case 3:
                        m_Driver.ReadParam(new ushort[] { ParamIdx.EncCmd });
                        m_Driver.ReadParam(new ushort[] { ParamIdx.EncValue });
                        System.Threading.Thread.Sleep(10);
                        if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncCmd]["Value"]) == 0)
                        {
                            m_nConnectErrorCount = 0;
                            switch (m_nReadWriteAddress)
                            {
                                // After the high word the address moves to 0x078 and the sequence
                                // restarts at step 1.
                                case 0x077:
                                    m_szEncMotOffsetHighBit = m_DrvRes.ParamDict[ParamIdx.EncValue]["Value"].ToString();
                                    m_nReadWriteAddress++;
                                    m_nProcess = 1;
                                    m_ReadWriteTimer.Enabled = true;
                                    break;
                                // The timer stays off from here on, and the new thread takes over.
                                case 0x078:
                                    m_szEncMotOffsetLowBit = m_DrvRes.ParamDict[ParamIdx.EncValue]["Value"].ToString();
                                    m_nProcess = 0;
                                    m_BigwaveCompensationThread = null;
                                    m_BigWaveCalFlag = BigWaveCalFlag.ReadPitchErrOffset;
                                    m_BigwaveCompensationThread = new System.Threading.Thread(this.BigwaveCompensationAllFlowChart);
                                    m_BigwaveCompensationThread.Start();
                                    break;
                                case 0x0FC:
                                    m_szPitchErrOffset = m_DrvRes.ParamDict[ParamIdx.EncValue]["Value"].ToString();
                                    m_nProcess = 0;
                                    m_BigwaveCompensationThread = null;
                                    m_BigWaveCalFlag = BigWaveCalFlag.Calculate;
                                    m_BigwaveCompensationThread = new System.Threading.Thread(this.BigwaveCompensationAllFlowChart);
                                    m_BigwaveCompensationThread.Start();
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            m_ReadWriteTimer.Enabled = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// One tick of a write. Steps 1 to 3 write the address and value with the case's write
        /// command, wait for the State entries and poll EncCmd; at 0x075 they repeat at 0x076 with
        /// the amplitude. Steps 4 to 6 send the case's second command and poll again, after which
        /// the flag switches to the table step. The timer is re-enabled at the end of every step.
        /// </summary>
        private void WriteProcess()
        {
            m_ReadWriteTimer.Enabled = false;
            lock (m_DrvRes.ParamDict)
            {
                m_nConnectErrorCount++;
                if (m_nConnectErrorCount > 100)
                {
                    AlarmShow("設定參數出現問題，請重新上下電，再次補償");
                    return;
                }
                switch (m_nProcess)
                {
                    case 1:
                        m_Driver.WriteParam(ParamIdx.EncAddress, m_nReadWriteAddress);
                        System.Threading.Thread.Sleep(10);
                        m_DrvRes.ParamDict[ParamIdx.EncAddress]["State"] = 1;
                        m_Driver.WriteParam(ParamIdx.EncValue, m_nWriteValue);
                        System.Threading.Thread.Sleep(10);
                        m_DrvRes.ParamDict[ParamIdx.EncValue]["State"] = 1;
                        switch(m_SinErrCompastionCase)
                        {
                            case CompasationCase.FirstControlFirstTune:
                            case CompasationCase.SecondControlSecondTune:
                                m_Driver.WriteParam(ParamIdx.EncCmd, 0x02);
                                break;
                            case CompasationCase.FirstControlSecondTune:
                                m_Driver.WriteParam(ParamIdx.EncCmd, 0x0c);
                                break;
                        }

                        m_DrvRes.ParamDict[ParamIdx.EncCmd]["State"] = 1;
                        m_nProcess++;
                        break;
                    case 2:
                        if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncCmd]["State"]) == 0 && Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncAddress]["State"]) == 0 && Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncValue]["State"]) == 0)
                        {
                            m_nProcess++;
                        }
                        else
                        {
                            m_nProcess--;
                        }
                        break;
                    case 3:
                        m_Driver.ReadParam(new ushort[] { ParamIdx.EncCmd });
                        System.Threading.Thread.Sleep(10);
                        if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncCmd]["Value"]) == 0)
                        {
                            // The amplitude is read from m_EncSinErrTuning at this moment, and the
                            // same steps write it to 0x076.
                            if(m_nReadWriteAddress == 0x075)
                            {
                                m_nReadWriteAddress++;
                                m_nProcess = 1;
                                m_nWriteValue=Convert.ToInt32(m_EncSinErrTuning.Amp);
                            }
                            else
                            {
                                m_nProcess++;
                            }
                        }
                        break;
                    case 4:
                        switch (m_SinErrCompastionCase)
                        {
                            case CompasationCase.FirstControlFirstTune:
                            case CompasationCase.SecondControlSecondTune:
                                m_Driver.WriteParam(ParamIdx.EncCmd, 0x03);
                                break;
                            case CompasationCase.FirstControlSecondTune:
                                m_Driver.WriteParam(ParamIdx.EncCmd, 0x0d);
                                break;
                        }
                        m_DrvRes.ParamDict[ParamIdx.EncCmd]["State"] = 1;
                        m_nProcess++;
                        break;
                    case 5:
                        if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncCmd]["State"]) != 0)
                        {
                            m_nProcess--;
                        }
                        else
                        {
                            m_nProcess++;
                        }
                        break;
                    case 6:
                        m_Driver.ReadParam(new ushort[] { ParamIdx.EncCmd });
                        System.Threading.Thread.Sleep(10);
                        if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncCmd]["Value"]) == 0)
                        {
                            // The timer is re-enabled below, so the next tick runs
                            // InitialPitchErrCompasationTableProcess from step 1.
                            m_nProcess = 0;
                            m_ReadWriteFlag = ReadWriteFlag.InitialPitchErrCompasationTable;
                            m_nProcess = 1;
                            m_nConnectErrorCount = 0;
                        }
                        break;
                }
                m_ReadWriteTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Writes the fixed value 0x3F to address 0x3FFF with the case's write command, in the same
        /// three steps as WriteProcess. On success the timer stays off, and the next state depends
        /// on the flag: after the zeroing write the flow goes to Jog, and after the result write it
        /// goes to Finish.
        /// </summary>
        private void InitialPitchErrCompasationTableProcess()
        {
            m_ReadWriteTimer.Enabled = false;
            lock (m_DrvRes.ParamDict)
            {
                m_nConnectErrorCount++;
                if (m_nConnectErrorCount > 100)
                {
                    AlarmShow("設定參數出現問題，請重新上下電，再次補償");
                    return;
                }
                switch (m_nProcess)
                {
                    case 1:
                        m_Driver.WriteParam(ParamIdx.EncAddress, 0x3FFF);
                        System.Threading.Thread.Sleep(10);
                        m_DrvRes.ParamDict[ParamIdx.EncAddress]["State"] = 1;
                        m_Driver.WriteParam(ParamIdx.EncValue, 0x3F);
                        System.Threading.Thread.Sleep(10);
                        m_DrvRes.ParamDict[ParamIdx.EncValue]["State"] = 1;
                        switch (m_SinErrCompastionCase)
                        {
                            case CompasationCase.FirstControlFirstTune:
                            case CompasationCase.SecondControlSecondTune:
                                m_Driver.WriteParam(ParamIdx.EncCmd, 0x02);
                                break;
                            case CompasationCase.FirstControlSecondTune:
                                m_Driver.WriteParam(ParamIdx.EncCmd, 0x0c);
                                break;
                        }
                        m_DrvRes.ParamDict[ParamIdx.EncCmd]["State"] = 1;
                        m_nProcess++;
                        m_ReadWriteTimer.Enabled = true;
                        break;
                    case 2:
                        if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncCmd]["State"]) == 0 && Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncAddress]["State"]) == 0 && Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncValue]["State"]) == 0)
                        {
                            m_nProcess++;
                            m_ReadWriteTimer.Enabled = true;
                        }
                        else
                        {
                            m_nProcess--;
                            m_ReadWriteTimer.Enabled = true;
                        }
                        break;
                    case 3:
                        m_Driver.ReadParam(new ushort[] { ParamIdx.EncCmd });
                        System.Threading.Thread.Sleep(10);
                        if (Convert.ToInt32(m_DrvRes.ParamDict[ParamIdx.EncCmd]["Value"]) == 0)
                        {
                            m_nProcess = 0;
                            m_nConnectErrorCount = 0;
                            m_BigwaveCompensationThread = null;
                            if (m_BigWaveCalFlag == BigWaveCalFlag.SetBigWaveAmpPhaseZero)
                            {
                                m_BigWaveCalFlag = BigWaveCalFlag.Jog;
                                m_BigwaveCompensationThread = new System.Threading.Thread(this.BigwaveCompensationAllFlowChart);
                                m_BigwaveCompensationThread.Start();
                            }
                            else
                            {
                                m_BigWaveCalFlag = BigWaveCalFlag.Finish;
                                m_BigwaveCompensationThread = new System.Threading.Thread(this.BigwaveCompensationAllFlowChart);
                                m_BigwaveCompensationThread.Start();
                            }
                        }
                        else
                        {
                            m_ReadWriteTimer.Enabled = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Alarms can arrive more than once. Only the first one switches compensation off and shows
        /// the message, because m_isAlarmFlag is cleared only in ParaSetting. A timer step holds
        /// the ParamDict lock while it runs, so the run is stopped after that step has ended.
        /// </summary>
        private void AlarmDetectedEvent(SerialDriverLib.SerialDriver sender, bool hasAlarm)
        {
            lock (m_DrvRes.ParamDict)
            {
                if (m_BigwaveCompensationThread != null && m_BigwaveCompensationThread.IsAlive == true)
                {
                    m_BigwaveCompensationThread.Abort();
                }
                else if (m_ReadWriteTimer.Enabled == true)
                {
                    m_ReadWriteTimer.Enabled = false;
                }
            }

            // CloseBigWaveCompensation writes the disable entry for the case of the stopped run
            // before the message is shown.
            if (!m_isAlarmFlag)
            {
                CloseBigWaveCompensation();
                AlarmShow("驅動器發生警報，大波補償失敗");
            }
            m_isAlarmFlag = true;
        }

        /// <summary>
        /// Timer callback that dispatches on m_ReadWriteFlag. Any other flag value stops the timer
        /// and resets the step index.
        /// </summary>
        private void ReadWriteEncoderTimer(object source, ElapsedEventArgs e)
        {
            switch (m_ReadWriteFlag)
            {
                case ReadWriteFlag.Read:
                    ReadProcess();
                    break;
                case ReadWriteFlag.Write:
                    WriteProcess();
                    break;
                case ReadWriteFlag.InitialPitchErrCompasationTable:
                    InitialPitchErrCompasationTableProcess();
                    break;
                default:
                    m_ReadWriteTimer.Enabled = false;
                    m_nProcess = 0;
                    break;
            }
        }

        /// <summary>
        /// The saved gains are written back by AlarmShow, because m_nPos_KP is still nonzero at the
        /// end of a successful run.
        /// </summary>
        private void LoadPreviousParameterSetting()
        {
            AlarmShow("補償成功");    
            m_Driver.AlarmDetected -= AlarmDetectedEvent;
        }

        /// <summary>
        /// Stops whichever part of a run is active and reports it. It then writes the disable entry
        /// for the current case and detaches the handler, even when no run is active.
        /// </summary>
        private void FormScopeSinErr_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_BigwaveCompensationThread != null && m_BigwaveCompensationThread.IsAlive == true)
            {
                m_BigwaveCompensationThread.Abort();
                AlarmShow("大波補償停止");
            }
            else if(m_ReadWriteTimer.Enabled == true)
            {
                m_ReadWriteTimer.Enabled = false;
                AlarmShow("大波補償停止");
            }
            CloseBigWaveCompensation();  
            m_Driver.AlarmDetected -= AlarmDetectedEvent;
        }


        /// <summary>
        /// Every exit path, including success, goes through here. If gains were saved in this run,
        /// it restores them once, stops the jog, writes 0 to 0x0F68 and 0x0F00 and detaches the
        /// alarm handler before showing the message. The string passed in must match a case label
        /// exactly, or no message is shown.
        /// </summary>
        private void AlarmShow(string szAlarm)
        {
            m_Driver.AlarmDetected -= AlarmDetectedEvent;
            if (m_nPos_KP != 0)
            {
                m_Driver.WriteParam(ParamIdx.Pos_KP, m_nPos_KP);
                System.Threading.Thread.Sleep(10);
                m_Driver.WriteParam(ParamIdx.SPD_KP, m_nSPD_KP);
                System.Threading.Thread.Sleep(10);
                m_Driver.WriteParam(ParamIdx.SpeedLoopIntTimeConst, m_nSpeedLoopIntTimeConst);
                System.Threading.Thread.Sleep(10);
                m_Driver.WriteParam(ParamIdx.SpeedFilterTimeConst, m_nSpeedFilterTimeConst);
                System.Threading.Thread.Sleep(10);
                m_Driver.WriteParam(ParamIdx.TorqueIntTimeConst, m_nTorqueIntTimeConst);
                System.Threading.Thread.Sleep(10);
                m_nPos_KP = 0;
            }
            m_Driver.WriteParam(ParamIdx.AuxMode, 0);
            System.Threading.Thread.Sleep(10);
            m_Driver.WriteParam(ParamIdx.EncKey, 0);
            System.Threading.Thread.Sleep(10);
            m_Driver.WriteParam(ParamIdx.PermPW, 0);
            System.Threading.Thread.Sleep(10);

            // Each known message is shown in the language from Main_Language: zh-TW, zh-CN, or
            // English for any other value. MessageBox.Show blocks the calling worker or timer
            // thread until it is dismissed; when the caller is a timer step, that thread still
            // holds the ParamDict lock.
            switch (szAlarm)
            {
                case "設定參數出現問題，請重新上下電，再次補償":
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW":
                            MessageBox.Show("設定參數出現問題，請重新上下電，再次補償");
                            break;
                        case "zh-CN":
                            MessageBox.Show("设定参数出现问题，请重新上下电，再次补偿");
                            break;
                        default:
                            MessageBox.Show("There is a problem for setting parameters,please re-power, and press the compensation button again");
                            break;
                    }
                    break;
                case "設定權限出現問題，請重新上下電，再次補償":
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW":
                            MessageBox.Show("設定權限出現問題，請重新上下電，再次補償");
                            break;
                        case "zh-CN":
                            MessageBox.Show("设定权限出现问题，请重新上下电，再次补偿");
                            break;
                        default:
                            MessageBox.Show("Authentication failed, please re-power and re-start the encoder's eccentric compensation");
                            break;
                    }
                    break;
                case "驅動器發生警報，大波補償失敗":
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW":
                            MessageBox.Show("驅動器發生警報，大波補償失敗");
                            break;
                        case "zh-CN":
                            MessageBox.Show("驱动器发生警报，\u200B\u200B大波补偿失败");
                            break;
                        default:
                            MessageBox.Show("There is a alarm about driver,Big wave compensation stops");
                            break;
                    }
                    break;

                case "大波補償停止":
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW":
                            MessageBox.Show("大波補償停止");
                            break;
                        case "zh-CN":
                            MessageBox.Show("大波补偿停止");
                            break;
                        default:
                            MessageBox.Show("Big wave compensation stops");
                            break;
                    }
                    break;
                case "補償成功":
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW":
                            MessageBox.Show("補償成功");
                            break;
                        case "zh-CN":
                            MessageBox.Show("补偿成功");
                            break;
                        default:
                            MessageBox.Show("Compensation is successful");
                            break;
                    }
                    break;
                case "大波補償失敗，請確定電機是否可正常吋動":
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW":
                            MessageBox.Show("大波補償失敗，請確定電機是否可正常吋動");
                            break;
                        case "zh-CN":
                            MessageBox.Show("波补偿失败，请确定电机是否可正常吋动");
                            break;
                        default:
                            MessageBox.Show("Big wave compensation failed");
                            break;
                    }
                    break;
                case "驅動器參數未進行讀取":
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW":
                            MessageBox.Show("驅動器參數未進行讀取");
                            break;
                        case "zh-CN":
                            MessageBox.Show("驱动器参数未进行读取");
                            break;
                        default:
                            MessageBox.Show("The drive parameters are not read");
                            break;
                    }
                    break;
                case "請關閉第一回授":
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW":
                            MessageBox.Show("請關閉第一回授");
                            break;
                        case "zh-CN":
                            MessageBox.Show("请关闭第一回授");
                            break;
                        default:
                            MessageBox.Show("Please turn off the first feedback");
                            break;
                    }
                    break;
                case "無第一回授":
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW":
                            MessageBox.Show("無第一回授");
                            break;
                        case "zh-CN":
                            MessageBox.Show("无第一回授");
                            break;
                        default:
                            MessageBox.Show("There is no first control");
                            break;
                    }
                    break;
                case "無第二回授":
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW":
                            MessageBox.Show("無第二回授");
                            break;
                        case "zh-CN":
                            MessageBox.Show("无第二回授");
                            break;
                        default:
                            MessageBox.Show("There is no second control");
                            break;
                    }
                    break;
                case "第一回授非新代編碼器":
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW":
                            MessageBox.Show("第一回授非新代編碼器");
                            break;
                        case "zh-CN":
                            MessageBox.Show("第一回授非新代编码器");
                            break;
                        default:
                            MessageBox.Show("First feedback encoder is not from Calleno");
                            break;
                    }
                    break;
                case "第二回授非新代編碼器":
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW":
                            MessageBox.Show("第二回授非新代編碼器");
                            break;
                        case "zh-CN":
                            MessageBox.Show("第二回授非新代编码器");
                            break;
                        default:
                            MessageBox.Show("Second feedback encoder is not from Calleno");
                            break;
                    }
                    break;

                default:
                    break;
            }
        }
    }
}
