/*
 * Unit tests of the data classes beneath the game: the version validator, XMLParser's attribute
 * readers, value and vector gradients, easing, weighted random choice, and chunk and entity XML.
 * Most tests build their input inline from JSON or XML strings; the last reads the shipped files
 * through XMLManager.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

/// <summary>The data the jobs rest on: the version check, XML values, gradients, chunk sets.</summary>
public class DataTests : GameTest
{
    /// <summary>
    /// Parses one XML string and gives its root element, the node the XMLParser readers take.
    /// </summary>
    private static XmlNode Node(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        return doc.DocumentElement;
    }

    [Fact]
    public void VersionCheckStopsOnlyADeprecatedVersionAndFillsDefaultTexts()
    {
        GameVersionValidator validator = new GameVersionValidator();
        Assert.True(validator.ValidateJSON(JSONObject.Parse("{\"player\":{}}")));

        // A deprecated status fails the check; the empty message is replaced by the default text
        // while the given title is kept.
        Assert.False(validator.ValidateJSON(JSONObject.Parse("{\"deprecated\":{\"status\":true,\"title\":\"Old\",\"message\":\"\"}}")));
        Assert.Equal("Old", validator.UpdateTitle);
        Assert.Equal("Please update the application", validator.UpdateMessage);

        // A false status passes, and the title goes back to its default rather than keeping the
        // previous call's Old.
        Assert.True(validator.ValidateJSON(JSONObject.Parse("{\"deprecated\":{\"status\":false}}")));
        Assert.Equal("Update Required", validator.UpdateTitle);
    }

    [Fact]
    public void VectorsParseOnlyTheRightNumberOfValues()
    {
        Vector3 v3;
        Assert.True(XMLParser.GetVector3(Node("<n v=\"1,2.5,-3\"/>"), "v", out v3));
        Assert.Equal(new Vector3(1f, 2.5f, -3f), v3);
        // Two values where three are needed fail and leave zero; with a non-number, the given
        // default comes back instead.
        Assert.False(XMLParser.GetVector3(Node("<n v=\"1,2\"/>"), "v", out v3));
        Assert.Equal(Vector3.zero, v3);
        Assert.False(XMLParser.GetVector3(Node("<n v=\"1,x,2\"/>"), "v", out v3, Vector3.one));
        Assert.Equal(Vector3.one, v3);

        Vector2 v2;
        Assert.True(XMLParser.GetVector2(Node("<n p=\"-1,12\"/>"), "p", out v2));
        Assert.Equal(new Vector2(-1f, 12f), v2);
        Assert.False(XMLParser.GetVector2(Node("<n/>"), "p", out v2));

        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a comma decimal machine reads the same data
        try
        {
            float f;
            Assert.True(XMLParser.GetFloat(Node("<n f=\"1.5\"/>"), "f", out f));
            Assert.Equal(1.5f, f);
            Assert.True(XMLParser.GetVector3(Node("<n v=\"1,2.5,-3\"/>"), "v", out v3));
            Assert.Equal(new Vector3(1f, 2.5f, -3f), v3);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void GradientsInterpolateBetweenStopsAndHoldTheEnds()
    {
        ValueGradient speed = new ValueGradient();
        speed.FromJSON(JSONObject.Parse("{\"s\":[{\"distance\":0,\"value\":1},{\"distance\":100,\"value\":3}]}").GetArray("s"));
        // Distances outside the stops hold the end values; inside, 25 of 100 gives 1 + (3 - 1) *
        // 0.25 = 1.5.
        Assert.Equal(1f, speed.GetValue(-5f));
        Assert.Equal(1.5f, speed.GetValue(25f));
        Assert.Equal(3f, speed.GetValue(500f));

        VectorGradient path = new VectorGradient();
        Assert.True(path.FromXML(Node("<Path><Stop value=\"0,0,0\" distance=\"0\"/><Stop value=\"2,4,0\" distance=\"2\"/></Path>")));
        // Half a unit along a two-unit span is a quarter of (2,4,0), so (0.5,1,0); at 9, past the
        // last stop, the end value holds.
        Assert.Equal(new Vector3(0.5f, 1f, 0f), path.GetValue(0.5f));
        Assert.Equal(new Vector3(2f, 4f, 0f), path.GetValue(9f));
    }

    [Fact]
    public void ElasticEasingsKeepTheirCurveWhateverTheDuration()
    {
        foreach (EasingType type in new[] { EasingType.IN_ELASTIC, EasingType.OUT_ELASTIC, EasingType.IN_OUT_ELASTIC })
        {
            for (int i = 1; i < 10; i++)
            {
                float one = Easing.Apply(0f, 1f, i / 10f, 1f, type);
                Assert.InRange(one, -0.5f, 1.5f);
                // Each call is the same fraction of its duration, i/10 of 1, i/5 of 2 and 0.3i of
                // 3, so the curve must not depend on the duration.
                Assert.Equal(one, Easing.Apply(0f, 1f, i / 5f, 2f, type), 3);
                Assert.Equal(one, Easing.Apply(0f, 1f, i * 0.3f, 3f, type), 3);
            }
        }
        Assert.Equal(0.5f, Easing.Apply(0f, 1f, 1.5f, 3f, EasingType.IN_OUT_ELASTIC), 3); // half-way
    }

    [Fact]
    public void WeightedChoiceFollowsTheWeights()
    {
        ProbabilitySet set = new ProbabilitySet();
        set.AddItem("rare", 1);
        set.AddItem("common", 3);
        set.AddItem("never", 0);
        // The second entry for rare must add no weight: with 1 against 3, common should come near
        // 3000 of 4000, while 101 against 3 would leave it near 115.
        set.AddItem("rare", 100);
        Dictionary<string, int> counts = new Dictionary<string, int> { { "rare", 0 }, { "common", 0 }, { "never", 0 } };
        for (int i = 0; i < 4000; i++) counts[set.GetRandom()]++;
        Assert.Equal(0, counts["never"]);
        Assert.InRange(counts["common"], 2800, 3200);
        // An empty set answers with string.Empty.
        Assert.Equal(string.Empty, new ProbabilitySet().GetRandom());
    }

    [Fact]
    public void ChunksNeedTerrainAndIdAndSortTheirEntitiesByDepth()
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<Chunks>" +
            "<Chunk id=\"a\" terrain=\"Terrain/T\" tutorial_distance=\"6\" tutorial_dismiss=\"left\">" +
            "<wall position=\"0,12\"/><coin position=\"1,3\" end=\"1,9\" steps=\"4\"/></Chunk>" +
            "<Chunk id=\"b\"/>" +
            "<Chunk terrain=\"Terrain/T\"/>" +
            "<Chunk id=\"c\" terrain=\"Terrain/T\" tutorial_dismiss=\"sideways\"/></Chunks>");
        ChunkSet set = new ChunkSet();
        // Chunk b has no terrain and the third chunk no id, so only a and c are kept.
        Assert.True(set.FromXML(doc));
        Assert.Equal(2, set.Count);

        ChunkData a = set.GetChunkData("a");
        Assert.True(a.m_isTutorialChunk);
        Assert.Equal(InputAction.LEFT, a.m_dismissAction);
        // The coin, at depth 3, comes before the wall at 12, although the XML lists the wall
        // first.
        Assert.Equal(CollideableType.COLLECTIBLE, a.Entities[0].Type);
        Assert.Equal(4, a.Entities[0].Steps);
        Assert.Equal(CollideableType.OBJECT_WALL, a.Entities[1].Type);
        // Chunk c has a dismiss value but no tutorial_distance, and it is not a tutorial chunk.
        Assert.False(set.GetChunkData("c").m_isTutorialChunk);
        Assert.Null(set.GetChunkData("b"));
    }

    [Fact]
    public void EntryWithoutPositionIsRejectedAndHeightsDefaultToTheStart()
    {
        CollideableData data = new CollideableData();
        // An entry without position fails; the same object is then filled again by the next call.
        Assert.False(data.FromXML(Node("<coin/>")));

        Assert.True(data.FromXML(Node("<rockb position=\"-1,5\" height_start=\"2\" rotation=\"east\" direction=\"lt\" id=\"Obstacles/Custom\"/>")));
        Assert.Equal(CollideableVariant.ROCKY, data.Variant);
        // No height_end is given, so it takes height_start's 2; no end is given either, so
        // EndPosition copies the position.
        Assert.Equal(2f, data.HeightEnd);
        Assert.Equal(90f, data.Rotation);
        Assert.Equal(MoveDirection.LEFT, data.Direction);
        Assert.Equal("Obstacles/Custom", data.AssetID);
        Assert.Equal(new Vector2(-1f, 5f), data.EndPosition);
    }

    [Fact]
    public void ShippedChunkSetsAndCameraSettingsLoadFromResources()
    {
        foreach (string id in new[] { "Chunks01", "Chunks02" })
        {
            ChunkSet set = new ChunkSet();
            Assert.True(set.FromXML(XMLManager.GetXML(id)));
            Assert.True(set.Count > 0);
        }
        Assert.NotNull(XMLManager.GetXML("CameraSettings").SelectSingleNode("Camera/State[@name='RUN']"));
        // A name with no file under Resources makes LoadXML return false.
        Assert.False(XMLManager.LoadXML("NoSuchFile"));
    }
}
