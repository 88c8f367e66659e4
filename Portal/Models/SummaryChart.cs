/*
 * Timeline chart settings: titles, chart id, selected range, a stacking flag and a list of series.
 * Each series turns a date-sorted list of counts into a JavaScript array literal of Date.UTC
 * points for the client chart.
 */
using System;
using System.Collections.Generic;
using Portal.Areas.ViewModels;
using System.Web;
using System.Web.Mvc;
using Common.Message.TransactionMessages;

namespace Portal.Models
{
    public class TimelineChartModel
    {
        public class ChartSeries
        {
            public string TipTitle { get; set; }
            public string ChartType { get; set; }
            public string ChartData { get; set; }

            public void BuildChartData(System.Collections.Generic.SortedList<DateTime, Int64> timeLineData)
            {
                ChartData = "[";
                foreach (var aData in timeLineData)
                {
                    // The month drops by one because JavaScript's Date.UTC counts months from
                    // zero, so the 5th of March with a value of 7 gives [Date.UTC(year,2,5),7];
                    // the time of day is dropped.
                    ChartData += "[Date.UTC(" +
                                    aData.Key.Year.ToString() + "," +
                                    (aData.Key.Month - 1).ToString() + "," +
                                    aData.Key.Day.ToString() +
                                     ")," + aData.Value.ToString() + "],";
                }
                // Removes the last comma; an empty list gives [].
                ChartData = ChartData.TrimEnd(',');
                ChartData += "]";
            }
        }

        public string yTitle { get; set; }
        public string ChartTitle { get; set; }
        public object ChartID { get; set; }
        public int SelectedRange { get; set; }
        public bool IsStackedColumn { get; set; }
        public List<ChartSeries> ChartSeriesList = new List<ChartSeries>();
    }
}
