/*
 * Keeps named SerialDriver instances and forwards every operation to one current driver chosen by
 * SelectDev. Selecting a driver points its callbacks at private forwarding methods. These read the
 * collection's public delegates at call time, so a consumer subscribes once on the collection and
 * keeps receiving data after switching devices. Connect, ReadParam and the state properties
 * dereference the current driver, so SelectDev must have succeeded before they are used.
 */
using System;
using System.Collections.Generic;

namespace SerialDriverLib
{
    public delegate void UARTRecvHandler(UARTData[] sender, UARTEventArgs e);
    public delegate void UARTPacketRecvHandler(byte[] sender, UARTEventArgs e);
    public delegate void UARTChannelHandler(int[] sender, UARTEventArgs e);

    public delegate void DevConnectedEventHandler(SerialDriver sender, ConnectDevEventArgs e);
    public delegate void AlarmDetectedHandler(SerialDriver sender, bool hasAlarm);

    public class DevCollection //现有可使用的终端设备的集合
    {
        private SerialDriver CurrDev;
        private Dictionary<string, SerialDriver> DevTable = new Dictionary<string, SerialDriver>();

        // 从驱动继承的委托，避免每次收发数据时对SelectDev的高频调用
        public UARTRecvHandler RecvParameters = null;    //驱动层收到读取参数时的回调函数
        public UARTChannelHandler RecvChannelData = null;//驱动层收到通道数据时的回调函数

        public UnBlockStateHandler UnBlockStateChanged = null;
        public DevConnectedEventHandler DevConnected = null;//当前通讯设备连接和断连时触发的回调函数
        public AlarmDetectedHandler AlarmDetected = null;//当前通讯设备警告状态改变时触发的回调函数

        /// <summary>
        /// Static pass-through to SerialDriver.FirstReadIndices, so setting it changes the indices
        /// that every driver reads right after Connect.
        /// </summary>
        public static ushort[] FirstReadIndices//第一次收发Index后，再读取哪些参数。应该与具体设备类型有关
        {
            get
            {
                return SerialDriver.FirstReadIndices;
            }
            set
            {
                SerialDriver.FirstReadIndices = value;
            }
        }

        /// <summary>
        /// Also static and shared by all drivers; the base class's timer reads this index as its
        /// keepalive.
        /// </summary>
        public static ushort WatchDogIndex//用于驱动层喂狗的Index
        {
            get
            {
                return SerialDriver.WatchDogIndex;
            }
            set
            {
                SerialDriver.WatchDogIndex = value;
            }
        }

        public bool IsConnected
        {
            get { return CurrDev.IsConnected; }
        }

        public bool HasAlarm
        {
            get
            {
                return CurrDev.HasAlarm;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return CurrDev.ErrorMessage;
            }
        }

        /// <summary>
        /// Names are unique: a duplicate returns false and keeps the device already registered.
        /// </summary>
        public bool AddDevice(string name, SerialDriver dev)
        {
            if (DevTable.ContainsKey(name))
                return false;

            DevTable.Add(name, dev);
            return true;
        }

        public void Connect()
        {
            CurrDev.Connect();
        }

        public void Disconnect()
        {
            CurrDev.Disconnect();
        }

        public string GetDeviceName()
        {
            return CurrDev.GetDeviceName();
        }

        public int GetBandwidth()
        {
            return CurrDev.GetBandwidth();
        }

        /// <summary>
        /// Returns null for an unknown name without changing the current device.
        /// </summary>
        public SerialDriver GetDevice(string DevName)
        {
            SerialDriver res = null;
            DevTable.TryGetValue(DevName, out res);
            return res;
        }

        /// <summary>
        /// Makes the named driver current and returns it. For an unknown name it returns null and
        /// leaves the current device as it was.
        /// </summary>
        public SerialDriver SelectDev(string DevName)
        {
            if (DevTable.ContainsKey(DevName))
            {
                // Reselecting the current device returns early, so its callbacks aren't rewired.
                if (CurrDev == DevTable[DevName])
                    return CurrDev;

                // The previous driver's callbacks are cleared so it no longer reports through this
                // collection; it is not disconnected.
                if (CurrDev != null)
                {
                    CurrDev.DevConnected = null;
                    CurrDev.AlarmDetected = null;
                    CurrDev.RecvParameters = null;
                    CurrDev.RecvChannelData = null;
                }

                CurrDev = DevTable[DevName];
                // The driver receives the private forwarders rather than the public delegates, so
                // reassigning DevConnected, RecvParameters and the others later takes effect
                // without reselecting.
                CurrDev.DevConnected = DevConnectedEvent;
                CurrDev.AlarmDetected = AlarmDetectedEvent;
                CurrDev.RecvParameters = RecvNormalPacketEvent;//收到参数传回有效数据时出发的回调函数
                CurrDev.RecvChannelData = RecvChannelDataPacketEvent;//收到通道数据包
                return CurrDev;
            }

            return null;
        }

        public bool ReadParam(params ushort[] Index)
        {
            return CurrDev.ReadParam(Index);
        }

        /// <summary>
        /// Wraps one index/value pair in a one-element array for the array overload.
        /// </summary>
        public bool WriteParam(ushort index, int data)
        {
            return CurrDev.WriteParam(new UARTData32[1] { new UARTData32(index, data) });
        }

        public bool WriteParam(UARTData32[] Data)
        {
            return CurrDev.WriteParam(Data);
        }

        #region HandleCurrDevLevelEvent

        /// <summary>
        /// The forwarders check for null because the collection's delegates may be left unassigned,
        /// while the driver invokes its callbacks without checking.
        /// </summary>
        private void DevConnectedEvent(SerialDriver sender, ConnectDevEventArgs e)
        {
            if (DevConnected != null)
                DevConnected(sender, e);
        }

        private void AlarmDetectedEvent(SerialDriver sender, bool hasAlarm)
        {
            if (AlarmDetected != null)
                AlarmDetected(sender, hasAlarm);
        }

        private void RecvNormalPacketEvent(UARTData[] sender, UARTEventArgs e)
        {
            if (RecvParameters != null)
                RecvParameters(sender, e);
        }

        private void RecvChannelDataPacketEvent(int[] sender, UARTEventArgs e)
        {
            if (RecvChannelData != null)
                RecvChannelData(sender, e);
        }

        #endregion
    }
}
