/*
 * Checks the analysis and review state of an audit record. Setting each part marks it done and
 * formats its time as yyyy-MM-dd HH:mm:ss, the partial copies move only their own part, and
 * clearing empties the names and times. Saving and loading keeps the times and the unset parts as
 * they were.
 */
using System;
using Xunit;

namespace VelbeFen.Tests
{
    public class AuditInfoTests
    {
        private static readonly DateTime Analysed = new DateTime(2020, 1, 2, 3, 4, 5);
        private static readonly DateTime Reviewed = new DateTime(2020, 1, 2, 6, 7, 8);

        private static AuditInfo MakeAudited()
        {
            AuditInfo info = new AuditInfo();
            info.SetAnalysisInfo("Ann", Analysed);
            info.SetReviewInfo("Rev", "checked", Reviewed);
            return info;
        }

        [Fact]
        public void SetClearAndCopy_DriveTheAnalysisAndReviewState()
        {
            AuditInfo info = MakeAudited();
            Assert.True(info.IsAnalysised);
            Assert.True(info.IsReviewed);
            Assert.Equal("2020-01-02 03:04:05", info.AnalysisTime);
            Assert.Equal("2020-01-02 06:07:08", info.ReviewTime);

            // CopyReviewInfo takes only the review part, so the fresh record stays unanalysed;
            // CopyAnalysisInfo below is the mirror case.
            AuditInfo review = new AuditInfo();
            review.CopyReviewInfo(info);
            Assert.True(review.IsReviewed);
            Assert.Equal("checked", review.ReviewComment);
            Assert.False(review.IsAnalysised);

            AuditInfo analysis = new AuditInfo();
            analysis.CopyAnalysisInfo(info);
            Assert.Equal("Ann", analysis.Analyser);
            Assert.True(analysis.IsAnalysised);
            Assert.False(analysis.IsReviewed);

            AuditInfo all = new AuditInfo();
            all.Copy(info);
            Assert.Equal(info.AnalysisTime, all.AnalysisTime);
            Assert.Equal(info.ReviewTime, all.ReviewTime);
            Assert.Equal("Rev", all.Reviewer);

            // Clearing turns both flags off and leaves empty strings, not null, in the time and
            // name fields.
            info.ClearAnalysisInfo();
            info.ClearReviewInfo();
            Assert.False(info.IsAnalysised);
            Assert.False(info.IsReviewed);
            Assert.Equal(string.Empty, info.AnalysisTime);
            Assert.Equal(string.Empty, info.Reviewer);

            // An analysis time of DateTime.MinValue counts as unset, so a name alone does not mark
            // the record analysed.
            info.SetAnalysisInfo("Ann", DateTime.MinValue);
            Assert.False(info.IsAnalysised);
        }

        [Fact]
        public void SavedAndLoaded_KeepsLocalTimesAndUnsetTimes()
        {
            AuditInfo info = new AuditInfo();
            info.SetAnalysisInfo("Ann", Analysed);

            AuditInfo loaded = Saved.RoundTrip(info);

            Assert.Equal("2020-01-02 03:04:05", loaded.AnalysisTime);
            // The original is asserted as well, so the save must leave its time and flags as they
            // were.
            Assert.Equal("2020-01-02 03:04:05", info.AnalysisTime);
            Assert.False(loaded.IsReviewed);
            Assert.False(info.IsReviewed);
        }
    }
}
