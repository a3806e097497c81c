/*
 * The library's example: builds a tube with two event sections, a three-channel compensation, a
 * custom-signal formula and an FCS append record, copies the tube, and prints what each step
 * returned.
 */
using System;
using System.Collections.Generic;
using Compute;
using VelbeFen;

namespace VelbeFen.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            // A tube with two recorded event sections
            TubeInfo tube = new TubeInfo();
            tube.Name = "Tube_001";
            // Each section is built for 8 signals with room for 1000 events, but holds none until
            // Count is set. So the tube's EventCount becomes 1000 + 500 = 1500 and its Capacity
            // 1000 + 1000 = 2000.
            EventSection first = new EventSection(8, 1000);
            first.Count = 1000;
            EventSection second = new EventSection(8, 1000);
            second.Count = 500;
            tube.ListEventSection.Add(first);
            tube.ListEventSection.Add(second);
            tube.Volume = 25.0f;
            // Concentration is only refreshed by this call, so it must come after the sections and
            // Volume are in place. The tube tests expect 50000 events over volume 25 to give 2000,
            // so this tube gets 1500 / 25 = 60.
            tube.CalcConcentration();
            Console.WriteLine("Tube {0}: EventCount {1}, Capacity {2}, Volume {3}, Concentration {4}",
                tube.Name, tube.EventCount, tube.Capacity, tube.Volume, tube.Concentration);

            // A three-channel compensation with spillover between FITC and PE
            CompensationInfo comp = new CompensationInfo(new List<string> { "FITC-A", "PE-A", "APC-A" });
            // The off-diagonal entries mark spillover between FITC and PE. APC gets none, so
            // AnalyzeCompensationInfo leaves it out and the loops below run over two channels.
            comp.CompensationMatrix[0, 1] = 0.2f;
            comp.CompensationMatrix[1, 0] = 0.1f;
            // Only FITC gets a ratio and a gain, so its background comes out as 0.5 × 800 = 400,
            // the product the analysis test checks.
            comp.ArrayAutoFluoRadio[0] = 0.5f;
            comp.ArrayGain[0] = 800;
            // The three outputs start as null and are filled through the ref parameters with the
            // selected channel names, their matrix and one background per name.
            List<string> listChannelName = null;
            Matrix matrix = null;
            VListFloat listBackGround = null;
            comp.AnalyzeCompensationInfo(ref listChannelName, ref matrix, ref listBackGround);
            Console.WriteLine("Compensation channels: {0}", string.Join(", ", listChannelName));
            for (int i = 0; i < listChannelName.Count; i++)
            {
                string row = string.Empty;
                for (int j = 0; j < listChannelName.Count; j++)
                {
                    row += matrix[i, j].ToString("F4") + " ";
                }
                Console.WriteLine("  {0,-8} background {1,8:F2}  row {2}", listChannelName[i], listBackGround[i], row);
            }

            // A custom-signal formula
            FormulaInfo formula = new FormulaInfo();
            bool parsed = formula.ConvertFromString("(FSC H + SSC H) / 3");
            Console.WriteLine("Formula parsed {0}: A \"{1}\" {2} B \"{3}\", {4} {5}; written back \"{6}\"",
                parsed, formula.SignalNameA, formula.OperatorAB, formula.SignalNameB,
                formula.OperatorC, formula.ConstNumber, formula.ToString());

            // An FCS append record, written and read back
            AppendInfo append = new AppendInfo(new DateTime(2017, 11, 8, 17, 50, 41), 12.345f);
            string appendText = append.ToString();
            AppendInfo appendRead = new AppendInfo(appendText);
            tube.ListAppendHistory.Add(append);
            Console.WriteLine("Append \"{0}\" read back: begin {1:yyyy-MM-dd HH:mm:ss}, duration {2:F3} s",
                appendText, appendRead.BeginTime, appendRead.DurationTime);

            // Copies of the tube with and without its data
            TubeInfo withData = new TubeInfo();
            withData.Copy(tube, true);
            TubeInfo withoutData = new TubeInfo();
            withoutData.Copy(tube, false);
            // The copy with data carries the event sections, the append record and the
            // concentration of 60 without a new CalcConcentration. The copy without data reports
            // no events and no append records.
            Console.WriteLine("Copy with data: {0}, EventCount {1}, Concentration {2}, append records {3}",
                withData.Name, withData.EventCount, withData.Concentration, withData.ListAppendHistory.Count);
            Console.WriteLine("Copy without data: {0}, EventCount {1}, Concentration {2}, append records {3}",
                withoutData.Name, withoutData.EventCount, withoutData.Concentration, withoutData.ListAppendHistory.Count);
        }
    }
}
