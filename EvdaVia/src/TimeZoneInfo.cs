/*
 * Holds one time zone's names under Olson, Windows and Android naming; inside this namespace it
 * takes precedence over System.TimeZoneInfo.
 */
using System;

namespace EvdaVia
{
    public class TimeZoneInfo
    {
        public string OlsonName { get; set; } = string.Empty;
        public string WindowsName { get; set; } = string.Empty;
        public string AndroidName { get; set; } = string.Empty;

        /// <summary>
        /// AndroidName keeps its empty default; only the other two names are set here.
        /// </summary>
        public TimeZoneInfo(string pOlson, string pWindows)
        {
            OlsonName = pOlson;
            WindowsName = pWindows;
        }
    }
}
