/*
 * Covers the helper types the simulation builds on: interned StaticString with comparisons and XML
 * serialization, stream compression, XPath node creation, SplitFast, BitField, Range,
 * BezierSpline, Timer, the Coroutine runner and the FMOD factory call. Timer and Coroutine read
 * the static Time.deltaTime, so each test sets it before it matters.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

public class UtilityTests
{
    [Fact]
    public void StaticStringInternsComparesConvertsAndRoundTripsXml()
    {
        StaticString zeta = new StaticString("UtilityTests.Zeta");
        // A plain string converts implicitly to StaticString.
        StaticString alpha = "UtilityTests.Alpha";

        Assert.True(zeta == new StaticString("UtilityTests.Zeta"));
        Assert.True(zeta.Equals("UtilityTests.Zeta"));
        Assert.False(zeta.Equals("UtilityTests.Alpha"));
        // A null string gives Empty, and a null StaticString converts to the empty string.
        Assert.True(new StaticString((string)null) == StaticString.Empty);
        Assert.Equal(string.Empty, (string)(StaticString)null);
        // Compare orders by text, CompareTo by first sighting.
        Assert.True(StaticString.Compare(zeta, alpha) > 0);
        Assert.True(zeta.CompareTo(alpha) < 0);

        XmlSerializer serializer = new XmlSerializer(typeof(StaticString));
        StringWriter writer = new StringWriter();
        serializer.Serialize(writer, zeta);
        Assert.Contains(">UtilityTests.Zeta<", writer.ToString());
        Assert.True((StaticString)serializer.Deserialize(new StringReader(writer.ToString())) == zeta);
        // An empty element reads back as Empty.
        Assert.True((StaticString)serializer.Deserialize(new StringReader("<StaticString />")) == StaticString.Empty);

        // As a member it reads its whole element, leaving the members after it to the serializer.
        XmlSerializer pairSerializer = new XmlSerializer(typeof(Pair));
        writer = new StringWriter();
        pairSerializer.Serialize(writer, new Pair { Key = "Sword", Note = "sharp", Count = 3 });
        Pair pair = (Pair)pairSerializer.Deserialize(new StringReader(writer.ToString()));
        // Note and Count come back intact only if StaticString's reader consumed its own end
        // element.
        Assert.Equal("Sword sharp 3", pair.Key + " " + pair.Note + " " + pair.Count);
    }

    public class Pair
    {
        public StaticString Key;
        public string Note;
        public int Count;
    }

    [Fact]
    public void CompressThenUncompressGivesTheBytesBack()
    {
        // Five hundred copies of one word compress to well under a tenth of their size.
        byte[] data = Encoding.UTF8.GetBytes(string.Join(",", Enumerable.Repeat("simulation", 500)));

        byte[] compressed = new MemoryStream(data).Compress();

        Assert.True(compressed.Length < data.Length / 10);
        Assert.Equal(data, new MemoryStream(compressed).Uncompress());
        // Cut-off data is an error, not a shorter result.
        Assert.ThrowsAny<System.Exception>(() => new MemoryStream(compressed, 0, compressed.Length / 2).Uncompress());
    }

    [Fact]
    public void CreateNodeFromXPathCreatesMissingStepsOnceAndReturnsTheLast()
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml("<Datatable />");
        // The predicate step creates an Element with that Name attribute, and the attribute step
        // creates an empty Unit attribute.
        const string xpath = "/Datatable/Element[@Name='Hull']/Value/@Unit";

        System.Xml.XmlNode node = document.CreateNodeFromXPath(xpath);

        Assert.Equal(XmlNodeType.Attribute, node.NodeType);
        Assert.Equal("<Datatable><Element Name=\"Hull\"><Value Unit=\"\" /></Element></Datatable>", document.OuterXml);
        // A second call finds the existing nodes and returns the same attribute without adding
        // another Element.
        Assert.Same(node, document.CreateNodeFromXPath(xpath));
        Assert.Equal(1, document.SelectNodes("//Element").Count);
    }

    [Fact]
    public void SplitFastKeepsInnerEmptyTokensAndDropsATrailingOne()
    {
        Assert.Equal(new[] { "", "a", "", "b" }, ",a,,b,".SplitFast(',').ToArray());
        Assert.Empty(string.Empty.SplitFast(','));
    }

    [Fact]
    public void BitFieldSetsClearsTogglesAndPrints()
    {
        // F0|F2 becomes F0|F1|F2 after SetOn, then F1|F2 after SetOff; toggling F1|F3 leaves F2|F3
        // = 4 + 8 = 12, printed as four hex digits 000c and as binary without leading zeros.
        BitField field = new BitField(BitField.Flag.F0 | BitField.Flag.F2);

        field.SetOn(BitField.Flag.F1);
        field.SetOff(BitField.Flag.F0);
        field.SetToggle(BitField.Flag.F1 | BitField.Flag.F3);

        Assert.True(field.IsEqual(BitField.Flag.F2 | BitField.Flag.F3));
        Assert.True(field.AnyOn(BitField.Flag.F0 | BitField.Flag.F2));
        Assert.False(field.AllOn(BitField.Flag.F0 | BitField.Flag.F2));
        Assert.Equal("12", field.ToStringDecimal());
        Assert.Equal("000c", field.ToStringHexadecimal());
        Assert.Equal("1100", field.ToStringBinary());
        field.FillField();
        // FillField sets all 32 bits.
        Assert.Equal(new string('1', 32), field.ToStringBinary());
        field.ClearField();
        Assert.Equal(0u, field.Bits);
    }

    [Fact]
    public void RangeClampsItsValue()
    {
        // Arguments read as minimum 2, maximum 10 and value 12, which is clamped to 10; Length is
        // 10 − 2 = 8, and −3 clamps up to 2.
        Range range = new Range(2f, 10f, 12f);

        Assert.Equal(10f, range.Value);
        Assert.Equal(8f, range.Length);
        range.Value = -3f;
        Assert.Equal(2f, range.Value);
    }

    [Fact]
    public void BezierSplinePassesThroughItsPointsAndCurvesBetween()
    {
        BezierSpline spline = new BezierSpline(new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 0f), new Vector3(2f, 0f, 0f) });

        // Time 1 of segment 0 ends at the middle point, and time 1 of segment 1 at the last point.
        Assert.Equal(new Vector3(1f, 1f, 0f), spline.GetPointAtTime(1f, 0));
        Assert.Equal(new Vector3(2f, 0f, 0f), spline.GetPointAtTime(1f, 1));
        Vector3 middle = spline.GetPointAtTime(0.5f, 0);
        // The midpoint of segment 0 lies off the straight chord at (0.5, 0.5), showing the path
        // curves.
        Assert.Equal(0.43775f, middle.x, 3);
        Assert.Equal(0.56225f, middle.y, 3);
    }

    [Fact]
    public void TimerAddsScaledFrameTimeUnlessPaused()
    {
        Timer timer = new Timer { Multiplier = 2f };
        Time.deltaTime = 0.02f;

        // Delta reports the raw 0.02 while Value advances by 0.02 × 2 = 0.04.
        timer.Update();
        Assert.Equal(0.02f, timer.Delta);
        Assert.Equal(0.04f, timer.Value);

        timer.Paused = true;
        // While paused, Delta is 0 and Value holds.
        timer.Update();
        Assert.Equal(0f, timer.Delta);
        Assert.Equal(0.04f, timer.Value);

        timer.Reset();
        Assert.Equal(0f, timer.Value);
    }

    [Fact]
    public void CoroutineRunsNestedEnumeratorsBreaksAndWaits()
    {
        List<string> log = new List<string>();
        Coroutine coroutine = Coroutine.StartCoroutine(Outer(log));

        coroutine.Run();
        coroutine.Run();
        coroutine.Run();
        // A yielded IEnumerator runs nested to its end before Outer resumes.
        Assert.Equal(new[] { "start", "inner", "inner done" }, log);

        // RunFor stops at the BreakFor, so after inner is the last entry.
        coroutine.RunFor(10f);
        Assert.Equal("after inner", log.Last());

        Time.deltaTime = 0.02f;
        // With deltaTime set, this RunFor passes the 0.05 s wait and finishes Outer.
        coroutine.RunFor(10f);
        Assert.True(coroutine.Finished);
        Assert.Equal(new[] { "start", "inner", "inner done", "after inner", "after break", "end" }, log);
        // A null enumerator gives no coroutine.
        Assert.Null(Coroutine.StartCoroutine(null));

        // Finish stops at a suspension instead of waiting on it for ever.
        Coroutine suspended = Coroutine.StartCoroutine(Inner(log));
        suspended.Suspended = true;
        // A background thread with a five-second Join turns a hang into a failure instead of
        // blocking the test run.
        System.Threading.Thread finishing = new System.Threading.Thread(suspended.Finish) { IsBackground = true };
        finishing.Start();
        Assert.True(finishing.Join(5000));
        Assert.False(suspended.Finished);
    }

    [Fact]
    public void FmodSystemCreateFailsInA64BitProcessAndLeavesTheReference()
    {
        FMOD.System system = new FMOD.System();
        FMOD.System given = system;

        // In a 64-bit process the call is expected to return ERR_FILE_BAD and leave the passed
        // reference as the same instance.
        Assert.Equal(FMOD.RESULT.ERR_FILE_BAD, FMOD.Factory.System_Create(ref system));
        Assert.Same(given, system);
    }

    private static IEnumerator Outer(List<string> log)
    {
        log.Add("start");
        yield return Inner(log);
        log.Add("after inner");
        // BreakFor ends the current run early, and WaitForSeconds holds Outer until enough frame
        // time has passed.
        yield return Coroutine.CoroutineOrder.BreakFor;
        log.Add("after break");
        yield return Coroutine.WaitForSeconds(0.05f);
        log.Add("end");
    }

    private static IEnumerator Inner(List<string> log)
    {
        log.Add("inner");
        // Inner suspends once, so the outer coroutine needs a further Run to log inner done.
        yield return null;
        log.Add("inner done");
    }
}
