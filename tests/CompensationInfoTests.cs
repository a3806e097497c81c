/*
 * Exercises the compensation record through several paths: case-blind lookups by channel name, and
 * copies that realign a source's channels onto this object's channel order. It also covers the
 * tolerances of IsEqual, gain changes that rescale the matrix, and the selection, inversion and
 * caching done by AnalyzeCompensationInfo. The last tests check the transposed matrix and the
 * loading of saved data. MakeTarget and MakeSource give two records whose channels only partly
 * overlap and run in opposite order.
 */
using System.Collections.Generic;
using Compute;
using Xunit;

namespace VelbeFen.Tests
{
    public class CompensationInfoTests
    {
        private static CompensationInfo Make(string[] names, float[,] matrix)
        {
            CompensationInfo info = new CompensationInfo(new List<string>(names));
            info.CompensationMatrix = matrix;
            return info;
        }

        private static CompensationInfo MakeFourChannels()
        {
            return Make(new[] { "FITC-A", "PE-A", "ECD-A", "PC5.5-A" }, new float[,] {
                { 1f, 0.2333f, 0.253f, 0.23f },
                { 0.4f, 1f, 0.253f, 0.23f },
                { 0.4f, 0.3123f, 1f, 0.23f },
                { 0.43f, 0.313321f, 0.3f, 1f } });
        }

        // This object holds FITC, PE, APC; the source holds PE, FITC only.
        private static CompensationInfo MakeTarget()
        {
            CompensationInfo target = Make(new[] { "FITC", "PE", "APC" }, new float[,] {
                { 1f, 0.9f, 0.5f },
                { 0.9f, 1f, 0.6f },
                { 0.4f, 0.7f, 1f } });
            target.ArrayBackGroundValue = new[] { 1f, 2f, 3f };
            target.ArrayAutoFluoRadio = new[] { 0.1f, 0.2f, 0.3f };
            target.ArrayGain = new[] { 10, 20, 30 };
            return target;
        }

        private static CompensationInfo MakeSource()
        {
            CompensationInfo source = Make(new[] { "PE", "FITC" }, new float[,] {
                { 1f, 0.3f },
                { 0.2f, 1f } });
            source.ArrayBackGroundValue = new[] { 50f, 40f };
            source.ArrayAutoFluoRadio = new[] { 0.5f, 0.4f };
            source.ArrayGain = new[] { 500, 400 };
            return source;
        }

        [Fact]
        public void LookUps_GoByNameIgnoringCase_AndUnknownNamesGiveZero()
        {
            CompensationInfo info = MakeFourChannels();
            info.ArrayBackGroundValue[1] = 12.5f;
            info.ArrayAutoFluoRadio[1] = 0.25f;
            info.ArrayGain[1] = 640;

            // Find reads the row of the first name and the column of the second, ignoring case.
            // FITC-A, PE-A gives [0,1] = 0.2333, and PC5.5-A, FITC-A gives [3,0] = 0.43.
            Assert.Equal(0.2333, info.Find("FITC-A", "PE-A"));
            Assert.Equal(0.43, info.Find("PC5.5-A", "FITC-A"));
            Assert.Equal(0.2333, info.Find("fitc-a", "pe-A"));
            // A name not in the list gives 0 from every lookup, even on the diagonal, and -1 from
            // FindChannelIdx.
            Assert.Equal(0.0, info.Find("APC-A", "APC-A"));
            Assert.Equal(2, info.FindChannelIdx("ecd-a"));
            Assert.Equal(-1, info.FindChannelIdx("APC-A"));
            Assert.True(info.IsMatrixContainChannelName("PE-A"));
            Assert.Equal(12.5f, info.FindBackground("PE-A"));
            Assert.Equal(0.25f, info.FindAutoFluoRadio("PE-A"));
            Assert.Equal(640, info.FindGain("PE-A"));
            Assert.Equal(0f, info.FindBackground("APC-A"));
            Assert.Equal(0f, info.FindAutoFluoRadio("APC-A"));
            Assert.Equal(0, info.FindGain("APC-A"));

            // UpdateCompensationMatrix rounds entries to the given number of decimals: 0.2333
            // becomes 0.23 and 0.313321 becomes 0.31.
            info.UpdateCompensationMatrix(2);
            Assert.Equal(0.23f, info.CompensationMatrix[0, 1]);
            Assert.Equal(0.31f, info.CompensationMatrix[3, 1]);

            // SetToUnitMatrix resets the matrix to the identity but leaves the gains alone, so
            // PE-A still reads 640.
            info.SetToUnitMatrix();
            Assert.Equal(1f, info.CompensationMatrix[2, 2]);
            Assert.Equal(0f, info.CompensationMatrix[3, 0]);
            Assert.Equal(640, info.FindGain("PE-A"));
        }

