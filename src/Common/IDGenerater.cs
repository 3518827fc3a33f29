///////////////////////////////////////////////////
// 参考Twitter的Snowflake，JAVA版本生成ID算法//
// SnowFlake的结构如下(每部分用-分开,共64位) : 	//
// 0 - 0000000000 - 0000000000 - 0000000000 - 0000000000 - 0 - 000000000000 - 0000000000    //
// 1位标识，由于long基本类型在Java中是带符号的，最高位是符//
//号位，正数是0，负数是1，所以id一般是正数，最高位是0    //
// 41位时间截(毫秒级)                         //
// 12位应用ID              //
// 10位序列(毫秒内的计数)//
//加起来刚好64位，为一个Long型。      //
// SnowFlake的优点是，整体上按照时间自增排序，并且整个分布式系统内不会产生ID碰撞(由应用ID作区分)。  //
///////////////////////////////////////////////////
using System;

namespace Common
{
    /// <summary>
    /// Static source of 64-bit IDs built from a clock value, an application ID and a per-tick
    /// sequence under a lock, plus a separate wrapping int counter for logic IDs.
    /// </summary>
    public static class IDGenerater
    {
        public const long Twepoch = 1288834974657L;
        private const int AppIdBits = 12;
        private const int SequenceBits = 10;       //sequence 10, 2^10: 1024
        /// <summary>
        /// Bit masks: MaxAppId is 4095 (12 bits), SequenceMask is 1023 (10 bits), and timestamps
        /// are shifted left by 22.
        /// </summary>
        private const long MaxAppId = -1L ^ (-1L << AppIdBits);
        public const int TimestampLeftShift = SequenceBits + AppIdBits;
        private const long SequenceMask = -1L ^ (-1L << SequenceBits);  //ms内流水位

        static long _sequence = 0L;
        static long _appid = 0L;
        static long _lastTimestamp = -1L;
        static readonly object _lock = new object();
        private static int LogicIDIndex { get; set; } = 10000;
        /// <summary>
        /// The first call returns 10001. The largest value returned is 9999998; the call after it
        /// logs, resets the counter to 0 and returns 1.
        /// </summary>
        public static int GetLogicID()
        {
            var newId = ++LogicIDIndex;
            if (newId < 9999999)
                return newId;

            //如果溢出，会把之前没有释放的ID进行清理，所以要在游戏结束后清理
            LoggerLib.Error("Global player logic id overflow!");
            LogicIDIndex = 0;
            newId = ++LogicIDIndex;
            return newId;
        }

        /// <summary>
        /// Accepts only 0 to 4095, so the application ID fits its 12 bits; anything else throws
        /// ArgumentException.
        /// </summary>
        public static void SetAppID(long AppID) {
            _appid = AppID;
            if (_appid > MaxAppId || _appid < 0) {
                throw new ArgumentException(string.Format("worker Id can't be greater than {0} or less than 0", MaxAppId));
            }
        }

        public static long Sequence {
            get { return _sequence; }
            internal set { _sequence = value; }
        }

        public static long AppID {
            get { return _appid; }
            internal set { _appid = value; }
        }

        static long _maxSequence = 0L;
        /// <summary>
        /// Calls within one clock tick raise the sequence, and a new tick resets it to 0. For
        /// example, a tick 5 past Twepoch with app ID 3 and sequence 2 gives
        /// (5&lt;&lt;22)|(3&lt;&lt;10)|2 = 20974594.
        /// </summary>
        public static long NextID() {
            lock (_lock) {
                var timestamp = TimeGen();
                // A clock running backwards could repeat IDs, so the call throws instead.
                if (timestamp < _lastTimestamp) {
                    throw new InvalidOperationException("clock is moving backwards.  Rejecting requests until " + _lastTimestamp);
                }

                if (_lastTimestamp == timestamp) {
                    _sequence = (_sequence + 1) & SequenceMask;
                    // The 1024th ID in one tick wraps the sequence to 0, so the call waits for the
                    // next tick to keep IDs unique.
                    if (_sequence == 0) {
                        timestamp = TilNextMillis(_lastTimestamp);
                    }

                    if (_maxSequence < _sequence) {
                        _maxSequence = _sequence;
                    }
                }
                else {
                    _sequence = 0;
                }

                _lastTimestamp = timestamp;
                long id = ((timestamp - Twepoch) << TimestampLeftShift) | (_appid << SequenceBits) | _sequence;
                return id;
            }
        }

        /// <summary>
        /// Busy-waits on TimeGen until the clock moves past lastTimestamp.
        /// </summary>
        public static long TilNextMillis(long lastTimestamp) {
            var timestamp = TimeGen();
            while (timestamp <= lastTimestamp) {
                timestamp = TimeGen();
            }
            return timestamp;
        }

        public static long TimeGen() {
            return TimerManager.Instance.TimeGetTime;
        }
    }
}
