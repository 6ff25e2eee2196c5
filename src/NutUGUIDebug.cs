/*
 * Provides runtime debugging helpers for a Unity UGUI scene. A two-button IMGUI panel loads a text
 * file of lines from persistent storage into a shared de-duplicated static list and writes that
 * list back out. A second group of helpers logs scene info, object hierarchy paths, components,
 * button listeners and child `Text` contents, and can stamp visible name labels onto every UI
 * object. Other helpers load an image into a new `RawImage` through a coroutine, and send string
 * messages to the current Android activity over JNI.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class NutUGUIDebug : MonoBehaviour
{
    /// <summary>
    /// Set only by InitReadText, so WriteText needs InitReadText to have run first.
    /// </summary>
    private static string path;

    private static string path2;

    /// <summary>
    /// Shared by every caller for the whole session, so lines gathered by repeated loads build up
    /// here without duplicates.
    /// </summary>
    private static List<string> lanText = new List<string>();

    /// <summary>
    /// Cooldown in seconds for Keydown. Starting at 1 means the first key press is accepted only
    /// after about one second of Keydown calls.
    /// </summary>
    private static float theConTime = 1f;

    private void OnGUI()
    {
        if (GUI.Button(new Rect(100f, 100f, 100f, 100f), "Init"))
        {
            InitReadText();
        }

        if (GUI.Button(new Rect(250f, 100f, 100f, 100f), "Write"))
        {
            WriteText();
        }
    }

    public static void InitReadText()
    {
        // Both path fields end up with the same file location under the platform's persistent data
        // folder.
        path2 = Application.persistentDataPath + "/lan.txt";
        path = path2;
        if (File.Exists(path))
        {
            var array = File.ReadAllLines(path);
            for (int i = 0; i < array.Length; i++)
            {
                ReadText(array[i]);
                Debug.Log(array[i]);
            }
        }
        else
        {
            // Creates an empty file and releases its handle straight away, so a later WriteText
            // can open the same file again.
            File.CreateText(path).Dispose();
            Debug.Log("没有创建文本");
        }
    }

    /// <summary>
    /// Keeps only the first copy of each line. Loading a file with two identical lines, or loading
    /// it twice, leaves a single entry.
    /// </summary>
    public static void ReadText(string m_Text)
    {
        if (!lanText.Contains(m_Text))
        {
            lanText.Add(m_Text);
        }
    }

    public static void Filter(string str)
    {
    }

    public static void WriteText()
    {
        // `CreateText` truncates the file, so the file ends up holding only the current list, in
        // insertion order.
        var streamWriter = File.CreateText(path);
        for (int i = 0; i < lanText.Count; i++)
        {
            streamWriter.WriteLine(lanText[i]);
        }

        streamWriter.Close();
        streamWriter.Dispose();
        Debug.Log("写入完毕");
    }

    public static void ShowCurSencen()
    {
        var activeScene = SceneManager.GetActiveScene();
        Debug.Log(activeScene.buildIndex + "NutDebug_ShowCurSencen====>" + activeScene.name);
        Debug.Log(Application.unityVersion + "NutDebug_Application.unityVersion====>" + Application.version);
    }

    public static void ShowBtnInfo(GameObject Button)
    {
        GetButtonScript(Button);
        GetObjPath(Button);
        GetObjScript(Button);
    }

    public static string GetObjPath(GameObject Obj)
    {
        string text = GetPath(Obj, Obj.name);
        Debug.Log("====>NutDebug_GetObjPath:" + text);
        return text;
    }

    /// <summary>
    /// Builds the path by recursion, adding the parent's name in front at each level. For Btn under
    /// Panel under Canvas, the calls produce "Panel/Btn" and then "Canvas/Panel/Btn", stopping at
    /// the root.
    /// </summary>
    private static string GetPath(GameObject Obj, string returnPath)
    {
        Transform parent = Obj.transform.parent;
        if (parent != null)
        {
            returnPath = parent.name + "/" + returnPath;
            returnPath = GetPath(parent.gameObject, returnPath);
        }

        return returnPath;
    }

    public static void Keydown(gm_keydown_Action action)
    {
        // `theConTime` counts down by frame time on every call. Once it drops below zero, a held
        // D, P or S triggers its dump and resets the cooldown to 10 seconds. If no key is held,
        // the value stays negative and the next press fires at once.
        theConTime -= Time.deltaTime;
        if (theConTime < 0f)
        {
            if (Input.GetKey(KeyCode.D))
            {
                theConTime = 10f;
                ShowAllName();
            }

            if (Input.GetKey(KeyCode.P))
            {
                theConTime = 10f;
                ShowAllPath();
            }

            if (Input.GetKey(KeyCode.S))
            {
                theConTime = 10f;
                ShowCurSencen();
            }
        }
    }

    public static void ShowAllName()
    {
        Debug.Log("NutDebug_showAll====>");
        string text = "";
        var font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        // `FindObjectsOfTypeAll` also returns assets and hidden objects. The two checks below keep
        // only objects with a `RectTransform` whose scene reports a name.
        foreach (GameObject gameObject in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
        {
            if (gameObject.GetComponent<RectTransform>() == null)
            {
                continue;
            }
            if (gameObject.scene.name != null)
            {
                // Each matching object gets a magenta child label with its name. The label sits at
                // a random height between -30 and +30 so that overlapping labels are easier to
                // tell apart. The array was fetched before this loop, so new labels are not
                // visited again.
                GameObject label = new GameObject("new=" + gameObject.name);
                label.transform.parent = gameObject.transform;
                label.transform.localPosition = new Vector3(0f, -30f + Random.value * 60f, 0f);
                label.AddComponent<Text>().text = "====>" + gameObject.name;
                label.GetComponent<Text>().color = new Color(1f, 0f, 1f);
                label.GetComponent<Text>().fontSize = 12;
                label.GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Overflow;
                label.GetComponent<Text>().font = font;
                text += "|" + gameObject.transform.name;
            }
        }

        Debug.Log("====>" + text);
    }

    public static void ShowAllPath()
    {
        int num = 0;
        // Unlike ShowAllName, this visits every GameObject returned, with no scene or
        // `RectTransform` filter. Each path is logged twice: once inside GetObjPath and once here
        // with its index.
        foreach (GameObject Obj in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
        {
            Debug.Log(num + "NutDebug_ShowAllPath====>" + GetObjPath(Obj));
            num++;
        }
    }

    public static void GetButtonScript(GameObject Btn)
    {
        var button = Btn.GetComponent<Button>();
        var buttonClickedEvent = button.onClick;
        string text = "====>NutDebug_GetButtonScriptTarget: \n";
        // Only persistent listeners, the ones assigned in the Inspector, are counted here.
        // Listeners added in code through `AddListener` do not appear.
        for (int i = 0; i < buttonClickedEvent.GetPersistentEventCount(); i++)
        {
            text = text + i + "==" + buttonClickedEvent.GetPersistentTarget(i) + "==" + buttonClickedEvent.GetPersistentMethodName(i) + "\n";
        }

        Debug.Log(text);
    }

    public static void GetObjScript(GameObject Obj)
    {
        if (Obj == null)
        {
            Debug.Log("====>NutDebug_GetObjScript====>物体空");
            return;
        }

        var components = Obj.GetComponents<Component>();
        string text = "====>NutDebug_GetObjScript:\n";
        for (int i = 0; i < components.Length; i++)
        {
            text = text + i + ":" + components[i].GetType() + "\n";
        }

        Debug.Log(text);
    }

    public static void GetTextFromChild(GameObject Obj)
    {
        int num = 0;
        // `includeInactive` also covers disabled children, and the result includes `Obj` itself,
        // so a `Text` on the root object is reported too.
        Transform[] componentsInChildren = Obj.GetComponentsInChildren<Transform>(includeInactive: true);
        foreach (Transform transform in componentsInChildren)
        {
            if (transform.gameObject.GetComponent<Text>() != null)
            {
                Debug.Log("Nut_Ugui_FatherName:" + Obj.name + "          ChildName:" + transform.name + "      Text:" + transform.gameObject.GetComponent<Text>().text);
                num++;
            }
        }

        if (num == 0)
        {
            Debug.Log("Nut_Ugui__GetTextFromChild  Sorry I Can't Find Text with this GameObj");
            return;
        }

        Debug.Log("Nut_Ugui__GetTextFromChild  Query completed, " + num + " locations found");
    }

    /// <summary>
    /// This is an instance method because `StartCoroutine` needs a live MonoBehaviour. The object
    /// is returned at once with an empty `RawImage`, and its texture arrives later.
    /// </summary>
    public GameObject Create(string theName, Transform theParent, Vector3 theLocalPosition, string theUrl)
    {
        GameObject gameObject = new GameObject(theName);
        gameObject.transform.parent = theParent;
        gameObject.transform.localPosition = theLocalPosition;
        gameObject.AddComponent<RawImage>();
        StartCoroutine(LoadTheImage(theUrl, gameObject));
        return gameObject;
    }

    private IEnumerator LoadTheImage(string theUrl, GameObject theGameOBJ)
    {
        Debug.Log("传入的URL：" + theUrl);
        WWW www = new WWW("jar:file://" + theUrl);
        yield return www;
        // On any load error the `RawImage` keeps no texture. On success, `SetNativeSize` resizes
        // the rect to the texture's pixel size.
        if (string.IsNullOrEmpty(www.error))
        {
            var texture = www.texture;
            theGameOBJ.GetComponent<RawImage>().texture = texture;
            theGameOBJ.GetComponent<RawImage>().SetNativeSize();
        }
    }

    public static void NutDBG_sendMsgToAndroid(string methodName, string msg = null)
    {
        Debug.Log("SendMsgToAndroid " + methodName + " and msg is " + msg);
        // Gets the current Android activity through `UnityPlayer` and calls the named Java method
        // on it, with one string argument or none. The `using` blocks release the JNI references
        // afterwards.
        using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                if (msg == null)
                {
                    androidJavaObject.Call(methodName);
                }
                else
                {
                    androidJavaObject.Call(methodName, msg);
                }
            }
        }
    }

    public static void NutDBG_SendMessageToJava(string msg, string CallBackObjName, string CallBackMethodName)
    {
        try
        {
            // A null message selects the exit call instead of the message call. The callback
            // object and method names are only logged and are never passed to Java.
            if (msg != null)
            {
                NutDBG_sendMsgToAndroid("u3dToJava_msg", msg);
                Debug.Log("SendMsg_msg " + msg + " Your CallBack Path is:(\"" + CallBackObjName + "\",\"" + CallBackMethodName + "\"");
            }
            else
            {
                NutDBG_sendMsgToAndroid("u3dToJava_exit");
                Debug.Log("SendMsg_exit " + msg + " Your CallBack Path is:(\"" + CallBackObjName + "\",\"" + CallBackMethodName + "\"");
            }
        }
        catch (System.Exception ex)
        {
            // Exceptions whose text mentions `UnityPlayerActivity` are reported as a send failure.
            // All other exceptions are logged in full, and none of them propagate to the caller.
            if (ex.ToString().Contains("UnityPlayerActivity"))
            {
                Debug.Log("SendMsg_Fail  " + msg + "  Your CallBack Path is:(\"" + CallBackObjName + "\",\"" + CallBackMethodName + "\"");
            }
            else
            {
                Debug.Log("NutDBG_sendMsgToAndroid=" + msg + "=" + ex);
            }
        }
    }

    public static void DebugGetText(string m_Text)
    {
    }

    public static void DebugSetText(string m_Text)
    {
    }
}