        [Fact]
        public void Copy_TakesAllWithoutSharing_AndCopyMatrixExistRealignsByName()
        {
            CompensationInfo source = MakeSource();
            // The copy constructor copies the arrays instead of sharing them, so later edits to
            // the source's matrix and gains do not reach the copy.
            CompensationInfo copy = new CompensationInfo(source);
            source.CompensationMatrix[0, 1] = 0.9f;
            source.ArrayGain[0] = 1;
            Assert.Equal(new[] { "PE", "FITC" }, copy.ArrayChannelName);
            Assert.Equal(0.3f, copy.CompensationMatrix[0, 1]);
            Assert.Equal(new[] { 500, 400 }, copy.ArrayGain);
            Assert.Equal(new[] { 50f, 40f }, copy.ArrayBackGroundValue);

            CompensationInfo target = MakeTarget();
            // CopyMatrix_Exist matches channels by name, not position. The source's Find(FITC, PE)
            // = 0.2 lands in target [0,1], and Find(PE, FITC) = 0.3 lands in [1,0]. With the
            // default argument, APC's row and column drop to the identity while its background and
            // ratio keep 3 and 0.3; the gains stay 10, 20, 30.
            Assert.True(Saved.Moves(target, () => target.CopyMatrix_Exist(MakeSource())));
            Assert.Equal(new float[,] { { 1f, 0.2f, 0f }, { 0.3f, 1f, 0f }, { 0f, 0f, 1f } }, target.CompensationMatrix);
            Assert.Equal(new[] { 40f, 50f, 3f }, target.ArrayBackGroundValue);
            Assert.Equal(new[] { 0.4f, 0.5f, 0.3f }, target.ArrayAutoFluoRadio);
            Assert.Equal(new[] { 10, 20, 30 }, target.ArrayGain);

            target = MakeTarget();
            // Passing false keeps the target's own entries for the channel the source lacks, so
            // 0.5, 0.6, 0.4 and 0.7 survive.
            target.CopyMatrix_Exist(MakeSource(), false);
            Assert.Equal(new float[,] { { 1f, 0.2f, 0.5f }, { 0.3f, 1f, 0.6f }, { 0.4f, 0.7f, 1f } }, target.CompensationMatrix);
            Assert.Equal(new[] { 40f, 50f, 3f }, target.ArrayBackGroundValue);

            target = MakeTarget();
            // Passing true clears that channel in the matrix and also zeroes its background and
            // ratio.
            target.CopyMatrix_Exist(MakeSource(), true);
            Assert.Equal(new float[,] { { 1f, 0.2f, 0f }, { 0.3f, 1f, 0f }, { 0f, 0f, 1f } }, target.CompensationMatrix);
            Assert.Equal(new[] { 40f, 50f, 0f }, target.ArrayBackGroundValue);
            Assert.Equal(new[] { 0.4f, 0.5f, 0f }, target.ArrayAutoFluoRadio);
            Assert.Equal(new[] { 10, 20, 30 }, target.ArrayGain);
        }

        [Fact]
        public void CopyExist_RealignsLikeCopyMatrixExist_AndTakesGain()
        {
            CompensationInfo target = MakeTarget();
            // Copy_Exist realigns the same way and also takes gains by name (FITC 400, PE 500),
            // while APC keeps 30 even when its other values are cleared.
            Assert.True(Saved.Moves(target, () => target.Copy_Exist(MakeSource())));
            Assert.Equal(new float[,] { { 1f, 0.2f, 0f }, { 0.3f, 1f, 0f }, { 0f, 0f, 1f } }, target.CompensationMatrix);
            Assert.Equal(new[] { 400, 500, 30 }, target.ArrayGain);

            target = MakeTarget();
            target.Copy_Exist(MakeSource(), false);
            Assert.Equal(new float[,] { { 1f, 0.2f, 0.5f }, { 0.3f, 1f, 0.6f }, { 0.4f, 0.7f, 1f } }, target.CompensationMatrix);
            Assert.Equal(new[] { 400, 500, 30 }, target.ArrayGain);

            target = MakeTarget();
            target.Copy_Exist(MakeSource(), true);
            Assert.Equal(new float[,] { { 1f, 0.2f, 0f }, { 0.3f, 1f, 0f }, { 0f, 0f, 1f } }, target.CompensationMatrix);
            Assert.Equal(new[] { 40f, 50f, 0f }, target.ArrayBackGroundValue);
            Assert.Equal(new[] { 400, 500, 30 }, target.ArrayGain);
        }

