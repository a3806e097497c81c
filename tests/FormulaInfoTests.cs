/*
 * Checks reading a formula of the form (A op B) op constant. Names may be one or two words,
 * operators map to OperatorType values, and ToString writes the same text back. Text lacking an
 * operator or constant, with an unknown operator or with a third name makes ConvertFromString
 * return false.
 */
using Xunit;

namespace VelbeFen.Tests
{
    public class FormulaInfoTests
    {
        [Fact]
        public void ConvertFromString_ReadsOneAndTwoWordNames_AndToStringWritesThemBack()
        {
            FormulaInfo formula = new FormulaInfo();

            // ConstNumber is kept as text, here "2", and ToString rebuilds the formula from the
            // parsed parts with single spaces.
            Assert.True(formula.ConvertFromString("(FSC + SSC) * 2"));
            Assert.Equal("FSC", formula.SignalNameA);
            Assert.Equal(OperatorType.ADD, formula.OperatorAB);
            Assert.Equal("SSC", formula.SignalNameB);
            Assert.Equal(OperatorType.MUL, formula.OperatorC);
            Assert.Equal("2", formula.ConstNumber);
            Assert.Equal("(FSC + SSC) * 2", formula.ToString());

            Assert.True(formula.ConvertFromString("(FSC H + SSC H) / 3"));
            Assert.Equal("FSC H", formula.SignalNameA);
            Assert.Equal("SSC H", formula.SignalNameB);
            Assert.Equal(OperatorType.DIV, formula.OperatorC);
            Assert.Equal("(FSC H + SSC H) / 3", formula.ToString());

            // A hyphenated name keeps only the part after its hyphen, so FSC-Width becomes Width.
            Assert.True(formula.ConvertFromString("(FSC-Width - SSC A) * 4"));
            Assert.Equal("Width", formula.SignalNameA);
            Assert.Equal(OperatorType.SUB, formula.OperatorAB);
        }

        [Theory]
        [InlineData("")]
        [InlineData("(FSC SSC) * 2")]
        [InlineData("(FSC + SSC) *")]
        [InlineData("(FSC H + SSC H) *")]
        [InlineData("(FSC ^ SSC) * 2")]
        [InlineData("(FSC H + SSC H) 2")]
        [InlineData("(FSC + SSC + APC) * 2")]
        public void ConvertFromString_RejectsAMissingOperatorOrConstant(string text)
        {
            Assert.False(new FormulaInfo().ConvertFromString(text));
        }
    }
}
