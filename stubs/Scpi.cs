// Stand-in for the analyzer host's SCPI parser: the mode registers its commands here and the host
// executes lines against them. Not the host's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Agilent.SA.Types;

namespace Xsa.Measurement.Core
{
    public class ScpiExtender
    {
        private readonly List<Tuple<Regex, object, bool>> m_nodes = new List<Tuple<Regex, object, bool>>();

        public void SetScpiCommand(IParameter target, string header)
        {
            SetScpiAlias(target, header, true, false);
        }

        public void SetScpiQuery(IParameter target, string header)
        {
            SetScpiAlias(target, header, false, true);
        }

        public void SetScpiAlias(IParameter target, string header, bool command, bool query)
        {
            if (command)
            {
                Add(header, target, false);
            }
            if (query)
            {
                Add(header, target, true);
            }
        }

        public void SetImmediateActionCommand(ImmediateAction action, string header)
        {
            Add(header, action, false);
        }

        /// <summary>
        /// Runs one line: a query answers the value, a command sets it or runs the action. Each node
        /// matches in its long or short form, whatever the case, and [...] nodes may be left out.
        /// </summary>
        public string Execute(string line)
        {
            // SCPI lets one line carry several commands joined by semicolons, but this stub does
            // not split such a line: it takes everything before the first space as the header and
            // everything after it as one argument.
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            bool query = parts[0].EndsWith("?");
            string header = parts[0].TrimEnd('?');
            header = header.StartsWith(":") ? header : ":" + header;
            Tuple<Regex, object, bool> node = m_nodes.FirstOrDefault(n => n.Item3 == query && n.Item1.IsMatch(header));
            if (node == null)
            {
                throw new ArgumentException("Undefined header: " + parts[0]);
            }
            if (node.Item2 is ImmediateAction action)
            {
                action.Execute();
                return null;
            }
            IParameter target = (IParameter)node.Item2;
            if (query)
            {
                return target.Format();
            }
            target.Writable().Parse(parts.Length > 1 ? parts[1] : null);
            return null;
        }

        /// <summary>The short form of a SCPI word is its capitals and digits.</summary>
        public static string ShortForm(string word)
        {
            return new string(word.Where(c => char.IsUpper(c) || char.IsDigit(c)).ToArray());
        }

        public static bool Matches(string text, string word)
        {
            return string.Equals(text, word, StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, ShortForm(word), StringComparison.OrdinalIgnoreCase);
        }

        private void Add(string header, object target, bool query)
        {
            StringBuilder pattern = new StringBuilder("^");
            foreach (Match node in Regex.Matches(header, @"(\[?):?(\w+)\]?"))
            {
                string word = node.Groups[2].Value;
                pattern.Append("(?::(?:" + word + "|" + ShortForm(word) + "))" + (node.Groups[1].Value == "[" ? "?" : ""));
            }
            m_nodes.Add(Tuple.Create(new Regex(pattern + "$", RegexOptions.IgnoreCase), target, query));
        }
    }
}

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>The host's SCPI tree; the host's own nodes are not rebuilt here.</summary>
    public class ScpiTree
    {
    }
}

