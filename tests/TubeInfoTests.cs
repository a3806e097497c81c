/*
 * Checks a tube's settings and data, starting with which setters advance its TimeStamp and how
 * BeginTime and Date are trimmed. It then covers what CopyAttribute and the two kinds of Copy take
 * from an acquired tube, the sums over event sections, releasing them, and what a save and load
 * keeps. MakeAcquired builds the acquired tube most tests start from.
 */
using System;
using System.Collections.Generic;
using Compute;
using CTG_Cytometer_RDC;
using CTG_Signal_RDC;
using Xunit;

namespace VelbeFen.Tests
{
    public class TubeInfoTests
    {
        /// <summary>
        /// Count is set directly, as the acquiring code does, since a new section holds no events.
        /// </summary>
        private static EventSection Section(int signalCount, int capacity, int count)
        {
            EventSection section = new EventSection(signalCount, capacity);
            section.Count = count;
            return section;
        }

        /// <summary>
        /// Its two sections hold 40000 of 40000 and 10000 of 20000 events, so EventCount is 50000
        /// and Capacity 60000. With Volume 25, Concentration is 50000 / 25 = 2000.
        /// </summary>
        private static TubeInfo MakeAcquired()
        {
            TubeInfo tube = new TubeInfo();
            tube.Name = "Tube_001";
            tube.UID = "uid-1";
            tube.SampleNo = "S-9";
            tube.PlateID = "P1";
            tube.Location = "A1";
            tube.Experiment = "Exp";
            tube.BeginTime = new DateTime(2017, 11, 8, 17, 50, 41);
            tube.Date = new DateTime(2017, 11, 8);
            tube.RecordCriteriaEventCount = 5000;
            tube.UseRecordCriteriaEventCount = true;
            tube.CriteriaGateName = "P1";
            tube.IsFollow = false;
            tube.Total = 60000;
            tube.Lost = 10;
            tube.Abort = 5;
            tube.Volume = 25f;
            tube.DurationTimeS = 12.5f;
            tube.ListSignal.Add(new SignalInfo());
            tube.ListSignal.Add(new SignalInfo());
            tube.ListCustomSignal.Add(new CustomSignalInfo());
            tube.ListEventSection.Add(Section(8, 40000, 40000));
            tube.ListEventSection.Add(Section(8, 20000, 10000));
            tube.ListAppendHistory.Add(new AppendInfo(tube.BeginTime, 12.5f));
            tube.CompensationInfoHeight = new CompensationInfo(new List<string> { "FITC", "PE" });
            tube.CalcConcentration();
            return tube;
        }

