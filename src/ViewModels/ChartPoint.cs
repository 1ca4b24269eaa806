/*
 * Holds one chart point as a timestamp key and a double value. Both are set in the constructor and
 * can be changed later through the properties.
 */
using System;

namespace Dchecker.ViewModels
{
    /// <summary>
    /// グラフ１点分を格納するクラス
    /// </summary>
    public class ChartPoint
    {
        private DateTime _date;
        private double _value;

        /// <summary>
        /// 時間を格納します。
        /// </summary>
        public DateTime Key
        {
            set
            {
                // The equality check only skips redundant assignments. The class raises no change
                // notification, so a bound view is not told about later edits.
                if (_date == value) return;
                _date = value;
            }
            get { return _date; }
        }

        /// <summary>
        /// 値を格納します。
        /// </summary>
        public double Value
        {
            set
            {
                if (_value == value) return;
                _value = value;
            }
            get { return _value; }
        }

        /// <summary>
        /// 時間、値を指定して初期化
        /// </summary>
        /// <param name="date"></param>
        /// <param name="value"></param>
        public ChartPoint(DateTime date, double value)
        {
            Key = date;
            Value = value;
        }

        /// <summary>
        /// 現在のオブジェクトにおける浅いコピーを作成
        /// </summary>
        /// <returns></returns>
        public ChartPoint Clone()
        {
            // Both fields are value types (DateTime and double), so the shallow MemberwiseClone
            // copy shares no state with the original.
            return (ChartPoint)MemberwiseClone();
        }
    }
}
