/*
 * Tests drive NutUGUIDebug and gm_keydown_Action through the UnityEngine stub: each one feeds
 * objects, held keys, clicked labels or Java statics through the stub's public fields, calls the
 * scripts, then checks the captured console output, files or components. The constructor gives
 * every test a fresh temporary directory, an empty object list and the scene "Main". It also
 * redirects Console so that Debug.Log lands in Log. Tests run one at a time because all of this,
 * like Input.held, is static state shared across tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Tests
{
    /// <summary>
    /// Read on each use, so it follows the directory that the constructor sets for the current
    /// test.
    /// </summary>
    private static string LanFile => Application.persistentDataPath + "/lan.txt";

    private readonly StringWriter log = new StringWriter();

    private string Log => log.ToString();

    public Tests()
    {
        Console.SetOut(log);
        // The current directory is set to the same folder, so the relative "game.apk" that one
        // test writes resolves inside it.
        Directory.SetCurrentDirectory(Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName);
        // Without this, objects from earlier tests would show up in FindObjectsOfTypeAll and in
        // GetComponentsInChildren, which scans every object.
        UnityEngine.Object.all.Clear();
        // Set before any object is made, because GameObject copies the active scene when it is
        // constructed.
        SceneManager.active = new Scene { name = "Main", buildIndex = 1 };
    }

    // Unity calls the private OnGUI and Update; so do the tests.
    private static void Call(MonoBehaviour component, string method) =>
        component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(component, null);

    /// <summary>
    /// Asking for a RectTransform swaps the plain Transform for one, which marks the object as UI;
    /// a null parent leaves it at the root.
    /// </summary>
    private static GameObject Ui(string name, GameObject parent = null)
    {
        var gameObject = new GameObject(name);
        gameObject.AddComponent<RectTransform>().parent = parent?.transform;
        return gameObject;
    }

    [Fact]
    public void InitKeepsEachLineOnceAndWriteWritesThemBack()
    {
        // The expected result a, b, A keeps the first "a", drops the repeated "a", and keeps "A"
        // as a separate line.
        File.WriteAllLines(LanFile, new[] { "a", "b", "a", "A" });
        var debug = new GameObject("Debug").AddComponent<NutUGUIDebug>();
        // Two OnGUI calls are needed, because GUI.Button returns true only for the label equal to
        // clicked.
        GUI.clicked = "Init";
        Call(debug, "OnGUI");
        GUI.clicked = "Write";
        Call(debug, "OnGUI");
        Assert.Equal(new[] { "a", "b", "A" }, File.ReadAllLines(LanFile));
        Assert.EndsWith("写入完毕" + Environment.NewLine, Log);
    }

    [Fact]
    public void InitCreatesAMissingLanFileEmpty()
    {
        // The fresh temporary directory has no lan.txt yet.
        NutUGUIDebug.InitReadText();
        Assert.Equal("", File.ReadAllText(LanFile));
        Assert.Contains("没有创建文本", Log);
    }

    [Fact]
    public void HotkeysRunBelowZeroThenAllWaitTenSeconds()
    {
        Ui("Btn", Ui("Panel"));
        var keys = new GameObject("Keys").AddComponent<gm_keydown_Action>();
        Input.held.UnionWith(new[] { KeyCode.P, KeyCode.S });
        // One 11-second frame with P and S held logs both outputs.
        Time.deltaTime = 11f;
        Call(keys, "Update");
        Assert.Contains("NutDebug_ShowAllPath====>Panel/Btn", Log);
        // "Main" comes from the active scene set in the constructor.
        Assert.Contains("1NutDebug_ShowCurSencen====>Main", Log);
        // Clearing the log leaves the next assertion only the next frame's output.
        log.GetStringBuilder().Clear();
        Time.deltaTime = 10f;
        // P and S are still held, yet this 10-second frame logs nothing.
        Call(keys, "Update");
        Assert.Empty(Log);
        Input.held.Clear();
        Input.held.Add(KeyCode.D);
        Time.deltaTime = 0.5f;
        Call(keys, "Update");
        // Input.held is static and the constructor does not reset it, so it is cleared here to
        // keep keys from reaching later tests.
        Input.held.Clear();
        Assert.Contains("====>|Panel|Btn", Log);
    }

    [Fact]
    public void ShowAllNameLabelsOnlyUiObjectsInAScene()
    {
        var btn = Ui("Btn");
        // Plain has no RectTransform, and Prefab's default scene puts it outside any scene, so
        // only Btn should get a label.
        new GameObject("Plain");
        Ui("Prefab").scene = default;
        NutUGUIDebug.ShowAllName();
        var labels = btn.GetComponentsInChildren<Text>(true);
        Assert.Equal("new=Btn", Assert.Single(labels).name);
        Assert.Equal("====>Btn", labels[0].text);
        Assert.Equal((1f, 0f, 1f, 12), (labels[0].color.r, labels[0].color.g, labels[0].color.b, labels[0].fontSize));
        Assert.Equal((HorizontalWrapMode.Overflow, "Arial.ttf"), (labels[0].horizontalOverflow, labels[0].font.name));
        // There are four objects: Btn, Plain, Prefab and the "new=Btn" label that ShowAllName
        // added.
        Assert.Equal(4, Resources.FindObjectsOfTypeAll(typeof(GameObject)).Length);
        Assert.Contains("====>|Btn" + Environment.NewLine, Log);
    }

    [Fact]
    public void ShowAllPathLogsEachObjectsPathNumbered()
    {
        // The innermost call runs first, so the objects are created as Canvas, Panel, Btn,
        // matching the numbers 0 and 2 below.
        Ui("Btn", Ui("Panel", Ui("Canvas")));
        NutUGUIDebug.ShowAllPath();
        Assert.Contains("2NutDebug_ShowAllPath====>Canvas/Panel/Btn", Log);
        Assert.Contains("0NutDebug_ShowAllPath====>Canvas", Log);
    }

    [Fact]
    public void ShowBtnInfoLogsListenersPathAndComponents()
    {
        var btn = Ui("Btn", Ui("Canvas"));
        var handler = new GameObject("Menu").AddComponent<NutUGUIDebug>();
        // A listener saved as the Inspector would save it; Object.ToString in the stub gives "Menu
        // (NutUGUIDebug)" for this target.
        btn.AddComponent<Button>().onClick.persistent.Add((handler, "InitReadText"));
        NutUGUIDebug.ShowBtnInfo(btn);
        Assert.Contains("0==Menu (NutUGUIDebug)==InitReadText", Log);
        Assert.Contains("====>NutDebug_GetObjPath:Canvas/Btn", Log);
        // RectTransform is at index 0 because Ui replaced the Transform in place.
        Assert.Contains("0:UnityEngine.RectTransform\n1:UnityEngine.UI.Button", Log);
        // A null object must log a message rather than throw.
        NutUGUIDebug.GetObjScript(null);
        Assert.Contains("物体空", Log);
    }

    [Fact]
    public void GetTextFromChildCountsTextsOrSaysSorry()
    {
        var panel = Ui("Panel");
        // Adding Text later replaces this Transform with a RectTransform that keeps the parent.
        new GameObject("Title") { transform = { parent = panel.transform } }.AddComponent<Text>().text = "Hi";
        NutUGUIDebug.GetTextFromChild(panel);
        Assert.Contains("ChildName:Title      Text:Hi", Log);
        Assert.Contains("Query completed, 1 locations", Log);
        // A panel with no Text children logs the "Sorry" message.
        NutUGUIDebug.GetTextFromChild(Ui("Empty"));
        Assert.Contains("Sorry", Log);
    }

    [Fact]
    public void CreateLoadsTheImageFromTheArchiveAndSizesTheRawImage()
    {
        using (var archive = ZipFile.Open("game.apk", ZipArchiveMode.Create))
        using (var entry = archive.CreateEntry("assets/pic.png").Open())
        {
            // The embedded image, whose size the sizeDelta assertion below expects as 2 by 3.
            entry.Write(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAADCAAAAACcgYFdAAAADUlEQVR42mNoaGAAIwANiQMB6UHnOwAAAABJRU5ErkJggg=="));
        }

        var debug = new GameObject("Debug").AddComponent<NutUGUIDebug>();
        var parent = Ui("Canvas");
        // The last argument is the archive path, then '!', then the entry path; the stub WWW
        // splits it at '!' and trims the leading '/'.
        var image = debug.Create("Pic", parent.transform, new Vector3(1f, 2f, 0f), Path.GetFullPath("game.apk") + "!/assets/pic.png");
        Assert.Equal(parent.transform, image.transform.parent);
        Assert.Equal(new Vector3(1f, 2f, 0f), image.transform.localPosition);
        Assert.NotNull(image.GetComponent<RawImage>().texture);
        Assert.Equal(new Vector2(2f, 3f), ((RectTransform)image.transform).sizeDelta);
        // A missing entry makes the stub WWW set error and leave texture null.
        var missing = debug.Create("None", parent.transform, default, Path.GetFullPath("game.apk") + "!/assets/none.png");
        Assert.Null(missing.GetComponent<RawImage>().texture);
    }

    [Fact]
    public void SendMessageToJavaCallsTheActivityOrLogsTheFailure()
    {
        var calls = new List<string>();
        var activity = new AndroidJavaObject("com.game.MainActivity");
        activity.methods["u3dToJava_msg"] = args => calls.Add("msg:" + string.Join(",", args));
        activity.methods["u3dToJava_exit"] = args => calls.Add("exit:" + args.Length);
        // The key is the class name plus the field name, as GetStatic composes it.
        AndroidJavaObject.statics["com.unity3d.player.UnityPlayer.currentActivity"] = activity;
        NutUGUIDebug.NutDBG_SendMessageToJava("hello", "Obj", "OnMsg");
        // A null message goes to u3dToJava_exit with no arguments.
        NutUGUIDebug.NutDBG_SendMessageToJava(null, "Obj", "OnExit");
        Assert.Equal(new[] { "msg:hello", "exit:0" }, calls);
        Assert.Contains("SendMsg_msg hello Your CallBack Path is:(\"Obj\",\"OnMsg\"", Log);

        // An activity with no methods makes Call throw, which the script logs as a failure.
        AndroidJavaObject.statics["com.unity3d.player.UnityPlayer.currentActivity"] = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        NutUGUIDebug.NutDBG_SendMessageToJava("hello", "Obj", "OnMsg");
        Assert.Contains("SendMsg_Fail  hello", Log);

        // With no currentActivity set, GetStatic throws KeyNotFoundException, whose type name is
        // expected in the log.
        AndroidJavaObject.statics.Clear();
        NutUGUIDebug.NutDBG_SendMessageToJava("hello", "Obj", "OnMsg");
        Assert.Contains("NutDBG_sendMsgToAndroid=hello=System.Collections.Generic.KeyNotFoundException", Log);
    }
}