        [Fact]
        public void NewTube_StartsFromTheDefaults_AndSettersMoveTheTimeStamp()
        {
            // A new tube takes its record criteria from the static defaults when it is
            // constructed. The defaults are set just before and restored right after so other
            // tests see the usual values, and the tube keeps 5000 and 30.
            int savedCount = VelbeFen_PublicDefines.DefaultCollectEventCount;
            int savedTime = VelbeFen_PublicDefines.DefaultCollectEventTime_Second;
            VelbeFen_PublicDefines.DefaultCollectEventCount = 5000;
            VelbeFen_PublicDefines.DefaultCollectEventTime_Second = 30;
            TubeInfo t = new TubeInfo();
            VelbeFen_PublicDefines.DefaultCollectEventCount = savedCount;
            VelbeFen_PublicDefines.DefaultCollectEventTime_Second = savedTime;
            Assert.Equal(5000, t.RecordCriteriaEventCount);
            Assert.Equal(30, t.RecordCriteriaTime_Second);
            Assert.False(t.UseRecordCriteriaEventCount);
            Assert.False(t.UseRecordCriteriaTime);

            // These property setters each advance the TimeStamp. The Set methods and the setters
            // below store their value without advancing it, as Name and SampleNo reading b show.
            Assert.True(Saved.Moves(t, () => t.Name = "a"));
            Assert.True(Saved.Moves(t, () => t.UID = "a"));
            Assert.True(Saved.Moves(t, () => t.DataFile = "a"));
            Assert.True(Saved.Moves(t, () => t.SampleNo = "a"));
            Assert.True(Saved.Moves(t, () => t.BeginTime = DateTime.Now));
            Assert.True(Saved.Moves(t, () => t.Date = DateTime.Now));
            Assert.True(Saved.Moves(t, () => t.Total = 1));
            Assert.True(Saved.Moves(t, () => t.IsFCSImport = true));
            Assert.True(Saved.Moves(t, () => t.UseCompensation = true));
            Assert.True(Saved.Moves(t, () => t.CytometerInfo = new CytometerInfo()));
            Assert.True(Saved.Moves(t, () => t.ListSignal = new List<SignalInfo>()));
            Assert.True(Saved.Moves(t, () => t.Location = "a"));

            Assert.False(Saved.Moves(t, () => t.SetName("b")));
            Assert.False(Saved.Moves(t, () => t.SetDataFile("b")));
            Assert.False(Saved.Moves(t, () => t.SetSampleNo("b")));
            Assert.False(Saved.Moves(t, () => t.TubeType = TubeType.Import));
            Assert.False(Saved.Moves(t, () => t.Gating = "b"));
            Assert.False(Saved.Moves(t, () => t.ListCustomSignal = new List<CustomSignalInfo>()));
            Assert.Equal("b", t.Name);
            Assert.Equal("b", t.SampleNo);

            // BeginTime drops milliseconds and Date drops the time of day; DateTime.MinValue stays
            // as it is.
            t.BeginTime = new DateTime(2020, 1, 2, 14, 5, 9, 750);
            Assert.Equal(new DateTime(2020, 1, 2, 14, 5, 9), t.BeginTime);
            t.Date = new DateTime(2020, 1, 2, 14, 5, 9);
            Assert.Equal(new DateTime(2020, 1, 2), t.Date);
            t.BeginTime = DateTime.MinValue;
            Assert.Equal(DateTime.MinValue, t.BeginTime);

            // The lists handed out by the getters, edited and set back, keep their entries.
            t.ListSignal.Add(new SignalInfo());
            // Setting back the very list the getter handed out must neither lose nor duplicate its
            // entry.
            t.ListSignal = t.ListSignal;
            Assert.Single(t.ListSignal);
            t.ListCustomSignal.Add(new CustomSignalInfo());
            t.ListCustomSignal = t.ListCustomSignal;
            Assert.Single(t.ListCustomSignal);
        }

        [Fact]
        public void CopyAttributeAndCopy_MoveSettings_AndCloneOrDropTheData()
        {
            TubeInfo source = MakeAcquired();

            TubeInfo attr = new TubeInfo();
            // CopyAttribute takes the name, sample number, begin time and fresh copies of signals,
            // custom signals, cytometer settings and compensation, and advances the TimeStamp. It
            // takes no data: a new UID, a criteria count of 1 and IsFollow set whatever the source
            // held, an empty Location, zero counts and concentration, and no append history.
            Assert.True(Saved.Moves(attr, () => attr.CopyAttribute(source)));
            Assert.Equal("Tube_001", attr.Name);
            Assert.Equal("S-9", attr.SampleNo);
            Assert.Equal(source.BeginTime, attr.BeginTime);
            Assert.NotEqual("uid-1", attr.UID);
            Assert.Equal(1, attr.RecordCriteriaEventCount);
            Assert.True(attr.IsFollow);
            Assert.Equal(string.Empty, attr.Location);
            Assert.Equal(0, attr.EventCount);
            Assert.Equal(0, attr.Total);
            Assert.Equal(0f, attr.Concentration);
            Assert.Empty(attr.ListAppendHistory);
            Assert.Equal(2, attr.ListSignal.Count);
            Assert.NotSame(source.ListSignal[0], attr.ListSignal[0]);
            Assert.NotSame(source.ListCustomSignal[0], attr.ListCustomSignal[0]);
            Assert.NotSame(source.CytometerInfo, attr.CytometerInfo);
            Assert.True(source.CompensationInfoHeight.IsEqual(attr.CompensationInfoHeight));
            Assert.NotSame(source.CompensationInfoHeight, attr.CompensationInfoHeight);

            TubeInfo full = new TubeInfo();
            // Copy with data clones each event section and keeps the criteria, counters, duration,
            // begin time and the already computed concentration of 2000. It copies the append
            // history into a new list, yet takes neither the sample number nor the UID and leaves
            // PlateID null and Location empty.
            full.Copy(source, true);
            Assert.Equal("Tube_001", full.Name);
            Assert.NotEqual("S-9", full.SampleNo);
            Assert.NotEqual("uid-1", full.UID);
            Assert.Null(full.PlateID);
            Assert.Equal(string.Empty, full.Location);
            Assert.Equal(5000, full.RecordCriteriaEventCount);
            Assert.Equal("P1", full.CriteriaGateName);
            Assert.False(full.IsFollow);
            Assert.Equal(50000, full.EventCount);
            Assert.NotSame(source.ListEventSection[0], full.ListEventSection[0]);
            Assert.Equal(60000, full.Total);
            Assert.Equal(10, full.Lost);
            Assert.Equal(5, full.Abort);
            Assert.Equal(2000f, full.Concentration);
            Assert.Equal(12.5f, full.DurationTimeS);
            Assert.Equal(source.BeginTime, full.BeginTime);
            Assert.Single(full.ListAppendHistory);
            Assert.NotSame(source.ListAppendHistory, full.ListAppendHistory);
            Assert.NotSame(source.ListCustomSignal[0], full.ListCustomSignal[0]);

            TubeInfo bare = new TubeInfo();
            // Copy without data keeps settings such as Experiment and the criteria count, but
            // zeroes events, Total, Volume and duration. It resets BeginTime to DateTime.MinValue
            // and leaves no history.
            bare.Copy(source, false);
            Assert.Equal("Exp", bare.Experiment);
            Assert.Equal(5000, bare.RecordCriteriaEventCount);
            Assert.Equal(0, bare.EventCount);
            Assert.Equal(0, bare.Total);
            Assert.Equal(0f, bare.Volume);
            Assert.Equal(0f, bare.DurationTimeS);
            Assert.Equal(DateTime.MinValue, bare.BeginTime);
            Assert.Empty(bare.ListAppendHistory);
        }

