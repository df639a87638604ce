/*
 * Tests the JSON parser and writer, and the version data and bundle number built on them.
 */
using Boomlagoon.JSON;
using Xunit;

public class JsonTests
{
    [Fact]
    public void ServerDocumentFillsVersionData()
    {
        // This is the same check document the end-to-end tests serve, read through VersionData.
        var data = new VersionData(JSONObject.Parse("{\"result\":{\"code\":0,\"message\":\"\",\"data\":{\"launcher\":{\"version\":\"1.0.0\",\"build_number\":1000000},\"app\":{\"windows\":{\"version\":\"1.2.0\",\"build_number\":1020000}}}}}"));

        Assert.Equal(0, data.errCode);
        Assert.Equal("", data.errMsg);
        Assert.Equal("1.0.0", data.launcherVer);
        Assert.Equal(1000000, data.launcherBundle);
        Assert.Equal("1.2.0", data.appVer);
        Assert.Equal(1020000, data.appBundle);
    }

    [Fact]
    public void WrittenTextParsesBackToTheSameData()
    {
        // Has whitespace around every token, an exponent number, empty containers and each kind of
        // escape.
        const string text = " { \"o\" : { \"a\" : [ 1, -2.5e3, [ ], { } ], \"s\" : \"q\\\"b\\\\n\\n\\t\\u0001\\u00e9/\" },"
            + " \"t\" : true, \"f\" : false, \"n\" : null, \"e\" : { } } ";
        const string written = "{\"o\":{\"a\":[1,-2500,[],{}],\"s\":\"q\\\"b\\\\n\\n\\t\\u0001\u00e9/\"},\"t\":true,\"f\":false,\"n\":null,\"e\":{}}";

        var json = JSONObject.Parse(text);

        Assert.Equal("q\"b\\n\n\t\u0001\u00e9/", json.GetObject("o").GetStr("s"));
        Assert.Equal(written, json.ToString());
        // Parsing the written text writes it identically again.
        Assert.Equal(written, JSONObject.Parse(json.ToString()).ToString());
    }

    /// <summary>
    /// Covers empty text, a root that is not an object, a missing close, trailing commas, a missing
    /// colon, a mismatched bracket, a bad escape, an unterminated string and trailing content.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("[1]")]
    [InlineData("{\"a\":1")]
    [InlineData("{\"a\":1,}")]
    [InlineData("{\"a\" 1}")]
    [InlineData("{\"a\":[1,]}")]
    [InlineData("{\"a\":[1}")]
    [InlineData("{\"a\":\"\\x\"}")]
    [InlineData("{\"a\":\"open}")]
    [InlineData("{} {}")]
    public void MalformedTextGivesNull(string text)
    {
        Assert.Null(JSONObject.Parse(text));
    }

    [Fact]
    public void BundlePadsEachPartToTwoDigits()
    {
        Version.client = "1.2.3";
        Version.devel = 4;
        try
        {
            // Each part takes two digits, so 1, 02, 03 and 04 give 1020304.
            Assert.Equal(1020304, Version.bundle);
        }
        finally
        {
            // Version's fields are static, so they are set back to 1.0.0 and 0 for later tests in
            // the same process.
            Version.client = "1.0.0";
            Version.devel = 0;
        }
    }
}