namespace Keysight.SA.InstConfInterfaces
{
    /// <summary>SCPI headers of the host's shared settings, each the one its name abbreviates.</summary>
    public static class ScpiStrings
    {
        public const string SensFreqCent = "[:SENSe]:FREQuency:CENTer";
        public const string SensFreqCentStep = SensFreqCent + ":STEP[:INCRement]";
        public const string SensFreqCentStepAuto = SensFreqCent + ":STEP:AUTO";
        private const string Trig = ":TRIGger[:SEQuence]";
        public const string TrigSeqVidLev = Trig + ":VIDeo:LEVel";
        public const string TrigSeqVidSlop = Trig + ":VIDeo:SLOPe";
        public const string TrigSeqVidDel = Trig + ":VIDeo:DELay";
        public const string TrigSeqVidDelStat = TrigSeqVidDel + ":STATe";
        public const string TrigSeqLineSlop = Trig + ":LINE:SLOPe";
        public const string TrigSeqLineDel = Trig + ":LINE:DELay";
        public const string TrigSeqLineDelStat = TrigSeqLineDel + ":STATe";
        public const string TrigSeqExtLev = Trig + ":EXTernal:LEVel";
        public const string TrigSeqExtSlop = Trig + ":EXTernal:SLOPe";
        public const string TrigSeqExtDel = Trig + ":EXTernal:DELay";
        public const string TrigSeqExtDelStat = TrigSeqExtDel + ":STATe";
        public const string TrigSeqExtDelComp = TrigSeqExtDel + ":COMPensation";
        public const string TrigSeqRfbLevAbs = Trig + ":RFBurst:LEVel:ABSolute";
        public const string TrigSeqRfbLevType = Trig + ":RFBurst:LEVel:TYPE";
        public const string TrigSeqRfbLevRel = Trig + ":RFBurst:LEVel:RELative";
        public const string TrigSeqRfbSlop = Trig + ":RFBurst:SLOPe";
        public const string TrigSeqRfbDel = Trig + ":RFBurst:DELay";
        public const string TrigSeqRfbDelStat = TrigSeqRfbDel + ":STATe";
        public const string TrigSeqRfbDelComp = TrigSeqRfbDel + ":COMPensation";
        public const string TrigSeqRfbFselStat = Trig + ":RFBurst:FSELective[:STATe]";
        public const string TrigSeqFramPer = Trig + ":FRAMe:PERiod";
        public const string TrigSeqFramAdj = Trig + ":FRAMe:ADJust";
        public const string TrigSeqFramOffs = Trig + ":FRAMe:OFFSet";
        public const string TrigSeqFramOffsDispRes = TrigSeqFramOffs + ":DISPlay:RESet";
        public const string TrigSeqFramSync = Trig + ":FRAMe:SYNC";
        public const string TrigSeqFramSyncHold = TrigSeqFramSync + ":HOLDoff";
        public const string TrigSeqFramSyncHoldStat = TrigSeqFramSyncHold + ":STATe";
        public const string TrigSeqFramDel = Trig + ":FRAMe:DELay";
        public const string TrigSeqFramDelStat = TrigSeqFramDel + ":STATe";
        public const string TrigSeqProtEvtDel = Trig + ":PROTocol:EVENt:DELay";
        public const string TrigSeqProtEvtDelStat = TrigSeqProtEvtDel + ":STATe";
        public const string TrigSeqProtChDetDel = Trig + ":PROTocol:CHDetection:DELay";
        public const string TrigSeqProtChDetDelStat = TrigSeqProtChDetDel + ":STATe";
        public const string TrigSeqProtFrameDel = Trig + ":PROTocol:FRAMe:DELay";
        public const string TrigSeqProtFrameDelStat = TrigSeqProtFrameDel + ":STATe";
        public const string TrigSeqAtrTime = Trig + ":ATRigger";
        public const string TrigSeqAtrStat = TrigSeqAtrTime + ":STATe";
        public const string TrigSeqHold = Trig + ":HOLDoff";
        public const string TrigSeqHoldStat = TrigSeqHold + ":STATe";
        public const string TrigSeqHoldType = TrigSeqHold + ":TYPE";
        private const string PowRf = "[:SENSe]:POWer[:RF]";
        public const string SensPowRfAtt = PowRf + ":ATTenuation";
        public const string SensPowRfAttAuto = SensPowRfAtt + ":AUTO";
        public const string SensPowRfAttStep = SensPowRfAtt + ":STEP[:INCRement]";
        public const string SensPowRfEatt = PowRf + ":EATTenuation";
        public const string SensPowRfEattStat = SensPowRfEatt + ":STATe";
        public const string SensPowRfRangOptAtt = PowRf + ":RANGe:OPTimize:ATTenuation";
        public const string SensPowRfRangAuto = PowRf + ":RANGe:AUTO";
        public const string SensPowRfRange = PowRf + ":RANGe";
        public const string SensPowRfRangeMixOffset = PowRf + ":RANGe:MIXer:OFFSet";
        public const string SensPowRfGainStat = PowRf + ":GAIN[:STATe]";
        public const string SensPowRfGainBand = PowRf + ":GAIN:BAND";
        public const string SensPowRfPadj = PowRf + ":PADJust";
        public const string SensPowRfPcen = PowRf + ":PCENter";
        public const string ServPowFeGain = ":SERVice:POWer:FEGain";
        public const string ServPowFeGainMode = ServPowFeGain + ":MODE";
    }
}
