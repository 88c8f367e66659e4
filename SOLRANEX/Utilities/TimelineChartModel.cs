using System;
using System.Collections.Generic;
using System.Globalization;

namespace SOLRANEX.Utilities
{
    /// <summary>
    /// A dashboard timeline chart: its titles and its series of (day, value) points.
    /// </summary>
    public class TimelineChartModel
    {
        public class ChartSeries
        {
            public string TipTitle { get; set; }
            public string ChartType { get; set; }
            public string ChartData { get; set; }

            /// <summary>Writes the points as a JavaScript array of [Date.UTC(y,m,d), value].</summary>
            public void BuildChartData(SortedList<DateTime, long> timeLineData)
            {
                ChartData = "[";
                foreach (var aData in timeLineData)
                {
                    // JavaScript months count from 0, so January (Month 1) is written as 0. Only
                    // the date is written; the time of day is dropped.
                    ChartData += "[Date.UTC(" + aData.Key.Year + "," + (aData.Key.Month - 1) + "," + aData.Key.Day + ")," + aData.Value + "],";
                }
                // Only the trailing comma after the last point is trimmed. An empty list gives
                // "[]".
                ChartData = ChartData.TrimEnd(',') + "]";
            }

            /// <summary>Writes the points (amounts) as a JavaScript array of [Date.UTC(y,m,d), value].</summary>
            public void BuildChartData(SortedList<DateTime, decimal> timeLineData)
            {
                ChartData = "[";
                foreach (var aData in timeLineData)
                {
                    // Invariant culture keeps the decimal point a dot. A comma decimal separator
                    // would split the value into two array elements.
                    ChartData += "[Date.UTC(" + aData.Key.Year + "," + (aData.Key.Month - 1) + "," + aData.Key.Day + ")," + aData.Value.ToString(CultureInfo.InvariantCulture) + "],";
                }
                ChartData = ChartData.TrimEnd(',') + "]";
            }
        }

        public string yTitle { get; set; }
        public string ChartTitle { get; set; }
        public object ChartID { get; set; }
        public int SelectedRange { get; set; }
        public bool IsStackedColumn { get; set; }
        public List<ChartSeries> ChartSeriesList { get; set; } = new List<ChartSeries>();
    }
}
