/*
 * Collects per-message-ID statistics: how often each ID was added and the largest size seen for
 * it. One MessageTrackerInfo per ID lives in the map and in both lists, so its counters change
 * everywhere at once; Update re-sorts the lists at most once per iCheckSortIntervalTime ticks, and
 * the top-ten getters read whatever order the last sort left, with IDs added since then at the
 * end.
 */
using System;
using System.Collections.Generic;


namespace Common
{
    public class MessageTrackerInfo
    {
        public Int32 Count
        {
            get;
            set;
        } = 0;


        public Int32 ID
        {
            get;
            set;
        } = 0;


        public Int32 MaxPBSize
        {
            get;
            set;
        } = 0;
    }

    public class NetworkMessageTracker
    {
        private static NetworkMessageTracker m_kInstance;

        public static NetworkMessageTracker Instance
        {
            get
            {
                // Created lazily on first access and shared from then on.
                return m_kInstance ?? (m_kInstance = new NetworkMessageTracker());
            }
        }

        /// <summary>
        /// Ticks between sorts; 1 * 60 * 1000 gives 60000.
        /// </summary>
        public static Int32 iCheckSortIntervalTime
        {
            get;
            set;
        } = (1 * 60 * 1000);


        public Int64 iStartTime
        {
            get;
            set;
        } = 0;


        public Dictionary<Int32, MessageTrackerInfo> CurrentMesageInfoMap = new Dictionary<Int32, MessageTrackerInfo>();
        public List<MessageTrackerInfo> CurrentMesageCountInfoList = new List<MessageTrackerInfo>();
        public List<MessageTrackerInfo> CurrentMesagePBSizeInfoList = new List<MessageTrackerInfo>();

        public void Init()
        {
            iStartTime = TimerManager.Instance.Tick;
            return;
        }

        public void Update()
        {
            // A zero start, as before Init, is set to now, so the first sort waits a full
            // interval; e.g. start 1000 sorts once the tick reaches 61000.
            if( 0 >= iStartTime )
            {
                iStartTime = TimerManager.Instance.Tick;
            }

            if (iStartTime + iCheckSortIntervalTime > TimerManager.Instance.Tick)
            {
                return;
            }

            iStartTime = TimerManager.Instance.Tick;
            Sort();
        }

        public void Add( Int32 iMsgID, Int32 iMaxPBSize )
        {
            MessageTrackerInfo kMessageTrackerInfo = null;
            // A new ID gets one info object added to the map and both lists; later calls only
            // update that object.
            if( false == CurrentMesageInfoMap.TryGetValue(iMsgID, out kMessageTrackerInfo))
            {
                kMessageTrackerInfo = new MessageTrackerInfo();
                CurrentMesageInfoMap.Add(iMsgID, kMessageTrackerInfo);
                CurrentMesageCountInfoList.Add(kMessageTrackerInfo);
                CurrentMesagePBSizeInfoList.Add(kMessageTrackerInfo);
            }

            ++kMessageTrackerInfo.Count;
            kMessageTrackerInfo.ID = iMsgID;
            // MaxPBSize keeps the largest size passed in, never a smaller later one.
            if(kMessageTrackerInfo.MaxPBSize < iMaxPBSize)
            {
                kMessageTrackerInfo.MaxPBSize = iMaxPBSize;
            }
        }

        public void Sort()
        {
            // Both orders are descending: most added first, largest size first.
            CurrentMesageCountInfoList.Sort((a,b) => b.Count.CompareTo(a.Count));
            CurrentMesagePBSizeInfoList.Sort((a, b) => b.MaxPBSize.CompareTo(a.MaxPBSize));
        }

        public void GetTopMesageCount(out List<MessageTrackerInfo> kMessageTrackerInfoList)
        {
            kMessageTrackerInfoList = new List<MessageTrackerInfo>();
            // Copies at most the first 10 entries; fewer when fewer IDs exist, none when empty.
            for(Int32 iIndex=0; iIndex < 10 && iIndex < CurrentMesageCountInfoList.Count; iIndex++)
            {
                kMessageTrackerInfoList.Add(CurrentMesageCountInfoList[iIndex]);
            }
        }

        public void GetTopMesagePBSize(out List<MessageTrackerInfo> kMessageTrackerInfoList)
        {
            kMessageTrackerInfoList = new List<MessageTrackerInfo>();
            for (Int32 iIndex = 0; iIndex < 10 && iIndex < CurrentMesagePBSizeInfoList.Count; iIndex++)
            {
                kMessageTrackerInfoList.Add(CurrentMesagePBSizeInfoList[iIndex]);
            }
        }
    }
}
