/*
 * Specifies by example how StringToConditionConverter.ConvertToCondition parses text of the form
 * condition --> result. Empty text, null and text without the arrow yield null. Otherwise the
 * returned object exposes the result text through TrueConditionResult.Value and evaluates the
 * condition with IsTrue, where the word value stands for the argument passed in. Comparisons cover
 * >, <, =, <>, <= and >=, and they may compare literals with each other or with value. && joins
 * several comparisons that must all hold.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using paravili.Steps;

namespace Tests.Basics.Steps
{
    [TestClass]
    public class TestStringToConditionConverter
    {
        [TestMethod]
        public void TestParseEmptyConditionIsNull()
        {
            var converter = new StringToConditionConverter();
            var data = string.Empty;
            var result = converter.ConvertToCondition(data);
            Assert.IsNull(result);
        }

        [TestMethod]
        public void TestParseNullConditionIsNull()
        {
            var converter = new StringToConditionConverter();
            string data = null;
            var result = converter.ConvertToCondition(data);
            Assert.IsNull(result);
        }


        [TestMethod]
        public void TestParseConditionWithResultWithSpace()
        {
            // A missing condition still yields an object, and the result text is trimmed, so "-->
            // Good" and "-->Good" both give Good.
            var converter = new StringToConditionConverter();
            var data = "--> Good";
            var result = converter.ConvertToCondition(data);
            Assert.IsTrue(result.TrueConditionResult.Value == "Good");
        }


        [TestMethod]
        public void TestParseConditionWithResultWithoutSpace()
        {
            var converter = new StringToConditionConverter();
            var data = "-->Good";
            var result = converter.ConvertToCondition(data);
            Assert.IsTrue(result.TrueConditionResult.Value == "Good");
        }

        [TestMethod]
        public void TestParseConditionWithNoResult()
        {
            var converter = new StringToConditionConverter();
            // Text without an arrow has no result part and is rejected with null.
            var data = "value > 50";
            var result = converter.ConvertToCondition(data);
            Assert.IsNull(result);
        }

        [TestMethod]
        public void TestParse50Bigger20ConditionWithResult()
        {
            var converter = new StringToConditionConverter();
            // Both sides are literals, so 50 > 20 holds whatever argument IsTrue receives.
            var data = "50 > 20 --> True";
            var result = converter.ConvertToCondition(data);
            Assert.IsTrue(result.IsTrue(10));
        }

        [TestMethod]
        public void TestParse50BiggerValueConditionTrueWithResult()
        {
            var converter = new StringToConditionConverter();
            var data = "50 > value --> True";
            var result = converter.ConvertToCondition(data);
            Assert.IsTrue(result.IsTrue(10));
        }

        [TestMethod]
        public void TestParse50BiggerValueConditionFalseWithResult()
        {
            var converter = new StringToConditionConverter();
            // Same condition with argument 50: 50 > 50 is false, so > is strict.
            var data = "50 > value --> True";
            var result = converter.ConvertToCondition(data);
            Assert.IsFalse(result.IsTrue(50));
        }

        [TestMethod]
        public void TestParseValueEqualValueConditionFalseWithResult()
        {
            var converter = new StringToConditionConverter();
            // value = value compares the argument with itself and holds for any number, here 50.
            var data = "value = value --> True";
            var result = converter.ConvertToCondition(data);
            Assert.IsTrue(result.IsTrue(50));
        }
        [TestMethod]
        public void TestParse20NotEqual50ConditionFalseWithResult()
        {
            var converter = new StringToConditionConverter();
            var data = "20 <> 50 --> True";
            var result = converter.ConvertToCondition(data);
            Assert.IsTrue(result.IsTrue(50));
        }

        [TestMethod]
        public void TestParse20SmallerEqualAs50()
        {
            var converter = new StringToConditionConverter();
            var data = "20 <= 50 --> True";
            var result = converter.ConvertToCondition(data);
            Assert.IsTrue(result.IsTrue(50));
        }

        [TestMethod]
        public void TestParse20GreaterEqualAs50()
        {
            var converter = new StringToConditionConverter();
            // 20 >= 50 is false for any argument, so IsTrue returns false even though the
            // condition never uses the argument.
            var data = "20 >= 50 --> True";
            var result = converter.ConvertToCondition(data);
            Assert.IsFalse(result.IsTrue(50));
        }

        [TestMethod]
        public void TestParseMultipleCondition1()
        {
            var converter = new StringToConditionConverter();
            // No space precedes the arrow; with 60, both 60 >= 50 and 60 < 70 hold.
            var data = "value >= 50 && value < 70--> True";
            var result = converter.ConvertToCondition(data);
            Assert.IsTrue(result.IsTrue(60));
        }

        [TestMethod]
        public void TestParseMultipleCondition2()
        {
            var converter = new StringToConditionConverter();
            var data = "value >= 50 && value < 70--> True";
            var result = converter.ConvertToCondition(data);
            // With 70 the second comparison, 70 < 70, fails, so the whole && chain fails.
            Assert.IsFalse(result.IsTrue(70));
        }

        [TestMethod]
        public void TestParseMultipleCondition3()
        {
            var converter = new StringToConditionConverter();
            var data = "value >= 50 && value < 70 && value <= 60 --> True";
            var result = converter.ConvertToCondition(data);
            Assert.IsTrue(result.IsTrue(60));
        }

        [TestMethod]
        public void TestParseMultipleCondition4()
        {
            var converter = new StringToConditionConverter();
            // With 50 the first comparison, 50 <> 50, is false, so the chain fails even though 50
            // < 70 and 50 <= 60 hold.
            var data = "value <> 50 && value < 70 && value <= 60 --> True";
            var result = converter.ConvertToCondition(data);
            Assert.IsFalse(result.IsTrue(50));
        }

        [TestMethod]
        public void TestParseMultipleCondition5()
        {
            var converter = new StringToConditionConverter();
            // The result text may contain spaces; with 3, both 3 > 0 and 3 <= 20 hold.
            var data = "value > 0 && value <= 20 --> Anna ist da";
            var result = converter.ConvertToCondition(data);
            Assert.IsTrue(result.IsTrue(3));
        }


    }
}
