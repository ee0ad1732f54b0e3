/*
 * A named period from StartTime to EndTime. The constructor stores the values exactly as given,
 * with no ordering check between them.
 */
using System;

namespace DorroFen.TimeUtilities
{
    [Serializable]
    public class Vacation
    {
        public Vacation(DateTime startTime, DateTime endTime, string name)
        {
            StartTime = startTime;
            EndTime = endTime;
            Name = name;
        }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Name { get; set; }
    }
}