        [Fact]
        public void IsEqual_ComparesToItsPrecisions_AndCheckMatrixMindsOrder()
        {
            CompensationInfo a = MakeSource();
            CompensationInfo b = new CompensationInfo(a);
            Assert.True(a.IsEqual(b));

            // IsEqual tolerates a ratio change of 0.001 and a matrix change of 0.00001, ignores
            // backgrounds and compares names without case. A ratio off by 0.021, a gain off by 1,
            // a matrix entry off by 0.001, another name or another channel count each make it
            // false.
            b.ArrayAutoFluoRadio[0] += 0.001f;
            b.CompensationMatrix[0, 1] += 0.00001f;
            b.ArrayBackGroundValue[0] = 99f;
            b.ArrayChannelName[1] = "fitc";
            Assert.True(a.IsEqual(b));

            b.ArrayAutoFluoRadio[0] += 0.02f;
            Assert.False(a.IsEqual(b));
            b = new CompensationInfo(a);
            b.ArrayGain[1] = 401;
            Assert.False(a.IsEqual(b));
            b = new CompensationInfo(a);
            b.CompensationMatrix[1, 0] += 0.001f;
            Assert.False(a.IsEqual(b));
            b = new CompensationInfo(a);
            b.ArrayChannelName[0] = "APC";
            Assert.False(a.IsEqual(b));
            Assert.False(a.IsEqual(MakeTarget()));

            // CheckMatrix needs the same names, case aside, in the same order and number.
            Assert.True(a.CheckMatrix(new List<string> { "pe", "FITC" }));
            Assert.False(a.CheckMatrix(new List<string> { "FITC", "PE" }));
            Assert.False(a.CheckMatrix(new List<string> { "PE" }));
        }

        [Fact]
        public void SetGainAndUpdateCompensation_ScalesColumnAndRowByOldOverNewGain()
        {
            CompensationInfo info = MakeTarget();
            // With PE going from gain 800 to 400, PE's column is multiplied by 800 / 400 = 2 (0.9
            // to 1.8, 0.7 to 1.4). Its row is multiplied by 400 / 800 = 0.5 (0.9 to 0.45, 0.6 to
            // 0.3), while the diagonal stays 1.
            info.ArrayGain[1] = 800;

            info.SetGainAndUpdateCompensation("PE", 400);
            Assert.Equal(new float[,] { { 1f, 1.8f, 0.5f }, { 0.45f, 1f, 0.3f }, { 0.4f, 1.4f, 1f } }, info.CompensationMatrix);
            Assert.Equal(400, info.FindGain("PE"));

            // A gain of 0 is stored as 1, so the column entry 1.8 scales by 400 / 1 to 720.
            info.SetGainAndUpdateCompensation("PE", 0);
            Assert.Equal(1, info.FindGain("PE"));
            Assert.Equal(720f, info.CompensationMatrix[0, 1]);

            info.SetGainAndUpdateCompensation("APC-A", 5);
            Assert.Equal(new[] { 10, 1, 30 }, info.ArrayGain);
        }

