/*
 * Checks that an append record written by ToString (begin time, then whole seconds, then the
 * remaining milliseconds) is read back by the string constructor, and that shorter or empty text
 * still loads.
 */
using System;
using Xunit;

namespace VelbeFen.Tests
{
    public class AppendInfoTests
    {
        [Fact]
        public void ToString_IsReadBackByTheStringConstructor()
        {
            DateTime begin = new DateTime(2017, 11, 8, 17, 50, 41);
            string text = new AppendInfo(begin, 12.345f).ToString();

            Assert.Equal("2017-11-08 17:50:41,12s,345.000ms", text);
            AppendInfo read = new AppendInfo(text);
            Assert.Equal(begin, read.BeginTime);
            Assert.Equal(12, read.DurationTimeSecond);
            Assert.Equal(12.345, read.DurationTime, 3);

            Assert.Equal(7.0, new AppendInfo("2017-11-08 17:50:41,7s").DurationTime);

            // Empty text gives the minimum time and a zero duration instead of failing.
            AppendInfo empty = new AppendInfo(string.Empty);
            Assert.Equal(DateTime.MinValue, empty.BeginTime);
            Assert.Equal(0.0, empty.DurationTime);
        }
    }
}
