/*
 * Checks the behaviour of TubeSummaryInfo with xUnit: which property setters change the object's
 * saved time stamp, how IsFCSImport and DateTime are derived from what is stored, what the copy
 * constructor carries over, and what survives a save-and-load round trip. MakeSummary builds one
 * fully filled instance that the copy and round-trip tests share. The tests lean on the Saved
 * helper: Moves runs an action against a summary and reports whether its time stamp changed, and
 * RoundTrip saves a summary and loads it back.
 */
using System;
using Xunit;

namespace VelbeFen.Tests
{
    public class TubeSummaryInfoTests
    {
        private static TubeSummaryInfo MakeSummary()
        {
            // Each field gets a value other than its default, so a copy or reload that drops a
            // field fails an equality check. UID is left as the constructor produces it.
            TubeSummaryInfo summary = new TubeSummaryInfo();
            summary.Name = "Tube_001";
            summary.FileName = "tube_001.fcs";
            summary.IsEmptyEvent = true;
            summary.CRCCode = 7;
            summary.DateTime = new DateTime(2017, 11, 8, 17, 50, 41);
            summary.IsRecord = true;
            summary.TubeType = TubeType.Import;
            summary.SampleNO = "S-9";
            summary.Volume = 25.5f;
            summary.EventCount = 1500;
            summary.ParameterRelation = "FSC;SSC";
            summary.ParameterTimeStamp = 42;
            return summary;
        }

        [Fact]
        public void Setters_MoveTheTimeStamp_ExceptTubeTypeVolumeEventCountAndClearRealtion()
        {
            // One instance serves every check, so each Moves call starts from the state the
            // earlier actions left behind.
            TubeSummaryInfo s = new TubeSummaryInfo();

            Assert.True(Saved.Moves(s, () => s.Name = "a"));
            Assert.True(Saved.Moves(s, () => s.FileName = "a"));
            Assert.True(Saved.Moves(s, () => s.UID = "a"));
            Assert.True(Saved.Moves(s, () => s.IsEmptyEvent = true));
            Assert.True(Saved.Moves(s, () => s.IsFCSImport = true));
            Assert.True(Saved.Moves(s, () => s.DateTime = DateTime.Now));
            Assert.True(Saved.Moves(s, () => s.SampleNO = "a"));
            Assert.True(Saved.Moves(s, () => s.CRCCode = 1));
            Assert.True(Saved.Moves(s, () => s.IsRecord = true));
            Assert.True(Saved.Moves(s, () => s.ParameterRelation = "a"));
            Assert.True(Saved.Moves(s, () => s.ParameterTimeStamp = 1));

            Assert.False(Saved.Moves(s, () => s.TubeType = TubeType.Import));
            Assert.False(Saved.Moves(s, () => s.Volume = 1));
            Assert.False(Saved.Moves(s, () => s.EventCount = 1));
            // Clearing the relation does not move the stamp, yet it still resets ParameterRelation
            // to an empty string and ParameterTimeStamp to 0.
            Assert.False(Saved.Moves(s, () => s.ClearRealtion()));
            Assert.Equal(string.Empty, s.ParameterRelation);
            Assert.Equal(0, s.ParameterTimeStamp);
        }

        [Fact]
        public void IsFCSImportAndDateTime_FollowTheirStoredForms()
        {
            TubeSummaryInfo s = new TubeSummaryInfo();
            s.TubeType = TubeType.FCS;
            Assert.True(s.IsFCSImport);
            s.TubeType = TubeType.Import;
            Assert.False(s.IsFCSImport);
            // The setter overwrites TubeType outright. Setting false while the type is Import
            // turns it into Normal, not back into Import.
            s.IsFCSImport = false;
            Assert.Equal(TubeType.Normal, s.TubeType);
            s.IsFCSImport = true;
            Assert.Equal(TubeType.FCS, s.TubeType);

            // Sub-second precision is dropped on storage, so 03:04:05.750 reads back as 03:04:05.
            // DateTime.MinValue still comes back unchanged.
            s.DateTime = new DateTime(2020, 1, 2, 3, 4, 5, 750);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), s.DateTime);
            s.DateTime = DateTime.MinValue;
            Assert.Equal(DateTime.MinValue, s.DateTime);
        }

        [Fact]
        public void Copy_TakesEveryDataFieldAndTheUID()
        {
            TubeSummaryInfo source = MakeSummary();
            // The copy constructor keeps the same UID, so both objects identify the same tube. The
            // audit record is its own object and is not shared with the source.
            TubeSummaryInfo copy = new TubeSummaryInfo(source);

            Assert.Equal(source.UID, copy.UID);
            Assert.Equal("Tube_001", copy.Name);
            Assert.Equal("tube_001.fcs", copy.FileName);
            Assert.True(copy.IsEmptyEvent);
            Assert.Equal(7, copy.CRCCode);
            Assert.Equal(source.DateTime, copy.DateTime);
            Assert.True(copy.IsRecord);
            Assert.Equal(TubeType.Import, copy.TubeType);
            Assert.Equal("S-9", copy.SampleNO);
            Assert.Equal(25.5f, copy.Volume);
            Assert.Equal(1500, copy.EventCount);
            Assert.Equal("FSC;SSC", copy.ParameterRelation);
            Assert.Equal(42, copy.ParameterTimeStamp);
            Assert.NotSame(source.AuditInfo, copy.AuditInfo);
        }

        [Fact]
        public void SavedAndLoaded_KeepsFieldsAndRebuildsTimeStampAndMissingParts()
        {
            TubeSummaryInfo source = MakeSummary();
            TubeSummaryInfo loaded = Saved.RoundTrip(source);

            Assert.Equal(source.UID, loaded.UID);
            Assert.Equal(source.DateTime, loaded.DateTime);
            Assert.Equal(25.5f, loaded.Volume);
            Assert.Equal(1500, loaded.EventCount);
            Assert.Equal("FSC;SSC", loaded.ParameterRelation);
            Assert.NotNull(loaded.AuditInfo);
            // A reloaded summary still reports setter changes through its time stamp.
            Assert.True(Saved.Moves(loaded, () => loaded.Name = "renamed"));

            // Records saved before the relation fields and the audit record existed.
            source.ParameterRelation = null;
            source.AuditInfo = null;
            // A null relation and a null audit record reload as an empty string, a stamp of 0 and
            // a fresh audit object.
            TubeSummaryInfo old = Saved.RoundTrip(source);
            Assert.Equal(string.Empty, old.ParameterRelation);
            Assert.Equal(0, old.ParameterTimeStamp);
            Assert.NotNull(old.AuditInfo);
        }
    }
}
