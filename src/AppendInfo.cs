/*
 * Records when a tube run began and how long it lasted, split into whole seconds and a millisecond
 * remainder. ToString writes "yyyy-MM-dd HH:mm:ss,<s>s,<ms>ms" in invariant culture, and the
 * string constructor reads that same form back, so the two must change together.
 */
using System;
using System.Globalization; 

namespace VelbeFen
{
    [Serializable]
    public class AppendInfo
    {
        public AppendInfo(DateTime beginTime, float durationTimeS)
        {
            this.BeginTime = beginTime;
            // Truncation toward zero keeps the whole seconds and the next line turns the fraction
            // into milliseconds. For example, 12.345 gives 12 s and about 345 ms, with float
            // rounding possible.
            this.DurationTimeSecond = (int)durationTimeS;
            this.DurationTimeMillisecond = (durationTimeS - this.DurationTimeSecond) * 1000;
        }

        public AppendInfo(string appendInfoString)
        {
            // SeparateFlag is a field initializer, which runs before this body, so it is already
            // set here. An empty string yields no parts and leaves every field at its default.
            string[] File_Param_String = appendInfoString.Split(SeparateFlag, StringSplitOptions.RemoveEmptyEntries);

            if (File_Param_String.GetLength(0) > 0)
            {
                DateTime _BeginTime = DateTime.MinValue;
                // A failed parse leaves BeginTime at DateTime.MinValue instead of throwing.
                DateTime.TryParse(File_Param_String[0], CultureInfo.InvariantCulture, DateTimeStyles.None, out _BeginTime);
                this.BeginTime = _BeginTime;

                try
                {
                    // Drops the trailing "s"; the millisecond part below drops the two-character
                    // "ms". A missing or malformed part lands in the empty catch, and values
                    // already read are kept.
                    string strDurationTime_Second = File_Param_String[1].Substring(0, File_Param_String[1].Length - 1);
                    this.DurationTimeSecond = Convert.ToInt32(strDurationTime_Second);

                    if (File_Param_String.GetLength(0) > 2)
                    {
                        string strDurationTime_MilliSecond = File_Param_String[2].Substring(0, File_Param_String[2].Length - 2);
                        this.DurationTimeMillisecond = Convert.ToSingle(strDurationTime_MilliSecond, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        this.DurationTimeMillisecond = 0;
                    }
                }

                catch (Exception)
                {
                }
            }
        }

        public DateTime BeginTime { get; set; }
        public double DurationTime
        {
            // Rebuilds the fractional duration, e.g. 12 s and 345 ms give 12.345.
            get { return this.DurationTimeSecond + (this.DurationTimeMillisecond / 1000); }
        }
        public int DurationTimeSecond { get; set; }
        public float DurationTimeMillisecond { get; set; }

        private string[] SeparateFlag = new string[] { ","};

        public override string ToString()
        {
            return BeginTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "," + DurationTimeSecond.ToString()  + "s," + DurationTimeMillisecond.ToString("f3", CultureInfo.InvariantCulture) + "ms" ;
        }
    }
}
