/*
 * Address fixes the update-check URI, client-download URI and version-file path when first used;
 * Version derives integers from client and devel; VersionData flattens a parsed update-check
 * response.
 */
using System;
using System.Windows.Forms;

public class Address
{
    public static readonly string SERVER_CHECK_URI = "";
    public static readonly string CLIENT_URI = "";
    public static readonly string VERSION_PATH = "";

    static Address()
    {
        SERVER_CHECK_URI = "https://api.updates.example/config/studybooster_info";
        CLIENT_URI = "https://cdn.updates.example/studybooster/client/release/ver{0}.zip";
        // An environment variable named like the field, when set, overrides the built-in default.
        SERVER_CHECK_URI = Environment.GetEnvironmentVariable(nameof(SERVER_CHECK_URI)) ?? SERVER_CHECK_URI;
        CLIENT_URI = Environment.GetEnvironmentVariable(nameof(CLIENT_URI)) ?? CLIENT_URI;
        // Points to VersionInfo.json in the executable's startup folder.
        VERSION_PATH = Application.StartupPath + "\\VersionInfo.json";
    }

}


public static class Version
{
    public static int major
    {
        // Throws unless client has three dot-separated integer parts.
        get { return int.Parse(client.Split('.')[0]); }
    }

    public static int minor
    {
        get { return int.Parse(client.Split('.')[1]); }
    }

    public static int build
    {
        get { return int.Parse(client.Split('.')[2]); }
    }

    public static int bundle
    {
        // Joins major with minor, build and devel padded to two digits: 1.2.3 with devel 4 gives
        // 1020304.
        get { return int.Parse(string.Format("{0}{1:D2}{2:D2}{3:D2}", major, minor, build, devel)); }
    }

    public static string bundleStr
    {
        get { return string.Format("{0}.{1}.{2}.{3}", major, minor, build, devel); }
    }

    /// <summary>
    /// Default 1.0.0 with devel 0 gives bundle 1000000 and bundleStr 1.0.0.0.
    /// </summary>
    public static string client = "1.0.0";
    public static int devel = 0;
}

public class VersionData
{
    public Boomlagoon.JSON.JSONObject json;

    public int errCode;
    public string errMsg;

    public string launcherVer;
    public int launcherBundle;

    public string appVer;
    public int appBundle;

    /// <summary>
    /// Reads code and message from result, then version and build_number from data.launcher and
    /// data.app.windows.
    /// </summary>
    public VersionData(Boomlagoon.JSON.JSONObject json)
    {
        this.json = json;

        var result = json.GetObject("result");
        errCode = result.GetInt("code");
        errMsg = result.GetStr("message");

        var data = result.GetObject("data");
        launcherVer = data.GetObject("launcher").GetStr("version");
        launcherBundle = data.GetObject("launcher").GetInt("build_number");

        var app = data.GetObject("app").GetObject("windows");
        appVer = app.GetStr("version");
        appBundle = app.GetInt("build_number");
    }
}