        [Fact]
        public void EventCountCapacityAndConcentration_SumOverSections()
        {
            TubeInfo tube = MakeAcquired();

            Assert.Equal(50000, tube.EventCount);
            Assert.Equal(60000, tube.Capacity);
            Assert.Equal(2000f, tube.Concentration);

            // A zero volume gives a concentration of 0 instead of dividing by zero.
            tube.Volume = 0f;
            tube.CalcConcentration();
            Assert.Equal(0f, tube.Concentration);
        }

        [Fact]
        public void Release_EmptiesTheTubesEventSections()
        {
            TubeInfo tube = MakeAcquired();
            VListEventSection list = tube.ListEventSection;
            EventSection first = list[0];

            // Release frees the sections in place: the same list object is left empty, and a
            // section taken out before now reports capacity 0.
            tube.Release();

            Assert.Same(list, tube.ListEventSection);
            Assert.Equal(0, list.Count);
            Assert.Equal(0, tube.EventCount);
            Assert.Equal(0, tube.Capacity);
            Assert.Equal(0, first.Capacity);
        }

        [Fact]
        public void SavedAndLoaded_KeepsSectionsSignalsAndHistory_AndRebuildsTheRest()
        {
            TubeInfo source = MakeAcquired();
            // ByteOrderFlag is set false before saving and loads as true, so its saved value is
            // not what comes back.
            source.ByteOrderFlag = false;

            TubeInfo loaded = Saved.RoundTrip(source);

            Assert.Equal("Tube_001", loaded.Name);
            Assert.Equal(50000, loaded.EventCount);
            Assert.Equal(60000, loaded.Capacity);
            Assert.Equal(8, loaded.ListEventSection[1].SignalCount);
            Assert.Equal(2, loaded.ListSignal.Count);
            Assert.Single(loaded.ListCustomSignal);
            Assert.Equal(source.BeginTime, loaded.ListAppendHistory[0].BeginTime);
            Assert.Equal(12.5, loaded.ListAppendHistory[0].DurationTime);
            Assert.Equal(new[] { "FITC", "PE" }, loaded.CompensationInfoHeight.ArrayChannelName);
            Assert.True(loaded.ByteOrderFlag);
            // The loaded tube has a working TimeStamp, and its Concentration reads 0 until
            // CalcConcentration runs again, which gives the same 2000.
            Assert.True(Saved.Moves(loaded, () => loaded.Name = "renamed"));
            Assert.Equal(0f, loaded.Concentration);
            loaded.CalcConcentration();
            Assert.Equal(2000f, loaded.Concentration);
        }
    }
}