        [Fact]
        public void AnalyzeCompensationInfo_SelectsSpilledChannels_AndInvertsTheirMatrix()
        {
            CompensationInfo info = Make(new[] { "FITC", "PE", "APC" }, new float[,] {
                { 1f, 0.2f, 0f },
                { 0.1f, 1f, 0f },
                { 0f, 0f, 1f } });
            info.ArrayAutoFluoRadio = new[] { 0.5f, 0.25f, 0.75f };
            info.ArrayGain = new[] { 800, 400, 600 };
            info.ArrayBackGroundValue = new[] { 9f, 9f, 9f };

            List<string> names = null;
            Matrix matrix = null;
            VListFloat backgrounds = null;
            info.AnalyzeCompensationInfo(ref names, ref matrix, ref backgrounds);

            Assert.Equal(new[] { "FITC", "PE" }, names);
            Assert.Equal(2, backgrounds.Count);
            // Backgrounds are ratio times gain: 0.5 × 800 = 400 and 0.25 × 400 = 100. The stored
            // background values of 9 play no part.
            Assert.Equal(400f, backgrounds[0]);
            Assert.Equal(100f, backgrounds[1]);
            // The expected entries are the selected block's entries divided by 1 − 0.2 × 0.1 =
            // 0.98: 1 / 0.98 = 1.0204, 0.2 / 0.98 = 0.2041 and 0.1 / 0.98 = 0.1020.
            Assert.Equal(1.0204, matrix[0, 0], 4);
            Assert.Equal(0.2041, matrix[0, 1], 4);
            Assert.Equal(0.1020, matrix[1, 0], 4);
            Assert.Equal(1.0204, matrix[1, 1], 4);

            // The cache is handed out until CalcCompensationData refreshes the same lists.
            info.CompensationMatrix = new float[,] { { 1f, 1f, 0f }, { 1f, 1f, 0f }, { 0f, 0f, 1f } };
            List<string> cachedNames = null;
            // The first call's results are cached, so even with a new matrix and a null names
            // argument the old inverse comes back.
            info.AnalyzeCompensationInfo(ref cachedNames, ref matrix, ref backgrounds);
            Assert.Equal(0.2041, matrix[0, 1], 4);

            info.CalcCompensationData();
            info.AnalyzeCompensationInfo(ref names, ref matrix, ref backgrounds);
            // CalcCompensationData refreshes the cached objects in place, so the names list handed
            // out earlier is the very list returned now.
            Assert.Same(cachedNames, names);
            // The new block of all ones has determinant 0, and its raw entries come back in place
            // of an inverse.
            Assert.Equal(1.0, matrix[0, 1]);
            Assert.Equal(1.0, matrix[1, 0]);
            Assert.Equal(1.0, matrix[0, 0]);

            // A lone spill of 0.00004 is too small to select any channel, so the names and
            // backgrounds come back empty.
            info.CompensationMatrix = new float[,] { { 1f, 0f, 0.00004f }, { 0f, 1f, 0f }, { 0f, 0f, 1f } };
            info.CalcCompensationData();
            info.AnalyzeCompensationInfo(ref names, ref matrix, ref backgrounds);
            Assert.Empty(names);
            Assert.Equal(0, backgrounds.Count);
            Assert.Equal(0.0, matrix[0, 0]);
        }

        [Fact]
        public void GetCompensationMatrix_IsTransposedRoundedWithUnitDiagonal()
        {
            CompensationInfo info = Make(new[] { "FITC", "PE" }, new float[,] {
                { 0.9f, 0.23334f },
                { 0.1f, 1f } });

            Matrix m = info.GetCompensationMatrix();

            // The result is transposed and rounded to four decimals: source [0,1] = 0.23334
            // appears at [1,0] as 0.2333. The diagonal reads 1 although the source held 0.9, and a
            // record with no channels gives null.
            Assert.Equal(0.2333, m[1, 0]);
            Assert.Equal(0.1, m[0, 1]);
            Assert.Equal(1.0, m[0, 0]);
            Assert.Null(new CompensationInfo(0).GetCompensationMatrix());
        }

        [Fact]
        public void SavedAndLoaded_KeepsChannels_AndOldDataGetsGain800AndZeros()
        {
            CompensationInfo source = MakeTarget();
            CompensationInfo loaded = Saved.RoundTrip(source);

            Assert.True(source.IsEqual(loaded));
            Assert.Equal(new[] { 1f, 2f, 3f }, loaded.ArrayBackGroundValue);
            Assert.NotNull(loaded.TimeStamp);
            List<string> names = null;
            Matrix matrix = null;
            VListFloat backgrounds = null;
            loaded.AnalyzeCompensationInfo(ref names, ref matrix, ref backgrounds);
            Assert.Equal(3, names.Count);

            // Data saved without gain, background and ratio arrays loads with gain 800 and zeros
            // for each channel.
            source.ArrayGain = null;
            source.ArrayBackGroundValue = null;
            source.ArrayAutoFluoRadio = null;
            CompensationInfo old = Saved.RoundTrip(source);
            Assert.Equal(new[] { 800, 800, 800 }, old.ArrayGain);
            Assert.Equal(new[] { 0f, 0f, 0f }, old.ArrayBackGroundValue);
            Assert.Equal(new[] { 0f, 0f, 0f }, old.ArrayAutoFluoRadio);
        }
    }
}
